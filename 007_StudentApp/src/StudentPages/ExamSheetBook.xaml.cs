using Newtonsoft.Json;
using StudentApp.RestController;
using static StudentApp.StudentPages.OldExamSheet;

namespace StudentApp.StudentPages;

public partial class ExamSheetBook : ContentPage
{
    ExamSheetDto exam;

    public ExamSheetBook()
    {
        InitializeComponent();
        NavigationPage.SetHasNavigationBar(this, false);
        BackgroundColor = App.BackgroundColor;
        Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
        Shell.SetForegroundColor(this, App.ShellTitleColor);
        Shell.SetTitleColor(this, App.ShellTitleColor);
        getExamSheet();
    }

    /// <summary>
    /// Lists the exams open now; the response body is a JSON string that itself holds JSON, so it
    /// is deserialized twice.
    /// </summary>
    public async void getExamSheet()
    {
        ExamSheetController controller = new ExamSheetController();
        string json = JsonConvert.DeserializeObject<string>(await controller.GetAll(Convert.ToInt64(App.StudentId)));
        var exams = json == null ? new List<ExamSheetDto>() : JsonConvert.DeserializeObject<List<ExamSheetDto>>(json);
        int rowNumber = 1;
        foreach (var item in exams)
        {
            item.RowNumber = rowNumber++ + ".";
            item.CourseName = item.CourseName + " " + item.ExampleCount + " سوال";
            item.ExamDuration = "زمان آزمون: " + item.ExamDuration + " دقیقه از " + item.StartTime + " الی " + item.EndTime;
        }
        ExamSheetListView.ItemsSource = exams;
        activityIndicator.IsRunning = false;
        activityIndicator.IsVisible = false;
    }

    private async void BtnAttachedFile_Clicked(object sender, EventArgs e)
    {
        string file = ((ImageButton)sender).CommandParameter?.ToString();
        if (string.IsNullOrEmpty(file))
            return;
        try
        {
            await Launcher.OpenAsync(file);
        }
        catch (Exception)
        {
            await Navigation.PushModalAsync(new NewDisplayAlert("باز کردن فایل !", "مشکلی در باز کردن فایل پیوست شده به وجود آمد، لطفا دوباره تلاش کنید.", "OK", null, null));
        }
    }

    /// <summary>
    /// Shows one answer box per question of the chosen exam; each takes the chosen option, 1 to 4.
    /// </summary>
    private void BtnStartExam_Clicked(object sender, EventArgs e)
    {
        exam = (ExamSheetDto)((Button)sender).BindingContext;
        lblExam.Text = "پاسخنامه " + exam.Title;
        lblExam.IsVisible = true;
        QuestionsLayout.Children.Clear();
        for (int i = 1; i <= exam.ExampleCount; i++)
        {
            QuestionsLayout.Children.Add(new Entry { Placeholder = "پاسخ سوال " + i + " (1 تا 4)", Keyboard = Keyboard.Numeric });
        }
        BtnSaveAnswers.IsVisible = true;
    }

    /// <summary>
    /// Sends each answered question; a box left empty or outside 1 to 4 is not sent. The server's
    /// reply to the last answer is shown.
    /// </summary>
    private async void BtnSaveAnswers_Clicked(object sender, EventArgs e)
    {
        ExamSheetController controller = new ExamSheetController();
        string reply = null;
        for (int i = 0; i < QuestionsLayout.Children.Count; i++)
        {
            if (int.TryParse(((Entry)QuestionsLayout.Children[i]).Text, out int key) && key >= 1 && key <= 4)
            {
                reply = JsonConvert.DeserializeObject<string>(await controller.GetAll(Convert.ToInt64(App.StudentId), exam.Id, i + 1, key));
            }
        }
        await Navigation.PushModalAsync(new NewDisplayAlert("ثبت پاسخ !", reply ?? "پاسخی ثبت نشد.", "OK"));
    }

    /// <summary>
    /// The exams the student has taken or that have ended, and from there each one's result.
    /// </summary>
    private async void BtnOldExams_Clicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new OldExamSheet(), false);
    }
}
