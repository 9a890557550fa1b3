/*
 * Shows a student's points per course as a numbered list followed by a total row and a remaining
 * row, and opens the gifts page from a button. The constructor styles the page and starts the load
 * without awaiting it. The load fetches the student's records, decodes a JSON string that itself
 * holds JSON, builds the display rows and stores the totals in App.MyScore and App.MyUseScore.
 */
using StudentApp.DTO;
using StudentApp.RestController;
using Newtonsoft.Json;

namespace StudentApp.StudentPages;

public partial class PointsBook : ContentPage
{
	public PointsBook()
	{
		InitializeComponent();

        NavigationPage.SetHasNavigationBar(this, false);
        BackgroundColor = App.BackgroundColor;

        Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
        Shell.SetForegroundColor(this, App.ShellTitleColor);
        Shell.SetTitleColor(this, App.ShellTitleColor);


        // getPoints is async void, so the constructor returns before any data arrives and the
        // activity indicator keeps running until the load ends.
        getPoints();

    }

    public async void getPoints()
    {
        PointsBookController controller = new PointsBookController();
        var response_controller = await controller.GetAll(Convert.ToInt64(App.StudentId));
        // The response is decoded twice, first to a string and then that string to a list. A null
        // first result hides the spinner and leaves the list empty.
        var response_controller_json = JsonConvert.DeserializeObject<string>(response_controller);
        if (response_controller_json == null)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
            return;
        }
        var objres = JsonConvert.DeserializeObject<List<StudentApp.DTO.PointsBook>>(response_controller_json);
        List<StudentApp.DTO.PointsBook> PointsBookList = new List<StudentApp.DTO.PointsBook>();


        // j numbers the course rows from 1, giving "1.", "2." and so on. The two summary rows get
        // an empty number.
        int j = 1;
        foreach (var i in objres)
        {
            PointsBookList.Add(new StudentApp.DTO.PointsBook()
            {
                RowNumber = (j++).ToString() + ".",
                CourseName = i.CourseName,
                PointSum = i.PointSum,
            });
        }

        PointsBookList.Add(
            new StudentApp.DTO.PointsBook()
            {
                RowNumber = "",
                CourseName = "جمع امتیازات ",
                PointSum = objres.Sum(n => n.PointSum),
            }
        );

        // Remaining is the total minus PointResult of the first record only. For example, points
        // 10 and 15 with PointResult 5 give 25 and 20.
        PointsBookList.Add(
            new StudentApp.DTO.PointsBook()
            {
                RowNumber = "",
                CourseName = "مانده ",
                PointSum = objres.Sum(n => n.PointSum) - (objres.FirstOrDefault()?.PointResult ?? 0),
            }
        );

        // ذخیره امتیاز قابل استفاده در منبع برنامه
        App.MyScore = objres.Sum(n => n.PointSum);
        App.MyUseScore = App.MyScore - (objres.FirstOrDefault()?.PointResult ?? 0);


        PointsListView.ItemsSource = PointsBookList.ToList();

        if (PointsBookList != null)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
        }

    }

    private async void SelectGift_Clicked(object sender, EventArgs e)
    {
        // Each click pushes a new GiftsBook page onto the navigation stack.
        await Navigation.PushAsync(new StudentPages.GiftsBook());
    }
}
