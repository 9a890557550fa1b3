/*
 * Shows the change-email screen without a navigation bar and binds it to a view model that keeps a
 * reference back to the page; user details reload each time the page appears, and a tap closes it.
 */
using System;
using Rg.Plugins.Popup.Pages;
using StudentApp.ViewModels;
using StudentApp.ViewModels.Acount;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StudentApp.Views.Account
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangeEmailPage : ContentPage
    {
        ChangeEmailPageViewModel viewModel { get; set; }

        public ChangeEmailPage()
        {
            this.InitializeComponent();
            this.BindingContext = this.viewModel = new ChangeEmailPageViewModel();
            // Lets the view model call back into this page.
            this.viewModel.changeEmailPage = this;
            NavigationPage.SetHasNavigationBar(this,false);
            NavigationPage.SetBackButtonTitle(this, "");
            this.titleLabel.FontAttributes = FontAttributes.Bold;

        }

        public void GotoAccountPage()
        {
            // Pops the modal stack, so the page must have been shown modally.
            Navigation.PopModalAsync();
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            this.GotoAccountPage();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, not just the first.
            this.viewModel.GetUserDetail();
        }
    }
}
