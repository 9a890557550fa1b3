/*
 * Shows the chat between the current teacher and one student, and lets the teacher send messages
 * with an optional FTP-uploaded attachment, open attachments and delete messages. Listing, sending
 * and deleting all go through the same PutGetMessagesController.GetAll call, told apart by which
 * arguments are zero or null, and the server answers with a JSON string that itself holds JSON. An
 * upload sets the fileName field, which the next send reads. A deletion keeps the chosen id in
 * ChatBookID until its confirmation modal is popped.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using System.Net;
using System.Net.Http.Headers;
using Image = Microsoft.Maui.Controls.Image;
using Rectangle = Microsoft.Maui.Graphics.Rect;

namespace StudentApp.TeacherPages;

public partial class MessageListBook : ContentPage
{



    /// <summary>
    /// Hides the navigation bar, applies the app-wide colors and puts App.StudentName into the
    /// title.
    /// </summary>
    public MessageListBook()
	{
		InitializeComponent();
		NavigationPage.SetHasNavigationBar(this, false);
        BackgroundColor = App.BackgroundColor;
        Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
        Shell.SetForegroundColor(this, App.ShellTitleColor);
        Shell.SetTitleColor(this, App.ShellTitleColor);
        lblTitle.Text = "صفحه گفتگو با " + App.StudentName;
    }
    /// <summary>
    /// Reloads the conversation each time the page appears, not only on first construction.
    /// </summary>
    protected override void OnAppearing()
    {
        base.OnAppearing();
        getChatBook();
    }

    /// <summary>
    /// Fetches every message for the teacher and class, keeps only those exchanged between this
    /// student and the teacher, numbers them and binds them to the list. Each early return still
    /// stops the activity indicator, so a failed or empty load does not leave it spinning.
    /// </summary>
    public async void getChatBook()
    {
        var GetAllMethod = new StudentApp.RestControllerTeacher.PutGetMessagesController();
        // Zero for receiver and message id, with null text and file, makes this a read-only
        // listing request.
        var dt = await GetAllMethod.GetAll(App.TeacherId, 0, null, null,0, App.TeacherClassId);
        if(dt == null)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
            return;
        }
        // The body is a JSON string whose content is the JSON message array, so it is decoded
        // twice.
        var data1 = JsonConvert.DeserializeObject<string>(dt);
        if (data1 == null)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
            return;
        }
        var data = JsonConvert.DeserializeObject<List<MessageBook>>(data1);
        if (data.Count == 0)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
            return;
        }
        List<MessageBook> _List = new List<MessageBook> { };

        long StudentId = Convert.ToInt64(App.StudentId);
        // Row numbers follow the server order after filtering, so after the sort below they need
        // not be in sequence.
        int inx = 1;
        foreach (var item in data.Where(n=>(n.CreatorUserId == StudentId && n.ReceiverId == App.TeacherId) || (n.CreatorUserId == App.TeacherId && n.ReceiverId == StudentId)))
        {
            _List.Add(new MessageBook()
            {
                Id = item.Id,
                RowNumber = (inx++).ToString() +".",
                Title = item.Title,
                Message = item.Message,
                Visit = item.Visit,
                Url = item.Url,
                UrlPath =item.UrlPath,
                ReceiverName = item.ReceiverName,
                Date = item.Date,
                ReceiverId = item.ReceiverId,
                CreatorUserId = item.CreatorUserId,
                New = (item.CreatorUserId == StudentId) ? item.New : 0,
            });
        }
        // Messages with a higher New value come first, then later Date values, compared as text.
        ChatBookListView.ItemsSource = _List.OrderByDescending(n => n.New).ThenByDescending(n => n.Date).ToList();
        
        if(_List != null)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;

        }


    }


    private async void NewMessage_Clicked(object sender, EventArgs e)
    {

    }


    private async void BtnAttachedFile_Clicked(object sender, EventArgs e)
    {
        // The button's CommandParameter holds the attachment's path or URL.
        var path = ((sender as ImageButton).CommandParameter).ToString();
        try
        {
            // A substring match anywhere in the lowercased path, so "Report.DOCX" goes to Launcher
            // and anything else opens in the browser.
            if (path.ToLower().Contains("pdf") || path.ToLower().Contains("xls") || path.ToLower().Contains("ppt") || path.ToLower().Contains("doc"))
            {
                await Launcher.OpenAsync(path);
            }
            else
            {
                await Browser.Default.OpenAsync(path);
            }
        }
        catch (Exception ex)
        {
            await Navigation.PushModalAsync(new NewDisplayAlert("باز کردن فایل !", "مشکلی در باز کردن فایل پیوست شده به وجود آمد، لطفا دوباره تلاش کنید.", "OK"));
        }
    }

    private async void BtnDelete_Clicked(object sender, EventArgs e)
    {
        var btn = ((ImageButton)sender);
        // Remembered in a field because the deletion happens later, in HandleModalPopping.
        ChatBookID = Convert.ToInt32(btn.CommandParameter.ToString());
        // ModalPopping is raised for every modal in the app, so the handler checks below which
        // modal is closing.
        Application.Current.ModalPopping += HandleModalPopping;
        MyModalPage = new NewDisplayAlert("حذف پیام !", "آیا مطمئن هستید که می خواهید این پیام را حذف کنید؟", "بله", "خیر");
        await Navigation.PushModalAsync(MyModalPage);
    }

    /// <summary>
    /// Acts only when the confirmation pushed by BtnDelete_Clicked closes; unsubscribes so one
    /// confirmation triggers at most one delete.
    /// </summary>
    private async void HandleModalPopping(object sender, ModalPoppingEventArgs e)
    {
        if (e.Modal == MyModalPage)
        {
            // Read before MyModalPage is cleared; the alert reports the chosen button as the text
            // "true".
            var DataReturn = MyModalPage.NewDisplayAlertReturnData;
            MyModalPage = null;
            Application.Current.ModalPopping -= HandleModalPopping;
            if (DataReturn == "true")
            {

                var GetAllMethod = new StudentApp.RestControllerTeacher.PutGetMessagesController();
                // A nonzero message id in the fifth argument makes this a delete request; the
                // decoded reply text is shown to the user.
                var dt = await GetAllMethod.GetAll(App.TeacherId, 0, null, null, ChatBookID, App.TeacherClassId);
                if (dt == null)
                {
                    return;
                }
                var data = JsonConvert.DeserializeObject<string>(dt);
                // The confirmation is still being popped when this runs, so the wait keeps the
                // next modal from being pushed during that pop.
                await Task.Delay(1000);
                await Navigation.PushModalAsync(new NewDisplayAlert("حذف !", data, "OK"));
                await Task.Delay(1000);
            }
        }
    }

    private async void BtnAddMessage_Clicked(object sender, EventArgs e)
    {
        // Empty or null text sends nothing, even if a file was uploaded.
        if(Message.Text != null && Message.Text.Length > 0)
        {
            var GetAllMethod = new StudentApp.RestControllerTeacher.PutGetMessagesController();
            // fileName is whatever the last successful upload left, or null for a message without
            // an attachment.
            var dt = await GetAllMethod.GetAll(App.TeacherId, Convert.ToInt64(App.StudentId),Message.Text,fileName, 0, App.TeacherClassId);
            var data = JsonConvert.DeserializeObject<string>(dt);
            if (data != null)
            {
                await Task.Delay(1000);
                await Navigation.PushModalAsync(new NewDisplayAlert("ثبت پیام !", data, "OK"));
            }
        }
    }

    private void AddFile_Clicked(object sender, EventArgs e)
    {
        FileUpLoad();
    }



    string? fileName;
    private async void FileUpLoad()
    {
        // Cleared first so a cancelled or failed upload leaves no earlier attachment to be sent.
        fileName = null;
        lblAttache.Text = null;
        Slider1.IsVisible = true;
        Slider1.Value = 0;
        int uploadFalg = 0;

        // The transfer runs off the UI thread; the picker and every slider update are sent back to
        // the main thread.
        await Task.Run(async () =>
        {
            try
            {
                // Get the file from the device
                var uploadFile = await MainThread.InvokeOnMainThreadAsync(() => FilePicker.PickAsync());
                // A cancelled pick ends the task with uploadFalg still 0, so the user sees the
                // nothing-uploaded alert.
                if (uploadFile == null)
                {
                    return;
                }
                var multipartContent = new MultipartFormDataContent();
                multipartContent.Add(new StreamContent(await uploadFile.OpenReadAsync()), "file", uploadFile.FileName);
                var httpClient = new HttpClient();


                // The file keeps its own name under the Message/ folder of App.UpLoadUrl.
                var request = (FtpWebRequest)WebRequest.Create(new Uri(App.UpLoadUrl + "Message/" + uploadFile.FileName));
                request.Method = WebRequestMethods.Ftp.UploadFile;
                request.Credentials = new NetworkCredential(App.UpLoadUserName, App.UpLoadPassword);
                request.UsePassive = true;
                request.UseBinary = true;
                request.EnableSsl = false;
                request.KeepAlive = false;
                // -1 means no timeout, so a long upload is never cut off by the client.
                request.Timeout = -1;
                request.AuthenticationLevel = System.Net.Security.AuthenticationLevel.None;

                using (var fileStream = File.OpenRead(uploadFile.FullPath))
                using (var requestStream = request.GetRequestStream())
                {

                    // A file of more than int.MaxValue bytes makes Convert.ToInt32 throw, which
                    // the catch reports as a failed upload.
                    var max = Convert.ToInt32(fileStream.Length);
                    MainThread.BeginInvokeOnMainThread(() => Slider1.Maximum = max);
                    // Copied in 10 KB chunks; after each chunk the slider moves to the stream
                    // position, such as 20480 after two full chunks.
                    var buffer = new byte[10240];
                    int read;

                    while ((read = fileStream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        requestStream.Write(buffer, 0, read);
                        // A fresh local for each chunk, so each queued slider update keeps its own
                        // position.
                        var pos = Convert.ToInt32(fileStream.Position);
                        MainThread.BeginInvokeOnMainThread(() => Slider1.Value = pos);
                    }
                    // Set only after every chunk was written without an exception.
                    uploadFalg = 1;
                    fileName = uploadFile.FileName;
                }

            }
            catch (Exception ex)
            {
                await MainThread.InvokeOnMainThreadAsync(() => Navigation.PushModalAsync(new NewDisplayAlert("فایل پیوست !", "مشکلی در بارگذاری فایل به وجود آمد، لطفا دوباره تلاش کنید.", "OK")));
            }
        });

        // Runs back on the calling thread after the task ends, hides the slider and reports the
        // outcome.
        if (uploadFalg == 1)
        {
            Slider1.IsVisible = false;
            lblAttache.Text = fileName;
            await Navigation.PushModalAsync(new NewDisplayAlert("فایل پیوست !", "فایل انتخاب شده بارگذاری و ارسال شد.", "OK"));
        }
        else
        {
            Slider1.IsVisible = false;
            await Navigation.PushModalAsync(new NewDisplayAlert("توجه !", "فایلی بارگذاری و ارسال نشد.", "OK"));
        }

    }

    /// <summary>
    /// The pending delete confirmation; null when none is open.
    /// </summary>
    private NewDisplayAlert MyModalPage;
    /// <summary>
    /// Id of the message awaiting delete confirmation.
    /// </summary>
    int ChatBookID;
    List<MessageBook> MessageSearchItem;
    int selectedIndex;
    /// <summary>
    /// One chat message as deserialized from the server; RowNumber is filled in on the client, and
    /// New ranks unread student messages first in the list order.
    /// </summary>
    public class MessageBook
    {
        public string? RowNumber { get; set; }
        public int Id { get; set; }
        public string? Title { get; set; }
        public string? Message { get; set; }
        public long ReceiverId { get; set; }
        public string? ReceiverName { get; set; }
        public long CreatorUserId { get; set; }
        public Boolean Visit { get; set; }
        public Boolean IsActive { get; set; }
        public string? Url { get; set; }
        public string? UrlPath { get; set; }
        public string? Date { get; set; }
        public int New { get; set; }

    }
}
