/*
 * Account list page that binds to a new AccountListPageViewModel and opens an AddAccountPage from
 * its toolbar item.
 */
using System;
using StudentApp.ViewModels.Account;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StudentApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccountListPage : ContentPage
    {
        AccountListPageViewModel viewModel { get; set; }

        public AccountListPage()
        {
            InitializeComponent();

            Title = "Accounts";
            // Keeps the same view model instance as binding context and in the property.
            BindingContext = viewModel = new AccountListPageViewModel();
        }

        void ToolbarItem_Activated(object sender, EventArgs e)
        {
            // Pushes onto this page's navigation stack.
            Navigation.PushAsync(new AddAccountPage());
        }
    }
}
