/*
 * Backs a view listing the hidden items among a student's homework and quizzes, split into
 * current, future and past tabs. ReloadData fetches the homework listing and the quiz list, wraps
 * each quiz as a HomeworkListD, copies the messaging flag onto homework, then re-runs the action
 * for the tab stored in checkWhichTabIsSelected. Each tab action rebuilds
 * HomeworkListCurrentFuturePastData, whose setter re-announces FilteredHomeworkList (only items
 * with IsHidden set) and recomputes CurrentHiddenCount. The tab actions read HomeworkListData and
 * Homeworkdata.QuizList, so a reload method has to run first; until then they fall into their
 * catch blocks and show the empty message.
 */
using Newtonsoft.Json;
using StudentApp.DataAccess;
using StudentApp.Helpers;
using StudentApp.Interfaces;
using StudentApp.Models;
using StudentApp.SupportingFiles;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Helpers;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace StudentApp.ViewModels.HomeworkViewModel
{
    public class HiddenHomeworkListViewModel : BaseViewModel
    {
        #region Constructor

        #region Fields

        private bool _IsBackVisible;
        private bool _IsRefreshing;
        /// <summary>
        /// Selected tab: 1 current, 2 future, 3 past. Both reload methods dispatch on it, and any
        /// other value leaves the tab list as it was.
        /// </summary>
        public int checkWhichTabIsSelected = 1;
        private HomeworkListDataModel _homeworkdata;
        private List<HomeworkListD> _homeworkListData;
        private List<HomeworkListD> _homeworkListCurrentFuturePastData;
        /// <summary>
        /// Read from the localization resources once, when the view model is created, so it holds
        /// the text for the culture active at that moment.
        /// </summary>
        private string _noDataAvalaible = LocalizationResourceManager.Current["Common_NoDataAvailable"];
        private bool _listIsVisible = true;
        private bool _bookMarkListEmptyMessageVisible;
        /// <summary>
        /// An empty string, not "0", stands for no hidden items; see RefreshHiddenCount.
        /// </summary>
        private string _currentHiddenCount = "";

        public bool IsBackVisible
        {
            get => _IsBackVisible;
            set => SetProperty(ref _IsBackVisible, value);
        }
        public bool IsRefreshing
        {
            get => _IsRefreshing;
            set => SetProperty(ref _IsRefreshing, value);
        }

        public ICommand RefreshCommand { get; set; }

        /// <summary>
        /// Each command calls its tab action, which highlights the tab and rebuilds the list from
        /// data already loaded; no network call is made.
        /// </summary>
        public ICommand CurrentCommand { get; set; }
        public ICommand FutureCommand { get; set; }
        public ICommand PastCommand { get; set; }

        public string CurrentHiddenCount
        {
            get => _currentHiddenCount;
            set
            {
                _currentHiddenCount = value;
                OnPropertyChanged(nameof(CurrentHiddenCount));
            }
        }

        #endregion
        /// <summary>
        /// Stores the starting tab but loads nothing, so a reload method must be called to fill the
        /// lists. All three tab colors start gray until a tab action highlights one.
        /// </summary>
        public HiddenHomeworkListViewModel(int Tab = 1)
        {
            checkWhichTabIsSelected = Tab;
            RefreshCommand = new Command(RefreshAction);

            CurrentCommand = new Command(CurrentButtonAction);
            FutureCommand = new Command(FutureButtonAction);
            PastCommand = new Command(PastButtonAction);
            CurrentBtnColor = Color.Gray;
            FutureBtnTextColor = Color.Gray;
            PastBtnTextColor = Color.Gray;
        }

        /// <summary>
        /// Counts the items of the current tab list whose IsHidden is true and shows the number as
        /// text: five items of which two are hidden give "2". A null or empty list, or no hidden
        /// items, gives an empty string. Any exception is swallowed, leaving the earlier text in
        /// place.
        /// </summary>
        private void RefreshHiddenCount()
        {
            try
            {
                if (HomeworkListCurrentFuturePastData == null || HomeworkListCurrentFuturePastData.Count == 0)
                {
                    CurrentHiddenCount = "";
                }
                else
                {
                    var filteredList = HomeworkListCurrentFuturePastData.Where(h => h.IsHidden);

                    if (filteredList != null && filteredList.ToList() != null && filteredList.ToList().Count > 0)
                    {
                        CurrentHiddenCount = filteredList.ToList().Count.ToString();
                    }
                    else
                    {
                        CurrentHiddenCount = "";
                    }
                }

            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region API Calls

        #region Models

        public HomeworkListDataModel Homeworkdata
        {
            get
            {
                return _homeworkdata;
            }
            set
            {
                _homeworkdata = value;
                OnPropertyChanged("Homeworkdata");
            }
        }

        public List<HomeworkListD> HomeworkListData
        {
            get
            {
                return _homeworkListData;
            }
            set
            {
                _homeworkListData = value;
                OnPropertyChanged(nameof(HomeworkListData));
            }
        }

        /// <summary>
        /// Computed on every read rather than stored, so the view only re-reads it when the setter
        /// of HomeworkListCurrentFuturePastData raises its change notice. It never returns null: a
        /// missing tab list or no hidden items yields a new empty list.
        /// </summary>
        public virtual List<HomeworkListD> FilteredHomeworkList
        {
            get
            {
                if (HomeworkListCurrentFuturePastData == null)
                {
                    return new List<HomeworkListD>();
                }

                var filteredList = HomeworkListCurrentFuturePastData.Where(h => h.IsHidden);

                if (filteredList != null && filteredList.ToList() != null && filteredList.ToList().Count > 0)
                {
                    return filteredList.ToList();
                }
                else
                {
                    return new List<HomeworkListD>();
                }
            }
        }

        public List<HomeworkListD> HomeworkListCurrentFuturePastData
        {
            get
            {
                return _homeworkListCurrentFuturePastData;
            }
            set
            {
                _homeworkListCurrentFuturePastData = value;
                OnPropertyChanged(nameof(HomeworkListCurrentFuturePastData));
                // FilteredHomeworkList has no setter of its own, so its change is announced here;
                // the count is then recomputed from the same new list.
                OnPropertyChanged(nameof(FilteredHomeworkList));
                RefreshHiddenCount();
            }
        }

        #endregion

        #endregion

        #region Tab's Button Border Color Presenting Variables

        private Color _currentBtnColor;
        private Color _futureBtnTextColor;
        private Color _pastBtnTextColor;

        /// <summary>
        /// After a tab action runs, the selected tab's color is the highlight hex and the other two
        /// are gray.
        /// </summary>
        public Color CurrentBtnColor
        {
            get => _currentBtnColor;
            set => SetProperty(ref _currentBtnColor, value);
        }

        public Color FutureBtnTextColor
        {
            get => _futureBtnTextColor;
            set => SetProperty(ref _futureBtnTextColor, value);
        }

        public Color PastBtnTextColor
        {
            get => _pastBtnTextColor;
            set => SetProperty(ref _pastBtnTextColor, value);
        }

        #endregion

        #region No ListView Data Variables

        public string NoDataAvalaible
        {
            get => _noDataAvalaible;
            set => SetProperty(ref _noDataAvalaible, value);
        }

        /// <summary>
        /// ListIsVisible and BookMarkListEmptyMessageVisible are always set as a pair with opposite
        /// values, starting as list shown and message hidden.
        /// </summary>
        public bool ListIsVisible
        {
            get => _listIsVisible;
            set => SetProperty(ref _listIsVisible, value);
        }

        public bool BookMarkListEmptyMessageVisible
        {
            get => _bookMarkListEmptyMessageVisible;
            set => SetProperty(ref _bookMarkListEmptyMessageVisible, value);
        }

        #endregion

        #region Tab's Action Commands

        /// <summary>
        /// Current tab: homework with no submission date (DateTime.MinValue) that is not yet
        /// marked, where a MarkedBy of null, empty or "N/A" counts as unmarked, plus quizzes with
        /// no attempts, ordered by due date.
        /// </summary>
        public void CurrentButtonAction()
        {
            try
            {
                checkWhichTabIsSelected = 1;
                CurrentBtnColor = Color.FromHex("#3C97CE");
                FutureBtnTextColor = Color.Gray;
                PastBtnTextColor = Color.Gray;

                List<HomeworkListD> u = HomeworkListData.Where(i => i.Submission.SubmissionDate == DateTime.MinValue && (string.IsNullOrEmpty(i.MarkedBy) || i.MarkedBy == "N/A")).ToList();

                // Throws if Homeworkdata or its QuizList is null, which sends control to the catch
                // block and shows the empty message.
                u.AddRange(Homeworkdata.QuizList.Where(q => q.QuizList.AttemptNumber == 0));

                HomeworkListCurrentFuturePastData = u.OrderBy(h => h.DueDate).ToList();

                // The empty message follows the whole tab list, not its hidden subset, so a tab
                // with items but none hidden still shows the list.
                if (HomeworkListCurrentFuturePastData != null && HomeworkListCurrentFuturePastData.Count > 0)
                {
                    ListIsVisible = true;
                    BookMarkListEmptyMessageVisible = false;
                }
                else
                {
                    ListIsVisible = false;
                    BookMarkListEmptyMessageVisible = true;
                }

            }
            catch (Exception e)
            {
                // Reached when HomeworkListData is still null because no reload has run, or when
                // an item has no Submission.
                ListIsVisible = false;
                BookMarkListEmptyMessageVisible = true;
                LoggerHelper.LogException(e);
            }
        }

        /// <summary>
        /// Future tab: homework already submitted but not yet marked. No quizzes are added here,
        /// and the list keeps the order of HomeworkListData.
        /// </summary>
        public void FutureButtonAction()
        {
            try
            {
                checkWhichTabIsSelected = 2;
                CurrentBtnColor = Color.Gray;
                FutureBtnTextColor = Color.FromHex("#3C97CE");
                PastBtnTextColor = Color.Gray;

                HomeworkListCurrentFuturePastData = HomeworkListData.Where(i => i.Submission.SubmissionDate != DateTime.MinValue && (string.IsNullOrEmpty(i.MarkedBy) || i.MarkedBy == "N/A")).ToList();

                if (HomeworkListCurrentFuturePastData != null && HomeworkListCurrentFuturePastData.Count > 0)
                {
                    ListIsVisible = true;
                    BookMarkListEmptyMessageVisible = false;
                }
                else
                {
                    ListIsVisible = false;
                    BookMarkListEmptyMessageVisible = true;
                }

            }
            catch (Exception e)
            {
                ListIsVisible = false;
                BookMarkListEmptyMessageVisible = true;
                LoggerHelper.LogException(e);
            }
        }

        /// <summary>
        /// Past tab: homework with a marker name other than empty or "N/A", plus quizzes attempted
        /// at least once.
        /// </summary>
        public void PastButtonAction()
        {
            try
            {
                checkWhichTabIsSelected = 3;
                CurrentBtnColor = Color.Gray;
                FutureBtnTextColor = Color.Gray;
                PastBtnTextColor = Color.FromHex("#3C97CE");

                List<HomeworkListD> u = HomeworkListData.Where(i => !string.IsNullOrEmpty(i.MarkedBy) && i.MarkedBy != "N/A").ToList();

                u.AddRange(Homeworkdata.QuizList.Where(q => q.QuizList.AttemptNumber > 0));

                // Quizzes carry their due date as submission date (set in ReloadData), so they
                // sort among the homework by when they were due.
                HomeworkListCurrentFuturePastData = u.OrderBy(h => h.Submission.SubmissionDate).ToList();

                if (HomeworkListCurrentFuturePastData != null && HomeworkListCurrentFuturePastData.Count > 0)
                {
                    ListIsVisible = true;
                    BookMarkListEmptyMessageVisible = false;
                }
                else
                {
                    ListIsVisible = false;
                    BookMarkListEmptyMessageVisible = true;
                }

            }
            catch (Exception e)
            {
                ListIsVisible = false;
                BookMarkListEmptyMessageVisible = true;
                LoggerHelper.LogException(e);
            }

        }
        #endregion

        #region Reload / Refresh Methods

        /// <summary>
        /// Full load with the loader overlay shown. The token is fetched before the data calls. A
        /// null homework response is replaced with an empty model, so quizzes can still be shown.
        /// </summary>
        public async Task ReloadData()
        {
            try
            {
                DependencyService.Get<ILoaderInterface>().Show("");
                await Global.GetToken();
                Homeworkdata = await HomeworkDataAccess.CallAPIToGetHomeworkListing();
                if (Homeworkdata == null)
                {
                    Homeworkdata = new HomeworkListDataModel();
                    _homeworkdata.HomeworkList = new List<HomeworkListD>();
                }
                // Each quiz is wrapped as a HomeworkListD so the tab filters can mix it with
                // homework; messaging is always off for quizzes. A null quiz result makes the loop
                // throw into the catch block.
                var resquizList = await QuizDataAccess.CallGetQuizListAPI();
                Homeworkdata.QuizList = new List<HomeworkListD>();
                foreach (var item in resquizList)
                {
                    HomeworkListD d = new HomeworkListD();
                    d.Title = item.QuizTitleDisplay;
                    d.QuizList = item;
                    d.IsMessagingEnabled = false;
                    d.Score = (decimal)item.Score;
                    d.DueDate = item.DueDate;
                    d.Submission = new StudentApp.Models.Submission() { SubmissionDate = d.DueDate };
                    d.IsHidden = item.IsHidden;
                    Homeworkdata.QuizList.Add(d);
                }
                // With nothing at all to show, the tab action is skipped, and the loader is hidden
                // here because the return bypasses the Hide call further down. HomeworkListData
                // and the tab list keep whatever they held before.
                if (Homeworkdata.HomeworkList.Count == 0 && Homeworkdata.QuizList.Count == 0)
                {
                    ListIsVisible = false;
                    BookMarkListEmptyMessageVisible = true;
                    DependencyService.Get<ILoaderInterface>().Hide();
                    return;
                }
                // A single flag from one call is copied onto every homework item.
                var messaging = await HomeworkDataAccess.IsHomeworkMessagingEnabled();
                foreach (var homework in Homeworkdata.HomeworkList)
                {
                    homework.IsMessagingEnabled = messaging;
                }
                HomeworkListData = Homeworkdata.HomeworkList;

                // Re-runs the filter for the stored tab, so the view shows fresh data without
                // changing tab.
                if (checkWhichTabIsSelected == 1)
                {
                    CurrentButtonAction();
                }
                else if (checkWhichTabIsSelected == 2)
                {
                    FutureButtonAction();
                }
                else if (checkWhichTabIsSelected == 3)
                {
                    PastButtonAction();
                }
                DependencyService.Get<ILoaderInterface>().Hide();
            }
            catch (Exception e)
            {
                // The loader is hidden on the error path too, so a failed call does not leave the
                // overlay up.
                DependencyService.Get<ILoaderInterface>().Hide();
                LoggerHelper.LogException(e);
            }

        }

        /// <summary>
        /// Shows no loader overlay; RefreshAction sets IsRefreshing around this call instead.
        /// </summary>
        public async Task ReloadRefreshData()
        {
            try
            {
                // Captured before Homeworkdata is replaced, because the assignment below swaps the
                // whole model and its QuizList would otherwise be lost.
                var quizList = Homeworkdata?.QuizList;
                await Global.GetToken();
                // Unlike ReloadData, this refresh path makes no quiz call: the quizzes already
                // listed are kept.
                Homeworkdata = await HomeworkDataAccess.CallAPIToGetHomeworkListing();
                // On a null response Homeworkdata stays null and the tab list is not rebuilt, so
                // the view keeps its previous items.
                if (Homeworkdata == null)
                {
                    return;
                }
                Homeworkdata.QuizList = quizList ?? new List<HomeworkListD>();
                var messaging = await HomeworkDataAccess.IsHomeworkMessagingEnabled();
                foreach (var homework in Homeworkdata.HomeworkList)
                {
                    homework.IsMessagingEnabled = messaging;
                }
                HomeworkListData = Homeworkdata.HomeworkList;

                if (checkWhichTabIsSelected == 1)
                {
                    CurrentButtonAction();
                }
                else if (checkWhichTabIsSelected == 2)
                {
                    FutureButtonAction();
                }
                else if (checkWhichTabIsSelected == 3)
                {
                    PastButtonAction();
                }
            }
            catch (Exception e)
            {
                LoggerHelper.LogException(e);
            }

        }

        /// <summary>
        /// Declared async void because it is the target of RefreshCommand. ReloadRefreshData logs
        /// any exception raised inside its try block, so control comes back here and IsRefreshing
        /// is cleared.
        /// </summary>
        public async void RefreshAction()
        {
            IsRefreshing = true;
            await ReloadRefreshData();
            IsRefreshing = false;
        }

        #endregion
    }
}
