/*
 * Shows the signed-in student's past exams as a list and lets them open attached files or move to
 * an exam's results. The constructor styles the page and starts the load without waiting for it.
 * The load fetches the records from the server and turns each into a display row with formatted
 * text. The row buttons then use their bound row or command parameter to open a file, or to set
 * shared App values before the results page opens.
 */
using Microcharts.Maui;
using Newtonsoft.Json;
using SkiaSharp;
using StudentApp.RestController;
using static StudentApp.StudentPages.OldExamSheet;

namespace StudentApp.StudentPages;

public partial class OldExamSheet : ContentPage
{
    /// <summary>
    /// Used both for the rows read from the server and for the rows shown on screen. In the display
    /// copies, several fields hold ready-made label text instead of raw values.
    /// </summary>
    public class ExamSheetDto
    {
        public string RowNumber { get; set; }
        public long Id { get; set; }
        public string Title { get; set; }
        public string CourseName { get; set; }
        public string ExamFilePath { get; set; }
        public string? ExamDownloadFile { get; set; }
        public string? StartTime { get; set; }
        public string? EndTime { get; set; }
        public int ExampleCount { get; set; }
        public bool IsNegativePoint { get; set; }
        public string? ExamDuration { get; set; }
        public string? RegistrationDatePersian { get; set; }
        public string endExam { get; set; }
        public string startExam { get; set; }
        public string flag { get; set; }
    }

    public OldExamSheet()
    {
        InitializeComponent();


        NavigationPage.SetHasNavigationBar(this, false);
        BackgroundColor = App.BackgroundColor;


        Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
        Shell.SetForegroundColor(this, App.ShellTitleColor);
        Shell.SetTitleColor(this, App.ShellTitleColor);
        
        // The method is async void, so the constructor returns before any data arrives and the
        // list fills in later.
        getOldExamSheet();
    }

    public async void getOldExamSheet()
    {
        OldExamSheetController repo = new OldExamSheetController();
        // The reply is decoded twice: first to a string, which itself holds the JSON array. If
        // that string is null, only the loading spinner is hidden.
        string ListExamSheet = JsonConvert.DeserializeObject<string>(await repo.GetAll(Convert.ToInt64(App.StudentId)));
        if (ListExamSheet == null)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
        }
        else
        {
            List<ExamSheetDto> AEE = JsonConvert.DeserializeObject<List<ExamSheetDto>>(ListExamSheet);

            List<ExamSheetDto> Items = new();

            // Counter for the row labels, so the first row gets "1." and the second "2.".
            var a = 1;
            foreach (var item in AEE)
            {
                // When startExam is null, endExam becomes empty and flag stays null. Otherwise the
                // end label is added, without a time if endExam is missing, and flag is "1".
                Items.Add(new ExamSheetDto
                {
                    RowNumber = a++ + ".",
                    Id = item.Id,
                    Title = item.Title,
                    CourseName = item.CourseName + " " + item.ExampleCount + " سوال",
                    ExamDuration = "زمان آزمون: " + item.ExamDuration + " دقیقه از " + item.StartTime + " الی " + item.EndTime,
                    ExamFilePath=item.ExamFilePath,
                    ExamDownloadFile=item.ExamDownloadFile,
                    ExampleCount=item.ExampleCount,
                    IsNegativePoint=item.IsNegativePoint,
                    RegistrationDatePersian= "تاریخ آزمون:  " + item.RegistrationDatePersian,
                    endExam= (item.startExam != null) ? (item.endExam != null) ?"پایان آزمون:  " + item.endExam : ("پایان آزمون:  "): "", 
                    startExam= (item.startExam != null) ?"شروع آزمون:  " + item.startExam :("در این آزمون شرکت نکرده اید"),
                    flag= (item.startExam != null) ? "1" :null,
                });
            }
            OldExamSheetListView.ItemsSource = Items.ToList();
            
            if (Items != null)
            {
                activityIndicator.IsRunning = false;
                activityIndicator.IsVisible = false;
            }
        }


    }

    private async void BtnAttachedFile_Clicked(object sender, EventArgs e)
    {
        // The command parameter carries the file path or address. A null or empty value does
        // nothing.
        string A = ((ImageButton)sender).CommandParameter?.ToString();
        if (string.IsNullOrEmpty(A))
            return;

        try
        {
            // This is a substring test on the lowercased value, so "Report.DOCX" goes to Launcher
            // because it contains "doc". Anything else opens in the browser.
            if (A.ToLower().Contains("pdf") || A.ToLower().Contains("xls") || A.ToLower().Contains("ppt") || A.ToLower().Contains("doc"))
            {
                await Launcher.OpenAsync(A);
            }
            else
            {
                await Browser.Default.OpenAsync(A);
            }

        }
        catch (Exception ex)
        {

            // Any exception from either open call is reported through the same modal alert.
            await Navigation.PushModalAsync(new NewDisplayAlert("باز کردن فایل !", "مشکلی در باز کردن فایل پیوست شده به وجود آمد، لطفا دوباره تلاش کنید.", "OK", null, null));
        }
    }

    private async void DisplayExamResult_Clicked(object sender, EventArgs e)
    {
        // The button's binding context is the row's ExamSheetDto. Its Id and ExampleCount are
        // stored in App before the push, so they are already set when OldExamResults is created.
        var a = (ExamSheetDto)((Button)sender).BindingContext;
        App.ResultExamId = a.Id;
        App.ExamCount=a.ExampleCount;
         await Navigation.PushAsync(new OldExamResults(),false);
    }
}
