using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using StudentApp.DataAccess;
using StudentApp.Helpers;
using StudentApp.Interfaces;
using StudentApp.Models;
using StudentApp.Views;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

/// <summary>
/// Global : For all fixed and App level static variables 
/// </summary>
namespace StudentApp.SupportingFiles
{
    /// <summary>
    /// Global class
    /// </summary>

    public static class Global
    {

        #region variables

        public static bool IsForceUpdateEnabled {get;set;}=false; 
        public static List<QuizQuestionAnswerUpdated> CurrentQuizAnswers { get; set; } = new List<QuizQuestionAnswerUpdated>();
        public static bool showAuthenticationAlertOnce = false;
        public static bool ShouldRefreshDashboard { get; set; } = true;
        public static bool IsHomeworkEnabled = true;
        public static bool IsNewsEnabled = true;
        public static bool IsBookmarkEnabled = true;
        public static bool HasAppLaunched { get;set;} = false;
        public static bool HomeworkAndNewsRedirectOrNot = false;
        public static int LessonPlanCount = 0;
        public static string DeviceToken = "";
        public static string appVersion = string.Empty;
        public static List<PersonList> CachedListOfPeople { get; set; } = new List<PersonList>();
        public static List<Conversation> CachedListOfConversations { get; set; } = new List<Conversation>();
        #endregion

        #region methods

        //Static Collections for Exntentions
        public static List<string> extensioCollection = new List<string>();


        public static DateTime TimetableCacheStartDate;

        public static string TimetableCache
        {
            get;
            set;
        }

        public static int PageActionCount
        {
            get
            {
                return SettingsHelper.PageActionCount;
            }

            set
            {
                SettingsHelper.PageActionCount = value;
            }
        }

        public static void ShowReviewUI()
        {
            try
            {
                DependencyService.Get<IInAppReview>().LaunchReview();
            }
            catch (Exception)
            {

            }
        }
        public static string MessageBadgeCount
        {
            get;
            set;
        }

        public static string NewsBadgeCount
        {
            get;
            set;
        }

        public static StudentConfigurationDataModel studentConfigurationDataModel { get; set; }

        public static NavPage BaseNavePage { get; set; } = null;

        public static string SelectedUserImageBase64 { get; set; }
        public static NavigationPage page1 { get; set; }
        public static NavigationPage page2 { get; set; }
        public static NavigationPage page3 { get; set; }
        public static NavigationPage page4 { get; set; }
        public static NavigationPage page5 { get; set; }

        public static Common HideKeyboard = new Common();

        //Current USer Info
        public static UserDetailModel SelectedUserDetailModel
        {
            get
            {
                if (string.IsNullOrEmpty(SettingsHelper.CurrentUser))
                {
                    return null;
                }
                else
                {
                    return JsonConvert.DeserializeObject<UserDetailModel>(SettingsHelper.CurrentUser);
                }
            }
            set
            {
                SettingsHelper.CurrentUser = JsonConvert.SerializeObject(value);

            }
        }

        public static async Task GetToken()
        {
            if (Global.SelectedUserDetailModel != null)
            {
                var password = Global.SelectedUserDetailModel.Password;
                await TokenDataAccess.CallTokenAPI(Global.SelectedUserDetailModel.LoginName, Global.SelectedUserDetailModel.Password, Global.SelectedUserDetailModel.SchoolId.ToString(), "VLE",false, Global.SelectedUserDetailModel.IsHashedPassword);
            }
        }

        //Get School Details 
        public static async Task GetSchoolDetails(string SchoolId)
        {
            await AccountSettingsDataAccess.CallAPIToGetSchoolInfomation(SchoolId);
        }

        //Get School Details for selected student
        public static async Task GetSchoolDetailsForSelectedStudent()
        {
            await AccountSettingsDataAccess.CallAPIToGetSchoolInfomation(SelectedUserDetailModel.SchoolId.ToString());
        }

        //Current User's School details
        public static SchoolInformationModel CurrentUserSchoolDetailModel
        {
            get
            {
                if (string.IsNullOrEmpty(SettingsHelper.CurrentUserSchoolDetail))
                {
                    return null;
                }
                else
                {
                    return JsonConvert.DeserializeObject<SchoolInformationModel>(SettingsHelper.CurrentUserSchoolDetail);
                }
            }
            set
            {
                SettingsHelper.CurrentUserSchoolDetail = JsonConvert.SerializeObject(value);

            }
        }

        #region USER Related
        //TO Keap UserDetails in List

        /// <summary>
        /// Local Storage variable for saved User Details
        /// </summary>
        public static List<UserDetailModel> SavedUserDetailsList
        {
            get
            {
                if (string.IsNullOrEmpty(SettingsHelper.SavedUserDetailsList))
                {
                    return new List<UserDetailModel>();
                }
                else
                {
                    return JsonConvert.DeserializeObject<List<UserDetailModel>>(SettingsHelper.SavedUserDetailsList);
                }
            }
            set
            {
                SettingsHelper.SavedUserDetailsList = JsonConvert.SerializeObject(value);

            }
        }

        public static void AddUserDetailsInList(UserDetailModel newUserToAdd)
        {
            if (SavedUserDetailsList.Where(u => u.Id == newUserToAdd.Id).Count() == 0)
            {
                List<UserDetailModel> ListOfUser = new List<UserDetailModel>();
                foreach (var user in SavedUserDetailsList)
                {
                    ListOfUser.Add(user);
                }
                ListOfUser.Add(newUserToAdd);
                Global.SavedUserDetailsList = ListOfUser;
            }

        }

        public static void UpdateUserDetailsInList(UserDetailModel UserToUpdate)
        {

            if (SavedUserDetailsList.Where(u => u.Id == UserToUpdate.Id).Count() > 0)
            {
                List<UserDetailModel> ListOfUser = new List<UserDetailModel>();
                foreach (var user in SavedUserDetailsList)
                {
                    if (user.Id == UserToUpdate.Id)
                    {
                        ListOfUser.Add(UserToUpdate);
                    }
                    else
                    {
                        ListOfUser.Add(user);
                    }

                }
                Global.SavedUserDetailsList = ListOfUser;
            }

        }

        //Function to Remove User
        public static void RemoveUserDetailsInList(int newUserIdToRemove)
        {
            List<UserDetailModel> ListOfUser = new List<UserDetailModel>();
            foreach (var user in Global.SavedUserDetailsList)
            {
                if (user.Id != newUserIdToRemove)
                {
                    ListOfUser.Add(user);
                }
            }
            Global.SavedUserDetailsList = ListOfUser;
        }

        // to Set Active Account
        public async static void SetSelectedAccountAsync(int selectedUserId)
        {
            List<UserDetailModel> ListOfUser = new List<UserDetailModel>();
            foreach (var user in Global.SavedUserDetailsList)
            {
                if (user.Id == selectedUserId)
                {
                    user.IsSelected = true;
                    Global.SelectedUserDetailModel = user;
                }
                else
                {
                    user.IsSelected = false;
                }
                ListOfUser.Add(user);
            }
            Global.SavedUserDetailsList = ListOfUser;

            //To get school details for selected student
            await GetSchoolDetailsForSelectedStudent();

        }
        #endregion

        /// <summary>
        /// Check restrictedDocument
        /// </summary>
        /// <param name="extention"></param>
        /// <returns></returns>
        public static bool CheckRestrictedDocument(string extention)
        {

            if (extensioCollection.Count == 0)
            {
                extensioCollection.Add(".7z");
                extensioCollection.Add(".cbr");
                extensioCollection.Add(".rar");
                extensioCollection.Add(".sitx");
                extensioCollection.Add(".tar");
                extensioCollection.Add(".gz");
                extensioCollection.Add(".zip");
                extensioCollection.Add(".zipx");
                extensioCollection.Add(".apk");
                extensioCollection.Add(".app");
                extensioCollection.Add(".bat");
                extensioCollection.Add(".cgi");
                extensioCollection.Add(".com");
                extensioCollection.Add(".exe");
                extensioCollection.Add(".gadget");
                extensioCollection.Add(".jar");
                extensioCollection.Add(".wsf");
                extensioCollection.Add(".dex");
                extensioCollection.Add(".gz");
                extensioCollection.Add(".dll");
                extensioCollection.Add(".java");
            }
            if (extensioCollection.Contains(extention))
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        /// <summary>
        /// connectivity Event Handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            try
            {
                if (e.NetworkAccess != NetworkAccess.Internet)
                    CheckConnectionPopUpAsync();
            }
            catch (Exception ex)
            {
#if DEBUG
                Console.WriteLine("Exception Global : " + ex);
#endif
                LoggerHelper.LogException(ex);
            }
        }

        /// <summary>
        /// Check NetworkAccess
        /// </summary>
        public static async Task CheckConnectionPopUpAsync()
        {
            try
            {
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    string message = LocalizationResourceManager.Current["Common_NoInternetConnection"];
                    
                    string okMessage = LocalizationResourceManager.Current["Common_OK"];
                    await (Application.Current.MainPage).DisplayAlert("", message, okMessage);
                }
            }
            catch (Exception ex)
            {
#if DEBUG
                Console.WriteLine("Exception CheckConnectionPopUpAsync : " + ex);
#endif
                LoggerHelper.LogException(ex);
            }
        }

        public static string CurrentDeepLink { get; set; }

        public static List<string> GetHyperlinks(string message)
        {
            var list = new List<string>();
            var regex = new Regex("(www).([\\w\\-_]+(?:(?:\\.[\\w\\-_]+)+))([\\w\\-\\.,@?^=%&amp;:/~\\+#]*[\\w\\-\\@?^=%&amp;/~\\+#])?");
            foreach (Match match in regex.Matches(message))
            {
                list.Add(match.Value);
            }
            return list;
        }

        public static async Task UpdateBaseUrl()
        {
            try
            {
                if (SelectedUserDetailModel != null)
                {
                    await Constants.GetBaseUrl(SelectedUserDetailModel.SchoolId.ToString(), true);
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Logger.Error(ex, "UpdateBaseUrl failed!");
            }
        }

        public static void UpdatePassword(UserDetailModel updatedDetails)
        {
            try
            {
                if (!string.IsNullOrEmpty(updatedDetails.Password) && !updatedDetails.Password.Equals(SelectedUserDetailModel.Password))
                {
                    Serilog.Log.Logger.Information("Will update password");
                    updatedDetails.IsHashedPassword = true;
                    // update conent settigns
                    var savedUsers = SavedUserDetailsList;
                    var foundUser = savedUsers.FirstOrDefault(a => a.SchoolId == SelectedUserDetailModel.SchoolId && a.LoginName == SelectedUserDetailModel.LoginName);
                    if (foundUser != null)
                    {
                        foundUser.Password = updatedDetails.Password;
                        foundUser.IsHashedPassword = true;
                    }

                    SavedUserDetailsList = savedUsers;

                    Serilog.Log.Logger.Information("Did update password");
                }
                else
                {
                    updatedDetails.Password = SelectedUserDetailModel.Password;
                    updatedDetails.IsHashedPassword = SelectedUserDetailModel.IsHashedPassword;
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Logger.Error(ex, "UpdatePassword() failed!!!");
            }
        }
        public static async Task<bool> CheckStudentAppMinimumVersion()
        {
            try
            {
                string minimumVersion = await new AccountSettingsDataAccess().GetStudentAppMinimumVersion();
                
                minimumVersion = minimumVersion.Replace("\"", "");

                if(!string.IsNullOrEmpty(minimumVersion))
                {
                    List<int> minimumVersionSLs= minimumVersion.Split('.').Select(int.Parse).ToList();
                    if(minimumVersionSLs.Count < 2)
                    {
                        Serilog.Log.Error("Can't parse allowed version number!");
                        return true;
                    }

                    if(string.IsNullOrEmpty(appVersion))
                    {
                        Serilog.Log.Error("Can't get current version!");
                        return true;                        
                    }
                    List<int> currentSLs = appVersion.Split('.').Select(int.Parse).ToList();
                    if(currentSLs.Count < 2)
                    {
                        Serilog.Log.Error("Can't parse current version number!");
                        return true;
                    }
                    if(currentSLs[0] == minimumVersionSLs[0])
                    {
                        if(currentSLs[1] < minimumVersionSLs[1])
                        {
                            Serilog.Log.Warning("App current version is lower than minimum allowed version! Can't use online payment!");
                            return false;
                        }
                    }
                    else if (currentSLs[0] < minimumVersionSLs[0])
                    {
                        Serilog.Log.Warning("App current version {CurrentVersion} is lower than minimum allowed {MinimumAllowedVersion} version! Can't use online payment!", appVersion, minimumVersion);
                        return false;
                    }                    
                }
                else
                {
                    Serilog.Log.Error("GetParentAppMinimumVersion() returned null or empty");
                }

                return true;
            }
            catch (Exception ex)
            {
                Serilog.Log.Logger.Error(ex, "CheckParentAppMinimumVersion");
                return true;
            }
        }
        #endregion
    }

}
