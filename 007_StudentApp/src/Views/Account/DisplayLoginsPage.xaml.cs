/*
 * Offers a choice of sign-in methods and sends each to either the add-account flow or the
 * first-login flow, depending on the flag passed at construction. When a deep link is pending,
 * appearing skips the choice and pushes the same page the username-and-password button would.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using StudentApp.SupportingFiles;
using StudentApp.Helpers;

namespace StudentApp.Views.Account
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DisplayLoginsPage : ContentPage
    {
        /// <summary>
        /// Set once in the constructor; picks the target pages and whether the custom navigation
        /// grid is shown.
        /// </summary>
        bool isSwitchAccounts;
        public DisplayLoginsPage(bool isSwitchAccounts = false)
        {
            InitializeComponent();
            this.isSwitchAccounts = isSwitchAccounts;
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetBackButtonTitle(this, "");
            NavigationBarGrid.IsVisible = isSwitchAccounts;
            titleLabel.FontAttributes = FontAttributes.Bold;
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance and does not clear Global.CurrentDeepLink, so returning
            // here while it is still set pushes the page again.
            if (!string.IsNullOrEmpty(Global.CurrentDeepLink))
            {
                if (isSwitchAccounts)
                {
                    await Navigation.PushAsync(new AddAccountPage());
                }
                else
				{
                    await Navigation.PushAsync(new LoginPage());
                }
            }
        }

        async void Button_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }

		private async void BtnUsernamePassword_Clicked(object sender, EventArgs e)
		{
			if (isSwitchAccounts)
			{
				await Navigation.PushAsync(new AddAccountPage());
			} else {
				await Navigation.PushAsync(new LoginPage());
			}
		}

		private async void BtnMagiclink_Clicked(object sender, EventArgs e)
		{
			// The magic-link page gets the flag itself instead of this page choosing a target.
			await Navigation.PushAsync(new MagicLinkLogin(isSwitchAccounts));
		}
	}
}
