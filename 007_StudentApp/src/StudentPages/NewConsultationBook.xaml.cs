/*
 * Sends the picker's selected index, the student id and the request text through
 * ConsultationController.GetAll, reads the JSON reply as a plain string, shows it in a modal
 * NewDisplayAlert with a single OK button, and then clears the request text.
 */
using StudentApp.RestController;
using Newtonsoft.Json;
namespace StudentApp.StudentPages;

public partial class NewConsultationBook : ContentPage
{
	public NewConsultationBook()
	{
		InitializeComponent();
		NavigationPage.SetHasNavigationBar(this, false);
		BackgroundColor = App.BackgroundColor;
		Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
		Shell.SetForegroundColor(this, App.ShellTitleColor);
		Shell.SetTitleColor(this, App.ShellTitleColor);

	}
    private async void BtnNewConsultation_Clicked(object sender, EventArgs e)
    {
        // Stores the index before the awaits, so a later picker change can't alter the request;
        // with nothing selected it is -1 and is sent as is.
        int lockSelectedIndex = pickerConsultation.SelectedIndex;

		ConsultationController controller = new ConsultationController();
		string ServerResult = JsonConvert.DeserializeObject<string>(await controller.GetAll(Convert.ToInt64(App.StudentId), 0, lockSelectedIndex, RequestText.Text));

		await Task.Delay(1000);
		await Navigation.PushModalAsync(new NewDisplayAlert("نتیجه !", ServerResult, "OK"));
		await Task.Delay(1000);
        RequestText.Text = "";
	}
}
