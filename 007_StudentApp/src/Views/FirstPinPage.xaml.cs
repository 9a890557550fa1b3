/*
 * Collects a five-digit PIN in a hidden entry, RealEntry, and mirrors its digits one per box into
 * Entry1 to Entry5. The page runs one of three flows: creating a PIN (enter, then confirm),
 * unlocking with the saved PIN, or, when built with flag true, changing the PIN (current, new,
 * confirm). Every focus on a box and every tap on btnDummy is sent back to RealEntry. Each text
 * change strips non-digits and refills the boxes, and the fifth digit hands control to
 * SetPinAsync. SetPinAsync tells the steps apart by enterPin, resetPINFromAccountPage and the
 * localized text in PINLabel, so changing those label strings changes the flow. Success ends in
 * LoginSuccessAsync, which either pops this modal page or replaces the application's main page.
 */
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using StudentApp.Helpers;
using StudentApp.Interfaces;
using StudentApp.SupportingFiles;
using StudentApp.ViewModels;
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using AccountPage = StudentApp.Views.AccountPage;
using Xamarin.CommunityToolkit.Helpers;

namespace StudentApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FirstPinPage : ContentPage
    {
        /// <summary>
        /// When true, the page runs the change-PIN flow: the back button is shown, the current PIN
        /// is asked for first, and success pops the modal page instead of replacing the main page.
        /// </summary>
        public FirstPinViewModel firstPinViewModel { get; set; }
        public bool Flag { get; set; }

        /// <summary>
        /// First entry of a new PIN during first-time setup; while empty, the next five digits are
        /// taken as that first entry rather than as the confirmation.
        /// </summary>
        private string enterPin = string.Empty;
        /// <summary>
        /// Starts as the saved PIN. In change mode a non-empty value means the current PIN is still
        /// awaited; it is cleared once the current PIN is accepted and then holds the new PIN until
        /// it is confirmed.
        /// </summary>
        private string resetPINFromAccountPage = string.Empty;

        public FirstPinPage(bool flag = false)
        {
            Flag = flag;
            InitializeComponent();

            // Back button visibility follows Flag, so only the change flow can be dismissed this
            // way.
            BackButton.IsVisible = false;
            if (Flag)
            {
                BackButton.IsVisible = true;
            }

            firstPinViewModel = new FirstPinViewModel();
           BindingContext = firstPinViewModel;

            PINLabel.Text = LocalizationResourceManager.Current["FirstPinPage_EnterPin"];
            resetPIN.Text = LocalizationResourceManager.Current["Common_ForgotPin"];

            // Read after the label texts are set; SetPinAsync uses this snapshot to know the
            // current-PIN step has not yet been passed.
            resetPINFromAccountPage = SettingsHelper.SavedPIN;


            // Must run after InitializeComponent, because it wires handlers on the XAML controls
            // and may start the biometric prompt.
            LoadInitialData();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Focuses Entry1 once after one second (returning false stops the timer); Entry1's
            // Focused handler then passes focus on to RealEntry.
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                this.Entry1.Focus();
                return false;
            });

            

            this.RealEntry.Focus();

            // Stores the display width in pixels as an app-wide resource under GlobalDeviceWidth;
            // a failure only leaves that resource unset.
            try
            {
                double width = DeviceDisplay.MainDisplayInfo.Width;
                Application.Current.Resources["GlobalDeviceWidth"] = width;
            }
            catch
            { }

            // Runs on every appearance and is not awaited, so the update prompt can show while PIN
            // entry is already possible.
            CheckVersion();

          
        }

        /// <summary>
        /// Asks the store whether the installed build is the latest and, if not, offers to open the
        /// store page. Any exception, such as a failed store lookup, is swallowed and no prompt is
        /// shown.
        /// </summary>
        private async void CheckVersion()
        {
            try
            {
                bool isLatest = await Plugin.LatestVersion.CrossLatestVersion.Current.IsUsingLatestVersion();

                string storeV = await Plugin.LatestVersion.CrossLatestVersion.Current.GetLatestVersionNumber();
                string localV = Plugin.LatestVersion.CrossLatestVersion.Current.InstalledVersionNumber;

                if (!isLatest)
                {
                    var title = LocalizationResourceManager.Current["FirstPinPage_VersionUpdate"];
                    // The store version number is inserted into the localized question through
                    // string.Format.
                    var textVal = string.Format(LocalizationResourceManager.Current["FirstPinPage_AskUpdateNewVersion"], storeV);

                    var Ok = LocalizationResourceManager.Current["Common_Yes"];
                    var cancel = LocalizationResourceManager.Current["Common_No"];
                    if (await DisplayAlert(title, textVal, Ok, cancel))
                    {
                        await Plugin.LatestVersion.CrossLatestVersion.Current.OpenAppInStore();

                    }

                }
            }
            catch (Exception) { }
        }


        /// <summary>
        /// Releases focus from the hidden entry and all five boxes when the page leaves the screen.
        /// </summary>
        protected override void OnDisappearing()
        {
            RealEntry.Unfocus();
            Entry1.Unfocus();
            Entry2.Unfocus();
            Entry3.Unfocus();
            Entry4.Unfocus();
            Entry5.Unfocus();
        }


        /// <summary>
        /// Called once from the constructor, so each handler is attached exactly once per page
        /// instance.
        /// </summary>
        private void LoadInitialData()
        {
            RealEntry.TextChanged += RealEntry_TextChanged;

            Entry1.Focused += DummyEntry_Focused;
            Entry2.Focused += DummyEntry_Focused;
            Entry3.Focused += DummyEntry_Focused;
            Entry4.Focused += DummyEntry_Focused;
            Entry5.Focused += DummyEntry_Focused;

            btnDummy.Clicked += BtnDummy_Clicked;
            // The forgot-PIN link stays hidden unless the unlock flow below turns it on.
            resetPIN.IsVisible = false;

            // Unlock mode means a PIN is saved and this is not the change flow; the biometric
            // prompt is offered straight away.
            if (!string.IsNullOrEmpty(SettingsHelper.SavedPIN) && !Flag)
            {
                PINLabel.Text = LocalizationResourceManager.Current["Common_EnterPIN"];
                resetPIN.IsVisible = true;
                Biometric();
            }

            // The change flow starts at the current-PIN step. SetPinAsync recognises that step by
            // comparing PINLabel with this exact localized text.
            if (Flag)
            {
                logoImage.Source = "EnterPinLogo";
                PINLabel.Text = LocalizationResourceManager.Current["Common_EnterCurrentPIN"];
                ClearEntryData();
            }
        }

        /// <summary>
        /// Waits half a second before closing the modal page.
        /// </summary>
        async void BackAction(object sender, EventArgs e)
        {
            await Task.Delay(500);
            await Navigation.PopModalAsync();
        }


        /// <summary>
        /// Fire-and-forget wrapper around UseBiometric with IsFromConfirm false, so a failed or
        /// unavailable biometric check returns focus to PIN entry instead of logging in.
        /// </summary>
        public async void Biometric()
        {
            await UseBiometric(false);
        }

        /// <summary>
        /// All five boxes forward focus here, so typed digits always land in the single RealEntry
        /// string.
        /// </summary>
        private void DummyEntry_Focused(object sender, FocusEventArgs e)
        {
            this.RealEntry.Focus();
        }

        /// <summary>
        /// Keeps the five boxes in step with RealEntry and triggers validation once five digits are
        /// present.
        /// </summary>
        private async void RealEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                Entry textbox = sender as Entry;
                string data = e.NewTextValue;

                // Removes every non-digit character. Setting textbox.Text raises TextChanged again
                // with the cleaned value.
                if (!Regex.IsMatch(e.NewTextValue, "^[0-9]+$", RegexOptions.CultureInvariant))
                {
                    textbox.Text = Regex.Replace(e.NewTextValue, "[^0-9]", string.Empty);
                }

                // Fills boxes by position from the entered text. For example, "482" puts 4, 8 and
                // 2 into Entry1 to Entry3 and clears Entry4 and Entry5.
                switch (textbox.Text.Length)
                {
                    case 0:
                        Entry1.Text = "";
                        Entry2.Text = "";
                        Entry3.Text = "";
                        Entry4.Text = "";
                        Entry5.Text = "";
                        break;
                    case 1:
                        Entry1.Text = data.Substring(0,1);
                        Entry2.Text = "";
                        Entry3.Text = "";
                        Entry4.Text = "";
                        Entry5.Text = "";
                        break;
                    case 2:
                        Entry1.Text = data.Substring(0,1);
                        Entry2.Text = data.Substring(1,1);
                        Entry3.Text = "";
                        Entry4.Text = "";
                        Entry5.Text = "";
                        break;
                    case 3:
                        Entry1.Text = data.Substring(0,1);
                        Entry2.Text = data.Substring(1,1);
                        Entry3.Text = data.Substring(2,1);
                        Entry4.Text = "";
                        Entry5.Text = "";
                        break;
                    case 4:
                        Entry1.Text = data.Substring(0,1);
                        Entry2.Text = data.Substring(1,1);
                        Entry3.Text = data.Substring(2,1);
                        Entry4.Text = data.Substring(3,1);
                        Entry5.Text = "";
                        break;
                    // The fifth digit completes the PIN: the keyboard is dismissed and the current
                    // step is evaluated.
                    case 5:
                        Entry1.Text = data.Substring(0,1);
                        Entry2.Text = data.Substring(1,1);
                        Entry3.Text = data.Substring(2,1);
                        Entry4.Text = data.Substring(3,1);
                        Entry5.Text = data.Substring(4,1);
                        StudentApp.SupportingFiles.Global.HideKeyboard.Dismiss();
                        await SetPinAsync();
                        break;
                    // Any length above five restores the previous text, so RealEntry keeps at most
                    // five digits.
                    default:
                        RealEntry.Text = e.OldTextValue;
                        break;
                }

                

            }
            catch (Exception) { }
        }

        /// <summary>
        /// State machine for a completed five-digit entry. The branch depends on whether a PIN is
        /// saved, on Flag, and on the step markers enterPin, resetPINFromAccountPage and
        /// PINLabel.Text.
        /// </summary>
        private async Task SetPinAsync()
        {
            try
            {
                // No saved PIN means first-time creation: one entry, then a matching confirmation.
                if (SettingsHelper.SavedPIN == "")
                {
                    // The first entry is kept in enterPin, and the page switches to the confirm
                    // logo and label.
                    if (enterPin == "")
                    {
                        enterPin = RealEntry.Text;
                        logoImage.Source = "ConfirmPinLogo";
                        PINLabel.Text = LocalizationResourceManager.Current["Common_EnterPINAgain"];
                        resetPIN.IsVisible = false;
                        ClearEntryData();
                    }
                    else
                    {
                        // On a mismatch enterPin is kept, so only the confirmation is asked for
                        // again, not the first entry.
                        if (enterPin != RealEntry.Text)
                        {
                            ClearEntryData();
                            var entryMismatchTitle = LocalizationResourceManager.Current["Common_Message"];
                            var entryMismatchText = LocalizationResourceManager.Current["Common_EnteredPINDoesNotMatch"];
                            var Ok = LocalizationResourceManager.Current["Common_OK"];
                            await DisplayAlert(entryMismatchTitle, entryMismatchText, Ok);

                            RealEntry.Focus();
                        }
                        else
                        {
                            // Both entries matched, so the new PIN is persisted before any
                            // navigation.
                            SettingsHelper.SavedPIN = RealEntry.Text;
                           
                            if (Flag)
                            {
                                LoginSuccessAsync();
                            }
                            else
                            {
                                // Outside the change flow the user is offered biometrics.
                                // UseBiometric(true) ends in LoginSuccessAsync whatever the
                                // authentication result, unless it throws.
                                bool answer = await ReadBiometricPermission();
                                if (answer)
                                {
                                    await UseBiometric(true);
                                }
                                else if (!answer)
                                {
                                    LoginSuccessAsync();
                                }
                            }

                        }
                    }
                }
                else
                {

                    // Change-flow trace with saved PIN 12345: typing 11111 gives an error; 12345
                    // passes to the new-PIN step; 12345 again is rejected as unchanged; 54321 is
                    // stored for confirmation; 99999 gives an error; 54321 saves the new PIN and
                    // closes.
                    if (Flag)
                    {
                        // Current-PIN step with a wrong PIN: clear and ask again.
                        if (SettingsHelper.SavedPIN != RealEntry.Text && PINLabel.Text == LocalizationResourceManager.Current["Common_EnterCurrentPIN"])
                        {
                            ClearEntryData();

                            var title = LocalizationResourceManager.Current["Common_Message"];
                            var enterNewPinText = LocalizationResourceManager.Current["Common_EnterCorrectPIN"];
                            var Ok = LocalizationResourceManager.Current["Common_OK"];
                            await DisplayAlert(title, enterNewPinText, Ok);

                            RealEntry.Focus();
                        }
                        else if (SettingsHelper.SavedPIN == RealEntry.Text && PINLabel.Text != LocalizationResourceManager.Current["Common_EnterCurrentPIN"])
                        {
                                ClearEntryData();
                                var title = LocalizationResourceManager.Current["Common_Message"];
                                var enterNewPinText = LocalizationResourceManager.Current["Common_CurrentPINAndNewPINShouldNotBeSame"];
                                var Ok = LocalizationResourceManager.Current["Common_OK"];
                                await DisplayAlert(title, enterNewPinText, Ok);

                                RealEntry.Focus();
                         
                        }
                        else if (resetPINFromAccountPage != string.Empty && PINLabel.Text == LocalizationResourceManager.Current["Common_EnterCurrentPIN"])
                        {
                            logoImage.Source = "EnterPinLogo";
                            resetPINFromAccountPage = string.Empty;
                            PINLabel.Text = LocalizationResourceManager.Current["FirstPinPage_EnterPin"];
                            ClearEntryData();
                        }
                        else if (resetPINFromAccountPage == string.Empty)
                        {
                            resetPINFromAccountPage = RealEntry.Text;
                            logoImage.Source = "ConfirmPinLogo";
                            PINLabel.Text = LocalizationResourceManager.Current["Common_EnterPINAgain"];
                            resetPIN.IsVisible = false;
                            ClearEntryData();
                        }
                        else if (resetPINFromAccountPage != RealEntry.Text && PINLabel.Text == LocalizationResourceManager.Current["Common_EnterPINAgain"])
                        {
                            ClearEntryData();
                            var title = LocalizationResourceManager.Current["Common_Message"];
                            var enterNewPinText = LocalizationResourceManager.Current["Common_EnterCorrectPIN"];
                            var Ok = LocalizationResourceManager.Current["Common_OK"];
                            await DisplayAlert(title, enterNewPinText, Ok);

                            RealEntry.Focus();
                        }
                        else
                        {
                            // Confirmation matched, so the saved PIN is replaced and the modal
                            // page is closed through LoginSuccessAsync.
                            SettingsHelper.SavedPIN = RealEntry.Text;                           
                            LoginSuccessAsync();
                        }
                    }
                    else
                    {
                        // Unlock mode: a wrong PIN resets the display and shows the forgot-PIN
                        // link. No attempt count is kept here, so retries are unlimited.
                        if (RealEntry.Text != SettingsHelper.SavedPIN)
                        {
                            ClearEntryData();
                            resetPIN.IsVisible = true;
                            logoImage.Source = "EnterPinLogo";
                            PINLabel.Text = LocalizationResourceManager.Current["Common_EnterPIN"];
                            RealEntry.Focus();

                            var title = LocalizationResourceManager.Current["Common_Message"];
                            var enterNewPinText = LocalizationResourceManager.Current["Common_EnterCorrectPIN"];
                            var Ok = LocalizationResourceManager.Current["Common_OK"];
                            await DisplayAlert(title, enterNewPinText, Ok);
                            RealEntry.Focus();
                        }
                        else
                        {
                            LoginSuccessAsync();
                        }
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Clearing RealEntry also raises TextChanged with empty text, which blanks the boxes a
        /// second time.
        /// </summary>
        public void ClearEntryData()
        {
            RealEntry.Text = "";
            Entry1.Text = "";
            Entry2.Text = "";
            Entry3.Text = "";
            Entry4.Text = "";
            Entry5.Text = "";
        }

        /// <summary>
        /// Returns false without asking when no biometric or alternative device authentication is
        /// available. Otherwise it asks the user and stores the answer as the biometric setting.
        /// </summary>
        public async Task<bool> ReadBiometricPermission()
        {
            bool answer = false;

            if (!await CrossFingerprint.Current.IsAvailableAsync
  (allowAlternativeAuthentication: true))
            {
                answer = false;
                return answer; //Fingerprint not supported on device or not configured.
            }

            var AutoSalesTitle = LocalizationResourceManager.Current["Common_Message"];
            var BiometricText = LocalizationResourceManager.Current["Common_AskEnableBiometricAuth"];

            var Ok = LocalizationResourceManager.Current["Common_Yes"];
            var cancel = LocalizationResourceManager.Current["Common_No"];




            if (await DisplayAlert(AutoSalesTitle, BiometricText, Ok, cancel))
            {
                SettingsHelper.IsBiometricAuthenticationEnabled = true;
                answer = true;
            }
            else
            {
                SettingsHelper.IsBiometricAuthenticationEnabled = false;
                answer = false;
            }

            return answer;
        }


        /// <summary>
        /// Returns true whatever the authentication outcome and false only when an exception is
        /// caught. IsFromConfirm true means a PIN was just created, so every path logs in; false
        /// means unlock, where any failure falls back to PIN entry.
        /// </summary>
        private async Task<bool> UseBiometric(bool IsFromConfirm = false)
        {
            try
            {
            
                OnBackButtonPressed();
                // The stored setting decides whether a prompt is attempted at all; a disabled
                // setting skips straight to the fallback.
                if (SettingsHelper.IsBiometricAuthenticationEnabled)
                {
                    if (await CrossFingerprint.Current.IsAvailableAsync(true))
                    {
                        var msg = LocalizationResourceManager.Current["Common_BiometricAuthentication"];
                        var text = LocalizationResourceManager.Current["FirstPinPage_BiometricsEnterPin"];
                        var conf = new AuthenticationRequestConfiguration(msg, text);
                        var result = await CrossFingerprint.Current.
                            AuthenticateAsync(conf);

                        if (result.Authenticated)
                        {
                            LoginSuccessAsync();
                        }
                        else
                        {
                            // A failed or cancelled scan after PIN creation still logs in. On the
                            // unlock screen it returns focus to the PIN boxes.
                            if (IsFromConfirm)
                            {
                                LoginSuccessAsync();
                            }
                            else
                            {
                                this.Entry1.Focus();
                                this.RealEntry.Focus();
                            }
                        }
                    }
                    else
                    {
                        // Biometrics were enabled but are no longer available, so the same
                        // fallback as a failed scan applies.
                        if (IsFromConfirm)
                        {
                            LoginSuccessAsync();
                        }
                        else
                        {
                            this.RealEntry.Focus();
                        }
                    }
                }
                else
                {
                    if (IsFromConfirm)
                    {
                        LoginSuccessAsync();
                    }
                    else
                    {
                        this.RealEntry.Focus();
                    }
                }

                return true;
            }
            catch (Exception) { return false; }

        }

        /// <summary>
        /// Shows the loader and clears the entry, then picks a destination. The change flow pops
        /// the modal page; a user who is not logged in gets the login list; a logged-in user gets a
        /// fresh NavPage as the main page.
        /// </summary>
        private async void LoginSuccessAsync()
        {
            try
            {
                DependencyService.Get<ILoaderInterface>().Show("");

                ClearEntryData();
                StudentApp.SupportingFiles.Global.HideKeyboard.Dismiss();
                if (Flag)
                {
                    DependencyService.Get<ILoaderInterface>().Hide();
                    await Navigation.PopModalAsync();
                }
                else
                {
                    if (!SettingsHelper.IsUserLoggedIn)
                    {
                        DependencyService.Get<ILoaderInterface>().Hide();
                        Application.Current.MainPage = new NavigationPage(new Account.DisplayLoginsPage(false));
                    }
                    else
                    {
                        // The base address is refreshed before the main navigation page is built.
                        await Global.UpdateBaseUrl();

                        SettingsHelper.CurrentUserUpdated = true;

                        Global.BaseNavePage = new NavPage();
                        App.Current.MainPage = Global.BaseNavePage;

                        // A pending deep link selects the fifth tab (index 4) and asks its
                        // AccountPage to switch accounts.
                        if (!string.IsNullOrEmpty(Global.CurrentDeepLink))
                        {
                            var nav = App.Current.MainPage as NavPage;
                            nav.SelectedItem = nav.Children[4];
                            var accountPage = nav.SelectedItem as NavigationPage;

                           await (accountPage.CurrentPage as AccountPage)?.SwitchAccountNavigation();

                        }
                       
                        Global.HideKeyboard.Dismiss();
                    }
                }
            }
            catch (Exception)
            {
                // Any failure hides the loader and returns focus to PIN entry, so the user can try
                // again.
                DependencyService.Get<ILoaderInterface>().Hide();
                RealEntry.Focus();
            }
        }

        /// <summary>
        /// Tapping btnDummy puts focus back in RealEntry so the keyboard reappears.
        /// </summary>
        private void BtnDummy_Clicked(object sender, EventArgs e)
        {
            this.RealEntry.Focus();
        }

    }
}
