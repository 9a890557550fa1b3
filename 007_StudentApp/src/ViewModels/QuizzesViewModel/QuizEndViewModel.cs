using StudentApp.Models;

namespace StudentApp.ViewModels.QuizzesViewModel
{
    /// <summary>
    /// Backs the page after a quiz's last question. The countdown, its time-up submit and the
    /// closing of the quiz are the question pages' own, so it is a question view model with no
    /// question.
    /// </summary>
    public class QuizEndViewModel : QuizQuestionViewModel
    {
        public QuizEndViewModel(QuizList quiz, QuizDetailModel detail) : base(quiz, detail, null, null)
        {
        }

        public string EndTitle => QuizModel.QuizTitleDisplay;
    }
}
