/*
 * Loads the results of the exam whose id is in App.ExamId and binds them to ExamListView. The rows
 * are numbered in ascending PositiveScore order, and the activity indicator is hidden once the
 * rows are bound or when the server returns no data. A row's detail button stores that student's
 * exam id, student id and name in App, then opens ExamResultDetail. Two other buttons each push a
 * NewDisplayAlert and hook Application.ModalPopping. When that modal closes with the answer
 * "true", the matching handler sends the teacher id, exam id and a scale of 20 or 100 to
 * AddExamGradesIntoGradesBook, then shows the returned message in another modal.
 */
using Microcharts;
using SkiaSharp;
using StudentApp.RestControllerTeacher;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using System.Linq;
using Newtonsoft.Json;


namespace StudentApp.TeacherPages;

public partial class ExamResult : ContentPage
{
        /// <summary>
        /// Holds the prompt waiting for an answer; each ModalPopping handler compares popped modals
        /// with it, so it is set before the push and cleared once matched.
        /// </summary>
        NewDisplayAlert MyModalPage;

    public ExamResult()
	{
		InitializeComponent();
		NavigationPage.SetHasNavigationBar(this, false);
        BackgroundColor = App.BackgroundColor;
        Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
        Shell.SetForegroundColor(this, App.ShellTitleColor);
        Shell.SetTitleColor(this, App.ShellTitleColor);
        // getExamResult is async void, so the constructor returns before the data arrives and the
        // list fills in later.
        getExamResult();
    }

    public async void getExamResult()
    {
        GetExamResultsController GetAllClass = new GetExamResultsController();
        string jdataexam = await GetAllClass.GetAll(Convert.ToInt32(App.ExamId), 0, 0);
        // The response is a JSON string literal whose text is itself JSON, so it is decoded twice:
        // to a string here, then to the list below.
        var dataReturnedExam = JsonConvert.DeserializeObject<string>(jdataexam);

        // A null inner string stops the load after hiding the indicator, leaving the list empty.
        if (dataReturnedExam == null)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
            return;
        }

        List<GetExamResultsDTO> AllExamList = JsonConvert.DeserializeObject<List<GetExamResultsDTO>>(dataReturnedExam);
        List<GetExamResultsDTO> AllExamListTemp = new List<GetExamResultsDTO>();
        // Post-increment gives the first row "1.", the second "2.", and so on.
        int RowCount = 1;

        // Ascending order: scores 15, 8, 12 become rows "1." (8), "2." (12) and "3." (15).
        foreach (var exam in AllExamList.OrderBy(n => n.PositiveScore))
        {
            AllExamListTemp.Add(new GetExamResultsDTO
            {
                RowNumber = (RowCount++) + ".",
                StudentId = exam.StudentId,
                StudentFullName = exam.StudentFullName,
                ExamId = exam.ExamId,
                FinalPercent = exam.FinalPercent,
                FinalRawPercentNegative = exam.FinalRawPercentNegative,
                percentTrue = exam.percentTrue,
                percentFalse = exam.percentFalse,
                percentNull = exam.percentNull,
                ResultTrue = exam.ResultTrue,
                ResultFalse = exam.ResultFalse,
                ResultNull = exam.ResultNull,
                PositiveScore = exam.PositiveScore
            });
        }

        ExamListView.ItemsSource = AllExamListTemp.ToList();

        if (AllExamListTemp != null)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
        }
    }

    /// <summary>
    /// Property names match the JSON keys, including the lower-case percent ones; any RowNumber
    /// from the server is replaced when rows are copied.
    /// </summary>
    public class GetExamResultsDTO
    {
        public string RowNumber { set; get; }
        public int ExamId { set; get; }
        public long StudentId { set; get; }
        public string StudentFullName { set; get; }
        public string FinalPercent { set; get; }
        public string FinalRawPercentNegative { set; get; }
        public string percentTrue { set; get; }
        public string ResultTrue { set; get; }
        public string percentFalse { set; get; }
        public string ResultFalse { set; get; }
        public string percentNull { set; get; }
        public string ResultNull { set; get; }
        public int PositiveScore { set; get; }
    }

    private async void BtnDetail_Clicked(object sender, EventArgs e)
    {
        // The cast requires the button's CommandParameter to be the row's GetExamResultsDTO.
        ImageButton button = (ImageButton)sender;
        GetExamResultsDTO ent = (GetExamResultsDTO)button.CommandParameter;

        App.ExamId = ent.ExamId;
        // App.StudentId holds a string, so the long id is converted.
        App.StudentId = ent.StudentId.ToString();
        App.StudentName = ent.StudentFullName;

        await Navigation.PushAsync(new ExamResultDetail(), false);
    }

    private async void Btn20_Clicked(object sender, EventArgs e)
    {
        // Subscribes before pushing so the prompt's pop is seen; the handler removes itself once
        // it matches.
        Microsoft.Maui.Controls.Application.Current.ModalPopping += HandleModalPopping;
        MyModalPage = new NewDisplayAlert("ثبت نمره آزمون !", "آیا می خواهید نمرات آزمون در دفتر نمره ثبت شود؟ ", "بله", "لغو");
        await Navigation.PushModalAsync(MyModalPage);
    }

    private async void HandleModalPopping(object sender, ModalPoppingEventArgs e)
    {
        // Other modals that pop while subscribed are ignored.
        if (e.Modal == MyModalPage)
        {
            var DataReturnedPopUp = MyModalPage.NewDisplayAlertReturnData;
            MyModalPage = null;
            // Clearing the field and unsubscribing limit each click to at most one grade
            // submission.
            Microsoft.Maui.Controls.Application.Current.ModalPopping -= HandleModalPopping;

            if (DataReturnedPopUp == "true")
            {
                AddExamGradesIntoGradesBook AddExamResultByTeacher1 = new AddExamGradesIntoGradesBook();
                // Submits the grades on a scale of 20; the zero argument is passed as it stands.
                var data = await AddExamResultByTeacher1.GetAll(App.TeacherId, Convert.ToInt32(App.ExamId), 20, 0);
                // The decoded string becomes the message of the result modal.
                var jdata = JsonConvert.DeserializeObject<string>(data);
                await Task.Delay(1000);
                await Navigation.PushModalAsync(new NewDisplayAlert("ثبت نمره !", jdata, "OK"));
                await Task.Delay(1000);
            }
        }
    }

    private async void Btn100_Clicked(object sender, EventArgs e)
    {
        Microsoft.Maui.Controls.Application.Current.ModalPopping += HandleModalPopping2;
        MyModalPage = new NewDisplayAlert("ثبت نمره آزمون !", "آیا می خواهید نمرات آزمون در دفتر نمره ثبت شود؟ ", "بله", "لغو");
        await Navigation.PushModalAsync(MyModalPage);
    }

    /// <summary>
    /// Same flow as HandleModalPopping, but subscribed only by Btn100_Clicked.
    /// </summary>
    private async void HandleModalPopping2(object sender, ModalPoppingEventArgs e)
    {
        if (e.Modal == MyModalPage)
        {
            var DataReturnedPopUp = MyModalPage.NewDisplayAlertReturnData;
            MyModalPage = null;
            Microsoft.Maui.Controls.Application.Current.ModalPopping -= HandleModalPopping2;

            if (DataReturnedPopUp == "true")
            {
                AddExamGradesIntoGradesBook AddExamResultByTeacher1 = new AddExamGradesIntoGradesBook();
                // Submits the grades on a scale of 100 instead of 20.
                var data = await AddExamResultByTeacher1.GetAll(App.TeacherId, Convert.ToInt32(App.ExamId), 100, 0);
                var jdata = JsonConvert.DeserializeObject<string>(data);
                await Task.Delay(1000);
                await Navigation.PushModalAsync(new NewDisplayAlert("ثبت نمره !", jdata, "OK"));
                await Task.Delay(1000);
            }
        }
    }
}
