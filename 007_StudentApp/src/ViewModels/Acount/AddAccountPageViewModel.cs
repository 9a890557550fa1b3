/*
 * Collects a school id, username and password and signs in with them to add another account.
 * AddCommand runs AddAction, which uses IsBusy to block repeat taps, disables the login button and
 * shows the platform loader while CallTokenAPI runs. CallTokenAPI checks the fields with
 * CheckValidation, requests a token, then loads user details with that token. It moves to the
 * switch-account page only when both steps succeed and addAccountPage is set. Validation messages
 * and exceptions are shown to the user as alerts.
 */
using StudentApp.DataAccess;
using StudentApp.Helpers;
using StudentApp.Interfaces;
using StudentApp.Views;
using StudentApp.Views.Account;
using System;
using System.Threading.Tasks;
using System.Linq;
using System.Windows.Input;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;

namespace StudentApp.ViewModels.Acount
{
    public class AddAccountPageViewModel : BaseViewModel
    {
        #region Commands

        public ICommand AddCommand { get; set; }

        #endregion

        #region PageDeclaration

        /// <summary>
        /// May be null; CallTokenAPI tests it before navigating, so a missing page skips navigation
        /// instead of throwing.
        /// </summary>
        public AddAccountPage addAccountPage { get; set; }
        public MagicLinkLogin magiclinkPage { get; set; }

        #endregion

        #region Properties

        private string _schoolid;
        public string Schoolid
        {
            get { return _schoolid; }
            set
            {
                SetProperty(ref _schoolid, value);
            }
        }

        private string _username;
        public string Username
        {
            get { return _username; }
            set
            {
                SetProperty(ref _username, value);
            }
        }

        private string _password;
        public string Password
        {
            get { return _password; }
            set
            {
                SetProperty(ref _password, value);
            }
        }
        private bool _loginButtonEnable = true;
        public bool loginButtonEnable
        {
            get { return _loginButtonEnable; }
            set
            {
                SetProperty(ref _loginButtonEnable, value);
            }
        }
        /// <summary>
        /// Forwarded unchanged as the last argument of TokenDataAccess.CallTokenAPI.
        /// </summary>
        public bool IsPasswordHash { get; set; }

        #endregion

        #region Default Constructor
        public AddAccountPageViewModel()
        {
            AddCommand = new Command(AddAction);
        }
        #endregion

        #region Actions
        public async void AddAction()
        {
            try
            {
                // IsBusy comes from BaseViewModel. A second tap while a request is still running
                // returns at once, so the token call never runs twice at the same time.
                if (IsBusy)
                    return;

                IsBusy = true;
                loginButtonEnable = false;
                Xamarin.Forms.DependencyService.Get<ILoaderInterface>().Show("");
                // CallTokenAPI catches its own exceptions and shows them in an alert, so reaching
                // the next line does not mean the sign-in succeeded.
                await CallTokenAPI();
                IsBusy = false;
                loginButtonEnable = true;
                Xamarin.Forms.DependencyService.Get<ILoaderInterface>().Hide();
            }
            catch (Exception e)
            {
                LoggerHelper.LogException(e);
                IsBusy = false;
                loginButtonEnable = true;
            }
        }

        public async Task CallTokenAPI()
        {
            try
            {
                string alertString = CheckValidation();
                if (string.IsNullOrEmpty(alertString))
                {
                    loginButtonEnable = false;
                    // The literal "VLE" and true are passed as they stand, together with the
                    // entered values and IsPasswordHash.
                    var tokenData = await TokenDataAccess.CallTokenAPI(Username, Password, Schoolid, "VLE", true, IsPasswordHash);
                    // The && chain short-circuits. User details are requested only when
                    // access_token is non-empty, and navigation also needs that request to return
                    // true and addAccountPage to be non-null. An empty token ends the method
                    // silently, with no alert.
                    if (!string.IsNullOrEmpty(tokenData.access_token) && await AccountSettingsDataAccess.GetUserDetailByToken("api/v1/vle/user/details", tokenData.access_token, Schoolid, Username, Password) && addAccountPage != null)
                    {
                        addAccountPage.GotoSwitchPage();
                    }
                }
                else
                {
                    string dismiss = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_OK"];
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("", alertString, dismiss);
                }
            }
            catch (Exception error)
            {
                // This path re-enables the button itself; on the normal path AddAction re-enables
                // it after this method returns.
                loginButtonEnable = true;
                LoggerHelper.LogException(error);
                string errorheader = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_Error"];
                string message = error.Message;
                string dismiss = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_OK"];
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(errorheader, message, dismiss);
            }
        }

        /// <summary>
        /// Returns null when every field passes. Otherwise it returns the localized message for the
        /// first failing rule, checked in the order school id, username, password. Inner spaces are
        /// rejected in the school id and password but allowed in the username; for example a school
        /// id of "AB 12" fails the second check.
        /// </summary>
        private string CheckValidation()
        {
            string alert = null;
            // IsNullOrWhiteSpace alone already covers null and "", so this rejects null, empty and
            // all-space input such as "   ".
            if (string.IsNullOrEmpty(Schoolid) || string.IsNullOrWhiteSpace(Schoolid))
            {
                alert = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_EnterSchoolID"];
            }
            else if (Schoolid.Any(char.IsWhiteSpace))
            {
                alert = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_EnterValueWithoutSpace"];
            }
            else if (string.IsNullOrEmpty(Username) || string.IsNullOrWhiteSpace(Username))
            {
                alert = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_EnterUsername"];
            }
            else if (string.IsNullOrEmpty(Password) || string.IsNullOrWhiteSpace(Password))
            {
                alert = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_EnterPassword"];
            }
            else if (Password.Any(char.IsWhiteSpace))
            {
                alert = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_EnterValueWithoutSpace"];
            }
            return alert;
        }
        #endregion
    }
}
