/*
 * Wraps the student account endpoints. Each method builds a request, sends it through the shared
 * DataAccess helpers or a RestSharp client, and deserializes the JSON reply with Json.NET; on an
 * exception it logs and returns null, false or an empty string instead of throwing.
 * GetUserDetailByToken is the main path: it fetches a user's details with a bearer token, appends
 * the user to Global.SavedUserDetailsList and makes the first saved user the selected one. It then
 * calls CallAPIToGetSchoolInfomation to fill in the school name and cache the school detail in
 * settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using Serilog;
using StudentApp.DataAccess;
using StudentApp.Helpers;
using StudentApp.Interfaces;
using StudentApp.Models;
using StudentApp.SupportingFiles;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;

namespace StudentApp.DataAccess
{
    public class AccountSettingsDataAccess
    {

        //Change Password API
        public static async Task<ChangePasswordAPIData> CallChangePasswordAPI(int userId, string currentPassword, string newPassword)
        {
            try
            {
                Dictionary<string, string> paramsDict = new Dictionary<string, string>();
                paramsDict.Add("userid", userId.ToString());
                paramsDict.Add("password1", currentPassword);
                paramsDict.Add("password2", newPassword);
                string apiResult = await DataAccess.CallURLEncodedPostAPI("api/v1/vle/update/password", paramsDict);
                return JsonConvert.DeserializeObject<ChangePasswordAPIData>(apiResult);
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "CallChangePasswordAPI failed!");
                return null;
            }

        }

        //Get User Details by Token
        public static async Task<bool> GetUserDetailByToken(string endPoint, string token, String schoolId, string userName, string password)
        {
            // iOS smart punctuation can turn a typed apostrophe into ’, so it is converted back
            // before the login name is stored.
            if (Device.RuntimePlatform == Device.iOS && userName.Contains("’"))
            {
                userName = userName.Replace("’", "'");
            }

            var baseUrl = await Constants.GetBaseUrl(schoolId);

            var client = new RestClient(baseUrl);
            // ExecuteAsync here takes a callback, so the TaskCompletionSource turns it into an
            // awaitable task. The callback sets the result once, even on a transport error, so the
            // await below resumes with that response.
            TaskCompletionSource<IRestResponse> taskCompletion = new TaskCompletionSource<IRestResponse>();
            try
            {
                var request = new RestRequest(endPoint, Method.GET);

                request.AddHeader("Content-type", "application/x-www-form-urlencoded");
                request.AddHeader("Authorization", "Bearer  " + token);
                request.AddHeader("SchoolID", schoolId);
                request.AddHeader("ProxyType", "VLE");

                client.ExecuteAsync(request, restResponse =>
                {
                    if (restResponse.ErrorException != null)
                    {
                        Log.Logger.Error(restResponse.ErrorException, "CallChangePasswordAPI failed!");
                        DependencyService.Get<ILoaderInterface>().Hide();
                    }
                    taskCompletion.SetResult(restResponse);
                    return;
                });

                var response = await taskCompletion.Task;

                LogHelper.LogWebServiceResponse(response);
                if (response.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    return false;
                }

                // Parsing into a JObject first makes a body that is not a JSON object throw, so
                // the catch returns false.
                string apiResult = JObject.Parse(response.Content).ToString();

                //Getting user detail model from response
                UserDetailModel userDetailModel = new UserDetailModel();
                if (apiResult != null)
                {

                    userDetailModel = JsonConvert.DeserializeObject<UserDetailModel>(apiResult);

                    // The first saved account starts out selected and flags the dashboard for a
                    // refresh. Any later account is added unselected.
                    if (Global.SavedUserDetailsList.Count == 0)
                    {
                        userDetailModel.IsSelected = true;
                        Global.ShouldRefreshDashboard = true;
                    }
                    else if (Global.SavedUserDetailsList.Count > 0)
                    {
                        userDetailModel.IsSelected = false;
                    }
                }
                //Alert to show if user is already added
                if (Global.SavedUserDetailsList.Where(u => u.Id == userDetailModel.Id).Count() > 0)
                {
                    var userAlreadyAdded = LocalizationResourceManager.Current["Common_UserAlreadyAdded"];
                    var ok = LocalizationResourceManager.Current["Common_OK"];
                    await Application.Current.MainPage.DisplayAlert(" ", userAlreadyAdded, ok);
                    return false;
                }
                // When the reply has no password, the typed password is stored with
                // IsHashedPassword false. A non-empty reply value is kept and flagged as hashed.
                if (string.IsNullOrEmpty(userDetailModel.Password))
                {
                    userDetailModel.Password = password;
                    userDetailModel.IsHashedPassword = false;
                }
                else
                {
                    userDetailModel.IsHashedPassword = true;
                }
                userDetailModel.SchoolId = int.Parse(schoolId);// School Id comes from API as string
                userDetailModel.LoginName = userName;
                Global.AddUserDetailsInList(userDetailModel);
                // A count of 1 after adding means this is the only saved account, so it also
                // becomes the globally selected one.
                if (Global.SavedUserDetailsList.Count == 1)
                {
                    Global.SelectedUserDetailModel = userDetailModel;
                }

                // If the school lookup fails it returns null, and the user stays added without a
                // school name; the method still returns true.
                SchoolInformationModel schoolInformationModel = await CallAPIToGetSchoolInfomation(userDetailModel.SchoolId.ToString());
                if (schoolInformationModel != null)
                {
                    if (Global.SavedUserDetailsList.Count == 1)
                    {
                        userDetailModel.IsSelected = true;
                        Global.ShouldRefreshDashboard = true;
                    }
                    userDetailModel.SchoolName = schoolInformationModel.SchoolName;
                    Global.UpdateUserDetailsInList(userDetailModel);

                }
                return true;
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "GetUserDetailByToken failed!");
                return false;
            }
        }


        //Call API To GET School Info
        public static async Task<SchoolInformationModel> CallAPIToGetSchoolInfomation(string schoolID)
        {
            try
            {
                string apiResult = await DataAccess.CallURLEncodedGetAPI("api/v1/school/details/" + schoolID, null, null, schoolID);
                var schoolResult = JsonConvert.DeserializeObject<SchoolInformationModel>(apiResult);
                if (schoolResult != null)
                {
                    SettingsHelper.CurrentUserSchoolDetail = JsonConvert.SerializeObject(schoolResult);
                }
                return schoolResult;
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "CallAPIToGetSchoolInfomation failed!");
                return null;
            }
        }

        /// <summary>
        /// Expects the reply body to be a JSON string literal: for example, a body of "Saved" in
        /// quotes becomes Saved. Returns null if the call or parsing throws.
        /// </summary>
        public static async Task<string> CallAPIToAccountSettings(Dictionary<string, string> paramsDict)
        {
            try
            {
                string apiResult = await DataAccess.CallURLEncodedPostForAPIByteArrayData("api/v1/vle/user/settings", paramsDict);
                var result = JsonConvert.DeserializeObject<string>(apiResult);
                return result;
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "CallAPIToAccountSettings failed!");
                return null;
            }
        }

        /// <summary>
        /// Uses its own client on Constants.MIS_BASE_URL with a 15000 ms (15 second) timeout.
        /// Returns the raw response body without parsing it, or an empty string if the request
        /// throws.
        /// </summary>
        public async Task<string> GetStudentAppMinimumVersion()
        {
            var client = new RestClient(Constants.MIS_BASE_URL);
            client.Timeout = 15000;

            var endpoint = Constants.GetStudentAppMinimumVersion;

            TaskCompletionSource<IRestResponse> taskCompletion = new TaskCompletionSource<IRestResponse>();
            try
            {
                var request = new RestRequest(endpoint, Method.GET);
                request.AddHeader("Content-type", "application/json");
                request.RequestFormat = RestSharp.DataFormat.Json;
                client.ExecuteAsync(request, restResponse =>
                {
                    taskCompletion.SetResult(restResponse);
                    return;
                });
                var response = await taskCompletion.Task;
                LogHelper.LogWebServiceResponse(response);
                return Convert.ToString(response.Content);
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "GetParentAppMinimumVersion");
                return "";
            }
        }
    }
}
