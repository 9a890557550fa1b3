/*
 * Wraps the student quiz endpoints. Each static method builds a path under /api/v1/students/ from
 * the Id of Global.SelectedUserDetailModel, which must be set first. It sends the path through the
 * shared DataAccess GET or POST helpers and parses the text reply with Json.NET. Every method
 * catches exceptions and logs them through Serilog. It then returns a fallback instead of
 * throwing: an empty list, a blank QuizDetailModel or null, depending on the method.
 */
using Serilog;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RestSharp;
using StudentApp.Helpers;
using StudentApp.Models;
using StudentApp.SupportingFiles;
using Xamarin.Essentials;


namespace StudentApp.DataAccess
{
    public class QuizDataAccess
    {
        public QuizDataAccess()
        {

        }

        /// <summary>
        /// Reads the quiz list of the selected student; student Id 42 gives
        /// /api/v1/students/42/quizlist. An empty reply and a failed call both give an empty list,
        /// so the caller cannot tell them apart.
        /// </summary>
        public static async Task<List<QuizList>> CallGetQuizListAPI()
        {
            try
            {
                var restApiResponce = await DataAccess.CallURLEncodedGetAPI("/api/v1/students/" + Global.SelectedUserDetailModel.Id + "/quizlist");

                var responceObj = new List<QuizList>();

                if (!string.IsNullOrEmpty(restApiResponce))
                {
                    responceObj = JsonConvert.DeserializeObject<List<QuizList>>(restApiResponce);
                }

                return responceObj;
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "CallGetQuizListAPI failed!");
            }

            return new List<QuizList>();
        }

        /// <summary>
        /// Loads one quiz: student Id 42 and QuizID 7 give /api/v1/students/42/quizzes/7. An empty
        /// reply or a failure gives a new QuizDetailModel with default values rather than null.
        /// </summary>
        public static async Task<QuizDetailModel> CallGetQuizDetailAPI(int QuizID)
        {
            try
            {
                var restApiResponce = await DataAccess.CallURLEncodedGetAPI("/api/v1/students/" + Global.SelectedUserDetailModel.Id + "/quizzes/" + QuizID);

                var responceObj = new QuizDetailModel();
                if (!string.IsNullOrEmpty(restApiResponce))
                {
                    responceObj = JsonConvert.DeserializeObject<QuizDetailModel>(restApiResponce);
                }

                return responceObj;
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "CallGetQuizDetailAPI failed!");
            }

            return new QuizDetailModel();
        }

        /// <summary>
        /// Same handling as CallGetQuizDetailAPI, but on the /preview sub-path of the quiz.
        /// </summary>
        public static async Task<QuizDetailModel> CallGetQuizDetailPreviewAPI(int QuizID)
        {
            try
            {
                var restApiResponce = await DataAccess.CallURLEncodedGetAPI("/api/v1/students/" + Global.SelectedUserDetailModel.Id + "/quizzes/" + QuizID + "/preview");

                QuizDetailModel responceObj = new QuizDetailModel();
                if (!string.IsNullOrEmpty(restApiResponce))
                {
                    responceObj = JsonConvert.DeserializeObject<QuizDetailModel>(restApiResponce);
                }

                return responceObj;
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "CallGetQuizDetailPreviewAPI failed!");
            }

            return new QuizDetailModel();
        }

        /// <summary>
        /// Posts with no form fields and reads the reply as a JSON string literal, so a quoted
        /// "abc" yields abc. An empty reply gives an empty string. A failure gives null, and so
        /// does a reply that is not a JSON string, because parsing throws.
        /// </summary>
        public static async Task<string> CallPostQuizAttemptAPI(int QuizID)
        {
            try
            {
                var restApiResponce = await DataAccess.CallURLEncodedPostAPI("/api/v1/students/" + Global.SelectedUserDetailModel.Id + "/quizzes/" + QuizID + "/quizAttempt");

                var responceObj = "";
                if (!string.IsNullOrEmpty(restApiResponce))
                {
                    responceObj = JsonConvert.DeserializeObject<string>(restApiResponce);
                }

                return responceObj;
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "CallPostQuizAttemptAPI failed!");
            }

            return null;
        }

        public static async Task<string> CallPostQuizSubmitAPI(int QuizID, int TimeTakenInSeconds, List<QuizQuestionAnswerUpdated> quizQuestionAnswerUpdated)
        {
            try
            {
                // The answers travel as a raw JSON array in the body. The quiz number and the time
                // taken become the last two path segments, so quiz 7 taking 90 seconds ends in
                // /quizzes/7/90. The server reply is returned unparsed.
                var json = JsonConvert.SerializeObject(quizQuestionAnswerUpdated);

                return await DataAccess.CallRawJSONPostAPI("/api/v1/students/" + Global.SelectedUserDetailModel.Id + "/quizzes/" + QuizID + "/" + TimeTakenInSeconds, json);
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "CallPostQuizSubmitAPI failed!");
            }

            return null;
        }

        /// <summary>
        /// Passes the three ids as strings straight into the path and hands back the raw reply
        /// text. Both an empty reply and a failure give null.
        /// </summary>
        public static async Task<string> DownloadQuizResource(string QuizID, string ResourceID, string QuestionID)
        {
            try
            {
                var response = await DataAccess.CallURLEncodedGetAPI("/api/v1/students/" + Global.SelectedUserDetailModel.Id + "/quizzes/resources/" + QuizID + "/" + ResourceID + "/" + QuestionID);

                if (!string.IsNullOrEmpty(response))
                {
                    return response;
                }

                return null;
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "DownloadQuizResource failed!");
            }

            return null;
        }


        /// <summary>
        /// Reads the reply as a JSON string exactly like CallPostQuizAttemptAPI: an empty string on
        /// an empty reply, null on failure.
        /// </summary>
        public static async Task<string> PostArchiveQuiz(int quizId)
        {
            try
            {
                var URL = $"api/v1/students/{Global.SelectedUserDetailModel.Id}/quizzes/" + quizId + "/archive";
                var restApiResponce = await DataAccess.CallURLEncodedPostAPI(URL);

                var responceObj = "";
                if (!string.IsNullOrEmpty(restApiResponce))
                {
                    responceObj = JsonConvert.DeserializeObject<string>(restApiResponce);
                }

                return responceObj;
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "PostArchiveQuiz failed!");
            }

            return null;
        }


        /// <summary>
        /// Sends the same quizAttempt request as CallPostQuizAttemptAPI, with the path written
        /// without a leading slash, and handles the reply the same way.
        /// </summary>
        public static async Task<string> PostQuizAttempt(int quizId)
        {
            try
            {
                var URL = $"api/v1/students/{Global.SelectedUserDetailModel.Id}/quizzes/" + quizId + "/quizAttempt";
                var restApiResponce = await DataAccess.CallURLEncodedPostAPI(URL);

                var responceObj = "";
                if (!string.IsNullOrEmpty(restApiResponce))
                {
                    responceObj = JsonConvert.DeserializeObject<string>(restApiResponce);
                }

                return responceObj;
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "PostQuizAttempt failed!");
            }

            return null;
        }
    }
}
