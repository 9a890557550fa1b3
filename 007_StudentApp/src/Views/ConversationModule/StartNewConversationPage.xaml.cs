/*
 * Shows a searchable list of contacts and opens a conversation with the one the user taps. The
 * constructor creates the view model and starts a load without awaiting it, so the page can appear
 * before any data arrives. Each load fetches the contact list when the device is online, or shows
 * a localized no-internet alert, and then binds the view model. Search text is debounced before
 * reloading, and clearing the text restores the original data.
 */
using System;
using System.Threading.Tasks;
using Plugin.Connectivity;
using StudentApp.ViewModels;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StudentApp.Views.ConversationModule
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StartNewConversationPage : ContentPage
    {
        StudentApp.ViewModels.MessagesViewModel.NewConversationViewModel ViewModel { get; set; }

        public StartNewConversationPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            ViewModel = new StudentApp.ViewModels.MessagesViewModel.NewConversationViewModel();
            // Not awaited: BindingContext is assigned only when LoadDataAsync finishes, after the
            // constructor has already returned.
            LoadDataAsync();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (Device.RuntimePlatform == Device.iOS)
            {
                searchBar.Focus();
                searchBar.Unfocus();
            }
        }

        private async Task LoadDataAsync()
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                await ViewModel.StudentContactListAction();
            }
            else
            {
                var alertTitle = LocalizationResourceManager.Current["Common_NoInternetConnection"];
                var alertCancel = LocalizationResourceManager.Current["Common_OK"];
                // The alert is queued on the main thread and not awaited, so the method goes
                // straight on to bind the view model.
                Device.BeginInvokeOnMainThread(
                   async () => await DisplayAlert("", alertTitle, alertCancel)
                );
            }

            // This runs whether or not the device was online, so the page binds to the view model
            // even when nothing was fetched.
            BindingContext = ViewModel;
        }

        void TapGestureRecognizer_Tapped(object sender, System.EventArgs e)
        {
            // Not awaited, so the handler returns before the pop completes.
            Navigation.PopModalAsync();
        }

        void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null)
                return;
            ((ListView)sender).SelectedItem = null; //de-select the row

            // The tapped item is cast to Models.Staff, and its Name and Value are passed with true
            // to the detail page.
            MessageDetailPage messageDetails = new MessageDetailPage((e.Item as Models.Staff).Name,
                                                                     (e.Item as Models.Staff).Value,
                                                                     true);

            (sender as ListView).IsEnabled = false;
            // This replaces the whole main page instead of pushing, so the new NavigationPage
            // becomes the app's root.
            Application.Current.MainPage = new NavigationPage(messageDetails);
            (sender as ListView).IsEnabled = true;
        }

        async void SearchBar_TextChanged(object sender, TextChangedEventArgs textChangedEventArgs)
        {
            if (string.IsNullOrEmpty(searchBar.Text))
            {
                ViewModel.refreshOriginalData();
                BindingContext = ViewModel;
            }
            else if (!string.IsNullOrEmpty(searchBar.Text))
            {
                // With "ab" (length 2) still length 2 after 1000 ms, the search runs; typing "abc"
                // in that time skips it. The handler for "abc" then searches. Only the length is
                // compared, so a same-length edit still searches.
                var startLength = searchBar.Text.Length;
                await Task.Delay(TimeSpan.FromMilliseconds(1000));
                // Check if user has stopped typing
                if (startLength == searchBar.Text.Length)
                {
                    await LoadSearchDataAsync();
                }
            }
        }

        private async Task LoadSearchDataAsync()
        {
            ViewModel.SearchPhrase = searchBar.Text;

            if (CrossConnectivity.Current.IsConnected)
            {
                await ViewModel.StudentContactListAction();
            }
            else
            {
                var alertTitle = LocalizationResourceManager.Current["Common_NoInternetConnection"];
                var alertCancel = LocalizationResourceManager.Current["Common_OK"];
                Device.BeginInvokeOnMainThread(
                   async () => await DisplayAlert("", alertTitle, alertCancel)
                );
            }

            BindingContext = ViewModel;
        }
    }
}
