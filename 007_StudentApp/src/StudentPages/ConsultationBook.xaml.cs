/*
 * Lists the current student's consultation requests and lets the student remove one after a
 * confirmation dialog. Each time the page appears, it asks ConsultationController for the
 * student's requests, unwraps a JSON string that itself holds a JSON array, renumbers the rows and
 * binds them to the list view. A delete tap stores the row Id, subscribes to the app-wide
 * ModalPopping event and shows a confirmation modal. The handler then repeats the GetAll call with
 * that Id, reloads the list and shows the returned text.
 */
using StudentApp.RestController;
using StudentApp.StudentPages;
using Newtonsoft.Json;
namespace StudentApp.StudentPages;

public partial class ConsultationBook : ContentPage
{
	private NewDisplayAlert MyModalPage;
	/// <summary>
	/// Set by BtnDelete_Clicked from the tapped button's CommandParameter and read later by
	/// HandleModalPopping, so the two must run in that order.
	/// </summary>
	private int Id;
	public ConsultationBook()
	{
		InitializeComponent();
		// Hide the default top navigation bar
		NavigationPage.SetHasNavigationBar(this, false);
		// sets background color
		BackgroundColor = App.BackgroundColor;
		//top nav bar
		Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
		Shell.SetForegroundColor(this, App.ShellTitleColor);
		Shell.SetTitleColor(this, App.ShellTitleColor);
	}
	protected override void OnAppearing()
	{
		base.OnAppearing();
		getConsultation();
	}


	public async void getConsultation()
	{

		var cpy = new ConsultationController();
		// The response is deserialized twice: first into a string, then that string into a list. A
		// null string only hides the spinner and leaves the list as it was.
		var getAll = JsonConvert.DeserializeObject<string>(await cpy.GetAll(Convert.ToInt64(App.StudentId), 0, 0));

		if (getAll == null)
		{
			activityIndicator.IsRunning = false;
			activityIndicator.IsVisible = false;
		}
		else
		{
			var books = JsonConvert.DeserializeObject<List<ConsultationStudentDto>>(getAll);
			var _consultationStudentDto = new List<ConsultationStudentDto>();
			int i = 1;
			foreach (var book in books)
			{
				// Rows are numbered from 1 in response order, so the third item gets "3.". A
				// RequestType of "0" gets the first label and any other value gets the second.
				_consultationStudentDto.Add(new ConsultationStudentDto
				{
					RowNumber = (i++) + ".",
					Id = book.Id,
					RequestType = (book.RequestType == "0") ? "مشاوره آموزشی" : "مشاوره انضباطی",
					RequestText = book.RequestText,
					ReplyText = book.ReplyText,
					IsDisplay = book.IsDisplay,
					IsActive = book.IsActive,
					RegistrationDatePersian = book.RegistrationDatePersian
				});
			}
			ConsultationListView.ItemsSource = _consultationStudentDto.ToList();

			if (_consultationStudentDto != null)
			{

				activityIndicator.IsRunning = false;
				activityIndicator.IsVisible = false;
			}
		}



		
		
	}

	private async void NewConsultation_Clicked(object sender, EventArgs e)
	{
		await Navigation.PushAsync(new NewConsultationBook());
	}

	private async void BtnDelete_Clicked(object sender, EventArgs e)
	{
		var _sender = sender as ImageButton;
		// assigns the IDs to the existing variables

		Id = Convert.ToInt32(_sender.CommandParameter.ToString());
		//assigns the event handler for the modal navigation 
		Application.Current.ModalPopping += HandleModalPopping;
		// Create a modal page
		MyModalPage = new NewDisplayAlert("حذف !", "آیا مطمئن هستید که می خواهید این درخواست را حذف کنید؟", "بله", "خیر");
		await Navigation.PushModalAsync(MyModalPage);
	}
	//this function handles the closing of the confirmation modal and deletes the request when confirmed
	private async void HandleModalPopping(object? sender, ModalPoppingEventArgs e)
	{
		// ModalPopping fires for every modal in the app, so this check ignores the others.
		// Unsubscribing keeps later modals, including the notice below, from reaching this
		// handler.
		if (e.Modal == MyModalPage)
		{
			var result = MyModalPage.NewDisplayAlertReturnData;
			MyModalPage = null;
			Application.Current.ModalPopping -= HandleModalPopping;

			if (result == "true")
			{
				var cpy = new ConsultationController();
				// The stored Id goes in the second argument, and the unwrapped string becomes the
				// notice text.
				var getAll = JsonConvert.DeserializeObject<string>(await cpy.GetAll(Convert.ToInt64(App.StudentId), Id, 0));

				// The reload is async void and not awaited, so it runs alongside the following
				// delay.
				getConsultation();
				await Task.Delay(1000);
				// Create a modal to notify the user of a successful operation
				await Navigation.PushModalAsync(new NewDisplayAlert("حذف !", getAll, "OK"));
				// A short delay to display the notification
				await Task.Delay(1000);

			}
		}
	}


	/// <summary>
	/// Used both to read the server JSON and as the bound row. RowNumber and the RequestType label
	/// are filled on the client.
	/// </summary>
	public class ConsultationStudentDto
	{
		public string RowNumber { get; set; }
		public int Id { get; set; }
		public int RequestBy { get; set; }
		public string RequestType { get; set; }
		public string RequestText { get; set; }
		public int ReplyBy { get; set; }
		public string ReplyText { get; set; }
		public bool IsDisplay { get; set; }
		public bool IsActive { get; set; }
		public string RegistrationDatePersian { get; set; }
	}
}
