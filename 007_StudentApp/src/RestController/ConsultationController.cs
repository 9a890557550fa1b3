/*
 * Sends all four arguments as query values in one GET and returns the raw body, null on an error
 * status, or an empty string when the request throws.
 */
namespace StudentApp.RestController;

/// <summary>
/// Fetches a student's consultation requests; with request text it adds one, and with an Id it deletes that one.
/// </summary>
internal class ConsultationController
{
    #region MyMethods
    public async Task<string> GetAll(long StudentId=0, int Id=0, int RequestType=0, string? RequestText=null)
    {
         string content = "";
        try
        {
            HttpClient cHttpClient = new HttpClient();
            cHttpClient.BaseAddress = new Uri(App.AppSiteUrl);

            cHttpClient.DefaultRequestHeaders.Accept.Clear();
            cHttpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("Application/json"));

            // Only RequestText is escaped, so spaces, & or = in it stay inside its value; null
            // becomes an empty value and omitted numbers go in as 0.
            HttpResponseMessage cHttpResponseMessage = await cHttpClient.GetAsync("api/UserApp/GetConsultation?StudentId=" + StudentId + "&Id=" + Id + "&RequestType=" + RequestType + "&RequestText=" + Uri.EscapeDataString(RequestText ?? ""));
            if (cHttpResponseMessage.IsSuccessStatusCode)
            {
                content = await cHttpResponseMessage.Content.ReadAsStringAsync();
                return content;
			}
            else
			{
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
