/*
 * Loads the students of the current school, level and class, lists them alphabetically with row
 * numbers, and lets the teacher send a problem report about one student. The constructor applies
 * the theme colours and starts the load without waiting for it. The radio button handlers store
 * the chosen report type in a shared field, and the save handler sends that type with the
 * student's message.
 */
using Microsoft.Maui.Controls;
using Newtonsoft.Json;
using StudentApp.RestControllerTeacher;

namespace StudentApp.TeacherPages
{
    public partial class TeacherReportsBook : ContentPage
    {
        #region --Variables--
        /// <summary>
        /// Stays 0 until a radio button is checked, and the save handler sends whatever value it
        /// holds at that moment.
        /// </summary>
        int RequestType;
        #endregion--Variables--

        public TeacherReportsBook()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            BackgroundColor = App.BackgroundColor;
            Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
            Shell.SetForegroundColor(this, App.ShellTitleColor);
            Shell.SetTitleColor(this, App.ShellTitleColor);

            getTeacherReports();
        }
        public class StudentClassDto
        {
            public string RowNumber { get; set; }
            public long Id { get; set; }
            public string StudentFullName { get; set; }
            public string Message { get; set; }

        }
        #region - Data Source -
        public async void getTeacherReports()
        {

            StudentsController VGetAllClassStudents = new StudentsController();
            // The response body is a JSON string whose content is itself JSON, so it is decoded
            // twice: to a string here, then to the list below.
            string getResponseResultAccess_ = JsonConvert.DeserializeObject<string>(await VGetAllClassStudents.GetAll(App.SchoolId, App.LevelId, App.ClassId));
            // On a null result the spinner is hidden and the list is left without items.
            if (getResponseResultAccess_ == null) { activityIndicator.IsRunning = false; activityIndicator.IsVisible = false; return; }
            List<StudentClassDto> teachers = JsonConvert.DeserializeObject<List<StudentClassDto>>(getResponseResultAccess_);
            List<StudentClassDto> teachersList = new List<StudentClassDto>();
            int i = 1;

            foreach (StudentClassDto teacher in teachers.OrderBy(n => n.StudentFullName))
            {
                // Row numbers follow the sorted order, not the server's order, so the third name
                // alphabetically gets "3.".
                teachersList.Add(new StudentClassDto() { RowNumber = (i++).ToString() + ".", Id = teacher.Id, StudentFullName = teacher.StudentFullName, Message = teacher.Message });
            }
            this.StudentsListView.ItemsSource = teachersList.ToList();
            // The list is never null here, so the spinner is always hidden once items are bound.
            if (teachersList != null) { activityIndicator.IsRunning = false; activityIndicator.IsVisible = false; }
        }
        #endregion - Data Source -
        #region - Events -

        private async void BtnSave_Clicked(object sender, EventArgs e)
        {
            StudentClassDto Students = (StudentClassDto)((ImageButton)sender).CommandParameter;
            // Rows with a null or empty message send nothing and show no alert.
            if (Students.Message != null && Students.Message.Length > 0)
            {
                PutGetReportController VPutGetReportController = new PutGetReportController();
                string getResponseResultAccess = JsonConvert.DeserializeObject<string>(await VPutGetReportController.GetAll(App.TeacherId, Students.Id, RequestType, Students.Message, App.TeacherClassId));
                if (getResponseResultAccess != null)
                {
                    // Waits one second, then shows the server's reply text in a modal alert.
                    await Task.Delay(1000);
                    await this.Navigation.PushModalAsync(new NewDisplayAlert("ثبت گزارش مشکل دانش آموز !",
                        getResponseResultAccess,
                        "OK"));
                }
            }

        }

        private async void GradesList_Clicked(object sender, EventArgs e)
        {
            // The details page is pushed without animation.
            await Navigation.PushAsync(new ReportDetails(), false);
        }

        private void Radio1_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            // Only the newly checked button updates the type, so the uncheck event of the previous
            // button cannot overwrite it.
            if (e.Value)
            {
                RadioButton rb = (RadioButton)sender;
                // The button's BindingContext must hold a numeric value, or Convert.ToInt32
                // throws.
                RequestType = Convert.ToInt32(rb.BindingContext.ToString());
            }
        }

        private void Radio2_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            if (e.Value)
            {
                RadioButton rb = (RadioButton)sender;
                RequestType = Convert.ToInt32(rb.BindingContext.ToString());
            }
        }

        private void Radio3_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            if (e.Value)
            {
                RadioButton rb = (RadioButton)sender;
                RequestType = Convert.ToInt32(rb.BindingContext.ToString());
            }
        }
        #endregion - Events -
    }
}
