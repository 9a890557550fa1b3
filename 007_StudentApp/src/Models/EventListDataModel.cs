/*
 * Diary event record with one derived display string for its start, which joins the date and time
 * or shows localized "N/A" text in place of the time.
 */
using System;
using Xamarin.CommunityToolkit.Helpers;


namespace StudentApp.Models
{
    public class EventListDataModel
    {
        public int EventID { get; set; }
        public string EventName { get; set; }
        public string EventDescription { get; set; }
        public string Location { get; set; }
        public string EventTypeName { get; set; }
        public int OwnerID { get; set; }
        public int EventDocumentID { get; set; }
        public string DocumentName { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string Colour { get; set; }
        public int DiaryTypeID { get; set; }
        public string DisplayDateTime 
        {
            get
            {

                // A start of exactly midnight, in hours and minutes, counts as having no time,
                // giving "dd/MM/yyyy | <N/A>". Any other start gives a date and an "H:mm" time,
                // such as 9:05 or 14:05.
                if (StartDate.Hour == 0 && StartDate.Minute==0)
                    return StartDate.ToString("dd/MM/yyyy") + " | " + LocalizationResourceManager.Current["Common_NA"];
                if (StartDate == DateTime.MinValue)
                    return LocalizationResourceManager.Current["Common_NA"];
                return StartDate.ToString("dd/MM/yyyy") + " | " + StartDate.ToString("H:mm");

            }
        }
    }
}
