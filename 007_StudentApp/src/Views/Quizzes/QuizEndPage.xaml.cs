/*
 * Shows the end screen of a quiz, bound to a view model built from the quiz and its detail, and
 * runs that view model's timer while the page is visible. From here the user can go back, submit
 * the quiz or leave it. A shared busy flag makes all three tap handlers ignore taps while another
 * one is still running. Submitting sends the quiz ID, the elapsed seconds and the globally held
 * answers. On success it also records an attempt and shows a confirmation before the quiz closes.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using StudentApp.ViewModels.QuizzesViewModel;
using StudentApp.DataAccess;
using Xamarin.CommunityToolkit.Helpers;
using StudentApp.Models;
using StudentApp.SupportingFiles;
using StudentApp.Interfaces;

namespace StudentApp.Views.Quizzes
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class QuizEndPage : ContentPage
	{
		public QuizEndViewModel ViewModel { get; set; }
		/// <summary>
		/// Each tap handler sets this before awaiting and clears it afterwards or on exception, so
		/// a repeated tap during navigation or submission returns at once.
		/// </summary>
		bool _isBusy = false;
		public QuizEndPage(QuizList quizModel,QuizDetailModel quizDetail)
		{
			InitializeComponent();
			ViewModel = new QuizEndViewModel(quizModel,quizDetail);
			this.BindingContext = ViewModel;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			if (ViewModel.IsTimerEnabled)
			{
				// The start time is set just before the timer starts, each time the page appears
				// with the timer enabled.
				ViewModel.SetStartTime();
				ViewModel.StartTimer();
			}
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			// Stopped whether or not it was started.
			ViewModel.StopTimer();
		}

		private async void Previous_Tapped(object sender, System.EventArgs e)
		{
			try
			{
				if (_isBusy)
					return;
				_isBusy = true;
				await Navigation.PopModalAsync(false);
				_isBusy = false;
			}
			catch (System.Exception)
			{
				_isBusy = false;
			}
		}

		private async void SubmitQuiz_Tapped(object sender, System.EventArgs e)
		{
			try
			{
				if (_isBusy)
					return;
				_isBusy = true;
				DependencyService.Get<ILoaderInterface>().Show("");
				var response = await QuizDataAccess.CallPostQuizSubmitAPI(ViewModel.QuizModel.QuizID, ViewModel.TimeTakenInSeconds, Global.CurrentQuizAnswers);
				// Only the server's success reply, which the data access hands back as the localised
				// Common_QuizSubmitted text, counts as success; for any other reply the attempt
				// call and confirmation are skipped, but the loader is still hidden and the quiz
				// is still closed.
				if (response == LocalizationResourceManager.Current["Common_QuizSubmitted"])
				{
					await QuizDataAccess.CallPostQuizAttemptAPI(ViewModel.QuizModel.QuizID);
					string message = LocalizationResourceManager.Current["Common_QuizSubmitted"];
					string okButtonTitle = LocalizationResourceManager.Current["Common_OK"];
					await DisplayAlert("", message, okButtonTitle);
				}
				DependencyService.Get<ILoaderInterface>().Hide();
				_isBusy = false;
				// Called with null sender and args to close the quiz, whatever the submit reply
				// was.
				ViewModel.CloseQuiz_Tapped(null, null);
			}
			catch (System.Exception)
			{
				// On an exception the page stays open and the flag is cleared, so the user can tap
				// Submit again.
				DependencyService.Get<ILoaderInterface>().Hide();
				_isBusy = false;

			}       
		}
		protected override bool OnBackButtonPressed()
		{
			LeaveQuiz_Tapped(null, null);
			// Returning true stops the back button's default navigation, so the exit page is shown
			// instead.
			return true;
		}
		private async void LeaveQuiz_Tapped(object sender, System.EventArgs e)
		{
			try
			{
				if (_isBusy)
					return;
				_isBusy = true;
				await Navigation.PushModalAsync(new QuizExitPage(ViewModel.QuizModel.QuizID), false);
				_isBusy = false;
			}
			catch (System.Exception)
			{
				_isBusy = false;
			}
		}

	}
}
