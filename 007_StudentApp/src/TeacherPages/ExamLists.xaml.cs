/*
 * Loads the teacher's exams for the current class from PutGetExamController, rebuilds each exam as
 * a display row and binds the rows to ExamListView, then hides the activity indicator. Row buttons
 * carry an exam id or the whole ExamDto in CommandParameter. One button opens the attached file.
 * Two others pass values through static App fields before pushing ExamResult or SetExamKey.
 * Deleting takes two steps: the click pushes a confirmation modal and stores the id in ExamId, and
 * HandleModalPopping reads the answer when that modal closes, calls the controller with the id,
 * shows its reply and reloads the list.
 */
using Newtonsoft.Json;
using StudentApp.RestControllerTeacher;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace StudentApp.TeacherPages
{
    
    public partial class ExamLists : ContentPage
    {
        /// <summary>
        /// Used both as the shape the JSON list is parsed into and as the bound row; RowNumber,
        /// ExamTime, ExamStr and ExamGrade are composed in getExamList.
        /// </summary>
        public class ExamDto { 
            public Int64 Id { get; set; }
            public string RowNumber { get; set; }
            public string Title { get; set; }
            public string ExamFilePath { get; set; }
            public string ExamDownloadFile { get; set; }
            public string ExampleDate { get; set; }
            public string StartTime { get; set; }
            public string EndTime { get; set; }
            public string ExamTime { get; set; }
            public int ExampleCount { get; set; }
            public int ExamDuration { get; set; }
            public bool IsNegativePoint { get; set; }
            public bool IsAddToGrade { get; set; }
            public string ExamStr { get; set; }
            public string ExamGrade { get; set; }
            public bool examLevel { get; set; }

        }
        NewDisplayAlert MyModalPage;
        /// <summary>
        /// Id of the exam waiting for delete confirmation, reset to 0 after the controller call.
        /// </summary>
        private int ExamId = 0;
        public ExamLists()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            BackgroundColor = App.BackgroundColor;
            Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
            Shell.SetForegroundColor(this, App.ShellTitleColor);
            Shell.SetTitleColor(this, App.ShellTitleColor);
            // Started without awaiting because the method is async void, so the page appears with
            // the indicator running and the list fills in when the response arrives.
            getExamList();
        }
        public async void getExamList()
        {
            PutGetExamController PGEC = new PutGetExamController();
            // The response is JSON-decoded to a string that is itself parsed again below as the
            // list; a null string stops loading with no rows bound. The twelfth argument, 0 here,
            // is the slot HandleModalPopping fills with ExamId.
            string ExamList = JsonConvert.DeserializeObject<string>(await PGEC.GetAll(App.TeacherId, null, null, null, null, null, 0, false, false, 0, false, 0, App.TeacherClassId));
            if (ExamList == null)
            {
                activityIndicator.IsRunning = false;
                activityIndicator.IsVisible = false;
                return;
            }
            List<ExamDto> Exam = JsonConvert.DeserializeObject<List<ExamDto>>(ExamList);

            List<ExamDto> TempExam = new List<ExamDto>();
            // Numbering starts at 1 with a trailing dot, so the third exam shows "3.".
            int ii = 1;
            foreach (var aa in Exam)
            {
                // Only Id and ExampleCount are copied unchanged, and these are the fields the
                // buttons later read. The date keeps its first ten characters, and the times,
                // duration, question count, negative-mark and grade flags are merged into
                // localized sentences.
                TempExam.Add(new ExamDto { 
                RowNumber = ii++ + ".",
                Title = aa.Title,
                ExamFilePath = aa.ExamFilePath,
                ExamDownloadFile = aa.ExamDownloadFile,
                ExampleDate = aa.ExampleDate.Substring(0,10),
                ExamTime = "از ساعت " + aa.StartTime + " الی " + aa.EndTime + " به مدت " + aa.ExamDuration.ToString() + " دقیقه",
                ExamStr = "تعداد سوال " + aa.ExampleCount + " و نمره منفی " + (aa.IsNegativePoint? " دارد " : " ندارد ") + (aa.examLevel ? "آزمون از پایه" : ""),
                ExampleCount = aa.ExampleCount,
                ExamGrade = aa.IsAddToGrade ? "نمره آزمون در دفتر نمره ثبت خواهد شد." : "",
                Id = aa.Id
                });
            }

            ExamListView.ItemsSource = TempExam.ToList();

            if (TempExam != null)
            {
                activityIndicator.IsRunning = false;
                activityIndicator.IsVisible = false;
            }
        }
        private async void BtnDelete_Clicked(object sender, EventArgs e)
        {
            // Subscribes before pushing so the close of this modal is seen; the handler removes
            // itself.
            Application.Current.ModalPopping += HandleModalPopping;
            MyModalPage = new NewDisplayAlert("حذف !", "آیا مطمئن هستید که می خواهید این آزمون را حذف کنید؟", "بله", "خیر");
            await Navigation.PushModalAsync(MyModalPage);

            ImageButton send = (ImageButton)sender;
            // The parameter's text must parse as an integer; this is the id HandleModalPopping
            // sends.
            ExamId = Convert.ToInt32(send.CommandParameter.ToString());
        }
        async void HandleModalPopping(object sender, ModalPoppingEventArgs e)
        {
            // ModalPopping fires for every modal, including the reply alert pushed below, so only
            // the confirmation page is handled.
            if (e.Modal == this.MyModalPage)
            {
                // Read before MyModalPage is cleared; only the exact string "true" continues.
                string answer = MyModalPage.NewDisplayAlertReturnData;
                MyModalPage = null;

                Application.Current.ModalPopping -= HandleModalPopping;

                if (answer == "true")
                {
                    PutGetExamController PGERC = new PutGetExamController();
                    string A = JsonConvert.DeserializeObject<string>(await PGERC.GetAll(App.TeacherId, null, null, null, null, null, 0, false, false, 0, false, ExamId, App.TeacherClassId));
                    await Task.Delay(1000);
                    await Navigation.PushModalAsync(new NewDisplayAlert("حذف !", A, "OK"));
                    await Task.Delay(1000);
                    ExamId = 0;
                    // Clears the pending id and reloads the list, again without awaiting.
                    getExamList();
                }
            }
        }
        private async void BtnAttachedFile_Clicked(object sender, EventArgs e)
        {
            ImageButton send = (ImageButton)sender;
            var data = send.CommandParameter.ToString();
            try
            {
                // Matches these substrings anywhere in the lowercased value, not only in the
                // extension, so any value containing "doc" goes to Launcher; everything else opens
                // in the browser.
                if (data.ToLower().Contains("pdf") ||
                    data.ToLower().Contains("xls") ||
                    data.ToLower().Contains("ppt") ||
                    data.ToLower().Contains("doc"))
                {
                    await Launcher.OpenAsync(data);
                }
                else
                {
                    await Browser.Default.OpenAsync(data);
                }
            }
            catch(Exception ex)
            { 
                // A failure from either open call shows this same alert.
                await Navigation.PushModalAsync(new NewDisplayAlert("فایل پیوست !", "مشکلی در باز کردن فایل پیوست شده به وجود آمد، لطفا دوباره تلاش کنید.", "OK"));
            }
        }
        private async void BtnUsers_Clicked(object sender, EventArgs e)
        {
            ImageButton send = (ImageButton)sender;
            // ExamResult is built without arguments, so the id reaches it through App.ExamId.
            App.ExamId = Convert.ToInt32(send.CommandParameter.ToString());
            await Navigation.PushAsync(new ExamResult(), false);
        }
        private async void BtnKey_Clicked(object sender, EventArgs e)
        {
            ImageButton send = (ImageButton)sender;
            // Here the parameter is the bound row object itself, which supplies both the id and
            // question count that SetExamKey receives through App.
            ExamDto examDto = (ExamDto)send.CommandParameter;
            App.ExamId = examDto.Id;
            App.ExamCount = examDto.ExampleCount;
            await Navigation.PushAsync(new SetExamKey(), false);
        }

        private void swipe_Clicked(object sender, EventArgs e)
        {

        }
    }
}
