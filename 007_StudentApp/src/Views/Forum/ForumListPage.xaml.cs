/*
 * Shows a list of forum entries. The constructor creates the view model, binds the page to it and
 * sets the title. Each time the page appears, it loads the user detail and the forum list if a
 * connection exists, and shows an alert otherwise. Selecting an entry opens its post list as a
 * modal page, using the entry's ID and title.
 */
using System;
using System.Threading.Tasks;
using StudentApp.Helpers;
using Xamarin.Forms;
using StudentApp.ViewModels.Forum;
using SkiaSharp;
using Xamarin.CommunityToolkit.Helpers;
using StudentApp.Models;
using Plugin.Connectivity;

namespace StudentApp.Views.Forum
{
	public partial class ForumListPage : ContentPage
	{
        ForumListPageViewModel viewModel { get; set; }

        public ForumListPage (string title)
		{
			InitializeComponent ();
            viewModel = new ForumListPageViewModel();
            BindingContext = viewModel;
            viewModel.Title = title;
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetBackButtonTitle(this, "");
            titleLabel.FontAttributes = FontAttributes.Bold;
        }

        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // GetForum is started without being awaited, so OnAppearing returns while loading
            // continues.
            if (CrossConnectivity.Current.IsConnected == true)
            {
                GetForum();
            }
            else
            {
                string alertTitle = LocalizationResourceManager.Current["Common_NoInternetConnection"];
                string alertCancel = LocalizationResourceManager.Current["Common_OK"];
                // The alert is posted to the main thread so it runs on the UI thread.
                Device.BeginInvokeOnMainThread(async () => await DisplayAlert("", alertTitle, alertCancel));
            }
        }

        public async Task GetForum()
        {
            // The user detail is requested before the forum list is awaited.
            viewModel.GetUserDetail();
            await viewModel.GetForumList();
        }

        async void ItemsListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                // Setting SelectedItem to null below raises this event again with a null item, and
                // this check ends that second call.
                if (e.SelectedItem == null)
                {
                    return;
                }

                ForumListDataModel currentItem = e.SelectedItem as ForumListDataModel;

                (sender as ListView).SelectedItem = null;
                (sender as ListView).IsEnabled = false;
                // The list stays disabled until the push completes, so repeated taps cannot open
                // several pages. It is re-enabled after the push or in the catch block.
                await Navigation.PushModalAsync(new ForumPostListPage(currentItem.ID, currentItem.Title));
                (sender as ListView).IsEnabled = true;
            }
            catch (Exception ex)
            {
                LoggerHelper.LogException(ex);
                (sender as ListView).IsEnabled = true;
            }
        }
    }
}
