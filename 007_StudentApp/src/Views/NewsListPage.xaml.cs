/*
 * Shows a news list page whose bindings come from a NewsListPageViewModel created in the
 * constructor. Each time the page appears, it resets two shared Global flags and checks
 * connectivity. When online and news is enabled in settings, it shows the list and has the view
 * model load it; when offline, it shows a localized alert. Tapping a row opens the item's
 * description in a popup. Leaving the page can switch the app's tab page back to its first tab.
 */
using System;
using System.Threading.Tasks;
using StudentApp.CustomControls;
using StudentApp.Helpers;
using StudentApp.Models;
using StudentApp.ViewModels;
using Xamarin.Forms;

using Xamarin.Forms.Xaml;
using StudentApp.SupportingFiles;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using Xamarin.CommunityToolkit.Helpers;

namespace StudentApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewsListPage : ContentPage
    {
        /// <summary>
        /// Shared by the constructor and GetNews, so the list is loaded into the same object the
        /// XAML binds to.
        /// </summary>
        NewsListPageViewModel viewModel;
       
        public NewsListPage(bool flag)
        {
            InitializeComponent();

            BindingContext = viewModel = new NewsListPageViewModel();

           

            // The flag only decides whether the bound back control is visible; the navigation bar
            // is hidden either way.
            if (flag)
            {
                viewModel.IsBackVisible = true;
               
            }
            else
                viewModel.IsBackVisible = false;
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetBackButtonTitle(this, "");

            titleLabel.FontAttributes = FontAttributes.Bold;
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Navigation.PopAsync();
    }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            
            // These Global values are reset on every appearance, not just the first.
            Global.showAuthenticationAlertOnce = false;
            Global.ShouldRefreshDashboard = true;
               
               if (CrossConnectivity.Current.IsConnected)
                {
                // When news is disabled the list is hidden and nothing is fetched.
                if (SettingsHelper.IsNewsEnabled)
                {
                    ItemsListView.IsVisible = true;
                    GetNews();

                }
                else
                {
                    ItemsListView.IsVisible = false;
                }
                }
        else
            {
                string alertMessage = LocalizationResourceManager.Current["Common_NoInternetConnection"];
                string alertCancel = LocalizationResourceManager.Current["Common_OK"];
                // Queued on the main thread because DisplayAlert touches the UI.
                Device.BeginInvokeOnMainThread(async () => await DisplayAlert("", alertMessage, alertCancel));
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the hardware back press, so only the tapped back control
            // pops this page.
            return true;
        }

        public async Task GetNews()
        {
            await viewModel.GetNewsList();
        }

        private void ItemsListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                // Clearing SelectedItem below raises this event again with null; this return ends
                // that second call.
                if (e.SelectedItem == null)
                    return;

                // Clearing the selection lets the same row be tapped again.
                NewsDataModel obj = e.SelectedItem as NewsDataModel;

              
                (sender as ListView).SelectedItem = null;
                (sender as ListView).IsEnabled = false;
                Navigation.PushPopupAsync(new NewsDetailPage(obj.Description));
                (sender as ListView).IsEnabled = true;
            }
            catch (Exception ex)
            {
                LoggerHelper.LogException(ex);
            }
        }

        protected override void OnDisappearing()
        {
            // A one-shot request: the first tab is selected, then the flag is cleared so later
            // departures leave tabs alone.
            if (Global.HomeworkAndNewsRedirectOrNot)
            {


                Global.BaseNavePage.SelectedItem = Global.BaseNavePage.Children[0];
                Global.HomeworkAndNewsRedirectOrNot = false;
            }
        }
    }
}
