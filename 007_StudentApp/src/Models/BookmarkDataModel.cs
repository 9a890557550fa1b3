/*
 * Bookmark record. Setting the type ID also sets whether the edit button is shown, and the comment
 * text falls back to localized "N/A" text when there is no description.
 */
using static System.Net.Mime.MediaTypeNames;

namespace StudentApp.Models
{
    public class BookmarkDataModel
    {
        private int _bookmarkTypeID;
        public int BookMarkID { get; set; }
        public string BookMarkTitle { get; set; }
        public string BookMarkDescription { get; set; }
        public string BookMarkUrl { get; set; }
        public int CreatedBy { get; set; }

        public int BookmarkTypeID
        {
            get { return _bookmarkTypeID; }
            set
            {
                // Only type 2 makes the edit button visible; assigning any other type hides it
                // again. The flag can still be overwritten afterwards through its own setter.
                _bookmarkTypeID = value; EditButtonVisibleOrNot = BookmarkTypeID == 2;
            }
        }

        public bool EditButtonVisibleOrNot{  get; set; }

        /// <summary>
        /// Returns the description when it is non-empty, otherwise the localized "Common_NA" text.
        /// </summary>
        public string BookMarkComment
        {
            get
            {
                if (!string.IsNullOrEmpty(BookMarkDescription))
                {
                    return BookMarkDescription;
                }
                else
                {
                    return Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_NA"];
                }
            }            
        }
    }
}
