/*
 * Acts as the student dashboard: it loads user and school data into a LandingPageViewModel, which
 * is also the binding context, and routes tile taps to feature pages. OnAppearing starts
 * RefreshDataAsync only when Global.ShouldRefreshDashboard is set, and on the first appearance of
 * each instance it also fires the device-token and activity API calls. RefreshDataAsync first
 * calls UpdateUserDetails to replace Global.SelectedUserDetailModel, then has the view model load
 * from it. Most tap handlers share the Global.PageActionCount counter, so every tenth counted tap
 * shows the review UI instead of navigating.
 */
using CarouselView.FormsPlugin.Abstractions;
using Microcharts;
using Microcharts.Forms;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.Fingerprint;
using StudentApp.DataAccess;
using StudentApp.Helpers;
using StudentApp.Interfaces;
using StudentApp.Models;
using StudentApp.SupportingFiles;
using StudentApp.ViewModels;
using StudentApp.Views.ConversationModule;
using StudentApp.Views.Events;
using StudentApp.Views.Exams;
using StudentApp.Views.Forum;
using StudentApp.Views.Timetable;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Serilog;
using StudentApp.Views.Clubs;

namespace StudentApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LandingPage : ContentPage
    {
        /// <summary>
        /// Guards only the Messages and Activity handlers, and is shared by both, so while either
        /// push is pending a tap on the other is ignored too.
        /// </summary>
        private bool tapped;
        private ViewModels.LandingPageViewModel viewModel { get; set; }
        /// <summary>
        /// Starts true and is cleared after the first OnAppearing, so the token and activity calls
        /// run once per page instance, not on every return to the page.
        /// </summary>
        bool isBusy = true;
        public LandingPage()
        {
            InitializeComponent();

            // The page and its bindings share one view model instance, so the handlers below read
            // their titles from the same object the refresh fills.
            this.BindingContext = viewModel = new ViewModels.LandingPageViewModel();
            NavigationPage.SetHasNavigationBar(this, false);
            // An empty title here sets the back button text shown on pages pushed from this one,
            // not on this page.
            NavigationPage.SetBackButtonTitle(this, "");
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                if (Global.ShouldRefreshDashboard)
                {
                    // Not awaited, so the flag below is cleared at once, before the refresh
                    // finishes; RefreshDataAsync catches its own exceptions.
                    RefreshDataAsync2();
                    Global.ShouldRefreshDashboard = false;
                }

                // Hides the refresh control for the first appearance after
                // showAuthenticationAlertOnce was set; the flag is cleared right after, so later
                // appearances show it again.
                if (Global.showAuthenticationAlertOnce)
                {
                    viewModel.RefreshIsVisible = false;
                }
                else
                {
                    viewModel.RefreshIsVisible = true;
                }

                Global.showAuthenticationAlertOnce = false;

                if (isBusy)
                {

                    // Both calls are started without awaiting and log their own failures, so
                    // neither can block or break page appearance.
                    DeviceTokenUpdate();
                    SaveUserActivity();

                    isBusy = false;
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.LogException(ex);
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the hardware back press, so it never pops the dashboard.
            return true;
        }

        /// <summary>
        /// Wraps RefreshDataAsync so OnAppearing can start it without awaiting.
        /// </summary>
        public async Task RefreshDataAsync2()
        {
            await RefreshDataAsync();
        }


        /// <summary>
        /// Loads all dashboard data while the content is hidden and the loader shown; when offline
        /// it only shows a localized alert and leaves UiIsVisible unchanged.
        /// </summary>
        public async Task RefreshDataAsync()
        {
            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    viewModel.UiIsVisible = false;

                    // Runs once per app run on iOS, because Global.HasAppLaunched is set first:
                    // the loader is shown and hidden around three 500 ms waits, about 1.5 s before
                    // the real loading.
                    if (Device.RuntimePlatform == Device.iOS && !Global.HasAppLaunched)
                    {
                        Global.HasAppLaunched = true;
                        await Task.Delay(500);
                        DependencyService.Get<ILoaderInterface>().Show("");
                        await Task.Delay(500);
                        DependencyService.Get<ILoaderInterface>().Hide();
                        await Task.Delay(500);

                    }

                    DependencyService.Get<ILoaderInterface>().Show("");

                    // Both branches run the same four loads in the same order; the only difference
                    // is that this branch clears CurrentUserUpdated afterwards.
                    if (SettingsHelper.CurrentUserUpdated)
                    {
                        // UpdateUserDetails must finish first, because it replaces
                        // Global.SelectedUserDetailModel, which the view model loads build on.
                        await UpdateUserDetails();
                        await viewModel.GetUserDetail();
                        await viewModel.GetStudentConfiguration();
                        await viewModel.GetItemList();
                        SettingsHelper.CurrentUserUpdated = false;
                    }
                    else
                    {
                        await UpdateUserDetails();
                        await viewModel.GetUserDetail();
                        await viewModel.GetStudentConfiguration();
                        await viewModel.GetItemList();
                    }

                    // If any step throws, the catch below runs and this line is skipped; the catch
                    // then hides the loader and shows the content again.
                    DependencyService.Get<ILoaderInterface>().Hide();
                    viewModel.UiIsVisible = true;
                }
                else
                {
                    string alertMessage = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_NoInternetConnection"];
                    string alertCancel = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_OK"];

                    // The alert is posted to the main thread, so the method returns without
                    // waiting for the user to dismiss it.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await DisplayAlert("", alertMessage, alertCancel);
                    });
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.LogException(ex);
                DependencyService.Get<ILoaderInterface>().Hide();
                viewModel.UiIsVisible = true;
            }
        }

        /// <summary>
        /// Fetches the current user after getting a token and swaps it into
        /// Global.SelectedUserDetailModel; on a null result the global model is left as it was, and
        /// any exception is logged and swallowed so the caller goes on with its loads.
        /// </summary>
        public async Task UpdateUserDetails()
        {
            try
            {
                await Global.GetToken();

                var userDetail = await UserDetailDataAccess.GetUserDetail();
                if (userDetail != null)
                {
                    Global.UpdatePassword(userDetail);
                    // SchoolId and LoginName are copied from the old model onto the fetched one
                    // before it replaces the global, so those two values survive the swap.
                    userDetail.SchoolId = Global.SelectedUserDetailModel.SchoolId;
                    userDetail.LoginName = Global.SelectedUserDetailModel.LoginName;
                    Global.SelectedUserDetailModel = userDetail;
                    await Global.GetSchoolDetailsForSelectedStudent();
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.LogException(ex);
            }
        }

        private async void Messages_Tapped(object sender, EventArgs e)
        {
            // Shared counter check: at 9, this tap makes it 10, so it resets to 0, shows the
            // review UI and skips navigation; the next tap makes it 1 and navigates.
            Global.PageActionCount++;

            if (Global.PageActionCount >= 10)
            {
                Global.PageActionCount = 0;
                Global.ShowReviewUI();
                return;
            }

            // Ignores repeat taps while the modal push is pending.
            if (tapped)
                return;
            tapped = true;
            await Navigation.PushModalAsync(new ConversationListPage(false));
            tapped = false;
        }

        private async void Attendance_Tapped(object sender, EventArgs e)
        {
            Global.PageActionCount++;

            if (Global.PageActionCount >= 10)
            {
                Global.PageActionCount = 0;
                Global.ShowReviewUI();
                return;
            }

            // Disabling the tile while the push is awaited stops a second tap from pushing a
            // second page; it is enabled again once the push completes.
            attendanceStack.IsEnabled = false;
            await Navigation.PushAsync(new AttendanceListPage(viewModel.AttendanceTitle));
            attendanceStack.IsEnabled = true;
        }

        private async void Exams_Tapped(object sender, EventArgs e)
        {
            Global.PageActionCount++;

            if (Global.PageActionCount >= 10)
            {
                Global.PageActionCount = 0;
                Global.ShowReviewUI();
                return;
            }

            examStack.IsEnabled = false;
            await Navigation.PushAsync(new ExamsPage(viewModel.ExamsTitle));
            examStack.IsEnabled = true;
        }

        private async void Behaviour_Tapped(object sender, EventArgs e)
        {
            Global.PageActionCount++;

            if (Global.PageActionCount >= 10)
            {
                Global.PageActionCount = 0;
                Global.ShowReviewUI();
                return;
            }

            behaviourStack.IsEnabled = false;
            await Navigation.PushAsync(new BehaviourListPage(viewModel.BehaviourTitle));
            behaviourStack.IsEnabled = true;
        }

        private async void Subject_Tapped(object sender, EventArgs e)
        {
            Global.PageActionCount++;

            if (Global.PageActionCount >= 10)
            {
                Global.PageActionCount = 0;
                Global.ShowReviewUI();
                return;
            }

            subjectStack.IsEnabled = false;
            await Navigation.PushAsync(new SubjectListPage(viewModel.SubjectsTitle));
            subjectStack.IsEnabled = true;
        }

        private async void Timetable_Tapped(object sender, EventArgs e)
        {
            Global.PageActionCount++;

            if (Global.PageActionCount >= 10)
            {
                Global.PageActionCount = 0;
                Global.ShowReviewUI();
                return;
            }

            timetableStack.IsEnabled = false;
            await Navigation.PushAsync(new TimetablePage(viewModel.TimetableTitle));
            timetableStack.IsEnabled = true;
        }

        /// <summary>
        /// Unlike the other tiles, this one neither counts toward the review prompt nor blocks
        /// repeat taps, and it passes a fixed, non-localized title.
        /// </summary>
        private async void Lesson_Tapped(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new LessonPlans.LessonPlansPage("Lesson Plan"));
        }

        private async void Reports_Tapped(object sender, EventArgs e)
        {
            Global.PageActionCount++;

            if (Global.PageActionCount >= 10)
            {
                Global.PageActionCount = 0;
                Global.ShowReviewUI();
                return;
            }

            reportsStack.IsEnabled = false;
            await Navigation.PushAsync(new ReportListPage(viewModel.ReportsTitle));
            reportsStack.IsEnabled = true;
        }

        private async void Examtimetable_Tapped(object sender, EventArgs e)
        {
            Global.PageActionCount++;

            if (Global.PageActionCount >= 10)
            {
                Global.PageActionCount = 0;
                Global.ShowReviewUI();
                return;
            }

            behaviourStack.IsEnabled = false;
            await Navigation.PushAsync(new ExamTimetablePage(viewModel.ExamTimetableTitle));
            behaviourStack.IsEnabled = true;

        }

        private async void Forum_Tapped(object sender, EventArgs e)
        {
            Global.PageActionCount++;

            if (Global.PageActionCount >= 10)
            {
                Global.PageActionCount = 0;
                Global.ShowReviewUI();
                return;
            }

            forumStack.IsEnabled = false;
            await Navigation.PushAsync(new ForumListPage(viewModel.ForumTitle));
            forumStack.IsEnabled = true;
        }

        private async void Event_Tapped(object sender, EventArgs e)
        {
            Global.PageActionCount++;

            if (Global.PageActionCount >= 10)
            {
                Global.PageActionCount = 0;
                Global.ShowReviewUI();
                return;
            }

            eventStack.IsEnabled = false;
            await Navigation.PushAsync(new EventListPage(viewModel.EventsTitle));
            eventStack.IsEnabled = true;
        }

        private async void Acitvity_Tapped(object sender, EventArgs e)
        {
            Global.PageActionCount++;

            if (Global.PageActionCount >= 10)
            {
                Global.PageActionCount = 0;
                Global.ShowReviewUI();
                return;
            }

            // Uses the same tapped flag as Messages_Tapped, so a pending push from either handler
            // blocks both.
            if (tapped)
                return;
            tapped = true;
            await Navigation.PushAsync(new RecentActivityPage());
            tapped = false;
        }

        /// <summary>
        /// Sends the push token only when both the device identifier and the stored token are
        /// non-empty; otherwise it does nothing. Errors are logged through Serilog, not
        /// LoggerHelper.
        /// </summary>
        private async Task DeviceTokenUpdate()
        {
            try
            {
                var deviceId = DependencyService.Get<IDevice>().GetIdentifier();
                if (!string.IsNullOrEmpty(deviceId) && !string.IsNullOrEmpty(SettingsHelper.DeviceToken))
                {
                    await TokenDataAccess.CallAPIForUpdateDeviceToken(deviceId, SettingsHelper.DeviceToken);
                }
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "DeviceTokenUpdate failed!");
            }
        }

        /// <summary>
        /// Reports this user's Id and LoginName from Global.SelectedUserDetailModel; if that model
        /// is null, the access throws and is caught and logged here.
        /// </summary>
        private async Task SaveUserActivity()
        {
            try
            {
                // This reads the global model as it stands when OnAppearing runs, which can be
                // before a refresh started in the same call has replaced it.
                var userId = Global.SelectedUserDetailModel.Id;
                var loginName = Global.SelectedUserDetailModel.LoginName;
                await TokenDataAccess.CallAPIForSaveActivity(userId.ToString(), loginName);
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "SaveUserActivity failed!");
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "CC0091:Use static method", Justification = "<Pending>")]
        private async void Club_Tapped(object sender, EventArgs e)
        {
            Global.PageActionCount++;

            if (Global.PageActionCount >= 10)
            {
                Global.PageActionCount = 0;
                Global.ShowReviewUI();
                return;
            }
            // Counts toward the review prompt but does not disable its tile or check tapped while
            // the push is pending.
            await Navigation.PushAsync(new ClubsHomePage());
        }
    }
}
