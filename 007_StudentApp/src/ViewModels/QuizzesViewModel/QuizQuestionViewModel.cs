/*
 * Drives one quiz question screen, used both while the student answers and, in answer view, to
 * replay the stored answers and grade them. The constructor sets the quiz, detail and mode before
 * SelectedQuestion, whose setter raises the dependent notifications and calls SetQuestion.
 * SetQuestion sets the navigation flags and, for fill-in-the-blanks, builds labels and entries
 * into the supplied FlexLayout. Answers live in Global.CurrentQuizAnswers: SetAnswer rewrites this
 * question's rows there, and SetPreviewAnswer reads them back to restore input and color the
 * choices. A one-second timer counts down to the quiz deadline and, at zero, submits through
 * TimeUp and pops every modal page.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;
using Xamarin.Forms;
using StudentApp.Models;
using StudentApp.SupportingFiles;
using System.Timers;
using StudentApp.Views;

namespace StudentApp.ViewModels.QuizzesViewModel
{
    public class QuizQuestionViewModel : BaseViewModel
    {
        Models.QuizList _quiz;
        /// <summary>
        /// Formats a localized string with the question's SortOrder, using the question wording in
        /// question view and the preview wording in answer view; with no question it is empty.
        /// </summary>
        public string QuestionTitle
        {
            get
            {
                if (SelectedQuestion == null)
                {
                    return "";
                }
                if (IsQuestionView)
                {
                    return string.Format(Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["QuizDetailPageViewModel_QuizQuestion"], SelectedQuestion.SortOrder);
                }
                else
                {
                    return string.Format(Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["QuizDetailPageViewModel_QuestionPreview"], SelectedQuestion.SortOrder);
                }
            }
        }
        public Models.QuizList QuizModel
        {
            get { return _quiz; }
            set
            {
                _quiz = value;
                OnPropertyChanged("QuizModel");
            }
        }
        Models.QuizDetailModel _quizDetail;
        /// <summary>
        /// Besides QuizDetail, the setter re-raises the resource and link notifications so bound
        /// heights and visibility are read again.
        /// </summary>
        public Models.QuizDetailModel QuizDetail
        {
            get { return _quizDetail; }
            set
            {
                _quizDetail = value;
                OnPropertyChanged("QuizDetail");

                OnPropertyChanged("ResourcesListViewHeight");
                OnPropertyChanged("LinksListViewHeight");
                OnPropertyChanged("IsResourcesAndLinksVisible");
                OnPropertyChanged("IsResourcesVisible");
                OnPropertyChanged("IsLinksVisible");

            }
        }
        public bool IsPlay { get; set; }

        /// <summary>
        /// Each resource row is given 40 units plus 5 spare, so 3 resources give 3 × 40 + 5 = 125;
        /// with no question or a null or empty list the height is 0 and the list takes no space.
        /// </summary>
        public double ResourcesListViewHeight
        {
            get
            {
                if (SelectedQuestion == null || SelectedQuestion.QuestionResources == null || SelectedQuestion.QuestionResources.Count == 0)
                {
                    return 0;
                }
                return (SelectedQuestion.QuestionResources.Count * 40) + 5; ;
            }
        }
        /// <summary>
        /// Same sizing as the resources list, applied to the links, so 2 links give 2 × 40 + 5 =
        /// 85.
        /// </summary>
        public double LinksListViewHeight
        {
            get
            {
                if (SelectedQuestion == null || SelectedQuestion.QuestionResourceLinks == null || SelectedQuestion.QuestionResourceLinks.Count == 0)
                {
                    return 0;
                }
                return (SelectedQuestion.QuestionResourceLinks.Count * 40) + 5; ;
            }
        }
        /// <summary>
        /// True when at least one of the two lists has items, so the shared section hides only when
        /// both are empty.
        /// </summary>
        public bool IsResourcesAndLinksVisible
        {
            get
            {
                if (IsResourcesVisible || IsLinksVisible)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        public bool IsResourcesVisible
        {
            get
            {
                if (SelectedQuestion == null || SelectedQuestion.QuestionResources == null || SelectedQuestion.QuestionResources.Count == 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }
        public bool IsLinksVisible
        {
            get
            {
                if (SelectedQuestion == null || SelectedQuestion.QuestionResourceLinks == null || SelectedQuestion.QuestionResourceLinks.Count == 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        Models.Question _question;
        /// <summary>
        /// Setting a question notifies every property computed from it and then runs SetQuestion,
        /// which needs QuizDetail, IsAnswerView and, for fill-in-the-blanks, FlexFillBlanks already
        /// in place.
        /// </summary>
        public Models.Question SelectedQuestion
        {
            get { return _question; }
            set
            {
                _question = value;
                OnPropertyChanged("SelectedQuestion");
                OnPropertyChanged("QuestionTitle");
                OnPropertyChanged("IsChoice");
                OnPropertyChanged("IsBlanks");
                OnPropertyChanged("IsMultiple");
                OnPropertyChanged("IsSingle");

                OnPropertyChanged("ResourcesListViewHeight");
                OnPropertyChanged("LinksListViewHeight");
                OnPropertyChanged("IsResourcesAndLinksVisible");
                OnPropertyChanged("IsResourcesVisible");
                OnPropertyChanged("IsLinksVisible");

                OnPropertyChanged("MarksAvailable");
                SetQuestion();
            }
        }
        string _singleAnswerText = "";
        /// <summary>
        /// Adds up every choice's Score and picks the singular or plural localized text. For
        /// example, scores 1, 0 and 2 sum to 3 and use the plural key, a sum of 1 uses the singular
        /// key, and a sum of 0 or below returns empty.
        /// </summary>
        public string MarksAvailable
        {
            get
            {
                if (SelectedQuestion == null || SelectedQuestion.QuestionChoices == null || SelectedQuestion.QuestionChoices.Count == 0)
                {
                    return "";
                }
                int score = SelectedQuestion.QuestionChoices.Sum(c => c.Score);
                if (score == 0)
                {
                    return "";
                }
                else if (score == 1)
                {
                    return string.Format(Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["QuizDetailPageViewModel_MarkAvailable"], score);
                }
                else if (score > 1)
                {
                    return string.Format(Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["QuizDetailPageViewModel_MarksAvailable"], score);
                }
                return "";
            }
        }
        /// <summary>
        /// Sized like the other lists, at 40 per choice plus 5, so 4 choices give 165.
        /// </summary>
        public double QuestionChoicesHeight
        {
            get
            {
                if (SelectedQuestion == null || SelectedQuestion.QuestionChoices == null || SelectedQuestion.QuestionChoices.Count == 0)
                {
                    return 0;
                }
                return (SelectedQuestion.QuestionChoices.Count * 40) + 5;
            }
        }

        /// <summary>
        /// The four type flags compare QuizQuestionType with 1 to 4 and read SelectedQuestion
        /// without a null check, so a question must be set before they are read.
        /// </summary>
        public bool IsChoice
        {
            get
            {
                return SelectedQuestion.QuizQuestionType == 1;
            }
        }
        public bool IsBlanks
        {
            get
            {
                return SelectedQuestion.QuizQuestionType == 2;
            }
        }
        public bool IsMultiple
        {
            get
            {
                return SelectedQuestion.QuizQuestionType == 3;
            }
        }
        public bool IsSingle
        {
            get
            {
                return SelectedQuestion.QuizQuestionType == 4;
            }
        }
        public string SingleAnswerText
        {
            get
            {
                return _singleAnswerText;
            }
            set
            {
                _singleAnswerText = value;
                OnPropertyChanged("SingleAnswerText");
            }
        }
        bool _isAnswerView;
        /// <summary>
        /// Answer view is the read-only preview mode; IsQuestionView is its inverse and is notified
        /// together with it.
        /// </summary>
        public bool IsAnswerView
        {
            get { return _isAnswerView; }
            set
            {
                _isAnswerView = value;
                OnPropertyChanged("IsAnswerView");
                OnPropertyChanged("IsQuestionView");
            }
        }
        /// <summary>
        /// The navigation flags start visible and are only ever turned off, and only by
        /// SetQuestion.
        /// </summary>
        public bool IsPreviousVisible { get; set; } = true;
        public bool IsNextVisible { get; set; } = true;
        public bool IsQuestionView
        {
            get { return !IsAnswerView; }
        }
        /// <summary>
        /// Position of SelectedQuestion in QuizDetail.Questions as found by SetQuestion; it stays
        /// -1 if the question is not in that list.
        /// </summary>
        public int SelectedQuestionIndex { get; set; } = -1;

        bool _isTimerVisible = false;
        public bool IsTimerEnabled
        {
            get { return _isTimerVisible; }
            set
            {
                _isTimerVisible = value;
                OnPropertyChanged("IsTimerEnabled");
            }
        }
        /// <summary>
        /// Shows minutes and seconds left; it stays at 00:00 until SetStartTime or a timer tick
        /// finds the deadline still ahead.
        /// </summary>
        string _timerText = "00:00";
        public string TimerText
        {
            get { return _timerText; }
            set
            {
                _timerText = value;
                OnPropertyChanged("TimerText");
            }
        }
        /// <summary>
        /// Seconds used so far, computed as the time limit minus the rounded seconds remaining.
        /// </summary>
        public int TimeTakenInSeconds { get; set; }

        bool _isResultVisible = false;

        /// <summary>
        /// Set true by SetPreviewAnswer once a question that has choices is graded.
        /// </summary>
        public bool IsResultVisible
        {
            get { return _isResultVisible; }
            set
            {
                _isResultVisible = value;
                OnPropertyChanged("IsResultVisible");
            }
        }
        public string ResultText
        {
            get
            {
                if (Result == false)
                {
                    return Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["QuizDetailPageViewModel_IncorrectAnswer"];
                }
                return Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["QuizDetailPageViewModel_Correct_Answer"];
            }
        }
        bool _result = false;
        /// <summary>
        /// Setting Result also notifies ResultText and ResultColor, which are both derived from it.
        /// </summary>
        public bool Result
        {
            get { return _result; }
            set
            {
                _result = value;
                OnPropertyChanged("Result");
                OnPropertyChanged("ResultText");
                OnPropertyChanged("ResultColor");
            }
        }
        /// <summary>
        /// Background for the result banner; the true value is the one SetPreviewAnswer gives
        /// correctly answered choices and blanks, and the false value the one it gives wrong ones.
        /// </summary>
        public string ResultColor
        {
            get
            {
                if (Result == false)
                {
                    return "#FFCCC7";
                }
                return "#D9F7BE";
            }
        }
        /// <summary>
        /// Container that receives the fill-in-the-blanks words; it must be supplied before
        /// SelectedQuestion is set.
        /// </summary>
        public FlexLayout FlexFillBlanks { get; set; }
        /// <summary>
        /// Blank controls in the order their bracketed words appear in the question text;
        /// BlankEntryList[i] is paired with QuestionChoices[i] when answers are saved and replayed.
        /// On iOS no frames are made, so BlankFrameList stays empty there.
        /// </summary>
        public List<Frame> BlankFrameList { get; set; } = new List<Frame>();
        public List<Entry> BlankEntryList { get; set; } = new List<Entry>();

        string _answerExplanation = "";
        /// <summary>
        /// isPreview selects answer view, where the timer is off and the stored answers are
        /// replayed and graded.
        /// </summary>
        public QuizQuestionViewModel(Models.QuizList quiz, Models.QuizDetailModel detail, Models.Question question, FlexLayout flex, bool isPreview = false)
        {
            QuizModel = quiz;
            QuizDetail = detail;
            IsAnswerView = isPreview;
            FlexFillBlanks = flex;
            // The question is set last because its setter calls SetQuestion, which reads the
            // question list and mode and, for fill-in-the-blanks, adds controls to the FlexLayout
            // assigned just above.
            this.SelectedQuestion = question;
            if (IsAnswerView)
            {
                IsTimerEnabled = false;
            }
            else
            {
                // A TimeLimitation of -1 means no countdown; any other value enables it and fills
                // in the first TimerText from the deadline. Ticking itself begins only when
                // StartTimer is called.
                if (QuizModel.TimeLimitation == -1)
                {
                    IsTimerEnabled = false;
                }
                else
                {
                    IsTimerEnabled = true;
                    SetStartTime();
                }
            }
            // Replaying answers runs after SetQuestion has built the blank entries it writes into.
            if (IsAnswerView)
            {
                SetPreviewAnswer();
            }
        }
        bool _isExplanationVisible = false;
        /// <summary>
        /// The explanation section stays hidden unless SetPreviewAnswer finds an AnswerSummary.
        /// </summary>
        public bool IsExplanationVisible
        {
            get { return _isExplanationVisible; }
            set
            {
                _isExplanationVisible = value;
                OnPropertyChanged("IsExplanationVisible");
            }
        }
        public string AnswerExplanation
        {
            get { return _answerExplanation; }
            set
            {
                _answerExplanation = value;
                OnPropertyChanged("AnswerExplanation");
            }
        }
        /// <summary>
        /// The first block restores the student's stored answers into the controls. The second runs
        /// only when the quiz detail allows answers after completion, and it grades the question
        /// and colors each choice or blank.
        /// </summary>
        public void SetPreviewAnswer()
        {
            try
            {
                if (SelectedQuestion.IsMultipleChoice || SelectedQuestion.IsMultipleAnswer)
                {
                    // A choice is marked selected when any stored row for its ID reads true in any
                    // letter case, matching the True/False text SetAnswer writes.
                    for (int i = 0; i < SelectedQuestion.QuestionChoices.Count; i++)
                    {
                        var ans = SelectedQuestion.QuizQuestionAnswer.Where(a => a.QuizQuestionChoiceID == SelectedQuestion.QuestionChoices[i].QuizQuestionChoiceID && a.Answer.ToLower() == "true");
                        if (ans != null && ans.ToList() != null && ans.ToList().Count > 0)
                        {
                            SelectedQuestion.QuestionChoices[i].IsSelected = true;
                        }
                    }
                }
                else if (SelectedQuestion.IsSingleAnswer)
                {
                    // Only the first stored row for this question is used; SetAnswer writes one
                    // row per choice, all holding the same text.
                    var ans = SelectedQuestion.QuizQuestionAnswer.Where(a => a.QuizQuestionID == SelectedQuestion.QuizQuestionID);
                    if (ans != null && ans.ToList() != null && ans.ToList().Count > 0)
                    {
                        SingleAnswerText = Common.HandleSpecialCharacters(ans.ToList()[0].Answer);
                    }
                }
                else if (SelectedQuestion.IsFillInTheBlanks)
                {
                    // Each choice fills the blank entry at the same index, so the blanks in the
                    // text must match the choices in count and order.
                    for (int i = 0; i < SelectedQuestion.QuestionChoices.Count; i++)
                    {
                        var ans = SelectedQuestion.QuizQuestionAnswer.Where(a => a.QuizQuestionChoiceID == SelectedQuestion.QuestionChoices[i].QuizQuestionChoiceID);
                        if (ans != null && ans.ToList() != null && ans.ToList().Count > 0)
                        {
                            BlankEntryList[i].Text = ans.ToList()[0].Answer;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
            try
            {
                if (QuizDetail.ShowAnswersAfterQuizCompleted)
                {
                    // A question with no choices shows no result and no explanation.
                    if (SelectedQuestion.QuestionChoices == null || SelectedQuestion.QuestionChoices.Count == 0)
                    {
                        return;
                    }
                    IsResultVisible = true;
                    // The explanation shows only when AnswerSummary has text, and it goes through
                    // the same special-character handling as the other displayed text.
                    if (!string.IsNullOrEmpty(SelectedQuestion.AnswerSummary))
                    {
                        IsExplanationVisible = true;
                        AnswerExplanation = Common.HandleSpecialCharacters(SelectedQuestion.AnswerSummary);
                    }
                    if (SelectedQuestion.IsSingleAnswer)
                    {
                        // With no choice flagged correct, grading stops here and Result keeps its
                        // current value.
                        var correctanswer = SelectedQuestion.QuestionChoices.Where(c => c.isCorrectAnswer);
                        if (correctanswer != null && correctanswer.ToList() != null && correctanswer.ToList().Count == 0)
                        {
                            return;
                        }
                        // Each correct choice's description is compared, exactly and
                        // case-sensitively, with the typed answer; Result stays false if none
                        // matches.
                        if (correctanswer.Any(c => SingleAnswerText == c.ChoiceDescription))
                        {
                            Result = true;
                        }
                    }
                    else if (SelectedQuestion.IsMultipleChoice || SelectedQuestion.IsMultipleAnswer)
                    {
                        var correctanswer = SelectedQuestion.QuestionChoices.Where(c => c.isCorrectAnswer);
                        if (correctanswer != null && correctanswer.ToList() != null && correctanswer.ToList().Count == 0)
                        {
                            return;
                        }
                        // The student must pick every correct choice and no other: the IDs of the
                        // correct choices are compared with the IDs of the stored rows marked
                        // true.
                        List<int> correctQuestionChoices = correctanswer.Select(c => c.QuizQuestionChoiceID).ToList();

                        // Rows marked true are taken from all of this question's stored answers;
                        // with none, the student list stays empty and the comparison fails.
                        var studentAnswer = SelectedQuestion.QuizQuestionAnswer.Where(a => a.Answer.ToLower() == "true");
                        List<int> studentQuestionChoices = new List<int>();
                        if (studentAnswer != null && studentAnswer.ToList() != null && studentAnswer.ToList().Count > 0)
                        {
                            studentQuestionChoices = studentAnswer.Select(c => c.QuizQuestionChoiceID).ToList();
                        }

                        // Both lists are sorted before SequenceEqual, so order does not matter;
                        // for example [3,5] and [5,3] match.
                        if (correctQuestionChoices.OrderBy(c => c).SequenceEqual(studentQuestionChoices.OrderBy(c => c)))
                        {
                            Result = true;
                        }
                        else
                        {
                            Result = false;
                        }

                        // Picked and correct gets the correct color, correct but missed or picked
                        // but wrong gets the wrong color, and a choice neither correct nor picked
                        // stays White. For example, with correct {3,5} and picked {5,7}, choice 5
                        // gets the correct color, 3 and 7 the wrong color, and the rest White.
                        for (int i = 0; i < SelectedQuestion.QuestionChoices.Count; i++)
                        {
                            var choiceid = SelectedQuestion.QuestionChoices[i].QuizQuestionChoiceID;

                            if (correctQuestionChoices.Contains(choiceid) && studentQuestionChoices.Contains(choiceid))
                            {
                                SelectedQuestion.QuestionChoices[i].PreviewColor = "#D9F7BE";
                            }
                            else if (correctQuestionChoices.Contains(choiceid) && !studentQuestionChoices.Contains(choiceid))
                            {
                                SelectedQuestion.QuestionChoices[i].PreviewColor = "#FFCCC7";
                            }
                            else if (!correctQuestionChoices.Contains(choiceid) && studentQuestionChoices.Contains(choiceid))
                            {
                                SelectedQuestion.QuestionChoices[i].PreviewColor = "#FFCCC7";
                            }
                            else if (!correctQuestionChoices.Contains(choiceid) && !studentQuestionChoices.Contains(choiceid))
                            {
                                SelectedQuestion.QuestionChoices[i].PreviewColor = "White";
                            }
                        }
                    }
                    else if (SelectedQuestion.IsFillInTheBlanks)
                    {
                        // Every blank must match for Result to be true; one wrong or missing
                        // answer sets allcorrect to false.
                        bool allcorrect = true;
                        for (int i = 0; i < SelectedQuestion.QuestionChoices.Count; i++)
                        {
                            var ans = SelectedQuestion.QuizQuestionAnswer.Where(a => a.QuizQuestionChoiceID == SelectedQuestion.QuestionChoices[i].QuizQuestionChoiceID);
                            if (ans != null && ans.ToList() != null && ans.ToList().Count > 0)
                            {
                                BlankEntryList[i].Text = ans.ToList()[0].Answer;
                                var add = ans.ToList()[0].Answer;
                                // The expected text is the description of the choice at this
                                // index, and the comparison ignores letter case, unlike the exact
                                // match used for single answers.
                                var correctText = SelectedQuestion.QuestionChoices.Where(c => c.isCorrectAnswer && c.QuizQuestionChoiceID == SelectedQuestion.QuestionChoices[i].QuizQuestionChoiceID).ToList()[0].ChoiceDescription;
                                if (add.ToLower() == correctText.ToLower())
                                {
                                    // The color goes on the Frame on Android and on the Entry on
                                    // iOS, matching the controls SetFillInBlanksQuestion created
                                    // on each platform.
                                    if (Device.RuntimePlatform == Device.Android)
                                    {
                                        BlankFrameList[i].BackgroundColor = Color.FromHex("#D9F7BE");
                                    }
                                    else if (Device.RuntimePlatform == Device.iOS)
                                    {
                                        BlankEntryList[i].BackgroundColor = Color.FromHex("#D9F7BE");
                                    }
                                }
                                else
                                {
                                    if (Device.RuntimePlatform == Device.Android)
                                    {
                                        BlankFrameList[i].BackgroundColor = Color.FromHex("#FFCCC7");
                                    }
                                    else if (Device.RuntimePlatform == Device.iOS)
                                    {
                                        BlankEntryList[i].BackgroundColor = Color.FromHex("#FFCCC7");
                                    }
                                    allcorrect = false;
                                }
                            }
                            else
                            {
                                // A blank with no stored answer counts as wrong.
                                if (Device.RuntimePlatform == Device.Android)
                                {
                                    BlankFrameList[i].BackgroundColor = Color.FromHex("#FFCCC7");
                                }
                                else if (Device.RuntimePlatform == Device.iOS)
                                {
                                    BlankEntryList[i].BackgroundColor = Color.FromHex("#FFCCC7");
                                }
                                allcorrect = false;
                            }
                        }
                        Result = allcorrect;
                    }
                }
            }
            catch (Exception ex)
            {
            }

        }

        /// <summary>
        /// Sets the first countdown text once without starting the timer; when the deadline
        /// (QuizStartTime plus TimeLimitationSeconds) has passed, TimerText and TimeTakenInSeconds
        /// are left unchanged. For example, a 600-second limit started 150 seconds ago leaves 450
        /// seconds, so TimeTakenInSeconds is 600 - 450 = 150 and TimerText is 07:30.
        /// </summary>
        public void SetStartTime()
        {
            try
            {
                if (IsTimerEnabled == false)
                {
                    return;
                }
                if (QuizDetail.QuizStartTime.AddSeconds(QuizDetail.TimeLimitationSeconds) > DateTime.Now)
                {
                    TimeSpan ts = (QuizDetail.QuizStartTime.AddSeconds(QuizDetail.TimeLimitationSeconds) - DateTime.Now);
                    double totalsec = ts.TotalSeconds;
                    TimeTakenInSeconds = QuizDetail.TimeLimitationSeconds - int.Parse(totalsec.ToString("0"));
                    // Whole hours are folded into the minutes, so 1 h 5 min left shows as "65:00".
                    TimerText = ((int)ts.TotalMinutes).ToString("00") + ":" + ts.Seconds.ToString("00");
                }
            }
            catch (Exception)
            {
            }
        }
        public bool IsTimerRunning { get; set; } = false;
        /// <summary>
        /// The IsTimerRunning check keeps a second call from starting another one-second timer
        /// while one is active.
        /// </summary>
        public void StartTimer()
        {
            try
            {
                if (IsTimerRunning)
                {
                    return;
                }
                IsTimerRunning = true;
                // Device.StartTimer repeats the callback while it returns true; returning false
                // ends it, which happens after StopTimer clears the flag or once the deadline is
                // reached.
                Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                {
                    if (IsTimerRunning == false)
                    {
                        return false;
                    }
                    // At or past the deadline the text is zeroed and the flag cleared before
                    // TimeUp, so no further tick runs.
                    if (QuizDetail.QuizStartTime.AddSeconds(QuizDetail.TimeLimitationSeconds) <= DateTime.Now)
                    {
                        TimerText = "00:00";
                        IsTimerRunning = false;
                        TimeUp();
                        return false;
                    }
                    // Uses the same arithmetic as SetStartTime, recomputed from the clock on each
                    // tick rather than by counting ticks.
                    TimeSpan ts = (QuizDetail.QuizStartTime.AddSeconds(QuizDetail.TimeLimitationSeconds) - DateTime.Now);
                    double totalsec = ts.TotalSeconds;
                    TimeTakenInSeconds = QuizDetail.TimeLimitationSeconds - int.Parse(totalsec.ToString("0"));
                    TimerText = ((int)ts.TotalMinutes).ToString("00") + ":" + ts.Seconds.ToString("00");
                    return true;
                });
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Takes effect on the next tick, when the callback sees the flag and returns false.
        /// </summary>
        public void StopTimer()
        {
            IsTimerRunning = false;
        }
        /// <summary>
        /// Finds the question's index to hide Previous on the first question and Next on the last.
        /// The flags are plain properties, so their changes are announced here by hand.
        /// </summary>
        void SetQuestion()
        {
            try
            {
                SelectedQuestionIndex = QuizDetail.Questions.IndexOf(SelectedQuestion);
                if (SelectedQuestionIndex == 0)
                {
                    IsPreviousVisible = false;
                }
                // On the last question, Next is hidden only in answer view; while answering it
                // stays visible.
                if (SelectedQuestionIndex == QuizDetail.Questions.Count - 1)
                {
                    if (IsAnswerView)
                    {
                        IsNextVisible = false;
                    }
                }
                OnPropertyChanged("IsPreviousVisible");
                OnPropertyChanged("IsNextVisible");

                if (SelectedQuestion.IsFillInTheBlanks)
                {
                    SetFillInBlanksQuestion();
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Splits the question text on single spaces and adds one control per non-blank word. A
        /// word in square brackets becomes an input whose placeholder is that word, drawn
        /// transparent; other words become labels. For example, "The [sun] is hot" gives labels
        /// The, is and hot and one blank.
        /// </summary>
        void SetFillInBlanksQuestion()
        {
            try
            {
                // Special-character handling runs on the whole description before the split and
                // again on each word before display.
                var words = Regex.Split(Common.HandleSpecialCharacters(SelectedQuestion.QuestionDescription), " ").ToList();

                foreach (var item in words)
                {
                    if (string.IsNullOrEmpty(item.Trim()))
                    {
                        continue;
                    }
                    string str = Common.HandleSpecialCharacters(item).Trim();
                    // The bracket test uses the untrimmed word, so a word with trailing
                    // punctuation, such as [sun]. , stays a label.
                    if (item.StartsWith("[") && item.EndsWith("]"))
                    {
                        // On Android the Entry sits inside a bordered Frame and both are recorded;
                        // on iOS only the Entry is added and recorded.
                        if (Device.RuntimePlatform == Device.Android)
                        {
                            Frame fr = new Frame() { Padding = new Thickness(5, 5, 5, 5), BorderColor = Color.DarkGray, Margin = new Thickness(0, 0, 0, 0), BackgroundColor = Color.White, HasShadow = false };
                            Entry e = new Entry() { Placeholder = str, PlaceholderColor = Color.Transparent, Margin = new Thickness(0, -10, 0, 0), TextColor = Color.Black, FontAttributes = FontAttributes.Bold, FontSize = 14, BackgroundColor = Color.Transparent };
                            fr.Content = e;
                            FlexFillBlanks.Children.Add(fr);
                            BlankFrameList.Add(fr);
                            BlankEntryList.Add(e);
                        }
                        else if (Device.RuntimePlatform == Device.iOS)
                        {
                            Entry e = new Entry() { Placeholder = str, PlaceholderColor = Color.Transparent, Margin = new Thickness(0, -2, 0, 0), TextColor = Color.Black, FontAttributes = FontAttributes.Bold, FontSize = 14, BackgroundColor = Color.Transparent };
                            FlexFillBlanks.Children.Add(e);
                            BlankEntryList.Add(e);
                        }
                    }
                    else
                    {
                        Label lbl = new Label() { Text = str, FontSize = 14, TextColor = Color.Black, FontAttributes = FontAttributes.Bold, Margin = new Thickness(5, 5, 5, 5), BackgroundColor = Color.White, LineBreakMode = LineBreakMode.NoWrap };
                        FlexFillBlanks.Children.Add(lbl);
                    }

                }
            }
            catch (Exception ex)
            {
            }
        }
        bool _isBusy;
        /// <summary>
        /// Submits the quiz when time runs out. SetAnswer runs first so the current question's
        /// input is in Global.CurrentQuizAnswers before the submit call.
        /// </summary>
        async void TimeUp()
        {
            try
            {
                // _isBusy is shared with CloseQuiz_Tapped, so this returns if a submit or a close
                // is already in progress.
                if (_isBusy)
                {
                    return;
                }
                _isBusy = true;
                DependencyService.Get<Interfaces.ILoaderInterface>().Show("");
                SetAnswer();
                // The submit sends the quiz ID, the seconds used and all saved answers.
                string res = await DataAccess.QuizDataAccess.CallPostQuizSubmitAPI(QuizModel.QuizID, TimeTakenInSeconds, Global.CurrentQuizAnswers);
                // The attempt call and the alert happen only on the success reply, which the data
                // access hands back as the localised Common_QuizSubmitted text; otherwise the quiz
                // closes without telling the student.
                if (res == Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_QuizSubmitted"])
                {
                    // Records the attempt, then awaits the time-up alert, so the quiz closes only
                    // after the student dismisses it.
                    await DataAccess.QuizDataAccess.CallPostQuizAttemptAPI(QuizModel.QuizID);
                    var title = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_TimeUp"];
                    var message = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_AskSubmitQuiz"];
                    var ok = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_OK"];
                    await Application.Current.MainPage.DisplayAlert(title, message, ok);
                }
                // _isBusy is cleared before CloseQuiz_Tapped, which would otherwise return at once
                // on the flag.
                DependencyService.Get<Interfaces.ILoaderInterface>().Hide();
                _isBusy = false;
                CloseQuiz_Tapped(null, null);
            }
            catch (Exception ex)
            {
                // On a failure the loader is hidden and the flag reset, but the quiz stays open.
                DependencyService.Get<Interfaces.ILoaderInterface>().Hide();
                _isBusy = false;
            }
        }

        /// <summary>
        /// Pops every modal page without animation. The count is read once before the loop because
        /// the stack shrinks with each pop.
        /// </summary>
        public async void CloseQuiz_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (_isBusy)
                {
                    return;
                }
                _isBusy = true;
                int numModals = Application.Current.MainPage.Navigation.ModalStack.Count;

                for (int currModal = 0; currModal < numModals; currModal++)
                {
                    await Application.Current.MainPage.Navigation.PopModalAsync(false);
                }
                _isBusy = false;
            }
            catch (Exception ex)
            {
                _isBusy = false;
            }
        }

        /// <summary>
        /// Rebuilds Global.CurrentQuizAnswers by copying the rows of other questions and replacing
        /// this question's rows with fresh ones, so repeated calls do not pile up duplicates. The
        /// new list is assigned only at the end, so a failure partway leaves the old list in place.
        /// </summary>
        public void SetAnswer()
        {
            try
            {
                List<Models.QuizQuestionAnswerUpdated> currentquizanswers = new List<Models.QuizQuestionAnswerUpdated>();
                foreach (var item in Global.CurrentQuizAnswers)
                {
                    // Rows are matched by QuizQuestionID, so rows from earlier calls for this
                    // question are dropped here.
                    if (item.QuizQuestionID != SelectedQuestion.QuizQuestionID)
                    {
                        currentquizanswers.Add(item);
                    }
                }
                // Multiple choice gets one row per choice holding True or False, the text
                // SetPreviewAnswer later reads back.
                if (SelectedQuestion.IsMultipleChoice || SelectedQuestion.IsMultipleAnswer)
                {
                    foreach (var item in SelectedQuestion.QuestionChoices)
                    {
                        Models.QuizQuestionAnswerUpdated ans = new Models.QuizQuestionAnswerUpdated();
                        ans.StudentID = 0;
                        ans.Answer = item.IsSelected ? "True" : "False";
                        ans.TimeTakenInSeconds = -100;
                        ans.QuizQuestionID = SelectedQuestion.QuizQuestionID;
                        ans.QuizQuestionChoiceID = item.QuizQuestionChoiceID;
                        currentquizanswers.Add(ans);
                    }
                }
                else if (SelectedQuestion.IsFillInTheBlanks)
                {
                    // For fill-in-the-blanks, entry i's text is saved against choice i.
                    for (int i = 0; i < SelectedQuestion.QuestionChoices.Count; i++)
                    {
                        Models.QuizQuestionAnswerUpdated ans = new Models.QuizQuestionAnswerUpdated();
                        ans.StudentID = 0;
                        ans.Answer = BlankEntryList[i].Text;
                        ans.TimeTakenInSeconds = -100;
                        ans.QuizQuestionID = SelectedQuestion.QuizQuestionID;
                        ans.QuizQuestionChoiceID = SelectedQuestion.QuestionChoices[i].QuizQuestionChoiceID;
                        currentquizanswers.Add(ans);
                    }
                }
                else if (SelectedQuestion.IsSingleAnswer)
                {
                    // A single answer gets one row per choice, each holding the same typed text.
                    foreach (var item in SelectedQuestion.QuestionChoices)
                    {
                        Models.QuizQuestionAnswerUpdated ans = new Models.QuizQuestionAnswerUpdated();
                        ans.StudentID = 0;
                        ans.Answer = SingleAnswerText;
                        ans.TimeTakenInSeconds = -100;
                        ans.QuizQuestionID = SelectedQuestion.QuizQuestionID;
                        ans.QuizQuestionChoiceID = item.QuizQuestionChoiceID;
                        currentquizanswers.Add(ans);
                    }
                }
                // A question of none of these kinds ends up with no rows in the list.
                Global.CurrentQuizAnswers = currentquizanswers;
            }
            catch (Exception ex)
            {
            }
        }
    }
}
