/*
 * Adds or edits a bookmark in a modal form. The caller sets bookmarkDataModel, bookmarkPage and
 * _bookmarkTypeID before the page appears. OnAppearing fills the fields from the model when it has
 * a title, which marks edit mode, and otherwise clears them. The save button validates the input,
 * packs the fields into a string dictionary and passes it to CallAddBookmarkAPI. That method posts
 * the dictionary, reloads the owning BookmarkPage's list and closes the modal when the server
 * returns a non-empty status.
 */
using StudentApp.DataAccess;
using StudentApp.Helpers;
using StudentApp.Interfaces;
using StudentApp.SupportingFiles;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StudentApp.Views.Bookmark
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddBookmarkPage : ContentPage
    {
        /// <summary>
        /// Sent unchanged as the BookmarkTypeID form value, so the caller must assign it before
        /// saving.
        /// </summary>
        public string _bookmarkTypeID;
        public Models.BookmarkDataModel bookmarkDataModel { get; set; }

        public BookmarkPage bookmarkPage { get; set; }
        /// <summary>
        /// Stays "0" for a new bookmark and is replaced with the existing ID in OnAppearing when an
        /// existing bookmark is being edited.
        /// </summary>
        public string bookmarkId = "0";
        public AddBookmarkPage(string buttonText, string titleText)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetBackButtonTitle(this, "");
            titleLabel.FontAttributes = FontAttributes.Bold;
            AddOrUpdateButton.Text = buttonText;
            titleLabel.Text = titleText;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // A non-empty title is the only sign of edit mode. bookmarkDataModel itself must
            // already be set, because it is read without a null check.
            if (!string.IsNullOrEmpty(bookmarkDataModel.BookMarkTitle))
            {
                BookmarTitle.Text = bookmarkDataModel.BookMarkTitle;
                BookmarAddLink.Text = bookmarkDataModel.BookMarkUrl;
                BookmarkDescription.Text = bookmarkDataModel.BookMarkDescription;
                bookmarkId = bookmarkDataModel.BookMarkID.ToString();
            }
            else
            {
                BookmarTitle.Text = "";
                BookmarAddLink.Text = "";
                BookmarkDescription.Text = "";
            }
        }

        private void BackButton_Clicked(object sender, EventArgs e)
        {
            Navigation.PopModalAsync();
        }

        /// <summary>
        /// CallAddBookmarkAPI is started without being awaited. Its own try/catch handles failures
        /// and the loader, so this handler returns at once.
        /// </summary>
        private void Button_Clicked(object sender, EventArgs e)
        {

            // A null or empty result means every check passed. Otherwise the result holds the
            // localized message for the first check that failed.
            var ValidationMesage = CheckValidation();
            if (string.IsNullOrEmpty(ValidationMesage))
            {
                Dictionary<string, string> dictDict = new Dictionary<string, string>();
                dictDict.Add("BookMarkID", bookmarkId);
                dictDict.Add("BookMarkTitle", BookmarTitle.Text);
                dictDict.Add("BookMarkUrl", BookmarAddLink.Text);
                dictDict.Add("BookMarkDescription", BookmarkDescription.Text);
                // Reads the current user's Id, so Global.SelectedUserDetailModel must be populated
                // before saving.
                dictDict.Add("CreatedBy", Global.SelectedUserDetailModel.Id.ToString());
                dictDict.Add("BookmarkTypeID", _bookmarkTypeID);
                CallAddBookmarkAPI(dictDict);
            }
            else
            {
                string okButtonText = LocalizationResourceManager.Current["Common_OK"];
                Application.Current.MainPage.DisplayAlert("", ValidationMesage, okButtonText);
            }
        }

        /// <summary>
        /// Sends the form to the server; an empty status string counts as failure and keeps the
        /// page open, a non-empty one closes the modal after the alert. Exceptions are logged, the
        /// loader is hidden and a generic alert is shown.
        /// </summary>
        public async Task CallAddBookmarkAPI(Dictionary<string, string> dictDict)
        {
            try
            {
                DependencyService.Get<ILoaderInterface>().Show("");
                await Global.GetToken();
                var statusString = await AddBookmarkDataAccess.CallAddBookMarkAPI(dictDict);

                // The list is reloaded before the result is checked, so it refreshes even when the
                // save reported failure; any exception here skips Hide, so the catch block hides
                // the loader.
                await bookmarkPage.ViewModel.reloadBookmarkData();
                DependencyService.Get<ILoaderInterface>().Hide();

                string okButtonText = LocalizationResourceManager.Current["Common_OK"];
                if (string.IsNullOrEmpty(statusString))
                {

                    string somethingWnetWrongString = LocalizationResourceManager.Current["Common_SomethingWentWrong"];
                    await Application.Current.MainPage.DisplayAlert("", somethingWnetWrongString, okButtonText);
                }
                else
                {
                    string successString = LocalizationResourceManager.Current["AddBookmarkPage_Success"];
                    await Application.Current.MainPage.DisplayAlert("", successString, okButtonText);
                    await Navigation.PopModalAsync();
                }
                // The fields are cleared after either alert. After a reported failure the page
                // stays open with an empty form.
                BookmarTitle.Text = "";
                BookmarAddLink.Text = "";
                BookmarkDescription.Text = "";
            }
            catch (Exception ex)
            {
                LoggerHelper.LogException(ex);
                DependencyService.Get<ILoaderInterface>().Hide();
                string okButtonText = LocalizationResourceManager.Current["Common_OK"];
                string somethingWnetWrongString = LocalizationResourceManager.Current["Common_SomethingWentWrong"];
                await Application.Current.MainPage.DisplayAlert("", somethingWnetWrongString, okButtonText);
            }
        }
        private bool IsUrlValid(string url)
        {
            var r = new Regex(@"^http(s)?://([\w-]+.)+[\w-]+(/[\w- ./?%&=]*)?$", RegexOptions.Compiled | RegexOptions.IgnoreCase);
            return r.IsMatch(url);
        }

        /// <summary>
        /// The checks run in order (title, then link present, then link format), and only the first
        /// failure is reported. Because of this, an empty link never reaches the URL check.
        /// </summary>
        private string CheckValidation()
        {
            string ValidationSting = null;

            if (string.IsNullOrEmpty(BookmarTitle.Text) || string.IsNullOrWhiteSpace(BookmarTitle.Text))
            {
                ValidationSting = LocalizationResourceManager.Current["AddBookmarkPage_EnterTitle"];
            }
            else if (string.IsNullOrEmpty(BookmarAddLink.Text) || string.IsNullOrWhiteSpace(BookmarAddLink.Text))
            {
                ValidationSting = LocalizationResourceManager.Current["AddBookmarkPage_EnterLink"];
            }
            else if (!IsUrlValid(BookmarAddLink.Text))
            {
                ValidationSting = LocalizationResourceManager.Current["AddBookmarkPage_InvalidUrl"];
            }

            return ValidationSting;
        }
    }
}
