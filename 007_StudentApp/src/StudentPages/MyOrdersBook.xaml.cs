/*
 * Shows the current student's food orders as a numbered list. The constructor styles the page and
 * starts getMyOrders without awaiting it. That method fetches the orders, hides the loading
 * indicator and shows a no-orders label when nothing comes back, and otherwise binds formatted
 * rows to the list. A row's change button leads, through App.OrderId, to the FoodOrderBook page.
 */
using Microsoft.Maui.Controls;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace StudentApp.StudentPages;

public partial class MyOrdersBook : ContentPage
{
    public MyOrdersBook()
    {
        InitializeComponent();

        NavigationPage.SetHasNavigationBar(this, false);


        this.BackgroundColor = App.BackgroundColor;

        Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
        Shell.SetForegroundColor(this, App.ShellTitleColor);
        Shell.SetTitleColor(this, App.ShellTitleColor);
      
        this.getMyOrders();
    }

    public async void getMyOrders()
    {
        var req = new RestController.FoodOrderBookController();

        var result = await req.GetAll(Convert.ToInt64(App.StudentId), 0, 0, 0, 3);

        // A null response is handled the same way as an empty list: the spinner stops and the
        // no-orders label is shown.
        if (result == null)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
            LabelOrderNo.IsVisible = true;
            return;
        }
        // The response is a JSON-encoded string whose content is itself a JSON array, so it is
        // deserialized twice.
        List<MyOrders> myOrdersItems = JsonConvert.DeserializeObject<List<MyOrders>>(JsonConvert.DeserializeObject<string>(result));

        if (myOrdersItems.Count == 0)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
            LabelOrderNo.IsVisible = true;
            return;
        }

        List<MyOrders> OrderItems = new List<MyOrders>();

        System.Globalization.PersianCalendar pc = new System.Globalization.PersianCalendar();
        var date = Convert.ToDateTime(DateTime.Now);
        var Year = pc.GetYear(date);
        var Month = pc.GetMonth(date);
        var Day = pc.GetDayOfMonth(date);
        // The Persian date is zero-padded to yyyy/MM/dd, so month 2 becomes "02"; item.Date must
        // use this exact text to match below.
        string GetDate = Year.ToString("0000") + "/" + Month.ToString("00") + "/" + Day.ToString("00");


        int rowNumber = 1;
        foreach (var item in myOrdersItems)
        {
            // IsActive is rebuilt as display text, for example Fi 12000 and Count 3 give "36,000 "
            // plus the old value. ButtonChang is set only for orders dated today.
            OrderItems.Add(new MyOrders { RowNumber = rowNumber++.ToString() + ".", Id = item.Id, Title = item.Title, Count = item.Count, Date = item.Date, IsActive = string.Format("{0:N0}", item.Fi * item.Count) + " " + item.IsActive, ButtonChang = GetDate == item.Date ? GetDate : null });

        }
        PollingDoListView.ItemsSource = OrderItems.ToList();

        if (OrderItems != null)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
        }

    }

    async void BtnChange_Clicked(object sender, EventArgs e)
    {
        App.OrderId = Convert.ToInt32(((Button)sender).CommandParameter.ToString());

        // Popping before pushing makes FoodOrderBook replace this list, not stack above it.
        await Navigation.PopAsync();
        await Navigation.PushAsync(new FoodOrderBook());
    }

    public class MyOrders
    {
        public string RowNumber { get; set; }
        public int Id { get; set; }
        public string Title { get; set; }
        public int Fi { get; set; }
        public int Count { get; set; }
        public string IsActive { get; set; }
        public string Date { get; set; }
        public string ButtonChang { get; set; }
    }

}
