/*
 * Shows a list of subjects through a view model built in the constructor, which also hides the
 * navigation bar. Each time the page appears, it loads the subjects if the device is online and
 * otherwise shows a localized alert. Picking a subject opens its detail page, and a tap gesture
 * pops back to the previous page.
 */
using StudentApp.Helpers;
using StudentApp.Models;
using StudentApp.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StudentApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubjectListPage : ContentPage
    {
        SubjectListPageViewModel viewModel;
        public SubjectListPage(string title)
        {
            InitializeComponent();

            viewModel = new SubjectListPageViewModel();
            viewModel.Title = title;
            BindingContext = viewModel;
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetBackButtonTitle(this, "");
            titleLabel.FontAttributes = FontAttributes.Bold;
        }

        async void ItemsListView_ItemSelectedAsync(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                // Setting SelectedItem to null below raises this event again with a null item, and
                // this check returns early for that case.
                if (e.SelectedItem == null) return;

                SubjectDataModel item = e.SelectedItem as SubjectDataModel;
                (sender as ListView).SelectedItem = null;
                (sender as ListView).IsEnabled = false;
                // The list stays disabled until the push completes, so extra taps cannot push more
                // detail pages. The catch block re-enables the list if navigation throws.
                await Navigation.PushAsync(new SubjectDetailPage(item));
                (sender as ListView).IsEnabled = true;
            }
            catch (Exception ex)
            {
                LoggerHelper.LogException(ex);
                (sender as ListView).IsEnabled = true;
            }

        }
        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                // The task is discarded, so OnAppearing returns at once while the load runs.
                _ = GetSubjects();
            }
            else
            {
                string alertMessage = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_NoInternetConnection"];
                string alertCancel = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_OK"];
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("", alertMessage, alertCancel);
                    return;
                });
            }
        }
        public async System.Threading.Tasks.Task GetSubjects()
        {
            // GetUserDetail is called without awaiting it, before the awaited subject-list load.
            viewModel.GetUserDetail();
            await viewModel.GetSubjectList();
        }

    }
}
