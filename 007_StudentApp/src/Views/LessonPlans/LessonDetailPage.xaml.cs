/*
 * Shows one lesson plan out of a sequence and lets the user step forward and back through it. Each
 * time the page appears and the device is online, it runs the view model's user-detail, save and
 * fetch calls in that order; offline, it shows a localized alert instead. The Next and Back
 * handlers move the view model's LessonPlanCount, reload through the same sequence, and close the
 * modal page once the count reaches TotalCount. Tapping a file checks storage permission, then
 * passes the file's data and name to a platform report service while a loader is shown.
 */
using LabelHtml.Forms.Plugin.Abstractions;
using Plugin.Connectivity;
using Plugin.Messaging;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using StudentApp.Interfaces;
using StudentApp.ViewModels.LessonPlansViewModel;
using StudentApp.SupportingFiles;
using System;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using StudentApp.Models;

namespace StudentApp.Views.LessonPlans
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LessonDetailPage : ContentPage
    {
        /// <summary>
        /// Re-entry flag for OpenURLInPage: a call made while it is true returns at once, and the
        /// method clears it again before finishing.
        /// </summary>
        public bool isBusy = false;
        /// <summary>
        /// The same instance is the page's BindingContext, so changes the handlers make to
        /// LessonPlanCount reach the XAML bindings.
        /// </summary>
        LessonDetailPageViewModel lessonDetailPageViewModel { get; set; }

        public LessonDetailPage(LessonListDataModel lessonListDataModel)
        {
            InitializeComponent();
            BindingContext = lessonDetailPageViewModel = new LessonDetailPageViewModel(lessonListDataModel);
            // The navigation bar is hidden, so the page closes only through its own Exit,
            // close-tap and Next/Back handlers, each of which pops the modal stack.
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetBackButtonTitle(this, "");
            titleLabel.FontAttributes = FontAttributes.Bold;
        }



        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The check runs on every appearance, so returning to the page reloads the current
            // lesson.
            if (CrossConnectivity.Current.IsConnected == true)
            {
                FirstTimeCall();
            }
            else
            {
                string alertTitle = LocalizationResourceManager.Current["Common_NoInternetConnection"];
                string alertCancel = LocalizationResourceManager.Current["Common_OK"];
                Device.BeginInvokeOnMainThread(async () =>
               {
                   await DisplayAlert("", alertTitle, alertCancel);
               });
            }
        }

        /// <summary>
        /// The save and the fetch are awaited one after the other, so the fetch starts only after
        /// the save has finished.
        /// </summary>
        public async Task GetLessonDetail()
        {
            lessonDetailPageViewModel.GetUserDetail();
            await lessonDetailPageViewModel.SaveLessonPlan();
            await lessonDetailPageViewModel.GetLessonDetail();

        }

        /// <summary>
        /// async void lets OnAppearing, which is not async, start the load without waiting for it.
        /// </summary>
        public async void FirstTimeCall()
        {
            await GetLessonDetail();

        }

        private void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            this.Navigation.PopModalAsync();
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            // Example with TotalCount 5: a count of 2 becomes 3 and reloads. A count of 3 becomes
            // 4 and reloads, then matches TotalCount - 1 and is raised to 5, so the next tap
            // closes the page.
            if (lessonDetailPageViewModel.LessonPlanCount < lessonDetailPageViewModel.TotalCount)
            {
                lessonDetailPageViewModel.LessonPlanCount = lessonDetailPageViewModel.LessonPlanCount + 1;
                await GetLessonDetail();

                if (lessonDetailPageViewModel.LessonPlanCount == lessonDetailPageViewModel.TotalCount - 1)
                {
                    lessonDetailPageViewModel.LessonPlanCount = lessonDetailPageViewModel.LessonPlanCount + 1;
                }
            }
            else
            {
                Navigation.PopModalAsync();
            }
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {

        }
        
        public async Task OpenURLInPage(string selectedurl, string fileName)
        {
            if (isBusy == true)
                return;
            isBusy = true;
            LessonUrlPage lessonUrlPage = new LessonUrlPage();
            lessonUrlPage.lessonUrl = selectedurl;
            lessonUrlPage.lessonTitle = fileName;
            isBusy = false;
        }


        private void File_Tapped(object sender, EventArgs e)
        {
            var grid = sender as StackLayout;
            // This local shadows the page's own view model; the file data comes from the tapped
            // layout's binding context.
            LessonDetailPageViewModel lessonDetailPageViewModel = grid.BindingContext as LessonDetailPageViewModel;
            if (lessonDetailPageViewModel != null)
            {
                DependencyService.Get<ILoaderInterface>().Show("");
                Permission();
                // The file is passed to ReportLoad only when Global.GetToken() returns a non-null
                // token.
                if (Global.GetToken() != null)
                {
                    DependencyService.Get<IReportInterface>().ReportLoad(lessonDetailPageViewModel.ResourceFileData, lessonDetailPageViewModel.ResourceFileName);
                }
                DependencyService.Get<ILoaderInterface>().Hide();
            }
        }

        async void Permission()
        {
            // A storage permission request is made only when the current status is anything other
            // than Granted.
            if (await CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Storage) != PermissionStatus.Granted)
            {
                CrossPermissions.Current.RequestPermissionsAsync(Plugin.Permissions.Abstractions.Permission.Storage);
            }
        }

        private async void Back_Clicked(object sender, EventArgs e)
        {
            // Example with TotalCount 5: a count of 3 becomes 2 and reloads. A count of 5 skips
            // this branch and closes the page.
            if (lessonDetailPageViewModel.LessonPlanCount < lessonDetailPageViewModel.TotalCount)
            {
                lessonDetailPageViewModel.LessonPlanCount = lessonDetailPageViewModel.LessonPlanCount - 1;
                await GetLessonDetail();
                if (lessonDetailPageViewModel.LessonPlanCount == lessonDetailPageViewModel.TotalCount - 1)
                {
                    lessonDetailPageViewModel.LessonPlanCount = lessonDetailPageViewModel.LessonPlanCount - 1;
                }
            }
            else
            {
                Navigation.PopModalAsync();
            }
        }

        private void Exit_Tapped(object sender, EventArgs e)
        {
            this.Navigation.PopModalAsync();
        }


    }
}
