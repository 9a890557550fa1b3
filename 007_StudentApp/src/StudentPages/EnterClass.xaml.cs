/*
 * Loads the current student's virtual-class entries from a REST controller, numbers them and binds
 * them to a list view, then opens an entry's link when its button is tapped. The constructor
 * applies theme colours and starts the load without awaiting it. ClassUrlValue is both the
 * deserialized shape and the bound row item.
 */
using Newtonsoft.Json;
using StudentApp.RestController;
using System.Linq;
using Font = Microsoft.Maui.Font;

namespace StudentApp.StudentPages;

public partial class EnterClass : ContentPage
{
    public EnterClass()
    {
        InitializeComponent();
        NavigationPage.SetHasNavigationBar(this, false);
        BackgroundColor = App.BackgroundColor;
        Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
        Shell.SetForegroundColor(this, App.ShellTitleColor);
        Shell.SetTitleColor(this, App.ShellTitleColor);
        getEnterClass();
    }

    /// <summary>
    /// The response is decoded twice: the first pass yields a JSON string, and the second turns
    /// that into the list. A null inner string stops the spinner and leaves the list unbound.
    /// </summary>
    public async void getEnterClass()
    {
        EnterClassController enterClassController = new EnterClassController();
        string? jsonstring = JsonConvert.DeserializeObject<string>(await enterClassController.GetAll(Convert.ToInt64(App.StudentId)));
        if (jsonstring == null)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
            return;
        }
        List<ClassUrlValue>? data = JsonConvert.DeserializeObject<List<ClassUrlValue>>(jsonstring);
        List<ClassUrlValue> lst = new List<ClassUrlValue>();
        // Numbering starts at 1, giving row labels "1.", "2.", and so on. The name joins level and
        // class, so Level "A" and Class "3" give "A 3".
        int counter = 1;
        foreach (var item in data)
        {
            lst.Add(new ClassUrlValue()
            {
                RowNumber = (counter++).ToString() + ".",
                Title = item.Title,
                Body = item.Body,
                ClassUrl = item.ClassUrl,
                IsActive = item.IsActive,
                ClassUrlName = item.Level + " " + item.Class,
            });
        }
        EnterClassListView.ItemsSource = lst.ToList();
        if (lst != null)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
        }

    }

    private async void BtnAttachedFile_Clicked(object sender, EventArgs e)
    {
        var btn = (Button)sender;
        string link = btn.CommandParameter.ToString();
        link = link.Contains("http") == true ? link : "Https://" + link;
        try
        {
            // Links containing pdf, xls, ppt or doc anywhere, in any case, go to the system
            // handler. All others open in the browser.
            if (link.ToLower().Contains("pdf") || link.ToLower().Contains("xls") || link.ToLower().Contains("ppt") || link.ToLower().Contains("doc"))
                await Launcher.OpenAsync(link);
            else
                await Browser.Default.OpenAsync(link);
        }
        catch (Exception ex)
        {
            // Any failure to open shows a modal alert instead of propagating.
            await Navigation.PushModalAsync(new NewDisplayAlert("ورود به کلاس مجازی !", "مشکلی در ورود به کلاس به وجود آمد، لطفا دوباره تلاش کنید.", "OK", null));
        }
    }

    public class ClassUrlValue
    {
        public string? RowNumber { get; set; }
        public string? Title { get; set; }
        public string? Body { get; set; }
        public string? ClassUrl { get; set; }
        public bool IsActive { get; set; }
        /// <summary>
        /// LevelId and ClassId come only from deserialization, so display rows leave them at zero.
        /// </summary>
        public int LevelId { get; set; }
        public string? Level { get; set; }
        public int ClassId { get; set; }
        public string? Class { get; set; }
        public string? ClassUrlName { get; set; }

    }
}
