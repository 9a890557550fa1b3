/*
 * Changes the signed-in student's password behind a confirmation step. The save button pushes a
 * two-button alert and listens for modal pops app-wide. When that alert closes with a "true"
 * result, the old and new password fields go to SetNewPasswordController, and its reply is shown
 * in a second alert.
 */
using Microsoft.Maui.Controls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PersianDatePickerMAUI;
using StudentApp.RestController;

namespace StudentApp.StudentPages;

public partial class NewPassword : ContentPage
{
    NewDisplayAlert MyModalPage;
    public NewPassword()
	{
		InitializeComponent();
        NavigationPage.SetHasNavigationBar(this, false);

        this.BackgroundColor = App.BackgroundColor;
        Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
        Shell.SetForegroundColor(this, App.ShellTitleColor);
        Shell.SetTitleColor(this, App.ShellTitleColor);
    }
    private async void BtnSave_Clicked(object sender, EventArgs e)
    {
        // Subscribing before the push means the pop of this alert reaches the handler; the handler
        // detaches itself once its own alert closes.
        Application.Current.ModalPopping += HandleModalPopping;
        MyModalPage = new NewDisplayAlert("تغییر رمز ورود !", "آیا می خواهید رمز را تغییر دهید؟ ", "بله","لغو");
        await Navigation.PushModalAsync(MyModalPage);
    }
    async void HandleModalPopping(System.Object sender, Microsoft.Maui.Controls.ModalPoppingEventArgs e)
    {
        // ModalPopping fires for every modal in the app, so any pop whose page is not the stored
        // confirmation alert is ignored. The result is read before the reference is cleared and
        // the handler detached, so later pops do nothing here.
        if (e.Modal == MyModalPage)
        {
            var MyStatus = MyModalPage.NewDisplayAlertReturnData;
            MyModalPage = null;
            Application.Current.ModalPopping -= HandleModalPopping;
            if (MyStatus == "true")
            {
                SetNewPasswordController MyController = new SetNewPasswordController();
                // The controller reply is deserialized as a single JSON string, and that string
                // becomes the message of the result alert.
                string json = JsonConvert.DeserializeObject<string>(await MyController.GetAll(Convert.ToInt64(App.StudentId), OldPasswordText.Text, NewPasswordText.Text));
                await Task.Delay(1000);
                await Navigation.PushModalAsync(new NewDisplayAlert("تغییر رمز !", json, "OK"));
                await Task.Delay(1000);
            }
        }
    }
}
