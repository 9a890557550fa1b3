/*
 * Lists bookmarks for the account in Global.SelectedUserDetailModel and deletes bookmarks by id,
 * using the shared GET and POST helpers.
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

    class BookmarkListingDataAccess
    {

        //Fetch Bookmarks API
        public static async Task<List<BookmarkDataModel>> CallAPIToGetBookmarkListing()
        {
            // An empty reply and any exception, including a missing selected user, both give an
            // empty list instead of null.
            try
            {
                string response = await DataAccess.CallURLEncodedGetAPI("/api/v1/vle/dashboard/widgets/bookmarks/" + Global.SelectedUserDetailModel.Id.ToString());
                if (string.IsNullOrEmpty(response))
                    return new List<BookmarkDataModel>();

                var result = JsonConvert.DeserializeObject<List<BookmarkDataModel>>(response);
                return result;
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "CallAPIToGetBookmarkListing failed!");
                return new List<BookmarkDataModel>();
            }
        }

        public static async Task<string> CallAPIToDeleteBookmark(int bookmarkID)
        {
            try
            {
                // The delete is a POST with no form fields to the bookmark's own path, for example
                // /api/v1/vle/bookmarks/7. Returns the raw reply, or null on an exception.
                return await DataAccess.CallURLEncodedPostAPI("/api/v1/vle/bookmarks/" + bookmarkID.ToString(), null);
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "CallAPIToDeleteBookmark failed!");
                return null;
            }
        }


    }
}
