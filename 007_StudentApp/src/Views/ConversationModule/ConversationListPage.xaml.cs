/*
 * Shows the conversation list from MessageListViewModel, loading it on appearing and on
 * pull-to-refresh, but only when a network connection is reported; otherwise a localized
 * no-connection alert appears. Closing the page either restores a global navigation page or pops
 * the modal, depending on how the page was opened. Tapping a conversation replaces the app's main
 * page with that conversation's detail page.
 */
using StudentApp.Interfaces;
using StudentApp.Models;
using StudentApp.ViewModels.MessagesViewModel;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Connectivity;
using static Xamarin.Forms.Device;

namespace StudentApp.Views.ConversationModule
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConversationListPage : ContentPage
    {
        MessageListViewModel ViewModel { get; set; }
        /// <summary>
        /// Set from the constructor; decides whether closing swaps the main page or pops the modal.
        /// </summary>
        bool fromMessagePage;

        public ConversationListPage(bool fromMessage = false)
        {
            InitializeComponent();
            ViewModel = new MessageListViewModel();
            fromMessagePage = fromMessage;

            listViewMessages.RefreshCommand = new Command(async () =>
            {
                // The refresh spinner stays on until the load finishes, including when the load
                // only shows the offline alert.
                listViewMessages.IsRefreshing = true;
                await LoadDataAsync();
                listViewMessages.IsRefreshing = false;
            });
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // The list height is the main page's HeightRequest minus 70; for example, 800 gives
            // 730.
            listViewMessages.HeightRequest = (int)Application.Current.MainPage.HeightRequest - 70;
            DependencyService.Get<ILoaderInterface>().Show("");

            await LoadDataAsync();

            DependencyService.Get<ILoaderInterface>().Hide();
        }

        private async Task LoadDataAsync()
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                await ViewModel.ConversationsListAction();
            }
            else
            {
                string alertTitle = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_NoInternetConnection"];
                string alertCancel = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_OK"];
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("", alertTitle, alertCancel);
                });
            }

            // Assigned after every load, offline included, so the page binds to whatever the view
            // model already holds.
            BindingContext = ViewModel;
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            if (fromMessagePage)
            {
                Xamarin.Forms.Application.Current.MainPage = SupportingFiles.Global.BaseNavePage;
            }
            else
            {
                Navigation.PopModalAsync();
            }
        }

        async void startConversationButton_Tapped(object sender, EventArgs e)
        {
            // Disabled while the page is pushed so repeated taps can't open several pages; it is
            // enabled again once the push completes.
            addbtn.IsEnabled = false;

            await Navigation.PushModalAsync(new StartNewConversationPage());

            addbtn.IsEnabled = true;
        }

        void Handle_ItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            if (e.Item == null)
            {
                return;
            }
            var item = e.Item as Conversation;

            (sender as ListView).SelectedItem = null;

            (sender as ListView).IsEnabled = false;

            // Replaces the whole main page instead of pushing, so this list is not kept on a back
            // stack.
            Application.Current.MainPage = new NavigationPage(new MessageDetailPage(item));

            (sender as ListView).IsEnabled = true;
        }
    }
}
