/*
 * Exam timetable entry whose DisplayDateTime joins the date, the time text and, optionally, the
 * seat location.
 */
using System;

namespace StudentApp.Models
{
    public class ExamTimetableDataModel
    {
        public string Exam { get; set; }
        public DateTime ExamDate { get; set; }
        public string ExamTime { get; set; }
        public string ExamDuration { get; set; }
        public string ExamRoom { get; set; }
        public string SeatLocationInExamRoom { get; set; }

        /// <summary>
        /// Shape is "dd/MM/yyyy | &lt;ExamTime&gt;", with " | &lt;seat&gt;" appended only when
        /// ShowSeatLocation is true. ExamTime is used as stored text.
        /// </summary>
        public string DisplayDateTime
        {
            get
            {
                return ExamDate.ToString("dd/MM/yyyy")
                    + " | " + ExamTime + (ShowSeatLocation ? " | " + this.SeatLocationInExamRoom : "");
            }
        }

        public string DisplayRoom
        {
            get
            {
                return ExamRoom;
            }
        }

        public bool ShowRooms { get; set; }
        public bool ShowSeatLocation { get; set; }
    }
}
