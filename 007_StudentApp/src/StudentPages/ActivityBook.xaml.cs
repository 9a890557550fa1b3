/*
 * Loads the current student's class activities from a REST controller and shows them as a numbered
 * list, then opens an activity's attached file when its button is tapped. The constructor applies
 * the App-wide colors and starts the load. The load hides the activity indicator once the list is
 * bound or when the response is null. The file handler sends document-like paths to the system
 * launcher and all other paths to the browser.
 */
using Newtonsoft.Json;
using StudentApp.DTO;
using StudentApp.RestController;

namespace StudentApp.StudentPages;

public partial class ActivityBook : ContentPage
{

    public ActivityBook()
    {
        InitializeComponent();
        NavigationPage.SetHasNavigationBar(this, false);

        BackgroundColor = App.BackgroundColor;
        Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
        Shell.SetForegroundColor(this, App.ShellTitleColor);
        Shell.SetTitleColor(this, App.ShellTitleColor);
        // Runs without being awaited, so the page appears with the indicator spinning while the
        // request completes.
        getActivityBook();
    }
    public async void getActivityBook()
    {
        ClassActivationController _classActivationController = new ClassActivationController();
        // The response body is a JSON string whose content is itself JSON, so it is decoded once
        // here into a string and again below into the list.
        string ActivityBookJson = JsonConvert.DeserializeObject<string>(await _classActivationController.GetAll(Convert.ToInt64(App.StudentId)));
        if (ActivityBookJson == null)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
        }
        else
        {
            List<DTO.ActivityBook> _lstActivityBook = JsonConvert.DeserializeObject<List<DTO.ActivityBook>>(ActivityBookJson);
            var _lstActivityBooks = new List<DTO.ActivityBook>();
            var i = 1;
            foreach (var item in _lstActivityBook)
            {
                // Copies each item and adds its display position, so the first becomes "1." and
                // the second "2.".
                _lstActivityBooks.Add(new DTO.ActivityBook
                {
                    RowNumber = i++.ToString() + ".",
                    ClassActivityTitle = item.ClassActivityTitle,
                    ClassActivityText = item.ClassActivityText,
                    ClassActivityFile = item.ClassActivityFile,
                    ClassActivityPath = item.ClassActivityPath,
                    RegistrationDate = item.RegistrationDate,
                });
            }
            ActivityBookListView.ItemsSource = _lstActivityBooks.ToList();
            if (_lstActivityBooks != null)
            {
                activityIndicator.IsRunning = false;
                activityIndicator.IsVisible = false;
            }
        }
    }

    private async void BtnAttachedFile_Clicked(object sender, EventArgs e)
    {
        ImageButton clickedButton = (ImageButton)sender;
        string PathPicture = clickedButton.CommandParameter.ToString();
        try
        {
            #region Check
            // Matches the lowercased path anywhere, so "Notes.DOCX" goes to the launcher while a
            // ".jpg" path opens in the browser.
            if (PathPicture.ToLower().Contains("pdf") || PathPicture.ToLower().Contains("xls") || PathPicture.ToLower().Contains("ppt") ||
                 PathPicture.ToLower().Contains("doc"))
            {
                await Launcher.OpenAsync(PathPicture);
            }
            else
            {
                await Browser.Default.OpenAsync(PathPicture);
            }
            #endregion
        }
        catch (Exception)
        {
            // A failure from either opener ends up here and shows a modal alert.
            await Navigation.PushModalAsync(new NewDisplayAlert("باز کردن فایل !", "مشکلی در باز کردن فایل پیوست شده به وجود آمد، لطفا دوباره تلاش کنید.", "OK"));
        }
    }
}
