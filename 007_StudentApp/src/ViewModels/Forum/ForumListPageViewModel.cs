/*
 * Loads the forum list for the selected user and switches between the list and an empty-data
 * label. GetUserDetail fills the string Id from the selected user, and both loaders pass it to the
 * forum API. GetForumList shows the loader overlay around the fetch. RefreshCommand runs
 * RefreshAction, which toggles IsRefreshing around GetRefreshedForumList. Items are kept in the
 * order the API returns them; no sorting is applied.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Serilog;
using StudentApp.DataAccess;
using StudentApp.Helpers;
using StudentApp.Interfaces;
using StudentApp.Models;
using StudentApp.SupportingFiles;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace StudentApp.ViewModels.Forum
{
    [Preserve(AllMembers = true)]
    public class ForumListPageViewModel : BaseViewModel
    {
        /// <summary>
        /// True only while RefreshAction is awaiting the refreshed list.
        /// </summary>
        private bool _IsRefreshing;
        public bool IsRefreshing
        {
            get { return _IsRefreshing; }
            set
            {
                SetProperty(ref _IsRefreshing, value);
            }
        }

        public ICommand RefreshCommand { get; set; }

        public ForumListPageViewModel()
        {
            RefreshCommand = new Command(RefreshAction);
        }

        /// <summary>
        /// Starts true, with LabelIsVisible false, so the list is shown before the first load
        /// finishes.
        /// </summary>
        private bool _listViewIsVisible = true;
        public bool ListViewIsVisible
        {
            get { return _listViewIsVisible; }
            set { SetProperty(ref _listViewIsVisible, value); }
        }

        private bool _labelIsVisible = false;
        public bool LabelIsVisible
        {
            get { return _labelIsVisible; }
            set { SetProperty(ref _labelIsVisible, value); }
        }

        private string _labelMessage = LocalizationResourceManager.Current["Common_NoDataAvailable"];
        public string LabelMessage
        {
            get { return _labelMessage; }
            set { SetProperty(ref _labelMessage, value); }
        }

        /// <summary>
        /// Holds the user id as text and stays null until GetUserDetail finds a non-zero id.
        /// </summary>
        private string _id;
        public string Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }

        private ObservableCollection<ForumListDataModel> forumItems;
        public ObservableCollection<ForumListDataModel> ForumItems
        {
            get { return forumItems; }
            set { SetProperty(ref forumItems, value); }
        }

        public async Task GetForumList()
        {
            try
            {
                DependencyService.Get<ILoaderInterface>().Show("");
                // If the token request, the API call or the Count check throws, for example on a
                // null result, the catch logs the error and hides the loader. The visibility flags
                // then keep their previous values.
                await Global.GetToken();
                ForumItems = await ForumDataAccess.CallAPIToGetForum(Id);
                // Exactly one of the list and the empty label is made visible.
                if (ForumItems.Count == 0)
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

        public void GetUserDetail()
        {

            if (Global.SelectedUserDetailModel != null)
            {
                // A zero id shows a "data not found" alert without awaiting it and leaves Id
                // unchanged. A null selected user is ignored.
                if (Global.SelectedUserDetailModel.Id != 0)
                {
                    Id = Global.SelectedUserDetailModel.Id.ToString();
                }
                else
                {
                    var error = LocalizationResourceManager.Current["Common_DataNotFound"];
                    var welcomeMessage = LocalizationResourceManager.Current["Common_OK"];
                    Application.Current.MainPage.DisplayAlert(" ", error, welcomeMessage);
                }
            }
        }

        /// <summary>
        /// This is async void so Command can call it. The awaited method catches its own errors, so
        /// IsRefreshing is always reset to false.
        /// </summary>
        public async void RefreshAction()
        {
            IsRefreshing = true;
            await GetRefreshedForumList();
            IsRefreshing = false;
        }

        public async Task GetRefreshedForumList()
        {
            try
            {
                // Same as GetForumList, minus the loader overlay.
                await Global.GetToken();
                ForumItems = await ForumDataAccess.CallAPIToGetForum(Id);
                if (ForumItems.Count == 0)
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

    }

}
