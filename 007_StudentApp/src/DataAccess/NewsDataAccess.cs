/*
 * Reads VLE dashboard news for display and asks the server to remove the selected user's news.
 * Loading maps an empty body and any failure to an empty collection, so the caller never receives
 * null. Removal sends a PUT with the bearer token and proxy headers and reports whether the
 * response succeeded.
 */
using System;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using RestSharp;
using Serilog;
using StudentApp.Helpers;
using StudentApp.Models;
using StudentApp.Resources;
using StudentApp.SupportingFiles;
using System.Threading.Tasks;

namespace StudentApp.DataAccess
{
    public class NewsDataAccess
    {
        public static async System.Threading.Tasks.Task<ObservableCollection<NewsDataModel>> CallAPIToGetNews()
        {
            try
            {
                var newsString = await DataAccess.CallURLEncodedGetAPI($"api/v1/VLE/dashboard/widgets/news");
                if (string.IsNullOrEmpty(newsString))
                {
                    return new ObservableCollection<NewsDataModel>();
                }

                return JsonConvert.DeserializeObject<ObservableCollection<NewsDataModel>>(newsString);
            }
            catch (Exception e)
            {
                Log.Logger.Error(e, "CallAPIToGetNews failed!");
                return new ObservableCollection<NewsDataModel>();
            }
        }

        public async System.Threading.Tasks.Task<bool> RemoveNews()
        {
            // The client is created before the try block, so a failure while resolving the base
            // URL goes up to the caller instead of returning false.
            RestClient client = new RestClient(await Constants.GetBaseUrl(Global.SelectedUserDetailModel.SchoolId.ToString()));
            // This turns RestSharp's callback-style ExecuteAsync into an awaitable task: the
            // callback completes the source, and the await below resumes with that response.
            TaskCompletionSource<IRestResponse> taskCompletion = new TaskCompletionSource<IRestResponse>();
            try
            {
                var request = new RestRequest($"api/v1/VLE/dashboard/news/remove/" + Global.SelectedUserDetailModel.Id, Method.PUT);
                request.AddHeader("Content-type", "application/json");
                request.AddHeader("Authorization", "Bearer  " + SettingsHelper.SavedToken);
                request.AddHeader("ProxyType", "VLE");
                request.AddHeader("SchoolID", Global.SelectedUserDetailModel.SchoolId.ToString());
                request.RequestFormat = DataFormat.Json;
                var response = client.ExecuteAsync(request, restResponse =>
                {
                    taskCompletion.SetResult(restResponse);
                });

                var removeResponse = await taskCompletion.Task;
                // The response is logged through LogHelper first, and then IsSuccessful is
                // returned, which is true only for a completed 2xx response.
                LogHelper.LogWebServiceResponse(removeResponse);

                return removeResponse.IsSuccessful;
            }
            catch (Exception e)
            {
                Log.Logger.Error(e, "RemoveNews failed!");
                return false;
            }
        }
    }
}
