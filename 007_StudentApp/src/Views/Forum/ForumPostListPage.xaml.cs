/*
 * A chat-style page for one forum topic: the constructor builds and binds a view model holding the
 * topic id and title, and each appearance loads the topic's posts when a connection exists or
 * shows a localized alert otherwise. Sending, whether by button or by finishing the entry,
 * validates the view model's NewMessage, posts it as a string dictionary through the view model,
 * and refocuses the entry. Nearly every handler ends by scrolling the list to its last item, so
 * new posts and the keyboard never hide the latest message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Connectivity;
using StudentApp.CustomControls;
using StudentApp.Helpers;
using StudentApp.SupportingFiles;
using StudentApp.ViewModels.Forum;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PageAlias = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;

namespace StudentApp.Views.Forum
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForumPostListPage : KeyboardResizingAwareContentPage
    {
        ForumPostListPageViewModel forumPostListPageViewModel { get; set; }

        public ForumPostListPage(int id, string title)
        {
            InitializeComponent();
            forumPostListPageViewModel = new ForumPostListPageViewModel();
                BindingContext = forumPostListPageViewModel;
            this.forumPostListPageViewModel.Id = id;
            this.forumPostListPageViewModel.Title = title;
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetBackButtonTitle(this, "");
            titleLabel.FontAttributes = FontAttributes.Bold;
            // The returned task is not awaited, so the constructor returns while the first 200 ms
            // delay is still pending.
            ScrollListToBottom();
        }


        protected async override void OnAppearing()
        {
            base.OnAppearing();
            if (CrossConnectivity.Current.IsConnected)
            {
                await this.GetPosts();
            }
            else
            {
                string alertTitle = LocalizationResourceManager.Current["Common_NoInternetConnection"];
                string alertCancel = LocalizationResourceManager.Current["Common_OK"];
                // The alert is dispatched to the main thread and not awaited by OnAppearing, which
                // returns right away.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("", alertTitle, alertCancel);
                });
            }
        }

        public async Task GetPosts()
        {
            await forumPostListPageViewModel.GetForumPostList();
            await ScrollListToBottom();
        }

        async void HideKeyboard(object sender, EventArgs e)
        {
            Entry1.Unfocus();
            await ScrollListToBottom();
        }

        public async void StartMessgageTyping(object sender, EventArgs e)
        {
            Entry1.Focus();
            await ScrollListToBottom();
        }
        public async void EndMessgageTyping(object sender, EventArgs e)
        {
            var entry = (Entry)sender;
            try
            {
                // Only an exactly empty string skips sending; whitespace-only text still reaches
                // SendMessage, where CheckValidation turns it into an alert.
                if (entry.Text != "")
                {
                    await SendMessage();

                }
            }
            catch (Exception ex)
            {
                // A failed send is logged rather than thrown, and the entry is still unfocused and
                // the list scrolled afterwards.
                LoggerHelper.LogException(ex);
            }

            Entry1.Unfocus();
            await ScrollListToBottom();
        }

        /// <summary>
        /// Closes this page, which is expected to have been pushed modally.
        /// </summary>
        async void TapGestureRecognizer_Tapped(object sender, System.EventArgs e)
        {
            await Navigation.PopModalAsync();
        }

        public async Task ScrollListToBottom()
        {
            await Task.Delay(200);
            try
            {
                if (chatList == null)
                {
                    return;
                }

                // An empty list gives null here; a null ItemsSource makes Cast throw, which the
                // catch below logs.
                var content = chatList.ItemsSource.Cast<Object>().LastOrDefault();
                // Jumps instantly first, then after another 200 ms scrolls again with animation to
                // the same item, so two passes happen per call.
                chatList.ScrollTo(content, ScrollToPosition.MakeVisible, false);
                await Task.Delay(200);
                chatList.ScrollTo(content, ScrollToPosition.MakeVisible, true);
            }
            catch (Exception ex)
            {
                LoggerHelper.LogException(ex);
            }
        }

        private async void Send_Clicked(object sender, EventArgs e)
        {
            await SendMessage();
        }

        public async Task SendMessage()
        {
            string validations = CheckValidation();
            if (string.IsNullOrEmpty(validations))
            {
                // Every value is a string: unused fields carry the literal text "null", and
                // numbers are converted, e.g. topic Id 42 becomes "42".
                Dictionary<string, string> dictPost = new Dictionary<string, string>
                {
                    {"TopicPostID", "null"},
                    {"TopicID", forumPostListPageViewModel.Id.ToString()},
                    {"PostTitle", forumPostListPageViewModel.NewMessage},
                    {"PostContent", "null"},
                    {"CreatedBy", Global.SelectedUserDetailModel.Id.ToString()},
                    { "IsLive", "null" }
                };

                // NewMessage is not cleared here, so any reset of the text must happen inside the
                // view model call.
                await forumPostListPageViewModel.CallAddPostAPI(dictPost, forumPostListPageViewModel.Id.ToString());
                Entry1.Focus();
                await ScrollListToBottom();

            }
            else
            {
                string okPopUpText = LocalizationResourceManager.Current["Common_OK"];
                await Application.Current.MainPage.DisplayAlert("", validations, okPopUpText);
            }
        }

        private string CheckValidation()
        {
            string validations = null;
            // IsNullOrWhiteSpace already covers the empty case, so "" and "   " both yield the
            // localized prompt; null means valid.
            if (string.IsNullOrEmpty(forumPostListPageViewModel.NewMessage) || string.IsNullOrWhiteSpace(forumPostListPageViewModel.NewMessage))
            {
                string strPleaseEnterText = LocalizationResourceManager.Current["ForumPostListPage_PleaseEnterText"];
                validations = strPleaseEnterText;
            }
            return validations;
        }
    }
}
