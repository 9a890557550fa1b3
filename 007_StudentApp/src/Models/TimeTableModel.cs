/*
 * Models a timetable response made of four result sets. Call AssignAdditionalProperties on each
 * TimeTableTable row once it is filled, because ClassAndSubject is a plain settable property and
 * is composed only by that method. Errors during that step go to LoggerHelper.LogException instead
 * of being thrown. WeekID is the one field that all four row types share.
 */
using Newtonsoft.Json;
using StudentApp.Helpers;
using System;
using System.Collections.Generic;

namespace StudentApp.Models
{
    public class TimeTableRootObject
    {
        public List<TimeTableTable> Table { get; set; }
        public List<TimeTableTable1> Table1 { get; set; }
        public List<TimeTableTable2> Table2 { get; set; }
        public List<TimeTableTable3> Table3 { get; set; }
    }
    public class TimeTableTable
    {
        public string Periods { get; set; }
        public string Subject { get; set; }
        public string Class { get; set; }
        public string TeacherName { get; set; }
        public string SubjectColour { get; set; }
        public DateTime WeekBeginningDate { get; set; }
        public DateTime StartDate { get; set; }
        public string Room { get; set; }
        public string StaffCode { get; set; }
        public string DayOfDate { get; set; }
        public int WeekID { get; set; }
        public string ClassAndSubject { get; set; }

        public void AssignAdditionalProperties()
        {
            
            try
            {
                // Class "7A" with Subject "Maths" gives "7A  |  Maths", with two spaces on each
                // side of the bar. Only Class gives "7A", and only Subject gives "Maths". If both
                // are empty, ClassAndSubject keeps its previous value.
                if (!String.IsNullOrEmpty(Class))
                {
                    ClassAndSubject = Class;

                    if (!String.IsNullOrEmpty(Subject))
                    {
                        ClassAndSubject += "  |  " + Subject;
                    }
                }
                else if (!String.IsNullOrEmpty(Subject))
                {
                    ClassAndSubject = Subject;
                }
            }
            catch(Exception ex)
            {
                LoggerHelper.LogException(ex);
            }
            
        }

        public string PeriodsTime
        {
            get
            {
                // Produces the same format as Table.PeriodsTime in SubjectsDetailDataModel.cs, for
                // example "P1 (08:45)".
                return Periods + " " + StartDate.ToString("(HH:mm)");
            }
        }
    }


    public class TimeTableTable1
    {
        public string Periods { get; set; }
        public string StartTime { get; set; }
        public DateTime StartDate { get; set; }
        public string DayofDate { get; set; }
        public int WeekID { get; set; }
    }

    public class TimeTableTable2
    {
        public DateTime WeekBeginningDate { get; set; }
        public DateTime StartDate { get; set; }
        public string DayofDate { get; set; }
        public int WeekID { get; set; }
    }

    public class TimeTableTable3
    {
        public int WeekID { get; set; }
        public string WeekLabel { get; set; }
    }

    
}
