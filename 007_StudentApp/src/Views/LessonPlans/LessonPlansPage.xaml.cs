/*
 * Shows a lesson list bound to a view model the page creates. Each time the page appears, it loads
 * the list if the device is online and otherwise shows a localized alert. Selecting a lesson opens
 * a detail page modally, and tapping the header control pops this page.
 */
using StudentApp.Helpers;
using StudentApp.Models;
using StudentApp.ViewModels.LessonPlansViewModel;
using System;
using Xamarin.Forms;

namespace StudentApp.Views.LessonPlans
{
    public partial class LessonPlansPage : ContentPage
    {
        public LessonPlansViewModel ViewModel { get; set; }
        public LessonPlansPage(string title)
        {
            InitializeComponent();
            ViewModel = new LessonPlansViewModel();
            // The binding context is set before Title, so the XAML bindings see the title change.
            BindingContext = ViewModel;
            ViewModel.Title = title;
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetBackButtonTitle(this, "");
            titleLabel.FontAttributes = FontAttributes.Bold;
        }
        void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            
            try {
                // Clearing the selection below raises this event again with null, and this return
                // ends that second call.
                if (e.SelectedItem == null) return;
                var item = e.SelectedItem;
                (sender as ListView).SelectedItem = null;
                Navigation.PushModalAsync(new LessonDetailPage(item as LessonListDataModel));
                (sender as ListView).IsEnabled = false;
                (sender as ListView).IsEnabled = true;
            } catch (Exception ex) {
                LoggerHelper.LogException (ex);
            }
        }

        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // The navigation bar is hidden in the constructor, so this tap is how the page is
            // left.
            Navigation.PopAsync();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The check runs on every appearance, so closing the detail modal reloads the list.
            if(Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                GetLesson();
            }
            else
            {
                var alertMessage = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_NoInternetConnection"];
                var alertCancel = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_OK"];
                Device.BeginInvokeOnMainThread(async () =>
                {
                await DisplayAlert("", alertMessage, alertCancel);

                });
            }
        }
        public async System.Threading.Tasks.Task GetLesson()
        {
            // User details are requested before the lesson list load is awaited.
            ViewModel.GetUserDetail();
            await ViewModel.GetLessonList();
        }
    }
}
