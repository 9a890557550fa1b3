using Newtonsoft.Json;
using StudentApp.RestControllerTeacher;

namespace StudentApp.TeacherPages;

public partial class ExamResultDetail : ContentPage
{
    /// <summary>
    /// One question of the answer sheet: QuestionNo, StudentAnswerKey and ExamKey come from the
    /// server (0 is no answer), the texts are made here.
    /// </summary>
    public class ExamReplySheet
    {
        public int QuestionNo { get; set; }
        public int StudentAnswerKey { get; set; }
        public int ExamKey { get; set; }
        public string QuestionText { get; set; }
        public string AnswerText { get; set; }
        public string KeyText { get; set; }
        public string Result { get; set; }
    }

    public ExamResultDetail()
    {
        InitializeComponent();
        NavigationPage.SetHasNavigationBar(this, false);
        BackgroundColor = App.BackgroundColor;
        Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
        Shell.SetForegroundColor(this, App.ShellTitleColor);
        Shell.SetTitleColor(this, App.ShellTitleColor);
        lblTitle.Text = "پاسخنامه " + App.StudentName;
        getAnswers();
    }

    public async void getAnswers()
    {
        GetExamResultsController controller = new GetExamResultsController();
        // Flag 1 asks for one student's answers with the keys. The response body is a JSON string
        // that itself holds JSON, so it is deserialized twice.
        var json = JsonConvert.DeserializeObject<string>(await controller.GetAll(App.ExamId, Convert.ToInt64(App.StudentId), 1));
        var answers = json == null ? new List<ExamReplySheet>() : JsonConvert.DeserializeObject<List<ExamReplySheet>>(json);
        AnswersListView.ItemsSource = answers.OrderBy(n => n.QuestionNo).Select(n => new ExamReplySheet
        {
            QuestionNo = n.QuestionNo,
            StudentAnswerKey = n.StudentAnswerKey,
            ExamKey = n.ExamKey,
            QuestionText = "سوال " + n.QuestionNo,
            AnswerText = "پاسخ: " + (n.StudentAnswerKey == 0 ? "-" : n.StudentAnswerKey.ToString()),
            KeyText = "کلید: " + n.ExamKey,
            Result = n.StudentAnswerKey == 0 ? "نزده" : n.StudentAnswerKey == n.ExamKey ? "درست" : "غلط"
        }).ToList();
        activityIndicator.IsRunning = false;
        activityIndicator.IsVisible = false;
    }
}
