/*
 * Plain data holder; CourseId, PointSum and PointResult are ints, while RowNumber stays a string.
 */
namespace StudentApp.DTO
{
    internal class PointsBook
    {
        public string RowNumber { get; set; }
        public int CourseId { get; set; }
        public string CourseName { get; set; }
        public int PointSum { get; set; }
        public int PointResult { get; set; }
    }
}
