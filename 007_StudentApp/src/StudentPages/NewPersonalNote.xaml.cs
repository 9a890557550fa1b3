/*
 * Creates a personal note for the current student. The button handler fills an empty alert date
 * with today's Persian date. It rejects an empty title or body with an alert before any request is
 * made. Otherwise it sends the note through PersonalNoteBookController, shows the reply and clears
 * the inputs.
 */
using Microsoft.Maui.Controls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PersianDatePickerMAUI;
using StudentApp.RestController;
using System.Globalization;

namespace StudentApp.StudentPages;

public partial class NewPersonalNote : ContentPage
{
    /// <summary>
    /// Every field, including the dates and the row number, is carried as a string.
    /// </summary>
    public class PersonalNoteBookDto
    {
        public String RowNumber { get; set; }
        public String Id { get; set; }
        public String Title { get; set; }
        public String Body { get; set; }
        public String AlertDate { get; set; }
        public String RegistrationDate { get; set; }
    }
    public NewPersonalNote()
    {
        InitializeComponent();
        NavigationPage.SetHasNavigationBar(this, false);

        this.BackgroundColor = App.BackgroundColor;
        Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
        Shell.SetForegroundColor(this, App.ShellTitleColor);
        Shell.SetTitleColor(this, App.ShellTitleColor);
    }
    private async void BtnNewNote_Clicked(object sender, EventArgs e)
    {
        PersonalNoteBookController MyController = new PersonalNoteBookController();
        PersianCalendar pc = new PersianCalendar();

        int year = pc.GetYear(DateTime.Now);
        int month = pc.GetMonth(DateTime.Now);
        int day = pc.GetDayOfMonth(DateTime.Now);
        // Year, month and day are zero-padded into year/month/day; Persian year 1402, month 7, day
        // 5 gives "1402/07/05".
        string PersianNow = year.ToString("0000") + "/" + month.ToString("00") + "/" + day.ToString("00");

        var AlertDate = AlterDate.PersianDate;
        // Only an empty string from the picker triggers the default; a null value is passed on
        // unchanged.
        if (AlertDate == "")
        {
            AlertDate = PersianNow;
        }
        var title = Title.Text;
        if (string.IsNullOrEmpty(title))
        {
            await Navigation.PushModalAsync(new NewDisplayAlert("یادداشت جدید !", "عنوان یادداشت نمی تواند خالی باشد.", "OK"));
            return;
        }

        var body = Body.Text;
        if (string.IsNullOrEmpty(body))
        {
            await Navigation.PushModalAsync(new NewDisplayAlert("یادداشت جدید !", "متن یادداشت نمی تواند خالی باشد.", "OK"));
            return;
        }
        // The reply is deserialized as one JSON string and used directly as the alert text.
        string json = JsonConvert.DeserializeObject<string>(await MyController.GetAll(Convert.ToInt64(App.StudentId), Title.Text, Body.Text, AlertDate, 0));
        await Task.Delay(1000);
        await Navigation.PushModalAsync(new NewDisplayAlert("یادداشت جدید !", json, "OK"));
        await Task.Delay(1000);

        // The fields are cleared after the reply alert whatever its text, so they are also emptied
        // when the server reports a failure.
        Title.Text = "";
        Body.Text = "";
    }

}
