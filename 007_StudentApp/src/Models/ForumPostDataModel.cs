/*
 * One forum post shown like a chat bubble. Mode picks the sent or received layout, the user image
 * is assigned after loading with a change notification, and the creation time is turned into
 * relative display text.
 */
using System;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;

namespace StudentApp.Models
{
    public class ForumPostDataModel : ViewModels.BaseViewModel
    {
        public int PostID { get; set; }
        public string PostTitle { get; set; }
        public string PostContent { get; set; }
        public int CreatedBy { get; set; }
        public string CreatedByName { get; set; }
        public string UserType { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime LastUpdated { get; set; }
        public int PostCount { get; set; }
        public bool IsLive { get; set; }

        public string DisplayTime
        {
            get
            {
                // Always time-only, whatever the post's date.
                return CreatedDate.ToString("HH:mm");
            }
        }

        public long Mode { get; set; }

        public bool IsMessageSentVisible
        {
            get
            {
                return Mode == 1;
            }
        }

        public bool IsMessageRecievedVisible
        {
            get
            {
                return Mode == 0;
            }
        }

        public ImageSource UserImage { get; set; }

        public void AssignUserImage(ImageSource imageBase64)
        {
            try
            {
                UserImage = imageBase64;
                OnPropertyChanged(nameof(UserImage));
            }
            catch (Exception ex)
            {
                Helpers.LoggerHelper.LogException(ex);
            }
        }
        /// <summary>
        /// Today shows "HH:mm", and yesterday shows "&lt;Yesterday&gt; , HH:mm". Any older post
        /// shows "dd MMM, HH:mm" with no year. That form is formatted in a culture built from only
        /// the two-letter language name of the localization culture.
        /// </summary>
        public string MessageDateDisplay
        {
            get
            {

                if (CreatedDate.Date < DateTime.Today.Date)
                {
                    if (CreatedDate.Date == DateTime.Now.AddDays(-1).Date)
                    {
                        return LocalizationResourceManager.Current["Common_Yesterday"] + " , "
                            + CreatedDate.ToString("HH:mm");
                    }
                    else
                    {
                        return CreatedDate.ToString("dd MMM, HH:mm", new System.Globalization.CultureInfo(LocalizationResourceManager.Current.CurrentCulture.TwoLetterISOLanguageName));
                    }
                }
                else
                {
                    return CreatedDate.ToString("HH:mm");
                }
            }
        }
    }
}
