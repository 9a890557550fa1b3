/*
 * Plain holder of four string properties; row number and registration date stay as text.
 */
namespace StudentApp.DTO
{
    internal class ExamDateBook
    {
        public string RowNumber { get; set; }
        public string Title { get; set; }
        public string Body { get; set; }
        public string RegistrationDate { get; set; }
    }
}
