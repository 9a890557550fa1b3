/*
 * Holds the relative REST routes, form-field key names and settings the app uses to talk to its
 * school server, plus one async helper that resolves a school's base URL. Routes with {0}, {1} or
 * {2} slots are filled with string.Format, while pairs named ...1 and ...2 (or Part1 and Part2)
 * sit on either side of an id. GetBaseUrl reads the per-school URL cached by SettingsHelper and
 * only asks DataAccess for it when that cache is empty or a refresh is forced. A fetched value is
 * written back so later calls can skip the network.
 */
using System.Threading.Tasks;
using StudentApp.Helpers;
namespace StudentApp.SupportingFiles
{
    public static class Constants
    {
        /// <summary>
        /// Members take implicit values Student = 0, Staff = 1, Parents = 2 and All = 3, so
        /// reordering them changes any stored or sent numeric value.
        /// </summary>
        public enum SystemMessageRecipientType
        {
            Student,
            Staff,
            Parents,
            All
        }



        public const string token = "token";
        public const string changePassword = "api/v1/vle/update/password";
        public const string SchoolInfo = "api/v1/school/details/";
        public const string LoginProcess_UserDetails = "api/v1/vle/user/details";
        /// <summary>
        /// Joining these around a person id gives a path such as "api/v1/person/" + id +
        /// "/messages/recipients/".
        /// </summary>
        public const string GetStudentContactListURLPart1 = "api/v1/person/";
        public const string GetStudentContactListURLPart2 = "/messages/recipients/";
        public const string GetConversationsURL = "/conversations";
        /// <summary>
        /// The three slots take the person id, message id and attachment id in that order;
        /// string.Format(GetMessageAttachment, 5, 9, 2) gives
        /// "/api/v1/person/5/messages/9/attachments/2".
        /// </summary>
        public const string GetMessageAttachment = "/api/v1/person/{0}/messages/{1}/attachments/{2}";
        public const string AccountSettings = "api/v1/vle/user/settings";
        /// <summary>
        /// The ...1 entries from here down all hold "/api/v1/students/". A student id goes after
        /// one of them and the matching ...2 entry after that, e.g. "/api/v1/students/" + 42 +
        /// "/vle/reports".
        /// </summary>
        public const string SubjectList1 = "/api/v1/students/";
        public const string SubjectList2 = "/vle/subjects/true";
        public const string GetUserPhoto = "api/v1/person/rawphoto/";
        public const string ReportList1 = "/api/v1/students/";
        public const string ReportList2 = "/vle/reports";
        public const string AttendanceList1 = "/api/v1/students/";
        public const string AttendanceList2 = "/vle/attendance";
        public const string BehaviourList1 = "/api/v1/students/";
        public const string BehaviourList2 = "/vle/behaviour";
        public const string BookmarkList = "/api/v1/vle/dashboard/widgets/bookmarks/";
        public const string AddBookmark = "/api/v1/vle/bookmarks";
        public const string ExamList1 = "/api/v1/students/";
        public const string ExamList2 = "/vle/exam/results";
        public const string NewsList = "api/v1/VLE/dashboard/widgets/news";
        public const string NewsRemove = "api/v1/VLE/dashboard/news/remove/";
        public const string ExamTimetableList1 = "/api/v1/students/";
        public const string ExamTimetableList2 = "/vle/exam/timetables";
        public const string LessonList1 = "/api/v1/students/";
        public const string LessonList2 = "/lessonplanlist";
        public const string LessonDetail1 = "/api/v1/students/";
        public const string LessonDetail2 = "/lessonPlans/";
        public const string SaveLessonPlan1 = "/api/v1/students/";
        public const string SaveLessonPlan2 = "/lessonplans/";
        public const string AcademicYear = "/api/v1/calendars/mcas/academiccalendar";
        public const string DeleteBookmark = "/api/v1/vle/bookmarks/";
        public const string QuizList = "/api/v1/students/";
        /// <summary>
        /// {0} takes the student id and {1} the quiz id, so string.Format(ArchieveQuiz, 12, 7)
        /// yields "api/v1/students/12/quizzes/7/archive".
        /// </summary>
        public const string ArchieveQuiz = "api/v1/students/{0}/quizzes/{1}/archive";
        public const string POST_QUIZ_ATTEMPT = "api/v1/students/{0}/quizzes/{1}/quizAttempt";
        public const string ForumList1 = "api/v1/forums/";
        public const string ForumList2 = "/topics";
        public const string ForumPostList1 = "api/v1/forums/topics/";
        public const string ForumPostList2= "/posts";
        public const string ForumPostSave1 = "api/v1/forums/topics/";
        public const string ForumPostSave2 = "/posts";
        public const string EventList = "api/v1/VLE/dashboard/widgets/calendarevents/";
        public const string RecentActivityList = "api/v1/VLE/dashboard/widgets/recentactivities/";
        public const string HomeworkList1 = "/api/v1/students/";
        public const string HomeworkList2 = "/homeworklist";
        /// <summary>
        /// HomeworkList3 is a third piece, "/homework/", which can follow the student id to address
        /// a single homework item.
        /// </summary>
        public const string HomeworkList3 = "/homework/";
        public const string UploadHomework1 = "/api/v1/students/";
        public const string UploadHomework2 = "/mobile/homework";
        public const string RegisterDeviceToken = "/api/v1/devices/register";
        public const string DeRegisterDeviceToken = "/api/v1/devices/deregister";
        public const string UpdateDeviceToken = "/api/v1/devices/update";
        public const string SaveUserActivity = "/api/v1/vle/user/activity";
        public const string StudentConfiguration = "/api/v1/vle/configuration/";
        /// <summary>
        /// Holds four configuration key names in one comma-separated string, a form that fits the
        /// keys={0} slot of SchoolConfigurationItems.
        /// </summary>
        public const string checkStatusKeys = "VLELessonPlanModuleEnabled,VLEExamTimetablesShowExamRooms,VLEExamTimetablesShowSeatLocationInExamRooms,VLEStudentPortalPageTitle";
        public const string DashboardList = "api/v1/VLE/dashboard/mobiledashboard";
        public const string SchoolConfigurationItems = "api/v1/school/config?keys={0}";
        /// <summary>
        /// The GET and POST homework-message routes share one path, so the HTTP verb alone tells
        /// them apart. {0} is the student id and {1} the homework id.
        /// </summary>
        public const string GET_HOMEWORK_MESSAGES = "/api/v1/students/{0}/homework/{1}/message";
        public const string POST_HOMEWORK_MESSAGE = "/api/v1/students/{0}/homework/{1}/message";
        public const string GET_HOMEWORK_MESSAGE_FILE = "/api/v1/students/homework/message/{0}";
        public const string POST_HOMEWORK_MESSAGES_READ = "/api/v1/students/{0}/homework/{1}/message/read";
        /// <summary>
        /// Unlike SchoolConfigurationItems, this route has its key fixed in the query string, so it
        /// needs no formatting.
        /// </summary>
        public const string GET_HOMEWORK_MESSAGING_ENABLED = "/api/v1/vle/configuration/keys?keys=VLEEnableHomeworkMessage";
        public const string POST_HOMEWORK_MESSAGE_ATTACHMENT = "api/v1/students/{0}/homework/{1}/message/document";

        //clubs
        public const string AvailableClubs_Get = "api/v1/vle/clubsandtrips/Available/{0}";
        /// <summary>
        /// The Available, Enrolled and WaitingList routes take one value in {0}. The detail,
        /// attachment, enrol and waiting-list routes below need two values, {0} and {1}.
        /// </summary>
        public const string EnrolledClubs_Get = "api/v1/vle/clubsandtrips/Enrolled/{0}";
        public const string WaitingListClubs_Get = "api/v1/vle/clubsandtrips/WaitingList/{0}";
        public const string ClubDetails_Get = "api/v1/vle/clubsandtrips/GetClubDetail/{0}/{1}";
        public const string ClubAttachment_Get = "api/v1/vle/clubsandtrips/GetClubAttachments/{0}/{1}";
        public const string CheckAndEnrolStudentClub = "api/v1/vle/clubsandtrips/CheckAndEnrolStudent/{0}/{1}";
        public const string AddToWaitingListClub = "api/v1/vle/clubsandtrips/AddToClubWaitingList/{0}/{1}";

        /// <summary>
        /// Returns the school's base URL. It returns null when nothing is cached (or a refresh is
        /// asked for) and the fetch yields nothing.
        /// </summary>
        public static async Task<string>GetBaseUrl(string schoolId,bool shouldUpdate=false)
        {
            string url = SettingsHelper.BaseUrl(schoolId);
            // A fetch is made when nothing is cached or shouldUpdate is true. Otherwise the cached
            // value is returned at once with no network call.
            if (string.IsNullOrEmpty(url) || shouldUpdate)
            {
                url = await DataAccess.DataAccess.GetBaseUrl(schoolId);
                if (!string.IsNullOrEmpty(url))
                {
                    // Only a non-empty result is cached, so a failed fetch never overwrites a
                    // stored URL.
                    SettingsHelper.SetBaseUrl(schoolId, url);
                    Serilog.Log.Logger.Verbose("Updated: {BaseUrl} for the school: {School}", url, schoolId);
                }
                else
                {
                    Serilog.Log.Logger.Fatal("GetBaseUrl failed! Can't get base url for {School}", schoolId);
                    // With shouldUpdate true this returns null even if a URL was cached before.
                    // For example, with "A" cached and an empty fetch result, the caller gets null
                    // while SettingsHelper still holds "A".
                    return null;
                }
            }
            return url;
        }
        public static string FORGOT_PASSWORD_LINK = "https://vle.schoolportal.example/Auth/Forgot";

        /// <summary>
        /// From here the values are static fields, not const. They are set when the type is
        /// initialized and can be reassigned at runtime, while the const routes above are copied
        /// into callers at compile time.
        /// </summary>
        public static string username = "username";
        public static string password = "password";

        public static string schoolId = "schoolId";
        public static string userType = "userType";
        public static string apiSource = "apiSource";
        public static string grant_Type = "grant_Type";


        //change password
        public static string newPassword = "newPassword";
        public static string currentPassword = "currentPassword";


        public static string recipientType = "recipientType";
        public static string pageSize = "pageSize";
        public static string pageNumber = "pageNumber";
        public static string searchPhrase = "searchPhrase";

        //VLE
        public static string applicationID = "application_id";
        public static string applicationSecret = "application_secret";
        public static string APP_CENTER_ANALYTICS_ANDROIDKEY = "android=<APP_CENTER_ANDROID_APP_SECRET>;";
        public static string APP_CENTER_ANALYTICS_IOSKEY = "ios=<APP_CENTER_IOS_APP_SECRET>;";

        /// <summary>
        /// This is read once, when the class is first initialized. ?? only replaces a null result,
        /// so an unset VLE_SERVER_URL uses the fallback, but a variable set to an empty value is
        /// kept as is.
        /// </summary>
        public static string MIS_BASE_URL = System.Environment.GetEnvironmentVariable("VLE_SERVER_URL") ?? "https://mis.schoolportal.example/nucleus/api";
        /// <summary>
        /// These are the same paths as RegisterDeviceToken, DeRegisterDeviceToken and
        /// UpdateDeviceToken, but without the leading slash.
        /// </summary>
        public static string NOTIFICATION_REGISTER = "api/v1/devices/register";
        public static string NOTIFICATION_UNREGISTER = "api/v1/devices/deregister";
        public static string NOTIFICATION_UPDATE = "api/v1/devices/update";
        public static string ResourceDataGet = "api/v1/homework/resources/";
        public static string HomeworkResourceDataGet = "api/v1/homework/";

        public static string BehaviourEventHeaders_Get = "api/v1/vle/configuration/behaviourEventColumns";
        public static string MagicLink_Get = "api/v1/vle/MagicLink";
        public static string GetStudentAppMinimumVersion= "api/v1/devices/getStudentAppMinimumVersion";

        public static string interstitialAd_AdUnitId_android = "<ADMOB_INTERSTITIAL_AD_UNIT_ID_ANDROID>";
        public static string bannerAd_AdUnitId_android = "<ADMOB_BANNER_AD_UNIT_ID_ANDROID>";
        public static string interstitialAd_AdUnitId_ios = "<ADMOB_INTERSTITIAL_AD_UNIT_ID_IOS>";
        public static string bannerAd_AdUnitId_ios = "<ADMOB_BANNER_AD_UNIT_ID_IOS>";
    }
}
