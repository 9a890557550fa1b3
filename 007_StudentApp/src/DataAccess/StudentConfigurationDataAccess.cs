/*
 * Reads configuration values through the shared DataAccess GET helper and parses them with
 * Json.NET. Both methods return a new empty result for an empty reply and null after a logged
 * exception.
 */
using System;
using System.Collections.Generic;
using Serilog;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RestSharp;
using StudentApp.Helpers;
using StudentApp.Models;
using StudentApp.SupportingFiles;

namespace StudentApp.DataAccess
{
    public class StudentConfigurationDataAccess
    {
        public static async Task<StudentConfigurationDataModel> CallAPIStudentConfiguration()
        {
            try
            {
                // The four setting names go in one comma-separated path segment, and the reply is
                // mapped onto StudentConfigurationDataModel.
                var restApiResponce = await DataAccess.CallURLEncodedGetAPI("/api/v1/vle/configuration/VLELessonPlanModuleEnabled,VLEExamTimetablesShowExamRooms,VLEExamTimetablesShowSeatLocationInExamRooms,VLEStudentPortalPageTitle");

                if (!String.IsNullOrEmpty(restApiResponce))
                {
                    var studentConfigurationDataModel = JsonConvert.DeserializeObject<StudentConfigurationDataModel>(restApiResponce);
                    return studentConfigurationDataModel;
                }

                return new StudentConfigurationDataModel();
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "CallAPIStudentConfiguration failed!");
            }

            return null;
        }

        public static async Task<IEnumerable<SchoolConfigurationItem>> GetSchoolConfigurationItems(string keys)
        {
            try
            {
                // The keys text is inserted into the query string as given, with no encoding in
                // this method.
                var restApiResponce = await DataAccess.CallURLEncodedGetAPI($"api/v1/school/config?keys={keys}");

                if (!String.IsNullOrEmpty(restApiResponce))
                {
                    var list = JsonConvert.DeserializeObject<IEnumerable<SchoolConfigurationItem>>(restApiResponce);
                    return list;
                }

                return new List<SchoolConfigurationItem>();
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "CallAPIStudentConfiguration failed!");
            }

            return null;
        }
    }

    /// <summary>
    /// Shape of one entry in the school configuration reply: a name, its value as text and whether
    /// it is active.
    /// </summary>
    public class SchoolConfigurationItem
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public bool IsActive { get; set; }
    }
}
