/*
 * Lets the selected user change their email address. GetUserDetail fills Email from
 * Global.SelectedUserDetailModel. ChangeEmailCommand runs ChangeEmailAction, which uses IsBusy to
 * block repeat taps and shows the loader. CallChangeEmailAPI then validates the address and builds
 * the request fields that ChangeEmail sends. ChangeEmail refreshes the token and posts the update.
 * On a "0" response it updates the Global user, refreshes its school name and returns to the
 * account page; on "2" it reports the address as already used. CallAPIToGetSchoolInfomation is
 * static and also caches the school details as JSON in SettingsHelper.
 */
using StudentApp.DataAccess;
using StudentApp.Helpers;
using StudentApp.Interfaces;
using StudentApp.Models;
using StudentApp.SupportingFiles;
using StudentApp.Views.Account;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Windows.Input;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;
using System.Text.RegularExpressions;
namespace StudentApp.ViewModels.Acount
{
    public class ChangeEmailPageViewModel : BaseViewModel
    {
        #region Commands

        public ICommand ChangeEmailCommand { get; set; }

        #endregion

        #region PageDeclaration

        /// <summary>
        /// Must be set before a successful update, because ChangeEmail calls GotoAccountPage on it.
        /// </summary>
        public ChangeEmailPage changeEmailPage { get; set; }

        #endregion

        #region Properties

        private string _Email;
        public string Email
        {
            get { return _Email; }
            set
            {
                SetProperty(ref _Email, value);
            }
        }

        #endregion

        #region
        public ChangeEmailPageViewModel()
        {
            ChangeEmailCommand = new Command(ChangeEmailAction);
        }
        #endregion

        #region Actions
        public async void ChangeEmailAction()
        {
            try
            {
                // A second tap while a change is in progress returns at once without sending
                // another request.
                if (IsBusy)
                    return;

                IsBusy = true;
                Xamarin.Forms.DependencyService.Get<ILoaderInterface>().Show("");
                await CallChangeEmailAPI();
                IsBusy = false;
                Xamarin.Forms.DependencyService.Get<ILoaderInterface>().Hide();
            }
            catch (Exception e)
            {
                LoggerHelper.LogException(e);
                IsBusy = false;
            }
        }
        public async Task CallChangeEmailAPI()
        {
            try
            {
                string alertString = CheckValidation();
                if (string.IsNullOrEmpty(alertString))
                {
                    var paramsDict = new Dictionary<string, string>();
                    // The request always carries all five keys. The password and account-name
                    // fields are sent as empty strings, and only Id and EmailAddress carry values.
                    paramsDict.Add("Id", "" + Global.SelectedUserDetailModel.Id);
                    paramsDict.Add("CurrentPassword", ""); 
                    paramsDict.Add("NewPassword", "");
                    paramsDict.Add("WindowsAccountName", "");
                    paramsDict.Add("EmailAddress", Email);
                    await ChangeEmail(paramsDict);
                }
                else
                {
                    string dismiss = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_OK"];
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("", alertString, dismiss);
                }
            }
            catch (Exception error)
            {
                LoggerHelper.LogException(error);
                string errorheader = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_Error"];
                string message = error.Message;
                string dismiss = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_OK"];
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(errorheader, message, dismiss);
            }
        }

        public async Task ChangeEmail(Dictionary<string, string> paramsDict)
        {
            try
            {
                Xamarin.Forms.DependencyService.Get<ILoaderInterface>().Show("");
                // The token is refreshed through Global before the settings call is made.
                await Global.GetToken();
                var changeEmailResponse = await AccountSettingsDataAccess.CallAPIToAccountSettings(paramsDict);
                // The response is compared as text: "0" is success, "2" means the address is
                // taken, and any other value produces no alert at all.
                if (changeEmailResponse == "0")
                {
                    var dismiss1 = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_OK"];
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(" ", Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_UpdateEmailSuccess"], dismiss1);
                    var user = Global.SelectedUserDetailModel;
                    if (!user.IsSelected)
                        user.IsSelected = true;
                    user.EmailAddress = Email;
                    // The school name is fetched again from the server. A null result, after an
                    // exception has been logged, keeps the user's previous SchoolName.
                    var schoolInfo = await CallAPIToGetSchoolInfomation(user.SchoolId.ToString());
                    if (schoolInfo != null)
                        user.SchoolName = schoolInfo.SchoolName;
                    Global.SelectedUserDetailModel = user;
                    // Writes the changed model back into the stored user list, so other parts of
                    // the app that read that list see the new address.
                    Global.UpdateUserDetailsInList(Global.SelectedUserDetailModel);
                    changeEmailPage.GotoAccountPage();
                }
                else if(changeEmailResponse == "2")
                {
                    var dismiss1 = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_OK"];
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(" ", Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_EmailAlreadyExits"], dismiss1);
                }
            }
            catch (Exception e)
            {
                LoggerHelper.LogException(e);
                Xamarin.Forms.DependencyService.Get<ILoaderInterface>().Hide();
            }
        }

        private string CheckValidation()
        {
            string alert = null;
            if (string.IsNullOrEmpty(Email) || string.IsNullOrWhiteSpace(Email))
            {
                alert = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["ChangeEmailPageViewModel_EnterEmail"];
            }
            else if (Email.Any(char.IsWhiteSpace))
            {
                alert = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_EnterValueWithoutSpace"];
            }
            else if (!Regex.IsMatch(Email, @"^([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$"))
            {
                alert = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["ChangeEmailPageViewModel_EnterValidEmail"];
            }
            else if(Email == Global.SelectedUserDetailModel.EmailAddress)
            {
                alert = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["ChangeEmailPageViewModel_EmailAddressAlreadyExists"];
            }
            return alert;
        }

        /// <summary>
        /// Leaves Email unchanged when no user is selected or the stored address is empty.
        /// </summary>
        public void GetUserDetail()
        {
            if (Global.SelectedUserDetailModel == null)
                return;

            if (!string.IsNullOrEmpty(Global.SelectedUserDetailModel.EmailAddress))
                Email = Global.SelectedUserDetailModel.EmailAddress;
        }

        /// <summary>
        /// Requests the school details for the given id, deserializes the JSON, and when the result
        /// is non-null stores it back as JSON in SettingsHelper.CurrentUserSchoolDetail. Any
        /// exception is logged and null is returned, so callers must handle null.
        /// </summary>
        public static async Task<SchoolInformationModel> CallAPIToGetSchoolInfomation(string schoolID)
        {
            try
            {
                // The school id is added straight onto the path, and the three null arguments are
                // passed as they stand.
                string response = await DataAccess.DataAccess.CallURLEncodedGetAPI("api/v1/school/details/" + schoolID, null, null, null);
                SchoolInformationModel schoolDetail = Newtonsoft.Json.JsonConvert.DeserializeObject<SchoolInformationModel>(response);
                if (schoolDetail != null)
                {
                    SettingsHelper.CurrentUserSchoolDetail = Newtonsoft.Json.JsonConvert.SerializeObject(schoolDetail);
                }
                return schoolDetail;
            }
            catch (Exception e)
            {
                LoggerHelper.LogException(e);
                return null;
            }
        }
        #endregion
    }
}
