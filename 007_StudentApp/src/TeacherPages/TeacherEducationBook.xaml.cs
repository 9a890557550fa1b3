/*
 * Shows the teacher's education entries for the current class and lets the teacher delete entries,
 * open their attachments and add a new entry with an uploaded file. Listing, deleting and saving
 * all call PutGetEducationController.GetAll, passing 2 to list, 0 plus an entry Id to delete, and
 * 1 plus title, body and file name to save. After a delete or save the page pops an alert with the
 * server's reply and reloads the list. FileUpLoad sends the picked file over FTP and stores its
 * name in fileName, which Save_Clicked reads, so the upload has to finish before saving.
 */
using Newtonsoft.Json;
using StudentApp.RestControllerTeacher;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace StudentApp.TeacherPages;

public partial class TeacherEducationBook : ContentPage
{
    /// <summary>
    /// Name of the last file that uploaded fully; cleared at the start of every upload, so a
    /// cancelled or failed upload makes Save send null.
    /// </summary>
    string fileName;
    public TeacherEducationBook()
    {
        InitializeComponent();
        NavigationPage.SetHasNavigationBar(this, false);
        BackgroundColor = App.BackgroundColor;
        Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
        Shell.SetForegroundColor(this, App.ShellTitleColor);
        Shell.SetTitleColor(this, App.ShellTitleColor);
        // Not awaited, so the page appears while loading runs and the activity indicator stays on
        // until the reply arrives.
        getEducationList();
    }
    public async void getEducationList()
    {
        PutGetEducationController PostEducation = new PutGetEducationController();

        // The reply is a JSON string whose content is itself JSON, so it is deserialized twice:
        // here to a string, then below to the list.
        string stringResult = JsonConvert.DeserializeObject<string>(await PostEducation.GetAll(App.TeacherId, 2, null, null, null, 0, App.TeacherClassId));
        // With no data the indicator is stopped and the list keeps its previous items.
        if (stringResult == null)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
            return;
        }

        var Education = JsonConvert.DeserializeObject<List<ReplyStudentToHomeWorkDto>>(stringResult);

        List<ReplyStudentToHomeWorkDto> listItem = new List<ReplyStudentToHomeWorkDto>();
        // Rows are numbered from 1 in server order, so the third item shows "3.".
        int count = 1;
        Education.ForEach(item =>
        {
            listItem.Add(new ReplyStudentToHomeWorkDto()
            {
                RowNumber = count++.ToString() + ".",
                Id = item.Id,
                Title = item.Title,
                Description = item.Description,
                Url = item.Url,
                UrlDownloadFile = item.UrlDownloadFile,
                RegistrationDatePersian = item.RegistrationDatePersian
            });

        });

        // Assigning a new list replaces all rows shown.
        EducationListView.ItemsSource = listItem.ToList();

        if (listItem != null)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
        }
    }

    private async void BtnDelete_Clicked(object sender, EventArgs e)
    {
        // The delete button's CommandParameter carries the entry Id as text.
        int id = Convert.ToInt32(((ImageButton)sender).CommandParameter.ToString());

        PutGetEducationController PostEducation = new PutGetEducationController();
        string stringResult = JsonConvert.DeserializeObject<string>(await PostEducation.GetAll(App.TeacherId, 0, null, null, null, id, App.TeacherClassId));

        // The server's reply text is shown as the alert message unchanged.
        await Navigation.PushModalAsync(new NewDisplayAlert("حذف !", stringResult, "OK"));
        getEducationList();
    }

    private async void BtnAttachedFile_Clicked(object sender, EventArgs e)
    {
        // Here CommandParameter is the attachment URL; the extension test matches anywhere in it,
        // so ".../docs/a.png" contains "doc" and goes to Launcher.
        string id = ((ImageButton)sender).CommandParameter.ToString();
        try
        {

            if (id.ToLower().Contains("pdf") ||
                 id.ToLower().Contains("xls") ||
                 id.ToLower().Contains("ppt") ||
                 id.ToLower().Contains("doc"))
            {
                // Document types go to the system handler; anything else opens in the browser, and
                // a failure from either shows the alert below.
                await Launcher.OpenAsync(id);
            }
            else
            {
                await Browser.Default.OpenAsync(id);
            }

        }
        catch (Exception)
        {

            await Navigation.PushModalAsync(new NewDisplayAlert("فایل پیوست !", "مشکلی در باز کردن فایل پیوست شده به وجود آمد، لطفا دوباره تلاش کنید.", "OK"));
        }
    }

    #region UploadFile
    private void AddFile_Clicked(object sender, EventArgs e)
    {
        FileUpLoad();
    }

    private async void Save_Clicked(object sender, EventArgs e)
    {
        PutGetEducationController PostEducation = new PutGetEducationController();
        string stringResult =JsonConvert.DeserializeObject<string>( await PostEducation.GetAll(App.TeacherId, 1, txtTitle.Text, txtBody.Text, fileName, 0, App.TeacherClassId));

        await Navigation.PushModalAsync(new NewDisplayAlert("ثبت فایل آموزشی !", stringResult, "OK"));
        getEducationList();
    }

    private async void FileUpLoad()
    {
        // Cleared first so a stale name from an earlier upload cannot be saved with this entry.
        fileName = null;
        lblAttache.Text = null;

        Slider1.IsVisible = true;
        Slider1.Value = 0;

        int uploadFalg = 0;

        // Upload runs off the UI thread; the picker and every control update are marshalled back
        // to the main thread.
        await Task.Run(async () =>
        {
            try
            {
                var uploadFile = await MainThread.InvokeOnMainThreadAsync(() => FilePicker.PickAsync());
                // Cancelling the picker leaves the flag at 0, so the "not uploaded" alert follows.
                if (uploadFile == null)
                    return;

                FtpWebRequest ftpRequest = (FtpWebRequest)WebRequest.Create(new Uri(App.UpLoadUrl + "EducationContent/" + uploadFile.FileName));

                ftpRequest.Method = WebRequestMethods.Ftp.UploadFile;

                ftpRequest.Credentials = new NetworkCredential(App.UpLoadUserName, App.UpLoadPassword);
                ftpRequest.UsePassive = true;
                ftpRequest.UseBinary = true;
                ftpRequest.EnableSsl = false;
                ftpRequest.KeepAlive = false;
                // -1 removes the timeout, so a stalled transfer waits indefinitely.
                ftpRequest.Timeout = -1;
                ftpRequest.AuthenticationLevel = System.Net.Security.AuthenticationLevel.None;



                using (var source = File.OpenRead(uploadFile.FullPath))
                {

                    using (Stream destination = ftpRequest.GetRequestStream())
                    {

                        // The slider counts bytes, and its maximum is the file length cast to int.
                        int maximum = (int)source.Length;
                        MainThread.BeginInvokeOnMainThread(() => Slider1.Maximum = maximum);

                        // Copies in 10 KB chunks; a 25,000-byte file moves the slider to 10240,
                        // 20480, then 25000.
                        byte[] buffer = new byte[10240];
                        int bytesRead;

                        while ((bytesRead = source.Read(buffer, 0, buffer.Length)) > 0)
                        {

                            destination.Write(buffer, 0, bytesRead);
                            // Copied into a local so each queued update shows the position at its
                            // own chunk.
                            int position = (int)source.Position;
                            MainThread.BeginInvokeOnMainThread(() => Slider1.Value = position);


                        }
                        // Set only after the last chunk is written, so a partial upload never
                        // records fileName.
                        uploadFalg = 1;

                        fileName = uploadFile.FileName;
                    }
                }

            }

            catch (Exception)
            {

                await MainThread.InvokeOnMainThreadAsync(() => Navigation.PushModalAsync(new NewDisplayAlert("فایل پیوست !", "مشکلی در بارگذاری فایل به وجود آمد، لطفا دوباره تلاش کنید.", "OK")));
            }

        });
        // Runs after the background task ends; the flag picks which alert shows, and the slider is
        // hidden either way.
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

    #endregion

    private void swipe_Clicked(object sender, EventArgs e)
    {

    }
    /// <summary>
    /// Used both to read server items and as the bound row; RowNumber is filled in locally, not
    /// taken from the reply.
    /// </summary>
    private class ReplyStudentToHomeWorkDto
    {
        public long Id { get; set; }
        public string RowNumber { get; set; }

        public string Title { get; set; }
        public string Description { get; set; }
        public string Url { get; set; }
        public string UrlDownloadFile { get; set; }
        public string RegistrationDatePersian { get; set; }
    }
}
