/*
 * Shows one student's grades for the current class course on a teacher's page, and lets the
 * teacher delete or change a single grade. The constructor styles the page and starts loading the
 * list, which fetches every grade row from the grades controller, keeps the selected student's
 * rows and adds a status label to each. Delete and update use the same pattern: a click handler
 * subscribes to ModalPopping and pushes a confirmation modal, and the matching handler reacts when
 * that modal closes. A grade request is then sent, its reply is shown, and the list is reloaded.
 * The modal and the chosen grade id are kept in fields between the click and the handler.
 */
using Microcharts;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using StudentApp.RestControllerTeacher;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Application = Microsoft.Maui.Controls.Application;
using Color = System.Drawing.Color;

namespace StudentApp.TeacherPages;

public partial class GradesDetails : ContentPage
{
    /// <summary>
    /// The confirmation modal that is open now; the handlers compare popping modals against it and
    /// set it to null once handled.
    /// </summary>
    NewDisplayAlert MyModalPage;
    /// <summary>
    /// Id of the grade picked by the last delete or update click, read from the button's
    /// CommandParameter and reset to 0 after the request.
    /// </summary>
    int GradeId;

    /// <summary>
    /// One grade row as returned by the grades service, and also the row type bound to the list;
    /// only some properties are filled for display.
    /// </summary>
    public class StudentClassDto
    {
        public string RowNumber { get; set; }
        public long Id { get; set; }
        public string StudentId { get; set; }
        public string StudentFullName { get; set; }
        public decimal Grade { get; set; }
        public string GradeDescription { get; set; }
        public string GradeDate { get; set; }
        public string CourseName { get; set; }
        public int CourseId { get; set; }

        public string GradeTypeDescription { get; set; }

        public string GradeStatus { get; set; }

    }

    /// <summary>
    /// getGradesList is async void, so the constructor does not wait for it and the page appears
    /// while the spinner runs.
    /// </summary>
    public GradesDetails()
    {
        InitializeComponent();
        NavigationPage.SetHasNavigationBar(this, false);
        BackgroundColor = App.BackgroundColor;
        Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
        Shell.SetForegroundColor(this, App.ShellTitleColor);
        Shell.SetTitleColor(this, App.ShellTitleColor);
        getGradesList();
    }

    public async void getGradesList()
    {
        PutGetGradesController RestPost = new PutGetGradesController();
        // This call passes the class id as its last argument; the delete and update calls pass 0
        // there instead, plus a grade id or new grade.
        var json = await RestPost.GetAll(App.TeacherId, 0, App.ClassCourseId, null, 0, 0, null, 0, App.TeacherClassId, App.ClassId);
        // The reply is a JSON string whose content is itself JSON, so it is deserialized twice:
        // once to a string, then to a list.
        string NewResult = JsonConvert.DeserializeObject<string>(json);
        if (NewResult == null)
        {
            activityIndicator.IsRunning = false; activityIndicator.IsVisible = false;
            return;
        }

        List<StudentClassDto> ListResult = JsonConvert.DeserializeObject<List<StudentClassDto>>(NewResult);
        // A null or empty result only hides the spinner; the list and title keep whatever they
        // showed before.
        if (ListResult.Count == 0) { activityIndicator.IsRunning = false; activityIndicator.IsVisible = false; return; }

        // The title changes only when the selected student has at least one row, using that
        // student's full name.
        if (ListResult.Any(n => n.StudentId == App.StudentId)) { lblTitle.Text = "ریز نمرات " + ListResult.FirstOrDefault(n => n.StudentId == App.StudentId).StudentFullName; }

        // The average is taken over every returned row, not only the selected student's. It picks
        // the grading scale below: above 20 means a 100-point scale, otherwise a 20-point scale.
        decimal average = Math.Round(ListResult.Average(n => n.Grade), 2);

        List<StudentClassDto> ListResult2 = new List<StudentClassDto>();
        int i = 1;
        // Rows are sorted by GradeDate as strings, newest first if dates use a sortable format,
        // and numbered "1.", "2." in that order.
        foreach (var item in ListResult.OrderByDescending(n => n.GradeDate).Where(n => n.StudentId == App.StudentId))
        {
            // With an average of 15.5 the 20-point bands apply, so a grade of 14 gets the second
            // label. With an average of 62, a grade of 72 also gets the second label because it is
            // at least 70.
            ListResult2.Add(new StudentClassDto()
            {
                RowNumber = i++.ToString() + ".",
                Id = item.Id,
                GradeDate = item.GradeDate,
                Grade = item.Grade,
                GradeTypeDescription = item.GradeTypeDescription,
                GradeDescription = item.GradeDescription,
                GradeStatus = average > 20 ? item.Grade >= 85 ? "خیلی خوب" : item.Grade >= 70 ? "خوب" : item.Grade >= 50 ? "قابل قبول" : "نیاز به تلاش" : item.Grade >= 17 ? "خیلی خوب" : item.Grade >= 14 ? "خوب" : item.Grade >= 10 ? "قابل قبول" : "نیاز به تلاش",

            }); ;
        }
        StudentsListView.ItemsSource = ListResult2.ToList();
        if (ListResult2 != null) { activityIndicator.IsRunning = false; activityIndicator.IsVisible = false; }

    }

    /// <summary>
    /// The handler is subscribed before the modal is pushed, so its pop cannot be missed; the grade
    /// id is read after the push, while the user is still answering.
    /// </summary>
    private async void BtnDelete_Clicked(object sender, EventArgs e)
    {
        //******************* Return From New Choice Display Alert
        Application.Current.ModalPopping += HandleModalPopping;
        MyModalPage = new NewDisplayAlert("حذف !", "آیا مطمئن هستید که می خواهید این نمره را حذف کنید؟", "بله", "خیر", null);
        await Navigation.PushModalAsync(MyModalPage);

        ImageButton imgbtn = (ImageButton)sender;
        GradeId = Convert.ToInt32(imgbtn.CommandParameter.ToString());
    }

    /// <summary>
    /// ModalPopping fires for every modal in the app, so only the pop of the stored confirmation
    /// modal is handled.
    /// </summary>
    private async void HandleModalPopping(object sender, ModalPoppingEventArgs e)
    {
        if (e.Modal == MyModalPage)
        {
            //Get Return From New Choice Display Alert
            string MyNewDisplayAlertReturnData = MyModalPage.NewDisplayAlertReturnData;

            MyModalPage = null;
            // Unsubscribing here stops later modals, including the result alert pushed below, from
            // running this handler again.
            Application.Current.ModalPopping -= HandleModalPopping;
            if (MyNewDisplayAlertReturnData == "true")
            {
                PutGetGradesController RestPost = new PutGetGradesController();
                // The call is identified as a delete by passing GradeId with a zero grade; the
                // reply text is deserialized from JSON and shown as is.
                var json = JsonConvert.DeserializeObject<string>(await RestPost.GetAll(App.TeacherId, 0, App.ClassCourseId, null, 0, 0, null, GradeId, App.TeacherClassId, 0));

                // The delays around the result alert space out closing the confirmation and
                // showing the next modal; the list then reloads from the service.
                await Task.Delay(1000);
                await Navigation.PushModalAsync(new NewDisplayAlert("حذف !", json, "OK", null, null));
                await Task.Delay(1000);
                GradeId = 0;
                getGradesList();

            }
        }
    }

    /// <summary>
    /// Works like the delete flow, but the confirmation gets "0" as its last argument and its typed
    /// text is read as the new grade.
    /// </summary>
    private async void BtnUpdate_Clicked(object sender, EventArgs e)
    {
        //******************* Return From New Choice Display Alert
        Application.Current.ModalPopping += HandleModalPopping2;
        MyModalPage = new NewDisplayAlert("تغییر نمره !", "آیا مطمئن هستید که می خواهید این نمره را تغییر دهید؟", "بله", "خیر", "0");
        await Navigation.PushModalAsync(MyModalPage);

        ImageButton imgbtn = (ImageButton)sender;
        GradeId = Convert.ToInt32(imgbtn.CommandParameter.ToString());
    }

    private async void HandleModalPopping2(object sender, ModalPoppingEventArgs e)
    {
        if (e.Modal == MyModalPage)
        {
            //Get Return From New Choice Display Alert
            string MyNewDisplayAlertReturnData = MyModalPage.NewDisplayAlertReturnData;
            // Read before MyModalPage is cleared, because the text lives only on that modal
            // instance.
            string MyNewDisplayAlertReturnTextBody = MyModalPage.NewDisplayAlertReturnTextBody;
            MyModalPage = null;
            Application.Current.ModalPopping -= HandleModalPopping2;
            if (MyNewDisplayAlertReturnData == "true")
            {
                decimal mygrade = 0;
                if (MyNewDisplayAlertReturnTextBody != null)
                {
                    if (MyNewDisplayAlertReturnTextBody.Length > 0)
                    {

                        try
                        {
                            // Convert.ToDecimal uses the current culture, so whether "18.5" or
                            // "18,5" parses depends on the device settings.
                            mygrade = Convert.ToDecimal(MyNewDisplayAlertReturnTextBody);
                            // A grade of exactly 0 is rejected with the same message as text that
                            // cannot be parsed, so no request is sent for it.
                            if (mygrade == 0)
                            {
                                await Task.Delay(1000);
                                await Navigation.PushModalAsync(new NewDisplayAlert("تغییر !", "نمره را بصورت عدد صحیح یا اعشاری و بصورت درست وارد کنید.", "OK", null, null));
                                await Task.Delay(1000);
                                return;
                            }

                            PutGetGradesController RestPost = new PutGetGradesController();
                            // The new grade goes in the fifth argument together with GradeId; the
                            // service's reply message is shown to the user.
                            var json = JsonConvert.DeserializeObject<string>(await RestPost.GetAll(App.TeacherId, 0, App.ClassCourseId, null, mygrade, 0, null, GradeId, App.TeacherClassId, 0));

                            await Task.Delay(1000);
                            await Navigation.PushModalAsync(new NewDisplayAlert("تغییر !", json, "OK", null, null));
                            await Task.Delay(1000);
                            GradeId = 0;
                            getGradesList();
                        }
                        catch
                        {
                            // Any exception in the try lands here, including one from the request
                            // itself, and shows the invalid-grade message.
                            await Task.Delay(1000);
                            await Navigation.PushModalAsync(new NewDisplayAlert("تغییر !", "نمره را بصورت عدد صحیح یا اعشاری و بصورت درست وارد کنید.", "OK", null, null));
                            await Task.Delay(1000);
                            return;
                        }
                    }
                    else
                    {
                        // Empty text, after the user confirmed, gets the same invalid-grade
                        // message.
                        await Task.Delay(1000);
                        await Navigation.PushModalAsync(new NewDisplayAlert("تغییر !", "نمره را بصورت عدد صحیح یا اعشاری و بصورت درست وارد کنید.", "OK", null, null));
                        await Task.Delay(1000);
                    }
                }
                else
                {
                    // Reached when the modal returned no text at all.
                    await Task.Delay(1000);
                    await Navigation.PushModalAsync(new NewDisplayAlert("تغییر !", "نمره را بصورت عدد صحیح یا اعشاری و بصورت درست وارد کنید.", "OK", null, null));
                    await Task.Delay(1000);
                }
            }
        }
    }
}
