/*
 * Loads the current class's students, numbered and sorted by name, and lets the teacher record a
 * delay, an absence or a no-absence day. Each recording button pushes a confirmation modal into
 * MyModalPage and subscribes a matching handler to Application.Current.ModalPopping. When that
 * same modal pops, the handler unsubscribes and, if the modal returned "true", calls
 * PutGetAbsentsController.GetAll. The absence handler passes 1, the delay handler 2 and the
 * no-absence handler 4, and the server's message is then shown in a new alert. The detail button
 * instead stores the student id in App.StudentId and navigates to AbsentDetails.
 */
using Microsoft.Maui;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net.Http;
using StudentApp.RestControllerTeacher;
using StudentApp.StudentPages;

namespace StudentApp.TeacherPages;

public partial class TeacherAbsentsBook : global::Microsoft.Maui.Controls.ContentPage
{
	/// <summary>
	/// Serves both as the shape of the deserialized server rows and as the list's item type;
	/// RowNumber and Point are filled locally rather than taken from the server.
	/// </summary>
	public class StudentClassDto
	{
		public string RowNumber { get; set; }
		public long Id { get; set; }
		public string StudentFullName { get; set; }
		public int Point { get; set; }
	}
	/// <summary>
	/// Shared by every click handler and its popping handler, which matches the popped modal by
	/// reference and then clears this field.
	/// </summary>
	NewDisplayAlert MyModalPage;
	/// <summary>
	/// Written by the delay and absence buttons after their modal is pushed, and read by the
	/// popping handler when the teacher answers.
	/// </summary>
	int studentId;
	public TeacherAbsentsBook()
	{
		InitializeComponent();
		NavigationPage.SetHasNavigationBar(this, false);
        this.BackgroundColor = App.BackgroundColor;
        Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
        Shell.SetForegroundColor(this, App.ShellTitleColor);
        Shell.SetTitleColor(this, App.ShellTitleColor);
        // getAbsents is async void, so the constructor returns before the list is filled and any
        // exception there is not observed here.
        getAbsents();
	}
	
	public async void getAbsents()
	{
		StudentsController apiData = new StudentsController();
		var dataViewModel = await apiData.GetAll(App.SchoolId , App.LevelId , App.ClassId);

		// The response is deserialized twice: first into a string, then that string into the list.
		// A null first result only hides the spinner and leaves the list empty.
		var result = JsonConvert.DeserializeObject<string>(dataViewModel);
		if (result == null)
		{
			activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
        }
		else
		{
			var res = JsonConvert.DeserializeObject<List<StudentClassDto>>(result);

            List<StudentClassDto> dr = new List<StudentClassDto>();
            int i = 1;
			// Sorting happens before numbering, so for "Sara" and "Ali" the rows become "1." Ali
			// and "2." Sara.
			foreach (var student in res.OrderBy(n => n.StudentFullName))
			{
				dr.Add(new StudentClassDto
				{
					RowNumber= i++ +".",
					Id = student.Id,
					StudentFullName = student.StudentFullName,
					Point = 0
				});
			}

			StudentsListView.ItemsSource = dr.ToList();
			if (dr != null)
			{
				activityIndicator.IsRunning = false;
				activityIndicator.IsVisible = false;
            }
		}
	}

    private async void BtnDelay_Clicked(object sender, EventArgs e)
    {
        // The handler is subscribed before the push so the later pop of this modal is not missed.
        Application.Current.ModalPopping += HandleModalPopping2;
        MyModalPage = new NewDisplayAlert("ثبت تاخیر !", "آیا مطمئن هستید که می خواهید تاخیر دانش آموز ثبت شود؟ ", "بله", "لغو");
        await Navigation.PushModalAsync(MyModalPage);
        var btnClicked = (ImageButton)sender;
        // CommandParameter must hold a numeric student id; Convert.ToInt32 throws on any other
        // text.
        studentId = Convert.ToInt32(btnClicked.CommandParameter.ToString());
       
    }

    private async void HandleModalPopping2(object sender, ModalPoppingEventArgs e)
    {
        // Pops of other modals, such as the result alert pushed below, are ignored because they
        // are not MyModalPage.
        if (e.Modal == MyModalPage)
        {
            var MyData = MyModalPage.NewDisplayAlertReturnData;
            // The modal that just got dismissed is the one we are interested in
            MyModalPage = null;
            // Unregister from the event, as we are no longer interested in receiving these messages
            Application.Current.ModalPopping -= HandleModalPopping2;
            // Do something with the return data of the modal
            if (MyData == "true")
            {
                PutGetAbsentsController apiData = new PutGetAbsentsController();

                var dataViewModel = await apiData.GetAll(App.TeacherId, studentId, App.ClassCourseId, 2, App.TeacherClassId);

                var joinmod = JsonConvert.DeserializeObject<string>(dataViewModel);
                await Task.Delay(1000);
                await Navigation.PushModalAsync(new NewDisplayAlert("ثبت تاخیر !", joinmod, "OK"));
                await Task.Delay(1000);
            }
        }
    }
    
    private async void BtnAbsent_Clicked(object sender, EventArgs e)
    {
        // Same flow as the delay button, but it subscribes HandleModalPopping, which sends 1
        // instead of 2.
        Application.Current.ModalPopping += HandleModalPopping;
        MyModalPage = new NewDisplayAlert("ثبت غیبت !", "آیا مطمئن هستید که دانش آموز غایب می باشد؟ ", "بله", "لغو");
        await Navigation.PushModalAsync(MyModalPage);
        var btnClicked = (ImageButton)sender;
        studentId = Convert.ToInt32(btnClicked.CommandParameter.ToString());
    }

    private async void HandleModalPopping(object sender, ModalPoppingEventArgs e)
    {
        if (e.Modal == MyModalPage)
        {
            var MyData = MyModalPage.NewDisplayAlertReturnData;
            // The modal that just got dismissed is the one we are interested in
            MyModalPage = null;
            // Unregister from the event, as we are no longer interested in receiving these messages
            Application.Current.ModalPopping -= HandleModalPopping;
            // Do something with the return data of the modal
            if (MyData == "true")
            {
                PutGetAbsentsController apiData = new PutGetAbsentsController();

                var dataViewModel = await apiData.GetAll(App.TeacherId, studentId, App.ClassCourseId, 1, App.TeacherClassId);

                var joinmod = JsonConvert.DeserializeObject<string>(dataViewModel);
                await Task.Delay(1000);
                await Navigation.PushModalAsync(new StudentPages.NewDisplayAlert("ثبت غیبت !", joinmod, "OK"));
                await Task.Delay(1000);
            }
        }
    }

	private async void BtnDetail_Clicked(object sender, EventArgs e)
	{
		var btnRfc = (ImageButton)sender;
		var data = btnRfc.CommandParameter.ToString();
		// The id is stored as the raw CommandParameter string, and the page is pushed without
		// animation.
		App.StudentId = data;
		 
		await Navigation.PushAsync(new AbsentDetails(), false);
    }

	private async void NoAbsent_Clicked(object sender, EventArgs e)
	{


        // No student id is read here, because this button applies to the class rather than to one
        // row.
        Application.Current.ModalPopping += HandleModalPopping3;
        MyModalPage = new NewDisplayAlert("ثبت غیبت !", "آیا مطمئن هستید که امروز غایب ندارید؟ ", "بله", "لغو");
        await Navigation.PushModalAsync(MyModalPage);
    }


    private async void HandleModalPopping3(object sender, ModalPoppingEventArgs e)
    {
        if (e.Modal == MyModalPage)
        {
            var MyData = MyModalPage.NewDisplayAlertReturnData;
            // The modal that just got dismissed is the one we are interested in
            MyModalPage = null;
            // Unregister from the event, as we are no longer interested in receiving these messages
            Application.Current.ModalPopping -= HandleModalPopping3;
            // Do something with the return data of the modal
            if (MyData == "true")
            {
                PutGetAbsentsController apiData = new PutGetAbsentsController();

                // 0 takes the place of a student id, since no student is chosen for this action.
                var dataViewModel = await apiData.GetAll(App.TeacherId, 0, App.ClassCourseId, 4, App.TeacherClassId);

                var joinmod = JsonConvert.DeserializeObject<string>(dataViewModel);
                await Task.Delay(1000);
                 await Navigation.PushModalAsync(new StudentPages.NewDisplayAlert("ثبت غیبت !", joinmod, "OK"));
                await Task.Delay(1000);

            }
        }
    }
}
