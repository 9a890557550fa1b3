/*
 * Routes fetching, adding and deleting of class activities through one GET whose query carries
 * every field, and returns the server's text without parsing.
 */
namespace StudentApp.RestControllerTeacher;

/// <summary>
/// Fetches, adds and deletes a class's activities; flag picks the action.
/// </summary>
internal class PutGetActivityController
{
    #region MyMethods
    public async Task<string> GetAll(long TeacherId=0, int flag=0, string? Title=null, string? Text=null, string? File=null, int Id=0, int TeacherClassId=0)
    {
         string content = "";
        try
        {
            HttpClient cHttpClient = new HttpClient();
            cHttpClient.BaseAddress = new Uri(App.AppSiteUrl);

            cHttpClient.DefaultRequestHeaders.Accept.Clear();
            cHttpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("Application/json"));

            // Title, Text and File are escaped, so a space is sent as %20 and an & cannot start a
            // new parameter; null strings go as empty values.
            HttpResponseMessage cHttpResponseMessage = await cHttpClient.GetAsync("api/UserApp/PutGetActivity?TeacherId=" + TeacherId + "&flag=" + flag + "&Title=" + Uri.EscapeDataString(Title ?? "") + "&Text=" + Uri.EscapeDataString(Text ?? "") + "&File=" + Uri.EscapeDataString(File ?? "") + "&Id=" + Id + "&TeacherClassId=" + TeacherClassId);
            if (cHttpResponseMessage.IsSuccessStatusCode)
            {
                content = await cHttpResponseMessage.Content.ReadAsStringAsync();
                return content;
			}
            else
			{
				// An error status gives null; a thrown exception gives the empty string instead.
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
