/*
 * Models a subject detail response split into the result sets Table through Table3. Table rows
 * carry display helpers computed on each read: ClassAndSubject, a localized DayOfDate and
 * PeriodsTime. StudentAndTeacherTimeTable is itself a list of Table rows with a Heading.
 */
using Newtonsoft.Json;
using StudentApp.Helpers;
using System;
using System.Collections.Generic;
using Xamarin.CommunityToolkit.Helpers;

namespace StudentApp.Models
{
    public class SubjectDetailsDataModel
    {
        public List<Table> Table { get; set; }
        public List<Table1> Table1 { get; set; }
        public List<object> Table2 { get; set; }
        public List<object> Table3 { get; set; }
    }
    public class Table
    {
        public string Periods { get; set; }
        public string Subject { get; set; }
        public string Class { get; set; }
        public string Room { get; set; }
        public string SubjectColour { get; set; }
        public string TeacherName { get; set; }
        public DateTime WeekBeginningDate { get; set; }
        public DateTime StartDate { get; set; }
        public string ClassAndSubject
        {
            get
            {
                // Class "7A" and Subject "Maths" give "7A | Maths". An empty Subject puts the
                // localized Common_NA text after the bar. A null Class leaves nothing before the
                // bar.
                if (!string.IsNullOrEmpty(Subject))
                    return Class + " | " + Subject;

                return Class + " | " + LocalizationResourceManager.Current["Common_NA"];
            }
        }
        private string _dayOfDate;
        public string DayOfDate
        {
            get
            {
                return LocalizationHelper.GetLocalizedDayString(_dayOfDate);
            }
            set
            {
                _dayOfDate = value;
            }
        }
        public string PeriodsTime
        {
            get
            {
                // Periods "P2" with a start of 09:15 gives "P2 (09:15)", because the parentheses
                // are literal in the format. An unset StartDate shows "(00:00)".
                return Periods + " " + StartDate.ToString("(HH:mm)");
            }
        }
        public int WeekID { get; set; }
    }

    public class Table1
    {
        public string Periods { get; set; }
        public string StartTime { get; set; }
        public DateTime StartDate { get; set; }
        public string DayofDate { get; set; }
        public int WeekID { get; set; }
    }
    public class StudentAndTeacherTimeTable : List<Table>
    {
        public string Heading { get; set; }
        /// <summary>
        /// Returns this same instance, so changing TimeTable changes the group itself.
        /// </summary>
        public List<Table> TimeTable { get { return this; } }
    }

}
