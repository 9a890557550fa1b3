/*
 * Fetches the mobile dashboard items from the VLE dashboard route into an observable collection. A
 * null or empty body yields an empty collection, while any exception is logged and yields null, so
 * callers must handle both.
 */
using System;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Serilog;
using StudentApp.Models;
using StudentApp.SupportingFiles;
using System.Threading.Tasks;

namespace StudentApp.DataAccess
{
    public class LandingPageDataAccess
    {
        public static async System.Threading.Tasks.Task<ObservableCollection<DashboardDataModel>> CallAPIToGetDashboard()
        {
            try
            {
                var dashboardString = await DataAccess.CallURLEncodedGetAPI($"api/v1/VLE/dashboard/mobiledashboard");
                if (!string.IsNullOrEmpty(dashboardString))
                {
                    return JsonConvert.DeserializeObject<ObservableCollection<DashboardDataModel>>(dashboardString);
                }

                return new ObservableCollection<DashboardDataModel>();
            }
            catch (Exception e)
            {
                Log.Logger.Error(e, "CallAPIToGetDashboard failed!");
                return null;
            }
        }
    }
}
