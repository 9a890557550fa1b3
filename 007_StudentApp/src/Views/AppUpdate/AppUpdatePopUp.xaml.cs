/*
 * Shows an app-update prompt as a popup that the back button cannot close. When
 * Global.IsForceUpdateEnabled is set, the cancel button is hidden, so the only way out is the
 * store link. Cancelling clears all popups and resets the app's root page.
 */
using Plugin.LatestVersion;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Pages;
using System;
using StudentApp.SupportingFiles;
using Xamarin.Forms.Xaml;

namespace StudentApp.Views.AppUpdate
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppUpdatePopUp : PopupPage
    {
        public AppUpdatePopUp()
        {
            InitializeComponent();
            // Combined with the swallowed back press, hiding cancel leaves opening the store as
            // the only action.
            if (Global.IsForceUpdateEnabled)
            {
                btnCancel.IsVisible = false;
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so the popup stays open.
            return true;
        }


        private async void BtnCancel_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Removes every open popup, this one included, before replacing the root page with
                // a new FirstPinPage.
                await PopupNavigation.Instance.PopAllAsync();
                Xamarin.Forms.Application.Current.MainPage = new Xamarin.Forms.NavigationPage(new FirstPinPage(false));

            }
            catch (Exception)
            {
            }
        }

        private async void BtnOk_Clicked(object sender, EventArgs e)
        {
            try
            {
                await CrossLatestVersion.Current.OpenAppInStore();
            }
            catch (Exception)
            {
            }
        }
    }

}
