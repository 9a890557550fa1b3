using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Connectivity;
using StudentApp.DataAccess;
using StudentApp.Helpers;
using StudentApp.Interfaces;
using StudentApp.Models;
using StudentApp.SupportingFiles;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;

namespace StudentApp.ViewModels.TimetableViewModel
{
    /// <summary>
    /// Loads the academic year's months once on construction and exposes them grouped by calendar
    /// year for the month picker.
    /// </summary>
    public class SelectMonthViewModel : BaseViewModel
    {
        public SelectMonthViewModel()
        {
            // Not awaited, so the constructor returns before the months arrive; ListOfMonths stays
            // null until the call finishes, and errors are only logged inside.
            GetAcademicYearAsync();
        }

        #region Properties

        private List<MonthWeekList> _listOfMonths;
        public List<MonthWeekList> ListOfMonths //For binding with the dynamic grid list
        {
            get { return _listOfMonths; }
            set
            {
                _listOfMonths = value;
                OnPropertyChanged("ListOfMonths");
            }
        }

        private List<AcademicYearTable> _listOfAcademicMonths;
        public List<AcademicYearTable> ListOfAcademicMonths //For binding with the Academic year job
        {
            get { return _listOfAcademicMonths; }
            set
            {
                _listOfAcademicMonths = value;
                OnPropertyChanged("ListOfAcademicMonths");
            }
        }

        public WeekRecord SelectedMonth { get; set; } //For storing Month number and name which is touched

        public DateTime SelectedMonthDateTime { get; set; } //For storing data and time which is selected in the jetpack date time picker of the month

        #endregion

        #region GetMonths
        /// <summary>
        /// Returns each day from startDate to endDate inclusive with the time part dropped; an
        /// endDate before startDate gives an empty list. Example: 30 Jan to 2 Feb gives four dates.
        /// </summary>
        public List<DateTime> GetDatesBetween(DateTime startDate, DateTime endDate)
        {
            var allDates = new List<DateTime>();

            for(DateTime date = startDate; date <= endDate; date = date.AddDays(1))
            {
                allDates.Add(date.Date);
            }
            return allDates;
        }

        //Function is to know whether it is a internet connection, if yes then only CallAcademicYearAPI function is executed
        public async Task GetAcademicYearAsync()
        {
            try
            {
                // A second call while one is running returns at once without loading anything.
                if (IsBusy)
                    return;
                IsBusy = true;

                if (CrossConnectivity.Current.IsConnected)
                {
                    await CallAcademicYearAPI();
                }
                else
                {
                    var alertMessage = LocalizationResourceManager.Current["Common_NoInternetConnection"];
                    var alertCancel = LocalizationResourceManager.Current["Common_OK"];
                    // The alert is posted to the UI thread and not awaited, so IsBusy is cleared
                    // before the user dismisses it.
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
                LoggerHelper.LogException(ex);
                IsBusy = false;
            }
        }

        //Call Academic Year API to get the months of the academic year grouped by year
        public async Task CallAcademicYearAPI()
        {
            try
            {
                // The loader is hidden only on success; if the call throws, the catch logs but
                // leaves the loader showing.
                DependencyService.Get<ILoaderInterface>().Show("");
                await Global.GetToken();

                List<MonthWeekList> Months = new List<MonthWeekList>();
                List<WeekRecord> Records = new List<WeekRecord>();
                CultureInfo culture = LocalizationResourceManager.Current.CurrentCulture;
                List<WeekRecord> test = await TimeTableDataAccess.CallGetAcademicWeeksAPI();
                //Record data in the table in the key value pair, this step is not necessary, can use one table itself but to make is more understandable easily created the list

                if (test != null && test.Count > 0)
                {
                    for (int i = 0; i < (test.Count); i++)
                    {
                        // Year and month are taken from the week's start date first, so a week is
                        // filed under the month it begins in.
                        test[i].YearNumber = (test[i].WeekStartDate).Year;
                        test[i].MonthNumber = (test[i].WeekStartDate).Month;
                        test[i].Name = culture.DateTimeFormat.GetMonthName(test[i].WeekStartDate.Month);    //Get Month name from Month number
                        // One record per month and year pair; later weeks in a month already
                        // listed are skipped.
                        if(!Records.Any(r => r.MonthNumber == test[i].MonthNumber && r.YearNumber == test[i].YearNumber))    //Verifying whether the data is not in the list, if not present then add the data to the list
                            {
                            Records.Add(test[i]);
                        }

                        // A week that spans two months also adds the end month, as its own record
                        // with the end date's year, so a week crossing into January is filed under
                        // the new year.
                        if (test[i].WeekStartDate.Month != test[i].WeekEndDate.Month)   //Add the Week end date's month name to the list also, if its different from start month's number
                        {
                            WeekRecord endMonth = new WeekRecord
                            {
                                WeekID = test[i].WeekID,
                                WeekNumber = test[i].WeekNumber,
                                TermNumber = test[i].TermNumber,
                                WeekStartDate = test[i].WeekStartDate,
                                WeekEndDate = test[i].WeekEndDate,
                                FirstNormalDay = test[i].FirstNormalDay,
                                LastNormalDay = test[i].LastNormalDay,
                                YearNumber = test[i].WeekEndDate.Year,
                                MonthNumber = test[i].WeekEndDate.Month,
                                Name = culture.DateTimeFormat.GetMonthName(test[i].WeekEndDate.Month)
                            };
                            if (!Records.Any(r => r.MonthNumber == endMonth.MonthNumber && r.YearNumber == endMonth.YearNumber))
                            {
                                Records.Add(endMonth);
                            }
                        }
                    }

                    // Groups keep the order in which years first appear in the records, so the
                    // headings follow the API's week order, not a sort.
                    foreach (var item in Records.GroupBy(r => new { r.YearNumber }))
                    {
                        MonthWeekList list = new MonthWeekList();
                        list.AddRange(item.ToList());   //Adding the month in grouping to same list
                        list.Heading = ((item.ToList())[0].YearNumber).ToString(); //get Year number and added or display it as heading in grid Dynamic list
                        Months.Add(list);
                    }
                }
                // Set even when the API returns null or nothing, giving an empty list rather than
                // null.
                ListOfMonths = Months;

                DependencyService.Get<ILoaderInterface>().Hide();
            }
            catch (Exception ex)
            {
                LoggerHelper.LogException(ex);
                IsBusy = false;
            }
        }

        #endregion

    }
}
