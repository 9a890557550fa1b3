/*
 * Shows a student's replies to one homework, and lets the student add a reply with an optional
 * uploaded attachment, delete a reply, or open a reply's attached file. Every server action goes
 * through ReplyStudentToHomeWorkController.GetAll with a different trailing number. After each
 * change the page reloads the list by calling getReplyStudentToHomeWork again. An upload stores
 * its file name in the fileName field, and SaveReply_Clicked sends that name with the reply.
 * Deletion is split in two steps: the button handler opens a confirmation modal, and
 * HandleModalPopping acts when that modal closes.
 */
using StudentApp.RestController;
using StudentApp.StudentPages;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using System.IO;
using System.Net;
using System.Net.Security;

namespace StudentApp.StudentPages;

public partial class ReplyStudentToHomeWork : ContentPage
{
    /// <summary>
    /// The confirmation modal currently open for a delete. HandleModalPopping compares each closing
    /// modal against it, so other modals such as result alerts are ignored.
    /// </summary>
    NewDisplayAlert MyModalPage;
    /// <summary>
    /// Holds the id taken from the pressed delete button, kept between BtnDelete_Clicked and
    /// HandleModalPopping. It is separate from App.HomeWorkId, which listing and creating use.
    /// </summary>
    private int HomeWorkId;
    private string fileName;

    public ReplyStudentToHomeWork()
    {
        InitializeComponent();

        NavigationPage.SetHasNavigationBar(this, false);
        BackgroundColor = App.BackgroundColor;
        Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
        Shell.SetForegroundColor(this, App.ShellTitleColor);
        Shell.SetTitleColor(this, App.ShellTitleColor);

        // This is async void and is not awaited, so the constructor returns before the list
        // arrives; the activity indicator covers the wait.
        getReplyStudentToHomeWork();
    }

    public async void getReplyStudentToHomeWork()
    {
        ReplyStudentToHomeWorkController ReplyStudentToHomeWorkController = new ReplyStudentToHomeWorkController();
        // The response is JSON whose value is itself a JSON string, so it is decoded once here to
        // a string and again below into the list.
        var result = JsonConvert.DeserializeObject<string>(await ReplyStudentToHomeWorkController.GetAll(Convert.ToInt64(App.StudentId), App.HomeWorkId, null, null, null, 3));
        if (result == null)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
            return;
        }
        var record = JsonConvert.DeserializeObject<List<ReplyStudentToHomeWorkDto>>(result);
        var ReplyStudentToHomeWork = new List<ReplyStudentToHomeWorkDto>();
        // Numbers rows locally in server order, so the first three items show "1.", "2.", "3.";
        // any RowNumber received from the server is replaced.
        int R = 1;
        foreach (var item in record)
        {
            ReplyStudentToHomeWork.Add(new ReplyStudentToHomeWorkDto
            {
                RowNumber = (R++).ToString() + ".",
                Id = item.Id,
                HomeworkId = item.HomeworkId,
                Title = item.Title,
                HomeworkText = item.HomeworkText,
                HomeworkFile = item.HomeworkFile,
                HomeworkDownloadFile = item.HomeworkDownloadFile,
                TeacherReply = item.TeacherReply,
                RegistrationDatePersian = item.RegistrationDatePersian,
            });
        }

        ReplyStudentToHomeWorkListView.ItemsSource = ReplyStudentToHomeWork.ToList();

        if (ReplyStudentToHomeWork != null)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
        }
    }

    private async void AddReply_Clicked(object sender, EventArgs e)
    {
        txtTitle.IsVisible = true;
        txtBody.IsVisible = true;
        SaveReply.IsVisible = true;
        AddFile.IsVisible = true;
        lblAttache.IsVisible = true;
        AddReply.IsVisible = false;
    }

    private async void BtnDelete_Clicked(object sender, EventArgs e)
    {
        // Subscribes before pushing the modal so the handler sees it close; HandleModalPopping
        // unsubscribes, so each delete prompt triggers at most one delete.
        Application.Current.ModalPopping += HandleModalPopping;
        MyModalPage = new NewDisplayAlert("حذف !", "آیا مطمئن هستید که می خواهید پاسخ به این تکلیف را حذف کنید؟", "بله", "خیر");
        await Navigation.PushModalAsync(MyModalPage);

        ImageButton btn = (ImageButton)sender;
        HomeWorkId = Convert.ToInt32(btn.CommandParameter.ToString());
    }

    private async void HandleModalPopping(object sender, ModalPoppingEventArgs e)
    {
        if (e.Modal == MyModalPage)
        {
            // The modal reports the answer as a string, and only the exact value "true" deletes.
            var deletYesNo = MyModalPage.NewDisplayAlertReturnData;
            MyModalPage = null;
            Application.Current.ModalPopping -= HandleModalPopping;
            if (deletYesNo == "true")
            {
                ReplyStudentToHomeWorkController ReplyStudentToHomeWorkController = new ReplyStudentToHomeWorkController();
                var resultGetAll = JsonConvert.DeserializeObject<string>(await ReplyStudentToHomeWorkController.GetAll(Convert.ToInt64(App.StudentId), HomeWorkId, null, null, null, 1)); //Delete

                // The pauses give the confirmation modal time to finish closing before the result
                // alert is pushed, and the alert time to show before the list reloads.
                await Task.Delay(1000);
                await Navigation.PushModalAsync(new NewDisplayAlert("حذف !", resultGetAll, "OK"));
                await Task.Delay(1000);
                // Cleared so a later prompt can't reuse this id unless a button sets it again.
                HomeWorkId = 0;
                getReplyStudentToHomeWork();
            }
        }
    }

    private async void BtnAttachedFile_Clicked(object sender, EventArgs e)
    {

        var btn = (ImageButton)sender;
        var url = btn.CommandParameter.ToString();
        try
        {
            // Matches the extension text anywhere in the lowercased URL. For example
            // ".../Report.DOCX" contains "doc" and opens with the system launcher; an image URL
            // falls through to the browser.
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
            await Navigation.PushModalAsync(new NewDisplayAlert("فایل پیوست !", "مشکلی در باز کردن فایل پیوست شده به وجود آمد، لطفا دوباره تلاش کنید.", "OK"));
        }
    }

    private async void SaveReply_Clicked(object sender, EventArgs e)
    {
        ReplyStudentToHomeWorkController ReplyStudentToHomeWorkController = new ReplyStudentToHomeWorkController();
        // fileName is null unless an upload has finished since the last save, so a reply without
        // an attachment sends null.
        var resultGetAll = JsonConvert.DeserializeObject<string>(await ReplyStudentToHomeWorkController.GetAll(Convert.ToInt64(App.StudentId), App.HomeWorkId, txtTitle.Text, txtBody.Text, fileName, 4)); //Create
        // Cleared right after sending so the next reply does not reuse this attachment.
        fileName = null;
        lblAttache.Text = null;
        await Navigation.PushModalAsync(new NewDisplayAlert("پاسخ جدید !", resultGetAll, "OK"));
        getReplyStudentToHomeWork();
        txtTitle.IsVisible = false;
        txtBody.IsVisible = false;
        SaveReply.IsVisible = false;
        AddFile.IsVisible = false;
        lblAttache.IsVisible = false;
        AddReply.IsVisible = true;
    }

    private void AddFile_Clicked(object sender, EventArgs e)
    {
        FileUpLoad();
    }

    private async void FileUpLoad()
    {
        // Resets any earlier attachment first, so a cancelled or failed pick leaves the reply with
        // no file.
        fileName = null;
        lblAttache.Text = null;
        Slider1.IsVisible = true;
        Slider1.Value = 0;

        int uploadFalg = 0;

        // The upload runs on a worker thread to keep the UI responsive. The picker and slider
        // updates are marshalled to the main thread, and the code after this await touches
        // controls again.
        await Task.WhenAll(Task.Run(async () =>
        {
            try
            {
                var uploadFile = await MainThread.InvokeOnMainThreadAsync(() => FilePicker.PickAsync());
                if (uploadFile != null)
                {
                    // The remote path is App.UpLoadUrl plus "Homework/" plus the picked file's own
                    // name.
                    var uploadURL = new Uri(App.UpLoadUrl + "Homework/" + uploadFile.FileName);

                    var requestUriString = uploadURL.ToString();
                    FtpWebRequest reqFTP;

                    reqFTP = (FtpWebRequest)WebRequest.Create(new Uri(requestUriString));
                    reqFTP.Method = WebRequestMethods.Ftp.UploadFile;
                    reqFTP.Credentials = new NetworkCredential(App.UpLoadUserName, App.UpLoadPassword);
                    reqFTP.UsePassive = true;
                    reqFTP.UseBinary = true;
                    reqFTP.EnableSsl = false;
                    reqFTP.KeepAlive = false;
                    // -1 disables the request timeout, so a slow transfer waits instead of
                    // aborting.
                    reqFTP.Timeout = -1;
                    reqFTP.AuthenticationLevel = AuthenticationLevel.None;

                    using (FileStream sourceStream = File.OpenRead(uploadFile.FullPath))
                    {
                        using (Stream requestStream = reqFTP.GetRequestStream())
                        {
                            var length = (int)sourceStream.Length;
                            await MainThread.InvokeOnMainThreadAsync(() => { Slider1.Maximum = length; });
                            byte[] buffer = new byte[10240];
                            int read;
                            // Copies in 10240-byte chunks and moves the slider to the stream
                            // position after each one. For a 25000-byte file it shows 10240,
                            // 20480, then 25000.
                            while ((read = await sourceStream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                            {
                                await requestStream.WriteAsync(buffer, 0, read);
                                var position = (int)sourceStream.Position;
                                // Fire-and-forget, so the copy loop does not wait for each slider
                                // repaint.
                                MainThread.BeginInvokeOnMainThread(() => { Slider1.Value = position; });
                            }
                            // Set only after the whole copy loop finishes. A cancelled picker or
                            // an exception leaves it at 0, so the failure alert below is shown.
                            uploadFalg = 1;
                            fileName = uploadFile.FileName;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                await MainThread.InvokeOnMainThreadAsync(() => Navigation.PushModalAsync(new NewDisplayAlert("فایل پیوست !", "مشکلی در بارگذاری فایل به وجود آمد، لطفا دوباره تلاش کنید.", "OK")));
            }
        }));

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
    /// Used both as the target for deserializing the server list and as the bound row, with
    /// RowNumber filled in on the page.
    /// </summary>
    private class ReplyStudentToHomeWorkDto
    {
        public long Id { get; set; }
        public string RowNumber { get; set; }
        public int HomeworkId { get; set; }
        public string Title { get; set; }
        public string HomeworkText { get; set; }
        public string HomeworkFile { get; set; }
        public string TeacherReply { get; set; }
        public string HomeworkDownloadFile { get; set; }
        public string RegistrationDatePersian { get; set; }
    }
}
