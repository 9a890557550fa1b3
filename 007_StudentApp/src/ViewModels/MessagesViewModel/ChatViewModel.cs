/*
 * Holds one chat with a single recipient: the conversation, its messages sorted by date for
 * display, and the text being typed. Either constructor fills the messages from a given or cached
 * conversation and tags each message with the recipient name. If the conversation shows an unread
 * count, its unread messages are marked read on the server in batches. ConversationsListAction
 * reloads all conversations and swaps in the one with the same recipient id. Sending shows the new
 * message at once and removes it again if the send call returns nothing. ScrollListToBottom then
 * moves the page's ListView, assigned to ChatList, to the last item.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using StudentApp.DataAccess;
using StudentApp.Helpers;
using StudentApp.Interfaces;
using StudentApp.Models;
using StudentApp.SupportingFiles;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;

namespace StudentApp.ViewModels.MessagesViewModel
{
    public class ChatViewModel : BaseViewModel
    {
        /// <summary>
        /// Starts empty, so sending does nothing until text has been typed.
        /// </summary>
        private string _newMessage = "";
        /// <summary>
        /// A blank conversation, so the name-and-id constructor can store the recipient even when
        /// no cached conversation matches.
        /// </summary>
        private Conversation _currentConversationSelectedModel = new Conversation();
        /// <summary>
        /// The display list, kept as a date-sorted collection apart from the conversation's own
        /// Messages list; it starts empty, so bindings never see null.
        /// </summary>
        private ObservableCollection<Models.Messages> _messagesModel = new ObservableCollection<Models.Messages>();

        /// <summary>
        /// Opening by name and id first tries the cached conversations, matching on recipient id; with
        /// no match the conversation has no messages until ConversationsListAction loads them.
        /// </summary>
        public ChatViewModel(string name, long ID)
        {
            SendMessageCommand = new Command(OnSendMessageAsync);
            _currentConversationSelectedModel.RecipientName = name;
            _currentConversationSelectedModel.RecipientId = ID;
            if (Global.CachedListOfConversations.Count > 0)
            {
                foreach (var conv in Global.CachedListOfConversations)
                {
                    if (conv.RecipientId == ID)
                    {
                        // On a match the cached conversation replaces the placeholder, so the name
                        // passed in gives way to the cached RecipientName.
                        _currentConversationSelectedModel = conv;
                        ObservableCollection<Models.Messages> messagesTemp = new ObservableCollection<Models.Messages>(conv.Messages);
                        // Sorted ascending by MessageDate, oldest first, so the newest message
                        // sits at the bottom where ScrollListToBottom goes.
                        _messagesModel = new ObservableCollection<Models.Messages>(messagesTemp.OrderBy(x => x.MessageDate).ToList());
                        foreach (var message in _currentConversationSelectedModel.Messages)
                            message.AssignAdditionalProperties(_currentConversationSelectedModel.RecipientName);
                        // Only the first cached conversation with this recipient id is used.
                        break;
                    }
                }
            }

            // ReadAllMessagesAsync is async void, so the constructor returns before the read calls
            // finish.
            if (_currentConversationSelectedModel.IsUnreadCountVisible)
                ReadAllMessagesAsync();
        }

        /// <summary>
        /// Needs a non-null conversation with a non-null Messages list; building the collection
        /// from a null list throws here.
        /// </summary>
        public ChatViewModel(Conversation conversationSelected)
        {
            SendMessageCommand = new Command(OnSendMessageAsync);
            _currentConversationSelectedModel = conversationSelected;
            ObservableCollection<Models.Messages> messagesTemp = new ObservableCollection<Models.Messages>(conversationSelected.Messages);
            _messagesModel = new ObservableCollection<Models.Messages>(messagesTemp.OrderBy(x => x.MessageDate).ToList());
            foreach (var message in _currentConversationSelectedModel.Messages)
                message.AssignAdditionalProperties(_currentConversationSelectedModel.RecipientName);

            if (_currentConversationSelectedModel.IsUnreadCountVisible)
                ReadAllMessagesAsync();
        }

        /// <summary>
        /// Bound to the send button; each execution runs OnSendMessageAsync.
        /// </summary>
        public ICommand SendMessageCommand { get; set; }

        /// <summary>
        /// Assigned by the page; while it is null, ScrollListToBottom does nothing.
        /// </summary>
        public Xamarin.Forms.ListView ChatList { get; set; }

        /// <summary>
        /// Waits 500 ms so the list can render new items, jumps to the last item without animation,
        /// waits another 500 ms and scrolls to the same item again with animation; any exception is
        /// only logged.
        /// </summary>
        public async Task ScrollListToBottom()
        {
            await Task.Delay(500);

            try
            {
                if (ChatList == null)
                    return;

                var last = ChatList.ItemsSource.Cast<object>().LastOrDefault();
                ChatList.ScrollTo(last, ScrollToPosition.MakeVisible, false);
                await Task.Delay(500);
                ChatList.ScrollTo(last, ScrollToPosition.MakeVisible, true);
            }
            catch (Exception ex)
            {
                LoggerHelper.LogException(ex);
            }
        }
        /// <summary>
        /// Bound to the message entry; cleared only after a successful send or when the input is
        /// blank.
        /// </summary>
        public string NewMessage
        {
            get { return _newMessage; }
            set
            {
                _newMessage = value;
                OnPropertyChanged("NewMessage");
            }
        }

        public Conversation CurrentConversationSelectedModel
        {
            get
            {
                return _currentConversationSelectedModel;
            }

            set
            {
                _currentConversationSelectedModel = value;
                OnPropertyChanged("CurrentConversationSelectedModel");
            }
        }

        /// <summary>
        /// Replacing the collection raises a change notification; adding to it raises the
        /// collection's own change event instead.
        /// </summary>
        public ObservableCollection<Models.Messages> MessagesModel
        {
            get
            {
                return _messagesModel;
            }
            set
            {
                _messagesModel = value;
                OnPropertyChanged("MessagesModel");
            }
        }

        /// <summary>
        /// Perform  CallGetToken Action, In case it throws error, Show user and log data
        /// </summary>
        public async Task ConversationsListAction()
        {
            try
            {

                // Returns at once while a reload is in progress. CallConversationsAPI handles its
                // own failures, so IsBusy is reset after it returns either way.
                if (IsBusy)
                    return;

                IsBusy = true;
                await CallConversationsAPI();

                IsBusy = false;
            }
            catch (Exception ex)
            {
                LoggerHelper.LogException(ex);
                IsBusy = false;
            }
        }

        /// <summary>
        /// Call Get Conversation API To Get Messages
        /// </summary>
        public async Task CallConversationsAPI()
        {
            try
            {
                await Global.GetToken();
                List<Conversation> response =
                    await MessagesDataAccess.CallGetconversationsAPI();
                // Count() throws on a null response, which goes to the catch and shows an error
                // alert.
                if (response.Count() > 0)
                {
                    foreach (var conv in response)
                    {
                        // The loop has no break, so if several conversations share the recipient
                        // id the last one wins; with no match the shown messages stay as they are.
                        if (conv.RecipientId == CurrentConversationSelectedModel.RecipientId)
                        {
                            // Set through the field, so no change notification is raised for
                            // CurrentConversationSelectedModel.
                            _currentConversationSelectedModel = conv;
                            foreach (var message in _currentConversationSelectedModel.Messages)
                                message.AssignAdditionalProperties(_currentConversationSelectedModel.RecipientName);
                            var temp =
                                new ObservableCollection<Models.Messages>(_currentConversationSelectedModel.Messages);
                            MessagesModel =
                                new ObservableCollection<Models.Messages>(temp.OrderBy(x => x.MessageDate).ToList());
                            OnPropertyChanged("MessagesModel");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.LogException(ex);
                string alertTitle = LocalizationResourceManager.Current["Common_Error"];
                string alertCancel = LocalizationResourceManager.Current["Common_OK"];
                await Application.Current.MainPage.DisplayAlert(alertTitle, ex.Message, alertCancel);
            }
        }

        /// <summary>
        /// Collects the ids of unread messages and sends them to the read API as comma-joined
        /// batches of up to 10; for example, 23 unread messages make three calls with 10, 10 and 3
        /// ids. The local IsRead flags are not changed here. Being async void, callers cannot await
        /// it.
        /// </summary>
        public async void ReadAllMessagesAsync()
        {
            try
            {
                DependencyService.Get<ILoaderInterface>().Show("");
                await Global.GetToken();
                IList<String> messageIds = new List<String>();
                foreach (var message in _currentConversationSelectedModel.Messages)
                {
                    if (!message.IsRead)
                    {
                        messageIds.Add(message.MessageId.ToString());
                        // A full batch of 10 is sent at once, and a new list starts the next
                        // batch.
                        if (messageIds.Count == 10)
                        {
                            await MessagesDataAccess.CallReadMessageAPI(string.Join(",", messageIds));
                            messageIds = new List<String>();
                        }
                    }
                }
                // Sends the remainder, fewer than 10 ids; with no unread messages no call is made.
                if (messageIds.Count > 0)
                    await MessagesDataAccess.CallReadMessageAPI(string.Join(",", messageIds));
                // Set only after every batch has been sent, so the dashboard is flagged for a
                // refresh.
                Global.ShouldRefreshDashboard = true;
                // The loader is hidden on success and also when a call throws; the exception is
                // only logged.
                DependencyService.Get<ILoaderInterface>().Hide();
            }
            catch (Exception ex)
            {
                LoggerHelper.LogException(ex);
                DependencyService.Get<ILoaderInterface>().Hide();
            }

        }

        /// <summary>
        /// Runs from SendMessageCommand as async void. Blank or whitespace-only text is not sent;
        /// it is only cleared.
        /// </summary>
        public async void OnSendMessageAsync()
        {
            try
            {
                if (!string.IsNullOrEmpty(NewMessage) && !string.IsNullOrWhiteSpace(NewMessage))
                {
                    string title = NewMessage;
                    // The subject is the first 15 characters of the text; a 40-character message
                    // gets a 15-character subject, and one of 15 or fewer uses the whole text.
                    if (NewMessage.Count() > 15)
                        title = NewMessage.Substring(0, 15);

                    Models.Messages message = new Models.Messages();
                    // Zero is the id for a message created locally that has no server id yet.
                    message.MessageId = 0;
                    message.Subject = title;
                    message.Message = NewMessage;
                    message.Mode = 1;
                    // Stamped with the current time and appended at the end, keeping it last in
                    // the date-sorted list.
                    message.MessageDate = DateTimeOffset.Now;
                    message.ShowMessageDetails = true;

                    // The message is shown right away with id 0, before the send call. If sending
                    // fails, it is taken out again, the typed text is kept and an alert says so.
                    MessagesModel.Add(message);

                    DependencyService.Get<ILoaderInterface>().Show("");
                    // An empty or null result counts as a failed send.
                    var sent = await MessagesDataAccess.CallSendMessageAPI("0", _currentConversationSelectedModel.RecipientId.ToString(), title, NewMessage);
                    if (string.IsNullOrEmpty(sent))
                    {
                        MessagesModel.Remove(message);
                        DependencyService.Get<ILoaderInterface>().Hide();
                        var error = LocalizationResourceManager.Current["Common_SomethingWentWrong"];
                        var ok = LocalizationResourceManager.Current["Common_OK"];
                        await Application.Current.MainPage.DisplayAlert("", error, ok);
                        return;
                    }
                    // Cleared only after the send succeeded, so a failed send leaves the typed
                    // text in place.
                    NewMessage = "";

                    DependencyService.Get<ILoaderInterface>().Hide();
                    OnPropertyChanged("MessagesModel");
                    // Not awaited, so the method finishes while the scroll waits out its delays.
                    ScrollListToBottom();

                }
                else
                {
                    // Blank input is cleared without calling the API.
                    NewMessage = "";
                    OnPropertyChanged("NewMessage");
                    OnPropertyChanged("MessagesModel");
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and the loader hidden; no alert is shown here.
                LoggerHelper.LogException(ex);
                DependencyService.Get<ILoaderInterface>().Hide();
            }
        }
    }
}
