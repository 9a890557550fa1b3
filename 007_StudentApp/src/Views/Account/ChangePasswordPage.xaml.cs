/*
 * Builds a Xamarin.Forms page for changing a password, sets its title from localized resources,
 * binds it to a new view model and gives that view model a reference back to the page. The tap
 * handler and ChangePasswordNavigation both close the page by popping it off the modal stack.
 */
using StudentApp.ViewModels.Account;
using System;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StudentApp.Views.Account
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangePasswordPage : ContentPage
    {
        private ChangePasswordPageViewModel viewModel { get; set; }

        public ChangePasswordPage()
        {
            InitializeComponent();
            Title = LocalizationResourceManager.Current["Common_ChangePassword"];
            BindingContext = viewModel = new ChangePasswordPageViewModel();
            // This is set only after the view model is constructed, so the view model has no page
            // reference while its constructor runs.
            viewModel.changePasswordPage = this;
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetBackButtonTitle(this, "");

            titleLabel.FontAttributes = FontAttributes.Bold;

        }
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Navigation.PopModalAsync();
        }

        public void ChangePasswordNavigation()
        {
            Navigation.PopModalAsync();
        }

    }

}
