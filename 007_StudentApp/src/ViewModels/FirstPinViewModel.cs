/*
 * Exposes one command that opens the forgot-password page modally. IsBusy stops a second tap from
 * pushing another page while the first push is in progress. The catch resets IsBusy so a failed
 * push does not leave the command blocked.
 */
using StudentApp.Views;
using System;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Xamarin.Forms;

namespace StudentApp.ViewModels
{
    public class FirstPinViewModel : BaseViewModel
    {

        public ICommand ForgotPasswordAction { get; set; }
        public FirstPinViewModel()
        {
            ForgotPasswordAction = new Command(ForgotActionBtn);
        }


        public async void ForgotActionBtn()
        {
            try
            {
                if (IsBusy) return;
                IsBusy = true;             
                var pinpage = new ForgotPasswordPage();
                pinpage.flag = false;
                await Application.Current.MainPage.Navigation.PushModalAsync(pinpage);
                IsBusy = false;
            }
            catch
            {
                IsBusy = false;
            }
        }

    }
}
