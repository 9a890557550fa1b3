/*
 * Lists the current student's exam date entries: the constructor applies App colours and starts an
 * unawaited load that fetches entries for App.StudentId, numbers them and binds them, then hides
 * the activity indicator.
 */
namespace StudentApp.StudentPages;

public partial class ExamDateBook : ContentPage
{
	public ExamDateBook()
	{
		InitializeComponent();
        NavigationPage.SetHasNavigationBar(this, false);
        BackgroundColor = App.BackgroundColor;
        Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
        Shell.SetForegroundColor(this, App.ShellTitleColor);
        Shell.SetTitleColor(this, App.ShellTitleColor);

        getExamDateBook();
    }

    public async void getExamDateBook()
    {
        var exameDateBookController = new RestController.ExamDateBookController();
        var d = await exameDateBookController.GetAll(Convert.ToInt64(App.StudentId));
        // The response is a JSON string holding more JSON, so it is decoded twice; a JSON null
        // stops here with the spinner hidden and nothing bound.
        var data = Newtonsoft.Json.JsonConvert.DeserializeObject<string>(d);
        if (data == null)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
            return;
        }

        var obj = Newtonsoft.Json.JsonConvert.DeserializeObject<List<DTO.ExamDateBook>>(data);
        var l = new List<DTO.ExamDateBook>();
        // Builds display labels in fetch order, e.g. the first entry gets "1." and the third "3.".
        var i = 1;
        foreach (var item in obj)
        {
            l.Add(new DTO.ExamDateBook()
            {
                RowNumber = i++ + ".",
                Title = item.Title,
                Body = item.Body,
                RegistrationDate = item.RegistrationDate,
            });
        }

        ExamDateBookListView.ItemsSource = l.ToList();
        if (l != null)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
        }
    }

    private async void SelectGift_Clicked(object sender, EventArgs e)
    {
        // Opens the gifts page on top of this one in the navigation stack.
        await Navigation.PushAsync(new GiftsBook());
    }
}
