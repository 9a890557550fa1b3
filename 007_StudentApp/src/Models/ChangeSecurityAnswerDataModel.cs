/*
 * Carries a school ID, a user ID and an answer string.
 */
namespace StudentApp.Models
{
    public class ChangeSecurityAnswerDataModel
    {
       public int schoolid { get; set; }
       public int userid { get; set; }
       public string answer { get; set; }
    }
}
