/*
 * Public plain data holder; PollCount and Id are ints, while names, description, image and file
 * fields are strings.
 */
namespace StudentApp.DTO
{
    public class SchoolPollingMemberDto
    {
        public string RowNumber { get; set; }
        public int PollCount { get; set; }
        public int Id { get; set; }
        public string FullName { get; set; }
        public string Description { get; set; }
        public string Image { get; set; }
        public string VideoImageDownloadFile { get; set; }
    }
}
