/*
 * Asks the app's web API for the assistant belonging to a student by HTTP GET, returning the
 * response body as text.
 */
namespace StudentApp.RestController;

internal class AssistantController
{
    #region MyMethods
    public async Task<string> GetAll(long StudentId=0)
    {
         string content = "";
        try
        {
            HttpClient cHttpClient = new HttpClient();
            cHttpClient.BaseAddress = new Uri(App.AppSiteUrl);

            cHttpClient.DefaultRequestHeaders.Accept.Clear();
            cHttpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("Application/json"));

            HttpResponseMessage cHttpResponseMessage = await cHttpClient.GetAsync("api/UserApp/GetAssistant?StudentId=" + StudentId);
            if (cHttpResponseMessage.IsSuccessStatusCode)
            {
                content = await cHttpResponseMessage.Content.ReadAsStringAsync();
                return content;
			}
            else
			{
				// Callers get null for an unsuccessful status code but the empty string when the
				// request throws, since content is still empty then.
				return null;
			}
		}
        catch
        {
        }
		return content;
	}
	#endregion
}
