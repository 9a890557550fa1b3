/*
 * Loads report items for the selected user. GetUserDetail should run first: it copies
 * Global.SelectedUserDetailModel.Id into Id, which both loading methods pass to
 * CallAPIToGetReports. GetReportList shows the loader, refreshes the token, fetches the items and
 * switches between the list and a "reports not available" label. RefreshCommand runs
 * RefreshAction, which sets IsRefreshing around RefreshReportList. RefreshReportList repeats the
 * fetch without the loader. Errors in either path are logged and the loader is hidden.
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
    public class ReportListPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Backs Title, which only stores its value and raises a notification; nothing in this
        /// class assigns it.
        /// </summary>
        private string _title;

        private bool _IsRefreshing;
        private bool _listViewIsVisible = true;
        private bool _labelIsVisible;
        /// <summary>
        /// Preset to the reports-not-available text so the label has content before the first load.
        /// </summary>
        private string _labelMessage = LocalizationResourceManager.Current["Common_ReportsNotAvailable"];
        /// <summary>
        /// String form of the selected user's Id. It stays null until GetUserDetail finds a
        /// non-zero Id.
        /// </summary>
        private string _id;

        private ObservableCollection<ReportDataModel> reportItems;


        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }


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
        
        public ObservableCollection<ReportDataModel> ReportItems
        {
            get { return reportItems; }
            set { SetProperty(ref reportItems, value); }
        }
        #region Constructor
        public ReportListPageViewModel()
        {
            RefreshCommand = new Command(RefreshAction);
        }

        #endregion


        #region Methods

        /// <summary>
        /// GetReportList
        /// </summary>
        public async Task GetReportList()
        {
            try
            {
                DependencyService.Get<ILoaderInterface>().Show("");
                await Global.GetToken();

                ReportItems = await ReportDataAccess.CallAPIToGetReports(Id);

                // A null result throws on Count, goes to the catch, and leaves the list and label
                // visibility as they were.
                if (ReportItems.Count == 0)
                {
                    LabelMessage = LocalizationResourceManager.Current["Common_ReportsNotAvailable"];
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
        /// GetUserDetail
        /// </summary>
        public void GetUserDetail()
        {
            // With no selected user the method returns and Id keeps its earlier value. For
            // example, Id 7 becomes "7", and Id 0 shows a not-found alert instead.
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
                // The alert is not awaited, so the method returns while the dialog is still
                // showing.
                Application.Current.MainPage.DisplayAlert(" ", notFound, ok);
                return;
            }
        }


        /// <summary>
        /// RefreshReportList catches its own exceptions, so IsRefreshing always goes back to false
        /// and the refresh spinner stops.
        /// </summary>
        public async void RefreshAction()
        {
            IsRefreshing = true;
            await RefreshReportList();
            IsRefreshing = false;
        }
        /// <summary>
        /// Same fetch as GetReportList but without showing the loader, since the refresh indicator
        /// covers it. The catch still hides the loader.
        /// </summary>
        public async Task RefreshReportList()
        {
            try
            {
                await Global.GetToken();

                ReportItems = await ReportDataAccess.CallAPIToGetReports(Id);

                if (ReportItems.Count == 0)
                {
                    LabelMessage = LocalizationResourceManager.Current["Common_ReportsNotAvailable"];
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
