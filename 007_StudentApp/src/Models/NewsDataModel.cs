/*
 * Carries one news item's identifiers, title, description and date, the date kept as text.
 */
namespace StudentApp.Models
{
    public class NewsDataModel
    {
        public int NewsID { get; set; }
        public int SpaceID { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string NewsDate { get; set; }
    }
}
