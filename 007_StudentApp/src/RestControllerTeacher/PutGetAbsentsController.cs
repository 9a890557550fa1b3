/*
 * Sends teacher, student, course, class and flag values in one GET and returns the reply body as
 * text; no value is escaped because all five are numbers.
 */
namespace StudentApp.RestControllerTeacher;

/// <summary>
/// Records and fetches absences and late arrivals of a class's students; flag picks the action.
/// </summary>
internal class PutGetAbsentsController
{
    #region MyMethods
    public async Task<string> GetAll(long TeacherId=0, long StudentId=0, int CourseId=0, int flag=0, int TeacherClassId=0)
    {
         string content = "";
        try
        {
            HttpClient cHttpClient = new HttpClient();
            cHttpClient.BaseAddress = new Uri(App.AppSiteUrl);

            cHttpClient.DefaultRequestHeaders.Accept.Clear();
            cHttpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("Application/json"));

            // TeacherId 2, StudentId 15, CourseId 3, flag 1 and TeacherClassId 6 give
            // PutGetAbsents?TeacherId=2&StudentId=15&CourseId=3&flag=1&TeacherClassId=6.
            HttpResponseMessage cHttpResponseMessage = await cHttpClient.GetAsync("api/UserApp/PutGetAbsents?TeacherId=" + TeacherId + "&StudentId=" + StudentId + "&CourseId=" + CourseId + "&flag=" + flag + "&TeacherClassId=" + TeacherClassId);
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
		// An exception, such as having no network, ends here with the empty string.
		return content;
	}
	#endregion
}
