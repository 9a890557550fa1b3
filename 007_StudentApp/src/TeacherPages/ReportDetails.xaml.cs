/*
 * Fetches report requests for the current teacher and class, numbers them, labels each request
 * type and binds them to a list view, hiding the loading indicator once done. The constructor sets
 * the page colors and then starts the load without awaiting it. The load reads the response in two
 * steps: first as a JSON string, then that string as a list.
 */
using Newtonsoft.Json;
using StudentApp.RestControllerTeacher;

namespace StudentApp.TeacherPages;

public partial class ReportDetails : ContentPage
{
    public ReportDetails()
    {
        InitializeComponent();
        NavigationPage.SetHasNavigationBar(this, false);
        BackgroundColor = App.BackgroundColor;
        Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
        Shell.SetForegroundColor(this, App.ShellTitleColor);
        Shell.SetTitleColor(this, App.ShellTitleColor);
        // The load is fire-and-forget, so the page can appear while the request is still pending.
        getReportList();
        
    }

    public async void getReportList()
    {
        var put = new PutGetReportController();

        var get = await put.GetAll(App.TeacherId,0, 0, null,App.TeacherClassId);
        // The response body is a JSON-encoded string whose content is itself JSON; this step
        // yields that inner text.
        var responseContent = JsonConvert.DeserializeObject<string>(get);

        // On a null or empty result the indicator is hidden and the list view keeps its earlier
        // items source.
        if (responseContent == null	)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
            return;
        }
        var temp = JsonConvert.DeserializeObject<List<GetConsultationStudentDto>>(responseContent);
        if (temp.Count == 0)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
            return;
        }
        var list = new List<GetConsultationStudentDto>();
        // Numbering starts at 1 with a trailing dot, so the third item shows "3.".
        int i = 1;
        foreach (GetConsultationStudentDto item in temp)
        {
            // Only the fields set here reach the view; RequestBy, ReplyText and StudentId keep
            // default values. RequestType 0 and 1 each get their own label, and any other value,
            // such as 2 or 7, gets the third.
            list.Add(new GetConsultationStudentDto
            {
                RowNumber = (i++).ToString() + ".",
                Date = item.Date,
                RequestText = item.RequestText,
                RequestT = item.RequestType==0 ? "مورد آموزشی":item.RequestType == 1 ? "مورد انضباطی":"مورد بهداشتی",
                StudentFullName = item.StudentFullName,
                IsDisplay = item.IsDisplay,
            });

        }
        AbsentsListView.ItemsSource = list.ToList();
        if (list != null)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
          
        }

    }
    /// <summary>
    /// Used both as the shape the response is deserialized into and as the bound row; RowNumber and
    /// RequestT are filled locally.
    /// </summary>
    public class GetConsultationStudentDto
    {
        public string? RowNumber { get; set; }
        public int RequestBy { get; set; }
        public int RequestType { get; set; }
        public string? RequestT { get; set; }
        public string? RequestText { get; set; }
        public int ReplyBy { get; set; }
        public string? ReplyText { get; set; }
        public bool IsActive { get; set; }
        public bool IsDisplay { get; set; }
        public string? Date { get; set; }
        public long StudentId { get; set; }
        public string? StudentFullName { get; set; }

    }
}
