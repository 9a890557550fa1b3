/*
 * Requests api/UserApp/GetStudentClass for a school, level and class and returns the response body
 * as raw text.
 */
namespace StudentApp.RestControllerTeacher
{
    using System;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Threading.Tasks;

    internal class StudentsController
    {
        public async Task<string> GetAll(long SchoolId = 0, int LevelId = 0, int ClassId = 0)
        {
            // Callers can tell failures apart: null for a non-success status, empty string if the
            // request threw.
            string content = "";
            try
            {
                HttpClient client = new HttpClient();
                client.BaseAddress = new Uri(App.AppSiteUrl);

                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("Application/json"));
                // All three arguments are numbers, so no escaping is needed; defaults produce
                // ?SchoolId=0&LevelId=0&ClassId=0.
                var response = await client.GetAsync("api/UserApp/GetStudentClass" +
                                                     "?SchoolId=" + SchoolId.ToString() + 
                                                     "&LevelId=" + LevelId.ToString() + 
                                                     "&ClassId=" + ClassId.ToString());
                // Any 2xx status counts as success.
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
