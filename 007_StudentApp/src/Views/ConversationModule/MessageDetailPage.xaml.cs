/*
 * Shows one chat conversation and sends new messages in it, working through a ChatViewModel that
 * is built either from a name and ID or from a selected Conversation. Pull-to-refresh on the chat
 * list reloads through the view model when a connection exists, and otherwise shows a localized
 * alert. A send adds the message bubble to the view model's MessagesModel first, then calls the
 * send API. If the API returns nothing, the bubble is removed again, and NewMessage is cleared
 * only after a send that succeeds. Attachments are fetched by ID and handed to a platform web view
 * service while a loader overlay is shown.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using StudentApp.CustomControls;
using StudentApp.DataAccess;
using StudentApp.Helpers;
using StudentApp.Models;
using StudentApp.SupportingFiles;
using StudentApp.ViewModels.MessagesViewModel;
using Plugin.Connectivity;

namespace StudentApp.Views.ConversationModule
{
    public partial class MessageDetailPage : KeyboardResizingAwareContentPage
    {
        /// <summary>
        /// Check if page navigates from comtacts list
        /// </summary>
        public bool IsFromContactsList { get; set; }
		/// <summary>
		/// Set once by either constructor and then used by every handler on the page.
		/// </summary>
		private ChatViewModel ViewModel { get; set; }

        /// <summary>
        /// direct new chat with an AR
        /// </summary>
        /// <param name="name"></param>
        /// <param name="ID"></param>
        public MessageDetailPage(string name, long ID, bool isFromContactsList = false)
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            IsFromContactsList = isFromContactsList;

            // The view model is given a reference to the XAML list control before
            // ScrollListToBottom runs at the end of this constructor.
            ViewModel = new ChatViewModel(name, ID);
            ViewModel.ChatList = chatList;

            //filling up the chat details
            chatList.RefreshCommand = new Command(async () =>
            {
                // When offline, IsRefreshing is still reset so the spinner started by the pull
                // gesture stops, and then an untitled alert is shown.
                if (CrossConnectivity.Current.IsConnected)
                {
                    chatList.IsRefreshing = true;

                    await ViewModel.ConversationsListAction();

                    chatList.IsRefreshing = false;
                }
                else
                {
                    chatList.IsRefreshing = false;
                    var alertTitle = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_NoInternetConnection"];
                    var alertCancel = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_OK"];

                    // The alert is marshalled to the main thread because this command's body can
                    // run after an await.
                    Device.BeginInvokeOnMainThread(async () => await DisplayAlert("", alertTitle, alertCancel));
                }
            });
            // The binding context is set only after ChatList and the refresh command are in place.
            BindingContext = ViewModel;

            ViewModel.ScrollListToBottom();
        }

        /// <summary>
        /// for page navigation
        /// </summary>
        /// <param name="conversationSelected"></param>
        public MessageDetailPage(Conversation conversationSelected)
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            // Same setup as the other constructor, except that IsFromContactsList keeps its
            // default of false, so OnAppearing does not focus the entry.
            ViewModel = new ChatViewModel(conversationSelected);
            ViewModel.ChatList = chatList;

            //filling up the chat details
            chatList.RefreshCommand = new Command(async () =>
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    chatList.IsRefreshing = true;

                    await ViewModel.ConversationsListAction();

                    chatList.IsRefreshing = false;
                }
                else 
                {
                    chatList.IsRefreshing = false;
                    var alertTitle = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_NoInternetConnection"];
                    var alertCancel = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_OK"];

                    Device.BeginInvokeOnMainThread(async () => await DisplayAlert("", alertTitle, alertCancel));
                }
            });
            BindingContext = ViewModel;

            //scroll the list to end
            ViewModel.ScrollListToBottom();
        }

        /// <summary>
        /// Adding focus for typing a message by Default from convetsation list 
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Only pages opened from the contacts list get the entry focused automatically, and
            // this happens 250 ms later rather than inside OnAppearing itself.
            if (IsFromContactsList == true) 
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await System.Threading.Tasks.Task.Delay(250);
                    Entry1.Focus();
                }); 
            }
        }


        //Opens ConvsersationsListPage on title tap
        async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // The conversation list opens modally without animation, with true passed to its
            // constructor.
            await Navigation.PushModalAsync(new ConversationListPage(true), false);
        }

        /// <summary>
		/// Hide the keyboard when tapped outside
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Event args.</param>
		private void HideKeyboard(object sender, EventArgs e)
		{
            // Unfocusing the entry dismisses the soft keyboard.
            Entry1.Unfocus();
        }

        /// <summary>
        /// on focus of chat entery
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void StartMessgageTyping(object sender, System.EventArgs e)
        {
            Entry1.Focus();
            // Scrolls to the bottom so the latest messages stay in view as the keyboard opens.
            ViewModel.ScrollListToBottom();
        }

        /// <summary>
        /// on lose focus of chat entery
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public async void EndMessgageTyping(object sender, System.EventArgs e)
        {
            // The sender is cast outside the try block, so a sender that is not an Entry would
            // throw here rather than be logged.
            var message = ((Entry)sender);

            try
            {
                // Only an exact empty string is skipped here. SendMessage repeats its own
                // whitespace check against ViewModel.NewMessage, not against this entry's text.
                if (message.Text != "")
                {
                    await SendMessage();
                }
            }
            catch(Exception ex) 
            {
                LoggerHelper.LogException(ex);
            }

            // Runs whatever the outcome of the send, so the focus that SendMessage sets after
            // success is removed again on this path.
            Entry1.Unfocus();
        }
        /// <summary>
        /// on press down arrow to Send message
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void Button_Clicked(object sender, EventArgs e)
        {
            // The button path awaits Global.GetToken before sending, which the entry-completion
            // path does not do.
            await Global.GetToken();
            await SendMessage();
        }
        /// <summary>
        /// send message Function
        /// </summary>
        /// <returns></returns>
        private async System.Threading.Tasks.Task SendMessage()
        {
            try
            {
                // Whitespace-only text is not sent. It drops to the else branch, which clears it.
                if (!string.IsNullOrEmpty(ViewModel.NewMessage) && !string.IsNullOrWhiteSpace(ViewModel.NewMessage))
                {
                    string subString = ViewModel.NewMessage;

                    // The subject is the first 15 characters. For example, a 20-character message
                    // gives a subject of characters 0 to 14, while a message of 15 characters or
                    // fewer is used whole.
                    if (ViewModel.NewMessage.Count() > 15)
                    {
                        subString = ViewModel.NewMessage.Substring(0, 15);
                    }

                    // This local bubble uses MessageId 0 and Mode 1, and it is stamped with the
                    // device's current time.
                    Messages messageDetails = new Messages();
                    messageDetails.MessageId = 0;
                    messageDetails.Subject = subString;
                    messageDetails.Message = ViewModel.NewMessage;
                    messageDetails.MessageFormattedString = new MessagesDataAccess().FormatURLString(ViewModel.NewMessage);
                    messageDetails.Mode = 1;
                    messageDetails.MessageDate = DateTimeOffset.Now;
                    messageDetails.ShowMessageDetails = true;
                    // The bubble is added to the list before the send call. If the send fails,
                    // the bubble is taken out again, the typed text is kept and an alert says so.
                    ViewModel.MessagesModel.Add(messageDetails);

                    //call send message api
                    var sent = await MessagesDataAccess.CallSendMessageAPI("0", ViewModel.CurrentConversationSelectedModel.RecipientId.ToString(), subString, ViewModel.NewMessage);
                    // A null or empty response from the send API counts as a failed send.
                    if (string.IsNullOrEmpty(sent))
                    {
                        ViewModel.MessagesModel.Remove(messageDetails);
                        var error = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_SomethingWentWrong"];
                        var ok = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_OK"];
                        await DisplayAlert("", error, ok);
                        return;
                    }
                    // NewMessage is cleared only after a send that succeeds.
                    ViewModel.NewMessage = "";
                    // The property-change notification is raised on the page, not on the view
                    // model.
                    OnPropertyChanged("MessagesModel");
                    ViewModel.ScrollListToBottom();

                    Entry1.Focus();
                }

                else
                {
                    // Clears text that was only whitespace so the entry empties without sending.
                    ViewModel.NewMessage = "";
                    OnPropertyChanged("NewMessage");
                    OnPropertyChanged("MessagesModel");
                }
            }
            catch (Exception ex)
            {
                // If the send call throws, the exception is only logged: the bubble already added
                // stays in the list and no alert is shown.
                LoggerHelper.LogException(ex);
            }
        }

        /// <summary>
        /// on load view attachment
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void LoadMessageAttachment(object sender, EventArgs e)
        {
            try
            {
                // The tap must carry TappedEventArgs whose parameter is a Messages item. Otherwise
                // the cast or the null data throws and is written to the console.
                TappedEventArgs eventData = (TappedEventArgs)e;
                Messages data = eventData.Parameter as Messages;

                // Only a positive AttachmentID triggers the loader and the fetch.
                if (data.AttachmentID > 0)
                {
                    DependencyService.Get<Interfaces.ILoaderInterface>().Show("");
                    var resposnse = await new MessagesDataAccess().GetMessageAttahmentData(data.AttachmentID);
                    // The fetched response is passed to the web view service together with the
                    // message text.
                    DependencyService.Get<Interfaces.IWebViewLoad>().WebViewLoad(resposnse, data.Message);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
            finally
            {
                // Hide runs in every case, including when Show was never called because the ID was
                // not positive or the cast failed.
                DependencyService.Get<Interfaces.ILoaderInterface>().Hide();
            }
        }
    }
}
