/*
 * Fetches the calendar events for one id through DataAccess.CallURLEncodedGetAPI and deserializes
 * the JSON body into an ObservableCollection of EventListDataModel. A non-200 status arrives as
 * null and makes the deserializer throw, and a body that is not a JSON array fails to parse. In
 * every failure case the error is logged and null is returned.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RestSharp;
using Serilog;
using StudentApp.Models;
using StudentApp.SupportingFiles;

namespace StudentApp.DataAccess
{
    public class EventsDataAccess
    {
        public static async Task<ObservableCollection<EventListDataModel>> CallAPIToGetEvents(String Id)
        {
            try
            {
                var response = await DataAccess.CallURLEncodedGetAPI("api/v1/VLE/dashboard/widgets/calendarevents/" + Id, null, null, null);

                return JsonConvert.DeserializeObject<ObservableCollection<EventListDataModel>>(response);
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "CallAPIToGetEvents failed!");
                
                return null;
            }
        }
    }
}
