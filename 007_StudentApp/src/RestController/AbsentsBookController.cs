/*
 * Sends a GET request for a student's absence records to the app's web API and returns the raw
 * response body. A read/write flag, a record id and optional reply text travel in the same query
 * string.
 */
namespace StudentApp.RestController;

internal class AbsentsBookController
{
    #region MyMethods
    public async Task<string> GetAll(long StudentId=0, byte ReadWrite=0,int Id=0, string? ReplyText=null)
    {
         string content = "";
        try
        {
            HttpClient cHttpClient = new HttpClient();
            cHttpClient.BaseAddress = new Uri(App.AppSiteUrl);

            cHttpClient.DefaultRequestHeaders.Accept.Clear();
            cHttpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("Application/json"));

            // ReplyText is escaped so spaces, ampersands or non-Latin text can't split the query;
            // null is sent as an empty value.
            HttpResponseMessage cHttpResponseMessage = await cHttpClient.GetAsync("api/UserApp/GetStudentAbsents?StudentId=" + StudentId + "&ReadWrite=" + ReadWrite + "&Id=" + Id + "&ReplyText=" + Uri.EscapeDataString(ReplyText ?? ""));
            if (cHttpResponseMessage.IsSuccessStatusCode)
            {
                content = await cHttpResponseMessage.Content.ReadAsStringAsync();
                return content;
			}
            else
			{
				// A failed status returns null, while an exception falls through to return the
				// empty string.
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
