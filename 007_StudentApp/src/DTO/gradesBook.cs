/*
 * Plain data holder; Grade is a decimal so fractional marks keep their exact value, and GradeType
 * is an int.
 */
namespace StudentApp.DTO
{
    internal class gradesBook
    {
        public decimal Grade { get; set; }
        public string GradeDescription { get; set; }
        public int CourseId { get; set; }
        public string CourseName { get; set; }
        public int GradeType { get; set; }
        public string DateTimeGrade { get; set; }
    }
}
