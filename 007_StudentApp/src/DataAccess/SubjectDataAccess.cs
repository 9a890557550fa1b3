/*
 * Fetches the subject list for a given student Id from the VLE subjects endpoint and parses it
 * into an observable collection, returning null after any logged failure.
 */
using Serilog;
using StudentApp.SupportingFiles;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Newtonsoft.Json;
using StudentApp.Models;


namespace StudentApp.DataAccess
{
  public  class SubjectDataAccess
  {
        public static async Task<ObservableCollection<SubjectDataModel>> CallAPIToGetSubjects(string Id)
        {
            try
            {
                // The trailing /true segment is sent on every call; this method has no parameter
                // to change it.
                var restApiResponce = await DataAccess.CallURLEncodedGetAPI("/api/v1/students/" + Id + "/vle/subjects/true" );
                return JsonConvert.DeserializeObject<ObservableCollection<SubjectDataModel>>(restApiResponce);
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "CallAPIToGetSubjects failed!");
            }

            return null;
        }
    }
}
