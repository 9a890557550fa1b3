/*
 * Drives an account settings page. Each time the page appears it resets some global flags, copies
 * the stored biometric setting into the switch and, when online, refreshes the signed-in user's
 * details before the view model reads user and school details. OnAppearing sets
 * SettingsHelper.CurrentUserUpdated to true just before calling CallData, so every online
 * appearance attempts a server refresh. Navigation handlers disable the layout that was tapped
 * while another page is pushed, then enable it again after the push completes.
 */
using System;
using System.Threading.Tasks;
using Plugin.Fingerprint;
using StudentApp.DataAccess;
using StudentApp.Helpers;
using StudentApp.Interfaces;
using StudentApp.Models;
using StudentApp.SupportingFiles;
using StudentApp.ViewModels;
using StudentApp.ViewModels.Acount;
using StudentApp.Views.Account;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StudentApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccountPage : ContentPage
    {
        public AccountPageViewModel ViewModel { get; set; }
        public AccountPage()
        {
            InitializeComponent();
            // The view model gets a reference back to this page before it becomes the
            // BindingContext, so it is fully wired when bindings first resolve.
            ViewModel = new AccountPageViewModel();
            ViewModel.accountPage = this;
            BindingContext = ViewModel;
            titleLabel.FontAttributes = FontAttributes.Bold;
        }
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            Global.showAuthenticationAlertOnce = false;
            Global.ShouldRefreshDashboard = true;
            SwitchBiometricEnabled.IsToggled = SettingsHelper.IsBiometricAuthenticationEnabled;
            // Setting this flag makes CallData take the server-refresh branch on this appearance.
            SettingsHelper.CurrentUserUpdated = true;
            if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                await CallData();
            }
            else
            {
                var alertMessage = LocalizationResourceManager.Current["Common_NoInternetConnection"];
                var alertCancel = LocalizationResourceManager.Current["Common_OK"];
                // The localized strings are read first, and the alert is queued on the main thread
                // with an empty title.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("", alertMessage, alertCancel);
                });
            }

        }
        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so hardware back does nothing on
            // this page.
            return true;
        }

        public async Task CallData()
        {
            // Content stays hidden until the detail reads in the branches below finish, and is
            // shown again at the end.
            ViewModel.UiVisible = false;
            if (SettingsHelper.CurrentUserUpdated)
            {
                DependencyService.Get<ILoaderInterface>().Show("");
                try
                {
                    await UpdateUserDetails();
                    ViewModel.GetUserDetail();
                    ViewModel.GetSchoolDetail();
                    // Cleared only after both detail reads finish; if UpdateUserDetails throws, the
                    // flag stays as it was.
                    SettingsHelper.CurrentUserUpdated = false;
                }
                catch (Exception)
                {
                    // On any failure the exception is discarded and the view model still reads the
                    // details, so the page is filled even when the refresh fails.
                    ViewModel.GetUserDetail();
                    ViewModel.GetSchoolDetail();
                }
                finally
                {
                    // The loader is hidden whether the refresh succeeds or throws.
                    DependencyService.Get<ILoaderInterface>().Hide();
                }
            }
            else
            {
                ViewModel.GetUserDetail();
                ViewModel.GetSchoolDetail();
            }
            ViewModel.UiVisible = true;
        }
        public async Task UpdateUserDetails()
        {
            // A token is obtained before the user-detail request is made.
            await Global.GetToken();
            var userDetail = await UserDetailDataAccess.GetUserDetail();
            // A null result leaves Global.SelectedUserDetailModel unchanged.
            if (userDetail != null)
            {
                Global.UpdatePassword(userDetail);
                // SchoolId and LoginName are copied from the current model onto the fresh one
                // before it replaces the current model, so these two values are kept across the
                // swap.
                userDetail.SchoolId = Global.SelectedUserDetailModel.SchoolId;
                userDetail.LoginName = Global.SelectedUserDetailModel.LoginName;
                Global.SelectedUserDetailModel = userDetail;
                // School details are loaded only after the selected model has been replaced, so
                // they follow the refreshed user.
                await Global.GetSchoolDetailsForSelectedStudent();
            }
        }

        public async Task SwitchAccountNavigation()
        {
            // Disabling the layout stops a second tap from pushing a duplicate page while the
            // first push is awaited.
            switchAccountStack.IsEnabled = false;
            await Navigation.PushAsync(new SwitchAccountPage());
            switchAccountStack.IsEnabled = true;
        }

        public async void ChangePasswordNavigation()
        {
            changePasswordStack.IsEnabled = false;
            await Navigation.PushModalAsync(new ChangePasswordPage());
            changePasswordStack.IsEnabled = true;
        }
        public async void ChangeEmailNavigation()
        {
            changeEmailStack.IsEnabled = false;
            await Navigation.PushModalAsync(new ChangeEmailPage());
            changeEmailStack.IsEnabled = true;
        }
        public async void SchoolNavigation()
        {
            schoolInfoStack.IsEnabled = false;
            await Navigation.PushModalAsync(new SchoolnformationPage());
            schoolInfoStack.IsEnabled = true;

        }

        public async void ChangePinNavigation()
        {
            changePinStack.IsEnabled = false;
            var _FirstPinPage = new FirstPinPage(true);
            await Navigation.PushModalAsync(_FirstPinPage);
            changePinStack.IsEnabled = true;

        }
        private async void Switch_Toggled(object sender, ToggledEventArgs e)
        {
            // The toggle writes the user's choice straight into the stored setting.
            SettingsHelper.IsBiometricAuthenticationEnabled = e.Value;

        }
        public async Task<bool> ReadBiometricPermission()
        {
            var fingerPrintResult = false;
            // When the plugin reports that fingerprint authentication is not available, the method
            // returns false without prompting and leaves the stored settings as they are.
            if (!await CrossFingerprint.Current.IsAvailableAsync(true))
            {
                fingerPrintResult = false;
                return fingerPrintResult;
            }
            var alertHeading = LocalizationResourceManager.Current["Common_Message"];
            var alertMessage = LocalizationResourceManager.Current["Common_AskEnableBiometricAuth"];
            var alertOk = LocalizationResourceManager.Current["Common_Yes"];
            var alertCancel = LocalizationResourceManager.Current["Common_No"];
            var result = await DisplayAlert(alertHeading, alertMessage, alertOk, alertCancel);
            // The prompt is recorded as shown before the answer is applied. A Yes stores and
            // returns true, and a No stores and returns false.
            SettingsHelper.IsBiometricAlertDisplayed = true;
            if (result)
            {
                SettingsHelper.IsBiometricAuthenticationEnabled = true;
                fingerPrintResult = true;
            }
            else
            {
                SettingsHelper.IsBiometricAuthenticationEnabled = false;
                fingerPrintResult = false;
            }
            return fingerPrintResult;
        }
        /// <summary>
        /// This tap handler does the same as SwitchAccountNavigation, with the same disable and
        /// enable guard.
        /// </summary>
        private async void TapGestureRecognizer_Tapped(object sender, System.EventArgs e)
        {
            switchAccountStack.IsEnabled = false;
            await Navigation.PushAsync(new SwitchAccountPage());
            switchAccountStack.IsEnabled = true;
        }
        private void Test_Tapped(object sender, System.EventArgs e)
        {
        }

        private async void ChangeLanguageTapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            // The layout stays disabled until the language page push completes, which blocks
            // repeated taps.
            StackLayoutChangeLanguage.IsEnabled = false;
            await Navigation.PushAsync(new ChangeLanguagePage());
            StackLayoutChangeLanguage.IsEnabled = true;
        }

        private void ChangeLanguageButton_OnClicked(object sender, EventArgs e)
        {
            
        }
    }
}
