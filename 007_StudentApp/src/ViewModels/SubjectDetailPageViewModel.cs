/*
 * Drives a subject detail screen: it copies the chosen subject's name, class, teacher and
 * attendance into bindable properties, then fetches one week's timetable for either the subject's
 * class or its teacher. The constructor fixes a Monday-to-Sunday date range and starts in class
 * mode, with Type "3" and ClassId. The two button commands switch Type and SchoolOrTeacherID, then
 * refetch, and IsBusy guards them against overlapping taps. A fetch groups the returned rows by
 * DayOfDate into StudentAndTeacherTimeTable lists bound as TimeTableData, then shows either that
 * list or an empty-message label. InitialLoad loads at most once per instance, and pull-to-refresh
 * reruns a lighter fetch that shows no loader and does not relabel text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Plugin.Connectivity;
using Serilog;
using StudentApp.DataAccess;
using StudentApp.Helpers;
using StudentApp.Interfaces;
using StudentApp.Models;
using StudentApp.SupportingFiles;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;

namespace StudentApp.ViewModels
{
    public class SubjectDetailPageViewModel : BaseViewModel
    {
        #region Constructor

        /// <summary>
        /// All assignments run in order inside one try block, so if one throws, every assignment
        /// after it is skipped and those properties and commands stay unset.
        /// </summary>
        public SubjectDetailPageViewModel(Models.SubjectDataModel selectedItem)
        {
            try
            {
                RefreshCommand = new Command(RefreshAction);
                // DayOfWeek counts Sunday as 0, so diffDays is the number of days back to Monday.
                // On Wednesday (3) it is 2, so the start is the Monday two days earlier. On Sunday
                // it is -1, so AddDays(1) moves the start forward to the next day.
                var diffDays = ((int)DateTime.Now.DayOfWeek) - 1;
                var weekStartDate = DateTime.Now.AddDays(-diffDays);
                // Both dates go to the API as yyyy-MM-dd strings, and the end is always six days
                // after the start.
                StartDate = weekStartDate.ToString("yyyy-MM-dd");
                var weekEndDate = weekStartDate.AddDays(6);
                EndDate = weekEndDate.ToString("yyyy-MM-dd");
                SchoolOrTeacherID = selectedItem.ClassId.ToString();
                SelectedSubjectItems = selectedItem;
                SubjetName = selectedItem.SubjectName;
                AttendancePercentage = selectedItem.AttendancePercentage;
                ClassName = selectedItem.ClassName;
                TeacherName = selectedItem.TeacherN;
                ClassButtonCommand = new Command(GetSchoolTimeTable);
                TeacherButtonCommand = new Command(GetTeacherTimeTableAsync);
            }
            catch (Exception)
            {
            }
        }

        #endregion


        #region Property declaration

        /// <summary>
        /// Starts as "3", which pairs with the ClassId the constructor puts in SchoolOrTeacherID.
        /// The empty-result branches treat "3" as class mode and any other value as teacher mode.
        /// </summary>
        private string _Type = "3";
        private string _startDate = "";
        private string _endDate = "";
        private string _schoolOrTeacherID;
        public string classAndStudentID = "";
        /// <summary>
        /// The initial button styling matches class mode: the class button uses the hex accent
        /// colour and the teacher button is gray. Both buttons stay bold in either mode.
        /// </summary>
        private FontAttributes _classButtonTextFont = FontAttributes.Bold;
        private FontAttributes _teacherButtonTextFont = FontAttributes.Bold;
        private Color _classButtonTextColor = Color.FromHex("#3C97CE");
        private Color _teacherButtonTextColor = Color.Gray;
        private bool _listViewIsVisible = true;
        private bool _labelIsVisible = false;
        /// <summary>
        /// Resolved once from the current culture when the instance is built; the fetch methods
        /// overwrite it when a result comes back empty.
        /// </summary>
        private string _labelMessage = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_ClassTimetableNotAvailable"];
        private string _subjetName;
        private string _className;
        private string _attendancePercentage;
        private string _teacherName;
        #endregion


        #region Observable Property
        private bool _IsRefreshing;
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
        public ICommand ClassButtonCommand { get; set; }
        public ICommand TeacherButtonCommand { get; set; }

        /// <summary>
        /// Holds the latest API response. Rows in its Table are edited in place before they are
        /// grouped into TimeTableData.
        /// </summary>
        SubjectDetailsDataModel _subjectDetails;
        public SubjectDetailsDataModel SubjectDetails
        {
            get
            {
                return _subjectDetails;
            }
            set
            {
                SetProperty(ref _subjectDetails, value);
            }
        }
        /// <summary>
        /// Holds one StudentAndTeacherTimeTable per distinct DayOfDate, each listing that day's
        /// rows with Heading set to the date. Every fetch replaces the whole list rather than
        /// editing it.
        /// </summary>
        List<StudentAndTeacherTimeTable> _timetabledata;
        public List<StudentAndTeacherTimeTable> TimeTableData
        {
            get
            {
                return _timetabledata;
            }
            set
            {
                SetProperty(ref _timetabledata, value);
            }
        }
        #endregion

        #region on view load
        /// <summary>
        /// Set after the first InitialLoad. GetStudentAndTeacherTimetable catches its own
        /// exceptions, so this becomes true even when that first fetch failed, and later
        /// InitialLoad calls then do nothing.
        /// </summary>
        bool isLoadCompleted;
        /// <summary>
        /// async void, so a page can call it without awaiting. Unlike the button commands, this
        /// path does not check connectivity before fetching.
        /// </summary>
        public async void InitialLoad()
        {
            try
            {
                if(!isLoadCompleted)
                {
                    await GetStudentAndTeacherTimetable();
                    isLoadCompleted = true;
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        /// <summary>
        /// The subject passed to the constructor. The button commands read ClassId and TeacherId
        /// from it each time the mode switches.
        /// </summary>
        public Models.SubjectDataModel SelectedSubjectItems { get; set; }
        public string Type
        {
            get
            {
                return _Type;
            }
            set
            {
                SetProperty(ref _Type, value);
            }
        }
        public string StartDate
        {
            get
            {
                return _startDate;
            }
            set
            {
                SetProperty(ref _startDate, value);
            }
        }
        public string EndDate
        {
            get
            {
                return _endDate;
            }
            set
            {
                SetProperty(ref _endDate, value);
            }
        }
        public string SchoolOrTeacherID
        {
            get
            {
                return _schoolOrTeacherID;
            }
            set
            {
                SetProperty(ref _schoolOrTeacherID, value);
            }
        }
        public FontAttributes ClassButtonTextFont
        {
            get
            {
                return _classButtonTextFont;
            }
            set
            {
                SetProperty(ref _classButtonTextFont, value);
            }
        }
        public FontAttributes TeacherButtonTextFont
        {
            get
            {
                return _teacherButtonTextFont;
            }
            set
            {
                SetProperty(ref _teacherButtonTextFont, value);
            }
        }
        public Color ClassButtonTextColor
        {
            get
            {
                return _classButtonTextColor;
            }
            set
            {
                SetProperty(ref _classButtonTextColor, value);
            }
        }
        public Color TeacherButtonTextColor
        {
            get
            {
                return _teacherButtonTextColor;
            }
            set
            {
                SetProperty(ref _teacherButtonTextColor, value);
            }
        }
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
        public string SubjetName
        {
            get
            {
                return _subjetName;
            }
            set
            {
                SetProperty(ref _subjetName, value);
            }
        }
        public string ClassName
        {
            get
            {
                return _className;
            }
            set
            {
                SetProperty(ref _className, value);
            }
        }
        public string AttendancePercentage
        {
            get
            {
                return _attendancePercentage;
            }
            set
            {
                SetProperty(ref _attendancePercentage, value);
            }
        }
        public string TeacherName
        {
            get
            {
                return _teacherName;
            }
            set
            {
                SetProperty(ref _teacherName, value);
            }
        }

        #region Button function

        /// <summary>
        /// Switches to class mode and refetches. While IsBusy is set, a second tap returns at once.
        /// IsBusy is cleared after the fetch, after the offline alert is queued, or in the catch.
        /// </summary>
        public async void GetSchoolTimeTable()
        {
            try
            {
                if (IsBusy) return;
                IsBusy = true;
                Type = "3";
                SchoolOrTeacherID = SelectedSubjectItems.ClassId.ToString();
                // The mode, ID and highlight change before the connectivity check. Offline, the
                // class button is highlighted while the previous timetable stays bound.
                ClassButtonTextColor = Color.FromHex("#3C97CE");
                TeacherButtonTextFont = FontAttributes.Bold;
                ClassButtonTextFont = FontAttributes.Bold;
                TeacherButtonTextColor = Color.Gray;
                // When offline, the alert is queued on the main thread and not awaited, so IsBusy
                // drops before the user dismisses it.
                if (CrossConnectivity.Current.IsConnected)
                {
                    await GetStudentAndTeacherTimetable();
                }
                else
                {
                    string alertMessage = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_NoInternetConnection"];
                    string alertCancel = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_OK"];
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await Application.Current.MainPage.DisplayAlert("", alertMessage, alertCancel);
                    });
                }
                IsBusy = false;
            }
            catch (Exception ex)
            {
                IsBusy = false;
            }
        }
        /// <summary>
        /// Mirrors GetSchoolTimeTable for teacher mode: it sets Type "2", uses TeacherId and
        /// highlights the teacher button instead.
        /// </summary>
        public async void GetTeacherTimeTableAsync()
        {
            try
            {
                if (IsBusy) return;
                IsBusy = true;
                Type = "2";
                SchoolOrTeacherID = SelectedSubjectItems.TeacherId.ToString();
                ClassButtonTextColor = Color.Gray;
                TeacherButtonTextColor = Color.FromHex("#3C97CE");
                TeacherButtonTextFont = FontAttributes.Bold;
                ClassButtonTextFont = FontAttributes.Bold;
                if (CrossConnectivity.Current.IsConnected)
                {
                    await GetStudentAndTeacherTimetable();
                }
                else
                {
                    string alertMessage = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_NoInternetConnection"];
                    string alertCancel = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_OK"];
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await Application.Current.MainPage.DisplayAlert("", alertMessage, alertCancel);
                    });
                }
                    IsBusy = false;
            }
            catch (Exception ex)
            {
                IsBusy = false;
            }
        }
        #endregion
        #region Api call and get data
       
        /// <summary>
        /// Performs the full fetch used on first load and by both buttons. It shows the loader,
        /// refreshes the token, and calls the API with the current ID, date range and Type. It then
        /// relabels period and subject text, groups rows by day and chooses between the list and
        /// the empty label. Any exception is logged, and the loader is hidden on both the success
        /// and the failure path.
        /// </summary>
        public async Task GetStudentAndTeacherTimetable()
        {
            try
            {
                DependencyService.Get<ILoaderInterface>().Show("");
                await Global.GetToken();
                SubjectDetails = await GetSubjectDetailsDataAccess.CallAPIToGetUserPhoto(SchoolOrTeacherID, StartDate, EndDate, Type);
                // When a Periods value starts with AM or PM, that marker becomes the localized
                // title. Replace changes every occurrence in the string, not only the prefix.
                foreach (var table in SubjectDetails.Table)
                {
                    if(table.Periods.StartsWith("AM"))
                    {
                        table.Periods = table.Periods.Replace("AM", string.Format(Resources.AppResources.Change_AMTitle));
                    }
                    else if(table.Periods.StartsWith("PM"))
                    {
                        table.Periods = table.Periods.Replace("PM", string.Format(Resources.AppResources.Change_PMTitle));
                    }
                }
                // Table1 rows get the same AM/PM relabeling as Table.
                foreach (var table in SubjectDetails.Table1)
                {
                    if (table.Periods.StartsWith("AM"))
                    {
                        table.Periods = table.Periods.Replace("AM", string.Format(Resources.AppResources.Change_AMTitle));
                    }
                    else if (table.Periods.StartsWith("PM"))
                    {
                        table.Periods = table.Periods.Replace("PM", string.Format(Resources.AppResources.Change_PMTitle));
                    }
                }
                // Only under an Irish-language culture ("ga") are Subject values starting with N/A
                // relabeled, and only in Table.
                if (Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current.CurrentCulture.TwoLetterISOLanguageName == "ga")
                {
                    foreach (var table in SubjectDetails.Table)
                    {
                        if (table.Subject.StartsWith("N/A"))
                        {
                            table.Subject = table.Subject.Replace("N/A", Resources.AppResources.Common_NA);
                        }
                    }
                }

                // GroupBy keeps groups in the order each DayOfDate first appears in Table, so days
                // display in the API's row order. Every group holds at least one row, so
                // dayList[0] always exists.
                var groupedByDate = SubjectDetails.Table.GroupBy(i => i.DayOfDate).ToList();
                TimeTableData = new List<StudentAndTeacherTimeTable>();
                // The groups are built in temp and assigned once, so the bound property changes in
                // a single step.
                var temp = new List<StudentAndTeacherTimeTable>();
                foreach (var day in groupedByDate)
                {
                    StudentAndTeacherTimeTable dayList = new StudentAndTeacherTimeTable();
                    dayList.AddRange(day);
                    dayList.Heading = dayList[0].DayOfDate;
                    temp.Add(dayList);
                }
                TimeTableData = temp;
                // An empty Table yields zero groups. Type "3" then shows the class-timetable
                // message, and any other Type shows the teacher message.
                if (TimeTableData.Count == 0)
                {
                    if (Type == "3")
                    {
                        LabelMessage = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_ClassTimetableNotAvailable"];
                        ListViewIsVisible = false;
                        LabelIsVisible = true;
                    }
                    else
                    {
                        LabelMessage = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_TeacherNotAvailable"];
                        ListViewIsVisible = false;
                        LabelIsVisible = true;
                    }
                }
                else
                {
                    ListViewIsVisible = true;
                    LabelIsVisible = false;
                }
                TimeTableData.ForEach(x => x.Heading = x[0].DayOfDate);
                // The @ operator makes Serilog destructure the grouped lists into structured
                // properties instead of calling ToString.
                Log.Debug("timetable data mutated as {@Timetable}", TimeTableData);
                OnPropertyChanged(nameof(TimeTableData));
                DependencyService.Get<ILoaderInterface>().Hide();
            }
            catch (Exception ex)
            {
                Helpers.LoggerHelper.LogException(ex);
                DependencyService.Get<ILoaderInterface>().Hide();
            }
        }

        /// <summary>
        /// Pull-to-refresh handler; IsRefreshing drives the refresh indicator. The called method
        /// catches its own exceptions, so IsRefreshing returns to false after a failed refresh as
        /// well.
        /// </summary>
        public async void RefreshAction()
        {
            try
            {
                IsRefreshing = true;
                await GetRefreshStudentAndTeacherTimetable();
            IsRefreshing = false;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Uses the same API call, grouping and empty-state logic as GetStudentAndTeacherTimetable.
        /// It shows no loader and skips the AM/PM and N/A relabeling, so refreshed rows show
        /// Periods and Subject exactly as the API returned them. It does not touch IsBusy, so it
        /// can run alongside a button fetch.
        /// </summary>
        public async Task GetRefreshStudentAndTeacherTimetable()
        {
            try
            {
                await Global.GetToken();
                SubjectDetails= await GetSubjectDetailsDataAccess.CallAPIToGetUserPhoto(SchoolOrTeacherID, StartDate, EndDate, Type);
                var groupedByDate = SubjectDetails.Table.GroupBy(i => i.DayOfDate).ToList();
                TimeTableData = new List<StudentAndTeacherTimeTable>();
                var temp = new List<StudentAndTeacherTimeTable>();
                foreach (var day in groupedByDate)
                {
                    StudentAndTeacherTimeTable dayList = new StudentAndTeacherTimeTable();
                    
                    dayList.AddRange(day);
                    dayList.Heading = dayList[0].DayOfDate;
                    
                    temp.Add(dayList);
                }
                TimeTableData = temp;
                OnPropertyChanged(nameof(TimeTableData));
                if (TimeTableData.Count == 0)
                {
                    if (Type == "3")
                    {
                        LabelMessage = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_ClassTimetableNotAvailable"];
                        ListViewIsVisible = false;
                        LabelIsVisible = true;
                    }
                    else
                    {
                        LabelMessage = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_TeacherNotAvailable"];
                        ListViewIsVisible = false;
                        LabelIsVisible = true;
                    }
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
        #endregion
    }
}
