/*
 * Lets a teacher list, add and delete homework for the current class and open attached files or
 * student replies. Every server call goes through PutGetHomeWorkController.GetAll, and the second
 * argument picks the action: 2 when listing, 1 when saving and 0 when deleting. Attachments go
 * first to an FTP folder through FileUpLoad. That method stores the uploaded name in fileName,
 * which SaveHomeWork_Clicked then sends. Deleting happens in two steps: BtnDelete_Clicked keeps
 * the id in HomeWorkId, and HandleModalPopping acts once the confirmation dialog closes.
 */
using System.Net;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using StudentApp.RestControllerTeacher;
using System.Net.Http;
using SkiaSharp;
using StudentApp.StudentPages;

namespace StudentApp.TeacherPages;

public partial class TeacherHomeWorksBook : ContentPage
{

    #region " Dto "

    /// <summary>
    /// One row of the homework list as the server returns it, plus a RowNumber label that is filled
    /// in on the client side.
    /// </summary>
    public class GetPutHomeworkDto
    {
        public string RowNumber { get; set; }
        public long Id { get; set; }
        public string Title { get; set; }
        public string HomeworkText { get; set; }
        public string HomeworkFile { get; set; }
        public string HomeworkDownloadFile { get; set; }
        public string Date { get; set; }
        public string StudentReplyCount { get; set; }
    }

    #endregion

    /// <summary>
    /// The confirmation dialog that is open for a delete, so HandleModalPopping can tell it apart
    /// from other modals that close. It is null when no delete is waiting.
    /// </summary>
    NewDisplayAlert MyModalPage;
    /// <summary>
    /// The id of the homework waiting to be deleted, set on the delete click and reset to 0 after
    /// the delete runs.
    /// </summary>
    int HomeWorkId = 0;
    /// <summary>
    /// The name of the last file uploaded successfully. It is null until an upload completes and is
    /// cleared at the start of each new upload.
    /// </summary>
    string fileName;

    public TeacherHomeWorksBook()
    {
        InitializeComponent();

        NavigationPage.SetHasNavigationBar(this, false);
        this.BackgroundColor = App.BackgroundColor;
        Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
        Shell.SetForegroundColor(this, App.ShellTitleColor);
        Shell.SetTitleColor(this, App.ShellTitleColor);
        // This call is not awaited, so the page builds right away and the loading indicator stays
        // on until the list arrives.
        getHomeWorkList();
    }

    public async void getHomeWorkList()
    {
        PutGetHomeWorkController objApi = new PutGetHomeWorkController();
        var result1 = await objApi.GetAll(App.TeacherId, 2, null, null, null, 0, App.TeacherClassId);
        // The response is a JSON string whose content is itself JSON. This first decode gives the
        // inner text, and the next decode turns it into the list.
        var result = JsonConvert.DeserializeObject<string>(result1);
        if (result == null)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
            return;
        }

        var output1 = JsonConvert.DeserializeObject<List<GetPutHomeworkDto>>(result);
        var output = new List<GetPutHomeworkDto>();
        var n = 1;
        foreach (var item in output1)
        {
            output.Add(new GetPutHomeworkDto()
            {
                RowNumber = (n++).ToString() + ".",
                Id = item.Id,
                Title = item.Title,
                HomeworkText = item.HomeworkText,
                HomeworkFile = item.HomeworkFile,
                HomeworkDownloadFile = item.HomeworkDownloadFile,
                Date = item.Date,
                StudentReplyCount = item.StudentReplyCount == "0" ? null : item.StudentReplyCount,
            });
        }

        HomeWorkListView.ItemsSource = output.ToList();
        if (output != null)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
        }
    }

    private async void BtnDelete_Clicked(object? sender, EventArgs e)
    {
        // The handler is attached before the dialog is pushed, so it is already listening when the
        // dialog closes.
        Application.Current.ModalPopping += HandleModalPopping;
        MyModalPage = new NewDisplayAlert("حذف !", "آیا مطمئن هستید که می خواهید این تکلیف را حذف کنید؟", "بله", "خیر", null);
        await Navigation.PushModalAsync(MyModalPage);
        var data = (ImageButton)sender;
        // The id is read after PushModalAsync returns, while the dialog is still open, so it is
        // set before the user can answer.
        HomeWorkId = Convert.ToInt32(data.CommandParameter.ToString());
    }

    private async void HandleModalPopping(object sender, ModalPoppingEventArgs e)
    {
        // Other modals closing, such as the result alert pushed below, fail this check and are
        // ignored.
        if (e.Modal == MyModalPage)
        {
            var firstParam = MyModalPage.NewDisplayAlertReturnData;
            MyModalPage = null;
            // Detaching the handler here means each delete click leads to at most one delete call.
            Application.Current.ModalPopping -= HandleModalPopping;

            if (firstParam == "true")
            {
                PutGetHomeWorkController objApi = new PutGetHomeWorkController();
                var result = await objApi.GetAll(App.TeacherId, 0, null, null, null, HomeWorkId, App.TeacherClassId);
                var json = JsonConvert.DeserializeObject<string>(result);

                await Task.Delay(1000);
                await this.Navigation.PushModalAsync(new NewDisplayAlert("حذف !", json, "OK", null, null));
                await Task.Delay(1000);

                HomeWorkId = 0;
                getHomeWorkList();

            }
        }
    }

    private async void BtnAttachedFile_Clicked(object? sender, EventArgs e)
    {
        var data = (ImageButton)sender;
        var filepath = data.CommandParameter.ToString();

        try
        {
            // This is a substring test on the whole lowercased path, so "docx" or "xlsx" also take
            // the Launcher branch. Any other path opens in the browser.
            if (filepath.ToLower().Contains("pdf") || filepath.ToLower().Contains("xls") || filepath.ToLower().Contains("ppt") || filepath.ToLower().Contains("doc"))
            {
                await Launcher.OpenAsync(filepath);
            }
            else { await Browser.Default.OpenAsync(filepath); }
        }
        catch (Exception ex)
        {
            await this.Navigation.PushModalAsync(new NewDisplayAlert("فایل پیوست !", "مشکلی در باز کردن فایل پیوست شده به وجود آمد، لطفا دوباره تلاش کنید.", "OK", null, null));
        }
    }

    private void AddFile_Clicked(object? sender, EventArgs e)
    {
        FileUpLoad();
    }

    private async void SaveHomeWork_Clicked(object? sender, EventArgs e)
    {
        PutGetHomeWorkController objApi = new PutGetHomeWorkController();
        var result = await objApi.GetAll(App.TeacherId, 1, txtTitle.Text, txtBody.Text, fileName, 0, App.TeacherClassId);
        var json = JsonConvert.DeserializeObject<string>(result);
        await this.Navigation.PushModalAsync(new NewDisplayAlert("ثبت تکلیف !", json, "OK", null, null));
        txtTitle.Text = null;
        txtBody.Text = null;
        getHomeWorkList();
    }

    private async void FileUpLoad()
    {
        fileName = null;
        lblAttache.Text = null;
        Slider1.IsVisible = true;
        Slider1.Value = 0;
        var uploadFalg = 0;
        // The upload runs on a worker thread, so every UI access inside the lambda is sent back to
        // the main thread.
        await Task.Run(async () =>
        {
            try
            {
                // The file picker has to run on the main thread. If the user cancels, the result
                // is null, the lambda returns, uploadFalg stays 0, and the "not uploaded" alert is
                // shown.
                var uploadFile = await MainThread.InvokeOnMainThreadAsync(() => FilePicker.PickAsync());
                if (uploadFile == null) return;

                MultipartFormDataContent form = new MultipartFormDataContent();
                form.Add(new StreamContent(await uploadFile.OpenReadAsync()), "file", uploadFile.FileName);

                HttpClient client = new HttpClient();
                // The file is stored under the Homework folder at App.UpLoadUrl, keeping its
                // original file name.
                var request = (FtpWebRequest)WebRequest.Create(new Uri(App.UpLoadUrl + @"Homework/" + uploadFile.FileName));
                request.Method = "STOR";
                request.Credentials = new NetworkCredential(App.UpLoadUserName, App.UpLoadPassword);
                request.UsePassive = true;
                request.UseBinary = true;
                request.EnableSsl = false;
                request.KeepAlive = false;
                request.Timeout = -1;
                request.AuthenticationLevel = System.Net.Security.AuthenticationLevel.None;

                using (Stream fs = File.OpenRead(uploadFile.FullPath))
                {
                    using (var requestStream = request.GetRequestStream())
                    {
                        var max = (int)fs.Length;
                        MainThread.BeginInvokeOnMainThread(() => Slider1.Maximum = max);
                        // The file is copied in 10 KB chunks, and the slider shows the number of
                        // bytes sent. For a 25,000-byte file the reads return 10240, 10240 and
                        // 4520 bytes, so the slider moves to 10240, 20480 and then 25000.
                        byte[] buffer = new byte[10 * 1024];
                        int bytesRead = 0;
                        while ((bytesRead = fs.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            requestStream.Write(buffer, 0, bytesRead);
                            var pos = (int)fs.Position;
                            MainThread.BeginInvokeOnMainThread(() => Slider1.Value = pos);
                        }
                        // The flag and the name are set only after the whole stream has been
                        // written. A failure partway through leaves both unset.
                        uploadFalg = 1;
                        fileName = uploadFile.FileName;

                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                await MainThread.InvokeOnMainThreadAsync(() => this.Navigation.PushModalAsync(new NewDisplayAlert("فایل پیوست !", "مشکلی در بارگذاری فایل به وجود آمد، لطفا دوباره تلاش کنید.", "OK", null, null)));
            }

        });


        // Code from here on runs after the worker task finishes and touches the controls directly.
        // It depends on the await resuming on the UI context.
        if (uploadFalg == 1)
        {
            Slider1.IsVisible = false;
            lblAttache.Text = fileName;
            await this.Navigation.PushModalAsync(new NewDisplayAlert("فایل پیوست !", "فایل انتخاب شده بارگذاری و ارسال شد.", "OK", null, null));
          
        }
        else
        {
            Slider1.IsVisible = false;
            await this.Navigation.PushModalAsync(new NewDisplayAlert("توجه !", "فایلی بارگذاری و ارسال نشد.", "OK", null, null));

        }
    }

    private async void BtnDetail_Clicked(object? sender, EventArgs e)
    {
        var data = (ImageButton)sender;
        // The selected id is handed to the replies page through the static App.HomeWorkId, not
        // through a constructor argument.
        App.HomeWorkId = Convert.ToInt32(data.CommandParameter.ToString());

        await Navigation.PushAsync(new ReplyStudentToHomeWork(), animated:false);
    }

    private void swipe_Clicked(object? sender, EventArgs e)
    {

    }

}
