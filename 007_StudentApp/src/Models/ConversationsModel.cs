/*
 * Messaging data read from JSON through Newtonsoft, with each JsonProperty naming the key it maps.
 * ConversationsModel holds the conversations and a flat attachment list. Each Conversation holds
 * its messages. Conversation and Messages derive from BaseViewModel so that values assigned after
 * loading, such as user images, can notify bindings. Both date-display properties compare the
 * stored clock time with today's local date. They pick a time-only, "yesterday" or date form,
 * formatting dates in SettingsHelper.SelectedCulture when it is set and in CurrentUICulture
 * otherwise.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using StudentApp.Helpers;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;

namespace StudentApp.Models
{
    public class ConversationsModel
    {
        [JsonProperty("Conversations")]
        public List<Conversation> Conversations { get; set; }

        [JsonProperty("MessageAttachments")]
        public List<MessageAttachments> MessageAttachments { get; set; }
    }

    public class Conversation : ViewModels.BaseViewModel
    {
        /// <summary>
        /// The JSON key "RecipientID" maps onto the differently cased RecipientId property.
        /// </summary>
        [JsonProperty("RecipientID")]
        public long RecipientId { get; set; }

        [JsonProperty("RecipientName")]
        public string RecipientName { get; set; }

        [JsonProperty("Messages")]
        public List<Messages> Messages { get; set; }

        [JsonProperty("UnreadCount")]
        public long UnreadCount { get; set; }

        [JsonProperty("LastMessage")]
        public string LastMessage { get; set; }

        [JsonProperty("LastMessageDate")]
        public DateTimeOffset LastMessageDate { get; set; }

        /// <summary>
        /// Uses the DateTimeOffset's own clock time with no offset conversion. For a date before
        /// today that equals yesterday, it shows the localized "Common_Yesterday" text. For older
        /// dates it shows dd/MM/yyyy in the chosen culture. For today or a later date it shows
        /// "HH:mm" only.
        /// </summary>
        public string LastMessageDateDisplay
        {
            get
            {

                if (LastMessageDate.DateTime.Date < DateTime.Today.Date)
                {
                    if (LastMessageDate.DateTime.Date == DateTime.Now.AddDays(-1).Date)
                    {
                        return LocalizationResourceManager.Current["Common_Yesterday"];
                    }
                    else
                    {
                        var culture = SettingsHelper.SelectedCulture;
                        // The culture name builds a new CultureInfo, which throws for a name .NET
                        // does not recognise. The culture only affects the separator in this
                        // format.
                        if (!string.IsNullOrEmpty(culture))
                        {
                            return LastMessageDate.DateTime.ToString("dd/MM/yyyy", new System.Globalization.CultureInfo(culture));                         
                        }
                        return LastMessageDate.DateTime.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.CurrentUICulture);
                    }
                }
                else
                {
                    return LastMessageDate.DateTime.ToString("HH:mm");
                }
            }
        }

        /// <summary>
        /// The unread badge appears only for a count above zero.
        /// </summary>
        public bool IsUnreadCountVisible
        {
            get
            {
                return UnreadCount > 0;
            }
        }
        public ImageSource UserImage { get; set; }

        /// <summary>
        /// UserImage is an auto-property, so the change is announced explicitly here. Any exception
        /// is logged and not rethrown.
        /// </summary>
        public void AssignUserImage(ImageSource imageBase64)
        {
            try
            {
                UserImage = imageBase64;
                OnPropertyChanged(nameof(UserImage));
            }
            catch (Exception ex)
            {
                LoggerHelper.LogException(ex);
            }
        }
    }

    public class Messages : ViewModels.BaseViewModel
    {
        [JsonProperty("MessageID")]
        public long MessageId { get; set; }

        [JsonProperty("MessageDate")]
        public DateTimeOffset MessageDate { get; set; }

        [JsonProperty("Subject")]
        public string Subject { get; set; }

        [JsonProperty("Message")]
        public string Message { get; set; }

        [JsonProperty("IsRead")]
        public bool IsRead { get; set; }

        [JsonProperty("Mode")]
        public long Mode { get; set; }

        /// <summary>
        /// Mode 1 shows the sent layout and Mode 0 the received layout; any other value shows
        /// neither.
        /// </summary>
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
        public string RecipientName { get; set; }

        /// <summary>
        /// RecipientName is not mapped from JSON; callers fill it here. No change notification is
        /// raised.
        /// </summary>
        public void AssignAdditionalProperties(string name)
        {
            try
            {
                RecipientName = name;
            }
            catch (Exception ex)
            {
                LoggerHelper.LogException(ex);
            }

        }
        /// <summary>
        /// Today shows "HH:mm". Yesterday shows "&lt;Yesterday&gt; , HH:mm". Dates earlier this
        /// calendar year show "dd MMM, HH:mm" with the month abbreviation from the chosen culture.
        /// Dates in an earlier year show "dd/MM/yyyy" in the current culture.
        /// </summary>
        public string MessageDateDisplay
        {
            get
            {

                if (MessageDate.DateTime.Date < DateTime.Today.Date)
                {
                    if (MessageDate.DateTime.Date == DateTime.Now.AddDays(-1).Date)
                    {
                        return LocalizationResourceManager.Current["Common_Yesterday"] + " , "
                            + MessageDate.DateTime.ToString("HH:mm");
                    }
                    else
                    {
                        // Runs after the yesterday test, so on the first day of a year the
                        // previous day still shows as yesterday rather than a full date.
                        if (MessageDate.DateTime.Date.Year < DateTime.Today.Date.Year)
                        {
                            return MessageDate.DateTime.ToString("dd/MM/yyyy");
                        }
                        var culture = SettingsHelper.SelectedCulture;
                        if (!string.IsNullOrEmpty(culture))
                        {
                            return MessageDate.DateTime.ToString("dd MMM, HH:mm", new System.Globalization.CultureInfo(culture));
                        }
                        return MessageDate.DateTime.ToString("dd MMM, HH:mm", System.Globalization.CultureInfo.CurrentUICulture);
                    }
                }
                else
                {
                    return MessageDate.DateTime.ToString("HH:mm");
                }
            }
        }
        public string MessageFormattedString { get; set; }

        public int AttachmentID { get; set; }

        public bool ShowMessageDetails { get; set; }
        public int LinkingRecipientID { get; set; }
    }

    /// <summary>
    /// One attachment entry, linked to its message through MessageID.
    /// </summary>
    public class MessageAttachments
    {
        public int MessageID { get; set; }
        public int AttachmentID { get; set; }
        public string FileName { get; set; }
    }
}
