/*
 * Shows the current class's students and sends grades for them to the server. When the page is
 * built it loads the students through StudentsController, using App.SchoolId, App.LevelId and
 * App.ClassId. The three radio-button handlers set the shared GradeType, which both save handlers
 * read. Each save calls PutGetGradesController.GetAll and shows the server's reply in a modal
 * alert.
 */
using Newtonsoft.Json;
using StudentApp.RestControllerTeacher;

namespace StudentApp.TeacherPages;

public partial class TeacherGradesBook : ContentPage
{
    public TeacherGradesBook()
    {
        InitializeComponent();
        NavigationPage.SetHasNavigationBar(this, false);
        BackgroundColor = App.BackgroundColor;
        Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
        Shell.SetForegroundColor(this, App.ShellTitleColor);
        Shell.SetTitleColor(this, App.ShellTitleColor);
        // The call is not awaited, so the constructor returns before the list arrives; the
        // activity indicator keeps running until the load finishes.
        getStudentsClass();

    }

    public async void getStudentsClass()
    {
        StudentsController studentsController = new StudentsController();
        // The reply is a JSON string whose content is itself JSON, so it is deserialized twice. A
        // null first result only hides the indicator and leaves the list empty.
        var StudentsClass = JsonConvert.DeserializeObject<string>(await studentsController.GetAll(App.SchoolId, App.LevelId, App.ClassId));
        if (StudentsClass == null)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
        }
        else
        {
            var deserializeStudentsClass = JsonConvert.DeserializeObject<List<StudentClassDto>>(StudentsClass);

            var Students = new List<StudentClassDto>();
            int counter = 1;
            // Rows are sorted by name and numbered from the counter, so three students become
            // "1.", "2." and "3.". The new rows carry only the number, Id and name; Grade and
            // Message start as null.
            foreach (var item in deserializeStudentsClass.OrderBy(n => n.StudentFullName))
            {
                Students.Add(new StudentClassDto
                {
                    RowNumber = (counter++).ToString() + ".",
                    Id = item.Id,
                    StudentFullName = item.StudentFullName
                });
            }
            StudentsListView.ItemsSource = Students.ToList();
            if (Students != null)
            {
                activityIndicator.IsRunning = false;
                activityIndicator.IsVisible = false;
            }

        }
    }


    private async void BtnAddGrades_Clicked(object sender, EventArgs e)
    {
        // The date stays null unless the date control has a value.
        string tarikh = null;
        if (AlterDate.PersianDate != null)
        {
            tarikh = AlterDate.PersianDate;
        }
        // An empty or null box sends nothing. Any other text is parsed as a decimal with the
        // current culture, and text that does not parse sends nothing.
        if (GradeA.Text != null && GradeA.Text.Length > 0)
        {

            if (!Decimal.TryParse(GradeA.Text, out Decimal Grade))
            {
                return;
            }

            PutGetGradesController getGetGradesController = new PutGetGradesController();
            // The student id argument is 0 and App.TeacherClassId is passed, whereas the per-row
            // save passes the row's Id and 0 there. MessageA.Text goes in as the message.
            var item = JsonConvert.DeserializeObject<string>(await getGetGradesController.GetAll(App.TeacherId, 0, App.ClassCourseId, MessageA.Text, Grade, GradeType, tarikh, 0, App.TeacherClassId, 0));
            if (item != null)
            {
                // The alert is shown one second after a non-null reply.
                await Task.Delay(1000);
                await Navigation.PushModalAsync(new NewDisplayAlert("ثبت نمره !", item, "OK"));
            }
        }
    }
    /// <summary>
    /// Stays 0 until a grade-type radio button is checked.
    /// </summary>
    public int GradeType { get; set; }

    private async void BtnSave_Clicked(object sender, EventArgs e)
    {
        string Tarikh = null;
        if (AlterDate.PersianDate != null)
        {
            Tarikh = AlterDate.PersianDate;
        }
        var currentbtnsave = (ImageButton)sender;
        // The button's CommandParameter must be the row's StudentClassDto, or this cast throws.
        // The grade text and message are read from that row.
        var previewssender = (StudentApp.TeacherPages.TeacherGradesBook.StudentClassDto)currentbtnsave.CommandParameter;
        if (previewssender.Grade != null && previewssender.Grade.Length > 0)
        {
            // The same rules as above apply here: empty grade text sends nothing, and so does text
            // that does not parse as a decimal.
            if (!Decimal.TryParse(previewssender.Grade, out Decimal GradeA))
            {
                return;
            }

            PutGetGradesController getGetGradesController = new PutGetGradesController();
            var item = JsonConvert.DeserializeObject<string>(await getGetGradesController.GetAll(App.TeacherId, previewssender.Id, App.ClassCourseId, previewssender.Message, GradeA, GradeType, Tarikh, 0, 0, 0));
            if (item != null)
            {
                await Task.Delay(1000);
                await Navigation.PushModalAsync(new NewDisplayAlert("ثبت نمره !", item, "OK"));
            }
        }
    }

    private void GradeType1_CheckedChanged(object sender, CheckedChangedEventArgs e)
    {
        // Only the button that becomes checked updates GradeType. The value is its BindingContext
        // converted to int.
        if (e.Value == true)
        {
            RadioButton radioButton = (RadioButton)sender;
            GradeType = Convert.ToInt32(radioButton.BindingContext);

        }
    }

    private void GradeType2_CheckedChanged(object sender, CheckedChangedEventArgs e)
    {
        if (e.Value == true)
        {
            RadioButton radioButton = (RadioButton)sender;
            GradeType = Convert.ToInt32(radioButton.BindingContext);

        }
    }
    private void GradeType3_CheckedChanged(object sender, CheckedChangedEventArgs e)
    {
        if (e.Value == true)
        {
            RadioButton radioButton = (RadioButton)sender;
            GradeType = Convert.ToInt32(radioButton.BindingContext);

        }
    }

    private async void GradesList_Clicked(object sender, EventArgs e)
    {
        // The pushed page opens without animation.
        await Navigation.PushAsync(new StudentApp.TeacherPages.GradesBook(), false);
    }

    /// <summary>
    /// Used both for the student list from the server and as the item behind each list row.
    /// </summary>
    public class StudentClassDto
    {
        public string RowNumber { get; set; }
        public long Id { get; set; }
        public string StudentFullName { get; set; }
        public string Grade { get; set; }
        public string Message { get; set; }
    }
}
