/*
 * Lets a teacher register a new exam: an optional attachment is uploaded over FTP first, then the
 * exam fields are sent to an exam controller and the server's reply is shown. FileUpLoad stores
 * the picked file's name in fileName only after a complete upload, and SaveHomeWork_Clicked sends
 * that field, so the upload must finish before saving for the attachment to be included.
 */
using System.Net;

namespace StudentApp.TeacherPages;

public partial class TeacherExamSheet : ContentPage
{
    string fileName;
    public TeacherExamSheet()
    {
        InitializeComponent();
        NavigationPage.SetHasNavigationBar(this, false);
        BackgroundColor = App.BackgroundColor;
        Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
        Shell.SetForegroundColor(this, App.ShellTitleColor);
        Shell.SetTitleColor(this, App.ShellTitleColor);
        // Keeps only the text after the first occurrence of the marker word and strips every copy
        // of it. App.ClassName must contain the marker; otherwise IndexOf gives -1 and Remove
        // throws.
        lblTitle.Text = "ثبت آزمون جدید " + App.ClassName.Remove(0, App.ClassName.IndexOf("درس")).Replace("درس", "");
    }
    private void AddFile_Clicked(object sender, EventArgs e)
    {
        FileUpLoad();
    }
    private async void FileUpLoad()
    {
        // Cleared first so a cancelled or failed upload leaves no earlier name to be saved with
        // the exam.
        fileName = null;
        lblAttache.Text = null;
        Slider1.IsVisible = true;
        Slider1.Value = 0;
        int uploadFalg = 0;
        await Task.Run(async () =>
        {
            try
            {
                // The picker must run on the main thread. A null result means the user cancelled,
                // so uploadFalg stays 0 and the "not uploaded" alert is shown.
                var uploadFile = await MainThread.InvokeOnMainThreadAsync(() => FilePicker.PickAsync());
                if (uploadFile == null)
                {
                    return;
                }
                // The remote path is the upload base URL plus the Exam folder plus the picked
                // file's own name.
                FtpWebRequest Request = (FtpWebRequest)WebRequest.Create(new Uri(App.UpLoadUrl + "Exam/" + uploadFile.FileName));
                Request.Method = WebRequestMethods.Ftp.UploadFile;
                Request.Credentials = new NetworkCredential(App.UpLoadUserName, App.UpLoadPassword);
                Request.UsePassive = true;
                Request.UseBinary = true;
                Request.EnableSsl = false;
                Request.KeepAlive = false;
                Request.Timeout = -1;
                Request.AuthenticationLevel = System.Net.Security.AuthenticationLevel.None;
                using (var fs = File.OpenRead(uploadFile.FullPath))
                {
                    using (var requestStream = Request.GetRequestStream())
                    {
                        var length = (int)fs.Length;
                        // The slider's range is the file length in bytes, so its value tracks
                        // bytes sent.
                        MainThread.BeginInvokeOnMainThread(() => Slider1.Maximum = length);
                        byte[] buffer = new byte[10 * 1024];
                        int read;
                        while ((read = fs.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            requestStream.Write(buffer, 0, read);
                            // Copied into a local so each queued UI update sets its own value. For
                            // example, a 25 KB file moves the slider to 10240, 20480 and then
                            // 25600.
                            var position = (int)fs.Position;
                            MainThread.BeginInvokeOnMainThread(() => Slider1.Value = position);
                        }
                        // Reached only after every chunk is written. An exception skips it, so the
                        // failure alert is followed by the "not uploaded" alert.
                        uploadFalg = 1;
                        fileName = uploadFile.FileName;
                        return;
                    }
                }
            }
            catch (Exception)
            {
                await MainThread.InvokeOnMainThreadAsync(() => Navigation.PushModalAsync(new NewDisplayAlert("فایل پیوست !", "مشکلی در بارگذاری فایل به وجود آمد، لطفا دوباره تلاش کنید.", "OK")));
            }
        });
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
    private async void SaveHomeWork_Clicked(object sender, EventArgs e)
    {
        StudentApp.RestControllerTeacher.PutGetExamController Controller = new StudentApp.RestControllerTeacher.PutGetExamController();
        // Both fields must parse as integers; otherwise nothing is sent.
        if (!int.TryParse(QuestionCount.Text, out int questionCount) || !int.TryParse(ExamDuration.Text, out int examDuration))
        {
            await Navigation.PushModalAsync(new NewDisplayAlert("توجه !", "تعداد سوالات و مدت آزمون را به صورت عدد وارد کنید.", "OK"));
            return;
        }
        // TimeSpan.ToString gives "hh:mm:ss", so the first five characters keep hours and minutes
        // (09:30:00 becomes 09:30). fileName is null when nothing was uploaded.
        var Result = await Controller.GetAll(App.TeacherId, Title.Text, fileName, AlterDate.PersianDate, StartTime.Time.ToString().Substring(0,5), EndTime.Time.ToString().Substring(0,5), questionCount, IsNegativePoint.IsChecked, IsAddToGrade.IsChecked, examDuration,ExamLevel.IsChecked,0,App.TeacherClassId);
        // The response body is a JSON string, and it is shown as the alert message.
        var resultFinal = Newtonsoft.Json.JsonConvert.DeserializeObject<string>(Result);
        await Navigation.PushModalAsync(new NewDisplayAlert("ثبت آزمون جدید !", resultFinal, "OK"));
    }
    private async void ExamList_Clicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new ExamLists(),false);
    }
}
