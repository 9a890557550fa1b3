/*
 * Wraps the school API's student homework endpoints: listing, detail, submissions, submission and
 * resource files, archiving and the per-homework message thread. Most calls build a route and go
 * through the shared DataAccess helpers, then deserialize the body with Json.NET. The comment save
 * and the two file uploads instead build their own RestSharp request, resolving the base URL from
 * the selected user's SchoolId and sending the saved bearer token. Each method catches every
 * exception, logs it through Serilog and returns null or false, so callers must treat those values
 * as failure.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using Serilog;
using StudentApp.Helpers;
using StudentApp.Models;
using StudentApp.Resources;
using StudentApp.SupportingFiles;
using System.Threading.Tasks;
using Xamarin.Essentials;
using File = System.IO.File;

namespace StudentApp.DataAccess
{
    /// <summary>
    /// Holds only static calls with no state of their own. Global.SelectedUserDetailModel must be
    /// set before any method that reads it; if it is not, the resulting exception is caught and the
    /// method returns its failure value.
    /// </summary>
    public class HomeworkDataAccess
    {
        public static async System.Threading.Tasks.Task<HomeworkListDataModel> CallAPIToGetHomeworkListing()
        {
            try
            {
                var homeworkAPIString = await DataAccess.CallURLEncodedGetAPI("/api/v1/students/" + Global.SelectedUserDetailModel.Id + "/homeworklist");
                var homeworkDataModel = JsonConvert.DeserializeObject<HomeworkListDataModel>(homeworkAPIString);
                // An empty list is turned into null, so null means either no homework or a failed
                // call. A body with no HomeworkList also ends as null, through the caught
                // exception.
                return homeworkDataModel.HomeworkList.Count > 0 ? homeworkDataModel : null;
            }
            catch (Exception e)
            {
                Log.Logger.Error(e, "CallAPIToGetHomeworkListing failed!");
                return null;
            }
        }

        public static async System.Threading.Tasks.Task<HomeworkDescriptionData> CallAPIToGetHomeworkDescription(string homeworkID)
        {
            try
            {
                var homeworkDescriptionAPIString = await DataAccess.CallURLEncodedGetAPI("/api/v1/students/" + Global.SelectedUserDetailModel.Id + "/homework/" + homeworkID);
                // The model is returned as it is, so a JSON null body gives null without anything
                // being logged.
                var homeworkDescriptionDataModel = JsonConvert.DeserializeObject<HomeworkDescriptionData>(homeworkDescriptionAPIString);
                return homeworkDescriptionDataModel;
            }
            catch (Exception e)
            {
                Log.Logger.Error(e, "CallAPIToGetHomeworkDescription failed!");
                return null;
            }
        }

        public static async System.Threading.Tasks.Task<string> CallAPIForUploadingDocuments(string homeworkID, string studentComment, string submissionFileName, byte[] submissionFileData)
        {
            try
            {
                var uploadAssessmentString = "";

                var multiParameters = new Dictionary<string, string>();
                multiParameters.Add("StudentID", Global.SelectedUserDetailModel.Id.ToString());
                multiParameters.Add("HomeworkID", homeworkID);
                multiParameters.Add("StudentComment", studentComment);

                // The form carries StudentID, HomeworkID and StudentComment beside the file bytes
                // and name, and the raw response string from MultipartHomeworkUpload is returned.
                uploadAssessmentString = await DataAccess.MultipartHomeworkUpload("/api/v1/students/" + Global.SelectedUserDetailModel.Id + "/mobile/homework", multiParameters, null, submissionFileData, null, submissionFileName);

                return uploadAssessmentString;
            }
            catch (Exception e)
            {
                Log.Logger.Error(e, "CallAPIForUploadingDocuments failed!");
                return null;
            }
        }

        public static async System.Threading.Tasks.Task<string> GetHomeworkSubmissionFile(string homeworkSubmissionResourceID, string studentID)
        {
            try
            {
                // The body is a JSON string literal, so DeserializeObject<string> strips its
                // quotes and escapes, and an empty result is then turned into null.
                var fileDataAsJsonString = await DataAccess.CallURLEncodedGetAPI($"api/v1/students/{studentID}/homework/submissionFile/{homeworkSubmissionResourceID}");

                // Ensure that string is not null or empty
                var file = JsonConvert.DeserializeObject<string>(fileDataAsJsonString);
                return String.IsNullOrEmpty(file) ? null : file;
            }
            catch (Exception e)
            {
                Log.Logger.Error(e, "GetHomeworkSubmissionFile failed!");
                return null;
            }
        }

        public static async Task<string> SaveHomeworkComment(string homeworkId, string comment, List<string> alreadySubmittedFIlesIds)
        {
            try
            {
                // This builds its own RestSharp client so that it can send a hand-built JSON body,
                // and the base URL is resolved on every call from the selected user's SchoolId.
                RestClient client = new RestClient(await Constants.GetBaseUrl(Global.SelectedUserDetailModel.SchoolId.ToString()) + "api/v1/students/" + Global.SelectedUserDetailModel.Id + "/homework");
                client.Timeout = -1;
                var request = new RestRequest(Method.POST);
                request.AddHeader("Content-type", "application/json");
                request.AddHeader("Authorization", "Bearer " + SettingsHelper.SavedToken);
                request.AddHeader("ProxyType", "mcas");
                request.AddHeader("SchoolID", Global.SelectedUserDetailModel.SchoolId.ToString());
                request.AddHeader("studentID", Global.SelectedUserDetailModel.Id.ToString());
                // This builds the inside of the SubmissionResources array by hand. For ids 5 and 9
                // it gives {"HomeworkSubmissionResourceID": 5},{"HomeworkSubmissionResourceID":
                // 9}, with commas only between items. A null or empty list leaves it empty, so the
                // array becomes [].
                var submisionIDs = "";
                if (alreadySubmittedFIlesIds != null && alreadySubmittedFIlesIds.Count > 0)
                {
                    for (int i = 0; i < alreadySubmittedFIlesIds.Count; i++)
                    {
                        submisionIDs += "{";
                        submisionIDs +=  "\"HomeworkSubmissionResourceID\": "+ alreadySubmittedFIlesIds[i];

                        submisionIDs += "}";
                        if (i < alreadySubmittedFIlesIds.Count - 1)
                        {
                            submisionIDs += ",";
                        }
                    }
                }

                // JsonConvert.ToString returns a full quoted JSON literal with quotes, backslashes
                // and control characters escaped. The Substring then drops the outer quotes so the
                // text can sit inside the quotes the template writes. A null comment becomes "",
                // and Substring(1, 0) then yields an empty string.
                var escapedComment = JsonConvert.ToString(comment ?? string.Empty);
                escapedComment = escapedComment.Substring(1, escapedComment.Length - 2);

                // homeworkId is inserted without quotes, and the escaped comment is placed with
                // one space either side inside its quotes, so those spaces become part of
                // StudentComment.
                var body = @"{
    ""HomeworkID"": " + homeworkId + @" ,
    ""StudentComment"": "" " + escapedComment + @" "",
    ""SubmissionResources"": [" + submisionIDs + @"]
}";
                request.AddParameter("application/json", body, ParameterType.RequestBody);
                // The body is returned whatever the HTTP status is; only a thrown exception turns
                // into null.
                var response = await client.ExecutePostTaskAsync(request);
                return response.Content;
            }
            catch (Exception e)
            {
                Log.Logger.Error(e, "SaveHomeworkComment failed!");
                return null;
            }

        }

      
        public static async Task<string> SaveHomeworkFile(string homeworkId, byte[] fileData, string fileName)
        {
            try
            {
                var baseUrl = await Constants.GetBaseUrl(Global.SelectedUserDetailModel.SchoolId.ToString());
                // The file is posted as multipart form data to the homework's submissionFile
                // route. The file part is named FileData, and the name is repeated as a separate
                // FileName field.
                RestClient client = new RestClient(baseUrl + "api/v1/students/" + Global.SelectedUserDetailModel.Id + "/homework/" + homeworkId + "/submissionFile");
                client.Timeout = -1;
                var request = new RestRequest(Method.POST);
                request.AddHeader("SchoolID", Global.SelectedUserDetailModel.SchoolId.ToString());
                request.AddHeader("Content-type", "multipart/form-data");
                request.AddHeader("Authorization", "Bearer " + SettingsHelper.SavedToken);
                request.AddHeader("ProxyType", "VLE");
                // The file part is always labelled application/x-gzip, whatever the real type of
                // the file.
                request.AddFileBytes("FileData", fileData, fileName, "application/x-gzip");

                request.AddParameter("FileName", fileName);
                request.AlwaysMultipartFormData = true;
                var response = await client.ExecutePostTaskAsync(request);
                // One fixed server error sentence, when present, is swapped for the localized
                // AppResources.Common_ErrorMessage_Api text. Any other content passes through
                // unchanged.
                if (!String.IsNullOrEmpty(response.Content) && response.Content.Contains("An Error occurred while saving the submission file. Please check with Alvatec Support"))
                {
                    response.Content = response.Content.Replace("An Error occurred while saving the submission file. Please check with Alvatec Support", AppResources.Common_ErrorMessage_Api);
                }
                return response.Content;
            }
            catch (Exception e)
            {
                Log.Logger.Error(e, "SaveHomeworkFile failed!");
                return null;
            }
        }

        public static async System.Threading.Tasks.Task<string> CallAPIToGetResourceData(string resourceID)
        {
            try
            {
                // Constants.ResourceDataGet is a route prefix with the resource id appended. As
                // with the submission file, the JSON string literal is unwrapped and an empty
                // value becomes null.
                var fileDataAsJsonString = await DataAccess.CallURLEncodedGetAPI(Constants.ResourceDataGet + resourceID);
                var file = JsonConvert.DeserializeObject<string>(fileDataAsJsonString);
                return String.IsNullOrEmpty(file) ? null : file;
            }
            catch (Exception e)
            {
                Log.Logger.Error(e, "CallAPIToGetResourceData failed!");
                return null;
            }
        }

        public static async System.Threading.Tasks.Task<string> CallAPIToGetHomeworkResourceData(string homeworkID, string studentID)
        {
            try
            {
                // The route is HomeworkResourceDataGet, then homeworkID, then /submissionFile/,
                // then studentID. The same unwrapping and empty-to-null rule applies.
                var fileDataAsJsonString = await DataAccess.CallURLEncodedGetAPI(Constants.HomeworkResourceDataGet + homeworkID + "/submissionFile/" + studentID);
                var file = JsonConvert.DeserializeObject<string>(fileDataAsJsonString);
                return String.IsNullOrEmpty(file) ? null : file;
            }
            catch (Exception e)
            {
                Log.Logger.Error(e, "CallAPIToGetHomeworkResourceData failed!");
                return null;
            }
        }

        public static async System.Threading.Tasks.Task<bool> HideHomework(string homeworkID)
        {
            var hideHomeworkString = "";
            bool success = false;

            try
            {
                // Archiving is done with a GET to the homework's archive route, and the body is
                // read as boolean text.
                hideHomeworkString = await DataAccess.CallURLEncodedGetAPI(
                    "/api/v1/students/" + Global.SelectedUserDetailModel.Id + "/homework/" + homeworkID + "/archive");
                success = false;
                // TryParse accepts only a boolean literal such as true or True, and leaves success
                // false for any other body. An exception also leaves it false, so only an explicit
                // true from the server counts as success.
                Boolean.TryParse(hideHomeworkString, out success);
            }
            catch (Exception e)
            {
                Log.Logger.Error(e, "HideHomework failed!");
            }

            return success;
        }
        #region homework messaging

        /// <summary>
        /// Gets array of message data for specific homework comment conversation from api and deserializes to list of message models.
        /// </summary>
        /// <param name="homeworkId">Id of homework</param>
        /// <param name="studentId">Id of selected student</param>
        /// <returns>List of HomeworkMessageModel</returns>
        public static async System.Threading.Tasks.Task<List<HomeworkMessageModel>> GetHomeworkMessages(int homeworkId, int studentId)
        {
            try
            {
                var homeworkMessages = await DataAccess.CallURLEncodedGetAPI($"/api/v1/students/{studentId}/homework/{homeworkId}/message");
                // A JSON null body deserializes to null, which is the same value returned on
                // failure.
                return JsonConvert.DeserializeObject<List<HomeworkMessageModel>>(homeworkMessages);
            }
            catch (Exception e)
            {
                Log.Logger.Error(e, "GetHomeworkMessages failed!");
                return null;
            }
        }

        /// <summary>
        /// Passes homework message to api to create homework message conversation.
        /// </summary>
        /// <param name="homeworkMessage">Element of message sent in homework conversation</param>
        /// <returns>Boolean that determines success of api call and post</returns>
        public static async System.Threading.Tasks.Task<bool> PostHomeworkMessage(HomeworkMessageModel homeworkMessage)
        {
            try
            {
                // The route takes the student and homework ids from the message itself rather than
                // from Global, and the whole model is serialized as the raw JSON body.
                var apiString = $"/api/v1/students/{homeworkMessage.StudentID}/homework/{homeworkMessage.HomeworkID}/message";
                var serializedMessage = JsonConvert.SerializeObject(homeworkMessage);
                await DataAccess.CallRawJSONPostAPI(apiString, serializedMessage);
                // The response is ignored, so true means only that CallRawJSONPostAPI returned
                // without throwing.
                return true;
            }
            catch (Exception e)
            {
                Log.Logger.Error(e, "PostHomeworkMessage failed!");
                return false;
            }
        }

        public static async System.Threading.Tasks.Task<string> GetHomeworkMessageFile(int homeworkMessageId)
        {
            try
            {
                // Unlike the other file getters, this returns the response raw, without unwrapping
                // it as a JSON string.
                return await DataAccess.CallURLEncodedGetAPI($"/api/v1/students/homework/message/{homeworkMessageId}");
            }
            catch (Exception e)
            {
                Log.Logger.Error(e, "GetHomeworkMessageFile failed!");
                return null;
            }
        }

        /// <summary>
        /// Passes message arguments to postHomeworkMessageRead method in Data api.
        /// </summary>
        /// <param name="studentId">Id of student associated with homework</param>
        /// <param name="homeworkId">Id of homework associated with conversation</param>
        /// <returns>Boolean that determines success of api call and post</returns>
        public static async System.Threading.Tasks.Task<bool> PostHomeworkMessagesRead(int studentId, int homeworkId)
        {
            try
            {
                // No body is sent and the response is discarded; success is reported whenever the
                // call does not throw.
                await DataAccess.CallURLEncodedPostAPI($"/api/v1/students/{studentId}/homework/{homeworkId}/message/read");
                return true;
            }
            catch (Exception e)
            {
                Log.Logger.Error(e, "PostHomeworkMessagesRead failed!");
                return false;
            }
        }

        /// <summary>
        /// Calls api endpoint providing vle homework messaging configuration flag and deserializes boolean from api.
        /// </summary>
        /// <returns>Boolean that determines if vle homework messaging is enabled</returns>
        public static async System.Threading.Tasks.Task<bool> IsHomeworkMessagingEnabled()
        {
            try
            {
                var homeworkMessagingJson = await DataAccess.CallURLEncodedGetAPI($"/api/v1/vle/configuration/keys?keys=VLEEnableHomeworkMessage");
                // This reads the VLEEnableHomeworkMessage property of the returned object, so
                // {"VLEEnableHomeworkMessage": true} gives true. A missing key, or a value that
                // cannot be converted to bool, makes the cast throw, and the method then returns
                // false.
                var homeworkMessagingEnabled = (bool)JToken.Parse(homeworkMessagingJson).SelectToken("VLEEnableHomeworkMessage");
                return homeworkMessagingEnabled;
            }
            catch (Exception e)
            {
                Log.Logger.Error(e, "IsHomeworkMessagingEnabled failed!");
                return false;
            }
        }

        /// <summary>
        /// Passes message data to api and returns identifier of message document attachment.
        /// </summary>
        /// <param name="homeworkId">Id of homework associated with message</param>
        /// <param name="studentId">Id of student associated with homework</param>
        /// <param name="fileData">Data of file being uploaded as byte array</param>
        /// <param name="fileName">Name of file to be uploaded</param>
        /// <returns>String containing identifier of uploaded message document</returns>
        public static async System.Threading.Tasks.Task<string> SaveHomeworkMessageAttachment(int homeworkId, int studentId, byte[] fileData, string fileName)
        {
            try
            {
                // The request has the same shape as in SaveHomeworkFile. The route uses the passed
                // student id while SchoolID still comes from Global, and the body is returned
                // without any error text being rewritten.
                var url = $"api/v1/students/{studentId}/homework/{homeworkId}/message/document";
                var baseUrl = await Constants.GetBaseUrl(Global.SelectedUserDetailModel.SchoolId.ToString());
                RestClient client = new RestClient(baseUrl + url);
                client.Timeout = -1;

                var request = new RestRequest(Method.POST);
                request.AddHeader("SchoolID", Global.SelectedUserDetailModel.SchoolId.ToString());
                request.AddHeader("Content-type", "multipart/form-data");
                request.AddHeader("Authorization", "Bearer " + SettingsHelper.SavedToken);
                request.AddHeader("ProxyType", "VLE");
                request.AddFileBytes("FileData", fileData, fileName, "application/x-gzip");

                request.AddParameter("FileName", fileName);
                request.AlwaysMultipartFormData = true;
                var response = await client.ExecutePostTaskAsync(request);

                return response.Content;
            }
            catch (Exception e)
            {
                Log.Logger.Error(e, "SaveHomeworkMessageAttachment failed!");
                return null;
            }
        }
        #endregion
    }
}
