/*
 * Shows a behaviour list whose data lives in a view model that also serves as the binding context.
 * Each time the page appears, it checks connectivity, then loads the user detail followed by the
 * behaviour list, or shows a localized no-internet alert instead. Selecting a list entry clears
 * the selection and opens a popup for that entry as an EventDetail, and tapping the back element
 * pops the page.
 */
using System;
using System.Threading.Tasks;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using Rg.Plugins.Popup.Extensions;
using StudentApp.Helpers;
using StudentApp.Models;
using StudentApp.ViewModels;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StudentApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BehaviourListPage : ContentPage
    {
        #region Properties

        BehaviourListPageViewModel viewModel { get; set; }

        #endregion

        #region Constructor

        public BehaviourListPage(string title)
        {
            InitializeComponent();

            Title = LocalizationResourceManager.Current["BehaviourListPage_Behaviour"];
            // The same instance is kept in the property, so later calls reach the object the XAML
            // is bound to.
            BindingContext = viewModel = new BehaviourListPageViewModel();
            // The caller's title goes to the view model, separate from the localized page Title
            // set above.
            viewModel.Title = title;

            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetBackButtonTitle(this, "");

            titleLabel.FontAttributes = FontAttributes.Bold;

        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }
        #endregion

        #region Events

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The check runs on every appearance, so returning to the page loads the list again.
            if (CrossConnectivity.Current.IsConnected)
            {
                GetBehaviour();
            }
            else
            {
                var alertMessage = LocalizationResourceManager.Current["Common_NoInternetConnection"];
                var alertCancel = LocalizationResourceManager.Current["Common_OK"];

                // The alert is posted to the main thread.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("", alertMessage, alertCancel);
                });
            }

        }
        #endregion

        #region Methods

        public async Task GetBehaviour()
        {
            // GetUserDetail is called without awaiting, and only then is the list load awaited.
            viewModel.GetUserDetail();
            await viewModel.GetBehaviourList();
        }

        #endregion


        private void ItemsListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                // Clearing SelectedItem below raises this handler again with null, which returns
                // here.
                if (e.SelectedItem == null)
                    return;

                var data = e.SelectedItem as EventDetail;

                (sender as ListView).SelectedItem = null;
                (sender as ListView).IsEnabled = false;
                Navigation.PushPopupAsync(new BehaviourDetailView(data));
                (sender as ListView).IsEnabled = true;

            }
            catch (Exception x)
            {
                // Exceptions are logged and not rethrown.
                LoggerHelper.LogException(x);
            }
        }
    }
}
