/*
 * Packs a student's reply fields and an action flag into one GET query, letting the server list,
 * add or delete replies, and returns its text as is.
 */
namespace StudentApp.RestController;

/// <summary>
/// Fetches, adds and deletes a student's replies to a homework; flag picks the action.
/// </summary>
internal class ReplyStudentToHomeWorkController
{
    #region MyMethods
    public async Task<string> GetAll(long StudentId=0, int HomeWorkId=0, string? Title=null, string? Text=null, string? File=null, int flag=0)
    {
         string content = "";
        try
        {
            HttpClient cHttpClient = new HttpClient();
            cHttpClient.BaseAddress = new Uri(App.AppSiteUrl);

            cHttpClient.DefaultRequestHeaders.Accept.Clear();
            cHttpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("Application/json"));

            // Title, Text and File are escaped, so a file path such as a/b is sent as a%2Fb; null
            // strings go as empty values, and HomeWorkId and flag go as digits.
            HttpResponseMessage cHttpResponseMessage = await cHttpClient.GetAsync("api/UserApp/GetReplyStudentToHomeWork?StudentId=" + StudentId + "&HomeWorkId=" + HomeWorkId + "&Title=" + Uri.EscapeDataString(Title ?? "") + "&Text=" + Uri.EscapeDataString(Text ?? "") + "&File=" + Uri.EscapeDataString(File ?? "") + "&flag=" + flag);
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
