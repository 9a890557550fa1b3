/*
 * Loads timetable and calendar data and narrows it down with LINQ. CallGetTimeTableAPI fetches a
 * whole Sunday-to-Saturday week and keeps the raw reply and its start date in Global as a cache.
 * It then returns only the lessons of the requested day. The calendar methods filter or unwrap
 * their tables. Each method logs exceptions and returns an empty list for them.
 */
using Serilog;
using StudentApp.SupportingFiles;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using StudentApp.Models;

namespace StudentApp.DataAccess
{
    public class TimeTableDataAccess
    {
        public TimeTableDataAccess()
        {

        }

        public static async Task<List<TimeTableTable>> CallGetTimeTableAPI(DateTime dt)
        {
            try
            {
                // DayOfWeek counts Sunday as 0, so the week starts on the Sunday on or before dt.
                // A Wednesday (3) goes back three days, and the end is six days later, the
                // Saturday.
                var dow = (int)dt.DayOfWeek;
                var firstDayOfWeek = dt.Date.AddDays(-dow);
                var endDayOfWeek = firstDayOfWeek.AddDays(6);
                var restApiResponce = 
                    await DataAccess.CallURLEncodedGetAPI("/api/v1/students/" + Global.SelectedUserDetailModel.Id + "/vle/timetable/"+ firstDayOfWeek.ToString("yyyy-MM-dd") + "/"+ endDayOfWeek.ToString("yyyy-MM-dd") + "/1");
                var responceObj = JsonConvert.DeserializeObject<TimeTableRootObject>(restApiResponce);
                // The cache is written after parsing succeeds but before filtering, so it holds
                // the whole week even if the filter below throws.
                Global.TimetableCacheStartDate = firstDayOfWeek; 
                Global.TimetableCache = restApiResponce;
                // Keeps only entries starting on dt's date, then the first entry for each Periods
                // value in reply order; later entries for the same period are dropped.
                var list = responceObj.Table.Where(r => r.StartDate.Date == dt.Date).ToList().GroupBy(p => p.Periods).Select(g => g.First()).ToList();

                return list;
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "CallGetTimeTableAPI failed!");
            }

            return new List<TimeTableTable>();
        }
        public static async Task<List<AcademicYearTable>> CallGetAcademicYearAPI()
        {
            try
            {
                var restApiResponce = await DataAccess.CallURLEncodedGetAPI("/api/v1/calendars/mcas/academiccalendar");

                var responceObj = JsonConvert.DeserializeObject<AcademicYearRootObject>(restApiResponce);

                // Drops rows whose status is exactly Holiday, compared case-sensitively, and keeps
                // the first remaining row of each Month in reply order.
                var list = responceObj.Table.Where(r => r.DayStatusDescription != "Holiday").ToList().GroupBy(p => p.Month).Select(g => g.First()).ToList();

                return list;
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "CallGetAcademicYearAPI failed!");
            }

            return new List<AcademicYearTable>();
        }

        public static async Task<List<WeekRecord>> CallGetAcademicWeeksAPI()
        {
            List<WeekRecord> list = new List<WeekRecord>();
            try
            {
                var restApiResponce = await DataAccess.CallURLEncodedGetAPI("/api/v1/calendars/vle/weeks");

                WeekRecordResponce responce = JsonConvert.DeserializeObject<WeekRecordResponce>(restApiResponce);
                // If the reply parses but has no Table, list becomes null and is returned. An
                // exception instead leaves the empty list created at the start.
                list = responce.Table;
                return list;
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "CallGetAcademicWeeksAPI failed!");
            }
            return list;
        }

    }

    /// <summary>
    /// Wrapper matching a JSON object whose Table property holds the week rows.
    /// </summary>
    public class WeekRecordResponce
    {
        public List<WeekRecord> Table { get; set; }
    }

    public class WeekRecord
    {
        public int WeekID { get; set; }
        public int WeekNumber { get; set; }
        public string TermNumber { get; set; }
        public DateTime WeekStartDate { get; set; }
        public DateTime WeekEndDate { get; set; }
        public DateTime FirstNormalDay { get; set; }
        public DateTime LastNormalDay { get; set; }
        public string Name { get; set; }
        public int YearNumber { get; set; }
        public int MonthNumber { get; set; }
    }
}
