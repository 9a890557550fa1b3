/*
 * Loads all grades for the current teacher's class and course, then groups them into one row per
 * student with a grade count, an average and a status label, and shows the rows in a list. The
 * constructor styles the page from App colors and starts the load without awaiting it. The spinner
 * is hidden once rows are shown or the result turns out null or empty. Tapping a row stores that
 * student's id in App.StudentId and opens the details page, and the advanced button opens the
 * progress page.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using StudentApp.RestControllerTeacher;

namespace StudentApp.TeacherPages;
public partial class GradesBook : ContentPage
{
    public GradesBook()
    {
        InitializeComponent();
        NavigationPage.SetHasNavigationBar(this, false);
        BackgroundColor = App.BackgroundColor;
        Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
        Shell.SetForegroundColor(this, App.ShellTitleColor);
        Shell.SetTitleColor(this, App.ShellTitleColor);

        // Not awaited, so the page appears at once while loading continues in the background.
        getGrades();
    }

    public async void getGrades()
    {
        var controller = new PutGetGradesController();

        // The response body is a JSON string that itself holds JSON, so it is deserialized twice:
        // to a string here, then to the list below.
        var jsonGrades =
             JsonConvert.DeserializeObject<string>(await controller.GetAll(App.TeacherId, 0, App.ClassCourseId, null, 0, 0, null, 0, App.TeacherClassId, App.ClassId));

        // On a null or empty result the spinner is hidden and the title and list keep their XAML
        // defaults.
        if (jsonGrades == null)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
            return;
        }
        List<GetStudentGradesDto> getStudentGrades = JsonConvert.DeserializeObject<List<GetStudentGradesDto>>(jsonGrades);

        if (getStudentGrades.Count == 0)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
            return;
        }

        lblTitle.Text = "تعداد و میانگین " + getStudentGrades.FirstOrDefault().CourseName;

        // The class-wide average, rounded to two places, picks which threshold scale the status
        // labels use.
        decimal allAverage = Math.Round(getStudentGrades.Average(n => n.Grade), 2);
        List<GetStudentGradesDto> list = new List<GetStudentGradesDto>();

        int rowNumber = 1;
        // Sorting before grouping keeps the groups in name order, so row numbers follow student
        // names.
        foreach (var item in getStudentGrades.OrderBy(n => n.StudentFullName).GroupBy(n => n.StudentId))
        {
            decimal average = Math.Round(getStudentGrades.Where(n => n.StudentId == item.Key).Average(n => n.Grade), 2);

            // If the class average exceeds 20, the thresholds are 85/70/50, otherwise 17/14/10.
            // For example, a class average of 78 and a student average of 72 gives the second
            // label, while a class average of 15 and a student average of 72 gives the first.
            list.Add(new GetStudentGradesDto
            {
                RowNumber = (rowNumber++).ToString() + ".",
                StudentId = item.Key,
                StudentFullName = getStudentGrades.FirstOrDefault(n => n.StudentId == item.Key).StudentFullName,
                GradeCount = getStudentGrades.Where(n => n.StudentId == item.Key).Count().ToString(),
                Average = average.ToString(),
                GradeStatus = allAverage > 20 ? average >= 85 ? "خیلی خوب" : average >= 70 ? "خوب" : average >= 50 ? "قابل قبول" : "نیاز به تلاش" : average >= 17 ? "خیلی خوب" : average >= 14 ? "خوب" : average >= 10 ? "قابل قبول" : "نیاز به تلاش"
            });
        }
        GradesListView.ItemsSource = list.ToList();

        if (list != null)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
        }
    }

    private async void GradesListView_ItemTapped(object sender, ItemTappedEventArgs e)
    {
        GetStudentGradesDto dto = (GetStudentGradesDto)e.Item;
        // Set before GradesDetails is constructed, so that page sees the tapped student in shared
        // App state.
        App.StudentId = dto.StudentId.ToString();

        await Navigation.PushAsync(new GradesDetails(), false);
    }

    private async void BtnAdvanced_Clicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new GradesProgress(), false);
    }

    /// <summary>
    /// Carries both the API fields (Grade, CourseName) and the display-only row fields, which are
    /// filled in as strings.
    /// </summary>
    public class GetStudentGradesDto
    {
        public string RowNumber { get; set; }
        public long StudentId { get; set; }
        public string StudentFullName { get; set; }
        public decimal Grade { get; set; }
        public string Average { get; set; }
        public string GradeDescription { get; set; }
        public string GradeStatus { get; set; }
        public string GradeCount { get; set; }
        public string CourseName { get; set; }
    }
}
