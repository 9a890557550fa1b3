/*
 * Loads a teacher's saved answer key for the current exam into a list, lets each radio choice save
 * one question's key, and can delete every key after a confirmation alert. The same controller
 * call, PutGetExamKeyController.GetAll, is used to list, save and delete, and the argument values
 * chosen here tell the cases apart. Rows are tied to questions through a "N." string that the
 * radio handlers parse back into a question number.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Newtonsoft.Json;
using StudentApp.RestControllerTeacher;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace StudentApp.TeacherPages;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SetExamKey : ContentPage
{
	/// <summary>
	/// Holds the delete confirmation alert so HandleModalPopping can recognise when that alert
	/// closes, and is cleared once it does.
	/// </summary>
	private NewDisplayAlert MyModalPage;
	public SetExamKey()
	{
		InitializeComponent();
		NavigationPage.SetHasNavigationBar(this, false);

		this.BackgroundColor = App.BackgroundColor;
		Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
		Shell.SetForegroundColor(this, App.ShellTitleColor);
		Shell.SetTitleColor(this, App.ShellTitleColor);

		// getSetExamKey is async void, so the constructor does not wait for the list to load.
		getSetExamKey();

	}

	public async void getSetExamKey()
	{
		PutGetExamKeyController controller = new PutGetExamKeyController();
		// The response body is decoded twice: first to a string, then that string to a list of
		// rows. A null first result ends the load with only the spinner hidden.
		var json = JsonConvert.DeserializeObject<string>(await controller.GetAll(App.TeacherId, 0, App.ExamId, 0, App.TeacherClassId, 0));

		if (json == null)
		{
			activityIndicator.IsRunning = false;
			activityIndicator.IsVisible = false;
			return;
		}

		var setexamkeysListFirst = JsonConvert.DeserializeObject<List<GetExamKeyDto>>(json);
		var setexamkeysList = new List<GetExamKeyDto>();


		int i = 1;

		// Rows are numbered by QuestionNo itself, so a gap in saved questions is filled by a
		// blank row below.
		foreach (var setexamkeys in setexamkeysListFirst.OrderBy(n => n.QuestionNo))
		{
			setexamkeysList.Add(new GetExamKeyDto { Id = setexamkeys.Id,RowNumber = setexamkeys.QuestionNo.ToString() + ".", ExamId = setexamkeys.ExamId, QuestionNo = setexamkeys.QuestionNo, SetChecked = setexamkeys.EExamKey != 0 ? setexamkeys.EExamKey.ToString() : ""});
			
		}

		// Adds one blank row for each question not yet saved, using the lowest unused numbers.
		// With ExamCount 5 and saved questions 2 and 4, the blank rows are 1, 3 and 5. If more
		// rows are saved than ExamCount, no blank rows are added.
		for (int j = 0; j < (App.ExamCount - setexamkeysListFirst.Count); j++)
		{
			while (setexamkeysListFirst.Any(k => k.QuestionNo == i)) i++;
			setexamkeysList.Add(new GetExamKeyDto { RowNumber = (i++).ToString() + "." });
		}



		// Sorts by the number parsed from "N.", so "10." comes after "9." and not between "1." and
		// "2.".
		ExamKeyListView.ItemsSource = setexamkeysList.OrderBy(n => Convert.ToInt32(n.RowNumber.Replace(".", ""))).ToList();
		if (setexamkeysList != null)
		{
			activityIndicator.IsRunning = false;
			activityIndicator.IsVisible = false;
		}
	}

	/// <summary>
	/// Fires on uncheck too, so only the newly checked button saves. The number in the handler's
	/// name is the choice sent, here 1.
	/// </summary>
	private async void RadioButton1_CheckedChanged(object sender, CheckedChangedEventArgs e)
	{
		if (e.Value)
		{
			var radioButton = (RadioButton)sender;
			if (radioButton.BindingContext != null)
			{
				// Turns the row's "N." binding context into question number N.
				var qNo = Convert.ToInt32(radioButton.BindingContext.ToString().Replace(".", ""));
				PutGetExamKeyController controller = new PutGetExamKeyController();
				await controller.GetAll(App.TeacherId, 1, App.ExamId, qNo, App.TeacherClassId, 0);
			}
		}
	}
	private async void RadioButton2_CheckedChanged(object sender, CheckedChangedEventArgs e)
	{
		if (e.Value)
		{
			var radioButton = (RadioButton)sender;
			if (radioButton.BindingContext != null)
			{
				var qNo = Convert.ToInt32(radioButton.BindingContext.ToString().Replace(".", ""));
				PutGetExamKeyController controller = new PutGetExamKeyController();
				await controller.GetAll(App.TeacherId, 2, App.ExamId, qNo, App.TeacherClassId, 0);
			}
		}
	}
	private async void RadioButton3_CheckedChanged(object sender, CheckedChangedEventArgs e)
	{
		if (e.Value)
		{
			var radioButton = (RadioButton)sender;
			if (radioButton.BindingContext != null)
			{
				var qNo = Convert.ToInt32(radioButton.BindingContext.ToString().Replace(".", ""));
				PutGetExamKeyController controller = new PutGetExamKeyController();
				await controller.GetAll(App.TeacherId, 3, App.ExamId, qNo, App.TeacherClassId, 0);
			}
		}
	}
	private async void RadioButton4_CheckedChanged(object sender, CheckedChangedEventArgs e)
	{
		if (e.Value)
		{
			var radioButton = (RadioButton)sender;
			if (radioButton.BindingContext != null)
			{
				var qNo = Convert.ToInt32(radioButton.BindingContext.ToString().Replace(".", ""));
				PutGetExamKeyController controller = new PutGetExamKeyController();
				await controller.GetAll(App.TeacherId, 4, App.ExamId, qNo, App.TeacherClassId, 0);
			}
		}
	}
	private async void BtnKeyTest_Clicked(object sender, EventArgs e)
	{
		activityIndicator.IsRunning = true;
		activityIndicator.IsVisible = true;

		// The reload is not awaited, so it runs while the result alert is already showing.
		getSetExamKey();

		await Navigation.PushModalAsync(new NewDisplayAlert("نتیجه بررسی !", "بعد از بررسی صحت ثبت کلید، پاسخ های بدست آمده ثبت شده به شرح زیر می باشد، بعد از بازبینی تعداد و درستی پاسخ ها ، در صورت مغایرت مجددا اقدام به ثبت جواب صحیح بفرمائید." , "OK" , null , null));

	}


	private async void ExamKeyDel_Clicked(object sender, EventArgs e)
	{

		// Subscribes before pushing, so the dialog's close event is caught.
		Application.Current.ModalPopping += HandleModalPopping;
		MyModalPage = new NewDisplayAlert("حذف !", "آیا مطمئن هستید که می خواهید همه کلید های این آزمون را حذف کنید؟", "بله", "خیر", null);
		await Navigation.PushModalAsync(MyModalPage);
	}

	private async void HandleModalPopping(object sender, ModalPoppingEventArgs e)
	{
		// Other modals are ignored. The result alert pushed below does not match either, because
		// MyModalPage is cleared first.
		if (((ModalPoppingEventArgs)e).Modal == MyModalPage)
		{
			var returnData = MyModalPage.NewDisplayAlertReturnData;
			MyModalPage = null;
			Application.Current.ModalPopping -= HandleModalPopping;
			// Deletes only when the alert returns the exact string "true". A last argument of 1
			// asks the controller to delete, and the returned message is shown to the user.
			if (returnData == "true")
			{
				PutGetExamKeyController controller = new PutGetExamKeyController();

				var json = JsonConvert.DeserializeObject<string>(await controller.GetAll(App.TeacherId, 0, App.ExamId, 0, App.TeacherClassId, 1));

				await Task.Delay(1000);

				await Navigation.PushModalAsync(new NewDisplayAlert("حذف !", json, "OK" , null , null));

				await Task.Delay(1000);
				getSetExamKey();
			}
		}
	}

	//Get All
	public class GetExamKeyDto
	{
		public long Id { get; set; }
		/// <summary>
		/// Text shaped like "N.", which both the sort and the radio handlers parse back into a
		/// number.
		/// </summary>
		public string RowNumber { get; set;}
		public long ExamId { get; set; }
		public int QuestionNo { get; set; }
		public int EExamKey { get; set; }
		/// <summary>
		/// Holds the saved choice as text, or an empty string when EExamKey is 0.
		/// </summary>
		public string SetChecked { get; set; }
	}
}
