using Newtonsoft.Json;
using StudentApp.DTO;
using StudentApp.RestController;

namespace StudentApp.StudentPages;

public partial class GradesBook : ContentPage
{
    /// <summary>
    /// One row per course: the number of its grades and their average.
    /// </summary>
    public class CourseGradesDto
    {
        public string RowNumber { get; set; }
        public int CourseId { get; set; }
        public string CourseName { get; set; }
        public string GradeCount { get; set; }
        public string Average { get; set; }
        public string GradeStatus { get; set; }
    }

    public GradesBook()
    {
        InitializeComponent();
        NavigationPage.SetHasNavigationBar(this, false);
        BackgroundColor = App.BackgroundColor;
        Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
        Shell.SetForegroundColor(this, App.ShellTitleColor);
        Shell.SetTitleColor(this, App.ShellTitleColor);
        getGrades();
    }

    public async void getGrades()
    {
        var controller = new GradesBookController();
        // The response body is a JSON string that itself holds JSON, so it is deserialized twice.
        var apiResult = JsonConvert.DeserializeObject<string>(await controller.GetAll(Convert.ToInt64(App.StudentId)));
        var grades = apiResult == null ? new List<gradesBook>() : JsonConvert.DeserializeObject<List<gradesBook>>(apiResult) ?? new List<gradesBook>();

        // The same scale rule as CourseGrades: an average over 20 means a 100-point scale.
        decimal allAverage = grades.Any() ? Math.Round(grades.Average(n => n.Grade), 2) : 0;
        List<CourseGradesDto> list = new List<CourseGradesDto>();
        int rowNumber = 1;
        foreach (var course in grades.GroupBy(n => n.CourseId))
        {
            decimal average = Math.Round(course.Average(n => n.Grade), 2);
            list.Add(new CourseGradesDto
            {
                RowNumber = (rowNumber++).ToString() + ".",
                CourseId = course.Key,
                CourseName = course.First().CourseName,
                GradeCount = course.Count().ToString(),
                Average = average.ToString(),
                GradeStatus = allAverage > 20 ? average >= 85 ? "خیلی خوب" : average >= 70 ? "خوب" : average >= 50 ? "قابل قبول" : "نیاز به تلاش" : average >= 17 ? "خیلی خوب" : average >= 14 ? "خوب" : average >= 10 ? "قابل قبول" : "نیاز به تلاش"
            });
        }
        GradesListView.ItemsSource = list;
        activityIndicator.IsRunning = false;
        activityIndicator.IsVisible = false;
    }

    private async void GradesListView_ItemTapped(object sender, ItemTappedEventArgs e)
    {
        // CourseGrades shows the course whose id is in App.CoursId.
        App.CoursId = ((CourseGradesDto)e.Item).CourseId;
        await Navigation.PushAsync(new CourseGrades(), false);
    }
}
