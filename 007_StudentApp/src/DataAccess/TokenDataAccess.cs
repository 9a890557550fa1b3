/*
 * Talks to the authentication and device endpoints. CallTokenAPI posts login fields as a form and
 * parses the token reply. It stores access_token in SettingsHelper.SavedToken, the value that
 * requests such as the report call put in their Bearer header, so it must succeed before
 * authenticated calls. The device and activity methods post small form dictionaries and turn the
 * text reply into a bool. Every method logs exceptions and returns a default: an empty
 * TokenAPIData or false.
 */
using Serilog;
using StudentApp.Helpers;
using StudentApp.Models;
using StudentApp.SupportingFiles;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace StudentApp.DataAccess
{
    public class TokenDataAccess
    {
        public TokenDataAccess()
        {

        }

        public static async Task<TokenAPIData> CallTokenAPI(string username, string password, string schoolId, string userType, bool isFromAddAccount = false, bool isHashedPassword = false)
        {
            try
            {
                // Only on iOS, each right single quotation mark in the user name becomes an ASCII
                // apostrophe, since the iOS keyboard's smart punctuation can type the curly form.
                if (Device.RuntimePlatform == Device.iOS && username.Contains("’"))
                {
                    username = username.Replace("’", "'");
                }

                var parameters = new Dictionary<string, string>();
                parameters.Add(Constants.username, username);
                parameters.Add(Constants.password, password);
                parameters.Add(Constants.schoolId, schoolId);
                parameters.Add(Constants.userType, userType);
                parameters.Add(Constants.apiSource, "app");
                // The grant type value is the same Constants.password string used as the password
                // field's key.
                parameters.Add(Constants.grant_Type, Constants.password);
                parameters.Add(Constants.applicationID, "YOUR_APPLICATION_ID");
                parameters.Add(Constants.applicationSecret, "YOUR_APPLICATION_SECRET");
                // bool.ToString gives True or False with a capital first letter, and that is the
                // text the server receives.
                parameters.Add("isPasswordHash", isHashedPassword.ToString());

                var request = await DataAccess.CallAPIOnlyForTekenURLEncodedPost("token", parameters, null, isFromAddAccount);

                // An empty reply returns a blank TokenAPIData and leaves the saved token
                // unchanged.
                if (string.IsNullOrEmpty(request))
                {
                    return new TokenAPIData();
                }

                var json = JsonConvert.DeserializeObject<TokenAPIData>(request);
                SettingsHelper.SavedToken = json.access_token;

                return json;


            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "CallTokenAPI failed!");

            }
            return new TokenAPIData();
        }

        public static async Task<bool> CallAPIForRegisterDevice(string uniqueDeviceID, string userID, string deviceType, string deviceToken)
        {
            try
            {
                var parameters = new Dictionary<string, string>();
                parameters.Add("UniqueDeviceID", uniqueDeviceID);
                parameters.Add("UserID", userID);
                parameters.Add("DeviceType", deviceType);
                parameters.Add("DeviceToken", deviceToken);

                var response =
                    await DataAccess.CallURLEncodedPostAPI("/api/v1/devices/register", parameters);
                var stringResponse = response;

                // bool.Parse accepts true or false in any case, with surrounding spaces. Anything
                // else, including a JSON-quoted value or a null reply, throws and ends as false.
                return bool.Parse(stringResponse);
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "CallAPIForRegisterDevice failed!");
            }

            return false;

        }



        public static async Task<bool> CallAPIForDeRegisterDevice(string uniqueDeviceID, string userID)
        {
            try
            {
                var parameters = new Dictionary<string, string>();
                parameters.Add("UniqueDeviceID", uniqueDeviceID);
                parameters.Add("UserID", userID);

                var response =
                    await DataAccess.CallURLEncodedPostAPI("/api/v1/devices/deregister", parameters);
                var stringResponse = response;

                // Same bool.Parse rule as CallAPIForRegisterDevice.
                return bool.Parse(stringResponse);
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "CallAPIForDeRegisterDevice failed!");
            }

            return false;

        }



        public static async Task<bool> CallAPIForUpdateDeviceToken(string uniqueDeviceID, string deviceToken)
        {
            try
            {
                var parameters = new Dictionary<string, string>();
                parameters.Add("UniqueDeviceID", uniqueDeviceID);
                parameters.Add("DeviceToken", deviceToken);

                var response = await DataAccess.CallURLEncodedPostAPI("/api/v1/devices/update", parameters);
                var stringResponse = response;

                // This check is exact and case-sensitive, unlike the bool.Parse in the register
                // calls, so a reply of True counts as false.
                return stringResponse == "true";
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "CallAPIForUpdateDeviceToken failed!");
            }

            return false;
        }

        public static async Task<bool> CallAPIForSaveActivity(string userId, string loginName)
        {
            try
            {
                var parameters = new Dictionary<string, string>();
                parameters.Add("LogPersonID", userId);
                parameters.Add("LoginName", loginName);

                var response = await DataAccess.CallURLEncodedPostAPI("/api/v1/vle/user/activity", parameters);
                var stringResponse = response;

                // Only the exact text true counts as success here.
                return stringResponse == "true";
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "CallAPIForSaveActivity failed!");
            }

            return false;
        }

    }
}
