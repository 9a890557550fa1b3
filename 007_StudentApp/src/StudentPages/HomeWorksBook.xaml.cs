/*
 * Loads a student's homework from a REST controller, lists the distinct course names in a picker,
 * and shows the first course's homework with row numbers. The full result is cached so that
 * choosing another course filters locally without another request. The attachment button opens a
 * file link, and the reply button stores the homework id in App before opening the reply page.
 */
using Newtonsoft.Json;
using DTO = StudentApp.DTO;
using RestController = StudentApp.RestController;

namespace StudentApp.StudentPages;

public partial class HomeWorksBook : ContentPage
{
	private List<DTO::homeWorksBook> HomeWorkISearchItem;
	public HomeWorksBook()
	{
		InitializeComponent();
		NavigationPage.SetHasNavigationBar(this, false);
		BackgroundColor = App.BackgroundColor;
		Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
		Shell.SetForegroundColor(this, App.ShellTitleColor);
		Shell.SetTitleColor(this, App.ShellTitleColor);
		getHomeWorks();
	}
	/// <summary>
	/// On a null response, an empty list or no named courses, it only hides the indicator and
	/// leaves both lists empty.
	/// </summary>
	public async void getHomeWorks()
	{
		RestController::HomeWorksBookController homeWorksBook_rest = new RestController::HomeWorksBookController();
		var res = await homeWorksBook_rest.GetAll(Convert.ToInt64(App.StudentId));
		if (res == null)
		{
			activityIndicator.IsRunning = false;
			activityIndicator.IsVisible = false;
			return;
		}
		// The response is decoded twice: first into a string holding JSON text, then into the
		// list. For example, "\"[{...}]\"" becomes "[{...}]" and then the records.
		var result = JsonConvert.DeserializeObject<List<DTO::homeWorksBook>>(JsonConvert.DeserializeObject<string>(res));
		if (result.Count == 0)
		{
			activityIndicator.IsRunning = false;
			activityIndicator.IsVisible = false;
			return;
		}
		// Records with a null CourseName are skipped. GroupBy keeps first-seen order, so courses
		// Math, Art, Math give the picker Math, Art.
		CourseNameList.ItemsSource = result.Where(n => n.CourseName != null).GroupBy(n => n.CourseName).Select(n => n.Key).ToList();
		// CourseNameList_SelectedIndexChanged filters this cached list, so a selection made before
		// this assignment has nothing to filter.
		HomeWorkISearchItem = result;
		if (CourseNameList.Items.Count == 0)
		{
			activityIndicator.IsRunning = false;
			activityIndicator.IsVisible = false;
			return;
		}
		// Only Title is set and SelectedIndex stays unchanged, so the selection handler does not
		// run for this initial view.
		CourseNameList.Title = CourseNameList.Items[0];
		var ItemFilter = result.Where(x => x.CourseName == CourseNameList.Items[0]).ToList();
		List<DTO::homeWorksBook> con = new List<DTO::homeWorksBook>();
		Int32 counter = 1;
		foreach (var item in ItemFilter)
		{
			con.Add(new DTO::homeWorksBook
			{
				// Copies each record with a one-based label, so three matches get "1.", "2." and
				// "3.".
				RowNumber = (counter++) + ".",
				Id = item.Id,
				Title = item.Title,
				HomeworkText = item.HomeworkText,
				HomeworkFilePath = item.HomeworkFilePath,
				HomeworkFileName = item.HomeworkFileName,
				CourseName = item.CourseName,
				TeacherName = item.TeacherName,
				RegistrationDatePersian = item.RegistrationDatePersian,
			});
		}
		HomeWorksListView.ItemsSource = con.ToList();
		if (HomeWorksListView != null)
		{
			activityIndicator.IsRunning = false;
			activityIndicator.IsVisible = false;
		}
	}

	private async void BtnAttachedFile_Clicked(object sender, EventArgs e)
	{
		string boo = (sender as ImageButton).CommandParameter.ToString();

		try
		{
			// Matches the substrings anywhere in the lowercased link, so "report.docx" goes to the
			// launcher. Links without these substrings open in the browser.
			if (boo.ToLower().Contains("pdf") || boo.ToLower().Contains("xls") || boo.ToLower().Contains("ppt") || boo.ToLower().Contains("doc"))
			{
				await Launcher.OpenAsync(boo);
			}
			else
			{
				await Browser.Default.OpenAsync(boo);
			}
		}
		catch (Exception ex)
		{
			await Navigation.PushModalAsync(new NewDisplayAlert("فایل پیوست !", "مشکلی در باز کردن فایل پیوست شده به وجود آمد، لطفا دوباره تلاش کنید.", "OK"));

		}
	}

	private async void BtnAttachFile_Clicked(object sender, EventArgs e)
	{
		// The id travels to the next page through static App state, not through a constructor
		// argument.
		App.HomeWorkId = Convert.ToInt32((sender as ImageButton).CommandParameter.ToString());
		await Navigation.PushAsync(new ReplyStudentToHomeWork(), false);
	}

	private async void CourseNameList_SelectedIndexChanged(object sender, EventArgs e)
	{
		activityIndicator.IsRunning = true;
		activityIndicator.IsVisible = true;
		HomeWorksListView.ItemsSource = null;
		// Keeps the list cleared and the indicator shown for one second before it is refilled.
		await Task.Delay(1000);

		// SelectedIndex is -1 when nothing is selected, and then the list stays empty.
		if (CourseNameList.SelectedIndex != -1)
		{
			var ItemFilter = HomeWorkISearchItem.Where(x => x.CourseName == CourseNameList.Items[CourseNameList.SelectedIndex]).ToList();
			List<DTO::homeWorksBook> con = new List<DTO::homeWorksBook>();
			Int32 counter = 1;
			foreach (var item in ItemFilter)
			{
				con.Add(new DTO::homeWorksBook
				{
					RowNumber = (counter++) + ".",
					Id = item.Id,
					Title = item.Title,
					HomeworkText = item.HomeworkText,
					HomeworkFilePath = item.HomeworkFilePath,
					HomeworkFileName = item.HomeworkFileName,
					CourseName = item.CourseName,
					TeacherName = item.TeacherName,
					RegistrationDatePersian = item.RegistrationDatePersian,
				});
			}
			HomeWorksListView.ItemsSource = con.ToList();
		}

		if (HomeWorksListView != null)
		{
			activityIndicator.IsRunning = false;
			activityIndicator.IsVisible = false;
		}
	}
}
