/*
 * Loads a student's food orders from the cook REST controller, keeps only the rows for
 * App.OrderDate, and shows them in PaymentsListView grouped by food. The constructor applies
 * colors and then starts getCookBook without awaiting it. The method hides the activity indicator
 * on each early exit and at the end. Each CookListDtoGroup carries a food's header texts plus its
 * numbered rows.
 */
using Microsoft.Maui.Controls;

namespace StudentApp.CookPages;

public partial class FoodOrderList : ContentPage
{
    /// <summary>
    /// One order row as deserialized from the service; the page also reuses it for display rows,
    /// where StudentName holds a combined level, class and name label.
    /// </summary>
    public class CookListDto
    {
        public string RowNumber { get; set; }
        public int Count { get; set; }
        public int LevelId { get; set; }
        public int ClassId { get; set; }
        public string LevelDescription { get; set; }
        public string ClassDescription { get; set; }
        public string StudentName { get; set; }
        public int FoodId { get; set; }
        public string FoodName { get; set; }
        public string RegistrationDatePersian { get; set; }
        public bool IsActive { get; set; }

        public int Fi { get; set; }
    }

    /// <summary>
    /// A list-view group: the list itself holds the rows, and the three strings are the header
    /// texts.
    /// </summary>
    public class CookListDtoGroup : List<CookListDto>
    {
        public string RegistrationDatePersian { get; set; }
        public string SumText { get; set; }
        public string NotPay { get; set; }

        public CookListDtoGroup(string RegistrationDatePersian2, string SumText2,  string NotPay2,
            List<CookListDto> CookListDtos) : base(CookListDtos)
        {
            RegistrationDatePersian = RegistrationDatePersian2;
            SumText = SumText2;
            NotPay = NotPay2;
        }
    }
    public FoodOrderList()
	{
		InitializeComponent();
		NavigationPage.SetHasNavigationBar(this, false);
        BackgroundColor = App.BackgroundColor;
        Shell.SetBackgroundColor(this, App.ShellBackgroundColor);

        Shell.SetForegroundColor(this, App.ShellTitleColor);
        Shell.SetTitleColor(this, App.ShellTitleColor);

        // This is async void, so the constructor returns before any data arrives.
        getCookBook();


    }

    public async void getCookBook()
    {
        RestControllerCook.CookController CookController = new RestControllerCook.CookController();
        var CookListText =
            await CookController.GetAll(Convert.ToInt64( App.StudentId));

        if (CookListText == null)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
            return;
        }

        // The response is a JSON-encoded string, so it is unwrapped to the inner JSON text first
        // and that text is parsed into the list below.
        var result = Newtonsoft.Json.JsonConvert.DeserializeObject<string>(CookListText);

        if (result == null)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
            return;
        }

        List<CookListDto> CookListDtos = Newtonsoft.Json.JsonConvert.DeserializeObject<List<CookListDto>>(
            result);

        // This count is checked before the date filter, so if every row has another date the page
        // still continues and binds an empty list.
        if (CookListDtos.Count == 0)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
            return;
        }

        lblTitle.Text = "لیست سفارش های تاریخ : " + App.OrderDate;


        List<CookListDtoGroup> myCookListDto = new List<CookListDtoGroup>();
        CookListDtos = CookListDtos.Where(n => n.RegistrationDatePersian == App.OrderDate).ToList();

          
        var GroupCookListDtos = CookListDtos.GroupBy(n => n.FoodId).ToList();

        foreach (var itemGroup in GroupCookListDtos)
        {
            var counter = 1;
            var SumCount = 0;
            var NotPay = 0;
            List<CookListDto> myCookListDtoItems = new List<CookListDto>();



            // Rows are numbered from 1 within each food and sorted by level, class and then
            // student name. The fixed words are removed from the level and class descriptions.
            // IsActive is stored inverted on the display row.
            foreach (var item in CookListDtos.Where(n=>n.FoodId == itemGroup.Key  ).OrderBy(n => n.FoodName).ThenBy(n=>n.LevelId).ThenBy(n=>n.ClassId).ThenBy(n=>n.StudentName))
            {
                myCookListDtoItems.Add(new CookListDto()
                {
                    RowNumber = (counter++) + ".",
                    Count = item.Count,
                    StudentName = item.LevelDescription.Replace("پایه","") + " " +item.ClassDescription.Replace("کلاس","")  + " : " + item.StudentName,
                    RegistrationDatePersian = item.RegistrationDatePersian,
                    FoodName = item.FoodName,
                    IsActive = !item.IsActive,
                });
            }

            SumCount += CookListDtos.Where(n => n.FoodId == itemGroup.Key).Sum(n => n.Count);
            // The remaining amount is the summed Count of rows whose IsActive is false, times Fi
            // of the food's first row. For example, unpaid counts 2 and 1 with Fi 50000 give
            // 150000, which N0 formats with group separators.
            NotPay += CookListDtos.Where(n => n.FoodId == itemGroup.Key && !n.IsActive)
                .Sum(n => n.Count) * CookListDtos.FirstOrDefault(n=>n.FoodId == itemGroup.Key).Fi;


            
            // The group's RegistrationDatePersian receives the food name, which serves as the
            // group header.
            myCookListDto.Add(new CookListDtoGroup(CookListDtos.FirstOrDefault(n => n.FoodId == itemGroup.Key).FoodName,
                "جمع سفارش: " +SumCount.ToString(),
                "مانده : " + NotPay.ToString("N0"),
                myCookListDtoItems));
        }



        PaymentsListView.ItemsSource = myCookListDto;



        // myCookListDto is never null here, so the indicator is always hidden at this point.
        if (myCookListDto != null)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
        }
    }

    
}
