/*
 * Shows a student's grades for the selected course. The constructor styles the page and starts
 * getGrades. getGrades fetches the student's grade book, labels each grade for the course, binds
 * the rows to the list view and sets the title.
 */
using StudentApp.DTO;
using StudentApp.RestController;
using StudentApp.StudentPages;
using Newtonsoft.Json;

namespace StudentApp.StudentPages;

public partial class CourseGrades : ContentPage
{
    /// <summary>
    /// Display row for the list view, with every value already formatted as text.
    /// </summary>
    private class CourseGradesItem
    {
        public string RowNumber { get; set; } = default!;
        public string DateTimeGrade { get; set; } = default!;
        public string Grade { get; set; } = default!;
        public string GradeStatus { get; set; } = default!;
        public string GradeDescription { get; set; } = default!;
    }
    public CourseGrades()
    {
        InitializeComponent();
        NavigationPage.SetHasNavigationBar(this, false);
        BackgroundColor = App.BackgroundColor;
        Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
        Shell.SetForegroundColor(this, App.ShellTitleColor);
        Shell.SetTitleColor(this, App.ShellTitleColor);
        // This call is not awaited, so the constructor returns while loading continues in the
        // background.
        getGrades();

    }

    public async void getGrades()
    {
        var controller = new GradesBookController();
        var jsonData = await controller.GetAll(Convert.ToInt64(App.StudentId));
        // The response body is a JSON string that wraps the JSON array, so it is deserialized
        // twice. A null result here stops loading and leaves the list empty.
        var apiResult = JsonConvert.DeserializeObject<string>(jsonData);
        if (apiResult == null)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
            return;
        }
        var gradesBookResult = JsonConvert.DeserializeObject<List<gradesBook>>(apiResult) ?? new List<gradesBook>();

        //برای محاسبه معدل
        decimal average = gradesBookResult.Any() ? Math.Round(gradesBookResult.Average(n => n.Grade), 2) : 0;

        // The average was computed before this filter, so it covers the student's grades from
        // every course.
        gradesBookResult = gradesBookResult.Where(n => n.CourseId == App.CoursId).ToList();

        List<CourseGradesItem> rows = new List<CourseGradesItem>();
        int rowNumber = 1;
        foreach (var item in gradesBookResult)
        {
            // The average picks the scale. Above 20, grades are read as out of 100 with cut-offs
            // of 85, 70 and 50; otherwise they are read as out of 20 with cut-offs of 17, 14 and
            // 10. For example, grades of 15 and 90 average 52.5, so 90 gets the top label.
            rows.Add(new CourseGradesItem
            {
                RowNumber = (rowNumber++).ToString() + ".",
                DateTimeGrade = item.DateTimeGrade,
                Grade = item.Grade.ToString(),
                GradeStatus =
                (average > 20) ? ((item.Grade >= 85) ? "خیلی خوب" :
                (item.Grade >= 70) ? "خوب" :
                (item.Grade >= 50) ? "قابل قبول" : "نیاز به تلاش") :
                ((item.Grade >= 17) ? "خیلی خوب" :
                (item.Grade >= 14) ? "خوب" :
                (item.Grade >= 10) ? "قابل قبول" : "نیاز به تلاش"),
                GradeDescription = item.GradeDescription
            });
        }
        CourseGradesListView.ItemsSource = rows.ToList();

        if (rows != null)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;

        }

        // If the course has no grades, FirstOrDefault returns null and the title shows only its
        // prefix.
        lblTitle.Text = "ریز نمرات درس  " + gradesBookResult.FirstOrDefault(n => n.CourseId == App.CoursId)?.CourseName;
    }

}
