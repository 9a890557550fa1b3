/*
 * Shows a teacher's personal notes in a list and lets the teacher add or delete notes. Each time
 * the page appears, getPersonalNote fetches the notes for App.TeacherId, numbers them and binds
 * them to PersonalNoteListView. Deleting takes two steps. The delete button opens a confirmation
 * modal and records the note id. A ModalPopping handler then reads the modal's answer when it
 * closes, sends the request with that id, shows the reply and reloads the list. MyModalPage and
 * PersonalNoteID carry state between those two steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Maui.Controls;
using System.Threading.Tasks;
using StudentApp.RestController;
using Newtonsoft.Json;

namespace StudentApp.TeacherPages;

public partial class PersonalNoteBook : ContentPage
{

    /// <summary>
    /// Confirmation modal that is currently open; the popping handler compares against it so other
    /// modals closing are ignored.
    /// </summary>
    NewDisplayAlert? MyModalPage;
    /// <summary>
    /// Id of the note picked for deletion, set by the delete button and read by HandleModalPopping.
    /// </summary>
    int PersonalNoteID = 0;

    public PersonalNoteBook()
    {
        InitializeComponent();
        NavigationPage.SetHasNavigationBar(this, false);

        this.BackgroundColor = App.BackgroundColor;
        Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
        Shell.SetForegroundColor(this, App.ShellTitleColor);
        Shell.SetTitleColor(this, App.ShellTitleColor);
    }
    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Reloads on every appearance, so a note added on NewPersonalNote shows up when the user
        // returns to this page.
        getPersonalNote();
    }

    public class PersonalNoteBookDto
    {
        public string RowNumber { get; set; }
        public int Id { get; set; }
        public string? Title { get; set; }
        public string? Body { get; set; }
        public string? AlertDate { get; set; }
        public string? RegistrationDatePersian { get; set; }
    }

    public async void getPersonalNote()
    {
        PersonalNoteBookController _PersonalNoteRest = new PersonalNoteBookController();

        var response = await _PersonalNoteRest.GetAll(App.TeacherId, null, null, null, 0);

        // The response is a JSON-encoded string whose content is itself JSON, so it is decoded
        // twice; a null outer value stops here with the spinner hidden.
        string? json = JsonConvert.DeserializeObject<string>(response);
        if (json == null)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
            return;
        }
        List<PersonalNoteBookDto> PersonalNoteBook = JsonConvert.DeserializeObject<List<PersonalNoteBookDto>>(json);
        List<PersonalNoteBookDto> PersonalNoteBookDto = new List<PersonalNoteBookDto>();
        // Numbering starts at 1, so the third note gets the row label "3.".
        int rowcount = 1;
        foreach (var item in PersonalNoteBook)
        {
            PersonalNoteBookDto.Add(new PersonalNoteBookDto()
            {
                RowNumber = (rowcount++) + ".",
                Id = item.Id,
                Title = item.Title,
                Body = item.Body,
                AlertDate = "تاریخ یادآوری:   " + item.AlertDate,
                RegistrationDatePersian = "تاریخ ثبت:   " + item.RegistrationDatePersian
            });
        }
        PersonalNoteListView.ItemsSource = PersonalNoteBookDto.ToList();
        if (PersonalNoteBookDto != null)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
        }
    }

    private async void BtnDelete_Clicked(object sender, EventArgs e)
    {
        // Subscribed before the modal opens so its closing is caught; the handler unsubscribes
        // itself once it sees this modal close.
        Application.Current.ModalPopping += HandleModalPopping;
        MyModalPage = new NewDisplayAlert("حذف !", "آیا مطمئن هستید که می خواهید این یادداشت را حذف کنید؟", "بله", "خیر");
        await Navigation.PushModalAsync(MyModalPage);
        ImageButton b = (ImageButton)sender;
        PersonalNoteID = Convert.ToInt32(b.CommandParameter.ToString());
    }

    private async void BtnNewNote_Clicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new NewPersonalNote());
    }
    
    private async void HandleModalPopping(object sender, ModalPoppingEventArgs e)
    {
        if (e.Modal == MyModalPage)
        {
            string returnvalue = MyModalPage.NewDisplayAlertReturnData;
            MyModalPage = null;
            Application.Current.ModalPopping -= HandleModalPopping;

            if (returnvalue == "true")
            {
                PersonalNoteBookController _PersonalNoteRest = new PersonalNoteBookController();
                // The same GetAll call that loads notes with 0 as the last argument is given the
                // chosen note id here, and the text it returns is shown in the follow-up alert.
                string? json = JsonConvert.DeserializeObject<string>(await _PersonalNoteRest.GetAll(App.TeacherId, null, null, null, PersonalNoteID));
                await Task.Delay(1000);
                await Navigation.PushModalAsync(new NewDisplayAlert("حذف !", json, "OK"));
                await Task.Delay(1000);
                getPersonalNote();
            }
        }
    }
}
