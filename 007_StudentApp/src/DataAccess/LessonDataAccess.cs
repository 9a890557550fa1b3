/*
 * Loads a student's lesson plan list and single lesson plans through
 * DataAccess.CallURLEncodedGetAPI and deserializes them with Json.NET. The list call also fills
 * each item's Progress and ProgressPercent from its view and content counts, and every method logs
 * and returns null on any exception.
 */
using System;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using RestSharp;
using Serilog;
using StudentApp.Helpers;
using StudentApp.Models;
using StudentApp.Resources;
using System.Threading.Tasks;

namespace StudentApp.DataAccess
{
    public class LessonDataAccess
    {
        public static async System.Threading.Tasks.Task<ObservableCollection<LessonListDataModel>> CallAPIToGetLessonList(string Id)
        {
            try
            {
               var lessonListString = await DataAccess.CallURLEncodedGetAPI("/api/v1/students/" + Id + "/lessonplanlist");
               // A JSON null body makes the foreach below throw, so the method returns null
               // through the catch.
               var lessonListDataModel = JsonConvert.DeserializeObject<ObservableCollection<LessonListDataModel>>(lessonListString);
               foreach (LessonListDataModel lession in lessonListDataModel)
               {
                   // This is an integer percentage, multiplied before dividing so that small
                   // ratios are not cut to 0. For example, 3 viewed out of 8 gives 300 / 8 = 37,
                   // shown as "37%". A ContentCount of 0 gives 0 rather than dividing by zero.
                   lession.Progress = lession.ContentCount > 0 ? (lession.ViewCount * 100) / lession.ContentCount : 0;
                   lession.ProgressPercent = lession.Progress.ToString() + "%";
               }
                return lessonListDataModel;
            }
            catch (Exception e)
            {
                Log.Logger.Error(e, "CallAPIToGetLessonList failed!");
                return null;
            }
        }

        public static async System.Threading.Tasks.Task<LessonDetailDataModel> CallAPIToGetLessonDetail(string Id,string LessonId)
        {
            try
            {
                var lessonDetailString = await DataAccess.CallURLEncodedGetAPI("/api/v1/students/" + Id + "/lessonPlans/" + LessonId);
                var lessonDetailDataModel = JsonConvert.DeserializeObject<LessonDetailDataModel>(lessonDetailString);
                return lessonDetailDataModel;
            }
            catch (Exception e)
            {
                Log.Logger.Error(e, "CallAPIToGetLessonDetail failed!");
                return null;
            }
        }

        public static async System.Threading.Tasks.Task<LessonDetailDataModel> CallAPIToSaveLessonPlan(string Id,string LessonId)
        {
            try
            {
                // This performs the same GET and deserialization as CallAPIToGetLessonDetail; only
                // the route's lowercase lessonplans segment differs.
                var lessonDetailString = await DataAccess.CallURLEncodedGetAPI("/api/v1/students/" + Id + "/lessonplans/" + LessonId);
                var lessonDetailDataModel = JsonConvert.DeserializeObject<LessonDetailDataModel>(lessonDetailString);
                return lessonDetailDataModel;
            }
            catch (Exception e)
            {
                Log.Logger.Error(e, "CallAPIToSaveLessonPlan failed!");
                return null;
            }
        }
    }
}
