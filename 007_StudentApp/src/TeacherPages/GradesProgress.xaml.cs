/*
 * Loads a teacher's grade records from the server, narrows them to an optional date range, ranks
 * students by average grade, and draws one bar chart per student. Both button handlers show the
 * activity indicator and call getGradesProgress; the level button passes classId 0 and the class
 * button passes App.ClassId. That method replaces the ranking list and the chart stack on each
 * successful load, and hides the indicator on each return path.
 */
using Newtonsoft.Json;
using StudentApp.RestControllerTeacher;

namespace StudentApp.TeacherPages;

public partial class GradesProgress : ContentPage
{
	public GradesProgress()
	{
		InitializeComponent();

		NavigationPage.SetHasNavigationBar(this, false);


        this.BackgroundColor = App.BackgroundColor;
        Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
        Shell.SetForegroundColor(this, App.ShellTitleColor);
        Shell.SetTitleColor(this, App.ShellTitleColor);
    }


    private async void BtnLevel_Clicked(object sender, EventArgs e)
    {
        activityIndicator.IsRunning = true;
        activityIndicator.IsVisible = true;
        // getGradesProgress is async void and is not awaited, so this handler returns before the
        // request finishes.
        getGradesProgress();
    }
    private void BtnClass_Clicked(object sender, EventArgs e)
    {
        activityIndicator.IsRunning = true;
        activityIndicator.IsVisible = true;
        getGradesProgress(App.ClassId);
    }
    private async void getGradesProgress(int classId = 0)
    {
        PutGetGradesController crs = new();
        // The response body is a JSON-encoded string holding JSON, so it is decoded to a string
        // here and parsed again into the list below. A null result stops early and leaves the
        // previous ranking and charts on screen.
        string result = JsonConvert.DeserializeObject<string>(await crs.GetAll(App.TeacherId, 0, App.ClassCourseId, null, 0, 0, null, 0, App.TeacherClassId, classId));
        if (result == null)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
            return;
        }
        List<GetStudentGradesDto> grades = JsonConvert.DeserializeObject<List<GetStudentGradesDto>>(result);
        // An empty list clears the previous ranking and charts here, because nothing else is
        // cleared before this point.
        if (grades.Count == 0)
        {
            StudentsListScore.ItemsSource = null;
            StackLayoutChart.Children.Clear();
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
            return;
        }

        String alterDateFrom = null;
        String alterDateTo = null;

        // An empty picker value means that side of the date range is open.
        if (AlterDateFrom.PersianDate.Length > 0)
        {
            alterDateFrom = AlterDateFrom.PersianDate;
        }
        if (AlterDateTo.PersianDate.Length > 0)
        {
            alterDateTo = AlterDateTo.PersianDate;
        }

        if (alterDateFrom is not null)
        {
            // The bounds are applied by string comparison, so they only match date order when
            // GradeDate and the picker values share one fixed-width format.
            grades = grades.Where(n => n.GradeDate.CompareTo(alterDateFrom) >= 0).ToList();
        }
        if (alterDateTo is not null)
        {
            grades = grades.Where(n => n.GradeDate.CompareTo(alterDateTo) <= 0).ToList();
        }

        List<GetStudentRankDto> students = new();
        // Averages and counts are taken from the filtered grades, so a date range changes both the
        // ranking and each chart.
        var sdd = grades.GroupBy(n => n.StudentId);
        foreach (var studentGroup in sdd)
        {
            students.Add(new GetStudentRankDto
            {
                StudentId = studentGroup.Key,
                StudentFullName = grades.FirstOrDefault(n => n.StudentId == studentGroup.Key).StudentFullName,
                Ave = (grades.Where(n => n.StudentId == studentGroup.Key).Average(n => n.Grade)),
                Count = grades.Where(n => n.StudentId == studentGroup.Key).Count()
            });
        }

        // Ranks follow the descending averages, and tied averages share a rank. For example,
        // averages 18, 18 and 15 give ranks 1, 1 and 3. After the second 18 the counter is 2, the
        // next average differs, and so rank becomes 3.
        students = students.OrderByDescending(n => n.Ave).ToList();
        List<GetStudentRankDto> result1 = new List<GetStudentRankDto>();
        int rank = 1;
        int counter = 0;

        foreach (var student in students)
        {
            result1.Add(new GetStudentRankDto
            {
                StudentId = student.StudentId,
                StudentFullName = student.StudentFullName,
                Ave = student.Ave,
                Count = student.Count,
                Rank = rank
            });
            counter++;

            var lastStudentAve = result1.LastOrDefault().Ave;
            var nextStudents = students.Skip(counter).Take(1);
            if (nextStudents.Count() != 0 && lastStudentAve != nextStudents.FirstOrDefault().Ave)
                rank = counter + 1;
        }


        lblStudentScore.Text = App.ClassName;
        Random rand = new Random();
        Random rand1 = new Random();
        Random rand2 = new Random();

        StudentsListScore.ItemsSource = result1;

        int inum = 0;

        StackLayoutChart.Children.Clear();
        foreach (var item in result1)
        {
            inum++;

            var label = new Label()
            {
                Text = inum + ". نمودار نمرات  " + item.StudentFullName,
                HorizontalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
                FontSize = 18
            };
            StackLayoutChart.Children.Add(label);

            List<Microcharts.ChartEntry> entries = new List<Microcharts.ChartEntry>();

            // One color is drawn per student, and every bar in that student's chart uses it.
            // Next(255) yields 0 to 254 for each channel.
            var randr = rand.Next(255);
            var randg = rand1.Next(255);
            var randb = rand2.Next(255);
            foreach (var grade in grades.Where(n => n.StudentId == item.StudentId))
            {

                System.Drawing.Color color = System.Drawing.Color.FromArgb(randr, randg, randb);
                // The color is written as six hex digits, red, green then blue, for SKColor.Parse.
                string hex = $"{color.R:X2}{color.G:X2}{color.B:X2}";

                entries.Add(new(Convert.ToSingle(grade.Grade))
                {
                    Color = SkiaSharp.SKColor.Parse(hex),
                    Label = grade.GradeDate,
                    ValueLabel = Convert.ToSingle(grade.Grade).ToString("0.00"),
                });
            }
            var barChartView = new Microcharts.Maui.ChartView()
            {
                HeightRequest = 300,
                IsVisible = true
            };
            StackLayoutChart.Children.Add(barChartView);

            barChartView.Chart = new Microcharts.BarChart()
            {
                ShowYAxisLines = true,
                ValueLabelOption = Microcharts.ValueLabelOption.ShowValue,
                Entries = entries,

                MaxValue = grades.Max(n=>n.Grade)>20?110:30,
                LabelTextSize = 36,
                ValueLabelTextSize = 36,
                SerieLabelTextSize = 36,
                LabelColor = SkiaSharp.SKColor.Parse("#000000"),
                Typeface = SkiaSharp.SKTypeface.FromFamilyName("OpenSansRegular"),

            };
            // Each bar takes 35 units with a floor of 300. For example, 5 grades give 175, which
            // is raised to 300, while 12 grades give 420.
            barChartView.WidthRequest = grades.Where(n => n.StudentId == item.StudentId).Count() * 35 < 300 ? 300 : grades.Where(n => n.StudentId == item.StudentId).Count() * 35;

        }

        activityIndicator.IsRunning = false;
        activityIndicator.IsVisible = false;
    }
    /// <summary>
    /// Shape of one grade record from the server. GradeDate stays a string and is compared as text.
    /// </summary>
    public class GetStudentGradesDto
    {
        public long StudentId { get; set; }
        public string StudentFullName { get; set; }
        public decimal Grade { get; set; }
        public string GradeDate { get; set; }
    }
    /// <summary>
    /// Rank is filled only in the second pass, so the first list built from the groups keeps it at
    /// 0.
    /// </summary>
    public class GetStudentRankDto
    {
        public long StudentId { get; set; }
        public string StudentFullName { get; set; }
        public decimal Ave { get; set; }
        public int Count { get; set; }
        public int Rank { get; set; }
    }



}
