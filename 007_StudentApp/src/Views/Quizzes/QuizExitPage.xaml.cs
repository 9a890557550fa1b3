/*
 * A modal confirmation page shown during a quiz. Leaving posts an attempt for the quiz, shows a
 * loader while it waits, then closes every modal page. Returning closes only this page, and the
 * back button takes that same path.
 */
using StudentApp.DataAccess;
using StudentApp.Interfaces;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StudentApp.Views.Quizzes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuizExitPage : ContentPage
    {
        private readonly int _quizId;
        /// <summary>
        /// Shared by both tap handlers, so a repeated tap is ignored while either action is still
        /// running.
        /// </summary>
        private bool _isBusy;
        public QuizExitPage (int quizId)
        {
            _quizId = quizId;
            InitializeComponent ();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the back press, so this page's own handler does the
            // navigation instead of the default behaviour.
            ReturnToQuiz_Tapped(null, null);
            return true;
        }

        private async void LeaveQuiz_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (_isBusy)
                    return;

                _isBusy = true;

                DependencyService.Get<ILoaderInterface>().Show(string.Empty);
                await QuizDataAccess.PostQuizAttempt(_quizId);
                DependencyService.Get<ILoaderInterface>().Hide();

                // The count is read once because each pop shrinks the stack; with three modals
                // open, three pops reach the main page.
                int numModals = Application.Current.MainPage.Navigation.ModalStack.Count;

                for (int currModal = 0; currModal < numModals; currModal++)
                    await Application.Current.MainPage.Navigation.PopModalAsync(false);

                _isBusy = false;
            }
            catch (Exception)
            {
                // If the post fails, nothing is popped and the flag is cleared so the user can tap
                // again.
                DependencyService.Get<ILoaderInterface>().Hide();
                _isBusy = false;
            }
        }

        private async void ReturnToQuiz_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (_isBusy)
                    return;

                _isBusy = true;

                await Navigation.PopModalAsync(false);

                _isBusy = false;
            }
            catch (Exception)
            {
                _isBusy = false;
            }
        }
    }
}
