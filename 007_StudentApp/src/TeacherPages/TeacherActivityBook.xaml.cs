/*
 * Shows a teacher's class activities for the current class and lets the teacher delete one, open
 * its attachment, upload a file over FTP and save a new activity. Every server call goes through
 * PutGetActivityController.GetAll, whose second argument differs per action: 2 to list, 0 with an
 * activity id to delete, and 1 with title, text and file name to save. Two fields carry state
 * between handlers. ActivityId goes from the delete button to the modal-popping handler, and
 * fileName goes from FileUpLoad to Save_Clicked. A file must therefore be uploaded before saving
 * for the new activity to carry an attachment.
 */
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;
using StudentApp.RestControllerTeacher;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace StudentApp.TeacherPages;

public partial class TeacherActivityBook : ContentPage
{
    /// <summary>
    /// The confirmation alert currently shown, kept so HandleModalPopping can recognise it among
    /// all modal pages being popped.
    /// </summary>
    NewDisplayAlert MyModalPage;
    /// <summary>
    /// Id of the activity pending deletion, read once the confirmation closes and reset to 0 after
    /// the delete call.
    /// </summary>
    int ActivityId;
    /// <summary>
    /// Name of the last successfully uploaded file, sent with the next save; null when no upload
    /// has completed.
    /// </summary>
    string fileName;
    public TeacherActivityBook()
	{
		InitializeComponent();
		NavigationPage.SetHasNavigationBar(this, false);
		BackgroundColor = App.BackgroundColor;
		Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
		Shell.SetForegroundColor(this, App.ShellTitleColor);
		Shell.SetTitleColor(this, App.ShellTitleColor);
		// Starts loading without awaiting, since getActivityList is async void.
		getActivityList();
    }


	public async void getActivityList()
	{

		PutGetActivityController Controller = new PutGetActivityController();
		string jsonString1 = await Controller.GetAll(App.TeacherId, 2, null, null, null, 0, App.TeacherClassId);
		// The reply is a JSON string whose content is itself JSON, so it is deserialised twice; a
		// null first result hides the spinner and leaves the list unchanged.
		var json = JsonConvert.DeserializeObject<string>(jsonString1);


		if (json==null)
		{
			activityIndicator.IsRunning = false;
			activityIndicator.IsVisible = false;
			return;
		}


		var result = JsonConvert.DeserializeObject<List<ReplyStudentToHomeWorkDto>>(json);
		List<ReplyStudentToHomeWorkDto> SR = new List<ReplyStudentToHomeWorkDto>();
		// Numbering starts at 1, so the third activity shows "3.".
		int i = 1;
		foreach (var r in result)
		{
			SR.Add(new ReplyStudentToHomeWorkDto()
			{
				RowNumber = (i++).ToString() + ".",
				Id = r.Id,
				ClassActivityTitle = r.ClassActivityTitle,
				ClassActivityText = r.ClassActivityText,
				ClassActivityFile = r.ClassActivityFile,
                ClassActivityDownloadFile = r.ClassActivityDownloadFile,
                RegistrationDatePersian = r.RegistrationDatePersian

            });
		}
		ActivityListView.ItemsSource = SR.ToList();


		if (SR != null)
		{
			activityIndicator.IsRunning = false;
			activityIndicator.IsVisible = false;
		}


    }
	private async void BtnDelete_Clicked(object sender, EventArgs e)
	{
		// Subscribing before the push ensures the confirmation's closing is seen; the handler
		// unsubscribes itself.
		Application.Current.ModalPopping += HandleModalPopping;
		MyModalPage = new NewDisplayAlert("حذف !", "آیا مطمئن هستید که می خواهید این فعالیت را حذف کنید؟" , "بله" , "خیر");
		await Navigation.PushModalAsync(MyModalPage);
		var b = (ImageButton)sender;
		ActivityId = Convert.ToInt32(b.CommandParameter.ToString());
	}
	private async void HandleModalPopping(object sender, ModalPoppingEventArgs e)
	{
		// ModalPopping fires for every modal, including the result alerts pushed below, so only
		// the confirmation page is handled.
		if (e.Modal == MyModalPage)
		{
			var reservationType = MyModalPage.NewDisplayAlertReturnData;
			MyModalPage = null;
			Application.Current.ModalPopping -= HandleModalPopping;

			// The alert's return data is the string "true" when the first button was chosen.
			if (reservationType == "true")
			{
				PutGetActivityController Controller = new PutGetActivityController();

				// The server's message is unwrapped and shown as is, then the list is reloaded
				// after short pauses.
				string jsonString1 = await Controller.GetAll( App.TeacherId, 0,null, null, null, ActivityId, App.TeacherClassId);
				var json  = JsonConvert.DeserializeObject<string>(jsonString1);
                await Task.Delay(1000); await Navigation.PushModalAsync(new NewDisplayAlert("حذف !", json, "OK"));
                await Task.Delay(1000);
                ActivityId = 0;
				getActivityList();
			}
		}
	}

	private async void BtnAttachedFile_Clicked(object sender, EventArgs e)
	{
		var b = (ImageButton)sender;
		string link = (b.CommandParameter).ToString();
		try
		{
            // Substrings are matched anywhere in the lower-cased link, so "docx" or "xlsx" also go
            // to the system launcher, while other links open in the browser.
            if (link.ToLower().Contains("pdf") || link.ToLower().Contains("xls") || link.ToLower().Contains("ppt") || link.ToLower().Contains("doc"))
            {
                await Launcher.OpenAsync(link);
            }
			else
			{
                await Browser.Default.OpenAsync(link);

            }
			
        }
        catch (Exception)
		{
            await Navigation.PushModalAsync(new NewDisplayAlert("فایل پیوست !", "مشکلی در باز کردن فایل پیوست شده به وجود آمد، لطفا دوباره تلاش کنید.", "OK"));
        }
    }

	private void AddFile_Clicked(object sender, EventArgs e)
	{

		FileUpLoad();
	}

	private async void Save_Clicked(object sender, EventArgs e)
	{
		PutGetActivityController Controller = new PutGetActivityController();

		string jsonString1 = await Controller.GetAll(App.TeacherId, 1, txtTitle.Text, txtBody.Text, fileName, 0, App.TeacherClassId);
		var  json = JsonConvert.DeserializeObject<string>(jsonString1);

        await Navigation.PushModalAsync(new NewDisplayAlert("ثبت فعالیت کلاسی !", json, "OK"));
		getActivityList();

	}






	private async void FileUpLoad()
	{
		// Cleared first so a cancelled or failed upload leaves no stale name for Save_Clicked to
		// send.
		fileName = null;
		lblAttache.Text = null;
        Slider1.IsVisible = true;
		Slider1.Value = 0;
        int uploadFalg = 0;

		// Runs the upload off the UI thread, while the picker and every control update are
		// marshalled back to the main thread.
		await Task.Run(async () =>
		{
			try
			{
				var uploadFile = await MainThread.InvokeOnMainThreadAsync(() => FilePicker.PickAsync());

				// Cancelling the picker leaves uploadFalg at 0, which leads to the "not uploaded"
				// alert below.
				if (uploadFile == null)
					return;
				MultipartFormDataContent Dpdata = new MultipartFormDataContent();

				Dpdata.Add(new StreamContent(await uploadFile.OpenReadAsync()), "file", uploadFile.FileName);
				var httpClient = new HttpClient();

				var request = (FtpWebRequest)WebRequest.Create(new Uri(App.UpLoadUrl + "ClassActivity/" + uploadFile.FileName));
				request.Method = WebRequestMethods.Ftp.UploadFile;
				request.Credentials = new NetworkCredential(App.UpLoadUserName, App.UpLoadPassword);
				request.UsePassive = true;
				request.UseBinary = true;
				request.EnableSsl = false;
				request.KeepAlive = false;
				// -1 means the request never times out.
				request.Timeout = -1;
				request.AuthenticationLevel = System.Net.Security.AuthenticationLevel.None;

				using (var fs = File.OpenRead(uploadFile.FullPath))
				{
					using (var stream = request.GetRequestStream())
					{
						// The slider counts bytes, so its maximum is the file length.
						var length = (int)fs.Length;
						MainThread.BeginInvokeOnMainThread(() => Slider1.Maximum = length);

                        // Copies in 10 KB chunks: a 25,600-byte file reads 10240, 10240 and 5120
                        // bytes, moving the slider to 10240, 20480 and 25600.
                        var buffer = new byte[10 * 1024];
						int bytesRead;
						while ((bytesRead = fs.Read(buffer, 0, buffer.Length)) > 0)
						{
							stream.Write(buffer, 0, bytesRead);
							var position = (int)fs.Position;
							MainThread.BeginInvokeOnMainThread(() => Slider1.Value = position);

						}
						// Set only after every chunk is written, so a partial upload keeps the
						// flag at 0.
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

		// Resumes on the page's context after Task.Run and hides the progress slider in both
		// branches.
		if (uploadFalg == 1)
		{
            Slider1.IsVisible = false;
            lblAttache.Text = fileName;
			await Navigation.PushModalAsync(new NewDisplayAlert("فایل پیوست !","فایل انتخاب شده بارگذاری و ارسال شد.","OK"));
        }
		else
		{
            Slider1.IsVisible = false;

            await Navigation.PushModalAsync(new NewDisplayAlert("توجه !", "فایلی بارگذاری و ارسال نشد.", "OK"));
        }
	}

    private void swipe_Clicked(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// Holds one activity row from the server; RowNumber is filled locally for display.
    /// </summary>
    private class ReplyStudentToHomeWorkDto
    {
        public long Id { get; set; }
        public string RowNumber { get; set; }
        public string ClassActivityTitle { get; set; }
        public string ClassActivityText { get; set; }
        public string ClassActivityFile { get; set; }
        public string ClassActivityDownloadFile { get; set; }
        public string RegistrationDatePersian { get; set; }
    }
}
