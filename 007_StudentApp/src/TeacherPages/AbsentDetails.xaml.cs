/*
 * Loads one student's absence records for the teacher's current class and course, shows them in a
 * numbered list with a status label, and counts each kind. The constructor styles the page and
 * then starts the load without awaiting it. Every exit path of the load, including exceptions,
 * hides the activity indicator.
 */
using Microsoft.Maui.ApplicationModel;
using Newtonsoft.Json;

namespace StudentApp.TeacherPages;

public partial class AbsentDetails : ContentPage
{
    NewDisplayAlert MyModalPage;
    private int AbsentId;
    public AbsentDetails()
    {
        InitializeComponent();
        NavigationPage.SetHasNavigationBar(this, false);
        BackgroundColor = App.BackgroundColor;
        Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
        Shell.SetForegroundColor(this, App.ShellTitleColor);
        Shell.SetTitleColor(this, App.ShellTitleColor);
        // Runs as async void, so the caller never sees its errors and only the method's own catch
        // handles them.
        getAbsentList();
    }

    public async void getAbsentList()
    {
        try
        {
            var Rest = new RestControllerTeacher.PutGetAbsentsController();
            // The response is decoded twice: first into a string, then that string into the record
            // list.
            var result = JsonConvert.DeserializeObject<string>(await Rest.GetAll(App.TeacherId,
                Convert.ToInt64(App.StudentId), App.ClassCourseId, 3, App.TeacherClassId)); if (result == null)
            {
                activityIndicator.IsRunning = false;
                activityIndicator.IsVisible = false;
                return;
            }
            var dt = JsonConvert.DeserializeObject<List<GetStudentAbsentsDto>>(result);
            if (dt.Count == 0) { activityIndicator.IsRunning = false; activityIndicator.IsVisible = false; return; }
            // The list is non-empty here, so the first record always supplies the student name.
            lblTitle.Text = "لیست حضور غیاب " + dt.FirstOrDefault().StudentFullName;
            var Absent = new List<GetStudentAbsentsDto>();
            int i = 1;
            // Code 1 and code 2 are counted separately: codes 1, 2, 1 give Sum1 = 2 and Sum2 = 1.
            var Sum1 = dt.Where(n => n.Absent == 1).Count();
            var Sum2 = dt.Where(n => n.Absent == 2).Count();
            SumAbs1.Text = Sum1.ToString();
            SumAbs2.Text = Sum2.ToString();
            foreach (var item in dt)
            {
                // Row numbers read "1.", "2.", and so on. Code 1 gets the first label and any
                // other code gets the second.
                Absent.Add(new GetStudentAbsentsDto { RowNumber = (i++).ToString() + "." , StudentId = item.StudentId, Date = item.Date, Reply = item.Reply, Absent = item.Absent, AbsentStatus = item.Absent == 1 ? "غایب" : "تاخیر" });
            }
            AbsentsListView.ItemsSource = Absent.ToList();
            if (Absent != null)
            {
                activityIndicator.IsRunning = false;
                activityIndicator.IsVisible = false;
            }
        }
        catch (Exception)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
        }
    }
    /// <summary>
    /// Serves as both the server payload shape and the list row. RowNumber and AbsentStatus are
    /// filled in on the client.
    /// </summary>
    public class GetStudentAbsentsDto
    {
        public string RowNumber { get; set; }
        public string StudentId { get; set; }
        public string StudentFullName { get; set; }
        public int Absent { get; set; }
        public string AbsentStatus { get; set; }
        public string Date { get; set; }
        public string Reply { get; set; }
    }
}
