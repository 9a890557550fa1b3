/*
 * Sends the student, gift and score in one GET and returns the body as text; an error status gives
 * null and a caught exception gives an empty string.
 */
namespace StudentApp.RestController;

/// <summary>
/// Fetches the gifts a student can choose; with a GiftId it spends the student's score on that gift.
/// </summary>
internal class GiftsBookController
{
    #region MyMethods
    public async Task<string> GetAll(long StudentId=0, int GiftId=0, int MyScore=0)
    {
         string content = "";
        try
        {
            HttpClient cHttpClient = new HttpClient();
            cHttpClient.BaseAddress = new Uri(App.AppSiteUrl);

            cHttpClient.DefaultRequestHeaders.Accept.Clear();
            cHttpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("Application/json"));

            // MyScore is sent as the caller passes it, so the value on the device goes to the
            // server with each request.
            HttpResponseMessage cHttpResponseMessage = await cHttpClient.GetAsync("api/UserApp/GetGiftsBook?StudentId=" + StudentId + "&GiftId=" + GiftId + "&MyScore=" + MyScore);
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
		// Only an exception reaches this line, and content is still "" then, which callers must
		// tell apart from a real response.
		return content;
	}
	#endregion
}
