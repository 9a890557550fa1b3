/*
 * Shows a list of recent activities for the current user. Each time the page appears it loads the
 * user details and the activity list, but only if the device reports a connection; otherwise it
 * shows a localized alert. Tapping an activity routes by its type name, either by pushing a new
 * page or by switching a tab on the shared base navigation page.
 */
using System;
using System.Threading.Tasks;
using StudentApp.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using StudentApp.Models;
using StudentApp.Views.Forum;
using StudentApp.Helpers;
using Plugin.Connectivity;
using Xamarin.CommunityToolkit.Helpers;

namespace StudentApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RecentActivityPage : ContentPage
    {
        /// <summary>
        /// Created once in the constructor and also used as the BindingContext, so each reload
        /// fills the same bound instance.
        /// </summary>
        RecentActivityPageViewModel recentActivityPageViewModel { get; set; }

        public RecentActivityPage()
        {
            InitializeComponent();

            recentActivityPageViewModel = new RecentActivityPageViewModel();
            this.BindingContext = recentActivityPageViewModel;

            // The navigation bar is hidden, so going back relies on the tap handler below.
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

            // Checked on every appearance, so the list is reloaded each time the page is shown.
            var connected = CrossConnectivity.Current.IsConnected;
            if (connected)
            {
                // Not awaited, so OnAppearing returns while loading continues, and exceptions from
                // it are not caught here.
                GetActivity();
            }
            else
            {
                string alertMessage = LocalizationResourceManager.Current["Common_NoInternetConnection"];
                string alertCancel = LocalizationResourceManager.Current["Common_OK"];

                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("", alertMessage, alertCancel);
                });
            }
            
        }

        public async Task GetActivity()
        {
            // User details are requested before the activity list is awaited.
            recentActivityPageViewModel.GetUserDetail();
            await recentActivityPageViewModel.GetAcitvityList();
        }

        private void ItemsListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                // Clearing SelectedItem below raises this event again with null, and this early
                // return absorbs that second call.
                if (e.SelectedItem == null)
                    return;

                var model = e.SelectedItem as RecentActivityDataModel;

                (sender as ListView).SelectedItem = null;

               (sender as ListView).IsEnabled = false;

               
                // Type names are compared exactly and case-sensitively; any other name leads to no
                // navigation.
                if (model.RecentActivityTypeName == "LessonPlan")
                {
                    Navigation.PushAsync(new LessonPlans.LessonPlansPage("Lesson Plan"));
                }
                else if (model.RecentActivityTypeName == "Homework")
                {
                    // Homework and News do not push a page. They set the global flag and select
                    // child 1 or child 2 of the base page, cast to MultiPage.
                    StudentApp.SupportingFiles.Global.HomeworkAndNewsRedirectOrNot = true;
                    ((Xamarin.Forms.MultiPage<Xamarin.Forms.Page>)(StudentApp.SupportingFiles.Global.BaseNavePage)).SelectedItem = ((Xamarin.Forms.MultiPage<Xamarin.Forms.Page>)(StudentApp.SupportingFiles.Global.BaseNavePage)).Children[1];
                }
                else if (model.RecentActivityTypeName == "Quizzes")
                {
                    Navigation.PushAsync(new Quizzes.QuizzesPage("Quiz"));
                }
                else if (model.RecentActivityTypeName == "News")
                {
                    StudentApp.SupportingFiles.Global.HomeworkAndNewsRedirectOrNot = true;
                    ((Xamarin.Forms.MultiPage<Xamarin.Forms.Page>)(StudentApp.SupportingFiles.Global.BaseNavePage)).SelectedItem = ((Xamarin.Forms.MultiPage<Xamarin.Forms.Page>)(StudentApp.SupportingFiles.Global.BaseNavePage)).Children[2];
                }
                else if (model.RecentActivityTypeName == "Forums")
                {
                    Navigation.PushAsync(new ForumListPage("Forums"));
                }

                (sender as ListView).IsEnabled = true;
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown.
                LoggerHelper.LogException(ex);
            }
            
        }
    }
}
