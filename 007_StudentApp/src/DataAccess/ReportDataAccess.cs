/*
 * Gets report data for a student in two ways. CallAPIToGetReports lists reports through the shared
 * DataAccess GET helper. LoadReportDetailsAsync posts a JSON request with its own RestSharp
 * client, reading the bearer token from SettingsHelper.SavedToken and the school from
 * Global.SelectedUserDetailModel, so both must be set first.
 */
using Newtonsoft.Json;
using RestSharp;
using Serilog;
using StudentApp.Helpers;
using StudentApp.Models;
using StudentApp.SupportingFiles;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Essentials;



namespace StudentApp.DataAccess
{
    public class ReportDataAccess
    {
        /// <summary>
        /// Lists the reports of the student Id passed in; a logged failure gives null.
        /// </summary>
        public static async Task<ObservableCollection<ReportDataModel>> CallAPIToGetReports(string Id)
        {
            try
            {
                var restApiResponce = await DataAccess.CallURLEncodedGetAPI("/api/v1/students/" + Id + "/vle/reports");
                return JsonConvert.DeserializeObject<ObservableCollection<ReportDataModel>>(restApiResponce);
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "CallAPIToGetReports failed!");
            }

            return null;
        }

        public async Task<string> LoadReportDetailsAsync(string Path, string formatType, bool isEncrypted)
        {
            // The client is built before the try block, so an error from Constants.GetBaseUrl or a
            // null Global.SelectedUserDetailModel reaches the caller instead of becoming an empty
            // string.
            var client = new RestClient(await Constants.GetBaseUrl(Global.SelectedUserDetailModel.SchoolId.ToString()));
            TaskCompletionSource<IRestResponse> taskCompletion = new TaskCompletionSource<IRestResponse>();

            try
            {
                RestRequest request = new RestRequest("api/v1/studentDetails/report", Method.POST);

                request.AddHeader("Content-type", "application/json");
                request.AddHeader("Authorization", "Bearer  " + SettingsHelper.SavedToken);
                request.AddHeader("ProxyType", "VLE");
                request.AddHeader("SchoolID", Global.SelectedUserDetailModel.SchoolId.ToString());

                request.RequestFormat = DataFormat.Json;
                request.AddBody(
                    new StudentReportDetailsRequestModel(Path, formatType, isEncrypted));

                // ExecuteAsync takes a callback, so the TaskCompletionSource makes it awaitable.
                // The response is passed on even when ErrorException is set, which leaves the
                // checks below to decide the result.
                client.ExecuteAsync(request, restResponse =>
                {
                    if (restResponse.ErrorException != null)
                    {
                        Log.Logger.Error(restResponse.ErrorException, "CallAPIToGetReports failed!");
                    }
                    taskCompletion.SetResult(restResponse);
                });

                var response = await taskCompletion.Task;

                LogHelper.LogWebServiceResponse(response, false);

                if (string.IsNullOrEmpty(response.Content))
                {
                    return "";
                }

                // Every double quote is stripped, so a JSON string reply such as "reports/a.pdf"
                // becomes reports/a.pdf. A body made only of quotes ends up empty and returns an
                // empty string.
                var responseData = response.Content.Replace("\"", "");
                if (string.IsNullOrEmpty(responseData))
                {
                    return "";
                }

                return responseData;

            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "LoadReportDetailsAsync failed!");
            }

            return "";
        }
    }
}
