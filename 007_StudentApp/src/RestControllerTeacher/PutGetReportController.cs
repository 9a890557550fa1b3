/*
 * Sends a request type, request text and ids for a teacher and student to api/UserApp/PutGetReport
 * as GET parameters and returns the body as text.
 */
namespace StudentApp.RestControllerTeacher
{
    using System;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Threading.Tasks;

    internal class PutGetReportController
    {
        public async Task<string> GetAll(long TeacherId = 0, long StudentId = 0, int RequestType = 0, string RequestText = null, 
                                         int TeacherClassId = 0)
        {
            // Holds the body on success; null marks a non-success status and the empty string
            // marks a caught exception.
            string content = "";
            try
            {
                HttpClient client = new HttpClient();
                client.BaseAddress = new Uri(App.AppSiteUrl);

                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("Application/json"));
                // RequestText is escaped after null becomes empty, so "x & y" is sent as
                // x%20%26%20y and cannot add stray parameters; RequestType goes out as plain
                // digits.
                var response = await client.GetAsync("api/UserApp/PutGetReport" +
                                                     "?TeacherId=" + TeacherId.ToString() +
                                                     "&StudentId=" + StudentId.ToString() +
                                                     "&RequestType=" + RequestType.ToString() +
                                                     "&RequestText=" + Uri.EscapeDataString(RequestText ?? "") + 
                                                     "&TeacherClassId=" + TeacherClassId.ToString());
                if (response.IsSuccessStatusCode)
                {
                    content = await response.Content.ReadAsStringAsync();
                }
                else
                {
                    content = null;
                }
            }
            catch
            {

            }
            return content;
        }
    }
}
