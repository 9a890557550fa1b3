/*
 * Loads the current student's education content from the REST controller and groups it by course
 * name into a picker. It then lists the first course's items with row numbers. The loaded items
 * with a course name are cached in EducationSearchItem, so choosing another course filters that
 * cache without calling the server again. Attachment buttons open document-like URLs with the
 * system launcher and any other URL in the browser.
 */
using StudentApp.RestController;
using Newtonsoft.Json;
using System.Linq;

namespace StudentApp.StudentPages;

public partial class EducationContent : ContentPage
{
    /// <summary>
    /// Item shape deserialized from the server's JSON; the page also reuses it to build the
    /// numbered rows it displays.
    /// </summary>
    public class educationContent
    {
        /// <summary>
        /// Filled by this page as "1.", "2.", … when the display list is built.
        /// </summary>
        public string? RowNumber { get; set; }

        public string? Title { get; set; }

        public string? Description { get; set; }

        public int CourseId { get; set; }

        public string? CourseName { get; set; }

        public string? EducationContentFile { get; set; }

        public string? EducationContentPath { get; set; }

        public bool IsActive { get; set; }

        public string? RegistrationDate { get; set; }

        public string? TeacherName { get; set; }
    }

    /// <summary>
    /// Assigned once loading finds items, holding only the items with a non-null course name; the
    /// picker handler reads it.
    /// </summary>
    List<educationContent> EducationSearchItem;

    public EducationContent()
	{
        InitializeComponent();
        NavigationPage.SetHasNavigationBar(this, false);
        BackgroundColor = App.BackgroundColor;
        Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
        Shell.SetForegroundColor(this, App.ShellTitleColor);
        Shell.SetTitleColor(this, App.ShellTitleColor);

        // The async void call is not awaited, so the constructor returns before the data arrives
        // and the activity indicator covers the wait.
        getEducationContent();
    }

    public async void getEducationContent()
    {
        EducationContentController educationContentController = new EducationContentController();
        var educationContentApi = await educationContentController.GetAll(Convert.ToInt64(App.StudentId));
        if (educationContentApi == null)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
            return;
        }
        // The response is a JSON string that itself contains JSON, so it is decoded twice:
        // "\"[{...}]\"" first becomes "[{...}]" and then a list.
        var educationContents = JsonConvert.DeserializeObject<List<educationContent>>(JsonConvert.DeserializeObject<string>(educationContentApi));
        if (educationContents.Count() == 0)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
            return;
        }

        // GroupBy keyed on name yields each course name once, in order of first appearance; items
        // without a name are dropped.
        CourseNameList.ItemsSource = educationContents.Where(n => n.CourseName != null)
            .GroupBy(n => n.CourseName)
            .Select(n => n.Key).ToList();

        EducationSearchItem = educationContents.Where(n => n.CourseName != null).ToList();

        if (CourseNameList.Items.Count == 0)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
            return;
        }

        // Only the picker's Title shows the first course; SelectedIndex is left unchanged, and the
        // list below is filled directly.
        CourseNameList.Title = CourseNameList.Items[0];
        var contents = educationContents.Where(n => n.CourseName != null)
            .Where(x => x.CourseName == CourseNameList.Items[0]).ToList();

        List<educationContent> educationContentList = new List<educationContent>();
        int rowNumber = 1;
        foreach (var educationContent in contents)
        {
            // Copies each item and sets RowNumber, so three items show "1.", "2." and "3.".
            educationContentList.Add(new educationContent { RowNumber = rowNumber++.ToString() + ".", Title = educationContent.Title, Description = educationContent.Description, CourseId = educationContent.CourseId, CourseName = educationContent.CourseName, EducationContentFile = educationContent.EducationContentFile, EducationContentPath = educationContent.EducationContentPath, IsActive = educationContent.IsActive, RegistrationDate = educationContent.RegistrationDate, TeacherName = educationContent.TeacherName });
        }

        EducationContentListView.ItemsSource = educationContentList.ToList();

        if (educationContentList != null)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
        }
   }

    private async void BtnAttachedFile_Clicked(object sender, EventArgs e)
    {
        // The button's CommandParameter carries the attachment URL.
        string url = ((ImageButton)sender).CommandParameter.ToString();
        try
        {
            // The match is a case-insensitive substring test anywhere in the URL, so
            // ".../notes.docx" contains "doc" and goes to Launcher.
            if (url.ToLower().Contains("pdf") || url.ToLower().Contains("xls") || url.ToLower().Contains("ppt") || url.ToLower().Contains("doc"))
            {
                await Launcher.OpenAsync(url);
            }
            else
            {
                await Browser.Default.OpenAsync(url);
            }
        }
        catch (Exception ex)
        {
            // Any failure while opening shows a modal alert instead of throwing out of the async
            // void handler.
            await Navigation.PushModalAsync(new NewDisplayAlert("باز کردن فایل !", "مشکلی در باز کردن فایل پیوست شده به وجود آمد، لطفا دوباره تلاش کنید.", "OK"));
        }
    }
    
    private async void CourseNameList_SelectedIndexChanged(object sender, EventArgs e)
    {
        activityIndicator.IsRunning = true;
        activityIndicator.IsVisible = true;
        // Clearing the list and waiting 100 ms lets the indicator appear before the filtering
        // runs.
        EducationContentListView.ItemsSource = null;
        await Task.Delay(100);

        // SelectedIndex is -1 when no course is chosen, and then the list stays empty.
        if (CourseNameList.SelectedIndex != -1)
        {
            var contents = EducationSearchItem.Where(x => x.CourseName == CourseNameList.Items[CourseNameList.SelectedIndex]).ToList();

            List<educationContent> educationContentList = new List<educationContent>();
            int rowNumber = 1;
            // Numbering restarts at 1 for each chosen course.
            foreach (var educationContent in contents.Where(n => n.CourseName != null))
            {
                educationContentList.Add(new educationContent { RowNumber = rowNumber++.ToString() + ".", Title = educationContent.Title, Description = educationContent.Description, CourseId = educationContent.CourseId, CourseName = educationContent.CourseName, EducationContentFile = educationContent.EducationContentFile, EducationContentPath = educationContent.EducationContentPath, IsActive = educationContent.IsActive, RegistrationDate = educationContent.RegistrationDate, TeacherName = educationContent.TeacherName });
            }

            EducationContentListView.ItemsSource = educationContentList.ToList();
        }

        if (EducationContentListView != null)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
        }

    }
}
