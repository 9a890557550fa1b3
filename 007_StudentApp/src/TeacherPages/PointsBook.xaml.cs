/*
 * Fetches the teacher's point records for the current class course, folds them into one numbered
 * summary row per student with a record count and point total, and binds those rows to a list. The
 * constructor applies the App colors, then starts the load without awaiting it. Tapping a row
 * stores that student's id on App and opens PointsDetails.
 */
using Newtonsoft.Json;
using StudentApp.RestControllerTeacher;

namespace StudentApp.TeacherPages;

public partial class PointsBook : ContentPage
{
    public PointsBook()
	{
		InitializeComponent();
        NavigationPage.SetHasNavigationBar(this, false);

        // رنگ انتخاب شده
        this.BackgroundColor = App.BackgroundColor;

        Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
        Shell.SetForegroundColor(this, App.ShellTitleColor);
        Shell.SetTitleColor(this, App.ShellTitleColor);

        // getPoints is async void, so the constructor returns before any data arrives.
        this.getPoints();
    }

    public async void getPoints()
    {
        PutGetPointsController putGetPointsController = new PutGetPointsController();
        // The response is deserialized twice, first to a string and then that string to the list,
        // so the service returns JSON text wrapped as a JSON string.
        var PointsData = JsonConvert.DeserializeObject<string>(await putGetPointsController.GetAll(App.TeacherId, 0, App.ClassCourseId, 0, null, 0, App.TeacherClassId));
        if (PointsData == null)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
            return;
        }


        List<GetStudentPointsDto> ListPointsData = JsonConvert.DeserializeObject<List<GetStudentPointsDto>>(PointsData);
        if (ListPointsData.Count == 0)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
            return;
        }


        lblTitle.Text = "لیست امتیازات درس " + ListPointsData.FirstOrDefault().CourseName;

        List<GetStudentPointsDto> theStudentPointsDto = new List<GetStudentPointsDto>();
        int chi = 1;
        // Sorting by name before grouping keeps the groups in name order, so RowNumber runs "1.",
        // "2." and so on; a student with points 5 and 3 gets GradeCount "2" and Sum "8".
        foreach (var item in ListPointsData.OrderBy(n => n.StudentFullName)
            .GroupBy(n => n.StudentId))
        {
            theStudentPointsDto.Add(new GetStudentPointsDto()
            {
                RowNumber = chi++ + ".",
                StudentId = item.Key,
                StudentFullName = ListPointsData.FirstOrDefault(n => n.StudentId == item.Key).StudentFullName,
                GradeCount = ListPointsData.Where(n => n.StudentId == item.Key).Count().ToString(),
                Sum = ListPointsData.Where(n => n.StudentId == item.Key).Sum(n => n.Point).ToString(),
            });
        }

        PointsListView.ItemsSource = theStudentPointsDto.ToList<GetStudentPointsDto>();


        if (theStudentPointsDto != null)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
        }
    }



    private async void PointsListView_ItemTapped(object sender, ItemTappedEventArgs e)
    {
        // The id goes into App as a string, because PointsDetails is created without parameters.
        App.StudentId = ((GetStudentPointsDto)e.Item).StudentId.ToString();
        await Navigation.PushAsync(new PointsDetails(),false);
    }




    public class GetStudentPointsDto
    {
        public string RowNumber { get; set; }
        public long StudentId { get; set; }
        public string StudentFullName { get; set; }

        public int Point { get; set; }
        public string Sum { get; set; }
        public string GradeDescription { get; set; }
        public string GradeCount { get; set; }
        public string CourseName { get; set; }

    }


}
