/*
 * Loads the current student's poll questions, shows them as a numbered list, and lets the student
 * open attachments and pick one of up to five replies per question. The constructor styles the
 * page and then starts loading. PollingController.GetAll with mode 0 fetches the list. Each
 * radio-button handler calls the same method with the option number 1–5 and the question's Id to
 * send the choice.
 */
using StudentApp.DTO;
using StudentApp.RestController;

namespace StudentApp.StudentPages;
public partial class PollingDoBook : ContentPage
{
	public PollingDoBook()
	{
		InitializeComponent();
		NavigationPage.SetHasNavigationBar(this, false);
		this.BackgroundColor = App.BackgroundColor;
		Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
		Shell.SetForegroundColor(this, App.ShellTitleColor);
		Shell.SetTitleColor(this, App.ShellTitleColor);
		// getPollingDo is async void, so the constructor returns at its first await and the
		// spinner keeps running until the data arrives.
		getPollingDo();
	}

	public async void getPollingDo()
	{                    
		PollingController PollAdd = new PollingController();
		// The response is JSON whose value is itself a JSON string, so it is deserialized twice.
		// Mode 0 with Id 0 loads, unlike the 1–5 sent by the radio handlers.
		var result = Newtonsoft.Json.JsonConvert.DeserializeObject<string>(await PollAdd.GetAll(Convert.ToInt64(App.StudentId), 0, 0));
		if (result == null)
		{
			// With no data, the spinner and Close button are hidden and the list stays empty.
			activityIndicator.IsRunning = false; activityIndicator.IsVisible = false;
			Close.IsVisible = false;
			return;
		}

		List<PollingMemberDto> Book = Newtonsoft.Json.JsonConvert.DeserializeObject<List<PollingMemberDto>>(result);

		if (Book.Count == 0)
		{
			activityIndicator.IsRunning = false; activityIndicator.IsVisible = false;
			Close.IsVisible = false;
			return;
		}

		// Each item is copied with a display RowNumber added, so three questions show "1.", "2.",
		// "3.". Properties not named in the initializer are not carried over.
		List<PollingMemberDto> lstBook = new List<PollingMemberDto>();
		int i = 1;

		foreach (PollingMemberDto item in Book)
		{
			lstBook.Add(new PollingMemberDto { RowNumber = (i++).ToString() + ".", Id = item.Id, PollingId = item.PollingId, Question = item.Question, Reply1 = item.Reply1, Reply2 = item.Reply2, Reply3 = item.Reply3, Reply4 = item.Reply4, Reply5 = item.Reply5, QuestionUrl = item.QuestionUrl, VideoImageDownloadFile = item.VideoImageDownloadFile });
		}

		PollingDoListView.ItemsSource = lstBook.ToList();
		if (lstBook != null) { activityIndicator.IsRunning = false; activityIndicator.IsVisible = false; }
	}

	private async void BtnAttachedFile_Clicked(object sender, EventArgs e)
	{

		var button = (ImageButton)sender;
		// CommandParameter carries the attachment URL bound in the item template.
		string url = button.CommandParameter.ToString();
		try
		{
			// This is a case-insensitive substring test anywhere in the URL. For example,
			// ".../notes.PDF" goes to Launcher and ".../clip.mp4" goes to the browser. "docx" and
			// "xlsx" match too.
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
			// Any failure from either opener is caught and shown to the student as a modal alert.
			await Navigation.PushModalAsync(new NewDisplayAlert("باز کردن فایل !", "مشکلی در باز کردن فایل پیوست شده به وجود آمد، لطفا دوباره تلاش کنید.", "OK"));

		}
	}

	private async void Close_Clicked(object sender, EventArgs e)
	{
		await Navigation.PopAsync();
	}

	private async void RadioButton1_CheckedChanged(object sender, CheckedChangedEventArgs e)
	{
		var radioButton = (RadioButton)sender;
		// CheckedChanged also fires when a button is cleared, so only the newly selected one sends
		// a reply.
		bool isSelected = e.Value;

		if (isSelected)
		{
			var pollingMember = (PollingMemberDto)radioButton.BindingContext;
			// An option with no reply text sends nothing. The server's response is discarded.
			if (pollingMember.Reply1 != null)
			{
				int Id = Convert.ToInt32(pollingMember.Id);
				PollingController AddUserAnser = new PollingController();
				await AddUserAnser.GetAll(Convert.ToInt64(App.StudentId), 1, Id);
			}
		}
	}
	private async void RadioButton2_CheckedChanged(object sender, CheckedChangedEventArgs e)
	{
		var radioButton = (RadioButton)sender;
		bool isSelected = e.Value;

		if (isSelected)
		{
			var pollingMember = (PollingMemberDto)radioButton.BindingContext;
			if (pollingMember.Reply2 != null)
			{
				int Id = Convert.ToInt32(pollingMember.Id);
				PollingController AddUserAnser = new PollingController();
				// Same flow as option 1, sending option number 2.
				await AddUserAnser.GetAll(Convert.ToInt64(App.StudentId), 2, Id);
			}
		}
	}
	private async void RadioButton3_CheckedChanged(object sender, CheckedChangedEventArgs e)
	{
		var radioButton = (RadioButton)sender;
		bool isSelected = e.Value;

		if (isSelected)
		{
			var pollingMember = (PollingMemberDto)radioButton.BindingContext;
			if (pollingMember.Reply3 != null)
			{
				int Id = Convert.ToInt32(pollingMember.Id);
				PollingController AddUserAnser = new PollingController();
				// Same flow, sending option number 3.
				await AddUserAnser.GetAll(Convert.ToInt64(App.StudentId), 3, Id);
			}
		}
	}
	private async void RadioButton4_CheckedChanged(object sender, CheckedChangedEventArgs e)
	{
		var radioButton = (RadioButton)sender;
		bool isSelected = e.Value;

		if (isSelected)
		{
			var pollingMember = (PollingMemberDto)radioButton.BindingContext;
			if (pollingMember.Reply4 != null)
			{
				int Id = Convert.ToInt32(pollingMember.Id);
				PollingController AddUserAnser = new PollingController();
				// Same flow, sending option number 4.
				await AddUserAnser.GetAll(Convert.ToInt64(App.StudentId), 4, Id);
			}
		}
	}

	private async void RadioButton5_CheckedChanged(object sender, CheckedChangedEventArgs e)
	{
		var radioButton = (RadioButton)sender;
		bool isSelected = e.Value;

		if (isSelected)
		{
			var pollingMember = (PollingMemberDto)radioButton.BindingContext;
			if (pollingMember.Reply5 != null)
			{
				int Id = Convert.ToInt32(pollingMember.Id);
				PollingController AddUserAnser = new PollingController();
				// Same flow, sending option number 5.
				await AddUserAnser.GetAll(Convert.ToInt64(App.StudentId), 5, Id);
			}
		}
	}
}
