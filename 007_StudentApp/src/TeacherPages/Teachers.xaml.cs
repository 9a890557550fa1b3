using Newtonsoft.Json;
using StudentApp.RestController;

namespace StudentApp.TeacherPages;

public partial class Teachers : ContentPage
{
    public class TeachersDto
    {
        public string RowNumber { get; set; }
        public long Id { get; set; }
        public string FullName { get; set; }
    }

    public Teachers()
    {
        InitializeComponent();
        NavigationPage.SetHasNavigationBar(this, false);
        BackgroundColor = App.BackgroundColor;
        Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
        Shell.SetForegroundColor(this, App.ShellTitleColor);
        Shell.SetTitleColor(this, App.ShellTitleColor);
        getTeachers();
    }

    public async void getTeachers()
    {
        TeachersController teachersController = new TeachersController();
        // For a teacher the service answers the school's staff. The response body is a JSON
        // string that itself holds JSON, so it is deserialized twice.
        var json = JsonConvert.DeserializeObject<string>(await teachersController.GetAll(App.TeacherId));
        var staff = json == null ? new List<TeachersDto>() : JsonConvert.DeserializeObject<List<TeachersDto>>(json);
        int rowNumber = 1;
        TeachersListView.ItemsSource = staff.Select(n => new TeachersDto { RowNumber = (rowNumber++).ToString() + ".", Id = n.Id, FullName = n.FullName }).ToList();
        activityIndicator.IsRunning = false;
        activityIndicator.IsVisible = false;
    }

    private async void TeachersListView_ItemTapped(object sender, ItemTappedEventArgs e)
    {
        // OfficeShare talks with the staff member held in App.OfficeShareUserId and
        // App.OfficeShareUserName.
        TeachersDto teacher = (TeachersDto)e.Item;
        App.OfficeShareUserId = teacher.Id;
        App.OfficeShareUserName = teacher.FullName;
        await Navigation.PushAsync(new OfficeShare(), false);
    }
}
