/*
 * Shows a quiz as a carousel of questions, bound to a view model built from the passed quiz
 * record. Each time the page appears it loads the quiz through the view model, and each time it is
 * hidden it sets the view model's time-over flag. Swiping or tapping Back/Next changes the
 * carousel position, and the position handler then updates the question number, progress and
 * Back/Next flags. Submit asks for confirmation and checks connectivity. When online it calls the
 * submit API behind a loader, copies the reload flag out and closes the modal.
 */
using CarouselView.FormsPlugin.Abstractions;
using StudentApp.CustomControls;
using StudentApp.Interfaces;
using StudentApp.Models;
using StudentApp.ViewModels.QuizzesViewModel;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StudentApp.Views.Quizzes
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class QuizDetailPage : ContentPage
	{

		/// <summary>
		/// Holds the view model's reload flag, copied only after a submit while online, so it stays
		/// false when the quiz is closed any other way.
		/// </summary>
		public bool isReload = false;

		public QuizDetailPageViewModel viewModel { get; set; }
		QuizList QuizIDInfo;
		public QuizDetailPage(QuizList QuizData)
		{
			InitializeComponent();

			// hide default top bar
			NavigationPage.SetHasNavigationBar(this, false);

			this.viewModel = new QuizDetailPageViewModel(QuizData);
			BindingContext = viewModel;
			// Built from the quiz record, so a ScoreToShow of 8 gives the text "Score: 8".
			viewModel.Score = "Score: " + QuizData.ScoreToShow;
			QuizIDInfo = QuizData;

           
		}


		#region Override Method
		protected async override void OnAppearing()
		{
			base.OnAppearing();
			// Runs on every appearance, so the quiz is loaded again whenever this page comes back
			// into view.
			await viewModel.QuizListAction();            
        }
        protected override void OnDisappearing()
        {
            // Also runs when the page is popped after a submit or through the close tap.
            viewModel.IsTimeOver = true;
        }
        #endregion Override Method

        #region Event

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
		{
			await Navigation.PopModalAsync();
		}


		void Handle_PositionSelected(object sender, PositionSelectedEventArgs e)
		{
            if (viewModel.QuizDetail != null)
            {
                // NewValue is zero-based, so index 2 is shown as question 3.
                viewModel.UpdateCurrentQuestionNumber(e.NewValue + 1);
                viewModel.UpdateCurrentProgress();
                // With one question or none, the Back/Next flags are left as they are.
                if (viewModel.QuizQuestionsList.Count > 1)
                {
                    // For five questions, index 0 hides Back and shows Next, index 4 shows Back
                    // and hides Next, and indexes 1 to 3 show both.
                    if (e.NewValue == 0)
                    {
                        viewModel.IsBack = false;
                        viewModel.IsNext = true;
                    }
                    else if (e.NewValue == viewModel.QuizQuestionsList.Count - 1)
                    {
                        viewModel.IsBack = true;
                        viewModel.IsNext = false;
                    }
                    else
                    {
                        viewModel.IsBack = true;
                        viewModel.IsNext = true;
                    }
                }

            }
        }

		void Back_Clicked(object sender, EventArgs e)
		{
			(sender as Button).IsEnabled = false;
			// The position change moves the carousel, and the Back/Next flags follow from the
			// position handler.
			if (viewModel.QuizQuestionsList.Count > carouselView.Position )
			{
				carouselView.Position--;
			}
			(sender as Button).IsEnabled = true;
		}
		void Next_Clicked(object sender, EventArgs e)
		{
			(sender as Button).IsEnabled = false;
			if (viewModel.QuizQuestionsList.Count > carouselView.Position)
			{
				carouselView.Position++;
			}
			(sender as Button).IsEnabled = true;
		}

		async void Submit_Clicked(object sender, EventArgs e)
		{
			string title = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_Confirm"];
			string message = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["QuizDetailPage_AskSubmitQuiz"];
			string accept = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_Yes"];
			string decline = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_No"];
			// Progress is recalculated before the confirmation so it reflects the answers given so
			// far.
			viewModel.UpdateCurrentProgress();
			bool answer = await DisplayAlert(title, message, accept, decline);
			if (answer == true)
			{
                Console.WriteLine(viewModel.QuizDetail.Questions[0].QuizQuestionAnswerUpdated[0].Answer);

                // When offline, the API is not called and the page stays open, so the answers are
                // kept and a later submit can try again.
                if ( Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
                {
                    DependencyService.Get<ILoaderInterface>().Show("");
                    await viewModel.CallSubmitQuizAPI();
                    DependencyService.Get<ILoaderInterface>().Hide();
                    // Read after the API call so the page gets the value the submit left in the
                    // view model.
                    isReload = viewModel.isReload;
                    await Navigation.PopModalAsync();
                } else
                {
                    message = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_NoInternetConnection"];
                    decline = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_OK"];
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("", message, decline);
                }
				
			}
		}
		#endregion Event
	}
}
