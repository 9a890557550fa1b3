/*
 * Code-behind for the homework list page, bound to a HomeworkListViewModel that it reloads on
 * appearing, on pull-to-refresh and after swipe actions. Taps route to a quiz page, homework
 * details, a messages page or the hidden list, depending on the item and on the view model's
 * selected tab number. The isBusy field is shared between tap handlers so that repeated taps are
 * dropped while a push is under way. When leaving the page, a global redirect flag can switch the
 * root tab page back to its first child.
 */
using Plugin.Connectivity;
using StudentApp.DataAccess;
using StudentApp.Helpers;
using StudentApp.Models;
using StudentApp.SupportingFiles;
using StudentApp.ViewModels.HomeworkViewModel;
using StudentApp.Views.Quizzes;
using System;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StudentApp.Views.Homework
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeworkList : ContentPage
    {
        /// <summary>
        /// Set while a tap handler is navigating and cleared after the push; OnAppearing also
        /// clears it, so taps work again on return.
        /// </summary>
        public Boolean isBusy;
        private HomeworkListViewModel ViewModel { get; set; }

        /// <summary>
        /// The flag only decides whether the view model shows its back control.
        /// </summary>
        public HomeworkList(bool flag)
        {
            this.InitializeComponent();
            this.BindingContext = ViewModel = new HomeworkListViewModel();
            if (flag)
                ViewModel.IsBackVisible = true;
            else
                ViewModel.IsBackVisible = false;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Global.showAuthenticationAlertOnce = false;
            Global.ShouldRefreshDashboard = true;
            if (SettingsHelper.IsHomeworkEnabled)
            {
                headingLayout.IsVisible = true;
                // The reload is not awaited, so isBusy is cleared before the data arrives.
                ReloadListData();
                isBusy = false;
            }
            else
            {
                headingLayout.IsVisible = false;
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the hardware back press, so the page is left only through
            // the back tap or other navigation.
            return true;
        }

        public async Task ReloadListData()
        {
            // When offline, nothing is reloaded and the alert is shown on the main thread. When
            // online, the view model reload is started but not awaited, so this task completes
            // before the data arrives.
            if (CrossConnectivity.Current.IsConnected)
            {
                ViewModel.ReloadData();
            }
            else
            {
                string alertMessage = LocalizationResourceManager.Current["Common_NoInternetConnection"];
                string alertCancel = LocalizationResourceManager.Current["Common_OK"];
                Device.BeginInvokeOnMainThread(async () => {
                    await DisplayAlert("", alertMessage, alertCancel);
                });
            }
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        protected override void OnDisappearing()
        {
            try
            {
                if (Global.HomeworkAndNewsRedirectOrNot)
                {
                    // Selecting Children[0] switches the root tabbed page to its first tab, and
                    // the flag is cleared so this happens once per redirect.
                    Global.BaseNavePage.SelectedItem = Global.BaseNavePage.Children[0];
                    Global.HomeworkAndNewsRedirectOrNot = false;
                }
            }
            catch (Exception exceptions)
            {
                LoggerHelper.LogException(exceptions);
            }
        }

        private async void SwipeItemView_Invoked(object sender, EventArgs e)
        {
            try
            {
                HomeworkListD item = (sender as SwipeItemView).CommandParameter as HomeworkListD;
                // Tab 1 is the tab that HomeworkItem_Tapped treats as the hidden tab, and only
                // there is confirmation asked; declining reloads the list and stops.
                if(ViewModel.checkWhichTabIsSelected == 1)
                {
                    var alertTitle = LocalizationResourceManager.Current["Common_Warning"];
                    var alertMessage = LocalizationResourceManager.Current["Common_AskHideHomework"];
                    var alertAccept = LocalizationResourceManager.Current["Common_Proceed"];
                    var alertCancel = LocalizationResourceManager.Current["Common_Cancel"];
                    var result = await DisplayAlert(alertTitle, alertMessage, alertAccept, alertCancel);
                    if (result == false)
                    {
                        await ViewModel.ReloadData();
                        return;
                    }
                }
                // Items carrying a QuizList are archived by their quiz ID, while any other item is
                // hidden by its homework ID passed as a string.
                if (item.QuizList != null)
                {
                    await QuizDataAccess.PostArchiveQuiz(item.QuizList.QuizID);
                }
                else
                {
                    await HomeworkDataAccess.HideHomework(item.ID.ToString());
                }
                await ViewModel.ReloadData();
            }
            catch
            {
            }
        }

        private async void ListStackLayout_Refreshing(object sender, EventArgs e)
        {
            // The refresh indicator is cleared before the reload, so it does not stay visible
            // while data loads.
            ListStackLayout.IsRefreshing = false;
            await ViewModel.ReloadData();
        }

        private async void HomeworkItem_Tapped(object sender, EventArgs e)
        {
            try
            {
                // A second tap arriving while a push is in progress is ignored.
                if (isBusy == true)
                {
                    return;
                }
                isBusy = true;
                // The tapped row's item comes from the CommandParameter of the StackLayout's first
                // gesture recognizer.
                var homework = ((sender as StackLayout).GestureRecognizers[0] as TapGestureRecognizer).CommandParameter as HomeworkListD;
                if (homework != null && homework.QuizList != null)
                {
                    await Navigation.PushModalAsync(new QuizFrontPage(homework.QuizList), false);
                    isBusy = false;
                }
                else
                {
                    bool isHiddenTab = false;
                    int currenttabID = 0;
                    // Tab 1 gives (true, 1), tab 2 gives (false, 2), and any other value,
                    // including 0, gives (false, 3).
                    if (ViewModel.checkWhichTabIsSelected == 1)
                    {
                        isHiddenTab = true;
                        currenttabID = 1;
                    }
                    else if (ViewModel.checkWhichTabIsSelected == 2)
                    {
                        isHiddenTab = false;
                        currenttabID = 2;
                    }
                    else
                    {
                        isHiddenTab = false;
                        currenttabID = 3;
                    }
                    // The modal push is not awaited, so isBusy is reset as soon as the push
                    // starts.
                    Navigation.PushModalAsync(new HomeworkDetailsPage(homework, isHiddenTab, currenttabID));
                    isBusy = false;
                }
            }
            catch (Exception exceptions)
            {
                LoggerHelper.LogException(exceptions);
            }
        }

        private async void Hidden_Tapped(object sender, EventArgs e)
        {
            try
            {
                // The hidden list opens only when the hidden-count text is non-empty, and it
                // receives the current tab number.
                if (!string.IsNullOrEmpty(ViewModel.CurrentHiddenCount))
                {
                    await Navigation.PushAsync(new HiddenHomeworkList(true, ViewModel.checkWhichTabIsSelected));
                }
            }
            catch { }
        }

        private async void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            if (isBusy == true)
            {
                return;
            }
            isBusy = true;
            // A null or non-HomeworkListD parameter just clears isBusy without navigating.
            var message = (e as TappedEventArgs).Parameter as HomeworkListD;
            if (message != null)
            {
                await Navigation.PushAsync(new HomeworkMessagesPage((message as HomeworkListD)));
                isBusy = false;
            }
            else
            {
                isBusy = false;
            }
        }
    }
}
