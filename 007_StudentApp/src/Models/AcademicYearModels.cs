/*
 * Data shapes for an academic-year calendar response. AcademicYearRootObject holds three lists:
 * Table has one row per calendar day with AM and PM colours, Table1 has the day-status legend
 * entries, and Table2 is left untyped. Each day row keeps a month number, and Name turns it into a
 * month name in the current culture.
 */
using System;
using System.Collections.Generic;
using static System.Net.Mime.MediaTypeNames;

namespace StudentApp.Models
{
    public class AcademicYearTable
    {
        public int Index { get; set; }
        public int Month { get; set; }
        public int Year { get; set; }
        public string YearName { get; set; }
        public DateTime Day { get; set; }
        public string DayStatusCode { get; set; }
        public string DayStatusDescription { get; set; }
        public string AMColour { get; set; }
        public string PMColour { get; set; }
        public string AMTextColour { get; set; }
        public string PMTextColour { get; set; }

        public bool HasDiaryEvents { get; set; }

        public string Name
        {
            get
            {
                // A month of zero or less yields an empty string, because GetMonthName throws for
                // values below 1.
                if (Month <= 0)
                    return "";
                return System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(Month);

            }
        }
    }

    public class AcademicYearTable1
    {
        public string ColourCode { get; set; }
        public string DayStatusDescription { get; set; }
        public string DayStatusCode { get; set; }
        public string TextColour { get; set; }
    }

    public class AcademicYearRootObject
    {
        public List<AcademicYearTable> Table { get; set; }
        public List<AcademicYearTable1> Table1 { get; set; }
        public List<object> Table2 { get; set; }
    }
}
