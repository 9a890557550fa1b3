namespace StudentApp.RestController;

/// <summary>
/// Fetches the polls open to a student, and records the reply (1 to 5) the student gives to one of them.
/// </summary>
internal class PollingController
{
    #region MyMethods
    /// <summary>
    /// A null result means a non-success status; after an exception the result is an empty string,
    /// so callers must tell the two apart.
    /// </summary>
    public async Task<string> GetAll(long StudentId=0, int Reply=0, int Id=0)
    {
         string content = "";
        try
        {
            HttpClient cHttpClient = new HttpClient();
            cHttpClient.BaseAddress = new Uri(App.AppSiteUrl);

            cHttpClient.DefaultRequestHeaders.Accept.Clear();
            cHttpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("Application/json"));

            HttpResponseMessage cHttpResponseMessage = await cHttpClient.GetAsync("api/UserApp/GetPolling?StudentId=" + StudentId + "&Reply=" + Reply + "&Id=" + Id);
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
