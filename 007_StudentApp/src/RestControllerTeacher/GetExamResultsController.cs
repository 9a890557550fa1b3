/*
 * Requests exam results for a teacher with one GET built from ExamId, StudentId and flag, and
 * returns the server's text without parsing it.
 */
namespace StudentApp.RestControllerTeacher;

/// <summary>
/// Fetches an exam's results: flag 0 gives every student's summary, 1 one student's answers with the keys.
/// </summary>
internal class GetExamResultsController
{
    #region MyMethods
    public async Task<string> GetAll(long ExamId=0, long StudentId=0, int flag=0)
    {
         string content = "";
        try
        {
            HttpClient cHttpClient = new HttpClient();
            cHttpClient.BaseAddress = new Uri(App.AppSiteUrl);

            cHttpClient.DefaultRequestHeaders.Accept.Clear();
            cHttpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("Application/json"));

            // All three values are sent every time, defaults included: ExamId 4 alone gives
            // GetExamResults?ExamId=4&StudentId=0&flag=0.
            HttpResponseMessage cHttpResponseMessage = await cHttpClient.GetAsync("api/UserApp/GetExamResults?ExamId=" + ExamId + "&StudentId=" + StudentId + "&flag=" + flag);
            if (cHttpResponseMessage.IsSuccessStatusCode)
            {
                content = await cHttpResponseMessage.Content.ReadAsStringAsync();
                return content;
			}
            else
			{
				// An error status gives null, rather than the empty string a thrown exception
				// leads to.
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
