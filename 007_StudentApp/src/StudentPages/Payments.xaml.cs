/*
 * Shows a student's payment history: it fetches the records for App.StudentId through
 * PaymentsController, decodes them, and binds a numbered, newest-first list plus three totals to
 * the page. The page is styled, and loading starts from the constructor, so data arrives
 * asynchronously after the page is built.
 */
using StudentApp.RestController;
using Newtonsoft.Json;

namespace StudentApp.StudentPages;

public partial class Payments : ContentPage
{
	public Payments()
	{
		InitializeComponent();
        NavigationPage.SetHasNavigationBar(this, false);
        BackgroundColor = App.BackgroundColor;
		Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
		Shell.SetForegroundColor(this, App.ShellTitleColor);
		Shell.SetTitleColor(this, App.ShellTitleColor);
        getPayments();
    }
    /// <summary>
    /// Each exit path, early or final, hides the activity indicator, so a null or empty response
    /// leaves the labels and list untouched.
    /// </summary>
    public async void getPayments()
    {
        PaymentsController bll = new PaymentsController();
        string lists = await bll.GetAll(Convert.ToInt64(App.StudentId));
        if (lists == null)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
            return;
        }
        // The response is a JSON string whose content is itself JSON, so it is decoded twice:
        // first to a string, then to the list of records.
        string list = JsonConvert.DeserializeObject<string>(lists);
        if (list == null)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
            return;
        }
        var result = JsonConvert.DeserializeObject<List<PaymentsDTO>>(list);
        if (result.Count == 0)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
            return;
        }
        var resultSort = new List<PaymentsDTO>();
        int i = 1;
        // RegistrationDate is compared as text, newest first, and i numbers the rows "1.", "2." in
        // that order; Statuse gets its fixed label only when IsActive is false.
        foreach (var item in result.OrderByDescending(n => n.RegistrationDate))
        {
            resultSort.Add(new PaymentsDTO
            {
                RowNumber = i++ + ".",
                AppUserId = item.AppUserId,
                Amount = item.Amount,           
                Description = item.Description,
                RegistrationDate = item.RegistrationDate,
                IsActive = item.IsActive,
                Statuse = item.IsActive ? "" : "بدهکار",
            });
        }
        // Active amounts minus PeyType 1 amounts, e.g. active 500 and 300 with one PeyType 1 entry
        // of 200 gives 600; all three labels use "n0" grouping.
        var lastAmounts = result.Where(n => n.IsActive == true).Sum(n => n.Amount) - result.Where(n => n.PeyType == 1).Sum(n => n.Amount);
        lblPay1.Text = result.Where(n => n.PeyType == 1).Sum(n => n.Amount).ToString("n0");
        lblPay2.Text = result.Where(n => n.IsActive == true).Sum(n => n.Amount).ToString("n0");
        lblPay3.Text = lastAmounts.ToString("n0");
        PaymentsListView.ItemsSource = resultSort.ToList();
        if (resultSort != null)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
        }
    }
    /// <summary>
    /// RowNumber and Statuse are set locally for binding; the other fields come from the decoded
    /// JSON.
    /// </summary>
    public class PaymentsDTO
    {
        public string RowNumber { get; set; }
        public long? SchoolId { get; set; }
        public long AppUserId { get; set; }
        public int Amount { get; set; }
        public string Description { get; set; }
        public int PeyType { get; set; }
        public string PayId { get; set; }
        public string PayFor { get; set; }
        public string RegistrationDate { get; set; }
        public string Statuse { get; set; }
        public bool IsActive { get; set; }
    }
}
