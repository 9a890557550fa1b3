/*
 * Sends the app's HTTP requests to a school server through RestSharp and passes back the response
 * body as a string. Each request method builds a RestRequest and adds the caller's headers. It
 * then adds the culture from SettingsHelper and, in most methods, the saved bearer token, a
 * ProxyType header and the selected user's school id. The server address comes from
 * Constants.GetBaseUrl, and the response is logged through LogHelper.
 * Global.SelectedUserDetailModel and SettingsHelper are read as shared state, and some sign-in
 * failures show alerts and push SwitchAccountPage on Global.BaseNavePage. A separate GetBaseUrl
 * resolves a school's server address with its own lookup request.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using RestSharp;
using Serilog;
using StudentApp.Helpers;
using StudentApp.SupportingFiles;
using StudentApp.Views.Account;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;

namespace StudentApp.DataAccess
{
    /// <summary>
    /// All members are static and the class holds no fields; each call creates its own RestClient
    /// and CancellationTokenSource, so calls share only the global state they read.
    /// </summary>
    public class DataAccess
    {
        #region Tekan Encoded Post API

        /// <summary>
        /// Posts form fields without a bearer token to the server chosen by the Constants.schoolId
        /// entry of paramsDict. paramsDict is required: a null dictionary, or one without that key,
        /// throws, and the catch returns the exception message. The body is returned for every
        /// status; a non-200 status only adds UI side effects.
        /// </summary>
        public static async Task<string> CallAPIOnlyForTekenURLEncodedPost(
            string url,
            Dictionary<string, string> paramsDict = null,
            Dictionary<string, string> headersDict = null,
            bool isFromAddAccount = false)
        {
            try
            {
                RestRequest request = new RestRequest(url, Method.POST);

                if (headersDict != null)
                {
                    foreach (KeyValuePair<string, string> kvp in headersDict)
                    {
                        request.AddHeader(kvp.Key, kvp.Value);
                    }
                }

                string lang = SettingsHelper.SelectedCulture;
                request.AddHeader("Translation-Language", lang);
                request.AddHeader("Content-Type", "application/x-www-form-urlencoded");
                
                // Each entry becomes a separate request parameter, which RestSharp sends as
                // url-encoded fields in the POST body.
                foreach (KeyValuePair<string, string> kvp in paramsDict)
                {
                    request.AddParameter(kvp.Key, kvp.Value);
                }

                var cts = new CancellationTokenSource();
                // The base URL is looked up by the school id inside the form fields, so this call
                // never reads Global.SelectedUserDetailModel.
                IRestResponse response = await new RestClient(await Constants.GetBaseUrl(paramsDict[Constants.schoolId], false)).ExecuteTaskAsync(request, cts.Token);
                LogHelper.LogWebServiceResponse(response, false);

                // Any non-200 status is treated as a failure here; only 401 or 400 counts as a failed sign-in.
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    // In the add-account flow, any non-200 status shows the generic error alert
                    // and nothing else, and the shared alert flag is left unchanged.
                    if (isFromAddAccount)
                    {
                        var addAccExcError = LocalizationResourceManager.Current["Common_SomethingWentWrong"];

                        var okString = LocalizationResourceManager.Current["Common_OK"];

                        await Application.Current.MainPage.DisplayAlert("", addAccExcError, okString);
                    }
                    else
                    {
                        // Global.showAuthenticationAlertOnce limits the sign-in alert to once per
                        // run of failures: the first 401 or 400 sets it, later failures skip this
                        // block, and the next 200 response clears it.
                        if (!Global.showAuthenticationAlertOnce &&
                            (response.StatusCode == HttpStatusCode.Unauthorized || response.StatusCode == HttpStatusCode.BadRequest))
                        {
                            Global.showAuthenticationAlertOnce = true;

                            var authFailedString = LocalizationResourceManager.Current["DataAccess_AuthenticationFailed"];

                            var okString = LocalizationResourceManager.Current["Common_OK"];

                            await Application.Current.MainPage.DisplayAlert("", authFailedString, okString);

                            // Both badge counts are blanked in settings and copied to the tab
                            // page's view model, so the badges show empty before the account
                            // switch.
                            SettingsHelper.HomeworkBadgeCount = "";
                            Global.BaseNavePage.ViewModel.HomeworkBadgeCount = SettingsHelper.HomeworkBadgeCount;

                            SettingsHelper.NewsBadgeCount = "";
                            Global.BaseNavePage.ViewModel.BadgeCount = SettingsHelper.NewsBadgeCount;

                            // Selects the base page's child at index 4 (the fifth tab) and pushes
                            // SwitchAccountPage onto that tab's navigation stack.
                            Global.BaseNavePage.CurrentPage = Global.BaseNavePage.Children[4];
                            await Global.BaseNavePage.CurrentPage.Navigation.PushAsync(new SwitchAccountPage());
                        }
                    }
                }
                else
                {
                    Global.showAuthenticationAlertOnce = false;
                }

                // The body is returned whatever the status, so callers receive error bodies as
                // text.
                return response.Content;
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "CallAPIOnlyForTekenURLEncodedPost failed!");
                // The exception text is returned where a response body would be, so callers parse
                // or display it as if the server had sent it; the other request methods do the
                // same.
                return ex.Message;
            }
        }

        #endregion

        #region Post API

        //call api for all post api
        public static async Task<string> CallURLEncodedPostAPI(
            string url,
            Dictionary<string, string> paramsDict = null,
            Dictionary<string, string> headersDict = null,
            bool isFromAddAccount = false)
        {
            // Posts form data with the saved bearer token and the selected user's school. The
            // SchoolID header is skipped when no user is selected, but the base-URL lookup reads
            // the selected user's SchoolId in every case, so with no selected user the call ends
            // in the catch block. The body is returned for every status code.
            try
            {
                RestRequest request = new RestRequest(url, Method.POST);

                if (headersDict != null)
                {
                    foreach (KeyValuePair<string, string> kvp in headersDict)
                    {
                        request.AddHeader(kvp.Key, kvp.Value);
                    }
                }

                string lang = SettingsHelper.SelectedCulture;
                request.AddHeader("Translation-Language", lang);
                request.AddHeader("Content-Type", "application/x-www-form-urlencoded");
                request.AddHeader("Authorization", "Bearer  " + SettingsHelper.SavedToken);

                request.AddHeader("ProxyType", "VLE");

                if (Global.SelectedUserDetailModel != null)
                {
                    request.AddHeader("SchoolID", Global.SelectedUserDetailModel.SchoolId.ToString());
                }

                if (paramsDict != null)
                {
                    //To fix param in post
                    string str2 = "";

                    // The body is built by hand as key=value pairs used exactly as given: {a:1,
                    // b:2} gives "a=1&b=2&", and the Substring below drops the trailing '&',
                    // leaving "a=1&b=2".
                    foreach (KeyValuePair<string, string> kvp in paramsDict)
                    {
                        str2 = str2 + kvp.Key + "=" + kvp.Value + "&";
                    }

                    // An empty but non-null dictionary leaves str2 empty, so Substring(0, -1)
                    // throws ArgumentOutOfRangeException and the call returns that exception's
                    // message.
                    str2 = str2.Substring(0, str2.Length - 1);
                    // As a RequestBody parameter the string is sent verbatim as the body with this
                    // content type, so RestSharp does not encode it as separate form fields.
                    request.AddParameter("application/x-www-form-urlencoded", str2, ParameterType.RequestBody);
                    //To fix param in post
                }

                var cts = new CancellationTokenSource();
                
                IRestResponse response = await new RestClient(
                                                 await Constants.GetBaseUrl(Global.SelectedUserDetailModel.SchoolId.ToString(), false))
                                             .ExecuteTaskAsync(request, cts.Token);
                LogHelper.LogWebServiceResponse(response, false);

                // Only a 400 on the "token" resource triggers alerts here; every other status,
                // including 401, goes straight to the return. No once-only flag is used, so each
                // such failure outside add-account shows the alert and pushes SwitchAccountPage
                // again, and badge counts are left alone.
                if (response.StatusCode == HttpStatusCode.BadRequest)
                {
                    if (url == "token")
                    {
                        if (isFromAddAccount)
                        {
                            var addAccExcError = LocalizationResourceManager.Current["Common_SomethingWentWrong"];

                            var okString = LocalizationResourceManager.Current["Common_OK"];

                            await Application.Current.MainPage.DisplayAlert("", addAccExcError, okString);
                        }
                        else
                        {
                            var authFailedString =
                                LocalizationResourceManager.Current["DataAccess_AuthenticationFailed"];

                            var okString = LocalizationResourceManager.Current["Common_OK"];

                            await Application.Current.MainPage.DisplayAlert("", authFailedString, okString);

                            Global.BaseNavePage.CurrentPage = Global.BaseNavePage.Children[4];
                            await Global.BaseNavePage.CurrentPage.Navigation.PushAsync(new SwitchAccountPage());
                        }
                    }
                }

                return response.Content;
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "CallURLEncodedPostAPI failed!");
                return ex.Message;
            }
        }

        #endregion

        #region Call Raw JSON Post API

        /// <summary>
        /// Posts paramsDict, a string that already holds the JSON, as the request body. The return
        /// value is not the raw body. It is empty unless the server answers with one of two exact
        /// confirmation texts, which are replaced by localized messages. A 400 on "token" returns
        /// the body itself.
        /// </summary>
        public static async Task<string> CallRawJSONPostAPI(string url, string paramsDict = null,
            Dictionary<string, string> headersDict = null, bool isFromAddAccount = false)
        {
            string responceStr = "";

            try
            {
                RestRequest request = new RestRequest(url, Method.POST);

                if (headersDict != null)
                {
                    foreach (KeyValuePair<string, string> kvp in headersDict)
                    {
                        request.AddHeader(kvp.Key, kvp.Value);
                    }
                }

                string lang = SettingsHelper.SelectedCulture;
                request.AddHeader("Translation-Language", lang);
                request.AddHeader("Content-Type", "application/json");
                request.AddHeader("Authorization", "Bearer  " + SettingsHelper.SavedToken);

                request.AddHeader("ProxyType", "VLE");

                if (Global.SelectedUserDetailModel != null)
                {
                    request.AddHeader("SchoolID", Global.SelectedUserDetailModel.SchoolId.ToString());
                }

                if (paramsDict != null)
                {
                    string str2 = paramsDict;

                    // The string is sent unchanged; nothing here parses or checks it.
                    request.AddParameter("application/json", str2, ParameterType.RequestBody);
                }

                var cts = new CancellationTokenSource();
                IRestResponse response = await new RestClient(
                        await Constants.GetBaseUrl(Global.SelectedUserDetailModel.SchoolId.ToString(), false))
                    .ExecuteTaskAsync(request, cts.Token);
                LogHelper.LogWebServiceResponse(response, false);

                // Matching is exact and case-sensitive: only "quiz Submitted successfully" maps to
                // the quiz message, and any other wording or casing leaves responceStr empty.
                if (!string.IsNullOrEmpty(response.Content))
                {
                    if (response.Content.Equals("quiz Submitted successfully"))
                    {
                        responceStr = LocalizationResourceManager.Current["Common_QuizSubmitted"];
                    }
                    else if (response.Content.Equals("Homework Submitted successfully"))
                    {
                        responceStr = LocalizationResourceManager.Current["Common_HomeworkSubmitted"];
                    }
                }

                // A 400 on "token" overrides the mapping above and returns the raw body after the
                // alert; this method never navigates.
                if (response.StatusCode == HttpStatusCode.BadRequest && url == "token")
                {
                    if (isFromAddAccount)
                    {
                        var addAccExcError = LocalizationResourceManager.Current["Common_SomethingWentWrong"];

                        var okString = LocalizationResourceManager.Current["Common_OK"];

                        await Application.Current.MainPage.DisplayAlert("", addAccExcError, okString);
                    }
                    else
                    {
                        var authFailedString = LocalizationResourceManager.Current["DataAccess_AuthenticationFailed"];

                        var okString = LocalizationResourceManager.Current["Common_OK"];

                        await Application.Current.MainPage.DisplayAlert("", authFailedString, okString);
                    }

                    responceStr = response.Content;

                    return responceStr;
                }

                // Every other outcome, whether a success with some other body or an error status,
                // returns the localized text or the empty string, so the raw body never reaches
                // the caller.
                return responceStr;
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "CallRawJSONPostAPI failed!");
                return ex.Message;
            }
        }

        #endregion

        #region Call Post Image API

        /// <summary>
        /// Sends a multipart/form-data POST made of the paramsDict form fields, one file part named
        /// FileData typed application/x-gzip, and a FileName field. The file is attached only when
        /// byteData is non-null and fileName is non-empty. The body is returned for every status.
        /// </summary>
        public static async Task<string> MultipartHomeworkUpload(
            string url,
            Dictionary<string, string> paramsDict = null,
            Dictionary<string, string> headersDict = null,
            byte[] byteData = null,
            JArray arrayData = null,
            string fileName = "")
        {
            try
            {
                RestRequest request = new RestRequest(url, Method.POST);

                if (headersDict != null)
                {
                    foreach (KeyValuePair<string, string> kvp in headersDict)
                    {
                        request.AddHeader(kvp.Key, kvp.Value);
                    }
                }

                string lang = SettingsHelper.SelectedCulture;
                request.AddHeader("Translation-Language", lang);
                request.AddHeader("Content-Type", "multipart/form-data");
                request.AddHeader("Authorization", "Bearer  " + SettingsHelper.SavedToken);

                request.AddHeader("ProxyType", "VLE");

                if (Global.SelectedUserDetailModel != null)
                {
                    request.AddHeader("SchoolID", Global.SelectedUserDetailModel.SchoolId.ToString());
                }

                // Because of AlwaysMultipartFormData below, these fields travel as their own parts
                // of the multipart body.
                if (paramsDict != null)
                {
                    foreach (KeyValuePair<string, string> kvp in paramsDict)
                    {
                        request.AddParameter(kvp.Key, kvp.Value);
                    }
                }

                // If either byteData or fileName is missing, the else branch runs, so bytes given
                // with an empty fileName are not uploaded.
                if (byteData != null && !string.IsNullOrEmpty(fileName))
                {
                    request.AddFileBytes("FileData", byteData, fileName, "application/x-gzip");

                    request.AddParameter("FileName", fileName);
                }
                else
                {
                    // Quick fix for no attached file
                    byte[] quickByteArr = new byte[1];

                    // A one-byte placeholder with an empty file name keeps the FileData part and
                    // the FileName field on every request, even when there is no real file.
                    request.AddFileBytes("FileData", quickByteArr, "", "application/x-gzip");

                    request.AddParameter("FileName", "");
                }

                // Forces RestSharp to encode the whole request as multipart form data.
                request.AlwaysMultipartFormData = true;
                var cts = new CancellationTokenSource();
                IRestResponse response = await new RestClient(
                        await Constants.GetBaseUrl(Global.SelectedUserDetailModel.SchoolId.ToString(), false))
                    .ExecuteTaskAsync(request, cts.Token);
                LogHelper.LogWebServiceResponse(response, false);

                return response.Content;
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "MultipartHomeworkUpload failed!");
                return ex.Message;
            }
        }

        #endregion

        #region call api following data format

        /// <summary>
        /// Posts a JSON object built from the selected user's Id (sent as StudentID), each
        /// paramsDict entry, and optionally the file bytes and a recipient array. The raw body is
        /// returned for every status. With no selected user, both the StudentID line and the
        /// base-URL lookup throw, and the catch returns the exception message.
        /// </summary>
        public static async Task<string> CallURLEncodedPostForAPIByteArrayData(
            string url,
            Dictionary<string, string> paramsDict = null,
            Dictionary<string, string> headersDict = null,
            byte[] byteData = null,
            JArray arrayData = null
        )
        {
            try
            {
                RestRequest request = new RestRequest(url, Method.POST);

                if (headersDict != null)
                {
                    foreach (KeyValuePair<string, string> kvp in headersDict)
                    {
                        request.AddHeader(kvp.Key, kvp.Value);
                    }
                }

                string lang = SettingsHelper.SelectedCulture;
                // This method sends the culture under the header name written here; the other
                // methods use Translation-Language.
                request.AddHeader("Acce-Language", lang);
                request.AddHeader("Content-Type", "application/json");
                request.AddHeader("Authorization", "Bearer  " + SettingsHelper.SavedToken);

                request.AddHeader("ProxyType", "VLE");

                if (Global.SelectedUserDetailModel != null)
                {
                    request.AddHeader("SchoolID", Global.SelectedUserDetailModel.SchoolId.ToString());
                }

                if (paramsDict != null)
                {
                    JObject json = new JObject();
                    // The key string is "StudentID"; the server receives exactly this key.
                    json.Add("StudentID", Global.SelectedUserDetailModel.Id.ToString());

                    foreach (KeyValuePair<string, string> kvp in paramsDict)
                    {
                        // JObject.Add throws on a repeated key, so a paramsDict entry named
                        // "StudentID" sends the whole call to the catch block.
                        json.Add(kvp.Key, kvp.Value);
                    }

                    if (byteData != null)
                    {
                        // Newtonsoft stores a byte array as a bytes value and writes it as a
                        // base64 string when the JSON is serialized.
                        json.Add("SubmissionFileData", byteData);
                    }

                    if (arrayData != null)
                    {
                        // The caller's JArray becomes the RecipientIDs value with whatever tokens
                        // it holds.
                        json.Add("RecipientIDs", arrayData);
                    }

                    // This line runs only when paramsDict is non-null, so a null paramsDict sends
                    // no body at all, even when byteData or arrayData are passed.
                    request.AddParameter("application/json", json, ParameterType.RequestBody);
                }

                var cts = new CancellationTokenSource();
                IRestResponse response = await new RestClient(
                        await Constants.GetBaseUrl(Global.SelectedUserDetailModel.SchoolId.ToString(), false))
                    .ExecuteTaskAsync(request, cts.Token);
                LogHelper.LogWebServiceResponse(response, false);

                return response.Content;
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "CallURLEncodedPostForAPIByteArrayData failed!");
                return ex.Message;
            }
        }

        #endregion

        /// <summary>
        /// Wraps the UTF-8 bytes of str in a new MemoryStream positioned at the start; for example,
        /// "é" becomes a two-byte stream. A null str makes GetBytes throw.
        /// </summary>
        public static Stream GenerateStreamFromString(string str)
        {
            return new MemoryStream(System.Text.Encoding.UTF8.GetBytes(str));
        }

        #region api using form and request format

        /// <summary>
        /// Sends a GET with the standard headers and returns the body only for HTTP 200. Any other
        /// status returns null, and an exception returns its message. A schoolId argument replaces
        /// the selected user's school in the SchoolID header and in the base-URL lookup.
        /// </summary>
        public static async Task<string> CallURLEncodedGetAPI(
            string url,
            Dictionary<string, string> paramsDict = null,
            Dictionary<string, string> headersDict = null,
            string schoolId = null
        )
        {
            string responseContent = "";

            try
            {
                RestRequest request = new RestRequest(url, Method.GET);

                if (headersDict != null)
                {
                    foreach (KeyValuePair<string, string> kvp in headersDict)
                    {
                        request.AddHeader(kvp.Key, kvp.Value);
                    }
                }

                string lang = SettingsHelper.SelectedCulture;
                request.AddHeader("Translation-Language", lang);
                request.AddHeader("Content-Type", "application/x-www-form-urlencoded");
                request.AddHeader("Authorization", "Bearer  " + SettingsHelper.SavedToken);

                request.AddHeader("ProxyType", "VLE");

                if (Global.SelectedUserDetailModel != null)
                {
                    // The header is added only when a user is selected, even if schoolId is
                    // passed, and a non-null empty schoolId is still put into the header.
                    if (schoolId != null)
                    {
                        request.AddHeader("SchoolID", schoolId);
                    }
                    else
                    {
                        request.AddHeader("SchoolID", Global.SelectedUserDetailModel.SchoolId.ToString());
                    }
                }

                // The Count check skips the body for an empty dictionary, so the Substring(0, -1)
                // failure seen in CallURLEncodedPostAPI cannot happen here. Pairs are joined as
                // "k=v&..." with the last '&' removed.
                if (paramsDict != null && paramsDict.Count > 0)
                {
                    string str2 = "";

                    foreach (KeyValuePair<string, string> kvp in paramsDict)
                    {
                        str2 = str2 + kvp.Key + "=" + kvp.Value + "&";
                    }

                    str2 = str2.Substring(0, str2.Length - 1);
                    request.AddParameter("application/x-www-form-urlencoded", str2, ParameterType.RequestBody);
                }

                string tmpBaseUrl = "";
                // The lookup tests IsNullOrEmpty while the header tests only for null, so an empty
                // schoolId sends an empty SchoolID header while the base URL still comes from the
                // selected user.
                if (!string.IsNullOrEmpty(schoolId))
                {
                    tmpBaseUrl = await Constants.GetBaseUrl(schoolId, false);
                }
                else
                {
                    tmpBaseUrl = await Constants.GetBaseUrl(Global.SelectedUserDetailModel.SchoolId.ToString(), false);
                }
                var cts = new CancellationTokenSource();
                IRestResponse response = await new RestClient(tmpBaseUrl).ExecuteTaskAsync(request, cts.Token);
                LogHelper.LogWebServiceResponse(response, false);

                responseContent = response.Content;

                // A non-200 status becomes null, so callers that deserialize the result get a null
                // input instead of the error body.
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    return null;
                }

                return responseContent;
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "CallURLEncodedGetAPI failed!");
                return ex.Message;
            }
        }

        #endregion

        #region api using form and request format

        /// <summary>
        /// Works like CallURLEncodedGetAPI but with the DELETE method: the body is returned only on
        /// 200, null on other statuses, and the exception message on failure.
        /// </summary>
        public static async Task<string> CallURLEncodedDeleteAPI(
            string url,
            Dictionary<string, string> paramsDict = null,
            Dictionary<string, string> headersDict = null,
            string schoolId = null
        )
        {
            string responseContent = "";

            try
            {
                RestRequest request = new RestRequest(url, Method.DELETE);

                if (headersDict != null)
                {
                    foreach (KeyValuePair<string, string> kvp in headersDict)
                    {
                        request.AddHeader(kvp.Key, kvp.Value);
                    }
                }

                string lang = SettingsHelper.SelectedCulture;
                request.AddHeader("Translation-Language", lang);
                request.AddHeader("Content-Type", "application/x-www-form-urlencoded");
                request.AddHeader("Authorization", "Bearer  " + SettingsHelper.SavedToken);

                request.AddHeader("ProxyType", "VLE");

                if (Global.SelectedUserDetailModel != null)
                {
                    if (schoolId != null)
                    {
                        request.AddHeader("SchoolID", schoolId);
                    }
                    else
                    {
                        request.AddHeader("SchoolID", Global.SelectedUserDetailModel.SchoolId.ToString());
                    }
                }

                if (paramsDict != null && paramsDict.Count > 0)
                {
                    string str2 = "";

                    foreach (KeyValuePair<string, string> kvp in paramsDict)
                    {
                        str2 = str2 + kvp.Key + "=" + kvp.Value + "&";
                    }

                    str2 = str2.Substring(0, str2.Length - 1);
                    request.AddParameter("application/x-www-form-urlencoded", str2, ParameterType.RequestBody);
                }

                // Only null falls back to the selected user in the lookup below; an empty schoolId
                // is passed to GetBaseUrl as is, whereas CallURLEncodedGetAPI falls back on empty
                // too.
                var cts = new CancellationTokenSource();
                // The base URL comes from schoolId when one is passed, else from the selected user.
                IRestResponse response = await new RestClient(
                        await Constants.GetBaseUrl(schoolId ?? Global.SelectedUserDetailModel.SchoolId.ToString(), false))
                    .ExecuteTaskAsync(request, cts.Token);
                LogHelper.LogWebServiceResponse(response, false);

                responseContent = response.Content;

                if (response.StatusCode != HttpStatusCode.OK)
                {
                    return null;
                }

                return responseContent;
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "CallURLEncodedDeleteAPI failed!");
                return ex.Message;
            }
        }

        #endregion

        /// <summary>
        /// Resolves a school's server address by requesting a lookup resource with the school id
        /// appended to a proxy base. Returns the body on HTTP 200 when it parses as an absolute
        /// URI. Any other status, a null schoolId or any exception returns an empty string.
        /// </summary>
        public static async Task<string> GetBaseUrl(string schoolId)
        {
            try
            {
                string baseUrl = "https://www.school-portal.example/proxy/baseurl/vle/";

                // Only six-character ids are routed by their first character. For example,
                // "712345" takes the "7" case, while "12345" (five characters) or "912345" (no
                // matching case) keep the default base. A null schoolId throws here and returns
                // empty from the catch.
                if (schoolId.Length == 6)
                {
                    // First char tell where the school should be mapped to as a permanent solution

                    switch (schoolId.Substring(0, 1))
                    {
                        case "8":
                            baseUrl = "https://team1.school-portal.example/proxy/baseurl/vle/";
                            break;
                        case "7":
                            baseUrl = "https://delivery.school-portal.example/proxy/baseurl/vle/";
                            break;
                        case "6":
                            baseUrl = "https://hotfix.school-portal.example/proxy/baseurl/vle/";
                            break;
                        case "5":
                            baseUrl = "https://team6.school-portal.example/proxy/baseurl/vle/";
                            break;
                        case "4":
                            baseUrl = "https://master.school-portal.example/proxy/baseurl/vle/";
                            break;
                    }
                }
                // VLE_SERVER_URL (see README) points the lookup at the local stand-in stubs/VleServer.
                baseUrl = Environment.GetEnvironmentVariable("VLE_SERVER_URL") is string local ? local + "proxy/baseurl/vle/" : baseUrl;
                
                // The school id is appended with no separator, so whichever base was chosen must
                // end with '/'.
                var client = new RestClient(baseUrl + schoolId);
                client.Timeout = -1;
                var request = new RestRequest(Method.GET);

                // ExecuteAsync reports through a callback, so a TaskCompletionSource turns it into
                // an awaitable task. The callback sets a result every time, including after a
                // transport error, which is only logged, so the await completes with that failed
                // response.
                TaskCompletionSource<IRestResponse> tcs = new TaskCompletionSource<IRestResponse>();
                client.ExecuteAsync(request, restResponse =>
                {
                    if (restResponse.ErrorException != null)
                    {
                        Log.Logger.Error(restResponse.ErrorException,
                            "GetBaseUrl failed!!! Can't get base url for {School}", schoolId);
                    }

                    tcs.SetResult(restResponse);
                });
                IRestResponse response = await tcs.Task;

                // Any non-200 status, including that of a failed transport, is logged and returns
                // an empty string.
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    LogHelper.LogWebServiceResponse(response, true);
                    Log.Logger.Warning("GetBaseUrl - status code {StatusCode} is NOT http 200!!!", response.StatusCode);

                    return string.Empty;
                }
                
                LogHelper.LogWebServiceResponse(response, false);   
                
                // Building a Uri works as a check: a body that is not an absolute URI throws
                // UriFormatException, and the catch returns an empty string, so the body is
                // returned only when it parses.
                Uri tmpUri = new Uri(response.Content);
                
                return response.Content;
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "GetBaseUrl failed!!! Can't get base url for {School}", schoolId);
                
                // Every failure path here returns string.Empty, not an exception message as the
                // request methods do.
                return string.Empty;
            }
        }
    }
}
