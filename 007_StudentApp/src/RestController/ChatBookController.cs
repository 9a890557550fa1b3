namespace StudentApp.RestController;

/// <summary>
/// Fetches a student's messages with teachers; with a teacher and text it sends one, and with an Id it deletes that one.
/// </summary>
internal class ChatBookController
{
    #region MyMethods
    /// <summary>
    /// A null result means a non-success status; after an exception the result is an empty string,
    /// so callers must tell the two apart.
    /// </summary>
    public async Task<string> GetAll(long StudentId=0, long TeacherId=0, string? Message=null, int Id=0)
    {
         string content = "";
        try
        {
            HttpClient cHttpClient = new HttpClient();
            cHttpClient.BaseAddress = new Uri(App.AppSiteUrl);

            cHttpClient.DefaultRequestHeaders.Accept.Clear();
            cHttpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("Application/json"));

            HttpResponseMessage cHttpResponseMessage = await cHttpClient.GetAsync("api/UserApp/GetChatBook?StudentId=" + StudentId + "&TeacherId=" + TeacherId + "&Message=" + Uri.EscapeDataString(Message ?? "") + "&Id=" + Id);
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
