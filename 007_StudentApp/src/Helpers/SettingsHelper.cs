/*
 * Persists app settings and session data as key/value pairs through Xamarin.Essentials
 * Preferences. Each property reads and writes under a key equal to its own name. When nothing is
 * stored it returns a fixed default of 0, "" or false, so reads before any write are well defined.
 * Base URLs are stored per school under a composed key. Every set writes straight through with no
 * caching, and ClearAll wipes the whole store at once.
 */
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using Xamarin.Essentials;

namespace StudentApp.Helpers
{
    /// <summary>
    /// Preferences here resolves to Xamarin.Essentials.Preferences, because StudentApp.Models is
    /// not imported. That namespace has its own Preferences class, and importing it would make
    /// every call below ambiguous.
    /// </summary>
    public class SettingsHelper
    {
        private static ISettings AppSettings
        {
            get
            {
                return CrossSettings.Current;
            }
        }

        /// <summary>
        /// Returns 0 until the first write.
        /// </summary>
        public static int PageActionCount
        {
            get
            {
                return Preferences.Get("PageActionCount", 0);
            }
            set
            {
                Preferences.Set("PageActionCount", value);
            }
        }

        public static string DeviceToken
        {
            get
            {
                // An empty string means nothing is stored. A stored empty string and a missing key
                // read the same.
                return Preferences.Get("DeviceToken", "");
            }
            set
            {
                Preferences.Set("DeviceToken", value);
            }
        }

        public static string SavedPIN
        {
            get
            {
                return Preferences.Get("SavedPIN", "");
            }
            set
            {
                Preferences.Set("SavedPIN", value);
            }
        }

        public static bool IsBiometricAuthenticationEnabled
        {
            get
            {
                return Preferences.Get("IsBiometricAuthenticationEnabled", false);
            }
            set
            {
                Preferences.Set("IsBiometricAuthenticationEnabled", value);
            }
        }

        public static bool IsBiometricAlertDisplayed
        {
            get
            {
                return Preferences.Get("IsBiometricAlertDisplayed", false);
            }
            set
            {
                Preferences.Set("IsBiometricAlertDisplayed", value);
            }
        }

        /// <summary>
        /// These string values are stored as single opaque strings. Any structure inside them must
        /// be encoded and decoded by the caller.
        /// </summary>
        public static string SavedToken
        {
            get
            {
                return Preferences.Get("SavedToken", "");
            }
            set
            {
                Preferences.Set("SavedToken", value);
            }
        }
        public static string SavedUserDetailsList
        {
            get
            {
                return Preferences.Get("SavedUserDetailsList", "");
            }
            set
            {
                Preferences.Set("SavedUserDetailsList", value);
            }
        }

        public static string CurrentUser
        {
            get
            {
                return Preferences.Get("CurrentUser", "");
            }
            set
            {
                Preferences.Set("CurrentUser", value);
            }
        }

        public static string CurrentUserSchoolDetail
        {
            get
            {
                return Preferences.Get("CurrentUserSchoolDetail", "");
            }
            set
            {
                Preferences.Set("CurrentUserSchoolDetail", value);
            }
        }

        public static string SelectedCulture
        {
            get
            {
                return Preferences.Get("SelectedCulture", "");
            }
            set
            {
                Preferences.Set("SelectedCulture", value);
            }
        }

        /// <summary>
        /// Clears every key in the default preferences store. This includes flags, tokens, the PIN
        /// and all BaseUrl-{schoolId} entries, not only the properties declared here.
        /// </summary>
        public static void ClearAll()
        {
            Preferences.Clear();
        }

        public static bool CurrentUserUpdated
        {
            get
            {
                return Preferences.Get("CurrentUserUpdated", false);
            }
            set
            {
                Preferences.Set("CurrentUserUpdated", value);
            }
        }

        public static bool IsUserLoggedIn
        {
            get
            {
                return Preferences.Get("IsUserLoggedIn", false);
            }
            set
            {
                Preferences.Set("IsUserLoggedIn", value);
            }
        }

        /// <summary>
        /// Badge counts are strings that default to "". An empty value means never set, not zero.
        /// </summary>
        public static string NewsBadgeCount
        {
            get
            {
                return Preferences.Get("NewsBadgeCount", "");
            }
            set
            {
                Preferences.Set("NewsBadgeCount", value);
            }
        }

        public static string HomeworkBadgeCount
        {
            get
            {
                return Preferences.Get("HomeworkBadgeCount", "");
            }
            set
            {
                Preferences.Set("HomeworkBadgeCount", value);
            }
        }

        /// <summary>
        /// Feature flags default to false, so a module stays off until a value is written.
        /// </summary>
        public static bool IsHomeworkEnabled
        {
            get
            {
                return Preferences.Get("IsHomeworkEnabled", false);
            }
            set
            {
                Preferences.Set("IsHomeworkEnabled", value);
            }
        }

        public static bool IsNewsEnabled
        {
            get
            {
                return Preferences.Get("IsNewsEnabled", false);
            }
            set
            {
                Preferences.Set("IsNewsEnabled", value);
            }
        }

        public static bool IsBookmarkEnabled
        {
            get
            {
                return Preferences.Get("IsBookmarkEnabled", false);
            }
            set
            {
                Preferences.Set("IsBookmarkEnabled", value);
            }
        }

        public static bool ExamTimetablesShowExamRooms
        {
            get
            {
                return Preferences.Get("ExamTimetablesShowExamRooms", false);
            }
            set
            {
                Preferences.Set("ExamTimetablesShowExamRooms", value);
            }
        }

        public static bool ExamTimetablesShowSeatLocationInExamRooms
        {
            get
            {
                return Preferences.Get("ExamTimetablesShowSeatLocationInExamRooms", false);
            }
            set
            {
                Preferences.Set("ExamTimetablesShowSeatLocationInExamRooms", value);
            }
        }

        /// <summary>
        /// The key is composed from the school id: schoolId "42" gives "BaseUrl-42". A null
        /// schoolId gives "BaseUrl-".
        /// </summary>
        public static void SetBaseUrl(string schoolId, string baseUrl)
        {
            Preferences.Set($"BaseUrl-{schoolId}", baseUrl);
        }

        public static string BaseUrl(string schoolId)
        {
            // A school with no stored URL returns string.Empty.
            return Preferences.Get($"BaseUrl-{schoolId}", string.Empty);
        }

    }
}
