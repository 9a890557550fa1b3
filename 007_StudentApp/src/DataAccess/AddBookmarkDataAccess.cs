/*
 * Sends the given bookmark fields to the bookmarks endpoint as a URL-encoded POST and returns the
 * raw reply text without parsing it. Any exception is logged and gives null, so callers must treat
 * null as failure.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Serilog;
using StudentApp.DataAccess;
using StudentApp.Models;

namespace StudentApp.DataAccess
{

    class AddBookmarkDataAccess
    {

        //Fetch Bookmarks API
        public static async Task<string> CallAddBookMarkAPI(Dictionary<string, string> dictDict)
        {
            try
            {
                string apiResult = await DataAccess.CallURLEncodedPostForAPIByteArrayData("/api/v1/vle/bookmarks", dictDict);
                return apiResult;
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "CallAddBookMarkAPI failed!");
                return null;
            }
        }

    }
}
