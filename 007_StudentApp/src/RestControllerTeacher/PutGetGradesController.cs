/*
 * Sends grade data for a teacher, student and course to api/UserApp/PutGetGrades as GET query
 * parameters and returns the response body as a string. Message and NewDate are escaped text, with
 * null sent as an empty value, Grade is a decimal, and the other seven values are whole numbers.
 */
namespace StudentApp.RestControllerTeacher
{
    using System;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Threading.Tasks;

    internal class PutGetGradesController
    {
        public async Task<string> GetAll(long TeacherId = 0, long StudentId = 0, int CourseId = 0,
                                        string Message = null, decimal Grade = 0, int GradeType = 0,
                                        string NewDate = null, int Id = 0, int TeacherClassId = 0, int ClassId = 0)
        {
            // Three outcomes reach the caller: response text, null for a non-success status, or
            // this empty string when an exception is caught.
            string content = "";
            try
            {
                HttpClient client = new HttpClient();
                // Built fresh on each call; the relative endpoint path resolves against
                // App.AppSiteUrl.
                client.BaseAddress = new Uri(App.AppSiteUrl);

                client.DefaultRequestHeaders.Accept.Clear();
                // Media type names are case-insensitive, so this Accept value asks for JSON just
                // like the lowercase form.
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("Application/json"));
                // Grade is formatted with the invariant culture, so the decimal separator does not
                // depend on the device. For example, 12.5 is always sent as "12.5".
                var response = await client.GetAsync("api/UserApp/PutGetGrades" +
                                                     "?TeacherId=" + TeacherId.ToString() +
                                                     "&StudentId=" + StudentId.ToString() +
                                                     "&CourseId=" + CourseId.ToString() +
                                                     "&Message=" + Uri.EscapeDataString(Message ?? "") +
                                                     "&Grade=" + Grade.ToString(System.Globalization.CultureInfo.InvariantCulture) +
                                                     "&GradeType=" + GradeType.ToString() +
                                                     "&NewDate=" + Uri.EscapeDataString(NewDate ?? "") +
                                                     "&Id=" + Id.ToString() +
                                                     "&TeacherClassId=" + TeacherClassId.ToString() +
                                                     "&ClassId=" + ClassId.ToString());
                // Any 2xx status reads the body; other statuses, such as 404 or 500, yield null.
                if (response.IsSuccessStatusCode)
                {
                    content = await response.Content.ReadAsStringAsync();
                }
                else
                {
                    content = null;
                }
            }
            catch
            {

            }
            return content;
        }

    }
}
