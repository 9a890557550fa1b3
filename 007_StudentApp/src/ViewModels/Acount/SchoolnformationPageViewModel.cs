/*
 * Backs a school information page. GetUserDetail copies the selected user's school id into
 * SchoolId. GetSchoolInformation fetches a token and calls ShowSchoolInfo, which loads Global's
 * school details only when the cached model is null. ShowSchoolInfo then fills the email, address,
 * phone and name properties and derives two map links from the address. Four reveal commands each
 * make one of four copy buttons visible and hide the rest. Four copy commands put the matching
 * value on the clipboard, hide that button and show a confirmation alert.
 */
using StudentApp;
using static StudentApp.SupportingFiles.Global;
using Xamarin.Essentials;
using Xamarin.Forms;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.Helpers;
using StudentApp.SupportingFiles;
using Rg.Plugins.Popup.Services;
using StudentApp.Models;
using Newtonsoft.Json.Linq;
using StudentApp.Helpers;
using StudentApp.Views.Account;
using Plugin.Clipboard;

namespace StudentApp.ViewModels.Acount
{
    public class SchoolnformationPageViewModel : BaseViewModel
    {
        #region Private Variables
        private bool _uiVisible;
        private string _schoolId = null;

        /// <summary>
        /// Lowercase field guarding the reveal actions; it is separate from the IsBusy used by
        /// ChangePasswordPageViewModel.
        /// </summary>
        public bool isBusy = false;
        string _email = null;
        string _address = null;
        string _phoneNumber = null;
        string _schoolName = null;
        string _mapAddress = null;
        string _iosMapAddress = null;
        /// <summary>
        /// The reveal actions keep at most one of these four flags true at a time.
        /// </summary>
        bool _copyButtonIsVisible = false;
        bool _copyAddressButtonIsVisible = false;
        bool _copyEmailButtonIsVisible = false;
        bool _copyPhoneButtonIsVisible = false;

        #endregion

        #region Public Properties
        public bool UiVisible
        {
            get { return _uiVisible; }
            set
            {
                SetProperty(ref _uiVisible, value);
            }
        }

        #endregion
        #region Commands
        public ICommand CopyCommand
        {
            get;
            set;
        }
        public ICommand CopyAddressCommand
        {
            get;
            set;
        }
        public ICommand CopyPhoneCommand
        {
            get;
            set;
        }
        public ICommand CopyEmailCommand
        {
            get;
            set;
        }
        public ICommand CopyButton
        {
            get;
            set;
        }
        public ICommand AddressCopyButton
        {
            get;
            set;
        }
        public ICommand EmailCopyButton
        {
            get;
            set;
        }
        public ICommand PhoneCopyButton
        {
            get;
            set;
        }

        #endregion

        #region Public Variables
        public string SchoolId
        {
            get { return _schoolId; }
            set
            {
                SetProperty(ref _schoolId, value);
            }
        }
        public SchoolnformationPage schoolnformationPage
        {
            get;
            set;
        }
        public SchoolInformationModel _studentInfo
        {
            get;
            set;
        }
        public string Email
        {
            get { return _email; }
            set
            {
                SetProperty(ref _email, value);
            }
        }
        public string Address
        {
            get { return _address; }
            set
            {
                SetProperty(ref _address, value);
            }
        }
        public string PhoneNumber
        {
            get { return _phoneNumber; }
            set
            {
                SetProperty(ref _phoneNumber, value);
            }
        }
        public string SchoolName
        {
            get { return _schoolName; }
            set
            {
                SetProperty(ref _schoolName, value);
            }
        }
        public string MapAddress
        {
            get { return _mapAddress; }
            set
            {
                SetProperty(ref _mapAddress, value);
            }
        }
        public string IosMapAddress
        {
            get { return _iosMapAddress; }
            set
            {
                SetProperty(ref _iosMapAddress, value);
            }
        }

        public bool CopyButtonIsVisible
        {
            get { return _copyButtonIsVisible; }
            set
            {
                SetProperty(ref _copyButtonIsVisible, value);
            }
        }

        public bool CopyAddressButtonIsVisible
        {
            get { return _copyAddressButtonIsVisible; }
            set
            {
                SetProperty(ref _copyAddressButtonIsVisible, value);
            }
        }

        public bool CopyEmailButtonIsVisible
        {
            get { return _copyEmailButtonIsVisible; }
            set
            {
                SetProperty(ref _copyEmailButtonIsVisible, value);
            }
        }

        public bool CopyPhoneButtonIsVisible
        {
            get { return _copyPhoneButtonIsVisible; }
            set
            {
                SetProperty(ref _copyPhoneButtonIsVisible, value);
            }
        }

        #endregion

        #region Constructors

        public SchoolnformationPageViewModel()
        {
            // CopyCommand, CopyAddressCommand, CopyPhoneCommand and CopyEmailCommand reveal a copy
            // button; the four *CopyButton commands perform the copy.
            CopyCommand = new Command(RefreshAction);
            CopyAddressCommand = new Command(RefreshAddressAction);
            CopyPhoneCommand = new Command(RefreshPhoneAction);
            CopyEmailCommand = new Command(RefreshEmailAction);
            CopyButton = new Command(CopyTextAction);
            AddressCopyButton = new Command(CopyAddressTextAction);
            EmailCopyButton = new Command(CopyEmailTextAction);
            PhoneCopyButton = new Command(CopyPhoneTextAction);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Hides the button before copying, then waits for the user to dismiss the confirmation
        /// alert.
        /// </summary>
        public async void CopyTextAction()
        {
            CopyButtonIsVisible = false;
            CrossClipboard.Current.SetText(SchoolName);
            var plsCopyToast = LocalizationResourceManager.Current["SchoolnformationPage_SchoolNameCopied"];
            var okButton = LocalizationResourceManager.Current["Common_OK"];
            await Application.Current.MainPage.DisplayAlert("", plsCopyToast, okButton);
        }

        public async void CopyAddressTextAction()
        {
            CopyAddressButtonIsVisible = false;
            CrossClipboard.Current.SetText(Address);
            var plsCopyToast = LocalizationResourceManager.Current["SchoolnformationPageViewModel_AddressCopied"];
            var okButton = LocalizationResourceManager.Current["Common_OK"];
            await Application.Current.MainPage.DisplayAlert("", plsCopyToast, okButton);
        }

        public async void CopyEmailTextAction()
        {
            CopyEmailButtonIsVisible = false;
            CrossClipboard.Current.SetText(Email);
            var plsCopyToast = LocalizationResourceManager.Current["SchoolnformationPageViewModel_EmailCopied"];
            var okButton = LocalizationResourceManager.Current["Common_OK"];
            await Application.Current.MainPage.DisplayAlert("", plsCopyToast, okButton);
        }

        public async void CopyPhoneTextAction()
        {
            CopyPhoneButtonIsVisible = false;
            CrossClipboard.Current.SetText(PhoneNumber);
            var plsCopyToast = LocalizationResourceManager.Current["SchoolnformationPageViewModel_PhoneCopied"];
            var okButton = LocalizationResourceManager.Current["Common_OK"];
            await Application.Current.MainPage.DisplayAlert("", plsCopyToast, okButton);
        }

        /// <summary>
        /// Unlike the other reveal actions, this one also copies the school name and shows the
        /// alert itself. isBusy stays set until that alert is dismissed, so the other reveal taps
        /// are ignored meanwhile.
        /// </summary>
        public async void RefreshAction()
        {
            try
            {
                if (isBusy)
                {
                    return;
                }
                isBusy = true;
                CopyButtonIsVisible = true;
                CopyAddressButtonIsVisible = false;
                CopyEmailButtonIsVisible = false;
                CopyPhoneButtonIsVisible = false;
                CrossClipboard.Current.SetText(SchoolName);
                var plsCopyToast = LocalizationResourceManager.Current["SchoolnformationPage_SchoolNameCopied"];
                var okButton = LocalizationResourceManager.Current["Common_OK"];
                await Application.Current.MainPage.DisplayAlert("", plsCopyToast, okButton);
                isBusy = false;
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Runs with no await, so isBusy is set and cleared within this one call; the guard only
        /// blocks it while RefreshAction's alert is open.
        /// </summary>
        public async void RefreshAddressAction()
        {
            try
            {
                if (isBusy)
                {
                    return;
                }
                isBusy = true;
                CopyButtonIsVisible = false;
                CopyAddressButtonIsVisible = true;
                CopyEmailButtonIsVisible = false;
                CopyPhoneButtonIsVisible = false;
                isBusy = false;
            }
            catch (Exception)
            {

            }
        }

        public async void RefreshEmailAction()
        {
            try
            {
                if (isBusy)
                {
                    return;
                }
                isBusy = true;
                CopyButtonIsVisible = false;
                CopyAddressButtonIsVisible = false;
                CopyEmailButtonIsVisible = true;
                CopyPhoneButtonIsVisible = false;
                isBusy = false;
            }
            catch (Exception)
            {

            }
        }

        public async void RefreshPhoneAction()
        {
            try
            {
                if (isBusy)
                {
                    return;
                }
                isBusy = true;
                CopyButtonIsVisible = false;
                CopyAddressButtonIsVisible = false;
                CopyEmailButtonIsVisible = false;
                CopyPhoneButtonIsVisible = true;
                isBusy = false;
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// ShowSchoolInfo is async void and is not awaited, so the loader can hide before a
        /// school-details fetch completes; the bound properties update whenever that fetch
        /// finishes.
        /// </summary>
        public async Task GetSchoolInformation()
        {
            try
            {
                DependencyService.Get<Interfaces.ILoaderInterface>().Show();
                await Global.GetToken();
                ShowSchoolInfo();

                DependencyService.Get<Interfaces.ILoaderInterface>().Hide();
            }
            catch (Exception ex)
            {
                LoggerHelper.LogException(ex);
                DependencyService.Get<Interfaces.ILoaderInterface>().Hide();
            }
        }

        /// <summary>
        /// Assignments run in order and any exception is swallowed. A null sub-object therefore
        /// stops the rest: if Telephone is null, Email, Address and both map links are set, but
        /// PhoneNumber and SchoolName keep their old values.
        /// </summary>
        public async void ShowSchoolInfo()
        {
            try
            {
                if (CurrentUserSchoolDetailModel == null)
                {
                    await Global.GetSchoolDetails(SchoolId);
                }

                if (CurrentUserSchoolDetailModel != null)
                {
                    Email = CurrentUserSchoolDetailModel.Email.Address;
                    Address = CurrentUserSchoolDetailModel.Address.FormattedAddress;
                    MapAddress = "https://www.google.com/maps/search/" + Address;
                    // Spaces become '+' for the query, e.g. "A B C" gives q=A+B+C; the other link
                    // above appends the address unchanged.
                    IosMapAddress = string.Format("http://maps.apple.com/maps?q={0}", Address.Replace(" ", "+"));
                    PhoneNumber = CurrentUserSchoolDetailModel.Telephone.Number;
                    SchoolName = CurrentUserSchoolDetailModel.SchoolName;
                }
            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// Leaves SchoolId as it was when no user is selected or the user's SchoolId is 0; call it
        /// before ShowSchoolInfo so a missing cached model is fetched for the right school.
        /// </summary>
        public void GetUserDetail()
        {
            if (SelectedUserDetailModel != null && SelectedUserDetailModel.SchoolId != 0)
            {
                SchoolId = SelectedUserDetailModel.SchoolId.ToString();
            }
        }

        #endregion


    }
}
