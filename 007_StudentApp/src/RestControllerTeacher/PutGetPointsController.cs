/*
 * Sends a point value with teacher, student, course and ids to api/UserApp/PutGetPoints via a GET
 * query and returns the raw response text; only NewDate is free text and gets escaped.
 */
namespace StudentApp.RestControllerTeacher
{
    using System;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Threading.Tasks;

    internal class PutGetPointsController
    {
        public async Task<string> GetAll(long TeacherId = 0, long StudentId = 0, int CourseId = 0, int Point = 0,
                                        string NewDate = null, int Id = 0, int TeacherClassId = 0)
        {
            // Empty after an exception, null after a non-success status, response text otherwise.
            string content = "";
            try
            {
                HttpClient client = new HttpClient();
                client.BaseAddress = new Uri(App.AppSiteUrl);

                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("Application/json"));
                // Point is sent as digits, so 5 becomes Point=5; a null NewDate is sent as
                // NewDate= and "a/b" as a%2Fb.
                var response = await client.GetAsync("api/UserApp/PutGetPoints" +
                                                     "?TeacherId=" + TeacherId.ToString() +
                                                     "&StudentId=" + StudentId.ToString() +
                                                     "&CourseId=" + CourseId.ToString() +
                                                     "&Point=" + Point.ToString() +
                                                     "&NewDate=" + Uri.EscapeDataString(NewDate ?? "") +
                                                     "&Id=" + Id.ToString() +
                                                     "&TeacherClassId=" + TeacherClassId.ToString());
                // Only 2xx statuses lead to reading the body.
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
