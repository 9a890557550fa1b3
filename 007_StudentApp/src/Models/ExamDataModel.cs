/*
 * Exam result record: exam name and level, coursework, forecast and mark grades, two result
 * strings, season, board and start date, with no derived values.
 */
using System;

namespace StudentApp.Models
{
    public class ExamDataModel
    {
        public string Exam { get; set; }
        public string ExamLevel { get; set; }
        public string CourseworkGrade { get; set; }
        public string ForecastGrade { get; set; }
        public string Result1 { get; set; }
        public string Result2 { get; set; }
        public string MarkGrade { get; set; }
        public string Season { get; set; }
        public string Board { get; set; }
        public DateTime StartDate { get; set; }
    }
}
