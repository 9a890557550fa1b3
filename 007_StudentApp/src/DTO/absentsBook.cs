/*
 * Plain data holder; only Id is numeric, and the registration date is already formatted text.
 */
namespace StudentApp.DTO
{
    internal class absentsBook
    {
        public string RowNumber { get; set; }
        public int Id { get; set; }
        public string Absent { get; set; }
        public string Reply { get; set; }
        public string RegistrationDatePersian { get; set; }
    }
}
