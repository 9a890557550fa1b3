/*
 * Fetches user details and parses them with Json.NET, returning null when access is denied or the
 * call fails.
 */
using Serilog;
using StudentApp.SupportingFiles;
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using StudentApp.Models;
using Xamarin.Essentials;

namespace StudentApp.DataAccess
{
    public class UserDetailDataAccess
    {
        public static async Task<UserDetailModel> GetUserDetail()
        {

            try
            {
                var response = await DataAccess.CallURLEncodedGetAPI("api/v1/vle/user/details");

                // A denial message in the body returns null before parsing. A null reply throws on
                // Contains and also ends as null.
                if (response.Contains("Authorization has been denied for this request."))
                {
                    return null;
                }
                return JsonConvert.DeserializeObject<UserDetailModel>(response);
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "GetUserDetail failed!");
            }
            return null;
        }
    }
}
