/*
 * Loads the student's exam timetable from the API for the Id taken from the selected user, then
 * sorts it newest first. It shows either upcoming or past exams by filtering ExamItems into
 * ExamItemsFilterData against the current time. The selected tab is not stored separately: the
 * load and refresh paths check whether UpcomingBtnColor is gray to decide whether to rebuild the
 * Past or the Upcoming view. GetUserDetail has to set Id before GetExamList runs, otherwise the
 * API call receives a null Id. Pull-to-refresh first reloads the student configuration flags into
 * SettingsHelper and then reloads the timetable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using StudentApp.Models;
using StudentApp.Interfaces;
using Xamarin.Forms;
using System.Threading.Tasks;
using StudentApp.DataAccess;
using StudentApp.SupportingFiles;
using StudentApp.Resources;
using StudentApp.Helpers;
using Xamarin.CommunityToolkit.Helpers;

namespace StudentApp.ViewModels.ExamViewModel
{
    public class ExamTimetablePageViewModel : BaseViewModel
    {
        /// <summary>
        /// These bound flags are separate from the values that GetExamSeatRoomData writes to
        /// SettingsHelper; that method does not set these properties.
        /// </summary>
        private bool _examTimetablesShowExamRooms;
        public bool ExamTimetablesShowExamRooms
        {
            get { return _examTimetablesShowExamRooms; }
            set { SetProperty(ref _examTimetablesShowExamRooms, value); }
        }


        private bool _examTimetablesShowSeatLocationInExamRooms;
        public bool ExamTimetablesShowSeatLocationInExamRooms
        {
            get { return _examTimetablesShowSeatLocationInExamRooms; }
            set { SetProperty(ref _examTimetablesShowSeatLocationInExamRooms, value); }
        }
        private string _title;
        private bool _IsRefreshing;
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        public bool IsRefreshing {
            get { return _IsRefreshing; }
            set { SetProperty (ref _IsRefreshing, value); }
        }

        public ICommand RefreshCommand { get; set; }

        /// <summary>
        /// Starts on the Upcoming tab with the list visible. The backing fields are set directly,
        /// so no notifications fire during construction.
        /// </summary>
        public ExamTimetablePageViewModel()
        {
            _listViewIsVisible = true;
            _labelMessage = LocalizationResourceManager.Current["Common_NoDataAvailable"];
            _upcomingBtnColor = Color.FromHex("#3C97CE");
            _pastBtnTextColor = Color.Gray;

            RefreshCommand = new Command(RefreshAction);
            UpcomingCommand = new Command(UpcomingAction);
            PastCommand = new Command(PastAction);
        }

        private bool _listViewIsVisible;
        public bool ListViewIsVisible
        {
            get { return _listViewIsVisible; }
            set { SetProperty(ref _listViewIsVisible, value); }
        }

        private bool _labelIsVisible;
        public bool LabelIsVisible
        {
            get { return _labelIsVisible; }
            set { SetProperty(ref _labelIsVisible, value); }
        }

        private string _labelMessage;
        public string LabelMessage
        {
            get { return _labelMessage; }
            set { SetProperty(ref _labelMessage, value); }
        }

        /// <summary>
        /// The student id as a string, passed to the timetable API; GetUserDetail fills it from the
        /// selected user.
        /// </summary>
        private string _id;
        public string Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }

        /// <summary>
        /// The full timetable, sorted by ExamDate descending once loaded. The tab actions filter
        /// from it without changing it.
        /// </summary>
        private List<ExamTimetableDataModel> examItems;
        public List<ExamTimetableDataModel> ExamItems
        {
            get { return this.examItems; }
            set
            {
                SetProperty(ref examItems, value);
            }
        }

        private List<ExamTimetableDataModel> _examItemsFilterData;
        public List<ExamTimetableDataModel> ExamItemsFilterData
        {
            get { return _examItemsFilterData; }
            set { SetProperty(ref _examItemsFilterData, value); }
        }

        public ICommand UpcomingCommand { get; set; }

        public ICommand PastCommand { get; set; }

        private Color _upcomingBtnColor;
        private Color _pastBtnTextColor;

        public Color UpcomingBtnColor
        {
            get { return _upcomingBtnColor; }
            set { SetProperty(ref _upcomingBtnColor, value); }
        }

        public Color PastBtnTextColor
        {
            get { return _pastBtnTextColor; }
            set { SetProperty(ref _pastBtnTextColor, value); }
        }

        /// <summary>
        /// Filters to exams dated now or later and marks the Upcoming tab as selected. If ExamItems
        /// is not loaded yet, the empty label is shown. This method has no catch.
        /// </summary>
        public void UpcomingAction()
        {

            UpcomingBtnColor = Color.FromHex("#3C97CE");
            PastBtnTextColor = Color.Gray;

            ExamItemsFilterData = ExamItems?.Where((i) => i.ExamDate >= DateTime.Now).ToList();

            if (ExamItemsFilterData != null && ExamItemsFilterData.Count > 0)
            {
                ListViewIsVisible = true;
                LabelIsVisible = false;
            }
            else
            {
                LabelMessage = LocalizationResourceManager.Current["Common_NoDataAvailable"];
                ListViewIsVisible = false;
                LabelIsVisible = true;
            }
        }
        /// <summary>
        /// Selects the Past tab by keeping exams dated strictly before now. An exam whose ExamDate
        /// equals the current instant therefore counts as upcoming. For example, with exams dated
        /// yesterday and tomorrow, only yesterday's exam is listed here, and the descending sort
        /// puts the most recent past exam first. Exceptions are swallowed without logging.
        /// </summary>
        public void PastAction()
        {
            try
            {
                UpcomingBtnColor = Color.Gray;
                PastBtnTextColor = Color.FromHex("#3C97CE");

                ExamItemsFilterData = ExamItems.Where((i) => i.ExamDate < DateTime.Now).ToList();

                if (ExamItemsFilterData != null && ExamItemsFilterData.Count > 0)
                {
                    ListViewIsVisible = true;
                    LabelIsVisible = false;
                }
                else
                {
                    LabelMessage = LocalizationResourceManager.Current["Common_NoDataAvailable"];
                    ListViewIsVisible = false;
                    LabelIsVisible = true;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Initial load, run while the loader overlay shows. In each exam's seat location, the
        /// words Col and Row are replaced with localized titles before the view is built. The
        /// loader is hidden both after success and in the catch, and failures are logged.
        /// </summary>
        public async Task GetExamList()
        {
            try
            {
                DependencyService.Get<ILoaderInterface>().Show("");

                //Get the token for further authentication
                await Global.GetToken();

                ExamItems = await ExamDataAccess.CallAPIToGetExamTimetable(Id);
                ExamItems = new List<ExamTimetableDataModel>(ExamItems.OrderByDescending(r => r.ExamDate).ToList());

                foreach(ExamTimetableDataModel model in ExamItems)
                {
                    // When the server is sending English SeatLocationInExamRoom, add the needed translated texts
                    model.SeatLocationInExamRoom = model.SeatLocationInExamRoom?
                        .Replace("Col", string.Format(AppResources.ExamTimetable_ColTitle))
                        .Replace("Row", string.Format(AppResources.ExamTimetable_RowTitle));
                }

                // A gray Upcoming colour means PastAction ran last, so the Past tab is the one
                // rebuilt.
                if (UpcomingBtnColor == Color.Gray)
                {
                    PastAction();
                }
                else
                {
                    UpcomingAction();
                }
                DependencyService.Get<ILoaderInterface>().Hide();
            }
            catch (Exception e)
            {
                LoggerHelper.LogException(e);
                DependencyService.Get<ILoaderInterface>().Hide();
            }
        }

        /// <summary>
        /// Copies the selected user's id into Id. A zero id shows a no-data alert that is not
        /// awaited and leaves Id unchanged. A null selected user also leaves Id unchanged, without
        /// any message.
        /// </summary>
        public void GetUserDetail()
        {
            if (Global.SelectedUserDetailModel != null)
            {
                if (Global.SelectedUserDetailModel.Id != 0)
                {
                    Id = Global.SelectedUserDetailModel.Id.ToString();
                }
                else
                {
                    var message = LocalizationResourceManager.Current["Common_NoDataAvailable"];
                    var ok = LocalizationResourceManager.Current["Common_OK"];

                    Application.Current.MainPage.DisplayAlert(" ", message, ok);
                    return;
                }
            }
        }

        /// <summary>
        /// This is async void because it runs from a Command. The configuration is fetched before
        /// the timetable. Both awaited methods catch and log their own exceptions, so IsRefreshing
        /// is reset once both finish.
        /// </summary>
        public async void RefreshAction()
        {
            IsRefreshing = true;
            await GetExamSeatRoomData();
            await RefreshExamTimetableList();
            IsRefreshing = false;
        }

        /// <summary>
        /// Does the same fetch, sort and tab rebuild as GetExamList but does not show the loader
        /// overlay, because pull-to-refresh shows its own spinner.
        /// </summary>
        public async Task RefreshExamTimetableList()
        {
            try
            {
                //Get the token for further authentication
                await Global.GetToken();

                ExamItems = await ExamDataAccess.CallAPIToGetExamTimetable(Id);
                ExamItems = new List<ExamTimetableDataModel>(ExamItems.OrderByDescending(r => r.ExamDate).ToList());

                if (UpcomingBtnColor == Color.Gray)
                {
                    PastAction();
                }
                else
                {
                    UpcomingAction();
                }
            }
            catch (Exception e)
            {
                LoggerHelper.LogException(e);
                DependencyService.Get<ILoaderInterface>().Hide();
            }
        }

        /// <summary>
        /// Fetches the student configuration from the API and stores it in
        /// Global.studentConfigurationDataModel. It then converts the two exam-room display flags
        /// with Convert.ToBoolean and stores them in SettingsHelper. Failures are logged and not
        /// rethrown.
        /// </summary>
        public async Task GetExamSeatRoomData()
        {
            try
            {
                //Get the student configuration api For Exam Student Room Number Data
                Global.studentConfigurationDataModel = await StudentConfigurationDataAccess.CallAPIStudentConfiguration();
                SettingsHelper.ExamTimetablesShowExamRooms = Convert.ToBoolean(Global.studentConfigurationDataModel.VLEExamTimetablesShowExamRooms);
                SettingsHelper.ExamTimetablesShowSeatLocationInExamRooms = Convert.ToBoolean(Global.studentConfigurationDataModel.VLEExamTimetablesShowSeatLocationInExamRooms);
            }
            catch (Exception ex)
            {
                LoggerHelper.LogException(ex);

            }
        }
    }
}
