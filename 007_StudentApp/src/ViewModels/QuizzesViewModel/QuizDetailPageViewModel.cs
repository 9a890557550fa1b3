/*
 * Runs one quiz on a page. The constructor uses the retake count and attempt number to choose
 * between play mode and view-only mode. QuizListAction loads the quiz through CallQuizDetailAPI
 * and then, in timed play, starts a countdown that ticks every second. Each question's choices get
 * a blank answer entry; UpdateCurrentProgress counts these entries, and CallSubmitQuizAPI flattens
 * them and sends them. Submission can be started by the timer running out or by the page.
 * StartedOnDateTime, IsTimeOver and QuizDetail are shared between the timer and submission, so
 * IsTimeOver stops a second submission.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Connectivity;
using Serilog;
using StudentApp.DataAccess;
using StudentApp.Helpers;
using StudentApp.Interfaces;
using StudentApp.Models;
using StudentApp.SupportingFiles;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;

namespace StudentApp.ViewModels.QuizzesViewModel
{
    public class QuizDetailPageViewModel : BaseViewModel
    {
        #region Properties For Quiz Detail

        /// <summary>
        /// Marks when the countdown starts. QuizListAction resets it once loading ends, and
        /// CallSubmitQuizAPI moves it after reading the elapsed time.
        /// </summary>
        public DateTime StartedOnDateTime { get; set; } = DateTime.Now;

        private string _quizTitle = "";

        private string _currentQuestionNumber = "";

        private double _currentProgress;

        private string _currentProgressValue = "";

        private string _score = "";

        private string _displayTimerString = "";

        /// <summary>
        /// Holds minutes. It starts at 30 and is replaced by the loaded quiz's TimeLimitation; a
        /// negative value keeps the timer off in QuizListAction.
        /// </summary>
        private int _timeLimit = 30;

        private QuizDetailModel _QuizDetail;

        private List<Question> _QuizQuestionsList;

        private int _QuizID;

        private bool _isPlay;

        private bool _isView;

        private bool _isBack;

        private bool _isNext;

        private bool _submitIsVisible;

        private bool _timerLabelIsVisible;

        /// <summary>
        /// CallSubmitQuizAPI sets this before its first await, so a timer that expires afterwards
        /// only stops and does not submit again.
        /// </summary>
        public bool IsTimeOver;

        /// <summary>
        /// Becomes true only when a submission succeeds and the answer preview is reloaded; every
        /// other outcome of CallSubmitQuizAPI leaves it false.
        /// </summary>
        public bool isReload;

        public DateTime EndsOnDateTime
        {
            // Derived on each read, so changing StartedOnDateTime or TimeLimit moves the deadline
            // at once; a start at 10:00 with a limit of 30 ends at 10:30.
            get { return StartedOnDateTime.AddMinutes(TimeLimit); }
        }

        public string QuizTitle
        {
            get { return _quizTitle; }
            set
            {
                _quizTitle = value;
                OnPropertyChanged("QuizTitle");
            }
        }

        public string CurrentQuestionNumber
        {
            get { return _currentQuestionNumber; }
            set
            {
                _currentQuestionNumber = value;
                OnPropertyChanged("CurrentQuestionNumber");
            }
        }

        public string CurrentProgressvalue
        {
            get { return _currentProgressValue; }
            set
            {
                _currentProgressValue = value;
                OnPropertyChanged("CurrentProgressvalue");
            }
        }

        public double CurrentProgress
        {
            get { return _currentProgress; }
            set
            {
                _currentProgress = value;
                OnPropertyChanged("CurrentProgress");
            }
        }

        public string Score
        {
            get { return _score; }
            set
            {
                _score = value;
                OnPropertyChanged("Score");
            }
        }

        /// <summary>
        /// This setter and the QuizQuestionsList setter raise no change notification, so the
        /// loading methods raise one for each property once the questions are filled.
        /// </summary>
        public QuizDetailModel QuizDetail
        {
            get { return _QuizDetail; }
            set
            {
                _QuizDetail = value;
            }
        }

        public List<Question> QuizQuestionsList
        {
            get { return _QuizQuestionsList; }
            set
            {
                _QuizQuestionsList = value;
            }
        }

        public int QuizID
        {
            get { return _QuizID; }
            set { SetProperty(ref _QuizID, value); }
        }

        /// <summary>
        /// Builds the label as the localized word followed by the page number, for example
        /// "Question 3". Submit is only ever switched on here, on the last page and in timed play.
        /// </summary>
        public void UpdateCurrentQuestionNumber(int currentPage)
        {
            var qustion = LocalizationResourceManager.Current["Common_Question"].ToString();
            CurrentQuestionNumber = string.Format("{0} {1}", qustion, currentPage);
            if (TimerLabelIsVisible && currentPage == QuizDetail.TotalQuestions)
            {
                SubmitLabelIsVisible = true;
            }
        }

        /// <summary>
        /// Starts from 0 and "0%" on every call, so in untimed mode the progress always reads as
        /// zero.
        /// </summary>
        public void UpdateCurrentProgress()
        {
            int attemptedCount = 0;
            CurrentProgress = 0.00;
            CurrentProgressvalue = "0%";
            if (TimerLabelIsVisible)
            {
                for (int i = 0; i < QuizDetail.Questions.Count; i++)
                {
                    for (int j = 0; j < QuizDetail.Questions[i].QuizQuestionAnswerUpdated.Count; j++)
                    {
                        // One answered choice is enough to count the question, and break stops
                        // scanning its other choices. An Answer of "false" in any letter case
                        // counts as unanswered.
                        if (QuizDetail.Questions[i].QuizQuestionAnswerUpdated[j].Answer.Length > 0 && QuizDetail.Questions[i].QuizQuestionAnswerUpdated[j].Answer.ToLower() != "false")
                        {
                            attemptedCount++;
                            break;
                        }
                    }
                }
                // The divisor is TotalQuestions, not the number of loaded questions. With 2 of 3
                // answered, the bar gets 0.666… and the label rounds 66.67 to "67%".
                if (attemptedCount > 0)
                {
                    CurrentProgress = (double)Decimal.Divide(attemptedCount, QuizDetail.TotalQuestions);
                    CurrentProgressvalue = Math.Round((double)Decimal.Divide(attemptedCount, QuizDetail.TotalQuestions) * 100).ToString() + "%";
                }
            }
        }

        public bool IsPlay
        {
            get { return _isPlay; }
            set { SetProperty(ref _isPlay, value); }
        }

        public bool IsView
        {
            get { return _isView; }
            set { SetProperty(ref _isView, value); }
        }

        public bool IsBack
        {
            get { return _isBack; }
            set { SetProperty(ref _isBack, value); }
        }

        public bool IsNext
        {
            get { return _isNext; }
            set { SetProperty(ref _isNext, value); }
        }

        public bool SubmitLabelIsVisible
        {
            get { return _submitIsVisible; }
            set { SetProperty(ref _submitIsVisible, value); }
        }

        public bool TimerLabelIsVisible
        {
            get { return _timerLabelIsVisible; }
            set { SetProperty(ref _timerLabelIsVisible, value); }
        }

        public string DisplayTimerString
        {
            get { return _displayTimerString; }
            set { SetProperty(ref _displayTimerString, value); }
        }

        public int TimeLimit
        {
            get { return _timeLimit; }
            set { _timeLimit = value; }
        }

        public void StartTimer()
        {
            // Device.StartTimer repeats the callback every second for as long as it returns true.
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                var timeLeft = EndsOnDateTime - DateTime.Now;
                // Whole minutes followed by seconds; 4 minutes and 7 seconds left displays as
                // "4:07".
                DisplayTimerString = ((int)timeLeft.TotalMinutes).ToString() + timeLeft.ToString(@"\:ss");
                if (timeLeft.TotalSeconds > 0)
                    return true;


                // The submission is started without being awaited, so this tick returns false and
                // the timer stops while the alert and the upload carry on.
                if (!IsTimeOver)
                    CallSubmitApiOnTimer();

                return false;
            });
        }

        /// <summary>
        /// The time-up alert has only an OK button, so the user cannot decline. Without a
        /// connection the quiz is not submitted; only a second alert is shown.
        /// </summary>
        public async Task CallSubmitApiOnTimer()
        {
            var alertMessageTitle = LocalizationResourceManager.Current["Common_TimeUp"];
            var alertMessage = LocalizationResourceManager.Current["QuizDetailPageViewModel_AskSubmitQuiz"];
            var alertCancelMessage = LocalizationResourceManager.Current["Common_OK"];
            await Application.Current.MainPage.DisplayAlert(alertMessageTitle, alertMessage, alertCancelMessage);

            if (CrossConnectivity.Current.IsConnected)
            {
                DependencyService.Get<ILoaderInterface>().Show("");
                await CallSubmitQuizAPI();
                DependencyService.Get<ILoaderInterface>().Hide();
            }
            else
            {
                alertMessage = LocalizationResourceManager.Current["Common_NoInternetConnection"];
                alertCancelMessage = LocalizationResourceManager.Current["Common_OK"];
                await Application.Current.MainPage.DisplayAlert("", alertMessage, alertCancelMessage);
            }

        }

        #endregion

        /// <summary>
        /// A RetakeCount of -1 always allows play. Otherwise play is allowed while retakes remain:
        /// RetakeCount 3 with AttemptNumber 2 leaves 1, so play; AttemptNumber 3 leaves 0, so
        /// view-only.
        /// </summary>
        public QuizDetailPageViewModel(QuizList quizlist)
        {
            this.QuizID = quizlist.QuizID;
            this.QuizTitle = quizlist.QuizTitle;
            if (quizlist.RetakeCount == -1)
            {
                this.IsPlay = true;
                this.IsView = false;
            }
            else if ((quizlist.RetakeCount - quizlist.AttemptNumber) > 0)
            {
                this.IsPlay = true;
                this.IsView = false;
            }
            else
            {
                this.IsPlay = false;
                this.IsView = true;
            }
        }

        public async Task QuizListAction()
        {
            try
            {
                // Stops a second load from starting while one is still running.
                if (IsBusy)
                    return;

                if (CrossConnectivity.Current.IsConnected)
                {
                    IsBusy = true;

                    DependencyService.Get<ILoaderInterface>().Show("");
                    await CallQuizDetailAPI();
                    IsBusy = false;
                    DependencyService.Get<ILoaderInterface>().Hide();

                    // TimeLimit now holds the loaded quiz's value, so a limit of 0 or more
                    // together with a playable quiz starts the countdown. The start time is reset
                    // so that the time spent loading is not counted.
                    if (this.TimeLimit > -1 && this.QuizDetail.IsPlay == true)
                    {
                        TimerLabelIsVisible = true;
                        StartedOnDateTime = DateTime.Now;
                        StartTimer();
                    }
                    else
                    {
                        TimerLabelIsVisible = false;
                    }

                }
                else
                {
                    var alertMessage = LocalizationResourceManager.Current["Common_NoInternetConnection"];
                    var alertCancel = LocalizationResourceManager.Current["Common_OK"];
                    await Application.Current.MainPage.DisplayAlert(
                            "", alertMessage, alertCancel);
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.LogException(ex);
                IsBusy = false;
            }
        }

        /// <summary>
        /// In play mode this fetches the detail and then records an attempt; view-only mode fetches
        /// the preview instead. Each question then gets one blank answer entry per choice, carrying
        /// that choice's question and choice IDs, plus a localized label. A question with 4 choices
        /// gets 4 entries whose Answer is "" and whose time is 0.
        /// </summary>
        public async Task CallQuizDetailAPI()
        {
            try
            {
                await Global.GetToken();

                if (IsPlay)
                {
                    this.QuizDetail = await QuizDataAccess.CallGetQuizDetailAPI(QuizID);
                    await QuizDataAccess.CallPostQuizAttemptAPI(QuizID);
                }
                else
                {
                    this.QuizDetail = await QuizDataAccess.CallGetQuizDetailPreviewAPI(QuizID);
                }

                for (int i = 0; i < QuizDetail.Questions.Count; i++)
                {
                    List<QuizQuestionAnswerUpdated> QuestionAnswer = new List<QuizQuestionAnswerUpdated>();
                    for (int j = 0; j < QuizDetail.Questions[i].QuestionChoices.Count; j++)
                    {
                        QuizQuestionAnswerUpdated obj = new QuizQuestionAnswerUpdated();
                        obj.QuizQuestionID = QuizDetail.Questions[i].QuestionChoices[j].QuizQuestionID;
                        obj.QuizQuestionChoiceID = QuizDetail.Questions[i].QuestionChoices[j].QuizQuestionChoiceID;
                        obj.Answer = "";
                        obj.TimeTakenInSeconds = 0;
                        QuestionAnswer.Add(obj);
                    }
                    // Replaces whatever answer list the response carried, so answering always
                    // starts from blanks.
                    QuizDetail.Questions[i].QuizQuestionAnswerUpdated = QuestionAnswer;

                    var qustion = LocalizationResourceManager.Current["Common_Question"].ToString();
                    QuizDetail.Questions[i].QuestionNumber = string.Format("{0} {1}", qustion, i + 1);
                }
                this.QuizQuestionsList = QuizDetail.Questions;
                this.TimeLimit = this.QuizDetail.TimeLimitation;

                // With a single question both navigation buttons are turned off; with any other
                // count both are turned on.
                if (this.QuizQuestionsList != null)
                {
                    if (this.QuizQuestionsList.Count == 1)
                    {
                        IsBack = false;
                        IsNext = false;
                    }
                    else
                    {
                        IsBack = true;
                        IsNext = true;
                    }
                }

                OnPropertyChanged("QuizDetail");
                OnPropertyChanged("QuizQuestionsList");
            }
            catch (Exception ex)
            {
                // Errors are logged and shown with the exception's own message. QuizDetail keeps
                // whatever value it already had.
                LoggerHelper.LogException(ex);
                var alertHeading = LocalizationResourceManager.Current["Common_Error"];
                var alertCancel = LocalizationResourceManager.Current["Common_OK"];
                await Application.Current.MainPage.DisplayAlert(
                        alertHeading, ex.Message, alertCancel);
            }

        }

        /// <summary>
        /// Reads the elapsed time from StartedOnDateTime, sets IsTimeOver before any await, then
        /// sends every answer entry of every question. Two questions with 4 and 3 choices give 7
        /// entries. Each entry and the quiz total get the whole seconds, so 125.8 s becomes 125.
        /// </summary>
        public async Task CallSubmitQuizAPI()
        {
            try
            {
                // Elapsed time is taken before StartedOnDateTime is moved.
                var timeTaken = DateTime.Now - StartedOnDateTime;
                //we decrease one minut to have timetaken more than question.
                StartedOnDateTime = DateTime.Now.AddMinutes(-1);
                IsTimeOver = true;
                await Global.GetToken();

                List<QuizQuestionAnswerUpdated> objListQuizQuestionAnswerUpdated = new List<QuizQuestionAnswerUpdated>();
                for (int i = 0; i < QuizDetail.Questions.Count; i++)
                {
                    for (int j = 0; j < QuizDetail.Questions[i].QuizQuestionAnswerUpdated.Count; j++)
                    {
                        // Every choice receives the same elapsed seconds value, not a
                        // per-question time.
                        QuizDetail.Questions[i].QuizQuestionAnswerUpdated[j].TimeTakenInSeconds = (int)timeTaken.TotalSeconds;
                        objListQuizQuestionAnswerUpdated.Add(QuizDetail.Questions[i].QuizQuestionAnswerUpdated[j]);
                    }
                }

                // Only this exact status string counts as success; any other result closes the
                // modal with isReload false.
                var status = await QuizDataAccess.CallPostQuizSubmitAPI(QuizID, (int)timeTaken.TotalSeconds, objListQuizQuestionAnswerUpdated);
                if (status == "quiz Submitted successfully")
                {
                    // The preview is reloaded only when answers are shown after completion and
                    // this submission used the last retake. AttemptNumber comes from the detail
                    // loaded before submitting: RetakeCount 2 with AttemptNumber 1 gives 2 == 2,
                    // so the preview is reloaded.
                    if (this.QuizDetail.ShowAnswersAfterQuizCompleted == true && this.QuizDetail.RetakeCount == (this.QuizDetail.AttemptNumber + 1))
                    {
                        // The reloaded preview gets the same blank entries and labels as in
                        // CallQuizDetailAPI.
                        this.QuizDetail = await QuizDataAccess.CallGetQuizDetailPreviewAPI(QuizID);

                        for (int i = 0; i < QuizDetail.Questions.Count; i++)
                        {
                            List<QuizQuestionAnswerUpdated> QuestionAnswer = new List<QuizQuestionAnswerUpdated>();
                            for (int j = 0; j < QuizDetail.Questions[i].QuestionChoices.Count; j++)
                            {
                                QuizQuestionAnswerUpdated obj = new QuizQuestionAnswerUpdated();
                                obj.QuizQuestionID = QuizDetail.Questions[i].QuestionChoices[j].QuizQuestionID;
                                obj.QuizQuestionChoiceID = QuizDetail.Questions[i].QuestionChoices[j].QuizQuestionChoiceID;
                                obj.Answer = "";
                                obj.TimeTakenInSeconds = 0;
                                QuestionAnswer.Add(obj);
                            }
                            QuizDetail.Questions[i].QuizQuestionAnswerUpdated = QuestionAnswer;

                            var qustion = LocalizationResourceManager.Current["Common_Question"].ToString();
                            QuizDetail.Questions[i].QuestionNumber = string.Format("{0} {1}", qustion, i + 1);
                        }
                        this.QuizQuestionsList = QuizDetail.Questions;
                        // Hiding the timer label also turns off progress counting and the Submit
                        // switch in the update methods.
                        this.TimerLabelIsVisible = false;

                        OnPropertyChanged("QuizDetail");
                        OnPropertyChanged("QuizQuestionsList");

                        this.isReload = true;
                    }
                    else
                    {
                        this.isReload = false;
                    }

                    // The modal closes on both success paths; the caller can read isReload to tell
                    // them apart.
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                }
                else
                {
                    this.isReload = false;
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.LogException(ex);
                var alertHeading = LocalizationResourceManager.Current["Common_Error"];
                var alertCancel = LocalizationResourceManager.Current["Common_OK"];
                await Application.Current.MainPage.DisplayAlert(
                        alertHeading, ex.Message, alertCancel);
                // On failure the modal stays open after the error alert.
                this.isReload = false;
            }
        }
    }
}
