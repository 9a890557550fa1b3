/*
 * Shows the selected student's point entries in a list and lets the teacher remove one after
 * confirming. Loading calls the points controller, filters the rows to App.StudentId, numbers them
 * and binds them to StudentsListView. The delete button opens a confirmation modal, stores the
 * entry's id and subscribes to ModalPopping. The handler reacts only when that modal closes, sends
 * the id and shows the reply. It then reloads the list.
 */
using Newtonsoft.Json;
using StudentApp.RestControllerTeacher;

namespace StudentApp.TeacherPages;

public partial class PointsDetails : ContentPage
{
    private NewDisplayAlert MyModalPage;

    private int PointId;

	public PointsDetails()
	{
        InitializeComponent();

        NavigationPage.SetHasNavigationBar(this, false);
        this.BackgroundColor = App.BackgroundColor;

        Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
        Shell.SetForegroundColor(this, App.ShellTitleColor);
        Shell.SetTitleColor(this, App.ShellTitleColor);

        // The load is async void, so the constructor returns before any data arrives.
        getPointsList();
    }
    public async void getPointsList()
    {
        PutGetPointsController PutCntlr = new PutGetPointsController();
        // The reply is parsed twice: first as a JSON string, then that string as a list. PointId 0
        // is passed here, unlike the delete call.
        var studentsJson = JsonConvert.DeserializeObject<string>(await PutCntlr.GetAll(App.TeacherId, 0, App.ClassCourseId, 0, null, 0, App.TeacherClassId));

        // On an empty reply the spinner is hidden and the list is left as it was.
        if (studentsJson == null)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
            return;
        }

        var allData = JsonConvert.DeserializeObject<List<StudentClassDto>>(studentsJson);

        if (allData.Count == 0)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
            return;
        }


        // The title is set only if the student appears in the reply.
        if (allData.Any(n=>n.StudentId == App.StudentId))
        {
            lblTitle.Text = "ریز امتیازات " +
                            allData.FirstOrDefault(n=>n.StudentId == App.StudentId).StudentFullName;
        }

        var PointsDetailsList = new List<StudentClassDto>();
        var rowCount = 1;
        // Date is a string, so rows sort by text, newest first, before being numbered "1.", "2."
        // and so on.
        foreach (var item in allData.OrderByDescending(n => n.Date).Where(n=>n.StudentId == App.StudentId))
        {
            PointsDetailsList.Add(new StudentClassDto
            {
                RowNumber = (rowCount++).ToString() + ".",
                Id = item.Id,
                Date = item.Date,
                CourseName = item.CourseName,
                Point = item.Point,
            });
        }

        StudentsListView.ItemsSource = PointsDetailsList.ToList();

        if (PointsDetailsList != null)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
        }

    }

    private async void BtnDelete_Clicked(object sender, EventArgs e)
    {
        // A subscription is added on each click; the handler removes it when the matching modal
        // closes.
        Application.Current.ModalPopping += HandleModalPopping;

        MyModalPage = new NewDisplayAlert("حذف !", "آیا مطمئن هستید که می خواهید این امتیاز را حذف کنید؟",
            "بله", "خیر", null);

        await Navigation.PushModalAsync(MyModalPage);

        var SenderBtn = (ImageButton)sender;
        // The id is read from the button's CommandParameter after the modal has been pushed.
        PointId = Convert.ToInt32(SenderBtn.CommandParameter.ToString());
    }

    async void HandleModalPopping(object sender, ModalPoppingEventArgs e)
    {
        // Any other modal closing is ignored, and the subscription stays in place.
        if (e.Modal == MyModalPage)
        {
            var recievedData = MyModalPage.NewDisplayAlertReturnData;
            MyModalPage = null;

            Application.Current.ModalPopping -= HandleModalPopping;

            // Any answer other than "true" ends after unsubscribing.
            if (recievedData == "true")
            {
                PutGetPointsController Cntlr = new PutGetPointsController();
                // This is the loading call with PointId as the sixth argument; the returned text
                // is shown to the user.
                var data = JsonConvert.DeserializeObject<string>(await Cntlr.GetAll(App.TeacherId, 0, App.ClassCourseId, 0, null, PointId, App.TeacherClassId));
            
                await Task.Delay(1000);
                await Navigation.PushModalAsync(new NewDisplayAlert("حذف !",data, "OK",null,null));
                await Task.Delay(1000);
                PointId = 0;

                getPointsList();
            }
        }
    }

    /// <summary>
    /// Serves both to parse server rows and as list items; RowNumber is filled only on the page.
    /// </summary>
    public class StudentClassDto
    {
        public string RowNumber { get; set; }
        public long Id { get; set; }
        public string? StudentId { get; set; }
        public string? StudentFullName { get; set; }
        public int Point { get; set; }
        public string? Date { get; set; }
        public string? CourseName { get; set; }
        public int CourseId { get; set; }
    }
}
