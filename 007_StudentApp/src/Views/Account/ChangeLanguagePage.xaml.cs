/*
 * Lets the user choose English, Welsh or Irish for the app. When the page appears, it marks the
 * image of the stored culture as selected, and marks English when no culture is stored. Each tap
 * handler stops if its culture is already stored. Otherwise it asks for confirmation, then updates
 * the three images, switches the shared localization culture and stores the new code. Finally it
 * replaces the application's main page.
 */
using System;
using System.Globalization;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using StudentApp.Helpers;

namespace StudentApp.Views.Account
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangeLanguagePage : ContentPage
    {
        public ChangeLanguagePage ()
        {
            InitializeComponent ();
            NavigationPage.SetHasNavigationBar(this, false);
            // The empty string is the back-button title for pages pushed on top of this one.
            NavigationPage.SetBackButtonTitle(this, "");

            titleLabel.FontAttributes = FontAttributes.Bold;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // All three images are reset first so that at most one ends up selected. A stored code
            // other than "en", "cy" or "ga" leaves none of them selected.
            ImageEnglish.Source = "language_unselected";
            ImageWelsh.Source = "language_unselected";
            ImageIrish.Source = "language_unselected";

            var culture = SettingsHelper.SelectedCulture;

            // A null or empty stored culture means no choice has been saved, so English is shown
            // as the default.
            if (!string.IsNullOrEmpty(culture))
            {
                if (culture == "en")
                {
                    ImageEnglish.Source = "language_selected";
                }
                else if (culture == "cy")
                {
                    ImageWelsh.Source = "language_selected";
                }
                else if (culture == "ga")
                {
                    ImageIrish.Source = "language_selected";
                }
            }
            else
            {
                ImageEnglish.Source = "language_selected";
            }
        }

        private async void ButtonBack_OnClicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }

        private async void TapGestureRecognizerEnglish_OnTapped(object sender, EventArgs e)
        {
            // Returning here skips the prompt and the page rebuild. When nothing is stored,
            // English is shown as selected but this check does not match, so the prompt still
            // appears.
            if (SettingsHelper.SelectedCulture == "en")
            {
                return;
            }

            // The strings are looked up in the current culture, so the prompt appears in the
            // language being left.
            var alertMessage = LocalizationResourceManager
                .Current["ChangeLanguagePage_SwitchLanguageAlert"];
            var alertMessageAccept = LocalizationResourceManager
                .Current["Common_Yes"];
            var alertMessageCancel = LocalizationResourceManager
                .Current["Common_No"];

            // DisplayAlert returns true only for the accept button, so "No" leaves the culture,
            // the stored setting and the images unchanged.
            if (!await DisplayAlert("", alertMessage, alertMessageAccept,
                alertMessageCancel))
            {
                return;
            }

            ImageEnglish.Source = "language_selected";
            ImageWelsh.Source = "language_unselected";
            ImageIrish.Source = "language_unselected";

            // The culture is switched before the new main page is created, so any strings that
            // page looks up come from the new culture. The stored code is what OnAppearing and
            // these early-return checks read.
            LocalizationResourceManager.Current.CurrentCulture =
                new CultureInfo("en");
            SettingsHelper.SelectedCulture = "en";

            // Assigning MainPage replaces the whole navigation stack, which discards this page as
            // well.
            Application.Current.MainPage = new AppUpdatePage();
        }

        private async void TapGestureRecognizerWelsh_OnTapped(object sender, EventArgs e)
        {
            // Same flow as the English handler, but with the Welsh code "cy".
            if (SettingsHelper.SelectedCulture == "cy")
            {
                return;
            }

            var alertMessage = LocalizationResourceManager
                .Current["ChangeLanguagePage_SwitchLanguageAlert"];
            var alertMessageAccept = LocalizationResourceManager
                .Current["Common_Yes"];
            var alertMessageCancel = LocalizationResourceManager
                .Current["Common_No"];

            if (!await DisplayAlert("", alertMessage, alertMessageAccept,
                alertMessageCancel))
            {
                return;
            }

            ImageEnglish.Source = "language_unselected";
            ImageWelsh.Source = "language_selected";
            ImageIrish.Source = "language_unselected";

            LocalizationResourceManager.Current.CurrentCulture =
                new CultureInfo("cy");
            SettingsHelper.SelectedCulture = "cy";

            // The stack is replaced here, as in the English handler.
            Application.Current.MainPage = new AppUpdatePage();
        }

        private async void TapGestureRecognizerIrish_OnTapped(object sender, EventArgs e)
        {
            // Same flow as the English handler, but with the Irish code "ga".
            if (SettingsHelper.SelectedCulture == "ga")
            {
                return;
            }

            var alertMessage = LocalizationResourceManager
                .Current["ChangeLanguagePage_SwitchLanguageAlert"];
            var alertMessageAccept = LocalizationResourceManager
                .Current["Common_Yes"];
            var alertMessageCancel = LocalizationResourceManager
                .Current["Common_No"];

            if (!await DisplayAlert("", alertMessage, alertMessageAccept,
                alertMessageCancel))
            {
                return;
            }

            ImageEnglish.Source = "language_unselected";
            ImageWelsh.Source = "language_unselected";
            ImageIrish.Source = "language_selected";

            LocalizationResourceManager.Current.CurrentCulture =
                new CultureInfo("ga");
            SettingsHelper.SelectedCulture = "ga";

            // The stack is replaced here, as in the other two handlers.
            Application.Current.MainPage = new AppUpdatePage();
        }
    }
}
