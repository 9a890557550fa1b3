/*
 * Loads news items for a list page. GetNewsList shows the loader, refreshes the token, fetches the
 * items and switches between the list and a "no data" label. If a stored news badge count is
 * positive, it also clears that badge on the server and in the navigation badge. RefreshCommand
 * runs RefreshAction, which sets IsRefreshing around RefreshNewsList. RefreshNewsList does the
 * same fetch and toggling, but without the loader or badge clearing. Failures in either path are
 * logged and the loader is hidden.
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
    public class NewsListPageViewModel : BaseViewModel
    {
        private bool _IsBackVisible;    
        private bool _IsRefreshing;
        private bool _listViewIsVisible = true;
        private bool _labelIsVisible;
        /// <summary>
        /// Preset to the no-data text so the label has content before the first load.
        /// </summary>
        private string _labelMessage = LocalizationResourceManager.Current["Common_NoDataAvailable"];
        private ObservableCollection<NewsDataModel> newsItems;

       


        public bool IsBackVisible
        {
            get { return _IsBackVisible; }
            set { this.SetProperty(ref this._IsBackVisible, value); }
        }

        /// <summary>
        /// Unlike the other properties, this setter assigns the value and raises the notification
        /// directly every time.
        /// </summary>
        public bool IsRefreshing {
            get { return _IsRefreshing; }
            set { _IsRefreshing = value; OnPropertyChanged("IsRefreshing"); }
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

        public ObservableCollection<NewsDataModel> NewsItems
        {
            get { return newsItems; }
            set { SetProperty(ref newsItems, value); }
        }
        #region Constructor
        public NewsListPageViewModel()
        {
            RefreshCommand = new Command(RefreshAction);
           
        }

        #endregion


        #region Methods
        /// <summary>
        /// GetNewsList
        /// </summary>
        public async Task GetNewsList()
        {
            try
            {
                DependencyService.Get<ILoaderInterface>().Show("");
                await Global.GetToken();

                NewsItems = await NewsDataAccess.CallAPIToGetNews();

                // If the data call returns null, reading Count throws, the catch runs, and the
                // previous visibility stays in place.
                if (NewsItems.Count == 0)
                {
                    LabelMessage = LocalizationResourceManager.Current["Common_NoDataAvailable"];
                    ListViewIsVisible = false;
                    LabelIsVisible = true;
                }
                else
                {
                    ListViewIsVisible = true;
                    LabelIsVisible = false;

                    // The stored badge is a string. For example, "3" converts to 3, which is above
                    // 0, so the badge is cleared. A non-numeric value throws FormatException,
                    // which lands in the catch and skips the Hide below.
                    if (!string.IsNullOrEmpty(SettingsHelper.NewsBadgeCount) && Convert.ToInt32(SettingsHelper.NewsBadgeCount) > 0)
                    {
                        // RemoveNews is async void and is not awaited, so the loader can hide
                        // before it finishes, and its failures only reach the console.
                        RemoveNews();
                    }
                }
                    
                DependencyService.Get<ILoaderInterface>().Hide();
            }
            catch (Exception ex)
            {
                LoggerHelper.LogException(ex);
                DependencyService.Get<ILoaderInterface>().Hide();
            }
        }


        public async Task RefreshNewsList()
        {
            try
            {
                await Global.GetToken();

                NewsItems = await NewsDataAccess.CallAPIToGetNews();

                if (NewsItems.Count == 0)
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

        /// <summary>
        /// RefreshNewsList catches its own exceptions, so IsRefreshing is always set back to false
        /// and the pull-to-refresh indicator stops.
        /// </summary>
        public async void RefreshAction()
        {
            IsRefreshing = true;
            await RefreshNewsList();
            IsRefreshing = false;
        }

        /// <summary>
        /// Asks the server to clear the news, and only when that returns true empties the stored
        /// badge and pushes the empty value to the navigation page badge. This requires
        /// Global.BaseNavePage, which login assigns.
        /// </summary>
        private async void RemoveNews()
        {
            try
            {
                var result = await new NewsDataAccess().RemoveNews();
                if (result)
                {
                    SettingsHelper.NewsBadgeCount = "";
                    Global.BaseNavePage.ViewModel.BadgeCount = SettingsHelper.NewsBadgeCount;
                }
            }
            catch (Exception exception)
            {

                Console.WriteLine(exception);
            }
        }
        #endregion
    }
}
