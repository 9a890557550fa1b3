/*
 * Sends a teacher's request to copy an exam's results into the grades book as one GET with four
 * numbers, and returns the server's text as is.
 */
namespace StudentApp.RestControllerTeacher;

/// <summary>
/// Writes an exam's results into the grades book, scaled to 20 or 100.
/// </summary>
internal class AddExamGradesIntoGradesBook
{
    #region MyMethods
    public async Task<string> GetAll(long TeacherId=0, long ExamId=0, int Scale=0, int Id=0)
    {
         string content = "";
        try
        {
            HttpClient cHttpClient = new HttpClient();
            cHttpClient.BaseAddress = new Uri(App.AppSiteUrl);

            cHttpClient.DefaultRequestHeaders.Accept.Clear();
            cHttpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("Application/json"));

            // TeacherId 2, ExamId 8, Scale 20 and Id 0 give
            // AddExamGradesIntoGradesBook?TeacherId=2&ExamId=8&Scale=20&Id=0; Scale is not checked
            // here.
            HttpResponseMessage cHttpResponseMessage = await cHttpClient.GetAsync("api/UserApp/AddExamGradesIntoGradesBook?TeacherId=" + TeacherId + "&ExamId=" + ExamId + "&Scale=" + Scale + "&Id=" + Id);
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
