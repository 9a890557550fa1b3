/*
 * Loads the exam list for the selected user and switches between the list and an empty-data label.
 * GetUserDetail copies the selected user's numeric id into Id, which both loaders pass to the exam
 * API; until then Id is null. GetExamList wraps the fetch in the loader overlay. RefreshCommand
 * runs RefreshAction, which toggles IsRefreshing around GetRefreshExamList. Both loaders sort the
 * results the same way and set the two visibility flags to opposite values.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Serilog;
using StudentApp.DataAccess;
using StudentApp.Helpers;
using StudentApp.Interfaces;
using StudentApp.Models;
using StudentApp.SupportingFiles;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace StudentApp.ViewModels.ExamViewModel
{
    [Preserve(AllMembers = true)]
    public class ExamsViewModel : BaseViewModel
    {
        /// <summary>
        /// Set to true only for the duration of RefreshAction; nothing else here changes it.
        /// </summary>
        private bool _IsRefreshing;
        public bool IsRefreshing
        {
            get { return _IsRefreshing; }
            set
            {
                SetProperty(ref _IsRefreshing, value);
            }
        }

        public ICommand RefreshCommand { get; set; }

        public ExamsViewModel()
        {
            RefreshCommand = new Command(RefreshAction);
        }

        /// <summary>
        /// Starts true, with LabelIsVisible false, so the list is shown before the first load
        /// completes.
        /// </summary>
        private bool _listViewIsVisible = true;
        public bool ListViewIsVisible
        {
            get { return _listViewIsVisible; }
            set { SetProperty(ref _listViewIsVisible, value); }
        }

        private bool _labelIsVisible = false;
        public bool LabelIsVisible
        {
            get { return _labelIsVisible; }
            set { SetProperty(ref _labelIsVisible, value); }
        }

        /// <summary>
        /// Read from the localization manager when the view model is built. The loaders reassign
        /// the same key on an empty result, so the message then follows the culture current at that
        /// moment.
        /// </summary>
        private string _labelMessage = LocalizationResourceManager.Current["Common_NoDataAvailable"];
        public string LabelMessage
        {
            get { return _labelMessage; }
            set { SetProperty(ref _labelMessage, value); }
        }

        private string _id;
        public string Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }

        private bool _detailIsVisible = false;
        public bool DetailIsVisible
        {
            get { return _detailIsVisible; }
            set { SetProperty(ref _detailIsVisible, value); }
        }

        private ObservableCollection<ExamDataModel> examItems;

        public ObservableCollection<ExamDataModel> ExamItems
        {
            get { return examItems; }
            set { SetProperty(ref examItems, value); }
        }

        public async Task GetExamList()
        {
            try
            {
                DependencyService.Get<ILoaderInterface>().Show("");
                // The token is obtained before the API call. If anything in the try throws, the
                // catch logs it and hides the loader, and the visibility flags keep their earlier
                // values.
                await Global.GetToken();
                ExamItems = await ExamDataAccess.CallAPIToGetExams(Id);
                // Sorts by StartDate, then by MarkGrade, or by Board when MarkGrade is null or
                // empty. Example: two exams on the same date, one graded "B" and one ungraded with
                // Board "Alpha", sort with the ungraded one first. The sorted copy replaces the
                // fetched collection, so ExamItems is assigned twice.
                ExamItems = new ObservableCollection<ExamDataModel>(ExamItems.OrderBy(e => e.StartDate).ThenBy(e => (string.IsNullOrEmpty(e.MarkGrade) ? e.Board : e.MarkGrade)).ToList());

                // An empty result hides the list and shows the label; any item reverses both
                // flags.
                if (ExamItems.Count == 0)
                {
                    LabelMessage = LocalizationResourceManager.Current["Common_NoDataAvailable"];
                    ListViewIsVisible = false;
                    LabelIsVisible = true;
                }
                else
                {
                    ListViewIsVisible = true;
                    LabelIsVisible = false;
                }
                DependencyService.Get<ILoaderInterface>().Hide();
            }
            catch (Exception ex)
            {
                LoggerHelper.LogException(ex);
                DependencyService.Get<ILoaderInterface>().Hide();
            }
        }

        public void GetUserDetail()
        {

            if (Global.SelectedUserDetailModel != null)
            {
                // A zero Id shows a "data not found" alert and leaves Id as it was; a null
                // selected user does nothing. The alert is not awaited, so this method returns
                // before it is dismissed.
                if (Global.SelectedUserDetailModel.Id != 0)
                {
                    Id = Global.SelectedUserDetailModel.Id.ToString();
                }
                else
                {
                    var error = LocalizationResourceManager.Current["Common_DataNotFound"];
                    var welcomeMessage = LocalizationResourceManager.Current["Common_OK"];
                    Application.Current.MainPage.DisplayAlert(" ", error, welcomeMessage);
                }
            }
        }

        public async Task GetRefreshExamList()
        {
            try
            {
                // Performs the same fetch, sort and visibility update as GetExamList, but without
                // showing the loader overlay.
                await Global.GetToken();
                ExamItems = await ExamDataAccess.CallAPIToGetExams(Id);
                ExamItems = new ObservableCollection<ExamDataModel>(ExamItems.OrderBy(e => e.StartDate).ThenBy(e => (string.IsNullOrEmpty(e.MarkGrade) ? e.Board : e.MarkGrade)).ToList());

                if (ExamItems.Count == 0)
                {
                    LabelMessage = LocalizationResourceManager.Current["Common_NoDataAvailable"];
                    ListViewIsVisible = false;
                    LabelIsVisible = true;
                }
                else
                {
                    ListViewIsVisible = true;
                    LabelIsVisible = false;
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.LogException(ex);
                DependencyService.Get<ILoaderInterface>().Hide();
            }
        }

        /// <summary>
        /// This is async void so it can be passed to Command. GetRefreshExamList catches its own
        /// exceptions, so IsRefreshing returns to false after every refresh.
        /// </summary>
        public async void RefreshAction()
        {
            IsRefreshing = true;
            await GetRefreshExamList();
            IsRefreshing = false;
        }
    }
}
