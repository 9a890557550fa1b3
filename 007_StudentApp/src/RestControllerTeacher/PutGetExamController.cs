/*
 * Sends a single GET to api/UserApp/PutGetExam with all thirteen exam arguments in the query
 * string and returns the response body as text. Every argument is optional and is sent even when
 * left at its default, so a bare call still transmits Title=, Id=0 and the rest.
 */
namespace StudentApp.RestControllerTeacher
{
    using System;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Threading.Tasks;

    internal class PutGetExamController
    {
        public async Task<string> GetAll(long TeacherId = 0, string Title = null, string ExamSheet = null, string ExamDate = null,
                                        string StartTime = null, string EndTime = null, int QuestionCount = 0,
                                        bool IsNegativePoint = false, bool IsAddToGrade = false, int ExamDuration = 0,
                                        bool ExamLevel = false, int Id = 0, int TeacherClassId = 0) {
            // Stays empty if anything below throws, becomes null on a non-success status, and
            // holds the body otherwise.
            string content = "";
            try
            {
                HttpClient client = new HttpClient();
                // The request path below is relative, so it resolves against this base; a
                // malformed App.AppSiteUrl makes the Uri constructor throw and the method returns
                // the empty string.
                client.BaseAddress = new Uri(App.AppSiteUrl);

                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("Application/json"));               
                // Text values are null-coalesced then escaped, so a null Title goes out as Title=
                // and "A & B" as A%20%26%20B; bools go out as True or False and ints as plain
                // digits.
                var response = await client.GetAsync("api/UserApp/PutGetExam" +
                                                     "?TeacherId=" + TeacherId.ToString() +
                                                     "&Title=" + Uri.EscapeDataString(Title ?? "") +
                                                     "&ExamSheet=" + Uri.EscapeDataString(ExamSheet ?? "") +
                                                     "&ExamDate=" + Uri.EscapeDataString(ExamDate ?? "") +
                                                     "&StartTime=" + Uri.EscapeDataString(StartTime ?? "") +
                                                     "&EndTime=" + Uri.EscapeDataString(EndTime ?? "") +
                                                     "&QuestionCount=" + QuestionCount.ToString() +
                                                     "&IsNegativePoint=" + IsNegativePoint.ToString() +
                                                     "&IsAddToGrade=" + IsAddToGrade.ToString() +
                                                     "&ExamDuration=" + ExamDuration.ToString() +
                                                     "&ExamLevel=" + ExamLevel.ToString() +
                                                     "&Id=" + Id.ToString() +
                                                     "&TeacherClassId=" + TeacherClassId.ToString());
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
