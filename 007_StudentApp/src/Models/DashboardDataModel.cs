/*
 * Dashboard tile records: each has a name, a title, an enabled flag and a Data payload. The
 * payload holds a count plus text values such as group, staff, present percentage and last-absence
 * details, all kept as strings.
 */
namespace StudentApp.Models
{
    public class DashboardDataModel
    {
        public string Name { get; set; }
        public string Title { get; set; }
        public Data Data { get; set; }
        public bool IsEnabled { get; set; }
    }
    public class Data
    {
        public int Count { get; set; }
        public string Group { get; set; }
        public string Staff { get; set; }
        public string PresentPercentage { get; set; }
        public string LastAbsenceDate { get; set; }
        public string LastAbsencePeriod { get; set; }
        public string Time { get; set; }
    }
}
