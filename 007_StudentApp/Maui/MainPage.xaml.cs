using Newtonsoft.Json;
using StudentApp.CookPages;
using StudentApp.RestController;
using StudentApp.StudentPages;
using StudentApp.TeacherPages;
using NewDisplayAlert = StudentApp.StudentPages.NewDisplayAlert;

namespace StudentApp;

/// <summary>
/// The sign-in page that AppShell shows first; it opens the first page of the user's role.
/// </summary>
public partial class MainPage : ContentPage
{
    /// <summary>
    /// The sign-in answer: the user's id, name and role ("Student", "Teacher" or "Cook"), or an Id
    /// of 0 and the server's message when the user name or password is wrong.
    /// </summary>
    public class LoginDto
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string Role { get; set; }
        public string Message { get; set; }
    }

    public MainPage()
    {
        InitializeComponent();
        BackgroundColor = App.BackgroundColor;
        Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
        Shell.SetForegroundColor(this, App.ShellTitleColor);
        Shell.SetTitleColor(this, App.ShellTitleColor);
    }

    private async void BtnLogin_Clicked(object sender, EventArgs e)
    {
        activityIndicator.IsRunning = true;
        activityIndicator.IsVisible = true;
        LoginController controller = new LoginController();
        // The response body is a JSON string that itself holds the JSON object, so it is
        // deserialized twice; a failed request gives null and the alert below.
        string json = await controller.GetAll(UserNameText.Text, PasswordText.Text);
        string data = string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<string>(json);
        LoginDto user = data == null ? null : JsonConvert.DeserializeObject<LoginDto>(data);
        activityIndicator.IsRunning = false;
        activityIndicator.IsVisible = false;
        if (user == null || user.Id == 0)
        {
            await Navigation.PushModalAsync(new NewDisplayAlert("ورود !", user?.Message ?? "ارتباط با سرور برقرار نشد.", "OK"));
            return;
        }

        App.StudentId = user.Id.ToString();
        App.StudentName = user.Name;
        if (user.Role == "Teacher")
        {
            App.TeacherId = user.Id;
            await Navigation.PushAsync(new TeacherClass(), false);
        }
        else if (user.Role == "Cook")
        {
            await Navigation.PushAsync(new CookBook(), false);
        }
        else
        {
            await Navigation.PushAsync(new StudentMainMenu(), false);
        }
    }
}
