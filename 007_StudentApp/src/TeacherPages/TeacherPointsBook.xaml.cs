/*
 * Loads the current class's students from the server, shows them sorted by name with row numbers,
 * and sends points to the server either per student or with the teacher-class id. The constructor
 * applies the App colors and starts the load. Both point buttons read the optional Persian date,
 * call PutGetPointsController with App-wide ids, and show the server's reply in a modal alert.
 * Server replies are JSON strings that hold further JSON, so they are deserialized twice.
 */
using StudentApp.RestControllerTeacher;
using Newtonsoft.Json;
using System.Linq;

namespace StudentApp.TeacherPages;

public partial class TeacherPointsBook : ContentPage
{
    public TeacherPointsBook()
    {
        InitializeComponent();
        // Hide the navigation bar to prevent double headers
        NavigationPage.SetHasNavigationBar(this, false);
        BackgroundColor = App.BackgroundColor;
        Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
        Shell.SetForegroundColor(this, App.ShellTitleColor);
        Shell.SetTitleColor(this, App.ShellTitleColor);
        // This method is async void, so the constructor returns before the list arrives, and the
        // activity indicator covers the wait.
        getStudentsClass();
    }

    /// <summary>
    /// Used both to read the server's list and as the ListView row; RowNumber and Point are filled
    /// here rather than taken from the server.
    /// </summary>
    public class StudentClassDto
    {
        public string RowNumber { get; set; }

        public long Id { get; set; }

        public string StudentFullName { get; set; }

        /// <summary>
        /// Starts at 0 for every row; BtnSave_Clicked only sends a row whose value is above zero.
        /// </summary>
        public int Point { get; set; }
    }

    //----------------------------

    public async void getStudentsClass()
    {
        StudentsController studentsController = new StudentsController();
        var apiResult = await studentsController.GetAll(App.SchoolId, App.LevelId, App.ClassId);
        // The response is a JSON string literal whose content is itself the JSON list, hence the
        // second deserialize below; a null here hides the spinner and leaves the list empty.
        string resultStudents = JsonConvert.DeserializeObject<string>(apiResult);

        if (resultStudents == null)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
            return;
        }

        var resultStudentss = JsonConvert.DeserializeObject<List<StudentClassDto>>(resultStudents);

        List<StudentClassDto> updatedStudents = new List<StudentClassDto>();

        int rowNumber = 1;
        // Example: Sara and Ali become "1." Ali and "2." Sara.
        foreach (var item in resultStudentss.OrderBy(n => n.StudentFullName))
        {
            updatedStudents.Add(new StudentClassDto
            {
                RowNumber = $"{rowNumber++}.",
                Id = item.Id,
                StudentFullName = item.StudentFullName,
                Point = 0
            });
        }

        // Update the ListView's ItemsSource with the new list
        StudentsListView.ItemsSource = updatedStudents.ToList();

        if (updatedStudents != null)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
        }
    }

    //----------------------------

    private async void BtnAddPoints_Clicked(object sender, EventArgs e)
    {
        string alterdate = null;
        if (AlterDate.PersianDate != null)
        {
            alterdate = AlterDate.PersianDate;
        }

        // Check if a valid point value was entered
        if (StepperPoints.Value > 0)
        {
            // Stepper values are doubles, and Convert.ToInt32 rounds to the nearest integer, with
            // halves going to the even one.
            int intPoint = Convert.ToInt32(StepperPoints.Value);
            PutGetPointsController putGetPointsController = new PutGetPointsController();
            // Passes student id 0 and the teacher-class id, while BtnSave_Clicked passes the
            // student's id and 0.
            var apiResult = await putGetPointsController.GetAll(App.TeacherId, 0, App.ClassCourseId, intPoint, alterdate, 0, App.TeacherClassId);
            string resultPointsBook = JsonConvert.DeserializeObject<string>(apiResult);

            if (resultPointsBook != null)
            {
                // Wait for 1 second before showing the alert
                await Task.Delay(1000);
                // Display the alert
                await Navigation.PushModalAsync(new NewDisplayAlert("ثبت امتیاز !", resultPointsBook, "OK"));
            }
        }
    }

    //----------------------------

    private async void BtnSave_Clicked(object sender, EventArgs e)
    {
        string alterdate = null;
        if (AlterDate.PersianDate != null)
        {
            alterdate = AlterDate.PersianDate;
        }

        // Retrieve the StudentClassDto from the CommandParameter of the button
        StudentClassDto student = (StudentClassDto)((ImageButton)sender).CommandParameter;

        // Check if a valid point value was entered
        if (student.Point > 0)
        {
            int intPoint = Convert.ToInt32(student.Point);
            PutGetPointsController putGetPointsController = new PutGetPointsController();
            var apiResult = await putGetPointsController.GetAll(App.TeacherId, student.Id, App.ClassCourseId, intPoint, alterdate, 0, 0);
            string resultPointsBook = JsonConvert.DeserializeObject<string>(apiResult);

            if (resultPointsBook != null)
            {
                // Wait for 1 second before showing the alert
                await Task.Delay(1000);
                // Display the alert
                await Navigation.PushModalAsync(new NewDisplayAlert("ثبت امتیاز !", resultPointsBook, "OK"));
            }
        }
    }

    //---------------------------
	private async void PointsList_Clicked(object sender, EventArgs e)
	{
        // Opens PointsBook without a page animation.
        await Navigation.PushAsync(new PointsBook(), false);
    }
}
