/*
 * Loads a student's timetable for a start, end and type with one GET through
 * DataAccess.CallURLEncodedGetAPI and deserializes the body into a SubjectDetailsDataModel; any
 * failure is logged and returns null.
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
    public class GetSubjectDetailsDataAccess
    {
       

        public static async Task<SubjectDetailsDataModel> CallAPIToGetUserPhoto(string schoolOrTeacherId, string startDate, string endDate, string type)
        {
            try
            {
                // The segments are joined in order with '/': id "15", start "S", end "E" and type
                // "T" give "api/v1/students/15/vle/timetable/S/E/T", with each argument inserted
                // exactly as given.
                var tdt = startDate + "/" + endDate + "/";
                
                var response =
                    await DataAccess.CallURLEncodedGetAPI("api/v1/students/" + schoolOrTeacherId + "/vle/timetable/" + tdt + type, null, null, null);

                return JsonConvert.DeserializeObject<SubjectDetailsDataModel>(response);
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "CallAPIToGetUserPhoto failed!");
                
                return null;
            }
        }

        


    }
}
