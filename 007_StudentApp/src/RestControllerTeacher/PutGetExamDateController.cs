/*
 * Sends ExamTitle, ExamBody, NewDate and the numeric ids to api/UserApp/PutGetExamDate as one GET
 * query and returns the raw response text.
 */
namespace StudentApp.RestControllerTeacher
{
    using System;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Threading.Tasks;

    internal class PutGetExamDateController
    {
        public async Task<string> GetAll(long TeacherId = 0, string ExamTitle = null, string ExamBody = null, string NewDate = null, int Id = 0, int TeacherClassId = 0)
        {
            // Empty string means the call threw, null means the server answered with a non-success
            // status.
            string content = "";
            try
            {
                HttpClient client = new HttpClient();
                client.BaseAddress = new Uri(App.AppSiteUrl);

                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("Application/json"));
                // Escaping keeps separators in the text from splitting the query: a NewDate of
                // "a/b" is sent as a%2Fb, and an ExamBody holding "&Id=5" cannot override the real
                // Id.
                var response = await client.GetAsync("api/UserApp/PutGetExamDate" +
                    "?TeacherId=" + TeacherId.ToString() +
                    "&ExamTitle=" + Uri.EscapeDataString(ExamTitle ?? "") +
                    "&ExamBody=" + Uri.EscapeDataString(ExamBody ?? "") +
                    "&NewDate=" + Uri.EscapeDataString(NewDate ?? "") +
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
