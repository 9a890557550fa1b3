/*
 * Reads forum topics and a topic's posts with GET requests, and adds a post with a JSON POST, all
 * through DataAccess. The two readers deserialize the body into ObservableCollections and return
 * null on any failure, including the null that a non-200 GET yields. CallAddForumPostAPI returns
 * the raw body from DataAccess.CallURLEncodedPostForAPIByteArrayData, which adds the selected
 * user's Id as StudentID to the posted fields.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Serilog;
using SkiaSharp;
using StudentApp.Models;
using StudentApp.SupportingFiles;
using Xamarin.Forms;

namespace StudentApp.DataAccess
{
    public class ForumDataAccess
    {
       

        public static async Task<ObservableCollection<ForumListDataModel>> CallAPIToGetForum(String Id)
        {
            try
            {
                var response = await DataAccess.CallURLEncodedGetAPI("api/v1/forums/" + Id + "/topics", null, null, null);

                return JsonConvert.DeserializeObject<ObservableCollection<ForumListDataModel>>(response);

            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "CallAPIToGetForum failed!");
                
                return null;
            }
           
        }
         public static async Task<ObservableCollection<ForumPostDataModel>> CallAPIToGetForumPosts(String Id)
        {
            try
            {
                var response = await DataAccess.CallURLEncodedGetAPI("api/v1/forums/topics/"+Id+"/posts", null, null, null);

                return JsonConvert.DeserializeObject<ObservableCollection<ForumPostDataModel>>(response);

            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "CallAPIToGetForumPosts failed!");
                
                return null;
            }
           
        }
        public static async Task<String> CallAddForumPostAPI(Dictionary<String, String> dictDict, String id)
        {
            try
            {
                // The inner method turns its own exceptions into a returned message, so a failed
                // post reaches the caller as that text, not as null.
                return await DataAccess.CallURLEncodedPostForAPIByteArrayData("api/v1/forums/topics/" + id + "/posts", dictDict);
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "CallAddForumPostAPI failed!");
                
                return null;
            }
        }
        

    }
}
