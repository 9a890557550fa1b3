/*
 * Loads a student's behaviour record and the behaviour event header configuration through the
 * shared GET helper. Both methods deserialize the reply with Json.NET, and on any exception they
 * log and return null, so callers must handle null rather than an empty list.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Serilog;
using StudentApp.DataAccess;
using StudentApp.Helpers;
using StudentApp.Models;
using StudentApp.SupportingFiles;

namespace StudentApp.DataAccess
{
    public class BehaviourDataAccess
    {

        //Fetch Behaviour API
        public static async Task<BehaviourDataModel> CallAPIToGetBehaviour(string Id)
        {
            // The Id is placed straight into the path; for example, Id 42 gives
            // /api/v1/students/42/vle/behaviour.
            string endPoint = "/api/v1/students/" + Id + "/vle/behaviour";
            try
            {
                string apiResult = await DataAccess.CallURLEncodedGetAPI(endPoint);
                var result = JsonConvert.DeserializeObject<BehaviourDataModel>(apiResult);
                return result;
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "CallAPIToGetBehaviour failed!");
                return null;
            }
        }

        public static async Task<List<BehaviourEventHeaders>> GetBehaviourHeadersConfiguration()
        {
            try
            {
                // The path comes from Constants and this method adds no student Id to it.
                string apiResult = await DataAccess.CallURLEncodedGetAPI(Constants.BehaviourEventHeaders_Get);
                var result = JsonConvert.DeserializeObject<List<BehaviourEventHeaders>>(apiResult);
                return result;
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "GetBehaviourHeadersConfiguration failed!");
                return null;
            }
        }



    }
}
