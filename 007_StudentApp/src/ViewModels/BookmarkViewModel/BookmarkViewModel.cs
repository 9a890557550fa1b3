/*
 * Loads the user's bookmarks from the API into BookmarkData and shows one of two tabs by filtering
 * that list into BookmarkListData on BookmarkTypeId. The Personal tab filters on type 2 and the
 * School tab on type 1. PersonalAction and SchoolAction recolour the tab buttons, set the add
 * button and switch between the list and the empty message. Each load and refresh path ends by
 * calling one of them, so the filtered list follows the freshly fetched data. BookmarkTypeId is
 * the shared state that tells the reload and refresh paths which tab to rebuild, and tapping an
 * item copies its title and description into the details properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using StudentApp.DataAccess;
using StudentApp.Interfaces;
using StudentApp.Models;
using StudentApp.SupportingFiles;
using Xamarin.CommunityToolkit.Helpers;

namespace StudentApp.ViewModels.BookmarkViewModel
{
    public class BookmarkViewModel : BaseViewModel
    {
        private bool _IsRefreshing;

        /// <summary>
        /// The bookmark type that the current tab filters on. It is a public field, so changing it
        /// raises no property notification. It starts at 2, which matches the Personal tab the
        /// constructor selects.
        /// </summary>
        public int BookmarkTypeId;
        public bool IsRefreshing
        {
            get { return _IsRefreshing; }
            set { SetProperty(ref _IsRefreshing, value); }
        }

        public ICommand RefreshCommand { get; set; }
        /// <summary>
        /// Sets the starting state to the Personal tab with the list visible. The backing fields
        /// are written directly, so no change notifications fire before the view binds.
        /// </summary>
        public BookmarkViewModel()
        {
            BookmarkTypeId = 2;
            _personnalBtnTextColor = Color.FromHex("#3C97CE");
            _schoolBtnTextColor = Color.Gray;
            _noDataAvalaible = LocalizationResourceManager.Current["Common_NoDataAvailable"];
            _listIsVisible = true;
            _addButtonVisibleOrNot = true;

            RefreshCommand = new Command(RefreshAction);
            PersonalCommand = new Command(PersonalAction);
            SchoolCommand = new Command(SchoolAction);
            DetailsCommand = new Command<BookmarkDataModel>(x =>
            {
                OpenDetailsViewAction(x);
            });
        }

        /// <summary>
        /// Initial load: gets a token, then fetches the full bookmark list while the loader overlay
        /// shows. It always lands on the Personal tab, whatever tab was selected before.
        /// </summary>
        public async Task GetBookmarkData()
        {
            await Global.GetToken();
            DependencyService.Get<ILoaderInterface>().Show("");
            BookmarkData = await BookmarkListingDataAccess.CallAPIToGetBookmarkListing();
            DependencyService.Get<ILoaderInterface>().Hide();
            PersonalAction();
        }

        public ICommand PersonalCommand { get; set; }

        public ICommand SchoolCommand { get; set; }

        public ICommand DetailsCommand { get; set; }

        /// <summary>
        /// Holds the unfiltered result of the last API call, while BookmarkListData holds only the
        /// subset for the selected tab.
        /// </summary>
        private List<BookmarkDataModel> _bookmarkdata;
        public List<BookmarkDataModel> BookmarkData
        {
            get { return _bookmarkdata; }
            set { SetProperty(ref _bookmarkdata, value); }
        }

        private List<BookmarkDataModel> _bookmarkListData;
        public List<BookmarkDataModel> BookmarkListData
        {
            get { return _bookmarkListData; }
            set { SetProperty(ref _bookmarkListData, value); }
        }

        private Color _personnalBtnTextColor;
        private Color _schoolBtnTextColor;

        public Color PersonnalBtnColor
        {
            get { return _personnalBtnTextColor; }
            set { SetProperty(ref _personnalBtnTextColor, value); }
        }

        public Color SchoolBtnTextColor
        {
            get { return _schoolBtnTextColor; }
            set { SetProperty(ref _schoolBtnTextColor, value); }
        }

		#region Details View
		private string _bookmarkTitle;
        public string BookmarkTitle
        {
            get { return _bookmarkTitle; }
            set { SetProperty(ref _bookmarkTitle, value); }
        }

        private string _noDataAvalaible;
        public string NoDataAvalaible
        {
            get { return _noDataAvalaible; }
            set { SetProperty(ref _noDataAvalaible, value); }
        }

        private string _bookmarkDescription;
        public string BookmarkDescription
        {
            get { return _bookmarkDescription; }
            set { SetProperty(ref _bookmarkDescription, value); }
        }
		#endregion

		#region Listing View
		private bool _listIsVisible;
        public bool ListIsVisible
        {
            get { return _listIsVisible; }
            set { SetProperty(ref _listIsVisible, value); }
        }

        private bool _bookMarkListEmptyMessageVisible;
        public bool BookMarkListEmptyMessageVisible
        {
            get { return _bookMarkListEmptyMessageVisible; }
            set { SetProperty(ref _bookMarkListEmptyMessageVisible, value); }
        }

        private bool _addButtonVisibleOrNot;
        public bool AddButtonVisibleOrNot
        {
            get { return _addButtonVisibleOrNot; }
            set { SetProperty(ref _addButtonVisibleOrNot, value); }
        }
		#endregion

        /// <summary>
        /// Selects the Personal tab. For example, if BookmarkData holds items of type 1, 2 and 2,
        /// BookmarkListData gets the two type-2 items and the list is shown. If it holds only
        /// type-1 items, the filtered list is empty and the message shows instead. Any exception is
        /// logged, and the view keeps whatever state was set before the throw.
        /// </summary>
        public void PersonalAction()
        {
            try
            {
                AddButtonVisibleOrNot = true;
                SchoolBtnTextColor = Color.Gray;
                PersonnalBtnColor = Color.FromHex("#3C97CE");

                // When BookmarkData is null or empty, the list is cleared and the empty message is
                // shown.
                if (BookmarkData != null && BookmarkData.Count > 0)
                {
                    BookmarkTypeId = 2;
                    BookmarkListData = BookmarkData.Where(b => b.BookmarkTypeID.Equals(BookmarkTypeId)).ToList();
                    if (BookmarkListData != null && BookmarkListData.Count > 0)
                    {
                        ListIsVisible = true;
                        BookMarkListEmptyMessageVisible = false;
                    }
                    else
                    {
                        ListIsVisible = false;
                        BookMarkListEmptyMessageVisible = true;
                    }
                }
                else
                {
                    BookmarkListData = new List<BookmarkDataModel>();
                    ListIsVisible = false;
                    BookMarkListEmptyMessageVisible = true;
                }
            }
            catch(Exception exception)
            {
                Helpers.LoggerHelper.LogException(exception);
            }
        }

        /// <summary>
        /// Works like PersonalAction but for the School tab: it filters on type 1 and hides the add
        /// button, so the add button is offered only on the Personal tab.
        /// </summary>
        public void SchoolAction()
        {
            try
            {
                AddButtonVisibleOrNot = false;
                SchoolBtnTextColor = Color.FromHex("#3C97CE");
                PersonnalBtnColor = Color.Gray;

                if (BookmarkData != null && BookmarkData.Count > 0)
                {
                    BookmarkTypeId = 1;
                    BookmarkListData = BookmarkData.Where(b => b.BookmarkTypeID.Equals(BookmarkTypeId)).ToList();
                    if (BookmarkListData != null && BookmarkListData.Count > 0)
                    {
                        ListIsVisible = true;
                        BookMarkListEmptyMessageVisible = false;
                    }
                    else
                    {
                        ListIsVisible = false;
                        BookMarkListEmptyMessageVisible = true;
                    }
                }
                else
                {
                    BookmarkListData = new List<BookmarkDataModel>();
                    ListIsVisible = false;
                    BookMarkListEmptyMessageVisible = true;
                }
            }
            catch(Exception exception)
            {
                Helpers.LoggerHelper.LogException(exception);
            }
        }

        /// <summary>
        /// The command passes the tapped item here, and both fields are read from it directly, so
        /// dataModel must not be null.
        /// </summary>
        public void OpenDetailsViewAction(BookmarkDataModel dataModel)
        {
            BookmarkTitle = dataModel.BookMarkTitle;
            BookmarkDescription = dataModel.BookMarkDescription;
        }

        /// <summary>
        /// Reloads the data while the loader overlay shows, then rebuilds the tab that
        /// BookmarkTypeId points at. The finally block hides the loader even when the token or API
        /// call throws. In that case the exception propagates before the tab is rebuilt.
        /// </summary>
        public async Task reloadBookmarkData()
        {
            DependencyService.Get<ILoaderInterface>().Show("");
            try
            {
                await Global.GetToken();

                BookmarkData = await BookmarkListingDataAccess.CallAPIToGetBookmarkListing();
            }
            finally
            {
                DependencyService.Get<ILoaderInterface>().Hide();
            }

            // Any value other than 2 is treated as the School tab.
            if (BookmarkTypeId == 2)
            {
                PersonalAction();
            }
            else
            {
                SchoolAction();
            }
            DependencyService.Get<ILoaderInterface>().Hide();

        }

        /// <summary>
        /// Does the same fetch and tab rebuild as reloadBookmarkData but without the loader
        /// overlay, because the pull-to-refresh spinner driven by IsRefreshing shows progress.
        /// Exceptions propagate to RefreshAction.
        /// </summary>
        public async Task RefreshBookmarkList()
        {
            await Global.GetToken();

            BookmarkData = await BookmarkListingDataAccess.CallAPIToGetBookmarkListing();

            if (BookmarkTypeId == 2)
            {
                PersonalAction();
            }
            else
            {
                SchoolAction();
            }
        }

        /// <summary>
        /// This is async void for Command. If RefreshBookmarkList throws, the exception is logged
        /// and IsRefreshing is reset.
        /// </summary>
        public async void RefreshAction()
        {
            IsRefreshing = true;
            try
            {
                await RefreshBookmarkList();
            }
            catch (Exception exception)
            {
                Helpers.LoggerHelper.LogException(exception);
            }
            finally
            {
                IsRefreshing = false;
            }
        }
    }
}
