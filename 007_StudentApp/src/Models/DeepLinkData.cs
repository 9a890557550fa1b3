/*
 * Holds deep-link values: school id, base URL, a name/value pair, an expiry time and an
 * IsPasswordHash flag.
 */
using System;

namespace StudentApp.Models
{
    public class DeepLinkData
    {
        public DateTime ExpiryDate { get; set; }
        public string SchoolID { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public string BaseUrl { get; set; }
        public bool IsPasswordHash { get; set; }
    }
}
