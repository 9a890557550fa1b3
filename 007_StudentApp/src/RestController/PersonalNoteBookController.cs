/*
 * Sends every note field in the query of one GET, so a single request shape serves listing, adding
 * and deleting; the server's text is returned unparsed.
 */
namespace StudentApp.RestController;

/// <summary>
/// Fetches a user's personal notes; with a title and body it adds a note, and with an Id it deletes that note.
/// </summary>
internal class PersonalNoteBookController
{
    #region MyMethods
    public async Task<string> GetAll(long UserId=0, string? Title=null, string? Body=null, string? AlertDate=null, int Id=0)
    {
         string content = "";
        try
        {
            HttpClient cHttpClient = new HttpClient();
            cHttpClient.BaseAddress = new Uri(App.AppSiteUrl);

            cHttpClient.DefaultRequestHeaders.Accept.Clear();
            cHttpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("Application/json"));

            // Title, Body and AlertDate are escaped and sent empty when null, while UserId and Id
            // go as digits; a call with only UserId 5 sends UserId=5&Title=&Body=&AlertDate=&Id=0.
            HttpResponseMessage cHttpResponseMessage = await cHttpClient.GetAsync("api/UserApp/GetPersonalNoteBook?UserId=" + UserId + "&Title=" + Uri.EscapeDataString(Title ?? "") + "&Body=" + Uri.EscapeDataString(Body ?? "") + "&AlertDate=" + Uri.EscapeDataString(AlertDate ?? "") + "&Id=" + Id);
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
