/*
 * Backs a subject list screen for one user. GetUserDetail copies the selected user's Id from
 * Global, then GetSubjectList fetches that user's subjects and shows either the list or a no-data
 * label. Pull-to-refresh reruns the same fetch without the loader. SubjectListViewModel is a plain
 * per-subject record whose properties raise no change notifications.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;

using StudentApp.SupportingFiles;
using StudentApp.Interfaces;
using StudentApp.Models;
using StudentApp.DataAccess;

namespace StudentApp.ViewModels
{
    public class SubjectListPageViewModel : BaseViewModel
    {
        private bool _listViewIsVisible = true;
        private string _title;
        private bool _IsRefreshing;
        private bool _labelIsVisible = false;
        /// <summary>
        /// Resolved from the current culture at construction, and rewritten with the same key
        /// whenever a result comes back empty.
        /// </summary>
        private string _labelMessage = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_NoDataAvailable"];
        /// <summary>
        /// Holds the user ID sent to CallAPIToGetSubjects. Only GetUserDetail or an outside caller
        /// sets it, so it stays null until one of them runs.
        /// </summary>
        private string _id;

        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                SetProperty(ref _title, value);
            }
        }

        public bool IsRefreshing
        {
            get
            {
                return _IsRefreshing;
            }
            set
            {
                SetProperty(ref _IsRefreshing, value);
            }
        }

        public ICommand RefreshCommand { get; set; }

        public bool ListViewIsVisible
        {
            get
            {
                return _listViewIsVisible;
            }
            set
            {
                SetProperty(ref _listViewIsVisible, value);
            }
        }
        public bool LabelIsVisible
        {
            get
            {
                return _labelIsVisible;
            }
            set
            {
                SetProperty(ref _labelIsVisible, value);
            }
        }
        public string LabelMessage
        {
            get
            {
                return _labelMessage;
            }
            set
            {
                SetProperty(ref _labelMessage, value);
            }
        }

        public string Id
        {
            get
            {
                return _id;
            }
            set
            {
                SetProperty(ref _id, value);
            }
        }

        ObservableCollection<Models.SubjectDataModel> subjectItems;
        public ObservableCollection<Models.SubjectDataModel> SubjectItems
        {
            get
            {
                return subjectItems;
            }
            set
            {
                SetProperty(ref subjectItems, value);
            }
        }


        public SubjectListPageViewModel()
        {
            RefreshCommand = new Command(RefreshAction);
        }

        /// <summary>
        /// Shows the loader, refreshes the token, then replaces SubjectItems with the API result
        /// for Id. Zero items hides the list and shows the no-data message. Any exception,
        /// including one thrown while reading Count, is logged, and the loader is hidden on both
        /// paths.
        /// </summary>
        public async Task GetSubjectList()
        {
            try
            {
                DependencyService.Get<ILoaderInterface>().Show("");
                await Global.GetToken();
                SubjectItems = await SubjectDataAccess.CallAPIToGetSubjects(Id);
                if (SubjectItems.Count == 0)
                {
                    LabelMessage = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_NoDataAvailable"];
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
                Helpers.LoggerHelper.LogException(ex);
                DependencyService.Get<ILoaderInterface>().Hide();
            }
        }


        /// <summary>
        /// Reads the globally selected user. A null model does nothing. An Id of 0 shows a
        /// not-found alert and leaves Id unchanged. Any other Id is stored as its string form, so
        /// 42 becomes "42".
        /// </summary>
        public void GetUserDetail()
        {
            if (Global.SelectedUserDetailModel != null)
            {
                if (Global.SelectedUserDetailModel.Id != 0)
                {
                    Id = Convert.ToString(Global.SelectedUserDetailModel.Id);
                }
                else
                {
                   
                        string alertMessage = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_DataNotFound"];
                        string alertCancel = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_OK"];
                        // DisplayAlert is not awaited, so this method returns before the alert
                        // closes.
                        Application.Current.MainPage.DisplayAlert(" ", alertMessage, alertCancel);
                }
            }
        }

        /// <summary>
        /// Runs the same call and empty-state logic as GetSubjectList but never shows the loader;
        /// its catch still hides it.
        /// </summary>
        public async Task GetRefreshSubjectList()
        {
            try
            {

                await Global.GetToken();
                SubjectItems = await SubjectDataAccess.CallAPIToGetSubjects(Id);
                if (SubjectItems.Count == 0)
                {
                    LabelMessage = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_NoDataAvailable"];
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
                Helpers.LoggerHelper.LogException(ex);
                DependencyService.Get<ILoaderInterface>().Hide();
            }
        }
        /// <summary>
        /// There is no try here. GetRefreshSubjectList catches its own exceptions, so IsRefreshing
        /// returns to false even after a failed refresh.
        /// </summary>
        public async void RefreshAction()
        {
            IsRefreshing = true;
            await GetRefreshSubjectList();
            IsRefreshing = false;
        }
    }
    /// <summary>
    /// Plain data holder for one subject. Its auto-properties bypass SetProperty, so bound views
    /// are not notified when these values change after binding.
    /// </summary>
    public class SubjectListViewModel : BaseViewModel
    {

        public int SubjectId { get; set; }
        public string SubjectName { get; set; }
        public int ClassId { get; set; }
        public string ClassName { get; set; }
        public int TeacherId { get; set; }
        public string SourceId { get; set; }
        public string AttendancePercentage { get; set; }
        public object SpaceId { get; set; }
        public string TeacherName { get; set; }
    }
}
