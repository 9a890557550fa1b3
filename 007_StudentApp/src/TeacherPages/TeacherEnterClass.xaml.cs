/*
 * Loads a teacher's virtual-class links from the REST controller, keeps those for the app's
 * current level and class, and shows them as a numbered list. The constructor styles the page and
 * starts the load without awaiting it, so the list fills in after the page appears. Each row's
 * button passes its link as the command parameter, which the click handler normalizes and opens.
 */
using Microsoft.Maui.ApplicationModel;
using Newtonsoft.Json;
using StudentApp.RestController;

namespace StudentApp.TeacherPages;

public partial class TeacherEnterClass : ContentPage
{
    public TeacherEnterClass()
    {
        InitializeComponent();
        NavigationPage.SetHasNavigationBar(this, false);
        BackgroundColor = App.BackgroundColor;
        Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
        Shell.SetForegroundColor(this, App.ShellTitleColor);
        Shell.SetTitleColor(this, App.ShellTitleColor);
        getEnterClass();
    }

    public async void getEnterClass()
    {
        EnterClassController controller = new EnterClassController();
        // The response is JSON text that itself holds JSON, so it is parsed to a string first and
        // into rows below.
        var Json = JsonConvert.DeserializeObject<String>(await controller.GetAll(App.TeacherId));
        if (Json == null)
        {
            activityIndicator.IsRunning = false; activityIndicator.IsVisible = false;
        }
        else
        {
            List<ClassUrlValue> ClassUrllist = JsonConvert.DeserializeObject<List<ClassUrlValue>>(Json);
            if (ClassUrllist.Count != 0)
            {
                List<ClassUrlValue> lst = new List<ClassUrlValue>();
                int RowNumber = 1;
                // Numbering counts only matching rows, so the first kept row gets "1." even if
                // earlier rows were filtered out.
                foreach (var item in ClassUrllist.Where(n => n.LevelId == App.LevelId && n.ClassId == App.ClassId))
                {
                    lst.Add(new ClassUrlValue { RowNumber = (RowNumber++).ToString() + ".", Title = item.Title, Body=item.Body,ClassUrl=item.ClassUrl, IsActive = item.IsActive,ClassUrlName=item.Level+" "+item.Class});
                }
                EnterClassListView.ItemsSource = lst.ToList();
                if (lst != null)
                {
                    activityIndicator.IsRunning = false; activityIndicator.IsVisible = false;
                }
            }
            else
            {
                activityIndicator.IsRunning = false; activityIndicator.IsVisible = false;
            }
           
        }
    }

    private async void BtnAttachedFile_Clicked(object sender, EventArgs e)
    {
        var FilePath = ((Button)sender).CommandParameter;
        var cleanUri = FilePath.ToString();
        // This check is case-sensitive, so only links lacking lowercase "http" get a scheme
        // prefixed.
        if (!cleanUri.Contains("http"))
        {
            cleanUri = "Https://" + cleanUri;
        }

        try
        {
            // Matching is by substring anywhere in the lowercased link, so a document-like link
            // goes to the system launcher and anything else to the browser.
            if (cleanUri.ToLower().Contains("pdf") || cleanUri.ToLower().Contains("xls") || cleanUri.ToLower().Contains("ppt") || cleanUri.ToLower().Contains("doc"))
                await Launcher.OpenAsync(cleanUri);
            else
                await Browser.Default.OpenAsync(cleanUri);
        }
        catch (Exception ex)
        {
            await Navigation.PushModalAsync(new NewDisplayAlert("ورود به کلاس مجازی !", "مشکلی در ورود به کلاس به وجود آمد، لطفا دوباره تلاش کنید.", "OK"));
        }
    }

    /// <summary>
    /// Serves as both the parsed server row and the display row; RowNumber and ClassUrlName are set
    /// only for display.
    /// </summary>
    public class ClassUrlValue
    {
        public string RowNumber { get; set; }
        public string Title { get; set; }
        public string Body { get; set; }
        public string ClassUrl { get; set; }
        public bool IsActive { get; set; }
        public int LevelId { get; set; }
        public string Level { get; set; }
        public int ClassId { get; set; }
        public string Class { get; set; }
        public string ClassUrlName { get; set; }
    }
}
