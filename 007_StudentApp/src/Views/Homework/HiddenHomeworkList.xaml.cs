/*
 * Shows homework and quiz items through HiddenHomeworkListViewModel, reloading them when the page
 * appears, on pull-to-refresh and after a swipe action. The public isBusy flag guards the tap
 * handlers so a rapid second tap is ignored: each handler sets it before navigating and clears it
 * afterwards. Tapping an item opens a quiz front page for quizzes, or a homework details page
 * whose index follows the view model's selected tab. Swiping archives a quiz or hides a homework
 * item. Leaving the page may send the root tabbed page back to its first tab.
 */
using System;
using Xamarin.CommunityToolkit.Helpers;
using StudentApp.DataAccess;
using StudentApp.Helpers;
using StudentApp.Models;
using StudentApp.SupportingFiles;
using StudentApp.Views.Quizzes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;
using Plugin.Connectivity;
using StudentApp.ViewModels.HomeworkViewModel;

namespace StudentApp.Views.Homework
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HiddenHomeworkList : ContentPage
    {
        public bool isBusy;
        HiddenHomeworkListViewModel ViewModel { get; set; }
        /// <summary>
        /// flag decides whether the back control is shown. Tab is handed to the view model and
        /// defaults to 1.
        /// </summary>
        public HiddenHomeworkList(bool flag, int Tab = 1)
        {
            InitializeComponent();
            ViewModel = new HiddenHomeworkListViewModel(Tab);
            this.BindingContext = ViewModel;
            if (flag)
            {
                ViewModel.IsBackVisible = true;
            }
            else
            {
                ViewModel.IsBackVisible = false;
            }
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            Global.showAuthenticationAlertOnce = false;
            Global.ShouldRefreshDashboard = true;
            // When homework is disabled the heading is hidden and no reload is requested.
            if (Helpers.SettingsHelper.IsHomeworkEnabled)
            {
                headingLayout.IsVisible = true;
                // ReloadListData is not awaited, so isBusy is cleared straight away rather than
                // after the data arrives.
                ReloadListData();
                isBusy = false;
            }
            else
                headingLayout.IsVisible = false;
        }
        public async Task ReloadListData()
        {
            // When offline, the view model is left untouched and only a localized no-connection
            // alert is shown.
            if (CrossConnectivity.Current.IsConnected)
            {
                ViewModel.ReloadData();
            }
            else
            {
                var alertTitle = LocalizationResourceManager.Current["Common_NoInternetConnection"];
                var alertCancel = LocalizationResourceManager.Current["Common_OK"];

                // The alert is posted to the UI thread because DisplayAlert drives the page's
                // visual tree.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("", alertTitle, alertCancel);
                });
            }
        }
        private void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                if (isBusy)
                {
                    return;
                }
                isBusy = true;
                if (e.SelectedItem == null)
                {
                    return;
                }
                // The selection is cleared so the same row can be picked again. The ItemSelected
                // event this raises finds isBusy set and returns early.
                HomeworkListD item = e.SelectedItem as HomeworkListD;
                (sender as ListView).SelectedItem = null;
                var ViewDetailsBtn = false;
                int SelectedIndex = 0;
                // Tab 1 maps to index 1, tab 2 to index 2, and any other value to index 3.
                // ViewDetailsBtn is true in every branch.
                if(ViewModel.checkWhichTabIsSelected ==1)
                {
                    ViewDetailsBtn = true;
                    SelectedIndex = 1;
                }
                else if(ViewModel.checkWhichTabIsSelected == 2)
                {
                    ViewDetailsBtn = true;
                    SelectedIndex = 2;
                }
                else
                {
                    ViewDetailsBtn = true;
                    SelectedIndex = 3;
                }
                // The modal push is not awaited, so isBusy is released as soon as the push begins.
                Navigation.PushModalAsync(new HomeworkDetailsPage(item,ViewDetailsBtn,SelectedIndex));
                isBusy = false;
            }
            catch (Exception ex)
            {
                LoggerHelper.LogException(ex);
            }
        }
        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }
        protected override void OnDisappearing()
        {
            try
            {
                // The redirect flag is one-shot. It is reset after switching tabs so later
                // departures don't redirect again.
                if (Global.HomeworkAndNewsRedirectOrNot)
                {
                    Global.BaseNavePage.SelectedItem = Global.BaseNavePage.Children[0];
                    Global.HomeworkAndNewsRedirectOrNot = false;
                }
            }
            catch(Exception e)
            {
                LoggerHelper.LogException(e);
            }

       
        }

        async void SwipeItemView_Invoked(System.Object sender, System.EventArgs e)
        {
            try
            {
                var HomeworkData = (sender as SwipeItemView).CommandParameter as HomeworkListD;
                // An item counts as a quiz when QuizList is set. Quizzes are archived by QuizID,
                // and other items are hidden by their numeric ID sent as a string.
                if (HomeworkData.QuizList != null)
                { 
                    await QuizDataAccess.PostArchiveQuiz(HomeworkData.QuizList.QuizID); 
                }
                else
                    await HomeworkDataAccess.HideHomework(HomeworkData.ID.ToString());
                // The list is reloaded so the archived or hidden item drops out of view.
                await ViewModel.ReloadData();
            }
            catch(Exception ex)
            {

            }
        }
        async void ListStackLayout_Refreshing(object sender, EventArgs e)
        {
            // The refresh spinner is stopped before the reload, so it does not wait for the data.
            ListStackLayout.IsRefreshing = false;
            await ViewModel.ReloadData();
        }

        async void HomeworkItem_Tapped(System.Object sender, System.EventArgs e)
        {
            try
            {
                if (isBusy)
                {
                    return;
                }
                isBusy = true;
                // The item comes from the CommandParameter of the first gesture recognizer on the
                // tapped StackLayout.
                var HomeworkData = ((sender as StackLayout).GestureRecognizers[0] as Xamarin.Forms.TapGestureRecognizer).CommandParameter as HomeworkListD;

                // Quiz items open QuizFrontPage without animation and return before the tab
                // mapping below.
                if (HomeworkData != null && HomeworkData.QuizList != null)
                {
                    var QuizFrontObj = new QuizFrontPage(HomeworkData.QuizList);
                    await Navigation.PushModalAsync(QuizFrontObj, false);
                    isBusy = false;
                    return;
                }
                var ViewDetailsBtn = false;
                int SelectedIndex = 0;
                // Uses the same tab-to-index mapping as OnItemSelected.
                if (ViewModel.checkWhichTabIsSelected == 1)
                {
                    ViewDetailsBtn = true;
                    SelectedIndex = 1;
                }
                else if (ViewModel.checkWhichTabIsSelected == 2)
                {
                    ViewDetailsBtn = true;
                    SelectedIndex = 2;
                }
                else
                {
                    ViewDetailsBtn = true;
                    SelectedIndex = 3;
                }
                Navigation.PushModalAsync(new HomeworkDetailsPage(HomeworkData, ViewDetailsBtn,SelectedIndex));
                isBusy = false;
            }
            catch (Exception ex)
            {
                LoggerHelper.LogException(ex);
            }
        }

        async void TapGestureRecognizer_OnTapped(System.Object sender, System.EventArgs e)
        {
            if (isBusy)
            {
                return;
            }
            isBusy = true;
            // The item is taken from the tap's Parameter. A missing item just releases isBusy.
            var CommentsData = (e as TappedEventArgs).Parameter as HomeworkListD;
            if (CommentsData != null)
            {
                // Comments open on the navigation stack, while the details and quiz pages open
                // modally.
                await Navigation.PushAsync(new HomeworkMessagesPage(CommentsData));
                isBusy = false;
            }
            else
                isBusy = false;
        }
    }
}
