/*
 * Shows a list of events backed by an EventListPageViewModel that is created in the constructor
 * and used as the binding context. Each time the page appears it checks connectivity: when
 * connected it asks the view model for user details and then the events list, otherwise it shows a
 * localized no-connection alert on the main thread. A tap handler pops the page, and list
 * selections are cleared as soon as they are made.
 */
using System;
using System.Threading.Tasks;
using StudentApp.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.Helpers;
using Plugin.LatestVersion;
using Plugin.Connectivity;

using StudentApp.ViewModels;

namespace StudentApp.Views.Events
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventListPage : ContentPage
    {
        #region Properties

        EventListPageViewModel eventListPageViewModel { get; set; }

        #endregion

        #region Constructors

        public EventListPage(string title) : base()
        {
            this.InitializeComponent();
            eventListPageViewModel = new EventListPageViewModel();
            this.BindingContext = eventListPageViewModel;

            eventListPageViewModel.Title = title;

            // With the navigation bar hidden, going back relies on the tap handler below, which
            // pops this page.
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetBackButtonTitle(this, "");

            titleLabel.FontAttributes = FontAttributes.Bold;
        }

        #endregion

        #region Methods

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

			if (CrossConnectivity.Current.IsConnected)
			{
				// Not awaited, so OnAppearing returns before loading finishes, and the list is
				// reloaded on every appearance.
				GetEvents();
			}
			else
			{
				string alert_title = LocalizationResourceManager.Current["Common_NoInternetConnection"];
				string alert_cancel = LocalizationResourceManager.Current["Common_OK"];
				Device.BeginInvokeOnMainThread(async () =>
				{
					await this.DisplayAlert("", alert_title, alert_cancel);
				});
			}
        }

        public async Task GetEvents()
        {
            eventListPageViewModel.GetUserDetail();

            await eventListPageViewModel.GetEventsList();
        }

        private void ItemsListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                // Setting SelectedItem to null below raises this event again with a null item, and
                // this check ends that second call.
                if (e.SelectedItem == null)
                    return;
                var item = e.SelectedItem;

                (sender as ListView).SelectedItem = null;
            }
            catch (Exception ex)
            {
                LoggerHelper.LogException(ex);
            }
        }

        #endregion
    }
}
