/*
 * Public plain data holder with no logic: numeric Id and PollingId, question text and link, a file
 * field, and exactly five separate reply strings.
 */
namespace StudentApp.DTO
{
    public class PollingMemberDto
    {
        public string RowNumber { get; set; }
        public int Id { get; set; }
        public int PollingId { get; set; }
        public string Question { get; set; }
        public string QuestionUrl { get; set; }
        public string VideoImageDownloadFile { get; set; }
        public string Reply1 { get; set; }
        public string Reply2 { get; set; }
        public string Reply3 { get; set; }
        public string Reply4 { get; set; }
        public string Reply5 { get; set; }
    }
}
