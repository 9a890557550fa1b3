/*
 * Shows the selected user's name, school id, school name, version text and photo on the account
 * page, reading them from shared Global state. The constructor wires five commands to navigation
 * methods on the AccountPage held in accountPage, so that page must be assigned before any command
 * runs. GetUserDetail fills the name, version and school id at once. GetSchoolDetail first loads
 * school details into Global if they are missing, then fetches the photo and writes it back to
 * Global.SelectedUserImageBase64. Setting ImageBase64 rebuilds AccountImageSource, so the picture
 * shown follows the latest Base64 text.
 */
using System;
using StudentApp.SupportingFiles;
using Xamarin.Forms;
using System.Windows.Input;
using System.IO;
using StudentApp.Views;
using StudentApp.DataAccess;

namespace StudentApp.ViewModels.Acount
{
    public class AccountPageViewModel : BaseViewModel
    {

        #region PropertyDeclaration
        private bool _uiVisible;
        public bool UiVisible
        {
            get { return _uiVisible; }
            set
            {
                SetProperty(ref _uiVisible, value);
            }
        }
        private string _schoolId;
        public string SchoolId
        {
            get { return _schoolId; }
            set
            {
                SetProperty(ref _schoolId, value);
            }
        }

        private double _versionname;
        public double VersionName
        {
            get { return _versionname; }
            set
            {
                SetProperty(ref _versionname, value);
            }
        }

        private string _version;
        public string Version
        {
            get { return _version; }
            set
            {
                SetProperty(ref _version, value);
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

        private string _schoolname;
        public string SchoolName
        {
            get { return _schoolname; }
            set
            {
                SetProperty(ref _schoolname, value);
            }
        }

        string imageBase64;
        public string ImageBase64
        {
            get { return imageBase64; }
            set
            {
                imageBase64 = value;
                OnPropertyChanged("ImageBase64");
                // The stream factory runs only when the image is actually loaded, and it decodes
                // the current ImageBase64 at that moment, so a malformed Base64 string throws
                // FormatException during image loading, not in this setter.
                AccountImageSource = ImageSource.FromStream(() =>
                {
                    var imageStream = new MemoryStream(Convert.FromBase64String(ImageBase64));
                    return imageStream;
                });
                // AccountImageSource is a plain auto-property that raises no notification, so the
                // change has to be announced here by hand.
                OnPropertyChanged("AccountImageSource");
            }
        }

        /// <summary>
        /// Anything that assigns this directly must call OnPropertyChanged("AccountImageSource")
        /// itself, as the constructor's default-image branch does.
        /// </summary>
        public ImageSource AccountImageSource { get; set; }
        #endregion

        #region Commands
        public ICommand SwitchAccountCommand { get; set; }
        public ICommand ChangePasswordCommand { get; set; }
        public ICommand ChangeEmailCommand { get; set; }
        public ICommand SchoolnformationCommand { get; set; }
        public ICommand ChangePinCommand { get; set; }
        #endregion
        /// <summary>
        /// Assigned from outside; every Action method dereferences it, so a command fired before it
        /// is set throws NullReferenceException.
        /// </summary>
        public AccountPage accountPage { get; set; }

        #region Default Constructor
        public AccountPageViewModel()
        {
            SwitchAccountCommand = new Command(SwitchAccountAction);
            ChangePasswordCommand = new Command(ChangePasswordAction);
            ChangeEmailCommand = new Command(ChangeEmailAction);
            SchoolnformationCommand = new Command(SchoolnformationAction);
            ChangePinCommand = new Command(ChangePinAction);
            // An empty string counts the same as null here, so the bundled default image is used
            // until a real photo arrives.
            if (string.IsNullOrEmpty(Global.SelectedUserImageBase64))
            {
                AccountImageSource = ImageSource.FromFile("userDefault.png");
                OnPropertyChanged("AccountImageSource");
            }
            else
                ImageBase64 = Global.SelectedUserImageBase64;
        }
        #endregion

        #region Actions
        public void SwitchAccountAction()
        {
            accountPage.SwitchAccountNavigation();
        }

        public void ChangePasswordAction()
        {
            accountPage.ChangePasswordNavigation();
        }

        public void ChangeEmailAction()
        {
            accountPage.ChangeEmailNavigation();
        }

        public void SchoolnformationAction()
        {
            accountPage.SchoolNavigation();
        }

        public void ChangePinAction()
        {
            accountPage.ChangePinNavigation();
        }
        #endregion

        #region Get detail

        /// <summary>
        /// Returns without changing anything when no user is selected; an empty FullName keeps the
        /// previous Username.
        /// </summary>
        public void GetUserDetail()
        {
            if (Global.SelectedUserDetailModel == null)
                return;

            if (!string.IsNullOrEmpty(Global.SelectedUserDetailModel.FullName))
                Username = Global.SelectedUserDetailModel.FullName;
            // The text is the localized "Common_Version" label, one space, then Global.appVersion.
            Version = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_Version"] + " " + Global.appVersion;
            // A SchoolId of 0 is treated as unset and leaves the earlier SchoolId text in place.
            if (Global.SelectedUserDetailModel.SchoolId != 0)
                SchoolId = Global.SelectedUserDetailModel.SchoolId.ToString();
        }

        public async System.Threading.Tasks.Task GetSchoolDetail()
        {
            if (Global.CurrentUserSchoolDetailModel == null)
            {
                await Global.GetSchoolDetailsForSelectedStudent();
            }
            // Checked again after the load attempt, because the load can still leave the model
            // null; that case falls through to the alert below.
            if (Global.CurrentUserSchoolDetailModel != null)
            {
                SchoolName = Global.CurrentUserSchoolDetailModel.SchoolName;
                // The photo is fetched only when school details exist. The result overwrites the
                // Global cache even when empty, but ImageBase64 changes only for a non-empty
                // result, so the previous picture stays on screen.
                Global.SelectedUserImageBase64 = await GetUserPhotoDataAccess.CallAPIToGetUserPhoto(0);
                if (!string.IsNullOrEmpty(Global.SelectedUserImageBase64))
                {
                    ImageBase64 = Global.SelectedUserImageBase64;
                }
            }
            else
            {
                string error = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_SchoolDataNotFound"];
                string dismiss = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_OK"];
                // The alert title is a single space rather than an empty string.
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(" ", error, dismiss);
            }
        }

        #endregion
    }
}
