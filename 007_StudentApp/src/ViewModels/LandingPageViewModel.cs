using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using StudentApp.DataAccess;
using StudentApp.Helpers;
using StudentApp.Interfaces;
using StudentApp.Models;
using StudentApp.SupportingFiles;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;

namespace StudentApp.ViewModels
{
    /// <summary>
    /// Backs the dashboard: the signed-in pupil, the school's portal settings and one tile per
    /// module. The service's mobile dashboard sends each tile by Name (Attendance, Exams,
    /// Behaviour, Subjects, Timetable, Reports, ExamTimetable, Forum, Events, Messages, Clubs,
    /// RecentActivity, Homework, News, Bookmarks) with its title, its switch and its figures; a
    /// tile that is missing or switched off is hidden.
    /// </summary>
    public class LandingPageViewModel : BaseViewModel
    {
        private ObservableCollection<DashboardDataModel> _items = new ObservableCollection<DashboardDataModel>();
        private bool _refreshIsVisible = true;
        private bool _uiIsVisible;
        private bool _isLessonPlanVisible;
        private string _userName;
        private string _schoolName;

        public ICommand RefreshCommand { get; set; }

        public LandingPageViewModel()
        {
            Title = LocalizationResourceManager.Current["StudentPortalPageTitle"];
            RefreshCommand = new Command(RefreshAction);
        }

        #region Page state

        public bool RefreshIsVisible
        {
            get => _refreshIsVisible;
            set => SetProperty(ref _refreshIsVisible, value);
        }

        public bool UiIsVisible
        {
            get => _uiIsVisible;
            set => SetProperty(ref _uiIsVisible, value);
        }

        public string UserName
        {
            get => _userName;
            set => SetProperty(ref _userName, value);
        }

        public string SchoolName
        {
            get => _schoolName;
            set => SetProperty(ref _schoolName, value);
        }

        /// <summary>
        /// Follows the school's VLELessonPlanModuleEnabled setting rather than a dashboard tile.
        /// </summary>
        public bool IsLessonPlanVisible
        {
            get => _isLessonPlanVisible;
            set => SetProperty(ref _isLessonPlanVisible, value);
        }

        #endregion

        #region Tiles

        public string AttendanceTitle => TitleOf("Attendance");
        public string ExamsTitle => TitleOf("Exams");
        public string BehaviourTitle => TitleOf("Behaviour");
        public string SubjectsTitle => TitleOf("Subjects");
        public string TimetableTitle => TitleOf("Timetable");
        public string ReportsTitle => TitleOf("Reports");
        public string ExamTimetableTitle => TitleOf("ExamTimetable");
        public string ForumTitle => TitleOf("Forum");
        public string EventsTitle => TitleOf("Events");
        public string MessagesTitle => TitleOf("Messages");
        public string ClubsTitle => TitleOf("Clubs");
        public string ActivityTitle => TitleOf("RecentActivity");

        public bool IsAttendanceVisible => IsTileEnabled("Attendance");
        public bool IsExamsVisible => IsTileEnabled("Exams");
        public bool IsBehaviourVisible => IsTileEnabled("Behaviour");
        public bool IsSubjectsVisible => IsTileEnabled("Subjects");
        public bool IsTimetableVisible => IsTileEnabled("Timetable");
        public bool IsReportsVisible => IsTileEnabled("Reports");
        public bool IsExamTimetableVisible => IsTileEnabled("ExamTimetable");
        public bool IsForumVisible => IsTileEnabled("Forum");
        public bool IsEventsVisible => IsTileEnabled("Events");
        public bool IsMessagesVisible => IsTileEnabled("Messages");
        public bool IsClubsVisible => IsTileEnabled("Clubs");
        public bool IsActivityVisible => IsTileEnabled("RecentActivity");

        /// <summary>
        /// The present percentage as of today, e.g. "96% As of 12/05/2024".
        /// </summary>
        public string AttendanceDetail
        {
            get
            {
                var data = Tile("Attendance")?.Data;
                if (data == null || string.IsNullOrEmpty(data.PresentPercentage))
                {
                    return "";
                }
                return data.PresentPercentage + "% " + LocalizationResourceManager.Current["LandingPageViewModel_AsOfDate"] + " " + DateTime.Now.ToString("dd/MM/yyyy");
            }
        }

        public string LastAbsenceDetail
        {
            get
            {
                var data = Tile("Attendance")?.Data;
                if (data == null || string.IsNullOrEmpty(data.LastAbsenceDate))
                {
                    return LocalizationResourceManager.Current["LandingPageViewModel_NoAbsence"];
                }
                return JoinNonEmpty(" ", LocalizationResourceManager.Current["LandingPageViewModel_LastAbsenceOn"], data.LastAbsenceDate, data.LastAbsencePeriod);
            }
        }

        /// <summary>
        /// Today's next timetabled session: its time, its group and its member of staff.
        /// </summary>
        public string TimetableDetail
        {
            get
            {
                var data = Tile("Timetable")?.Data;
                if (data == null || string.IsNullOrEmpty(data.Group))
                {
                    return LocalizationResourceManager.Current["LandingPageViewModel_NoTimetabledSession"];
                }
                return LocalizationResourceManager.Current["LandingPageViewModel_TimetableDescription"] + ": " + JoinNonEmpty(" | ", data.Time, data.Group, data.Staff);
            }
        }

        private static string JoinNonEmpty(string separator, params string[] parts)
        {
            return string.Join(separator, parts.Where(p => !string.IsNullOrEmpty(p)));
        }

        private DashboardDataModel Tile(string name)
        {
            return _items.FirstOrDefault(i => string.Equals(i.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        private string TitleOf(string name)
        {
            var tile = Tile(name);
            if (tile == null || string.IsNullOrEmpty(tile.Title))
            {
                return name;
            }
            return tile.Title;
        }

        private bool IsTileEnabled(string name)
        {
            var tile = Tile(name);
            return tile != null && tile.IsEnabled;
        }

        #endregion

        #region Loading

        public Task GetUserDetail()
        {
            var user = Global.SelectedUserDetailModel;
            if (user != null)
            {
                UserName = user.FullName;
                SchoolName = Global.CurrentUserSchoolDetailModel?.SchoolName ?? user.SchoolName;
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Loads the school's portal settings into Global.studentConfigurationDataModel, which the
        /// exam timetable and behaviour pages read. A failed call keeps the previous settings.
        /// </summary>
        public async Task GetStudentConfiguration()
        {
            try
            {
                var configuration = await StudentConfigurationDataAccess.CallAPIStudentConfiguration();
                if (configuration == null)
                {
                    return;
                }
                Global.studentConfigurationDataModel = configuration;
                IsLessonPlanVisible = IsOn(configuration.VLELessonPlanModuleEnabled);
                Title = string.IsNullOrEmpty(configuration.VLEStudentPortalPageTitle) ? LocalizationResourceManager.Current["StudentPortalPageTitle"] : configuration.VLEStudentPortalPageTitle;
            }
            catch (Exception ex)
            {
                LoggerHelper.LogException(ex);
            }
        }

        /// <summary>
        /// Loads the tiles. The homework, news and bookmark tiles also switch those tabs' pages on
        /// or off, and the homework and news counts become the tab badges. A failed call keeps the
        /// tiles already shown.
        /// </summary>
        public async Task GetItemList()
        {
            try
            {
                var items = await LandingPageDataAccess.CallAPIToGetDashboard();
                if (items == null)
                {
                    return;
                }
                _items = items;

                SettingsHelper.IsHomeworkEnabled = IsTileEnabled("Homework");
                SettingsHelper.IsNewsEnabled = IsTileEnabled("News");
                SettingsHelper.IsBookmarkEnabled = IsTileEnabled("Bookmarks");
                SettingsHelper.HomeworkBadgeCount = BadgeOf("Homework");
                SettingsHelper.NewsBadgeCount = BadgeOf("News");
                if (Global.BaseNavePage != null)
                {
                    Global.BaseNavePage.ViewModel.HomeworkBadgeCount = SettingsHelper.HomeworkBadgeCount;
                    Global.BaseNavePage.ViewModel.BadgeCount = SettingsHelper.NewsBadgeCount;
                }

                // An empty name tells the bindings that every tile property has changed.
                OnPropertyChanged(string.Empty);
            }
            catch (Exception ex)
            {
                LoggerHelper.LogException(ex);
            }
        }

        /// <summary>
        /// A tile's count as badge text; no tile, a switched-off tile or a count of 0 gives "".
        /// </summary>
        private string BadgeOf(string name)
        {
            var tile = Tile(name);
            if (tile == null || !tile.IsEnabled || tile.Data == null || tile.Data.Count <= 0)
            {
                return "";
            }
            return tile.Data.Count.ToString(CultureInfo.InvariantCulture);
        }

        private static bool IsOn(string setting)
        {
            return bool.TryParse(setting, out bool value) ? value : setting == "1";
        }

        /// <summary>
        /// The refresh button reloads under a fresh token, with the loader shown meanwhile.
        /// </summary>
        public async void RefreshAction()
        {
            try
            {
                DependencyService.Get<ILoaderInterface>().Show("");
                await Global.GetToken();
                await GetUserDetail();
                await GetStudentConfiguration();
                await GetItemList();
                DependencyService.Get<ILoaderInterface>().Hide();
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
