/*
 * Passes the user id with the old and new passwords as query values of a single GET and returns
 * the server's text unparsed.
 */
namespace StudentApp.RestController;

/// <summary>
/// Changes a user's password after checking the old one.
/// </summary>
internal class SetNewPasswordController
{
    #region MyMethods
    public async Task<string> GetAll(long UserId=0, string? OldPassword=null, string? NewPassword=null)
    {
         string content = "";
        try
        {
            HttpClient cHttpClient = new HttpClient();
            cHttpClient.BaseAddress = new Uri(App.AppSiteUrl);

            cHttpClient.DefaultRequestHeaders.Accept.Clear();
            cHttpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("Application/json"));

            // Both passwords are escaped so a + or & in one is kept, e.g. p+q becomes p%2Bq; a
            // null password is sent as an empty value.
            HttpResponseMessage cHttpResponseMessage = await cHttpClient.GetAsync("api/UserApp/SetNewPassword?UserId=" + UserId + "&OldPassword=" + Uri.EscapeDataString(OldPassword ?? "") + "&NewPassword=" + Uri.EscapeDataString(NewPassword ?? ""));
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
