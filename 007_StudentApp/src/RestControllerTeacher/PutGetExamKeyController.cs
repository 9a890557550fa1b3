/*
 * Passes six numeric values, including key and Del, to api/UserApp/PutGetExamKey in a GET query
 * and returns the response body as text.
 */
namespace StudentApp.RestControllerTeacher
{
    using System;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Threading.Tasks;

    internal class PutGetExamKeyController
    {
        public async Task<string> GetAll(long TeacherId = 0, int key = 0, long ExamId = 0, int QuestionNo = 0, int TeacherClassId = 0, int Del = 0)
        {
            // Left empty when an exception occurs; set to null for a non-success status.
            string content = "";
            try
            {
                HttpClient client = new HttpClient();
                client.BaseAddress = new Uri(App.AppSiteUrl);

                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("Application/json"));
                // No argument is text, so nothing needs escaping; a call with all defaults
                // requests
                // api/UserApp/PutGetExamKey?TeacherId=0&key=0&ExamId=0&QuestionNo=0&TeacherClassId=0&Del=0.
                var response = await client.GetAsync("api/UserApp/PutGetExamKey" +
                    "?TeacherId=" + TeacherId.ToString() +
                    "&key=" + key.ToString() +
                    "&ExamId=" + ExamId.ToString() +
                    "&QuestionNo=" + QuestionNo.ToString() +
                    "&TeacherClassId=" + TeacherClassId.ToString() + 
                    "&Del=" + Del.ToString());
                // Only 2xx status codes count as success here.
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
