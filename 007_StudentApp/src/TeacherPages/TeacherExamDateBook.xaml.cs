/*
 * Lists, adds and deletes exam dates for the current teacher and class. getExamDate fetches the
 * entries, numbers them and binds them to ExamDateListView. The constructor calls it once, and it
 * runs again after each add or delete. All three actions go through the same
 * PutGetExamDateController.GetAll call and differ only in which arguments are filled. Deleting
 * takes two steps: the button stores the id and opens a yes/no modal, and a ModalPopping handler
 * acts on the answer once that modal closes.
 */
using System.Net.Http.Headers;
using Newtonsoft.Json;
using PersianDatePickerMAUI.Controls;

namespace StudentApp.TeacherPages;

public partial class TeacherExamDateBook : ContentPage
{
	/// <summary>
	/// Holds the pending confirmation modal so HandleModalPopping can pick it out among any modal
	/// that pops; it is cleared once handled.
	/// </summary>
	NewDisplayAlert MyModalPage;
	/// <summary>
	/// Id chosen for deletion, set by BtnDelete_Clicked and reset to 0 after the delete request; 0
	/// is also what listing and adding pass.
	/// </summary>
	int ExamDateId;
    public TeacherExamDateBook()
	{
		InitializeComponent();
        NavigationPage.SetHasNavigationBar(this, false);

       
        BackgroundColor = App.BackgroundColor;
        Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
        Shell.SetForegroundColor(this, App.ShellTitleColor);
        Shell.SetTitleColor(this, App.ShellTitleColor);

        // Not awaited, since the method is async void: the constructor returns while loading
        // continues and activityIndicator keeps running until it ends.
        getExamDate();
    }
    public async void getExamDate()
    {
        var putGetExamDateController = new RestControllerTeacher.PutGetExamDateController();
        var getList = await putGetExamDateController.GetAll(App.TeacherId, null, null, null, 0, App.TeacherClassId);
        // The reply is a JSON string whose content is itself JSON, so it is decoded to a string
        // here and to the list below; a null result only hides the indicator.
        var getjsonString = JsonConvert.DeserializeObject<string>(getList);
        if (getjsonString != null)
        {

            var getjobList = JsonConvert.DeserializeObject<List<GetExamDateDto>>(getjsonString);

            var getList_ = new List<GetExamDateDto>();
            // Row labels start at 1 with a trailing dot, so three entries show "1.", "2.", "3.".
            var count_row = 1;
            foreach (var item in getjobList)
            {
                // flag is "1" only when the entry's CreatorUserId equals App.TeacherId, otherwise
                // null.
                getList_.Add(new GetExamDateDto
                {
                    RowNumber = count_row++ + ".",
                    Id = item.Id,
                    TeacherName = item.TeacherName,
                    CourseName = item.CourseName,
                    Title = item.Title,
                    Body = item.Body,
                    Date = item.Date,
                    flag = item.CreatorUserId == App.TeacherId ? "1" : null
                });
            }

            ExamDateListView.ItemsSource = getList_.ToList();

            if (getList_ != null)
            {

                activityIndicator.IsRunning = false;
                activityIndicator.IsVisible = false;
            }

        }
        else
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
        }
    }
    private async void BtnAddExamDate_Clicked(object sender, EventArgs e)
    {
            string pdate = null;


            // An empty PersianDate leaves pdate null, which later brings up the empty-date
            // message.
            if (AlterDate.PersianDate.Length > 0)
            {
                pdate = AlterDate.PersianDate;
            }

            // Checks run title, then body, then date; the else branches below show a fixed message
            // for the first empty field after a one-second delay.
            if (ExamTitle.Text != null)
            {
                if (ExamBody.Text != null)
                {
            if (pdate != null)
            {

            
                        var PutGetAnnouncementModelController = new RestControllerTeacher.PutGetExamDateController();



                        // Title, body and date are filled and the id is 0; a non-null reply is
                        // shown in a modal, the fields are cleared and the list reloads.
                        var element = JsonConvert.DeserializeObject<string>(await PutGetAnnouncementModelController.GetAll(App.TeacherId, ExamTitle.Text,ExamBody.Text,pdate,0, App.TeacherClassId));
                        if (element != null)
                        {
                            await Task.Delay(1000);
                            await Navigation.PushModalAsync(new NewDisplayAlert("ثبت تاریخ آزمون !", element, "OK"));
                            ExamTitle.Text = null;
                            ExamBody.Text = null;
                            getExamDate();
                        }
                   
                }
                else
                {
                    await Task.Delay(1000);
                    await Navigation.PushModalAsync(new NewDisplayAlert("ثبت تاریخ آزمون !", "تاریخ آزمون نمی تواند خالی باشد", "OK"));
                }
            }
                    else
                    {
                        await Task.Delay(1000);
                        await Navigation.PushModalAsync(new NewDisplayAlert("ثبت تاریخ آزمون !", "توضیح آزمون نمی تواند خالی باشد", "OK"));
                    }
                
            }
            else
            {
                await Task.Delay(1000);
                await Navigation.PushModalAsync(new NewDisplayAlert("ثبت تاریخ آزمون !", "عنوان آزمون نمی تواند خالی باشد", "OK"));
            }
        

    }



        public class GetExamDateDto
    {
        public string RowNumber { get; set; }
        public int Id { get; set; }
        public string TeacherName { get; set; }
        public long CreatorUserId { get; set; }
        public string CourseName { get; set; }
        public string Title { get; set; }
        public string Body { get; set; }
        public string Date { get; set; }
        public string flag { get; set; }
       
    }

    private async void BtnDelete_Clicked(object sender, EventArgs e)
    {
        // Subscribing before pushing the modal ensures its closing is seen; the handler
        // unsubscribes itself after matching.
        Application.Current.ModalPopping += HandleModalPopping;
        MyModalPage = new NewDisplayAlert("حذف !", "آیا مطمئن هستید که می خواهید این تاریخ آزمون را حذف کنید؟", "بله", "خیر");
        await Navigation.PushModalAsync(MyModalPage);
        ImageButton imageButton = (ImageButton)sender;
        // The id is read from the button's CommandParameter through its string form; it is stored
        // after the modal is pushed and used only when that modal closes.
        ExamDateId =Convert.ToInt32(imageButton.CommandParameter.ToString());
    }

    private async void HandleModalPopping(object sender, ModalPoppingEventArgs e)
    {
        // The reference check skips every other modal, including the result alerts this page
        // pushes.
        if (e.Modal == MyModalPage)
        {

            var response = MyModalPage.NewDisplayAlertReturnData;
            MyModalPage = null;
            Application.Current.ModalPopping -= HandleModalPopping;

            // Only the answer "true" deletes; any other answer ends here with the handler already
            // unsubscribed.
            if (response == "true")
            {
               
                    var PutGetAnnouncementModelController = new RestControllerTeacher.PutGetExamDateController();
                    // Text arguments are null and the stored ExamDateId is filled.
                    var element = JsonConvert.DeserializeObject<string>(await PutGetAnnouncementModelController.GetAll(App.TeacherId, null,null, null, ExamDateId, App.TeacherClassId));
                        await Task.Delay(1000);
                    await Navigation.PushModalAsync(new NewDisplayAlert("حذف !", element, "OK"));
                        await Task.Delay(1000);
                ExamDateId = 0;
                getExamDate();



            }
        }
    }
}
