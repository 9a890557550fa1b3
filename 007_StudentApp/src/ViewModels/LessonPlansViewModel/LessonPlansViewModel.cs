/*
 * Loads the selected pupil's lesson plans into LessonItems through LessonDataAccess and switches
 * between the list and the no-data label. GetUserDetail has to run first: it copies the pupil id
 * from Global.SelectedUserDetailModel into Id, which every later load sends. The first load goes
 * through GetLessonList, which wraps it in the full-screen loader. A pull-to-refresh goes through
 * RefreshCommand and RefreshAction, which wrap it in the IsRefreshing flag. Both paths share
 * LoadLessons and so the same Id, LessonItems and visibility state.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using StudentApp.DataAccess;
using StudentApp.Helpers;
using StudentApp.Interfaces;
using StudentApp.Models;
using StudentApp.SupportingFiles;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;

namespace StudentApp.ViewModels.LessonPlansViewModel
{
    /// <summary>
    /// Backs the lesson plan list: loads the pupil's lesson plans with their progress and toggles
    /// the list or the no-data label.
    /// </summary>
    public class LessonPlansViewModel : BaseViewModel
    {
        private ObservableCollection<LessonListDataModel> _lessonItems;
        private bool _isRefreshing;
        private bool _listViewIsVisible = true;
        private bool _labelIsVisible;
        /// <summary>
        /// The localized text is read once, when the view model is built, so a later language
        /// change does not update it unless LabelMessage is set again.
        /// </summary>
        private string _labelMessage = LocalizationResourceManager.Current["Common_NoDataAvailable"];

        public LessonPlansViewModel()
        {
            RefreshCommand = new Command(RefreshAction);
        }

        public ICommand RefreshCommand { get; set; }

        /// <summary>
        /// Pupil id as text, set by GetUserDetail.
        /// </summary>
        public string Id { get; set; }

        public ObservableCollection<LessonListDataModel> LessonItems
        {
            get => _lessonItems;
            set => SetProperty(ref _lessonItems, value);
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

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

        public void GetUserDetail()
        {
            if (Global.SelectedUserDetailModel == null)
            {
                // With no pupil selected, Id keeps whatever value it had, which is null on a fresh
                // instance, and the next load still runs with it.
                return;
            }
            // An id of 0 counts as "not found": the alert is shown but Id is left unchanged, and
            // the alert is not awaited, so the method returns at once.
            if (Global.SelectedUserDetailModel.Id != 0)
            {
                Id = Global.SelectedUserDetailModel.Id.ToString();
            }
            else
            {
                var message = LocalizationResourceManager.Current["Common_DataNotFound"];
                var ok = LocalizationResourceManager.Current["Common_OK"];
                Application.Current.MainPage.DisplayAlert(" ", message, ok);
            }
        }

        public async Task GetLessonList()
        {
            // LoadLessons catches its own exceptions, so Hide is still reached when the token or
            // the lesson call fails.
            DependencyService.Get<ILoaderInterface>().Show("");
            await LoadLessons();
            DependencyService.Get<ILoaderInterface>().Hide();
        }

        public async void RefreshAction()
        {
            // The flag is cleared only after LoadLessons finishes, whether or not the load
            // succeeded.
            IsRefreshing = true;
            await LoadLessons();
            IsRefreshing = false;
        }

        /// <summary>
        /// A failed call leaves the list as it was and shows the no-data label only when it is
        /// empty.
        /// </summary>
        private async Task LoadLessons()
        {
            try
            {
                // The token is refreshed before every lesson call, on both the first load and each
                // refresh.
                await Global.GetToken();
                var lessons = await LessonDataAccess.CallAPIToGetLessonList(Id);
                if (lessons != null)
                {
                    LessonItems = lessons;
                }
                // Example: if the call returns an empty collection, hasLessons is false, so the
                // list is hidden and the label shown. If it returns null after an earlier load of
                // 3 items, the 3 stay and the list stays visible.
                bool hasLessons = LessonItems != null && LessonItems.Count > 0;
                ListViewIsVisible = hasLessons;
                LabelIsVisible = !hasLessons;
            }
            catch (Exception ex)
            {
                // An exception skips the visibility updates, so the list and label keep their
                // previous state.
                LoggerHelper.LogException(ex);
            }
        }
    }
}
