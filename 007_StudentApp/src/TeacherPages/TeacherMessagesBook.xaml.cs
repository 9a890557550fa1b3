/*
 * Loads the students of the class picked by App.SchoolId, App.LevelId and App.ClassId, numbers
 * them and shows them in a list. The constructor starts the load, which hides the activity
 * indicator once the list is bound. Tapping a student stores them in App and opens their messages.
 */
using Newtonsoft.Json;
using StudentApp.RestControllerTeacher;

namespace StudentApp.TeacherPages;

public partial class TeacherMessagesBook : ContentPage
{
    /// <summary>
    /// Id and StudentFullName come from the server; RowNumber is filled in on this page.
    /// </summary>
    public class StudentClassDto
    {
        public string RowNumber { get; set; }
        public long Id { get; set; }
        public string StudentFullName { get; set; }
    }

    public TeacherMessagesBook()
    {
        InitializeComponent();
        NavigationPage.SetHasNavigationBar(this, false);
        BackgroundColor = App.BackgroundColor;
        Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
        Shell.SetForegroundColor(this, App.ShellTitleColor);
        Shell.SetTitleColor(this, App.ShellTitleColor);
        getStudents();
    }

    public async void getStudents()
    {
        StudentsController studentsController = new StudentsController();
        // The response body is a JSON string that itself holds JSON, so it is deserialized twice.
        var json = JsonConvert.DeserializeObject<string>(await studentsController.GetAll(App.SchoolId, App.LevelId, App.ClassId));
        var students = json == null ? new List<StudentClassDto>() : JsonConvert.DeserializeObject<List<StudentClassDto>>(json);
        // Numbers follow the server's order from 1, so the third student shows "3."; ToList runs
        // the counting Select once.
        int rowNumber = 1;
        StudentsListView.ItemsSource = students.Select(n => new StudentClassDto { RowNumber = (rowNumber++).ToString() + ".", Id = n.Id, StudentFullName = n.StudentFullName }).ToList();
        activityIndicator.IsRunning = false;
        activityIndicator.IsVisible = false;
    }

    private async void StudentsListView_ItemTapped(object sender, ItemTappedEventArgs e)
    {
        // MessageListBook talks with the student held in App.StudentId and App.StudentName.
        StudentClassDto student = (StudentClassDto)e.Item;
        // App.StudentId holds text, so the long Id is stored as a string.
        App.StudentId = student.Id.ToString();
        App.StudentName = student.StudentFullName;
        await Navigation.PushAsync(new MessageListBook(), false);
    }
}
