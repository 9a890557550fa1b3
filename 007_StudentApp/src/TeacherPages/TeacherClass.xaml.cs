/*
 * Loads the classes assigned to the current user from TeacherClassController and lays each one out
 * as a button in a three-column grid. Tapping a button copies that class's identifiers into static
 * App fields and then opens TeacherMainMenu, so those fields are set before the new page is
 * constructed.
 */
using Newtonsoft.Json;
using StudentApp.RestControllerTeacher;

namespace StudentApp.TeacherPages;

public partial class TeacherClass : ContentPage
{


    public TeacherClass()
    {
        InitializeComponent();
        NavigationPage.SetHasNavigationBar(this, false);

        BackgroundColor = App.BackgroundColor;
        Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
        Shell.SetForegroundColor(this, App.ShellTitleColor);
        Shell.SetTitleColor(this, App.ShellTitleColor);
        // Started without awaiting because a constructor cannot await; the grid fills in once the
        // request completes.
        getTeacherClass();

    }

    public async void getTeacherClass()
    {
        TeacherClassController teacherClass = new TeacherClassController();
        var result = await teacherClass.GetAll(Convert.ToInt64(App.StudentId));
        // The response body is a JSON string whose content is itself JSON, so it is decoded twice:
        // first to a string here, then to the list below.
        var teacherList = JsonConvert.DeserializeObject<string>(result);
        if (teacherList == null)
            return;
        List<CourseTeacherDto> res = JsonConvert.DeserializeObject<List<CourseTeacherDto>>(teacherList);
        if (res.Count == 0)
            return;
        var row = 0;
        var col = 0;

        foreach (var item in res)
        {


            var button = new Button
            {
                Text = item.Level + ' ' + item.Class + '\n' + item.courseName,
                MinimumHeightRequest = 80,
                LineBreakMode = LineBreakMode.WordWrap,
                BackgroundColor = Colors.White,
                TextColor = Colors.Black,
                FontSize = 12,
                FontAttributes = FontAttributes.Bold,
                Shadow = new Shadow
                {
                    Brush = Colors.Gray,
                    Offset = new Microsoft.Maui.Graphics.Point(5, 5),
                    Radius = 50,
                    Opacity = 0.8f
                }
            };


            // Each loop pass gets its own item, so every handler sees the class of its own button.
            button.Clicked +=  async (e, i) =>
            {
              
                
                App.SchoolId = item.SchoolId;
                App.TeacherClassId = item.TeacherClassId;
                App.TeacherId = item.TeacherId;
                App.LevelId = item.LevelId;
                App.ClassId = item.ClassId;
                App.ClassCourseId = item.courseNameId;
                App.ClassName = item.Level + " " + item.Class + " , " + item.courseName;
                await Navigation.PushAsync(new TeacherMainMenu(), false);

            };


            ClassGrid.Add(button, col, row);
            col++;
            // Wraps after three columns: the fifth item (index 4) goes to column 1, row 1.
            if (col == 3)
            {
                row++;
                col = 0;
            }
        }
    }


    /// <summary>
    /// Newtonsoft.Json matches these property names to the JSON keys when the list is deserialized.
    /// </summary>
    public class CourseTeacherDto
    {
        public int TeacherClassId { get; set; }
        public Int64 TeacherId { get; set; }
        public Int64 SchoolId { get; set; }
        public int LevelId { get; set; }
        public string Level { get; set; }

        public int ClassId { get; set; }
        public string Class { get; set; }

        public int courseNameId { get; set; }
        public string courseName { get; set; }
    }
}
