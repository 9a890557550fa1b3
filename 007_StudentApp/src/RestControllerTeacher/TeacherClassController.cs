/*
 * Requests api/UserApp/GetTeacherClass for one teacher id and returns the response body as text,
 * with no parsing here.
 */
namespace StudentApp.RestControllerTeacher
{
    using System;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Threading.Tasks;

    internal class TeacherClassController
    {
        public async Task<string> GetAll(long TeacherId = 0)
        {
            // Result is the body on success, null on a non-success status, and empty if the call
            // throws.
            string content = "";
            try
            {
                HttpClient client = new HttpClient();
                client.BaseAddress = new Uri(App.AppSiteUrl);

                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("Application/json"));
                // With the default argument the query is TeacherId=0.
                var response = await client.GetAsync("api/UserApp/GetTeacherClass?TeacherId=" + TeacherId.ToString());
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
