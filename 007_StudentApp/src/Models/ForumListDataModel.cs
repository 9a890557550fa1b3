/*
 * Forum topic row for a list page. Its three label properties each put a localized caption before
 * ": " and a value, giving the last-post time, the group name and the post count.
 */
using Xamarin.CommunityToolkit.Helpers;

namespace StudentApp.Models
{
    public class ForumListDataModel : ViewModels.BaseViewModel
    {
        public int ID { get; set; }
        public string Title { get; set; }
        public string CreatedBy { get; set; }
        public System.DateTime CreatedDate { get; set; }
        public System.DateTime LastUpdated { get; set; }
        public bool Locked { get; set; }
        public int PostsCount { get; set; }
        public int CollectionID { get; set; }
        public string CollectionName { get; set; }
        public object ForumTopicPosts { get; set; }

        public string DisplayDateTime
        {
            get
            {
                // An unset LastUpdated (DateTime.MinValue) shows the localized "N/A" text instead
                // of a date.
                if (LastUpdated == System.DateTime.MinValue)
                    return LocalizationResourceManager.Current["ForumListPage_LastPost"] + ": " + LocalizationResourceManager.Current["Common_NA"];
                return LocalizationResourceManager.Current["ForumListPage_LastPost"] + ": " + LastUpdated.ToString("dd/MM/yyyy") + " | " + LastUpdated.ToString("H:mm");

            }
        }

        public string GroupName
        {
            get
            {
                return LocalizationResourceManager.Current["ForumListPage_Group"] + ": " + CollectionName;
            }
        }

        public string PostName
        {
            get
            {
                // A PostsCount of 4 gives "<Posts caption>: 4".
                return LocalizationResourceManager.Current["ForumListPage_Posts"] + ": " + PostsCount.ToString();
            }
        }

    }
}
