/*
 * Loads the current student's absence records into a list and lets the user report today's absence
 * or add a reason to a listed record. Each action opens a NewDisplayAlert modal and subscribes a
 * ModalPopping handler, which reads the modal's return data when it closes and then unsubscribes
 * itself. On confirmation the handler calls AbsentsBookController.GetAll with a different set of
 * arguments, shows the server's reply in a second modal and reloads the list. MyModalPage and ID
 * carry state from each click handler to its popping handler.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using StudentApp.DTO;
using StudentApp.RestController;

namespace StudentApp.StudentPages;

public partial class AbsentsBook : ContentPage
{
    /// <summary>
    /// Holds the modal being awaited, so the popping handlers can ignore any other modal that
    /// closes, such as the result alerts.
    /// </summary>
    private NewDisplayAlert MyModalPage;
    /// <summary>
    /// Record id taken from the tapped button and read later by HandleModalPopping2.
    /// </summary>
    int ID;
    public AbsentsBook()
    {
        InitializeComponent();
        NavigationPage.SetHasNavigationBar(this, false);
        this.BackgroundColor = App.BackgroundColor;
        Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
        Shell.SetForegroundColor(this, App.ShellTitleColor);
        Shell.SetTitleColor(this, App.ShellTitleColor);
        // Not awaited, so the constructor returns before the data arrives and the activity
        // indicator keeps running until the load finishes.
        getAbsents();
    }

    public async void getAbsents()
    {
        AbsentsBookController absentsBookController = new AbsentsBookController();
        // The response is a JSON string whose content is itself JSON, so it is decoded once here
        // and once more into the record list below.
        string result = JsonConvert.DeserializeObject<string>(await absentsBookController.GetAll(Convert.ToInt64(App.StudentId), 1, 0,null));

        // A null result or an empty list stops the indicator and shows the not-found title instead
        // of a list.
        if (result == null)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
            PageTitle.Text = "غیبتی یافت نشد, اعلام غیبت امروز";
            return;
        }
        List<absentsBook> books = JsonConvert.DeserializeObject<List<absentsBook>>(result);

        if(books.Count == 0)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
            PageTitle.Text = "غیبتی یافت نشد, اعلام غیبت امروز";
            return;
        }

        List<absentsBook> absents = new List<absentsBook>();
        int i = 1;
        // Builds display rows numbered "1.", "2.", and so on; an Absent value of "1" gets one
        // label and any other value gets the other.
        foreach (absentsBook book in books)
        {
            absents.Add(new absentsBook()
            {
                RowNumber = (i++).ToString() + ".",
                Id = book.Id,
                Absent = book.Absent == "1" ? "غایب" : "تاخیر",
                Reply = book.Reply,
                RegistrationDatePersian = book.RegistrationDatePersian,


            }); ;
        }

        AbsentsListView.ItemsSource = absents.ToList();

        if (absents != null)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
        }
    }

    private async void AbsentImage00_Clicked(object sender, EventArgs e)
    {
        // Subscribed before the push so the close of this modal is caught.
        Application.Current.ModalPopping += HandleModalPopping;

        MyModalPage = new NewDisplayAlert("اعلام غیبت !", $"اعلام غیبت  امروز دانش آموز ثبت می شود، در صورت تائید دلیل غیبت را ثبت کنید.", "تائید", "لغو", null);

        await Navigation.PushModalAsync(MyModalPage);
    }



    private async void HandleModalPopping(object sender, ModalPoppingEventArgs e)
    {

        // A result alert closing later fails this check, because MyModalPage is already null by
        // then.
        if (e.Modal == MyModalPage)
        {
            string result = MyModalPage.NewDisplayAlertReturnData;
            // Cleared before any await so no later modal can match it.
            MyModalPage = null;
            Application.Current.ModalPopping -= HandleModalPopping;
            // Only the literal "true" counts as confirmation; any other value just ends the
            // subscription.
            if (result == "true")
            {
                AbsentsBookController absentsBookController = new AbsentsBookController();
                string json = JsonConvert.DeserializeObject<string>(await absentsBookController.GetAll(Convert.ToInt64(App.StudentId), 3, 0, null));

                // Waits one second before showing the server's reply and one second more before
                // reloading the list.
                await Task.Delay(1000);
                await Navigation.PushModalAsync(new NewDisplayAlert("نتیجه !", json, "OK", null, null));
                await Task.Delay(1000);
                getAbsents();
            }
        }
    }

    private async void AbsentImage01_Clicked(object sender, EventArgs e)
    {
        ImageButton img = (ImageButton)sender;
        // CommandParameter must hold an integer string, or Convert throws here.
        ID = Convert.ToInt32(img.CommandParameter.ToString());

        Application.Current.ModalPopping += HandleModalPopping2;

        MyModalPage = new NewDisplayAlert("توضیح غیبت !", $"لطفا دلیل غیبت دانش آموز را وارد کنید", "تائید", "لغو", "Text");

        await Navigation.PushModalAsync(MyModalPage);
    }

    private async void HandleModalPopping2(object sender, ModalPoppingEventArgs e)
    {

        if (e.Modal == MyModalPage)
        {
            string result = MyModalPage.NewDisplayAlertReturnData;
            string reason = MyModalPage.NewDisplayAlertReturnTextBody;
            MyModalPage = null;
            Application.Current.ModalPopping -= HandleModalPopping2;
            if (result == "true")
            {
                // When the reason is null, a fixed error alert is shown and no request is sent; an
                // empty non-null string still goes through.
                if(reason != null)
                {
                    AbsentsBookController absentsBookController = new AbsentsBookController();
                    // Sends the stored record ID and the entered reason along with the student id.
                    string json = JsonConvert.DeserializeObject<string>(await absentsBookController.GetAll(Convert.ToInt64(App.StudentId), 2, ID, reason));

                    await Task.Delay(1000);
                    await Navigation.PushModalAsync(new NewDisplayAlert("نتیجه !", json, "OK", null, null));
                    await Task.Delay(1000);
                    getAbsents();
                }
                else
                {
                    await Task.Delay(1000);
                    await Navigation.PushModalAsync(new NewDisplayAlert("نتیجه !", $"متن توضیح نمی تواند خالی باشد.", "OK", null, null));
                    await Task.Delay(1000);
                }
              
            }
        }
    }
}
