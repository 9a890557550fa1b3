/*
 * Teacher page for creating a personal note. The constructor applies the app's shared colours and
 * hides the navigation bar. The button handler checks that the title and body are filled in and
 * takes the alert date from the Persian date picker, or today's Persian date if none was picked.
 * It then sends the note to the controller and shows the server's reply in a modal alert.
 */
using System.Globalization;
using Microsoft.Maui.Platform;
using Microsoft.Maui.Controls.PlatformConfiguration;
using PersianDatePickerMAUI.Controls;
using Microcharts;
using SkiaSharp;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using StudentApp.RestController;




namespace StudentApp.TeacherPages;

public partial class NewPersonalNote : ContentPage
{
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
        PersonalNoteBookController obj = new PersonalNoteBookController();
        PersianCalendar pc = new PersianCalendar();
        string currentPersianDate;
        // The parts are zero-padded to four, two and two digits, so the string reads
        // year/month/day in the Persian calendar.
        int y = pc.GetYear(DateTime.Now), m = pc.GetMonth(DateTime.Now), d = pc.GetDayOfMonth(DateTime.Now);
        currentPersianDate = y.ToString("0000") + "/" + m.ToString("00") + "/" + d.ToString("00");

        string alterDate = AlterDate.PersianDate;
        // An empty picker value means no date was chosen, so the note's alert date falls back to
        // today.
        if (alterDate == "")
        {
            alterDate = currentPersianDate;
        }

        if (!string.IsNullOrEmpty(Title.Text))
        {
            if (!string.IsNullOrEmpty(Body.Text))
            {
               // The reply is a JSON-encoded string; once decoded, it becomes the message of the
               // alert below.
               string body = JsonConvert.DeserializeObject<string>(await obj.GetAll(App.TeacherId, Title.Text, Body.Text, alterDate, 0));

                await Task.Delay(1000);
                await Navigation.PushModalAsync(new NewDisplayAlert("یادداشت جدید !", body, "OK"));

                await Task.Delay(1000);
                // The fields are cleared only after a successful send, so text typed before a
                // failed check stays in place.
                Title.Text = "";
                Body.Text = "";
            }
            else
            {
                await Navigation.PushModalAsync(new NewDisplayAlert("یادداشت جدید !", "متن یادداشت نمی تواند خالی باشد.", "OK"));
            }

        }
        else
        {
            await Navigation.PushModalAsync(new NewDisplayAlert("یادداشت جدید !", "عنوان یادداشت نمی تواند خالی باشد.", "OK"));
        }

    }
    /// <summary>
    /// Shape of one note row, with every property held as a string.
    /// </summary>
    public class PersonalNoteBookDto
    {
        public string RowNumber { get; set; }
        public string Id { get; set; }
        public string Title { get; set; }
        public string Body { get; set; }
        public string AlertDate { get; set; }
        public string RegistrationDate { get; set; }
    }
}
