/*
 * Drives the screen for one quiz question, shown as a modal page, where moving forward pushes the
 * next question page or the end page on top, so a quiz run builds a stack of modal pages. The page
 * builds a QuizQuestionViewModel from the quiz, its detail and the current question. It starts the
 * view model's timer when the page appears and stops it when the page disappears. List taps toggle
 * answer choices, download resources or open links. A shared _isBusy flag stops back, previous and
 * next taps from starting a second navigation while one is still awaited.
 */
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using StudentApp.DataAccess;
using StudentApp.Interfaces;
using StudentApp.Models;
using StudentApp.ViewModels.QuizzesViewModel;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StudentApp.Views.Quizzes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuizQuestionPage : ContentPage
    {
        public QuizQuestionViewModel ViewModel { get; set; }
        /// <summary>
        /// Set before a navigation is awaited and cleared after it finishes or fails, so a repeated
        /// tap during the await returns at once.
        /// </summary>
        bool _isBusy = false;

        public QuizQuestionPage(QuizList quiz, QuizDetailModel detail, Question question, bool isPreview = false)
        {
            InitializeComponent();
            // FlexBlanks is an element named in the page's XAML and is handed to the view model
            // along with the quiz data and preview flag.
            ViewModel = new QuizQuestionViewModel(quiz, detail, question, FlexBlanks, isPreview);
            BindingContext = ViewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Permission is async void, so the storage check runs without being awaited and the
            // timer setup below does not wait for its result.
            Permission();
            if (ViewModel.IsQuestionView)
            {
                // The timer runs only in question view with timing enabled, and SetStartTime is
                // called before StartTimer every time the page appears, including when a page
                // above it is popped.
                if(ViewModel.IsTimerEnabled)
                {
                    ViewModel.SetStartTime();
                    ViewModel.StartTimer();
                }
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // The timer also stops while a later question or the exit page covers this one.
            ViewModel.StopTimer();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the hardware back press, so the default pop does not happen
            // and Button_Back decides what to do.
            Button_Back(null, null);
            return true;
        }

        async void Button_Back(object sender, System.EventArgs e)
        {
            try
            {
                if (_isBusy)
                {
                    return;
                }

                _isBusy = true;

                // In question view, leaving goes through QuizExitPage for confirmation, and in
                // answer view the whole modal stack is closed at once; in neither view the tap
                // does nothing.
                if(ViewModel.IsQuestionView)
                {
                    await Navigation.PushModalAsync(new QuizExitPage(ViewModel.QuizModel.QuizID), false);
                }
                else if(ViewModel.IsAnswerView)
                {
                    await LeaveQuiz();
                }

                _isBusy = false;
            }
            catch (Exception err)
            {
                _isBusy = false;
            }
        }

        private async Task LeaveQuiz()
        {
            try
            {
                // The count is read once before popping, so the loop pops exactly that many pages;
                // for example, with three stacked question pages all three close. An error ends
                // the loop silently.
                int numModals = Application.Current.MainPage.Navigation.ModalStack.Count;
                for (int currModal = 0; currModal < numModals; currModal++)
                {
                    await Application.Current.MainPage.Navigation.PopModalAsync(false);
                }
            }
            catch (Exception err)
            {

            }
        }

        private async void ResourceListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                var dataItem = e.SelectedItem;
                // Clearing SelectedItem below raises ItemSelected again with a null item, which
                // this check ignores.
                if (dataItem == null)
                    return;

                var item = dataItem as QuizResource;

                var list = (ListView)sender;
                ////Deselect the item.
                list.SelectedItem = null;
                DependencyService.Get<ILoaderInterface>().Show("");
                string path = await QuizDataAccess.DownloadQuizResource(ViewModel.QuizModel.QuizID.ToString(), item.ResourceID, ViewModel.SelectedQuestion.QuizQuestionID.ToString());
                // The loader is hidden once the download returns, whether or not a path came back;
                // the catch hides it if the download throws.
                DependencyService.Get<ILoaderInterface>().Hide();
                if (!string.IsNullOrEmpty(path))
                {
                    Permission();

                    // Surrounding double quotes are trimmed off the returned path before it is
                    // passed to the report loader.
                    path = path.Trim('"');
                    DependencyService.Get<IReportInterface>().ReportLoad(path, item.ResourceFileName);
                }
            }
            catch (Exception err)
            {
                DependencyService.Get<ILoaderInterface>().Hide();
            }
        }

        private void ChoiceListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                var dataItem = e.SelectedItem;
                if (dataItem == null)
                    return;

                var item = dataItem as QuestionChoice;

                var list = (ListView)sender;
                ////Deselect the item.
                list.SelectedItem = null;
                DependencyService.Get<ILoaderInterface>().Show("");
                // For a single-answer question every other choice is cleared before the tapped one
                // flips. For example, with B selected, tapping C clears B and selects C, while
                // tapping B again leaves nothing selected.
                int index = ViewModel.SelectedQuestion.QuestionChoices.IndexOf(item);
                bool isSelected = item.IsSelected;
                for (int i = 0; i < ViewModel.SelectedQuestion.QuestionChoices.Count; i++)
                {
                    if (i != index)
                    {
                        ViewModel.SelectedQuestion.QuestionChoices[i].IsSelected = false;
                    }
                }

                if (isSelected)
                {
                    ViewModel.SelectedQuestion.QuestionChoices[index].IsSelected = false;
                }
                else
                {
                    ViewModel.SelectedQuestion.QuestionChoices[index].IsSelected = true;
                }

                // Cycling SelectedQuestion through null and back assigns the same object again, so
                // anything watching the property sees a new value after the choices change.
                var question = ViewModel.SelectedQuestion;
                ViewModel.SelectedQuestion = null;
                ViewModel.SelectedQuestion = question;
                DependencyService.Get<ILoaderInterface>().Hide();
            }
            catch (Exception err)
            {
                DependencyService.Get<ILoaderInterface>().Hide();
            }
        }

        private void MultipleListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                var dataItem = e.SelectedItem;
                if (dataItem == null)
                    return;

                var item = dataItem as QuestionChoice;

                var list = (ListView)sender;
                ////Deselect the item.
                list.SelectedItem = null;
                DependencyService.Get<ILoaderInterface>().Show("");
                // For a multiple-answer question only the tapped choice flips, and the other
                // choices keep their state.
                int index = ViewModel.SelectedQuestion.QuestionChoices.IndexOf(item);
                bool isSelected = item.IsSelected;
                if (isSelected)
                {
                    ViewModel.SelectedQuestion.QuestionChoices[index].IsSelected = false;
                }
                else
                {
                    ViewModel.SelectedQuestion.QuestionChoices[index].IsSelected = true;
                }

                var question = ViewModel.SelectedQuestion;
                ViewModel.SelectedQuestion = null;
                ViewModel.SelectedQuestion = question;
                DependencyService.Get<ILoaderInterface>().Hide();
            }
            catch (Exception err)
            {
                DependencyService.Get<ILoaderInterface>().Hide();
            }
        }

        private async void Permission()
        {
            try
            {
                // Storage permission is requested only when it is not already granted; the
                // request's result is not checked, and any error is swallowed.
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Storage);
                if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    await CrossPermissions.Current.RequestPermissionsAsync(Plugin.Permissions.Abstractions.Permission.Storage);
                }
            }
            catch (Exception err)
            {

            }
        }

        private void LinksListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                var dataItem = e.SelectedItem;
                if (dataItem == null)
                    return;

                var item = dataItem as QuizResourceLink;

                var list = (ListView)sender;
                ////Deselect the item.
                list.SelectedItem = null;
                // ResourceURL must parse as an absolute URI; a parse error is caught and the tap
                // has no effect.
                Device.OpenUri(new Uri(item.ResourceURL));
            }
            catch (Exception err)
            {

            }
        }

        async void Previous_Tapped(System.Object sender, EventArgs e)
        {
            try
            {
                if (_isBusy)
                {
                    return;
                }

                _isBusy = true;
                // Pops only this page, revealing the previous question page underneath, whose
                // OnAppearing then runs again.
                await Navigation.PopModalAsync(false);
                _isBusy = false;
            }
            catch (Exception err)
            {
                _isBusy = false;
            }
        }

        async void Next_Tapped(System.Object sender, EventArgs e)
        {
            try
            {
                // A hidden Next button is ignored before the busy check, so the flag is left
                // untouched.
                if(!ViewModel.IsNextVisible)
                {
                    return;
                }

                if (_isBusy)
                {
                    return;
                }

                _isBusy = true;

                if (ViewModel.IsQuestionView)
                {
                    // Answers are recorded only in question view; in answer view Next just moves
                    // through the pages.
                    ViewModel.SetAnswer();
                }

                // The last question has index Count - 1; with five questions, index 4 leads to
                // QuizEndPage. Otherwise the question at index + 1 opens, with IsAnswerView passed
                // as isPreview so review mode carries to the next page.
                if (ViewModel.SelectedQuestionIndex == ViewModel.QuizDetail.Questions.Count - 1)
                {
                    await Navigation.PushModalAsync(new QuizEndPage(ViewModel.QuizModel, ViewModel.QuizDetail), false);
                }
                else
                {
                    await Navigation.PushModalAsync(new QuizQuestionPage(ViewModel.QuizModel, ViewModel.QuizDetail, ViewModel.QuizDetail.Questions[ViewModel.SelectedQuestionIndex + 1], ViewModel.IsAnswerView), false);
                }
                _isBusy = false;
            }
            catch (Exception err)
            {
                _isBusy = false;
            }
        }
    }
}
