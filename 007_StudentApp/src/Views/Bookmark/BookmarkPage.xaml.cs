/*
 * Shows a list of bookmarks bound to a view model, and lets the user open, add, edit or delete
 * them through modal pages and an action sheet. Each time the page appears it checks a settings
 * flag, then reloads the list when the device is online or shows a localized alert when it is
 * offline. Opening a bookmark is guarded by a busy flag so repeated taps do not push several
 * detail pages. Add and edit both use the same add page, handing it this page, the view model's
 * bookmark type id and either a fresh model or the tapped one. Deletion asks for confirmation,
 * shows a loader around a token fetch and the delete call, and reloads the list when the response
 * is not empty.
 */
using Newtonsoft.Json;
using Plugin.Connectivity;
using StudentApp.DataAccess;
using StudentApp.Helpers;
using StudentApp.Interfaces;
using StudentApp.Models;
using StudentApp.SupportingFiles;
using System;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;
using static StudentApp.ViewModels.BookmarkViewModel.BookmarkViewModel;

namespace StudentApp.Views.Bookmark
{
    public partial class BookmarkPage : ContentPage
    {

        public ViewModels.BookmarkViewModel.BookmarkViewModel ViewModel { set; get; }
        /// <summary>
        /// Blocks a second push while OpenURLInPage is running; OnAppearing also clears it when
        /// bookmarks are enabled.
        /// </summary>
        public bool isBusy = false;
        public BookmarkPage()
        {
            InitializeComponent();
            ViewModel = new ViewModels.BookmarkViewModel.BookmarkViewModel();
            this.BindingContext = ViewModel;
            // The description panel is sized to the main page height and then moved down by that
            // same height with zero duration, so it starts hidden below the visible area.
            BookmarkDescView.HeightRequest = Application.Current.MainPage.Height;
            BookmarkDescView.TranslateTo(0, BookmarkDescView.HeightRequest, 0);
            titleLabel.FontAttributes = FontAttributes.Bold;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            Global.showAuthenticationAlertOnce = false;
            Global.ShouldRefreshDashboard = true;
            if (SettingsHelper.IsBookmarkEnabled)
            {
                this.headingLayout.IsVisible = true;
                // ReloadListData is not awaited, so isBusy is cleared on the next line before the
                // reload finishes.
                ReloadListData();
                isBusy = false;
            }
            else
            {
                this.headingLayout.IsVisible = false;
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the hardware back press, so this page cannot be left with
            // the back button.
            return true;
        }
        public async Task ReloadListData()
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                // This call is not awaited here, although DeleteBookmark awaits it, so
                // ReloadListData completes before the new data arrives.
                this.ViewModel.reloadBookmarkData();
            }
            else
            {
                var alertMessage = LocalizationResourceManager.Current["Common_NoInternetConnection"];
                var alertCancel = LocalizationResourceManager.Current["Common_OK"];
                // The alert is posted to the main thread so it can be shown even when the caller
                // is not on the UI thread.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("", alertMessage, alertCancel);
                });
            }
        }
        async void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                // Clearing SelectedItem below raises this event again with a null item, and this
                // check ends that second call.
                if (e.SelectedItem == null)
                {
                    return;
                }
                var selectedBookmark = e.SelectedItem as BookmarkDataModel;
                (sender as ListView).SelectedItem = null;
                // An async void handler has no caller to catch errors, so failures from opening
                // the page are logged in the catch block below.
                await OpenURLInPage(selectedBookmark);
            }
            catch (Exception exc)
            {
                LoggerHelper.LogException(exc);
            }
        }
        public async Task OpenURLInPage(BookmarkDataModel selectedBookmark)
        {
            if (isBusy)
            {
                return;
            }
            isBusy = true;
            BoomarkDetailPage detailpage = new BoomarkDetailPage();
            detailpage.bookmarkTitle = selectedBookmark.BookMarkTitle;
            detailpage.bookmarkDetailsURL = selectedBookmark.BookMarkUrl;
            await this.Navigation.PushModalAsync(detailpage);
            isBusy = false;
        }
        async void AddBookmarkAction(object sender, EventArgs e)
        {
            // The button stays disabled until the modal push completes, which stops double taps
            // from opening two add pages.
            addbtn.IsEnabled = false;
            await GotToAddBookmarkPage();
            addbtn.IsEnabled = true;
        }
        public async Task GotToAddBookmarkPage()
        {
            var addStr = LocalizationResourceManager.Current["Common_Add"];
            var addBookmarkStr = LocalizationResourceManager.Current["Common_AddBookmark"];
            AddBookmarkPage bookMarkPage = new AddBookmarkPage(addStr, addBookmarkStr);
            bookMarkPage.bookmarkPage = this;
            bookMarkPage._bookmarkTypeID = ViewModel.BookmarkTypeId.ToString();
            // A new empty model marks this as an add, whereas the edit path passes the existing
            // row's model.
            bookMarkPage.bookmarkDataModel = new BookmarkDataModel();
            await this.Navigation.PushModalAsync(bookMarkPage);
        }
        void Button_Clicked(object sender, EventArgs e)
        {
            // The row's model comes from the button's CommandParameter, and the action sheet task
            // is not awaited.
            BookmarkDataModel bookmarkDataModel = (sender as Button).CommandParameter as BookmarkDataModel;
            OpenStyleSheet(bookmarkDataModel);
        }
        public async Task OpenStyleSheet(BookmarkDataModel bookmarkDataModel)
        {
            var editStr = LocalizationResourceManager.Current["Common_Edit"];
            var deleteStr = LocalizationResourceManager.Current["Common_Delete"];
            var cancelStr = LocalizationResourceManager.Current["Common_Cancel"];
            // The choice is matched against the localized titles, so a cancel or a dismissal
            // matches neither branch and does nothing.
            var optionSelected = await DisplayActionSheet(null, null, null, editStr, deleteStr, cancelStr);
            if (optionSelected == editStr)
            {
                var updateStr = LocalizationResourceManager.Current["Common_Update"];
                var editStr1 = LocalizationResourceManager.Current["BookmarkPage_EditBookmark"];
                AddBookmarkPage bookMarkPage = new AddBookmarkPage(updateStr, editStr1);
                bookMarkPage.bookmarkPage = this;
                bookMarkPage._bookmarkTypeID = ViewModel.BookmarkTypeId.ToString();
                bookMarkPage.bookmarkDataModel = bookmarkDataModel;
                await this.Navigation.PushModalAsync(bookMarkPage);
            }
            else if (optionSelected == deleteStr)
            {
                await DeleteBookmark(bookmarkDataModel);
            }
        }
        public async Task DeleteBookmark(BookmarkDataModel bookmarkDataModel)
        {
            var alertMessage = LocalizationResourceManager.Current["BookmarkPage_AskDeleteBookmark"];
            var yesStr = LocalizationResourceManager.Current["Common_Yes"];
            var noStr = LocalizationResourceManager.Current["Common_No"];
            if (await DisplayAlert(alertMessage, " ", yesStr, noStr))
            {

                DependencyService.Get<ILoaderInterface>().Show("");
                await StudentApp.SupportingFiles.Global.GetToken();

                string deleteBookmarkResponse = await BookmarkListingDataAccess.CallAPIToDeleteBookmark(bookmarkDataModel.BookMarkID);
                // A null or empty response leaves the list unchanged, and the loader is hidden in
                // either case.
                if (!string.IsNullOrEmpty(deleteBookmarkResponse))
                {
                    await ViewModel.reloadBookmarkData();
                }
                DependencyService.Get<ILoaderInterface>().Hide();
            }
        }
        void Button_Clicked_1(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() => {
                // Slides the description panel back down over 400 ms to the hidden offset set in
                // the constructor.
                BookmarkDescView.TranslateTo(0, BookmarkDescView.HeightRequest, 400);
            });
          
        }
    }
}
