/*
 * Fetches the recent-activity widget entries for a given Id from the VLE dashboard endpoint and
 * parses them with Json.NET into an observable collection.
 */
using System;
using System.Collections.ObjectModel;
using Serilog;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RestSharp;
using StudentApp.Helpers;
using StudentApp.Models;

namespace StudentApp.DataAccess
{
   public class RecentActivityDataAccess
    {
        public static async Task<ObservableCollection<RecentActivityDataModel>> CallAPIToGetActivity(string Id)
        {
            try
            {
                var restApiResponce = await DataAccess.CallURLEncodedGetAPI("api/v1/VLE/dashboard/widgets/recentactivities/" + Id);
                // There is no empty-reply check here, so the caller must expect null, at least
                // whenever the request or the parsing throws.
                return JsonConvert.DeserializeObject<ObservableCollection<RecentActivityDataModel>>(restApiResponce);
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "CallAPIToGetActivity failed!");
            }

            return null;
        }
    }
}
