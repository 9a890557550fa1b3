/*
 * Loads a student's food records through CookController, filters them by a Persian date range read
 * from the AlterDate and AlterDateTo controls, and binds them to PaymentsListView as a grouped
 * list with one group per date, newest first. Each group has one numbered row per food, holding
 * that food's summed count for the day, plus a total count label and an amount label. The
 * constructor and the search button both run getCookBook. The detail button stores the tapped date
 * in App.OrderDate before opening FoodOrderList.
 */
using Microcharts;
using Newtonsoft.Json;
using StudentApp.RestControllerCook;
using System.Globalization;
using System.Net.Http.Json;

namespace StudentApp.CookPages;

public partial class CookBook : ContentPage
{
    public class CookListDto
    {
        public string RowNumber { get; set; }
        public int FoodId { get; set; }
        public int Count { get; set; }
        public int Fi { get; set; }
        public string FoodName { get; set; }
        public string RegistrationDatePersian { get; set; }

        public bool IsActive { get; set; }

    }

    /// <summary>
    /// A list of one day's food rows that also carries the group header texts, so a grouped list
    /// can bind to the date, the total and the amount.
    /// </summary>
    public class CookListDtoGroup : List<CookListDto>
    {
        public string RegistrationDatePersian { get; set; }

        public string SumText { get; set; }

        public string NotPay { get; set; }

        public CookListDtoGroup(string RegistrationDatePersian2, string SumText2, string NotPay2, List<CookListDto> CookListDtos) : base(CookListDtos)
        {
            RegistrationDatePersian = RegistrationDatePersian2;
            SumText = SumText2;
            NotPay = NotPay2;
        }
    }

    public CookBook()
	{
		InitializeComponent();
        NavigationPage.SetHasNavigationBar(this, false);

        BackgroundColor = App.BackgroundColor;
        Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
        Shell.SetForegroundColor(this, App.ShellTitleColor);
        Shell.SetTitleColor(this, App.ShellTitleColor);
        getCookBook();
    }

    /// <summary>
    /// This is async void, so callers never await it, and exceptions are not returned to them. Each
    /// early return hides the activity indicator without changing ItemsSource.
    /// </summary>
    public async void getCookBook()
    {

        PersianCalendar oPersianCalendar = new PersianCalendar();
        int year = oPersianCalendar.GetYear(DateTime.Now);
        int month = oPersianCalendar.GetMonth(DateTime.Now);
        int day = oPersianCalendar.GetDayOfMonth(DateTime.Now);
        // Year, month and day are zero-padded, for example "1402/05/07", so the string comparisons
        // below follow calendar order.
        string currentDate = year.ToString("0000") + "/" + month.ToString("00") + "/" + day.ToString("00");

        string alterDate = AlterDate.PersianDate;
        alterDate = currentDate;
        string? alterDateTo = null;
        // The start date falls back to today when the AlterDate control is empty. The end date
        // stays null when AlterDateTo is empty, so no upper bound is applied.
        if (AlterDate.PersianDate.Length > 0)
        {
            alterDate = AlterDate.PersianDate;
        }
        if (AlterDateTo.PersianDate.Length > 0)
        {
            alterDateTo = AlterDateTo.PersianDate;
        }

        var cookController = new CookController();
        var cookGetAll = await cookController.GetAll(Convert.ToInt64(App.StudentId));
        if (cookGetAll == null)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
            return;
        }
        // The service result is a JSON string whose value is itself JSON, so it is deserialized
        // twice: first to a string, then to the list.
        string jsonUncommentCook = JsonConvert.DeserializeObject<string>(cookGetAll);
        if (jsonUncommentCook == null)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
            return;
        }
        List<CookListDto>? CookListDtos = JsonConvert.DeserializeObject<List<CookListDto>>(jsonUncommentCook);
        if (CookListDtos.Count == 0)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
            return;
        }

        if (alterDate != null)
        {
            // Both bounds are inclusive, because the comparisons use >= and <= on the padded date
            // strings.
            CookListDtos = CookListDtos.Where(n => n.RegistrationDatePersian.CompareTo(alterDate) >= 0).ToList();
        }
        if (alterDateTo != null)
        {
            CookListDtos = CookListDtos.Where(n => n.RegistrationDatePersian.CompareTo(alterDateTo) <= 0).ToList();
        }
        List<CookListDtoGroup> Ordered = new List<CookListDtoGroup>();
        foreach (var item in CookListDtos.GroupBy(n => n.RegistrationDatePersian).OrderByDescending(n => n.Key))
        {
            int Row = 1;
            int sum = 0;
            int sumpaied = 0;
            List<CookListDto> CookListDtodetail = new List<CookListDto>();
            // Rows are merged per food within a date. Rows with the same FoodId on other dates
            // stay in their own groups.
            foreach (var items in CookListDtos.Where(n => n.RegistrationDatePersian == item.Key).GroupBy(n => new { n.FoodId, n.FoodName }))
            {
                CookListDtodetail.Add(new CookListDto
                {
                    RowNumber = Row++.ToString() + ".",
                    Count = CookListDtos.Where(n => n.FoodId == items.Key.FoodId && n.RegistrationDatePersian == item.Key).Sum(n => n.Count),
                    FoodId = items.Key.FoodId,
                    RegistrationDatePersian = item.Key,
                    FoodName = items.Key.FoodName
                });
                sum += CookListDtos.Where(n => n.FoodId == items.Key.FoodId && n.RegistrationDatePersian == item.Key).Sum(n => n.Count);
                // Only inactive rows add to this amount. Their count is multiplied by the Fi of
                // the first row with this FoodId on any date. Example: two inactive rows with
                // counts 1 and 2 and an Fi of 50000 give 150000, which is formatted with N0 as
                // 150,000 in a culture that uses commas.
                sumpaied += CookListDtos.Where(n => n.FoodId == items.Key.FoodId && n.RegistrationDatePersian == item.Key && !n.IsActive).Sum(n => n.Count) * CookListDtos.Where(n => n.FoodId == items.Key.FoodId).FirstOrDefault().Fi;


            }
            Ordered.Add(new CookListDtoGroup(item.Key, "جمع : " + sum.ToString(), "مانده : " + (sumpaied).ToString("N0"), CookListDtodetail));
        }
        PaymentsListView.ItemsSource = Ordered;
        if (Ordered != null)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
        }
    }

    private void BtnSearch_Clicked(object sender, EventArgs e)
    {
        getCookBook();
    }

    private async void BtnDetail_Clicked(object sender, EventArgs e)
    {
        // The button's CommandParameter holds the date that FoodOrderList reads through
        // App.OrderDate, so it must be set before the push.
        App.OrderDate = (((ImageButton)sender).CommandParameter).ToString();
        
        await Navigation.PushAsync(new FoodOrderList(), false);

    }
}
