/*
 * Lets the user add an account, with a view model holding the entered data and doing the add. When
 * the page appears, any pending encrypted deep link is decoded into school, user name and
 * credential values that are handed to the view model before its add action runs. A
 * minimum-version check follows that can send the user to the app store. After an account is
 * added, navigation unwinds back to the account list and subscribers are told to refresh it.
 */
using StudentApp.CustomControls;
using StudentApp.Interfaces;
using StudentApp.Models;
using StudentApp.ViewModels.Acount;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RestSharp;
using Serilog;
using StudentApp.Helpers;
using Xamarin.CommunityToolkit.Helpers;
using Plugin.LatestVersion;
using StudentApp.SupportingFiles;
using System.Security.Cryptography;
using System.IO;
using System.Text;
using Newtonsoft.Json;
namespace StudentApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddAccountPage : ContentPage
    {
        private AddAccountPageViewModel viewModel { get; set; }

        private bool isAddButtonEnable = true;

        public AddAccountPage()
        {
            InitializeComponent();
            viewModel = new AddAccountPageViewModel();
            BindingContext = viewModel;
            // Gives the view model a way back to this page's members.
            viewModel.addAccountPage = this;

            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetBackButtonTitle(this, "");

            titleLabel.FontAttributes = FontAttributes.Bold;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // The deep-link call is not awaited, so it runs alongside the version check that
            // follows.
            if (!string.IsNullOrEmpty(Global.CurrentDeepLink))
            {
                AddAccountFromDeepLink();
            }

            try
            {
                DependencyService.Get<ILoaderInterface>().Show("");
                if (await Global.CheckStudentAppMinimumVersion() == false)
                {
                    // The loader is hidden before the alert so it does not cover it; the finally
                    // block hides it again on every path.
                    DependencyService.Get<ILoaderInterface>().Hide();
                    var ForceUpdateMessage = LocalizationResourceManager.Current["Common_ForceUpdateMessage"];
                    var okButtonTitle = LocalizationResourceManager.Current["Common_OK"];

                    await App.Current.MainPage.DisplayAlert("", ForceUpdateMessage, okButtonTitle);

                    await CrossLatestVersion.Current.OpenAppInStore();
                }
            }
            catch (Exception e)
            {
                Log.Logger.Error(e, "AddAccountPage - CheckParentAppMinimumVersion failed!");                
            }
            finally
            {
                DependencyService.Get<ILoaderInterface>().Hide();
            }
        }

        public async void AddAccountFromDeepLink()
        {
            // decrypt yields an empty string for any input it cannot decode.
            string decrypted = decrypt(Global.CurrentDeepLink);

            try
            {
                // parse it back from JSON
                DeepLinkData f = JsonConvert.DeserializeObject<DeepLinkData>(decrypted);

                // Cleared only after deserialization succeeds, so a link that fails to parse stays
                // set and is tried again the next time the page appears.
                Global.CurrentDeepLink = "";

                //check expiration date
                DateTime now = DateTime.Now.IsDaylightSavingTime() ? DateTime.UtcNow.AddHours(1) : DateTime.UtcNow;

                if (f.ExpiryDate >= now)
                {
                    viewModel.Schoolid = f.SchoolID;
                    viewModel.Username = f.Name;
                    viewModel.Password = f.Value;
                    viewModel.IsPasswordHash = f.IsPasswordHash;
                    
                    viewModel.AddAction();
                    // Returning here skips the expired-link alert below.
                    return;
                }

                var errorTitle = LocalizationResourceManager.Current["Common_Error"];
                var waringNotActiveMaster = LocalizationResourceManager.Current["Common_LinkExpired"];
                var okTitle = LocalizationResourceManager.Current["Common_OK"];

                await App.Current.MainPage.DisplayAlert(errorTitle, waringNotActiveMaster, okTitle);
            }
            catch (Exception e)
            {
                LoggerHelper.LogException(e);
            }
        }
        private static string Password = "PLACEHOLDER_DEEPLINK_KEY";
        /// <summary>
        /// Base64 text is decrypted with Rijndael. PasswordDeriveBytes derives the key and IV from
        /// Password, salted with the ASCII digits of Password's length. The key's 32 bytes are
        /// taken before the IV's 16 from the same derivation, so this order matters. The plaintext
        /// is read as UTF-16, and any exception gives an empty string.
        /// </summary>
        public static string decrypt(string InputText)
        {
            try
            {
                var rij = new RijndaelManaged();

                var InputInBytes = Convert.FromBase64String(InputText);
                var saltBytes = System.Text.Encoding.ASCII.GetBytes(Password.Length.ToString());

                var key = new PasswordDeriveBytes(Password, saltBytes);

                var decryptor = rij.CreateDecryptor(key.GetBytes(32), key.GetBytes(16));

                var decrypted = new MemoryStream(InputInBytes);

                var decryptStream = new CryptoStream(decrypted, decryptor, CryptoStreamMode.Read);

                // The plaintext of a padded block cipher is never longer than its ciphertext, so
                // this buffer is large enough.
                var outputBytes = new byte[InputInBytes.Length];

                // Passing false returns the count read at end of stream instead of throwing, so
                // only decrypted bytes are decoded.
                var decryptedByteCount = decryptStream.ReadAtLeast(outputBytes, outputBytes.Length, false);

                decrypted.Close();
                decryptStream.Close();

                return Encoding.Unicode.GetString(outputBytes, 0, decryptedByteCount);
            }
            catch(Exception ex)
            {
                return "";
            }
        }
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Device.OpenUri(new Uri(Constants.FORGOT_PASSWORD_LINK));
        }

        public void GotoSwitchPage()
        {
            // Removes up to two of the topmost navigation pages while more than one remains, then
            // closes the modal. With no pushed pages, it only pops an open modal.
            if (Navigation.NavigationStack.Count > 1)
            {
                Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1]);
                if (Navigation.NavigationStack.Count > 1)
                    Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1]);
                Navigation.PopModalAsync();
            }
            else if (Navigation.ModalStack.Count > 0)
            {
                Navigation.PopModalAsync();
            }

            // Sent on every call, whichever branch ran.
            MessagingCenter.Send(this, "DisplayAccounts");
        }        

        private void Back_Clicked(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }
    }
}
