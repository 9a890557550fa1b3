/*
 * Sends a message text, a file link and ids for a teacher and student to
 * api/UserApp/PutGetMessages as GET parameters and returns the response body as text.
 */
namespace StudentApp.RestControllerTeacher
{
    using System;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Threading.Tasks;

    internal class PutGetMessagesController
    {
        public async Task<string> GetAll(long TeacherId = 0, long StudentId = 0, string Message = null, string FileUrl = null,
                                         int Id = 0, int TeacherClassId = 0)
        {
            // Ends as the body on success, null on a non-success status, or empty if an exception
            // is caught.
            string content = "";
            try
            {
                HttpClient client = new HttpClient();
                client.BaseAddress = new Uri(App.AppSiteUrl);

                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("Application/json"));
                // Message and FileUrl are escaped so their own ? = & characters stay inside the
                // value: "a?b=1" becomes a%3Fb%3D1, and a null value is sent as an empty one.
                var response = await client.GetAsync("api/UserApp/PutGetMessages" +
                                                     "?TeacherId=" + TeacherId.ToString() +
                                                     "&StudentId=" + StudentId.ToString() +
                                                     "&Message=" + Uri.EscapeDataString(Message ?? "") + 
                                                     "&FileUrl=" + Uri.EscapeDataString(FileUrl ?? "") +
                                                     "&Id=" + Id.ToString() +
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
