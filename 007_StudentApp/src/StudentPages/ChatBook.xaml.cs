/*
 * Loads the student's message book from ChatBookController, fills the TeachersList picker with the
 * distinct receiver names and shows the picked receiver's messages, numbered, in ChatBookListView.
 * getChatBook runs on every appearance, caches the full result in MessageSearchItem and restores
 * selectedIndex, while the picker handler filters that cache without another request. Deleting
 * takes two steps: the delete button stores ChatBookID and subscribes to ModalPopping before
 * pushing a confirmation modal, and the handler reads the answer, unsubscribes and sends the id
 * through GetAll. Attachment buttons open their URL with the launcher or the browser.
 */
using Microcharts;
using Microcharts.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls.Compatibility;
using Microsoft.Maui.Graphics;
using Newtonsoft.Json;
using SkiaSharp;
using StudentApp.RestController;
using System.Collections.Generic;

namespace StudentApp.StudentPages;

public partial class ChatBook : ContentPage
{
    /// <summary>
    /// Confirmation modal being awaited; HandleModalPopping compares each popped modal with it and
    /// clears it once answered.
    /// </summary>
    NewDisplayAlert MyModalPage;
    /// <summary>
    /// Id of the message chosen for deletion, set from the button's CommandParameter and used after
    /// the confirmation closes.
    /// </summary>
    int ChatBookID;
    /// <summary>
    /// Full unfiltered result of the last load, which the picker handler filters on each selection.
    /// </summary>
    List<MessageBook> MessageSearchItem;
    /// <summary>
    /// Picker position kept across reloads and updated only when the user picks a receiver.
    /// </summary>
    int selectedIndex = 0;
    public ChatBook()
    {
        InitializeComponent();
        NavigationPage.SetHasNavigationBar(this, false);
        BackgroundColor = App.BackgroundColor;
        Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
        Shell.SetForegroundColor(this, App.ShellTitleColor);
        Shell.SetTitleColor(this, App.ShellTitleColor);
    }
    protected override void OnAppearing()
    {
        base.OnAppearing();
        getChatBook();
    }
    public async void getChatBook()
    {
        ChatBookController cqc = new ChatBookController();
        // The response is JSON-encoded twice: this pass yields a string that itself holds the JSON
        // array decoded below.
        var GetChatBookResult = JsonConvert.DeserializeObject<string>(await cqc.GetAll(Convert.ToInt64(App.StudentId), 0, null, 0));
        if (GetChatBookResult is null)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
            return;
        }
        var GetChatBookresult = JsonConvert.DeserializeObject<List<MessageBook>>(GetChatBookResult);
        if (GetChatBookresult.Count == 0)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
            return;
        }
        // GroupBy keeps first-appearance order, so receivers A, B, A give the picker items A, B.
        TeachersList.ItemsSource =
                    GetChatBookresult
                          .GroupBy(n => n.ReceiverName)
                          .Select(n => n.Key)
                          .ToList();
        MessageSearchItem = GetChatBookresult.ToList();
        // selectedIndex survives reloads, so coming back to the page shows the teacher last
        // picked. If a reload returns fewer teachers than that index, the first teacher is shown.
        if (selectedIndex >= TeachersList.Items.Count)
            selectedIndex = 0;
        TeachersList.Title = TeachersList.Items[selectedIndex];
        // Contains matches substrings, so a picked name also matches any longer receiver name that
        // includes it.
        var SearchChatBook = GetChatBookresult.Where(x => x.ReceiverName.Contains(TeachersList.Items[selectedIndex])).ToList();

        // Rows are relabelled "1.", "2.", and so on in filtered order; ReceiverId, CreatorUserId
        // and IsActive are not copied.
        var model = new List<MessageBook>();
        int Num = 1;
        foreach (var item in SearchChatBook)
        {
            model.Add(new MessageBook()
            {
                Id = item.Id,
                RowNumber = (Num++).ToString() + ".",
                Title = item.Title,
                Message = item.Message,
                Visit = item.Visit,
                Url = item.Url,
                ReceiverName = item.ReceiverName,
                RegistrationDate = item.RegistrationDate,
            });
        }
        ChatBookListView.ItemsSource = model.ToList();
        if (model != null)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
        }        
    }
    /// <summary>
    /// Shape of one message as deserialized from the server, also reused as the list row with
    /// RowNumber filled locally.
    /// </summary>
    public class MessageBook
    {
        public string RowNumber { get; set; }
        public int Id { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        public long ReceiverId { get; set; }
        public string ReceiverName { get; set; }
        public long CreatorUserId { get; set; }
        public bool Visit { get; set; }
        public bool IsActive { get; set; }
        public string Url { get; set; }
        public string RegistrationDate { get; set; }
    }
    private async void NewMessage_Clicked(System.Object sender, System.EventArgs e)
    {
        await Navigation.PushAsync(new Teachers());
    }
    private async void BtnAttachedFile_Clicked(object sender, EventArgs e)
    {
        var btn = (ImageButton)sender;
        var url = btn.CommandParameter.ToString();
        try
        {
            // Case-insensitive substring test anywhere in the URL, so "report.docx" matches
            // through "doc"; other URLs go to the browser.
            if (url.ToLower().Contains("pdf") || url.ToLower().Contains("xls") || url.ToLower().Contains("ppt") || url.ToLower().Contains("doc"))
            {
                await Launcher.OpenAsync(url);
            }
            else
            {
                await Browser.Default.OpenAsync(url);
            }
        }
        catch (Exception)
        {
            // A failure from either opener ends here and shows an error modal instead.
            await Navigation.PushModalAsync(new NewDisplayAlert("باز کردن فایل !", "مشکلی در باز کردن فایل پیوست شده به وجود آمد، لطفا دوباره تلاش کنید.", "OK"));
        }
    }
    private async void BtnDelete_Clicked(object sender, EventArgs e)
    {
        var btn = (ImageButton)sender;
        ChatBookID = Convert.ToInt32(btn.CommandParameter.ToString());
        // Subscribing before the push ensures the confirmation's pop is seen; the handler removes
        // itself once that modal closes.
        Application.Current.ModalPopping += HandleModalPopping;
        MyModalPage = new NewDisplayAlert("حذف پیام !", "آیا مطمئن هستید که می خواهید این پیام را حذف کنید؟", "بله", "خیر");
        await Navigation.PushModalAsync(MyModalPage);
    }
    async void HandleModalPopping(object sender, ModalPoppingEventArgs e)
    {
        // Pops of other modals are ignored and the subscription stays in place.
        if (e.Modal == MyModalPage)
        {
            // Only the exact string "true" counts as confirmation; any other value leaves the
            // message untouched.
            var result = MyModalPage.NewDisplayAlertReturnData;
            MyModalPage = null;
            Application.Current.ModalPopping -= HandleModalPopping;
            if (result == "true")
            {
                ChatBookController cqc = new ChatBookController();
                // Same GetAll call as loading, but with ChatBookID as the last argument; the
                // returned string becomes the alert's message text.
                var GetChatBookResult = JsonConvert.DeserializeObject<string>(await cqc.GetAll(Convert.ToInt64(App.StudentId), 0, null, ChatBookID));
                await Task.Delay(1000);
                await Navigation.PushModalAsync(new NewDisplayAlert("حذف !", GetChatBookResult, "OK"));
                await Task.Delay(1000);
            }
        }
    }
    private async void TeachersList_SelectedIndexChanged(object sender, EventArgs e)
    {
        activityIndicator.IsRunning = true;
        activityIndicator.IsVisible = true;
        ChatBookListView.ItemsSource = null;
        // A short pause lets the cleared list and spinner render before filtering.
        await Task.Delay(100);
        // An index of -1 means nothing is picked, so the list stays cleared.
        if (TeachersList.SelectedIndex != -1)
        {
            // Stored so the next getChatBook reload reopens this receiver.
            selectedIndex = TeachersList.SelectedIndex;
            var SearchChatBook = MessageSearchItem.Where(x => x.ReceiverName.Contains(TeachersList.Items[TeachersList.SelectedIndex])).ToList();

            var model = new List<MessageBook>();
            int Num = 1;
            foreach (var item in SearchChatBook)
            {
                model.Add(new MessageBook()
                {
                    Id = item.Id,
                    RowNumber = (Num++).ToString() + ".",
                    Title = item.Title,
                    Message = item.Message,
                    Visit = item.Visit,
                    Url = item.Url,
                    ReceiverName = item.ReceiverName,
                    RegistrationDate = item.RegistrationDate,
                });
            }
            ChatBookListView.ItemsSource = model.ToList();
        }

        if (ChatBookListView != null)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
        }
    }
}
