/*
 * Shows the student's orderable foods in a list and lets them place or change an order for one
 * item. The constructor starts an unawaited load that fetches the list, numbers and formats each
 * row, and binds it. A row's save button stores the chosen food id and count in fields and opens a
 * confirmation modal. An app-wide modal-popping handler reads the answer, sends the order with
 * those fields, and then resets App.OrderId to 0.
 */
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Newtonsoft.Json;
using StudentApp.RestController;
using StudentApp.StudentPages;

namespace StudentApp.StudentPages;

public partial class FoodOrderBook : ContentPage
{
    private NewDisplayAlert MyModalPage;
    private int foodListsId;
    private int Count;

    public FoodOrderBook()
    {
        InitializeComponent();
        NavigationPage.SetHasNavigationBar(this, false);
        this.BackgroundColor = App.BackgroundColor;
        Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
        Shell.SetForegroundColor(this, App.ShellTitleColor);
        Shell.SetTitleColor(this, App.ShellTitleColor);
        // Runs without being awaited, so the page appears while the list is still loading.
        getFoodOrder();
    }
    public async void getFoodOrder()
    {
        var rc = new FoodOrderBookController();
        // Zeros for order, food and count make this a plain list request rather than an order.
        string result = await rc.GetAll(Convert.ToInt64(App.StudentId), 0, 0, 0, 0);
        if (result == null)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible= false;
            LabelFoodNo.IsVisible= true;

            return;
        }
        // The reply is JSON holding a JSON string, so it is decoded twice; a null inner string
        // becomes an empty list.
        var result2 = JsonConvert.DeserializeObject<string>(result);
        var FoodLists = JsonConvert.DeserializeObject<List<FoodLists>>(result2 ?? "[]");
        if (FoodLists.Count == 0)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
            LabelFoodNo.IsVisible = true;

            return;
        }
        int no = 1;
        List<FoodLists> newList = new List<FoodLists>();
        foreach (var item in FoodLists)
        {
            // Rebuilds each row for display: numbers run "1.", "2." and so on. A price of "0"
            // becomes null. Other prices and stock are formatted with group separators, so "12000"
            // becomes "12,000" under a comma culture.
            newList.Add(new FoodLists
            {
                RowNumber = (no++).ToString() + ".",
                Id = item.Id,
                Title = item.Title,
                Description = item.Description,
                Count = item.Count,
                Fi = (item.Fi == "0") ? null : "قیمت: " + string.Format("{0:N0}", Convert.ToInt32(item.Fi)),
                balance = "موجود: " + string.Format("{0:N0}", Convert.ToInt32(item.balance)),
            });

        }
        FoodOrderListView.ItemsSource = newList.ToList();
        if (newList != null)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
        }

    }

    private async void BtnSave_Clicked(object sender, EventArgs e)
    {
        var btn = (Button)sender;
        // The button's CommandParameter is the row it belongs to.
        var foodLists = (FoodLists)btn.CommandParameter;
        this.foodListsId = foodLists.Id;
        // The quantity is whatever number remains in the button text once its fixed words are
        // removed; non-numeric text makes Convert throw.
        this.Count = Convert.ToInt32(btn.Text.Replace("ثبت سفارش", "").Replace("عدد", "").Trim());

        // Zero means no current order, so a new one is proposed; otherwise the selected order is
        // changed.
        if (App.OrderId == 0)
        {
            Application.Current.ModalPopping += HandleModalPopping;
            MyModalPage = new NewDisplayAlert("تائید !", "آیا می خواهید سفارش جدید ثبت شود؟", "بله", "خیر");

            await Navigation.PushModalAsync(MyModalPage);

        }
        else
        {
            Application.Current.ModalPopping += HandleModalPopping;
            MyModalPage = new NewDisplayAlert("تائید !", "آیا می خواهید سفارش انتخاب شده تغییر یابد؟", "بله", "خیر");
            await Navigation.PushModalAsync(MyModalPage);
        }

    }
    private async void HandleModalPopping(object? sender, ModalPoppingEventArgs e)
    {
        // ModalPopping fires for every modal in the app, so only our confirmation is handled. The
        // handler is removed at once, which leaves one subscription per click.
        if (e.Modal == MyModalPage)
        {
            string result = MyModalPage.NewDisplayAlertReturnData;
            MyModalPage = null;
            Application.Current.ModalPopping -= HandleModalPopping;

            if (result == "true")
            {
                var rc = new FoodOrderBookController();
                // Sends the order using the id and count saved by the click; the reply is decoded
                // twice into a message string.
                var result2 = JsonConvert.DeserializeObject<string>(await rc.GetAll(Convert.ToInt64(App.StudentId), App.OrderId, this.foodListsId, this.Count, 0));

                await Task.Delay(1000);
                await Navigation.PushModalAsync(new NewDisplayAlert("نتیجه !", result2, "OK"));
                await Task.Delay(1000);

                if (App.OrderId != 0)
                {
                    // Later saves start a new order.
                    App.OrderId = 0;
                }

            }
        }

    }
    private async void MyOrders_Clicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new MyOrdersBook());
    }

    /// <summary>
    /// Display row; Fi and balance hold formatted text, not numbers.
    /// </summary>
    public class FoodLists
    {
        public string RowNumber { get; set; }
        public int Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public int Count { get; set; }
        public string Fi { get; set; }
        public string balance { get; set; }
    }
}
