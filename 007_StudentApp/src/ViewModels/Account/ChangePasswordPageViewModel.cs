/*
 * Drives a change-password screen. The bound command runs ChangePasswordAction, which guards with
 * IsBusy and shows a loader. CallChangePasswordAPI then checks the three bound password fields
 * with CheckValidation and either shows the first failure message or sends a field dictionary to
 * ChangePassword. ChangePassword posts through AccountSettingsDataAccess and branches on the
 * response string. On success it updates Global's SelectedUserDetailModel with the new password
 * and school name, saves it back to the stored list, and calls the page's
 * ChangePasswordNavigation. The changePasswordPage property must be set before a success or empty
 * response arrives, or that navigation call throws and the error is only logged.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using StudentApp.SupportingFiles;
using static StudentApp.SupportingFiles.Global;
using StudentApp.Helpers;
using Newtonsoft.Json;
using StudentApp.Models;
using StudentApp.DataAccess;
using Xamarin.CommunityToolkit.Helpers;
using System.Linq;
using StudentApp.CustomControls;
using StudentApp.Views.Account;

namespace StudentApp.ViewModels.Account
{
    public class ChangePasswordPageViewModel : BaseViewModel
    {
        #region Private Variables
        private string _CurrentPassword;
        private string _NewPassword;
        private string _ConfirmNewPassword;
        private int _userId;
        #endregion

        #region Commands
        public ICommand ChangePasswordCommand
        {
            get;
            set;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Set by the owning page; ChangePassword calls its ChangePasswordNavigation after a
        /// success or an empty response.
        /// </summary>
        public ChangePasswordPage changePasswordPage
        {
            get;
            set;
        }

        public string CurrentPassword
        {
            get
            {
                return _CurrentPassword;
            }
            set
            {
                SetProperty(ref _CurrentPassword, value);
            }
        }
        public string NewPassword
        {
            get
            {
                return _NewPassword;
            }
            set
            {
                SetProperty(ref _NewPassword, value);
            }
        }
        public string ConfirmNewPassword
        {
            get
            {
                return _ConfirmNewPassword;
            }
            set
            {
                SetProperty(ref _ConfirmNewPassword, value);
            }
        }
        public int UserId
        {
            get
            {
                return _userId;
            }
            set
            {
                SetProperty(ref _userId, value);
            }
        }

        #endregion

        #region Public Methods
        public ChangePasswordPageViewModel()
        {
            // Command runs an async void method, so the command returns before the request
            // finishes and errors must be handled inside the action.
            ChangePasswordCommand = new Command(ChangePasswordAction);
        }

        public async void ChangePasswordAction()
        {
            try
            {
                // A second tap while a request is running returns here without doing anything.
                if (IsBusy)
                {
                    return;
                }
                IsBusy = true;
                DependencyService.Get<Interfaces.ILoaderInterface>().Show();

                // CallChangePasswordAPI catches its own exceptions, so the catch below is reached
                // only if the loader service itself throws.
                await CallChangePasswordAPI();
                IsBusy = false;
                DependencyService.Get<Interfaces.ILoaderInterface>().Hide();
                
            }
            catch (Exception ex)
            {
                LoggerHelper.LogException(ex);
                IsBusy = false;
            }
        }

        public async Task CallChangePasswordAPI()
        {
            try
            {
                string Validation = CheckValidation();
                // A null or empty result from CheckValidation means every rule passed.
                if (string.IsNullOrEmpty(Validation))
                {
                    var passwordDetail = new Dictionary<string, string>();
                    // The account Id comes from Global's SelectedUserDetailModel, not from this
                    // view model's UserId; WindowsAccountName and EmailAddress are sent as empty
                    // strings.
                    passwordDetail.Add("Id", SelectedUserDetailModel.Id.ToString());
                    passwordDetail.Add("CurrentPassword", CurrentPassword);
                    passwordDetail.Add("NewPassword", NewPassword);
                    passwordDetail.Add("WindowsAccountName", "");
                    passwordDetail.Add("EmailAddress", "");
                    await ChangePassword(passwordDetail);
                }
                else
                {
                    var okButton = LocalizationResourceManager.Current["Common_OK"];
                    // The validation message is shown with an empty title and only an OK button.
                    await Application.Current.MainPage.DisplayAlert("", Validation, okButton);
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.LogException(ex);
                var error = LocalizationResourceManager.Current["Common_Error"];
                var okButton = LocalizationResourceManager.Current["Common_OK"];
                await Application.Current.MainPage.DisplayAlert(error, ex.Message, okButton);
            }
        }

        /// <summary>
        /// Returns the localized message of the first rule that fails, checking current, then new,
        /// then confirm password, or null when all pass. For example, with current "abc123" and new
        /// "abc123", both values have no spaces and the new one is 6 characters long, so the first
        /// failure is the "passwords same" message. With new "abc12" (5 characters), the
        /// minimum-length message comes first.
        /// </summary>
        private string CheckValidation()
        {
            string validation = null;
            if (string.IsNullOrEmpty(CurrentPassword) || string.IsNullOrWhiteSpace(CurrentPassword))
            {

                validation = LocalizationResourceManager.Current["ChangePasswordPageViewModel_EnterCurrentPassword"];
            }
            else if (CurrentPassword.Any(char.IsWhiteSpace))
            {
                validation = LocalizationResourceManager.Current["Common_EnterValueWithoutSpace"];
            }
            else if (CurrentPassword != CurrentPassword)
            {
                validation = LocalizationResourceManager.Current["ChangePasswordPageViewModel_CurrentPasswordNotCorrect"];
            }
            else if (string.IsNullOrEmpty(NewPassword) || string.IsNullOrWhiteSpace(NewPassword))
            {

                validation = LocalizationResourceManager.Current["ChangePasswordPageViewModel_EnterNewPassword"];
            }
            else if (NewPassword.Any(char.IsWhiteSpace))
            {
                validation = LocalizationResourceManager.Current["Common_EnterValueWithoutSpace"];
            }
            else if (NewPassword.Length < 6)
            {
                validation = LocalizationResourceManager.Current["ChangePasswordPageViewModel_MinCharactersValidationMessage"];
            }
            else if (CurrentPassword == NewPassword)
            {

                validation = LocalizationResourceManager.Current["ChangePasswordPageViewModel_PasswordsSame"];
            }
            else if (string.IsNullOrEmpty(ConfirmNewPassword) || string.IsNullOrWhiteSpace(ConfirmNewPassword))
            {

                validation = LocalizationResourceManager.Current["ChangePasswordPageViewModel_EnterPasswordAgain"];
            }
            else if (ConfirmNewPassword.Any(char.IsWhiteSpace))
            {
                validation = LocalizationResourceManager.Current["Common_EnterValueWithoutSpace"];
            }
            else if (NewPassword != ConfirmNewPassword)
            {

                    validation = LocalizationResourceManager.Current["ChangePasswordPageViewModel_PasswordsDoNotMatch"];
            }

            return validation;
        }

        /// <summary>
        /// Shows its own loader, refreshes the token, then sends the fields. Response "0" means
        /// success and "1" means the current password was rejected. An empty response shows a
        /// generic error and still calls the page's navigation. Any other response shows nothing
        /// and only hides the loader.
        /// </summary>
        public async Task ChangePassword(Dictionary<string, string> paramsDict)
        {
            try
            {
                DependencyService.Get<Interfaces.ILoaderInterface>().Show();
                await Global.GetToken();
                string responseString = await AccountSettingsDataAccess.CallAPIToAccountSettings(paramsDict);
                if (responseString == "0")
                {
                    var passwordUpdated = LocalizationResourceManager.Current["Common_UpdatePasswordSuccess"];
                    var okButton = LocalizationResourceManager.Current["Common_OK"];
                    await Application.Current.MainPage.DisplayAlert(" ", passwordUpdated, okButton);

                    var temp = SelectedUserDetailModel;
                    // The stored password becomes the new plain value, so IsHashedPassword is
                    // cleared to match.
                    temp.Password = NewPassword;
                    temp.IsHashedPassword = false;
                    if (!temp.IsSelected)
                    {
                        temp.IsSelected = true;
                    }

                    // A null result, which CallAPIToGetSchoolInfomation returns on any failure,
                    // keeps the school name already stored.
                    var schoolInfoResult = await CallAPIToGetSchoolInfomation(temp.SchoolId.ToString());

                    if (schoolInfoResult != null)
                    {
                        temp.SchoolName = schoolInfoResult.SchoolName;
                    }

                    // Writes the updated model back to Global and then to the saved account list
                    // before navigating.
                    SelectedUserDetailModel = temp;

                    UpdateUserDetailsInList(Global.SelectedUserDetailModel);
                    changePasswordPage.ChangePasswordNavigation();
                }
                else if (responseString == "1")
                {
                    var incorrectPassword = LocalizationResourceManager.Current["Common_CurrentPasswordNotValid"];
                    var okButton = LocalizationResourceManager.Current["Common_OK"];
                    await Application.Current.MainPage.DisplayAlert(" ", incorrectPassword, okButton);

                }
                else if (string.IsNullOrEmpty(responseString))
                {
                    var somethingWentWrong = LocalizationResourceManager.Current["Common_SomethingWentWrong"];
                    var okButton = LocalizationResourceManager.Current["Common_OK"];
                    await Application.Current.MainPage.DisplayAlert(" ", somethingWentWrong, okButton);

                    changePasswordPage.ChangePasswordNavigation();
                }
                DependencyService.Get<Interfaces.ILoaderInterface>().Hide();
            }
            catch (Exception ex)
            {
                LoggerHelper.LogException(ex);
                DependencyService.Get<Interfaces.ILoaderInterface>().Hide();
            }
        }

        /// <summary>
        /// Static so other code can call it without a page. GETs api/v1/school/details/{schoolID}
        /// and deserializes the reply. A non-null result is also cached as JSON in
        /// SettingsHelper.CurrentUserSchoolDetail. Any exception is logged and the method returns
        /// null.
        /// </summary>
        public static async Task<SchoolInformationModel> CallAPIToGetSchoolInfomation(string schoolID)
        {
            try
            {
                var result = await DataAccess.DataAccess.CallURLEncodedGetAPI("api/v1/school/details/" + schoolID);
                var additionalSchoolInfoResultString = JsonConvert.DeserializeObject<SchoolInformationModel>(result);

                if (additionalSchoolInfoResultString != null)
                {
                    SettingsHelper.CurrentUserSchoolDetail = JsonConvert.SerializeObject(additionalSchoolInfoResultString);
                }

                return additionalSchoolInfoResultString;
            }
            catch (Exception ex)
            {
                LoggerHelper.LogException(ex);
                return null;
            }

        }

        #endregion
    }
}
