/*
 * Shows the timetable for one day within a chosen month. On construction, CallRefreshDates builds
 * a selectable entry for each day of YearSelected/MonthSelected and marks the day matching
 * SelectedMonthDateTime. RefreshAsync then loads that day's entries, guarded by IsBusy and a
 * connectivity check. CallTimeTableAPI either shows the list or shows the no-data label, rewrites
 * each entry's Periods text with localized AM, PM and test titles, and lets each entry fill its
 * extra properties.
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
using StudentApp.Resources;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;

namespace StudentApp.ViewModels.TimetableViewModel
{
    public class TimetableViewModel : BaseViewModel
    {
        #region Properties For Time Table
        ///<Summary>
        ///BACKING FIELDSs
        ///</Summary>
        private string _title;

        /// <summary>
        /// The list starts visible and the no-data label hidden; CallTimeTableAPI swaps them
        /// whenever the result is empty or fails.
        /// </summary>
        private bool _listViewIsVisible = true;

        private bool _labelIsVisible = false;

        private string _labelMessage = LocalizationResourceManager.Current["Common_NoDataFound"];

        /// <summary>
        /// Month and year default to today's and decide which days RefreshDates lists, whatever
        /// date is passed to it.
        /// </summary>
        private int _monthSelected = DateTime.Today.Month;

        private int _yearSelected = DateTime.Today.Year;
        private string _monthName = DateTime.Now.ToString("MMMM", LocalizationResourceManager.Current.CurrentCulture);

        private List<DateTimeSelectorModel> _dateList = new List<DateTimeSelectorModel>();

        /// <summary>
        /// Defaults to today; it is the date marked in DateList and fetched first.
        /// </summary>
        public DateTime SelectedMonthDateTime { get; set; } = DateTime.Today.Date;

        private List<TimeTableTable> _timetableListData = new List<TimeTableTable>();

        public ICommand TopBarActionCommand { get; set; }


        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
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

        public int MonthSelected //For binding with the grid list for selecting Month
        {
            get { return _monthSelected; }
            set
            {
                _monthSelected = value;
                OnPropertyChanged("MonthSelected");
            }
        }

        public int YearSelected //For binding with the grid list for selecting Year
        {
            get { return _yearSelected; }
            set
            {
                _yearSelected = value;
                OnPropertyChanged("YearSelected");
            }
        }

        public string MonthName //Min and Max date display in month picker
        {
            get { return _monthName; }
            set
            {
                _monthName = value;
                OnPropertyChanged("MonthName");
            }
        }

        public List<DateTimeSelectorModel> DateList //for date selection in timetable list
        {
            get { return _dateList; }
            set
            {
                _dateList = value;
                OnPropertyChanged("DateList");
            }
        }

        public List<TimeTableTable> TimetableListData //to display timetable list
        {
            get { return _timetableListData; }
            set
            {
                _timetableListData = value;
                OnPropertyChanged("TimetableListData");
            }
        }
        #endregion

        public TimetableViewModel()
        {
            // The load is not awaited, so the constructor returns before DateList and
            // TimetableListData are filled.
            CallRefreshDates();
        }

        public async Task CallRefreshDates()
        {
            DependencyService.Get<ILoaderInterface>().Show("");
            await RefreshDates(SelectedMonthDateTime);
            DependencyService.Get<ILoaderInterface>().Hide();
        }

        #region UpdatedCODE

        /// <summary>
        /// The days come from YearSelected/MonthSelected, not from the date's own month. If the
        /// date falls outside that month, no day is marked and dateMatch stays at its default
        /// value.
        /// </summary>
        public async Task RefreshDates(DateTime date)
        {
            try
            {
                List<DateTime> listOfDate = GetDates(YearSelected, MonthSelected);

                // Clearing the list and notifying before the rebuild makes bound views drop the
                // old days first.
                DateList = null;
                var selectDatelist = new List<DateTimeSelectorModel>();

                OnPropertyChanged("DateList");
                DateTime dateMatch = new DateTime();
                foreach (var d in listOfDate)
                {
                    DateTimeSelectorModel selectDate = new DateTimeSelectorModel(d);
                    selectDate.CurrentDateTime = d;
                    if (date.Date == d.Date)
                    {
                        selectDate.IsDateSelected = true;
                        dateMatch = d;
                    }

                    selectDatelist.Add(selectDate);

                }
                DateList = selectDatelist;
                OnPropertyChanged("DateList");

                // The timetable is fetched for the marked day, or for DateTime's default value if
                // no day matched.
                await RefreshAsync(dateMatch);
                Console.WriteLine(DateList);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "TimetableViewModel: RefreshDates failed - {ErrorMessage}", ex.Message);
                // The error is rethrown after logging, so it reaches the awaiting caller.
                throw;
            }
        }

        public async Task RefreshAsync(DateTime dateTime)
        {
            OnPropertyChanged("DateList");

            try
            {
                // While a refresh is running, further calls return without doing anything.
                if (IsBusy)
                    return;
                IsBusy = true;
                if (CrossConnectivity.Current.IsConnected)
                {
                    await CallTimeTableAPI(dateTime);
                }
                else
                {
                    Log.Warning("TimetableViewModel: No internet connection");
                    var alertMessage = LocalizationResourceManager.Current["Common_NoInternetConnection"];
                    var alertCancel = LocalizationResourceManager.Current["Common_OK"];
                    // The alert is posted to the main thread, so IsBusy is cleared without waiting
                    // for it to close.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(
                        "", alertMessage, alertCancel);
                    });
                }
                IsBusy = false;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "TimetableViewModel: RefreshAsync failed - {ErrorMessage}", ex.Message);
                LoggerHelper.LogException(ex);
                IsBusy = false;
                // IsBusy is reset before the rethrow so that later refreshes are not blocked.
                throw;
            }
        }

        public async Task CallTimeTableAPI(DateTime selectedDateTime)
        {
            try
            {
                // This local hides the property of the same name; the later lines use this. to
                // reach the property, whose setter notifies the view.
                var TimetableListData = new List<TimeTableTable>();
                await Global.GetToken();
                TimetableListData = await TimeTableDataAccess.CallGetTimeTableAPI(selectedDateTime);

                this.TimetableListData = TimetableListData;
                if (this.TimetableListData == null || this.TimetableListData.Count == 0)
                {
                    ListViewIsVisible = false;
                    LabelIsVisible = true;
                }
                else
                {
                    ListViewIsVisible = true;
                    LabelIsVisible = false;

                    foreach (var item in this.TimetableListData)
                    {
                        // Exact "am" or "pm" in any letter case first becomes upper case. Text
                        // that starts with AM or PM then has every occurrence replaced by the
                        // localized title, because Replace changes all matches. For example, "pm"
                        // becomes "PM" and then the localized PM title.
                        if (!string.IsNullOrEmpty(item.Periods))
                        {
                            if (item.Periods.Equals("am", StringComparison.OrdinalIgnoreCase))
                                item.Periods = "AM";
                            else if (item.Periods.Equals("pm", StringComparison.OrdinalIgnoreCase))
                                item.Periods = "PM";

                            if (item.Periods.StartsWith("AM"))
                            {
                                item.Periods = item.Periods.Replace("AM", string.Format("{0}", StudentApp.Resources.AppResources.Change_AMTitle));
                            }
                            else if (item.Periods.StartsWith("PM"))
                            {
                                item.Periods = item.Periods.Replace("PM", string.Format("{0}", StudentApp.Resources.AppResources.Change_PMTitle));
                            }


                            // These later passes act only if the text still starts with "AM", or
                            // with "AM - Test"/"PM - Test", after the replacements above.
                            if (item.Periods.StartsWith("AM"))
                            {
                                item.Periods = item.Periods.Replace("AM", string.Format("{0}", StudentApp.Resources.AppResources.Change_AMTitle));
                            }

                            if (item.Periods.StartsWith("AM - Test"))
                            {
                                item.Periods = item.Periods.Replace("AM", string.Format("{0}", StudentApp.Resources.AppResources.Change_AMTitle));
                            }
                            else if (item.Periods.StartsWith("PM - Test"))
                            {
                                item.Periods = item.Periods.Replace("PM", string.Format("{0}", StudentApp.Resources.AppResources.Change_PMTitle));
                            }

                            // Every "Test" in the text becomes the localized test title, and every
                            // "fo" becomes "Fo".
                            item.Periods = item.Periods.Replace("fo", "Fo").Replace("Test", string.Format("{0}", StudentApp.Resources.AppResources.Change_TestTitle));
                        }
                        // Runs for every entry, including those with empty Periods.
                        item.AssignAdditionalProperties();
                    }
                }
                OnPropertyChanged("TimetableListData");
            }
            catch (Exception ex)
            {
                LoggerHelper.LogException(ex);
                // A failed fetch leaves an empty list with the no-data label showing.
                this.TimetableListData = new List<TimeTableTable>();
                ListViewIsVisible = false;
                LabelIsVisible = true;
                IsBusy = false;
            }
        }
        #endregion
        //For getting all the dates in the given month
        public List<DateTime> GetDates(int year, int month)
        {
            // DaysInMonth accounts for month length and leap years, so February of a leap year
            // gives 29 dates, each at midnight. A month outside 1 to 12 makes DaysInMonth throw.
            return Enumerable.Range(1, DateTime.DaysInMonth(year, month))  // Days: 1, 2 ... 31 etc.
                             .Select(day => new DateTime(year, month, day)) // Map each day to a date
                             .ToList(); // Load dates into a list;
        }

    }
}
