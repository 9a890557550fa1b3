/*
 * Asks the server's api/UserApp/Cook endpoint for data tied to one teacher id and returns the
 * response body as raw text, leaving any parsing to the caller.
 */
namespace StudentApp.RestControllerCook
{
    using System;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Threading.Tasks;

    internal class CookController
    {
        public async Task<string> GetAll(long TeacherId = 0)
        {
            // Callers get three outcomes: body text on success, null on a non-success status, and
            // this empty string if the request throws.
            string content = "";
            try
            {
                HttpClient client = new HttpClient();
                client.BaseAddress = new Uri(App.AppSiteUrl);

                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("Application/json"));
                var response = await client.GetAsync("api/UserApp/Cook?TeacherId=" + TeacherId.ToString());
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
