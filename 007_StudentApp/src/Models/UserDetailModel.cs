/*
 * Describes a user account record with nested display preferences. These types hold values only
 * and contain no logic.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace StudentApp.Models
{
    public class Properties
    {
        public string Theme { get; set; }
        public string NavbarColour { get; set; }
        public string SideMenuColour { get; set; }
    }

    /// <summary>
    /// This class shares its name with Xamarin.Essentials.Preferences, which SettingsHelper uses. A
    /// file that imports both namespaces must qualify one of them.
    /// </summary>
    public class Preferences
    {
        /// <summary>
        /// Version is a double, so comparisons are on numeric values, not version strings.
        /// </summary>
        public double Version { get; set; }
        public Properties Properties { get; set; }
        public List<object> Widgets { get; set; }
    }

    public class UserDetailModel
    {
        public int Id { get; set; }
        public string FullName { get; set; }
        public string LoginName { get; set; }
        public string Password { get; set; }
        public string EmailAddress { get; set; }
        public bool IsUserEmailValidated { get; set; }
        public string MemorableInformation { get; set; }
        public int SchoolId { get; set; }
        public bool IsExpired { get; set; }
        /// <summary>
        /// Refers to the Preferences class above, because it is in the same namespace.
        /// </summary>
        public Preferences Preferences { get; set; }
        public int ModifiedBy { get; set; }
        /// <summary>
        /// These object-typed members hold a value of any kind. Readers must check the runtime type
        /// before using it.
        /// </summary>
        public object WindowsAccountName { get; set; }
        public object DataSource { get; set; }
        public DateTime LastUpdateNotification { get; set; }
        public object IsAdminUser { get; set; }
        public string DropBoxToken { get; set; }
        public string DropBoxTokenSecret { get; set; }
        public string GoogleDriveAccessToken { get; set; }
        public string GoogleDriveRefreshToken { get; set; }
        public string SharePointConnectionString { get; set; }
        public string OneDriveAccessToken { get; set; }
        public string OneDriveRefreshToken { get; set; }
        public string photo { get; set; }
        public bool IsHashedPassword { get; set; }
        public bool IsSelected { get; set; }
        public string SchoolName { get; set; }
    }
}
