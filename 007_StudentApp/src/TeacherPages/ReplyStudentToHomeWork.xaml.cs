/*
 * Shows a teacher the student replies to one homework and lets the teacher post a comment on a
 * chosen reply. On construction the page styles itself and calls getReplyStudentToHomeWork, which
 * fetches replies through PutGetHomeWorkController.GetAll with mode 3 and binds them, numbered, to
 * the list view. Tapping a reply button stores its id in HomeWorkId and opens a NewDisplayAlert
 * dialog. HandleModalPopping2 reads the dialog's result when it closes, sends the comment with
 * mode 4, shows the server's message and reloads the list.
 */
using StudentApp.RestControllerTeacher;
using Newtonsoft.Json;


namespace StudentApp.TeacherPages;

public partial class ReplyStudentToHomeWork : ContentPage
{
    /// <summary>
    /// Holds the open confirmation dialog so HandleModalPopping2 can pick it out among popped
    /// modals; it is set to null once handled.
    /// </summary>
    NewDisplayAlert MyModalPage;
    /// <summary>
    /// Reply id taken from the tapped button's CommandParameter, sent with the comment and then
    /// reset to 0.
    /// </summary>
    int HomeWorkId;

    public ReplyStudentToHomeWork()
	{
		InitializeComponent();
		this.BackgroundColor = App.BackgroundColor;
		NavigationPage.SetHasNavigationBar(this, false);
        Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
        Shell.SetForegroundColor(this, App.ShellTitleColor);
        Shell.SetTitleColor(this, App.ShellTitleColor);
        // This is async void, so the constructor returns before the data arrives.
        getReplyStudentToHomeWork();
	}

    public class GetPutReplyHomeworkDto
    {
        public long Id { get; set; }

        /// <summary>
        /// Not read from the server; getReplyStudentToHomeWork fills it in.
        /// </summary>
        public string RowNumber { get; set; }
        public string Title { get; set; }

        public string HomeworkText { get; set; }

        public string HomeworkFile { get; set; }
        public string HomeworkDownloadFile { get; set; }

        public string Date { get; set; }
        public string StudentFullName { get; set; }

        public string TeacherReply { get; set; }
    }

    public async void getReplyStudentToHomeWork ()
    {
        #region مشاهده پاسخ دانش آموز به تکلیف
        StudentApp.RestControllerTeacher.PutGetHomeWorkController Attendance = new StudentApp.RestControllerTeacher.PutGetHomeWorkController();
        var Result = await Attendance.GetAll(App.TeacherId, 3, null, null,null,App.HomeWorkId,App.TeacherClassId);
        // The response is a JSON string whose content is itself JSON, so it is deserialized twice,
        // here and below.
        var result = JsonConvert.DeserializeObject<string>(Result);
        // On a null payload the loading indicator is hidden and the list is left as it was.
        if (result == null)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
            return;
        }
        List<GetPutReplyHomeworkDto> ReplyStudentToHomeWorkList = JsonConvert.DeserializeObject<List<GetPutReplyHomeworkDto>>(result);
        List<GetPutReplyHomeworkDto> ReplyStudentToHomeWorkListTemp = new List<GetPutReplyHomeworkDto>();
        
        // Rows are numbered from 1 in server order; the third item gets "3.".
        int Count1 = 1;
        foreach (var item in ReplyStudentToHomeWorkList)
        {
            ReplyStudentToHomeWorkListTemp.Add(

                    new GetPutReplyHomeworkDto
                    {
                        Id = item.Id,
                        RowNumber = (Count1++).ToString() + ".",
                        Title = item.Title,
                        HomeworkText = item.HomeworkText,
                        HomeworkFile = item.HomeworkFile,
                        HomeworkDownloadFile = item.HomeworkDownloadFile,
                        TeacherReply = item.TeacherReply,
                        Date = item.Date,
                        StudentFullName = item.StudentFullName,

                    });



        }
        ReplyStudentToHomeWorkListView.ItemsSource = ReplyStudentToHomeWorkListTemp.ToList();
        if (ReplyStudentToHomeWorkList != null)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
        }
        #endregion
    }
    private async void BtnAttachedFile_Clicked(System.Object sender, System.EventArgs e)
    {

        string SendParameter = ((ImageButton)sender).CommandParameter.ToString();
        try
        {
            // A substring test on the whole lowercased parameter, so "docx" or "xlsx" also match
            // and open with Launcher; any other value opens in the browser.
            if (SendParameter.ToLower().Contains("pdf") || SendParameter.ToLower().Contains("xls") || SendParameter.ToLower().Contains("ppt") || SendParameter.ToLower().Contains("doc"))
            {
                await Launcher.Default.OpenAsync(SendParameter);
            }
            else
            {


                await Browser.Default.OpenAsync(SendParameter);

            }
        }
        catch (Exception ex)
        {
            // A failure from either open call shows an alert instead of escaping the async void
            // handler.
            await Navigation.PushModalAsync(new NewDisplayAlert("فایل پیوست !", "مشکلی در باز کردن فایل پیوست شده به وجود آمد، لطفا دوباره تلاش کنید.", "OK", null));
        }
       


    }

    private async void BtnReply_Clicked(System.Object sender, System.EventArgs e)
    {
        // Subscribed before the dialog is pushed so its closing is caught; the handler
        // unsubscribes itself.
        Application.Current.ModalPopping += HandleModalPopping2;

        MyModalPage = new NewDisplayAlert("ثبت نظر !", "آیا مطمئن هستید که می خواهید به این پاسخ تکلیف نظر ثبت کنید؟", "بله", "خیر", "0");
        await Navigation.PushModalAsync(MyModalPage);
        var ImageButton = (ImageButton)sender;
        HomeWorkId = Convert.ToInt32(ImageButton.CommandParameter.ToString());
    }
    private async void HandleModalPopping2(object? sender, ModalPoppingEventArgs e)
    {
        // ModalPopping fires for every modal in the app, so only this dialog is handled.
        if (e.Modal == MyModalPage)
        {
            var result = MyModalPage.NewDisplayAlertReturnData;
            var Comment = MyModalPage.NewDisplayAlertReturnTextBody;
            MyModalPage = null;
            // Unsubscribing here keeps the result alert pushed below from re-entering this
            // handler.
            Application.Current.ModalPopping -= HandleModalPopping2;

            // Nothing is sent unless the dialog returned "true" with a non-empty comment.
            if (result == "true" && Comment != null && Comment.Length > 0)
            {
                StudentApp.RestControllerTeacher.PutGetHomeWorkController Controller = new StudentApp.RestControllerTeacher.PutGetHomeWorkController();
                var Result = await Controller.GetAll(App.TeacherId, 4, null, Comment, null,HomeWorkId, App.TeacherClassId);
                var result1 = JsonConvert.DeserializeObject<string>(Result);
                // Waits one second before showing the server message, and again before resetting
                // the id and reloading.
                await Task.Delay(1000);
                
                await Navigation.PushModalAsync(new NewDisplayAlert("ثبت نظر !", result1, "OK", null));
                await Task.Delay(1000);
                HomeWorkId = 0;
                getReplyStudentToHomeWork();
            }
        }
    }
}
