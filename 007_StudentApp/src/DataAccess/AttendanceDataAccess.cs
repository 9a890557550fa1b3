/*
 * Fetches a student's attendance and the school's details through the shared GET helper and
 * deserializes each reply with Json.NET. On any exception it logs the error and returns null.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Serilog;
using StudentApp.DataAccess;
using StudentApp.Helpers;
using StudentApp.Models;

namespace StudentApp.DataAccess
{
    public class AttendanceDataAccess
    {
        //Fetch Attendance API
        public static async Task<AttendanceDataModel> CallAPIToGetAttendance(string Id)
        {
            // The Id is placed straight into the path; for example, Id 42 gives
            // /api/v1/students/42/vle/attendance.
            string endPoint = "/api/v1/students/" + Id + "/vle/attendance";
            try
            {
                string apiResult = await DataAccess.CallURLEncodedGetAPI(endPoint);
                var result = JsonConvert.DeserializeObject<AttendanceDataModel>(apiResult);
                return result;
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "CallAPIToGetAttendance failed!");
                return null;
            }
        }

        //Call API to GET School Info
        public static async Task<SchoolInformationModel> CallAPIToGetSchoolInfomation(string schoolID)
        {
            try
            {
                // Unlike the account-settings version, this passes only the path to the helper. A
                // non-null result also overwrites the cached school detail in settings.
                string apiResult = await DataAccess.CallURLEncodedGetAPI("api/v1/school/details/" + schoolID);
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



    }
}
