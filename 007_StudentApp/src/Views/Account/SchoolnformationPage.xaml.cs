/*
 * Shows a school's contact details and turns taps on them into device actions. The constructor
 * creates the view model, binds the page to it and hands it a reference back to the page. Each
 * time the page appears it loads user and school data if the device is online, or shows an alert
 * if not. Tap handlers dial the phone number, copy the email and open a mail composer, open a map
 * link, copy the school name, or hide the copy buttons.
 */
using Newtonsoft.Json;
using Plugin.Clipboard;
using Plugin.Connectivity;
using Plugin.Messaging;
using StudentApp.Models;
using StudentApp.ViewModels.Acount;
using System;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StudentApp.Views.Account
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SchoolnformationPage : ContentPage
    {
        /// <summary>
        /// Holds all values the page displays and the visibility flags for its copy buttons, so
        /// handlers read and change state only through it.
        /// </summary>
        SchoolnformationPageViewModel viewModel { get; set; }
        public SchoolnformationPage()
        {
            InitializeComponent();
            viewModel = new SchoolnformationPageViewModel();
            BindingContext = viewModel;
            // Gives the view model a reference back to this page.
            viewModel.schoolnformationPage = this;
            // With the navigation bar hidden, leaving the page is done by the tap handler that
            // pops the modal.
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetBackButtonTitle(this, "");
            titleLabel.FontAttributes = FontAttributes.Bold;
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // Checked on every appearance, so each return to the page reloads the data while
            // online.
            if (CrossConnectivity.Current.IsConnected)
                await GetStudentInfo();
            else
            {
                var alertMessage = LocalizationResourceManager.Current["Common_NoInternetConnection"];
                var alertCancel = LocalizationResourceManager.Current["Common_OK"];
                // Posts the alert to the main thread.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("", alertMessage, alertCancel);
                });
                return;
            }
        }
        /// <summary>
        /// Hides the UI while loading, fetches user details synchronously, then awaits the school
        /// information, and shows the UI only after both steps finish.
        /// </summary>
        public async Task GetStudentInfo()
        {
            viewModel.UiVisible = false;
            viewModel.GetUserDetail();
            await viewModel.GetSchoolInformation();
            viewModel.UiVisible = true;
        }
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Closes the page by popping it from the modal stack.
            Navigation.PopModalAsync();
        }

        private void Phone_Tapped(object sender, EventArgs e)
        {
            // Each contact tap first hides the copy button.
            viewModel.CopyButtonIsVisible = false;
            // A null or empty number skips dialing and shows a "number not found" alert.
            if (!string.IsNullOrEmpty(viewModel.PhoneNumber))
            {
                try
                {
                    var phoneDialer = CrossMessaging.Current.PhoneDialer;
                    // Where the device cannot place calls, an alert is shown instead of dialing.
                    if (phoneDialer.CanMakePhoneCall)
                        phoneDialer.MakePhoneCall(viewModel.PhoneNumber);
                    else
                    {
                        var alertTitle = LocalizationResourceManager.Current["Common_Alert"];
                        var alertMessage = LocalizationResourceManager.Current["SchoolnformationPage_CanNotMakeCall"];
                        var alertConfirm = LocalizationResourceManager.Current["Common_OK"];
                        Application.Current.MainPage.DisplayAlert(alertTitle, alertMessage, alertConfirm);
                    }
                }
                catch (Exception)
                {

                }
            }
            else
            {
                var alertTitle = LocalizationResourceManager.Current["Common_Alert"];
                var alertMessage = LocalizationResourceManager.Current["SchoolnformationPage_NumberNotFound"];
                var alertConfirm = LocalizationResourceManager.Current["Common_OK"];
                Application.Current.MainPage.DisplayAlert(alertTitle, alertMessage, alertConfirm);
            }
        }

        private void Email_Tapped(object sender, EventArgs e)
        {
            viewModel.CopyButtonIsVisible = false;
            try
            {
                // Copies the address first, then opens a mail composer addressed to it with empty
                // subject and body; any exception along the way is caught and dropped.
                CrossClipboard.Current.SetText(viewModel.Email);
                var alertMessage = LocalizationResourceManager.Current["SchoolnformationPage_EmailAddresCopied"];
                var alertCancel = LocalizationResourceManager.Current["Common_OK"];
                Application.Current.MainPage.DisplayAlert("", alertMessage, alertCancel);

                var Mailer = CrossMessaging.Current.EmailMessenger;
                var email = viewModel.Email;
                Mailer.SendEmail(email, "", "");
            }
            catch (Exception)
            {

            }
        }

        private void Address_Tapped(object sender, EventArgs e)
        {
            viewModel.CopyButtonIsVisible = false;
            try
            {
                // iOS opens IosMapAddress and Android opens MapAddress; other platforms do
                // nothing. A null or malformed address makes the Uri constructor throw, which the
                // catch absorbs.
                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        Device.OpenUri(new System.Uri(viewModel.IosMapAddress));
                        break;
                    case Device.Android:
                        Device.OpenUri(new System.Uri(viewModel.MapAddress));
                        break;
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Unlike the other contact taps, this one leaves the copy button flags unchanged.
        /// </summary>
        private void Name_Tapped(object sender, EventArgs e)
        {
            try
            {
                CrossClipboard.Current.SetText(viewModel.SchoolName);
                var alertMessage = LocalizationResourceManager.Current["SchoolnformationPage_SchoolNameCopied"];
                var alertCancel = LocalizationResourceManager.Current["Common_OK"];
                Application.Current.MainPage.DisplayAlert("", alertMessage, alertCancel);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// A tap here hides all four copy buttons at once.
        /// </summary>
        private void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            viewModel.CopyButtonIsVisible = false;
            viewModel.CopyAddressButtonIsVisible = false;
            viewModel.CopyPhoneButtonIsVisible = false;
            viewModel.CopyEmailButtonIsVisible = false;
        }
    }
}
