/*
 * Sends the user name and password as query values of one GET and returns the server's text: the
 * body on success, null on an error status, and empty if the call throws.
 */
namespace StudentApp.RestController;

/// <summary>
/// Signs a user in: answers the user's id, name and role, or the reason the sign-in failed.
/// </summary>
internal class LoginController
{
    #region MyMethods
    public async Task<string> GetAll(string? UserName=null, string? Password=null)
    {
         string content = "";
        try
        {
            HttpClient cHttpClient = new HttpClient();
            cHttpClient.BaseAddress = new Uri(App.AppSiteUrl);

            cHttpClient.DefaultRequestHeaders.Accept.Clear();
            cHttpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("Application/json"));

            // Each value is escaped so characters such as & or = stay inside it, e.g. a&b is sent
            // as a%26b; a null value becomes an empty parameter.
            HttpResponseMessage cHttpResponseMessage = await cHttpClient.GetAsync("api/UserApp/GetLogin?UserName=" + Uri.EscapeDataString(UserName ?? "") + "&Password=" + Uri.EscapeDataString(Password ?? ""));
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
