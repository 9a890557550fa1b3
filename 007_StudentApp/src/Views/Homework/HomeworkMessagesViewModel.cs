/*
 * Loads, shows and sends the chat messages for one homework item and picks a custom bubble layout
 * for document and link messages. The view model reads the selected user from Global and the
 * homework ID to fetch messages through HomeworkDataAccess. It wraps each result in a
 * MyTextMessage whose BindingContext is the server model, and the template selector and
 * MyTextMessage properties read that model back. Sending text, sending a link and uploading an
 * attachment all post to HomeworkDataAccess. Link sends and attachment uploads then call
 * DisplayMessages to rebuild the list, while a failed text send removes the typed message from
 * Messages.
 */
using StudentApp.Interfaces;
using StudentApp.Models;
using Syncfusion.XForms.Chat;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using StudentApp.DataAccess;
using StudentApp.SupportingFiles;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using static Xamarin.Forms.PlatformConfiguration.AndroidSpecific.WindowSoftInputModeAdjust;
using Microsoft.AppCenter.Crashes;
using Device = Xamarin.Forms.Device;
using MessageTappedEventArgs = Syncfusion.XForms.Chat.MessageTappedEventArgs;
using Xamarin.CommunityToolkit.Helpers;

namespace StudentApp.Views.Homework
{
    /// <summary>
    /// Chooses one of four custom templates for text messages whose BindingContext is a
    /// HomeworkMessageModel, and falls back to the base selector for everything else.
    /// </summary>
    public class MyCustomMessageTemplateSelector : ChatMessageTemplateSelector
    {
        /// <summary>
        /// Kept so OnSelectTemplate can compare each message's author with the chat's current user
        /// to decide between incoming and outgoing layouts.
        /// </summary>
        private readonly SfChat _chat;
        private readonly DataTemplate documentMessageIncomingDataTemplate;
        private readonly DataTemplate documentMessageOutgoingDataTemplate;
        private readonly DataTemplate hyperlinkMessageIncomingDataTemplate;
        private readonly DataTemplate hyperlinkMessageOutgoingDataTemplate;

        public MyCustomMessageTemplateSelector(SfChat chat)
            : base(chat)
        {
            _chat = chat;
            // The four templates are built once per selector and reused for every message, not
            // created on each selection.
            documentMessageIncomingDataTemplate = new DataTemplate(typeof(HMDocumentIncomingView));
            documentMessageOutgoingDataTemplate = new DataTemplate(typeof(HMDocumentOutgoingView));
            hyperlinkMessageIncomingDataTemplate = new DataTemplate(typeof(HMHyperlinkIncomingMessageView));
            hyperlinkMessageOutgoingDataTemplate = new DataTemplate(typeof(HMHyperlinkOutgoingMessageView));

        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // Only messages built by DisplayMessages carry a HomeworkMessageModel, so other items,
            // or a null BindingContext, go to the base template.
            if (item is TextMessage message)
            {
                var messageItem = message.BindingContext as HomeworkMessageModel;
                // IsDocument is checked first, so a message flagged as both a document and a
                // hyperlink gets the document template.
                if (messageItem != null && messageItem.IsDocument)
                {
                    // Compares with ==; DisplayMessages reuses the view model's CurrentUser object
                    // for owned messages, so this can match when the chat's CurrentUser is that
                    // same object.
                    if (message.Author == _chat.CurrentUser)
                    {
                        return documentMessageOutgoingDataTemplate;
                    }

                    return documentMessageIncomingDataTemplate;

                }
                else if (messageItem != null && messageItem.IsHyperlinkMessage)
                {
                    if (message.Author == _chat.CurrentUser)
                    {
                        return hyperlinkMessageOutgoingDataTemplate;
                    }

                    return hyperlinkMessageIncomingDataTemplate;
                }
            }

            return base.OnSelectTemplate(item, container);
        }

    }

    /// <summary>
    /// Binding source for the homework chat page: it holds the message list, the user shown as the
    /// sender of owned messages, and the commands the chat control invokes.
    /// </summary>
    public sealed class HomeworkMessagesViewModel : INotifyPropertyChanged
    {
        private readonly HomeworkListD _homework;
        private Author _currentUser;
        /// <summary>
        /// Created once in the constructor; DisplayMessages clears and refills this same
        /// collection, so the setter raises no change notification.
        /// </summary>
        private ObservableCollection<object> _messages;

        public Author CurrentUser
        {
            get { return this._currentUser; }
            set
            {
                this._currentUser = value;
                this.OnPropertyChanged("CurrentUser");
            }
        }

        public ObservableCollection<object> Messages
        {
            get => _messages;
            set => _messages = value;
        }

        public ICommand SendMessageCommand { get; set; }

        public ICommand AddAttachmentCommand { get; set; }

        public ICommand MessageTappedCommand { get; set; }

        public HomeworkMessagesViewModel(HomeworkListD homework)
        {
            _homework = homework;
            Messages = new ObservableCollection<object>();
            // Global.SelectedUserDetailModel must already be set; its Id is used by every later
            // call, and its name labels the user's own messages.
            string userFullName = Global.SelectedUserDetailModel.FullName;
            CurrentUser = new Author
            {
                Name = userFullName,
                Avatar = "ProfileGrey.png"

            };

            SendMessageCommand = new Command<object>(SendMessage);
            AddAttachmentCommand = new Command<object>(AddAttachment);
            MessageTappedCommand = new Command<MessageTappedEventArgs>(MessageTapped);

            // Marks the homework's messages as read without awaiting it, so the constructor
            // returns at once and any failure of this call is not observed here.
            _ = HomeworkDataAccess.PostHomeworkMessagesRead(Global.SelectedUserDetailModel.Id, _homework.ID);
        }

        /// <summary>
        /// Rebuilds Messages from the server. The list is cleared first, then refilled in the order
        /// returned, and a null result leaves it empty.
        /// </summary>
        public async Task DisplayMessages()
        {
            DependencyService.Get<ILoaderInterface>().Show("");
            int userId = Global.SelectedUserDetailModel.Id;
            Messages.Clear();
            List<HomeworkMessageModel> messages = await HomeworkDataAccess.GetHomeworkMessages(_homework.ID, userId);
            foreach (HomeworkMessageModel item in messages ?? new List<HomeworkMessageModel>())
            {
                // Instant must match the pattern exactly; for example "...T14:05:00" parses, while
                // a value with fractional seconds or a time-zone suffix throws FormatException.
                DateTime date = DateTime.ParseExact(item.Instant, "yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
                Author author;
                // Messages from others get a fresh Author with the sender's name. Owned messages
                // share CurrentUser, which lets the template selector tell them apart.
                if (item.IsOwner == false)
                {
                    author = new Author
                    {
                        Name = item.SentByName,
                        Avatar = "ProfileGrey.png"
                    };
                }
                else
                {
                    author = CurrentUser;
                }

                // BindingContext keeps the server model so the template selector, MessageTapped
                // and MyTextMessage's computed properties can read IsDocument, IsOwner, Instant
                // and URLs.
                MyTextMessage message = new MyTextMessage { Text = item.Message, DateTime = date, Author = author, BindingContext = item };
                Messages.Add(message);
            }
            DependencyService.Get<ILoaderInterface>().Hide();

        }

        /// <summary>
        /// Only document messages react to a tap: the file is fetched by message ID and handed to
        /// the platform IWebViewLoad service.
        /// </summary>
        private async void MessageTapped(MessageTappedEventArgs obj)
        {
            if (obj.Message is TextMessage message)
            {
                var messageItem = message.BindingContext as HomeworkMessageModel;

                if (messageItem != null && messageItem.IsDocument)
                {
                    DependencyService.Get<ILoaderInterface>().Show("");

                    string base64Data = await HomeworkDataAccess.GetHomeworkMessageFile(messageItem.HomeworkMessageID);

                    // The loader is hidden before the null check so it is dismissed whether or not
                    // data came back.
                    DependencyService.Get<ILoaderInterface>().Hide();

                    if (base64Data != null)
                    {
                        // Every double-quote character is stripped from the returned text before
                        // it is passed on, together with the message text, to WebViewLoad.
                        base64Data = base64Data.Replace("\"", "");
                        DependencyService.Get<IWebViewLoad>().WebViewLoad(base64Data, messageItem.Message);

                    }
                }
            }


        }

        /// <summary>
        /// Posts a link as an ordinary message and then reloads the whole list, so the new message
        /// appears as stored by the server. The post result is not checked before the reload.
        /// </summary>
        public async Task SendLinkMessage(string link)
        {
            try
            {
                DependencyService.Get<ILoaderInterface>().Show("");
                HomeworkMessageModel messageItem = new HomeworkMessageModel
                {
                    Message = link,
                    StudentID = Global.SelectedUserDetailModel.Id,
                    HomeworkID = _homework.ID,
                    SentByID = Global.SelectedUserDetailModel.Id
                };
                bool isMessagePosted = await HomeworkDataAccess.PostHomeworkMessage(messageItem);
                await DisplayMessages();
                DependencyService.Get<ILoaderInterface>().Hide();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            finally
            {
                // Runs after the in-try Hide as well, so the loader is dismissed even when posting
                // or reloading throws; the exception is only reported to App Center.
                DependencyService.Get<ILoaderInterface>().Hide();
            }
        }

        /// <summary>
        /// Posts the text the user entered. On success nothing is reloaded; on a false result or an
        /// exception the message is removed from Messages, so the list keeps only accepted sends.
        /// </summary>
        private async void SendMessage(object obj)
        {
            if (obj is SendMessageEventArgs eventArgs)
            {
                try
                {
                    HomeworkMessageModel messageItem = new HomeworkMessageModel
                    {
                        Message = eventArgs.Message.Text,
                        StudentID = Global.SelectedUserDetailModel.Id,
                        HomeworkID = _homework.ID,
                        SentByID = Global.SelectedUserDetailModel.Id
                    };
                    DependencyService.Get<ILoaderInterface>().Show("");
                    var isMessagePosted = await HomeworkDataAccess.PostHomeworkMessage(messageItem);
                    if (!isMessagePosted)
                    {
                        Messages.Remove(eventArgs.Message);
                    }

                }
                catch (Exception)
                {
                    Messages.Remove(eventArgs.Message);
                }
                finally
                {
                    DependencyService.Get<ILoaderInterface>().Hide();
                }
            }
        }

        /// <summary>
        /// Lets the user pick a file and uploads it as a homework message attachment, then reloads
        /// the list. Checks run in order: file name characters, size, then extension, and each
        /// failure shows an alert and stops.
        /// </summary>
        private async void AddAttachment(object obj)
        {
            try
            {
                FileResult myfile = null;
                // Only iOS asks first whether to pick a photo or a document; other platforms open
                // the file picker directly.
                if (Device.RuntimePlatform=="iOS")
                {
                    string title = LocalizationResourceManager.Current["Common_SelectFileType"];
                    string cancelButton = LocalizationResourceManager.Current["Common_Cancel"];
                    string OptionDocument  = LocalizationResourceManager.Current["HomeworkSubmissionPage_Document"];
                    string OptionImage = LocalizationResourceManager.Current["HomeworkSubmissionPage_Image"];
                    var result = await Application.Current.MainPage.DisplayActionSheet(title, cancelButton, null, OptionDocument, OptionImage);
                    // Cancelling or dismissing the sheet matches neither option, so myfile stays
                    // null and the method ends without any alert.
                    if (result==OptionImage)
                    {
                        myfile = await MediaPicker.PickPhotoAsync();

                    }
                    else if (result== OptionDocument)
                    {
                        myfile = await FilePicker.PickAsync();
                    }
                }  
                else
                {
                    myfile = await FilePicker.PickAsync();
                }
                if (myfile != null)
                {
                    // Rejects file names with any control character U+0000 to U+001F, quote, angle
                    // brackets, pipe, colon, asterisk, question mark, either slash or the pound
                    // sign.
                    string[] invalidCharacters = { "\"", "<", ">", "|", "\0", "\x0001", "\x0002", "\x0003", "\x0004", "\x0005", "\x0006", "\x0007", "\x0008", "\x0009", "\x000A", "\x000B", "\x000C", "\x000D", "\x000E", "\x000F", "\x0010", "\x0011", "\x0012", "\x0013", "\x0014", "\x0015", "\x0016", "\x0017", "\x0018", "\x0019", "\x001A", "\x001B", "\x001C", "\x001D", "\x001E", "\x001F", ":", "*", "?", @"\", "/", "£", };
                    if (!myfile.FileName.Any(f => invalidCharacters.Contains(f.ToString()))) 
                    {
                        DependencyService.Get<ILoaderInterface>().Show("");
                        Stream stream = await myfile.OpenReadAsync();
                        // Files over 50,000,000 bytes are refused before being read; the alert
                        // text is formatted with the value 50.
                        if (stream.Length > 50000000)
                        {
                            DependencyService.Get<ILoaderInterface>().Hide();
                            string alertFileSizeNotAllow = string.Format(LocalizationResourceManager.Current["HomeworkMessagesPage_FileSizeNotAllowed"], 50);
                            string alertOk = LocalizationResourceManager.Current["Common_OK"];
                            await Application.Current.MainPage.DisplayAlert("", alertFileSizeNotAllow, alertOk);
                            return;
                        }
                        else
                        {
                            // The buffer is sized to the full stream length and the MemoryStream
                            // writes straight into it, so buffer holds the whole file after
                            // CopyTo.
                            Byte[] buffer = new Byte[stream.Length];
                            stream.CopyTo(new MemoryStream(buffer));
                            string[] spFileName = myfile.FileName.Split('.');
                            // The type is the text after the last dot, lower-cased: "Notes.v2.PDF"
                            // gives "pdf", and a name with no dot yields the whole name, which is
                            // then checked against the list.
                            string fileType = spFileName[spFileName.Length - 1].ToLower();
                            List<string> fileTypeAllow = new List<string>() { "pdf", "txt", "png", "jpeg", "jpg", "doc", "docx","xlsx", "pptx" };
                            if (!fileTypeAllow.Contains(fileType))
                            {
                                DependencyService.Get<ILoaderInterface>().Hide();
                                string alertFileSizeNotAllow = LocalizationResourceManager.Current["Common_FileTypeNotAllowed"];
                                string alertOk = LocalizationResourceManager.Current["Common_OK"];
                                await Application.Current.MainPage.DisplayAlert("", alertFileSizeNotAllow, alertOk);
                                return;
                            }
                            else
                            {
                                // Shown again because the earlier Show was not paired with a Hide
                                // on this path; the upload and reload run while it is displayed.
                                DependencyService.Get<ILoaderInterface>().Show("");
                                await HomeworkDataAccess.SaveHomeworkMessageAttachment(_homework.ID, Global.SelectedUserDetailModel.Id, buffer, myfile.FileName);
                                await DisplayMessages();
                                DependencyService.Get<ILoaderInterface>().Hide();
                            }  
                        }
                    }
                    else
                    {
                        string fileNameError = LocalizationResourceManager.Current["Common_FileNameContainsInvalidChar"];
                        string alertOK = LocalizationResourceManager.Current["Common_OK"];
                        await Application.Current.MainPage.DisplayAlert("", fileNameError, alertOK);
                    }
                    
                }
            }
            catch (Exception ex)
            {
                // Any exception in picking, reading or uploading is logged and the loader hidden,
                // and the user sees the invalid-file-name alert whatever the cause.
                Crashes.TrackError(ex);
                DependencyService.Get<ILoaderInterface>().Hide();
                string fileNameError = LocalizationResourceManager.Current["Common_FileNameContainsInvalidChar"];
                string alertOK = LocalizationResourceManager.Current["Common_OK"];
                await Application.Current.MainPage.DisplayAlert("", fileNameError, alertOK);

            }
        }


        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CurrentUser passes its name explicitly, so the CallerMemberName default is not relied on
        /// there.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Chat message that derives its display text and time from the HomeworkMessageModel in
    /// BindingContext; both properties throw if BindingContext is not that type.
    /// </summary>
    public class MyTextMessage : TextMessage
    {
        public string TimeStampStr
        {
            get
            {
                // Uses the same exact pattern as DisplayMessages and shows only hours and minutes,
                // so "...T09:30:15" displays as "09:30".
                DateTime laIsResulted = DateTime.ParseExact(((HomeworkMessageModel)BindingContext).Instant, "yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
                return laIsResulted.ToString("HH:mm");

            }
        }
        /// <summary>
        /// Splits the message into plain and tappable link spans, walking the URLs in list order
        /// and consuming text from the front as each one is placed.
        /// </summary>
        public FormattedString FormattedStr
        {
            get
            {
                var item = (HomeworkMessageModel)BindingContext;
                var formattedString = new FormattedString();

                var text = item.Message;

                Color color;
                Color colorUrl;

                // Owned messages use white text with light grey links and others use black with
                // grey, presumably to contrast with the outgoing and incoming bubble backgrounds.
                if (item.IsOwner)
                {
                    color = Color.White;
                    colorUrl = Color.LightGray;
                }
                else
                {
                    color = Color.Black;
                    colorUrl = Color.Gray;
                }

                // Relies on each URL appearing in the remaining text in the order listed. For "see
                // a.com now" with URLs ["a.com"], the loop emits "see ", then the link "a.com",
                // leaving " now" for the trailing span.
                foreach (string url in item.URLs)
                {
                    if (!text.StartsWith(url))
                    {
                        int indexOfUrl = text.IndexOf(url, StringComparison.Ordinal);
                        string beforeText = text.Substring(0, indexOfUrl);
                        Span spanBefore = new Span { Text = beforeText, TextColor = color, FontSize = 16, FontFamily = "Roboto-Medium"};
                        formattedString.Spans.Add(spanBefore);
                        text = text.Remove(0, indexOfUrl);
                    }

                    var span = new Span { Text = url, TextColor = colorUrl, TextDecorations = TextDecorations.Underline };
                    var tapGestureRecognizer = new TapGestureRecognizer();
                    tapGestureRecognizer.Tapped += (s, e) =>
                    {
                        var address = url;
                        if (!url.StartsWith("http://") && !url.StartsWith("https://"))
                        {
                            address = "http://" + url;
                        }

                        Device.OpenUri(new Uri(address));
                    };
                    span.GestureRecognizers.Add(tapGestureRecognizer);
                    formattedString.Spans.Add(span);

                    // Drops the URL from the front of the remaining text, which after the branch
                    // above always begins with it.
                    text = text.Remove(0, url.Length);
                }

                // Adds any text after the last URL; a message with no URLs becomes a single plain
                // span.
                if (text != "")
                {
                    Span spanBefore = new Span { Text = text, TextColor = color, FontSize = 16, FontFamily = "Roboto-Medium" };
                    formattedString.Spans.Add(spanBefore);
                }


                return formattedString;
            }
        }

    }
}
