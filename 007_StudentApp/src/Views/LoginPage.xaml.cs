/*
 * Login screen bound to a LoginPageViewModel. If Global.CurrentDeepLink holds text when the page
 * is built, the link is decrypted into account data, and when it has not expired the view model is
 * filled in and ContinueAction is called. Each time the page appears, focus moves to the id field
 * and a loader shows while Global.CheckStudentAppMinimumVersion runs; a false result brings up an
 * alert and opens the store listing. Decryption failures come back as an empty string, which the
 * deep-link path treats as nothing to do.
 */
using StudentApp.Helpers;
using StudentApp.Interfaces;
using StudentApp.Models;
using StudentApp.SupportingFiles;
using StudentApp.ViewModels;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.LatestVersion;
using Serilog;

namespace StudentApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        public bool IsPresented = false;
        LoginPageViewModel viewModel { get; set; }

        public LoginPage()
        {
            InitializeComponent();
            // viewModel has to be assigned before AddAccountFromDeepLink runs, because that method
            // writes the account fields into it.
            BindingContext = viewModel = new LoginPageViewModel();
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetBackButtonTitle(this, "");
            if (!String.IsNullOrEmpty(Global.CurrentDeepLink))
            {
                AddAccountFromDeepLink();
            }
            titleLabel.FontAttributes = FontAttributes.Bold;
        }

        /// <summary>
        /// This is async void, so nothing awaits it; each block catches its own exceptions so a
        /// failure cannot escape to the caller.
        /// </summary>
        protected async override void OnAppearing()
        {
            try
            {
                Global.HideKeyboard.Dismiss();
                id.Focus();
                username.Unfocus();
                password.Unfocus();
                base.OnAppearing();
                DependencyService.Get<ILoaderInterface>().Hide();
            }
            catch (Exception e)
            {
                e.LogException();
            }
            try
            {
                DependencyService.Get<ILoaderInterface>().Show("");
                // The loader shown just above is hidden in the finally block on every path,
                // including the early return after the store is opened.
                if (! await Global.CheckStudentAppMinimumVersion())
                {
                    DependencyService.Get<ILoaderInterface>().Hide();
                    var versionUpdateMessage = LocalizationResourceManager.Current["Common_ForceUpdateMessage"];
                    var noText = LocalizationResourceManager.Current["Common_No"];
                    await Application.Current.MainPage.DisplayAlert("", versionUpdateMessage, noText);
                    await CrossLatestVersion.Current.OpenAppInStore();
                    return;
                }    
            }catch(Exception ex)
            {
                Log.Logger.Error(ex, "AddAccountPage - CheckParentAppMinimumVersion failed!");
            }
            finally
            {
                DependencyService.Get<ILoaderInterface>().Hide();
            }
        }

        public async void AddAccountFromDeepLink()
        {
            try
            {
                // decrypt returns an empty string on any failure, so an unreadable link skips the
                // whole block without an alert.
                string accountJson = decrypt(Global.CurrentDeepLink);
                if (!String.IsNullOrEmpty(accountJson))
                {
                    DeepLinkData accountData = Newtonsoft.Json.JsonConvert.DeserializeObject<DeepLinkData>(accountJson);
                    // The link is cleared once parsed, so a LoginPage constructed later does not
                    // process the same link again.
                    Global.CurrentDeepLink = "";
                    DateTime dateInGermany;
                    // During daylight saving time the comparison time is UTC plus one hour;
                    // otherwise it is plain UTC.
                    if (DateTime.Now.IsDaylightSavingTime())
                    {
                        DateTime dateTimeUTC = DateTime.UtcNow;
                        dateInGermany = dateTimeUTC.AddHours(1);
                    }
                    else
                        dateInGermany = DateTime.UtcNow;
                    // The check is inclusive, so an ExpiryDate equal to the comparison time still
                    // counts as valid.
                    if (accountData.ExpiryDate >= dateInGermany)
                    {
                        viewModel.Schoolid = accountData.SchoolID;
                        viewModel.Username = accountData.Name;
                        viewModel.Password = accountData.Value;
                        viewModel.IsPasswordHash = accountData.IsPasswordHash;
                        // All four fields are set before ContinueAction so that it runs with the
                        // linked account's values.
                        viewModel.ContinueAction();
                    }
                    else
                    {

                        var Error = LocalizationResourceManager.Current["Common_Error"];
                        var Message = LocalizationResourceManager.Current["Common_LinkExpired"];
                        var OK = LocalizationResourceManager.Current["Common_OK"];
                        await Application.Current.MainPage.DisplayAlert(Error, Message, OK);
                    }
                }
            }

            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Used both as the PasswordDeriveBytes password and, through its length, as the salt in
        /// decrypt.
        /// </summary>
        private static string Password = "PLACEHOLDER_DEEPLINK_KEY";

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                Device.OpenUri(new Uri(Constants.FORGOT_PASSWORD_LINK));
            }
            catch (Exception ex)
            { }
        }
        /// <summary>
        /// The salt is the ASCII digits of the key's length; for example, a 10-character key gives
        /// the two bytes of "10".
        /// </summary>
        public static string decrypt(string InputText)
        {
            try
            {
                RijndaelManaged RijndaelCipher = new RijndaelManaged();
                byte[] EncryptedData = Convert.FromBase64String(InputText);
                byte[] Salt = Encoding.ASCII.GetBytes(Password.Length.ToString());
                PasswordDeriveBytes SecretKey = new PasswordDeriveBytes(Password, Salt);
                // The first 32 derived bytes become the key and the next 16 become the IV;
                // swapping the calls would change both, because the deriver continues its output
                // stream.
                ICryptoTransform Decryptor = RijndaelCipher.CreateDecryptor(SecretKey.GetBytes(32), SecretKey.GetBytes(16));
                MemoryStream memoryStream = new MemoryStream(EncryptedData);
                CryptoStream cryptoStream = new CryptoStream(memoryStream, Decryptor, CryptoStreamMode.Read);
                // The buffer is sized to the ciphertext, which is never shorter than the plaintext
                // because padding only adds bytes.
                byte[] PlainText = new byte[EncryptedData.Length];
                // With false, reading stops at the end of the stream instead of throwing, and
                // DecryptedCount is the number of plaintext bytes actually read.
                int DecryptedCount = cryptoStream.ReadAtLeast(PlainText, PlainText.Length, false);
                memoryStream.Close();
                cryptoStream.Close();
                // The plaintext is decoded as UTF-16 little-endian, so the encrypting side must
                // use the same encoding.
                return Encoding.Unicode.GetString(PlainText, 0, DecryptedCount);
            }
            catch (Exception ex)
            {
                return "";
            }
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }
    }
}
