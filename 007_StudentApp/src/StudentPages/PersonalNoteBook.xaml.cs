/*
 * Shows the signed-in student's personal notes in a list and lets the student delete one after
 * confirming in a modal. Each time the page appears, the notes are fetched through
 * PersonalNoteBookController.GetAll, numbered and labelled, then bound to the list view. Delete
 * stores the chosen note id and subscribes to ModalPopping. When the confirmation modal closes,
 * the handler reads the answer, unsubscribes, calls GetAll with that id, shows the returned text
 * and reloads the list.
 */
using Newtonsoft.Json;
using StudentApp.RestController;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace StudentApp.StudentPages;

public partial class PersonalNoteBook : ContentPage
{
    public class PersonalNoteBookDto
    {
        public string RowNumber { get; set; }
        public int Id { get; set; }
        public string Title { get; set; }
        public string Body { get; set; }
        public string AlertDate { get; set; }
        public string RegistrationDatePersian { get; set; }
    }


    #region Property
    NewDisplayAlert MyModalPage = null;
    /// <summary>
    /// Set by BtnDelete_Clicked and read by HandleModalPopping; getPersonalNote passes 0 in the
    /// same argument position instead.
    /// </summary>
    int PersonalNoteID = 0;
    #endregion

    #region Constructor
    public PersonalNoteBook()
    {
        InitializeComponent();

        NavigationPage.SetHasNavigationBar(this, false);

        BackgroundColor = App.BackgroundColor;
        Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
        Shell.SetForegroundColor(this, App.ShellTitleColor);
        Shell.SetTitleColor(this, App.ShellTitleColor);
    }
    #endregion

    #region Methods
    protected override void OnAppearing()
    {
        base.OnAppearing();
        getPersonalNote();
    }

    public async void getPersonalNote()
    {
        PersonalNoteBookController CLS = new();
        // The response is a JSON string whose content is itself JSON, so it is decoded to a string
        // here and to the list below.
        var GetData = JsonConvert.DeserializeObject<string>(await CLS.GetAll(Convert.ToInt64(App.StudentId), null, null, null, 0));

        // On a null result the spinner stops and the list keeps whatever it last showed.
        if (GetData == null)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
            return;
        }
        var ListdataPersonalNoteBook = JsonConvert.DeserializeObject<List<PersonalNoteBookDto>>(GetData);
        List<PersonalNoteBookDto> lstModel = new();
        // Row numbers start at 1, so three notes are labelled "1.", "2." and "3.".
        int I = 1;
        foreach (var itemPersonalNoteBook in ListdataPersonalNoteBook)
        {
            lstModel.Add(new PersonalNoteBookDto
            {
                RowNumber = (I++).ToString() + ".",
                Id = itemPersonalNoteBook.Id,
                Title = itemPersonalNoteBook.Title,
                Body = itemPersonalNoteBook.Body,
                AlertDate = "تاریخ یادآوری:   " + itemPersonalNoteBook.AlertDate,
                RegistrationDatePersian = "تاریخ ثبت:   " + itemPersonalNoteBook.RegistrationDatePersian
            });
        }
        PersonalNoteListView.ItemsSource = lstModel.ToList();
        if (lstModel != null)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
        }
    }

    private async void BtnDelete_Clicked(object sender, EventArgs e)
    {
        Application.Current.ModalPopping += HandleModalPopping;
        MyModalPage = new NewDisplayAlert("حذف !", "آیا مطمئن هستید که می خواهید این یادداشت را حذف کنید؟", "بله", "خیر", null);
        await Navigation.PushModalAsync(MyModalPage);

        var btn = (ImageButton)sender;
        // CommandParameter must hold an integer string, or Convert.ToInt32 throws.
        PersonalNoteID = Convert.ToInt32(btn.CommandParameter.ToString());
    }

    private async void BtnNewNote_Clicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new NewPersonalNote());
    }

    private async void HandleModalPopping(object sender, ModalPoppingEventArgs e)
    {
        // Unsubscribing before the first await keeps later modals, such as the result alert, from
        // re-entering this handler.
        if (e.Modal == MyModalPage)
        {
            var CheckResult = MyModalPage.NewDisplayAlertReturnData;
            //has the modal page, set it back to null
            MyModalPage = null;

            //remove the modal popping event handler
            Application.Current.ModalPopping -= HandleModalPopping;

            // The answer is compared as the exact string "true"; any other value leaves the note
            // and the list unchanged.
            if (CheckResult == "true")
            {
                PersonalNoteBookController CLS = new();
                // GetAll returns a JSON-encoded string, which is shown as the message of the alert
                // below.
                var GetData = JsonConvert.DeserializeObject<string>(await CLS.GetAll(Convert.ToInt64(App.StudentId), null, null, null, PersonalNoteID));

                // Waits one second before showing the result, and another second before reloading
                // the list.
                await Task.Delay(1000);
                await Navigation.PushModalAsync(new NewDisplayAlert("حذف !", GetData, "OK", null,null));

                await Task.Delay(1000);
                getPersonalNote();
            }
        }
    }
    #endregion
}
