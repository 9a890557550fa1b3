/*
 * Fetches a person's raw photo through DataAccess.CallURLEncodedGetAPI and returns the string
 * decoded from the JSON body. It returns null on a non-200 status or any failure. An ID of 0 means
 * the selected user; any other value picks that person.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Serilog;
using StudentApp.Helpers;
using StudentApp.Models;
using StudentApp.SupportingFiles;
using Xamarin.Forms;
using Rg.Plugins.Popup.Extensions;

namespace StudentApp.DataAccess
{
    public class GetUserPhotoDataAccess
    {
       

        public static async Task<string> CallAPIToGetUserPhoto(int ID = 0)
        {
            try
            {
                 // The selected user is read before ID is checked, so with no selected user the
                 // call throws and returns null even when a non-zero ID is given.
                 var convId = Global.SelectedUserDetailModel.Id;
                
                    if(ID != 0)
                    {
                        convId = ID;
                    }

                var response =
                    await DataAccess.CallURLEncodedGetAPI("api/v1/person/rawphoto/" + convId.ToString(), null, null, null);

                if (response == null)
                {
                    return null;
                }
                
                // The body is read as a JSON string value, so the quotes and escapes are removed;
                // a body that is not a JSON string throws and returns null.
                return JsonConvert.DeserializeObject<string>(response);
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "CallAPIToGetUserPhoto failed!");
                
                return null;
            }
        }

        


    }
}
