/*
 * Plain data holder of six string auto-properties with no logic; row number and registration date
 * are kept as text.
 */
namespace StudentApp.DTO
{
    internal class ActivityBook
    {
        public string RowNumber { get; set; }
        public string ClassActivityTitle { get; set; }
        public string ClassActivityText { get; set; }
        public string ClassActivityFile { get; set; }
        public string ClassActivityPath { get; set; }
        public string RegistrationDate { get; set; }
    }
}
