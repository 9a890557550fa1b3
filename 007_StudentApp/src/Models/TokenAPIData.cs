/*
 * Token response fields, with expires_in held as text, not a number.
 */
namespace StudentApp.Models
{
    public class TokenAPIData
    {
        public string access_token { get; set; }
        public string token_type { get; set; }
        public string expires_in { get; set; }
    }
}
