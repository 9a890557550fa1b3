/*
 * Loads recent activity for the selected user. GetUserDetail should run first: it copies
 * Global.SelectedUserDetailModel.Id into Id, which both loading methods pass to
 * CallAPIToGetActivity. GetAcitvityList and GetRefreshAcitvityList both refresh the token, fetch
 * the items and switch between the list and the no-data label. Only GetAcitvityList shows the
 * loader. RefreshCommand wraps the refresh in IsRefreshing.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using StudentApp.DataAccess;
using StudentApp.Interfaces;
using StudentApp.Models;
using StudentApp.SupportingFiles;
using Xamarin.Forms;
using StudentApp.Helpers;
using Xamarin.CommunityToolkit.Helpers;

namespace StudentApp.ViewModels
{
    public class RecentActivityPageViewModel : BaseViewModel
    {
        private bool _IsRefreshing;
        private bool _listViewIsVisible = true;
        private bool _labelIsVisible;
        /// <summary>
        /// String form of the selected user's Id. It stays null until GetUserDetail finds a
        /// non-zero Id.
        /// </summary>
        private string _id;
        private string _labelMessage = LocalizationResourceManager.Current["Common_NoDataAvailable"];

        private ObservableCollection<RecentActivityDataModel> activityItems;



        public bool IsRefreshing
        {
            get { return _IsRefreshing; }
            set { this.SetProperty(ref this._IsRefreshing, value); }
        }

        public ICommand RefreshCommand { get; set; }

        public bool ListViewIsVisible
        {
            get => _listViewIsVisible;
            set => SetProperty(ref _listViewIsVisible, value);
        }
        public bool LabelIsVisible
        {
            get => _labelIsVisible;
            set => SetProperty(ref _labelIsVisible, value);
        }
        public string LabelMessage
        {
            get => _labelMessage;
            set => SetProperty(ref _labelMessage, value);
        }

        public string Id
        {
            get => _id;
            set => SetProperty(ref _id, value);
        }

        public ObservableCollection<RecentActivityDataModel> ActivityItems
        {
            get { return activityItems; }
            set { SetProperty(ref activityItems, value); }
        }
        #region Constructor
        public RecentActivityPageViewModel()
        {
            RefreshCommand = new Command(RefreshAction);
        }

        #endregion


        #region Methods

        /// <summary>
        /// Shows the loader for the whole fetch and hides it on both the success and the exception
        /// path.
        /// </summary>
        public async Task GetAcitvityList()
        {
            try
            {
                DependencyService.Get<ILoaderInterface>().Show("");
                await Global.GetToken();

                ActivityItems = await RecentActivityDataAccess.CallAPIToGetActivity(Id);

                // A null result throws here, is logged in the catch, and leaves the visibility
                // flags unchanged.
                if (ActivityItems.Count == 0)
                {
                    LabelMessage = LocalizationResourceManager.Current["Common_NoDataAvailable"];
                    ListViewIsVisible = false;
                    LabelIsVisible = true;
                }
                else
                {
                    ListViewIsVisible = true;
                    LabelIsVisible = false;
                }

                DependencyService.Get<ILoaderInterface>().Hide();
            }
            catch (Exception ex)
            {
                LoggerHelper.LogException(ex);
                DependencyService.Get<ILoaderInterface>().Hide();
            }
        }

        /// <summary>
        /// Copies the selected user's Id into Id. For example, Id 42 becomes "42". With no selected
        /// user it returns silently; with Id 0 it shows a not-found alert and leaves Id unchanged.
        /// </summary>
        public void GetUserDetail()
        {
            if (Global.SelectedUserDetailModel == null)
                return;

            if (Global.SelectedUserDetailModel.Id != 0)
            {
                Id = Global.SelectedUserDetailModel.Id.ToString();
            }
            else
            {
                string notFound = LocalizationResourceManager.Current["Common_DataNotFound"];
                string ok = LocalizationResourceManager.Current["Common_OK"];
                // The alert is not awaited, so the method returns while the dialog is still open.
                Application.Current.MainPage.DisplayAlert(" ", notFound, ok);
                return;
            }
        }


        /// <summary>
        /// GetRefreshAcitvityList catches its own exceptions, so IsRefreshing always returns to
        /// false.
        /// </summary>
        public async void RefreshAction()
        {
            IsRefreshing = true;
            await GetRefreshAcitvityList();
            IsRefreshing = false;
        }
        /// <summary>
        /// Same fetch as GetAcitvityList but without showing the loader, since the refresh
        /// indicator covers it. The catch still hides the loader.
        /// </summary>
        public async Task GetRefreshAcitvityList()
        {
            try
            {
                await Global.GetToken();

                ActivityItems = await RecentActivityDataAccess.CallAPIToGetActivity(Id);

                if (ActivityItems.Count == 0)
                {
                    LabelMessage = LocalizationResourceManager.Current["Common_NoDataAvailable"];
                    ListViewIsVisible = false;
                    LabelIsVisible = true;
                }
                else
                {
                    ListViewIsVisible = true;
                    LabelIsVisible = false;
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.LogException(ex);
                DependencyService.Get<ILoaderInterface>().Hide();
            }
        }
        #endregion
    }
}
