using System;
using System.Threading.Tasks;
using System.Windows.Input;
using StudentApp.DataAccess;
using StudentApp.Helpers;
using StudentApp.Interfaces;
using StudentApp.Models;
using StudentApp.SupportingFiles;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;

namespace StudentApp.ViewModels.QuizzesViewModel
{
    /// <summary>
    /// Backs a quiz's front page: its details, resources and links, whether it can be taken again
    /// or its answers viewed, and hiding or unhiding it from the homework list.
    /// </summary>
    public class QuizFrontViewModel : BaseViewModel
    {
        private QuizList _quizModel;
        private QuizDetailModel _quizDetail;
        private QuizDetailModel _quizDetailPreview;

        public QuizFrontViewModel(QuizList quiz)
        {
            QuizModel = quiz;
            HideCommand = new Command(HideAction);
        }

        public ICommand HideCommand { get; set; }

        public QuizList QuizModel
        {
            get => _quizModel;
            set
            {
                SetProperty(ref _quizModel, value);
                OnPropertyChanged(nameof(IsHiddenIcon));
                OnPropertyChanged(nameof(IsRetakeAvailable));
                OnPropertyChanged(nameof(IsPreviewAvailable));
            }
        }

        public QuizDetailModel QuizDetail
        {
            get => _quizDetail;
            set
            {
                SetProperty(ref _quizDetail, value);
                OnPropertyChanged(nameof(IsResourcesAndLinksVisible));
                OnPropertyChanged(nameof(IsResourcesVisible));
                OnPropertyChanged(nameof(IsLinksVisible));
                OnPropertyChanged(nameof(ResourcesListViewHeight));
                OnPropertyChanged(nameof(LinksListViewHeight));
            }
        }

        /// <summary>
        /// The quiz with the pupil's answers, loaded only when viewing them is allowed.
        /// </summary>
        public QuizDetailModel QuizDetailPreview
        {
            get => _quizDetailPreview;
            set => SetProperty(ref _quizDetailPreview, value);
        }

        /// <summary>
        /// Attempts remain while RetakeCount is -1 (unlimited) or above AttemptNumber.
        /// </summary>
        public bool IsRetakeAvailable => QuizModel.RetakeCount == -1 || QuizModel.RetakeCount - QuizModel.AttemptNumber > 0;

        public bool IsPreviewAvailable => QuizModel.AttemptNumber > 0 && QuizModel.ShowAnswersAfterQuizCompleted;

        public bool IsResourcesVisible => QuizDetail?.Resources != null && QuizDetail.Resources.Count > 0;

        public bool IsLinksVisible => QuizDetail?.ResourceLinks != null && QuizDetail.ResourceLinks.Count > 0;

        public bool IsResourcesAndLinksVisible => IsResourcesVisible || IsLinksVisible;

        public double ResourcesListViewHeight => IsResourcesVisible ? (QuizDetail.Resources.Count * 40) + 5 : 0;

        public double LinksListViewHeight => IsLinksVisible ? (QuizDetail.ResourceLinks.Count * 40) + 5 : 0;

        /// <summary>
        /// The hide button: an eye and "Unhide" for a hidden quiz, a crossed eye and "Hide"
        /// otherwise.
        /// </summary>
        public HideOption IsHiddenIcon => QuizModel.IsHidden
            ? new HideOption { Icon = "ic_eye.png", Text = LocalizationResourceManager.Current["Common_Unhide"] }
            : new HideOption { Icon = "ic_eye_crossed.png", Text = LocalizationResourceManager.Current["Common_Hide"] };

        public class HideOption
        {
            public string Icon { get; set; }
            public string Text { get; set; }
        }

        /// <summary>
        /// Loads the quiz under a fresh token, and its answers when they may be viewed.
        /// </summary>
        public async Task LoadDetails()
        {
            try
            {
                DependencyService.Get<ILoaderInterface>().Show("");
                await Global.GetToken();
                QuizDetail = await QuizDataAccess.CallGetQuizDetailAPI(QuizModel.QuizID);
                if (IsPreviewAvailable)
                {
                    QuizDetailPreview = await QuizDataAccess.CallGetQuizDetailPreviewAPI(QuizModel.QuizID);
                }
                DependencyService.Get<ILoaderInterface>().Hide();
            }
            catch (Exception ex)
            {
                LoggerHelper.LogException(ex);
                DependencyService.Get<ILoaderInterface>().Hide();
            }
        }

        /// <summary>
        /// The archive call hides a shown quiz and unhides a hidden one; the button follows once
        /// the server has answered.
        /// </summary>
        private async void HideAction()
        {
            try
            {
                DependencyService.Get<ILoaderInterface>().Show("");
                await Global.GetToken();
                var result = await QuizDataAccess.PostArchiveQuiz(QuizModel.QuizID);
                if (result != null)
                {
                    QuizModel.IsHidden = !QuizModel.IsHidden;
                    OnPropertyChanged(nameof(IsHiddenIcon));
                }
                DependencyService.Get<ILoaderInterface>().Hide();
            }
            catch (Exception ex)
            {
                LoggerHelper.LogException(ex);
                DependencyService.Get<ILoaderInterface>().Hide();
            }
        }
    }
}
