/*
 * Loads a student's exam results and exam timetables with GET requests through
 * DataAccess.CallURLEncodedGetAPI. No school id is passed, so the selected user's school is used,
 * and each JSON body is deserialized into model lists. Any failure, including a non-200 status
 * that arrives as null and makes the deserializer throw, is logged and returns null.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Serilog;
using StudentApp.Helpers;
using StudentApp.Models;
using StudentApp.SupportingFiles;

namespace StudentApp.DataAccess
{
    public class ExamDataAccess
    {
        public static async Task<ObservableCollection<ExamDataModel>> CallAPIToGetExams(String Id)
        {
            try
            {
                var response =
                    await DataAccess.CallURLEncodedGetAPI("/api/v1/students/" + Id + "/vle/exam/results", null, null, null);

                return JsonConvert.DeserializeObject<ObservableCollection<ExamDataModel>>(response);
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "CallAPIToGetExams failed!");
                
                return null;
            }
        }

        public static async Task<List<ExamTimetableDataModel>> CallAPIToGetExamTimetable(String Id)
        {
            try
            {
                var response =
                    await DataAccess.CallURLEncodedGetAPI("/api/v1/students/" + Id + "/vle/exam/timetables", null, null,
                        null);

                // A JSON "null" body deserializes to null; the loop below then throws, which also
                // ends in the catch and returns null.
                List<ExamTimetableDataModel> dataModelList =
                    JsonConvert.DeserializeObject<List<ExamTimetableDataModel>>(response);

                // We dont get this from the API so are set it here
                foreach (var item in dataModelList)
                {
                    // Both flags are read from SettingsHelper for each item at load time.
                    item.ShowRooms = SettingsHelper.ExamTimetablesShowExamRooms;
                    item.ShowSeatLocation = SettingsHelper.ExamTimetablesShowSeatLocationInExamRooms;
                }

                return dataModelList;
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "CallAPIToGetExamTimetable failed!");
                
                return null;
            }
        }
    }
}
