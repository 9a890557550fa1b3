/*
 * Runs the login screen. ContinueCommand calls ContinueAction, which blocks repeat taps with
 * IsBusy, disables the button, shows the loader and checks the minimum app version; if the app is
 * too old, it opens the store and stops. Otherwise it calls CallTokenAPI. CallTokenAPI validates
 * the fields, requests a token, loads user details with it, and on success marks the user logged
 * in, builds a NavPage, registers the device and makes that page the main page. Validation
 * messages and exceptions appear as alerts with localized text.
 */
using System;
using System.Windows.Input;
using StudentApp.Helpers;
using StudentApp.Interfaces;
using StudentApp.SupportingFiles;
using StudentApp.Views;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using StudentApp.DataAccess;
using StudentApp.Models;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using System.Linq;
using Plugin.LatestVersion;

namespace StudentApp.ViewModels
{
    public class LoginPageViewModel : BaseViewModel
    {
        private string _schoolid;
        private string _username;
        private string _password;
        /// <summary>
        /// Starts true so the button can be used before any login attempt.
        /// </summary>
        private bool _loginButtonEnable = true;

        public ICommand ContinueCommand { get; set; }
        public string Schoolid
        {
            get => _schoolid;
            set => SetProperty(ref _schoolid, value);
        }
        public string Username
        {
            get => _username;
            set => SetProperty(ref _username, value);
        }
        public string Password
        {
            get => _password;
            set => SetProperty(ref _password, value);
        }
        public bool loginButtonEnable
        {
            get => _loginButtonEnable;
            set => SetProperty(ref _loginButtonEnable, value);
        }

        /// <summary>
        /// Passed unchanged to TokenDataAccess.CallTokenAPI; nothing in this class assigns it.
        /// </summary>
        public bool IsPasswordHash { get; set; }

        public LoginPageViewModel()
        {
            ContinueCommand = new Command(ContinueAction);
        }

        /// <summary>
        /// Continue Action
        /// </summary>
        public async void ContinueAction()
        {
            try
            {
                // Re-entry guard: a tap while a login is still running returns at once, so two
                // token requests cannot overlap.
                if (IsBusy)
                    return;

                IsBusy = true;
                loginButtonEnable = false;
                DependencyService.Get<ILoaderInterface>().Show("");

                try
                {
                    // If the installed version is below the minimum, the user is told to update
                    // and login does not go ahead.
                    if (!await Global.CheckStudentAppMinimumVersion())
                    {
                        DependencyService.Get<ILoaderInterface>().Show("");

                        IsBusy = false;
                        loginButtonEnable = true;
                        DependencyService.Get<ILoaderInterface>().Hide();

                        string msg = LocalizationResourceManager.Current["Common_ForceUpdateMessage"];
                        string ok = LocalizationResourceManager.Current["Common_OK"];

                        await Application.Current.MainPage.DisplayAlert("", msg, ok);

                        // Returns after opening the store page, so CallTokenAPI is never reached
                        // on this path.
                        await CrossLatestVersion.Current.OpenAppInStore();
                        return;
                    }
                }
                catch (Exception ex)
                {
                    // A failure of the version check itself is only logged, and the login
                    // continues with the token call below.
                    Serilog.Log.Logger.Error(ex, "AddAccountPage - CheckParentAppMinimumVersion failed!");
                }

                // CallTokenAPI catches its own exceptions, so the busy flag, button and loader
                // reset below also run when login fails.
                await CallTokenAPI();

                IsBusy = false;
                loginButtonEnable = true;
                DependencyService.Get<ILoaderInterface>().Hide();
            }
            catch (Exception ex)
            {
                // Resets the busy flag and the button so the user can try again after an
                // unexpected error.
                LoggerHelper.LogException(ex);
                IsBusy = false;
                loginButtonEnable = true;
            }
        }

        /// <summary>
        /// CallTokenAPI
        /// </summary>
        public async Task CallTokenAPI()
        {
            try
            {
                // An empty string means every field passed; any other value is the message to
                // show.
                var validationMessage = CheckValidation();
                if (string.IsNullOrEmpty(validationMessage))
                {
                    var TokenResult = await TokenDataAccess.CallTokenAPI(Username, Password, Schoolid, "VLE", true, IsPasswordHash);
                    // When the token is null or empty, or the detail call below returns false, the
                    // method ends with no alert and the user stays on this page.
                    if (TokenResult.access_token != "" && TokenResult.access_token != null)
                    {
                        bool isSuccessDetails = await AccountSettingsDataAccess.GetUserDetailByToken("api/v1/vle/user/details", TokenResult.access_token, Schoolid, Username, Password);

                        if (isSuccessDetails)
                        {
                            // A new NavPage is stored in Global.BaseNavePage before it becomes the
                            // main page, and device registration is awaited in between.
                            // TokenRegister swallows its own errors, so a failed registration does
                            // not stop navigation.
                            SettingsHelper.CurrentUserUpdated = false;
                            SettingsHelper.IsUserLoggedIn = true;
                            Global.showAuthenticationAlertOnce = false;
                            Global.BaseNavePage = new NavPage();
                            await TokenRegister();
                            Application.Current.MainPage = Global.BaseNavePage;
                        }
                    }
                }
                else
                {
                    string ok = LocalizationResourceManager.Current["Common_OK"];
                    await Application.Current.MainPage.DisplayAlert("", validationMessage, ok);
                }

            }
            catch (Exception ex)
            {
                // Any exception from the token or detail calls is logged and its raw message shown
                // in an error alert.
                loginButtonEnable = true;
                LoggerHelper.LogException(ex);


                var error = LocalizationResourceManager.Current["Common_Error"];
                var ok = LocalizationResourceManager.Current["Common_OK"];
                await Application.Current.MainPage.DisplayAlert(error, ex.Message, ok);
            }
        }

        /// <summary>
        /// Registers this device for the logged-in user by sending the device identifier, the
        /// selected user's Id, a platform label and the stored device token. Any platform other
        /// than iOS is reported as ANDROID, and errors are only logged.
        /// </summary>
        public async Task TokenRegister()
        {
            try
            {
                string deviceType = "";
                if (Device.RuntimePlatform == Device.iOS)
                {
                    deviceType = "IOS";
                }
                else
                {
                    deviceType = "ANDROID";
                }


                // Needs Global.SelectedUserDetailModel to be set. A null here throws and is caught
                // and logged below.
                await TokenDataAccess.CallAPIForRegisterDevice(DependencyService.Get<IDevice>().GetIdentifier(), Global.SelectedUserDetailModel.Id.ToString(), deviceType, SettingsHelper.DeviceToken);



            }
            catch (Exception ex)
            {
                LoggerHelper.LogException(ex);
            }
        }

        /// <summary>
        /// Checks the fields in a fixed order and returns the first failing message, or an empty
        /// string. For example, Schoolid "AB 12" gives the no-space message, and Username is not
        /// checked. School id and password may not contain whitespace anywhere, but username may.
        /// An exception's message is returned, so the caller treats it as a failed validation.
        /// </summary>
        private string CheckValidation()
        {
            string result = "";

            try
            {

                if (string.IsNullOrEmpty(Schoolid) || (string.IsNullOrWhiteSpace(Schoolid)))
                {
                    result = LocalizationResourceManager.Current["Common_EnterSchoolID"];
                }
                else if (Schoolid.Any(char.IsWhiteSpace))
                {
                    result = LocalizationResourceManager.Current["Common_EnterValueWithoutSpace"];
                }
                else if (string.IsNullOrEmpty(Username) || (string.IsNullOrWhiteSpace(Username)))
                {
                    result = LocalizationResourceManager.Current["Common_EnterUsername"];
                }
                else if ((string.IsNullOrEmpty(Password) || (string.IsNullOrWhiteSpace(Password))))
                {
                    result = LocalizationResourceManager.Current["Common_EnterPassword"];
                }
                else if (Password.Any(char.IsWhiteSpace))
                {
                    result = LocalizationResourceManager.Current["Common_EnterValueWithoutSpace"];
                }

                return result;

            }
            catch (Exception ex)
            {
                result = ex.Message;
                return result;
            }
        }

    }


}
