/*
 * Shows a teacher's message thread with one chosen user, and lets the teacher send messages,
 * delete them and attach files. Each time the page appears, getChatBook loads messages through
 * OfficeShareController.GetAll and keeps only those between App.TeacherId and
 * App.OfficeShareUserId. FileUpLoad sends a picked file to the FTP folder and stores its name in
 * the fileName field, which BtnAddMessage_Clicked then sends with the message text. Deleting is
 * split in two: BtnDelete_Clicked stores the message id in ChatBookID and shows a confirmation
 * modal, and HandleModalPopping acts on the answer once that modal closes.
 */
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using StudentApp.RestControllerTeacher;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace StudentApp.TeacherPages;

public partial class OfficeShare : Microsoft.Maui.Controls.ContentPage
{
    /// <summary>
    /// The confirmation modal that is open now; HandleModalPopping compares closing modals against
    /// it by reference and then clears it.
    /// </summary>
    NewDisplayAlert MyModalPage;
    /// <summary>
    /// Id of the message waiting for delete confirmation, set from the delete button's
    /// CommandParameter.
    /// </summary>
    int ChatBookID;
    /// <summary>
    /// Name of the last file that uploaded successfully, or null; it is attached to the next
    /// message sent.
    /// </summary>
    string fileName;
    public OfficeShare()
    {
        InitializeComponent();
        NavigationPage.SetHasNavigationBar(this, false);

        this.BackgroundColor = App.BackgroundColor;

        Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
        Shell.SetForegroundColor(this, App.ShellTitleColor);
        Shell.SetTitleColor(this, App.ShellTitleColor);

        lblTitle.Text = "ارتباط با " + App.OfficeShareUserName;

    }

    /// <summary>
    /// Reloads the thread on every appearance, so changes made elsewhere show up when the user
    /// returns to this page.
    /// </summary>
    protected override void OnAppearing()
    {
        base.OnAppearing();
        getChatBook();
    }

    public async void getChatBook()
    {
        OfficeShareController officeShareContro = new OfficeShareController();
        // The result of this first call is not read; only the second call's response fills the
        // list.
        await officeShareContro.GetAll(App.TeacherId, App.OfficeShareUserId, 2, "", "", "", 0, App.TeacherClassId);

        OfficeShareController officeShareController = new OfficeShareController();
        string? jsonData = await officeShareController.GetAll(App.TeacherId, 0, 3, "", "", "", 0, App.TeacherClassId);

        if (jsonData == null)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
            return;
        }

        // The response is a JSON string that itself holds JSON, so it is decoded twice: first to a
        // string, then to the DTO list.
        string jsonFinal = JsonConvert.DeserializeObject<string>(jsonData)!;

        if (jsonFinal == null)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
            return;
        }

        List<OfficeShareDto> officeShareInquiryDtos = JsonConvert.DeserializeObject<List<OfficeShareDto>>(jsonFinal)!;

        if (officeShareInquiryDtos.Count == 0)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
            return;
        }

        int rowNumber = 1;
        // Keeps messages in either direction between the teacher and the selected user, newest
        // first. The sort compares RegistrationDatePersian as text.
        var queryfinal = from m in officeShareInquiryDtos
                         where ((m.CreatorUserId == App.OfficeShareUserId
                         && m.ReceiverId == App.TeacherId) ||
                         (m.CreatorUserId == App.TeacherId
                         && m.ReceiverId == App.OfficeShareUserId))
                         orderby m.RegistrationDatePersian descending
                         select new OfficeShareDto
                         {
                             Id = m.Id,
                             RowNumber = (rowNumber++).ToString() + ".",
                             Title = m.Title,
                             Message = m.Message,
                             Visit = m.Visit,
                             Url = m.Url,
                             OfficeShareDownloadFile = m.OfficeShareDownloadFile,
                             RegistrationDatePersian = m.RegistrationDatePersian,
                             ReceiverId = m.ReceiverId,
                             CreatorUserId = m.CreatorUserId,
                             CreatorUserName = m.CreatorUserId == App.OfficeShareUserId ? "فرستنده: " + App.OfficeShareUserName : "گیرند: " + App.OfficeShareUserName,
                             ShareType = m.ShareType,
                             Seen = m.CreatorUserId == App.OfficeShareUserId ? 0 : 1,
                         };

        ChatBookListView.ItemsSource = queryfinal.ToList();
        if (queryfinal != null)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
            return;
        }
    }

    private async void BtnAttachedFile_Clicked(object sender, EventArgs e)
    {
        string LinkData = ((ImageButton)sender).CommandParameter.ToString();

        try
        {
            // Picks the opener by substring anywhere in the link, so "report.docx" and any URL
            // containing "pdf" both go to Launcher. Everything else opens in the browser.
            if (LinkData.ToLower().Contains("pdf") || LinkData.ToLower().Contains("xls") || LinkData.ToLower().Contains("ppt") || LinkData.ToLower().Contains("doc"))
            {
                await Launcher.OpenAsync(LinkData);

            }
            else
            {
                await Browser.Default.OpenAsync(LinkData);
            }
        }
        catch (Exception)
        {
            await Navigation.PushModalAsync(new NewDisplayAlert("باز کردن فایل !", "مشکلی در باز کردن فایل پیوست شده به وجود آمد، لطفا دوباره تلاش کنید.", "OK", null, null));
            return;
        }
    }
    private async void BtnDelete_Clicked(object sender, EventArgs e)
    {
        ImageButton imgBtn = (ImageButton)sender;
        ChatBookID = Convert.ToInt32(imgBtn.CommandParameter.ToString());

        // Subscribes before pushing the modal so the popping event is caught. The handler
        // unsubscribes itself once its own modal closes.
        Application.Current.ModalPopping += HandleModalPopping;
        MyModalPage = new NewDisplayAlert("حذف پیام !", "آیا مطمئن هستید که می خواهید این پیام را حذف کنید؟", "بله", "خیر", null);
        await Navigation.PushModalAsync(MyModalPage);
    }

    private async void HandleModalPopping(object? sender, ModalPoppingEventArgs e)
    {
        // Other modals popping meanwhile are ignored; only the stored confirmation page triggers
        // the delete.
        if (e.Modal == MyModalPage)
        {
            string NewDisplayAlertReturnData = MyModalPage.NewDisplayAlertReturnData;
            MyModalPage = null;
            Application.Current.ModalPopping -= HandleModalPopping;

            // The confirmation page returns the string "true" only for the affirmative button. Any
            // other value leaves the message in place.
            if (NewDisplayAlertReturnData == "true")
            {
                OfficeShareController officeShareRestController = new OfficeShareController();
                // Passes ChatBookID in the id argument and shows the server's reply text in an
                // alert. The list is not reloaded here.
                string jsonFinal = JsonConvert.DeserializeObject<string>(await officeShareRestController.GetAll(App.TeacherId, 0, 0, "", "", "", ChatBookID, App.TeacherClassId))!;

                await Task.Delay(1000);
                await Navigation.PushModalAsync(new NewDisplayAlert("حذف !", jsonFinal, "OK", null, null));
                await Task.Delay(1000);

            }
        }
    }

    private async void BtnAddMessage_Clicked(object sender, EventArgs e)
    {
        // Empty or null text sends nothing, even if a file was uploaded. fileName goes along as it
        // stands, null when nothing was attached.
        if (Message.Text != null && Message.Text.Length > 0)
        {
            OfficeShareController officeShareRestController = new OfficeShareController();
            string jsonFinal = JsonConvert.DeserializeObject<string>(await officeShareRestController.GetAll(App.TeacherId, App.OfficeShareUserId, 1, "ارسال از طریق موبایل", Message.Text, fileName, 0, App.TeacherClassId))!;

            if (jsonFinal != null)
            {
                await Task.Delay(1000);
                await Navigation.PushModalAsync(new NewDisplayAlert("ثبت پیام !", jsonFinal, "OK", null, null));
            }
        }
    }

    private void AddFile_Clicked(object sender, EventArgs e)
    {
        FileUpLoad();
    }

    private async void FileUpLoad()
    {
        // Clearing the name first means a cancelled or failed upload cannot attach a file left
        // over from an earlier pick.
        fileName = null;
        lblAttache.Text = null;

        Slider1.IsVisible = true;
        Slider1.Value = 0;
        int uploadFalg = 0;
        // The upload runs off the UI thread. The picker and every Slider1 update are sent back to
        // the main thread.
        await Task.Run(async () =>
        {
            try
            {
                FileResult uploadFile = await MainThread.InvokeOnMainThreadAsync(() => FilePicker.PickAsync());
                if (uploadFile == null)
                {
                    // Cancelling the picker leaves uploadFalg at 0, which leads to the "no file
                    // uploaded" alert after the task.
                    return;
                }

                MultipartFormDataContent multipartFormDataContent = new MultipartFormDataContent();

                multipartFormDataContent.Add(new StreamContent(await uploadFile.OpenReadAsync()), "file", uploadFile.FileName);

                HttpClient _client = new HttpClient();

                // The remote path is App.UpLoadUrl plus "OfficeShare/" plus the picked file's own
                // name.
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(new Uri(App.UpLoadUrl + "OfficeShare/" + uploadFile.FileName));
                request.Method = WebRequestMethods.Ftp.UploadFile;

                request.Credentials = new NetworkCredential(App.UpLoadUserName, App.UpLoadPassword);
                request.UsePassive = true;
                request.UseBinary = true;
                request.EnableSsl = false;
                request.KeepAlive = false;
                request.Timeout = -1;
                request.AuthenticationLevel = System.Net.Security.AuthenticationLevel.None;

                using Stream fileStream = File.OpenRead(uploadFile.FullPath);
                using Stream ftpStream = request.GetRequestStream();
                // Slider1 tracks bytes, so its maximum is the file length cast to int.
                int maximum = (int)fileStream.Length;
                MainThread.BeginInvokeOnMainThread(() => Slider1.Maximum = maximum);
                byte[] buffer = new byte[10240];
                int read;
                // Copies in 10240-byte chunks. A 25000-byte file moves Slider1 to 10240, 20480 and
                // then 25000.
                while ((read = fileStream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ftpStream.Write(buffer, 0, read);
                    // Each loop iteration copies the position into its own local, so every queued
                    // UI update shows that chunk's value.
                    int position = (int)fileStream.Position;
                    MainThread.BeginInvokeOnMainThread(() => Slider1.Value = position);
                }
                // Set only after the whole file is written. Any exception skips it and shows the
                // error alert instead.
                uploadFalg = 1;
                fileName = uploadFile.FileName;
                return;
            }
            catch (Exception)
            {
                await MainThread.InvokeOnMainThreadAsync(() => Navigation.PushModalAsync(new NewDisplayAlert("فایل پیوست !", "مشکلی در بارگذاری فایل به وجود آمد، لطفا دوباره تلاش کنید.", "OK", null, null)));
            }
        });
        // Runs back on the calling context after the background task ends, so it can update
        // controls directly.
        if (uploadFalg == 1)
        {
            Slider1.IsVisible = false;
            lblAttache.Text = fileName;
            await Navigation.PushModalAsync(new NewDisplayAlert("فایل پیوست !", "فایل انتخاب شده بارگذاری و ارسال شد.", "OK", null, null));
        }
        else
        {
            Slider1.IsVisible = false;
            await Navigation.PushModalAsync(new NewDisplayAlert("توجه !", "فایلی بارگذاری و ارسال نشد.", "OK", null, null));
        }
    }
    /// <summary>
    /// Item shape for ChatBookListView, also used to deserialize the server list. RowNumber and the
    /// CreatorUserName prefix are filled in by getChatBook.
    /// </summary>
    public class OfficeShareDto
    {
        public string RowNumber { get; set; }
        public int Id { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        public long ReceiverId { get; set; }
        public long CreatorUserId { get; set; }
        public string CreatorUserName { get; set; }
        public bool Visit { get; set; }
        public bool IsActive { get; set; }
        public string Url { get; set; }
        public string OfficeShareDownloadFile { get; set; }
        public string RegistrationDatePersian { get; set; }
        public int ShareType { get; set; }
        /// <summary>
        /// 0 when the selected user wrote the message, 1 when the teacher did.
        /// </summary>
        public int Seen { get; set; }

    }
}
