/*
 * Attendance data for one student. AttendanceDataModel pairs a summary of counts and percentages
 * per mark category with a list of per-session detail rows. The summary's Display properties turn
 * percentages into text for binding. Each detail row builds its date, time, period and subject
 * lines from its own fields and localized resource strings, joining parts with " | ". Mark codes
 * and names are typed as object, so any JSON value type lands there unconverted.
 */
using System;
using System.Collections.Generic;

namespace StudentApp.Models
{
    public class AttendanceDataModel
    {
        public AttendanceSummary AttendanceSummary { get; set; }
        public List<AttendanceDetail> AttendanceDetails { get; set; }
    }
    public class AttendanceSummary
    {
        public int Total { get; set; }
        public int Present { get; set; }
        public int AuthorisedAbsences { get; set; }
        public int UnauthorisedAbsences { get; set; }
        public int Lates { get; set; }
        public int EducationalActivity { get; set; }
        public int NotTaken { get; set; }
        public object PresentMarkCode { get; set; }
        public object AuthorisedAbsenceMarkCode { get; set; }
        public object UnauthorisedAbsenceMarkCode { get; set; }
        public object LateMarkCode { get; set; }
        public object EducationalActivityMarkCode { get; set; }
        public object NotTakenMarkCode { get; set; }
        public object PresentMarkName { get; set; }
        public object AuthorisedAbsenceMarkName { get; set; }
        public object UnauthorisedAbsenceMarkName { get; set; }
        public object LateMarkName { get; set; }
        public object EducationalActivityMarkName { get; set; }
        public object NotTakenMarkName { get; set; }
        public string PresentMarkColour { get; set; }
        public string AuthorisedAbsenceMarkColour { get; set; }
        public string UnauthorisedAbsenceMarkColour { get; set; }
        public string LateMarkColour { get; set; }
        public object EducationalActivityMarkColour { get; set; }
        public object NotTakenMarkColour { get; set; }
        public object PresentMarkTextColour { get; set; }
        public object AuthorisedAbsenceMarkTextColour { get; set; }
        public object UnauthorisedAbsenceMarkTextColour { get; set; }
        public object LateMarkTextColour { get; set; }
        public object EducationalActivityMarkTextColour { get; set; }
        public object NotTakenMarkTextColour { get; set; }
        public double PresentPercentage { get; set; }
        public double AuthorisedAbsencePercentage { get; set; }
        public double UnauthorisedAbsencePercentage { get; set; }
        public double LatePercentage { get; set; }
        public double EducationalActivityPercentage { get; set; }
        public double NotTakenPercentage { get; set; }

        /// <summary>
        /// ToString uses the current culture with no rounding: 95.5 shows as "95.5 %", or "95,5 %"
        /// in a comma-decimal culture, and 95.4321 keeps every digit.
        /// </summary>
        public string DisplayPresentPercentage
        {
            get
            {
                return PresentPercentage.ToString() + " %";
            }
        }

        public string DisplayAuthorisedAbsencePercentage
        {
            get
            {
                return AuthorisedAbsencePercentage.ToString() + " %";
            }
        }
        public string DisplayUnauthorisedAbsencePercentage
        {
            get
            {
                return UnauthorisedAbsencePercentage.ToString() + " %";
            }
        }
        public string DisplayLatePercentage
        {
            get
            {
                return LatePercentage.ToString() + " %";
            }
        }
    }

    public class AttendanceDetail
    {
        public DateTime AttendanceDate { get; set; }
        public string Period { get; set; }
        public string Mark { get; set; }
        public string MarkMeaning { get; set; }
        public string LateMinutes { get; set; }
        public string MarkColour { get; set; }
        public string TextColour { get; set; }
        public int CollectionId { get; set; }
        public string CollectionName { get; set; }
        public int? SubjectId { get; set; }
        public string SubjectName { get; set; }
        public string SubjectColour { get; set; }
        public string SubjectTextColour { get; set; }

        /// <summary>
        /// In a custom format the "/" is replaced by the current culture's date separator, so the
        /// output is not always slash-separated.
        /// </summary>
        public string DisplayDate
        {
            get
            {
                return AttendanceDate.ToString("dd/MM/yyyy");
            }
        }
        /// <summary>
        /// "H" is 24-hour without a leading zero, so a morning session shows as 9:05 and an
        /// afternoon one as 14:30.
        /// </summary>
        public string DisplayTime 
        { 
            get
            {
                return AttendanceDate.ToString("H:mm");
            } 
        }

        /// <summary>
        /// string.Format with no arguments returns the resource text unchanged, so Period "3" gives
        /// the localized period title, a space, then "3".
        /// </summary>
        public string DisplayPeriod
        {
            get
            {
                return string.Format(Resources.AppResources.AttendancePage_PeriodTitle) +" "+  Period;
            }
        }

        /// <summary>
        /// Gives the shape "dd/MM/yyyy | &lt;period title&gt; &lt;period&gt;", built from
        /// DisplayDate and DisplayPeriod.
        /// </summary>
        public string DisplayValue1 
        { 
            get
            {
                return DisplayDate + " | " + DisplayPeriod;
            } 
        }
        public string DisplayValue2 
        { 
            get
            {
                // A null or empty SubjectName is replaced by the localized "Common_NA" text.
                // CollectionName is used as-is even when null.
                if (!string.IsNullOrEmpty(SubjectName))
                {
                    return CollectionName + " | " + SubjectName;
                }
                else
                {
                    return CollectionName + " | " + Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_NA"];
                }
            } 
        }
    }
}
