/*
 * Changes the teacher's password after the user confirms in a modal alert. Save subscribes to the
 * app-wide ModalPopping event and then pushes the confirmation. The handler reads the confirmation
 * result and unsubscribes. If the user confirmed, it sends the old and new passwords to the server
 * and shows the reply in a second alert that has only an OK button.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Newtonsoft.Json;
using StudentApp.RestController;

namespace StudentApp.TeacherPages;

public partial class NewPassword : ContentPage
{
	/// <summary>
	/// Lets the handler tell this confirmation apart from other modals being popped; it is cleared
	/// once handled.
	/// </summary>
	private NewDisplayAlert MyModalPage = null;
    public NewPassword()
	{
		InitializeComponent();
        NavigationPage.SetHasNavigationBar(this, false);

        BackgroundColor = App.BackgroundColor;
        Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
        Shell.SetForegroundColor(this, App.ShellTitleColor);
        Shell.SetTitleColor(this, App.ShellTitleColor);
    }
    private async void BtnSave_Clicked(object sender, EventArgs e)
    {
        // Subscribing before the push ensures the confirmation's pop is observed.
        Microsoft.Maui.Controls.Application.Current.ModalPopping += HandleModalPopping;

        MyModalPage = new NewDisplayAlert("تغییر رمز ورود !", "آیا می خواهید رمز را تغییر دهید؟ ", "بله", "لغو");
        await Navigation.PushModalAsync(MyModalPage);
    }

    private async void HandleModalPopping(object sender, ModalPoppingEventArgs e)
    {
        if (e.Modal == MyModalPage)
        {
            string MyResult = MyModalPage.NewDisplayAlertReturnData;
            MyModalPage = null;

            // Unsubscribing here, before the reply alert is pushed, means that alert's pop is not
            // handled again.
            Microsoft.Maui.Controls.Application.Current.ModalPopping -= HandleModalPopping;
            if (MyResult == "true")
            {
                SetNewPasswordController ctlr = new SetNewPasswordController();
                // The response body is parsed as a JSON string, so a reply of "\"ok\"" becomes the
                // text ok.
                string jsonRes = JsonConvert.DeserializeObject<string>(await ctlr.GetAll(App.TeacherId, OldPasswordText.Text, NewPasswordText.Text));
                await Task.Delay(1000);
                await Navigation.PushModalAsync(new NewDisplayAlert("تغییر رمز !", jsonRes, "OK"));
                await Task.Delay(1000);
            }
        }
    }
}
