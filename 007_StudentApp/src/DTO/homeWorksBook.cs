/*
 * Plain data holder; Id is an int and the rest are strings, including the file path, file name and
 * a date already formatted as text.
 */
namespace StudentApp.DTO
{
    internal class homeWorksBook
    {
        public int Id { set; get; }
        public string RowNumber { get; set; }
        public string Title { get; set; }
        public string HomeworkText { get; set; }
        public string HomeworkFilePath { get; set; }
        public string HomeworkFileName { get; set; }        
        public string CourseName { get; set; }
        public string TeacherName { get; set; }
        public string RegistrationDatePersian { get; set; }
    }
}
