/*
 * Shows the logged-in student's teachers as a numbered list and lets the student message one of
 * them. The constructor starts getTeachers, which binds the list and hides the spinner. A row's
 * button saves that teacher's id and opens a text dialog; HandleModalPopping reads its answer as
 * it closes, sends the text through the chat controller and shows the server's reply.
 */
using Microsoft.Maui.Controls;
using Newtonsoft.Json;
using StudentApp.RestController;

namespace StudentApp.StudentPages;

public partial class Teachers : ContentPage
{
	#region MyDeclare
    private NewDisplayAlert MyModalPage;
    /// <summary>
    /// Teacher id taken from the tapped button's CommandParameter, held until the dialog closes.
    /// </summary>
    string TeacherId;
    public class TeachersDto
    {
        public string RowNumber { get; set; }
        public long Id { get; set; }
        public string FullName { get; set; }
    }
    #endregion
    #region MyMethods
    public Teachers()
	{
		InitializeComponent();

        NavigationPage.SetHasNavigationBar(this, false);
        this.BackgroundColor = App.BackgroundColor;

        Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
        Shell.SetForegroundColor(this, App.ShellTitleColor);
        Shell.SetTitleColor(this, App.ShellTitleColor);

        // Not awaited (async void), so the page shows first and the list fills in when the request
        // completes.
        getTeachers();
	}
    //----------
    public async void getTeachers()
    {
			TeachersController cContent = new TeachersController();

			string ff =await cContent.GetAll(Convert.ToInt64(App.StudentId));
            if (ff == null)
            {
                activityIndicator.IsRunning = false;
                activityIndicator.IsVisible = false;
                return;
            }
            // The body is a JSON string whose value is itself JSON, so it is deserialized twice:
            // to the inner text, then to the list.
            string xx=JsonConvert.DeserializeObject<string>(ff);

            var r = JsonConvert.DeserializeObject<List<TeachersDto>>(xx);
            if (r.Count == 0)
            {
                activityIndicator.IsRunning = false;
                activityIndicator.IsVisible = false;
                return;
            }
            var List2 = new List<TeachersDto>();

            int v = 1;
            foreach (var item in r)
            {
                // Rows are numbered from 1 in response order, so the third teacher gets RowNumber
                // "3.".
                List2.Add(new TeachersDto { RowNumber = v++ + ".", Id = item.Id,FullName=item.FullName });
            }
            TeachersListView.ItemsSource = List2.ToList();
            if (List2 != null)
            {
                activityIndicator.IsRunning = false;
                activityIndicator.IsVisible = false;
            }
    }
    //------------------
    async void BtnAdd_Clicked(object sender, EventArgs e)
    {
        var s = (ImageButton)sender;
        TeacherId = s.CommandParameter.ToString();
        Application.Current.ModalPopping += HandleModalPopping;
        MyModalPage = new NewDisplayAlert("ارسال پیام !", "متن پیام را وارد کنید:", "ارسال", "لغو", "text");
        await Navigation.PushModalAsync(MyModalPage);
    }
    //------------------
    async void HandleModalPopping(object sender, ModalPoppingEventArgs e)
    {
        // ModalPopping is app-wide and also fires for the result alerts this page pushes, so only
        // the dialog opened here is handled.
        if (e.Modal == MyModalPage)
        {
            string r = MyModalPage.NewDisplayAlertReturnData;
            string txt = MyModalPage.NewDisplayAlertReturnTextBody;

            MyModalPage = null;
            // Pairs with the subscription in BtnAdd_Clicked, so each tap's handler serves one
            // dialog only.
            Application.Current.ModalPopping -= HandleModalPopping;
            if (r == "true")
            {
                // Null or empty text never reaches the server; either case only pushes an alert.
                if (txt != null)
                {
                    if (txt.Length == 0)
                    {
                        await Task.Delay(1000);
                        await Navigation.PushModalAsync(new NewDisplayAlert("نتیجه !", "متن پیام نمی تواند خالی باشد", "OK", null));
                        await Task.Delay(1000);
                        return;
                    }
                    ChatBookController cChatBookController = new ChatBookController();

                    // Sends student id, saved teacher id and text; the reply is again a JSON
                    // string, whose value becomes the alert message.
                    string ff = await cChatBookController.GetAll(Convert.ToInt64(App.StudentId), Convert.ToInt64(TeacherId), txt);

                    var ss = JsonConvert.DeserializeObject<string>(ff);

                    await Task.Delay(1000);
                    await Navigation.PushModalAsync(new NewDisplayAlert("نتیجه !", ss, "OK", null));
                    await Task.Delay(1000);
                }
                else
                {
                    await Task.Delay(1000);
                    await Navigation.PushModalAsync(new NewDisplayAlert("نتیجه !", "متن پیام نمی تواند خالی باشد", "OK", null));
                    await Task.Delay(1000);
                }
            }
        }
    }
    #endregion
}
