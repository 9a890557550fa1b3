/*
 * Lets the user either reset a forgotten PIN or wipe all saved settings, and styles the navigation
 * bar for each platform. The public flag picks the mode. When flag is true, confirming clears only
 * the saved PIN and pushes a FirstPinPage modally; when that page disappears, its handler may also
 * close this page. When flag is false, confirming clears every setting and closes this page.
 * Declining closes the page in either mode.
 */
using StudentApp.Helpers;
using System;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StudentApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForgotPasswordPage : ContentPage
    {
        /// <summary>
        /// Set flag before the reset button is pressed: true clears only the PIN, false clears all
        /// settings.
        /// </summary>
        public bool flag = false;
        public ForgotPasswordPage()
        {
            InitializeComponent();

            SetProperties();
        }

        protected override void OnAppearing()
        {
        }

        private void SetProperties()
        {
            // iOS gets a text Cancel button, a 44-unit bar and a centred red title. Other
            // platforms get an image back button, a 56-unit bar and a left-aligned white title
            // shifted left by 20.
            if (Device.RuntimePlatform == Device.iOS)
            {
                cancelButton.Text = "Cancel";
                NavigationGrid.HeightRequest = 44;
                pinLabel.HorizontalOptions = LayoutOptions.Center;
                pinLabel.TextColor = Color.FromHex("#E75158");
            }
            else
            {
                cancelButton.Text = " ";
                cancelButton.Image = "back.png";
                pinLabel.Margin = new Thickness(-20, 0, 0, 0);
                cancelButton.TextColor = Color.White;
                NavigationGrid.HeightRequest = 56;
                pinLabel.TextColor = Color.White;
                pinLabel.HorizontalOptions = LayoutOptions.Start;
            }
        }



        private async void Handle_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }

        private async void ResetButtonPressed(object sender, EventArgs e)
        {
            // Despite its name, colorAccent holds the localized "yes" button label.
            var colorAccent = LocalizationResourceManager.Current["Common_Yes"];
            var no = LocalizationResourceManager.Current["Common_No"];

            bool answer;

            if (flag)
            {
                var title = LocalizationResourceManager.Current["Common_AskProceed"];
                answer = await DisplayAlert(" ", title, colorAccent, no);
            }
            else
            {
                var message = LocalizationResourceManager.Current["ForgotPasswordPage_ResetAppMessage"];

                answer = await DisplayAlert(" ", message, colorAccent, no);
            }

            if (answer == true)
            {
                // Exceptions from settings or navigation are swallowed, so a failure leaves the
                // page open with no message.
                try
                {
                    if (flag)
                    {
                        SettingsHelper.SavedPIN = "";
                        FirstPinPage FirstPinPageObj = new FirstPinPage(false);
                        FirstPinPageObj.Flag = true;
                        // The handler is attached before the push, so this page is told when the
                        // PIN page closes.
                        FirstPinPageObj.Disappearing += FirstPinPageObj_Disappearing;

                        await Navigation.PushModalAsync(FirstPinPageObj);
                    }
                    else
                    {
                        SettingsHelper.ClearAll();

                        await Navigation.PopModalAsync();
                    }

                }
                catch (Exception)
                {
                }
            }
            else
            {
                await Navigation.PopModalAsync();
            }
        }

        private async void FirstPinPageObj_Disappearing(object sender, EventArgs e)
        {
            try
            {
                // This page is popped without animation only if the PIN page's Flag is true when
                // it disappears.
                if ((sender as FirstPinPage).Flag)
                {
                    await Navigation.PopModalAsync(false);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
