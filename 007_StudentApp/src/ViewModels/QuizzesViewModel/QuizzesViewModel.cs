/*
 * Loads the student's quiz list and shows either the list or a no-data label, depending on whether
 * any quizzes came back. QuizListAction checks connectivity first; with no connection it queues a
 * localized alert on the main thread instead of calling the API. IsBusy keeps a second load from
 * starting while one is in progress, and CallQuizListAPI logs and reports its own failures.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using StudentApp.Helpers;
using StudentApp.Models;
using StudentApp.SupportingFiles;
using StudentApp.DataAccess;
using Plugin.Connectivity;
using Plugin.Messaging;
using Plugin.Clipboard;

namespace StudentApp.ViewModels.QuizzesViewModel
{
    public class QuizzesViewModel : BaseViewModel
    {
        /// <summary>
        /// Set through SetProperty for binding; nothing in this class reads it.
        /// </summary>
        private string _title;
        /// <summary>
        /// Starts as an empty list, so bindings see no items rather than null before the first
        /// load.
        /// </summary>
        private List<QuizList> _quizzesListData = new List<QuizList>();
        private bool _listViewIsVisible = true;
        private bool _labelIsVisible = false;
        private string _labelMessage = LocalizationResourceManager.Current["Common_NoDataFound"];

        public string Title
        {
            get
            {
                return _title;
            }

            set
            {
                SetProperty(ref _title, value);
            }
        }
        public List<QuizList> QuizzesListData
        {
            get
            {
                return _quizzesListData;
            }
            set
            {
                _quizzesListData = value;
                OnPropertyChanged("QuizzesListData");
            }
        }
        public bool ListViewIsVisible
        {
            get { return _listViewIsVisible; }
            set { SetProperty(ref _listViewIsVisible, value); }
        }
        public bool LabelIsVisible
        {
            get { return _labelIsVisible; }
            set { SetProperty(ref _labelIsVisible, value); }
        }
        public string LabelMessage
        {
            get { return _labelMessage; }
            set { SetProperty(ref _labelMessage, value); }
        }

        /// <summary>
        /// Creating the view model loads nothing; the page has to call QuizListAction.
        /// </summary>
        public QuizzesViewModel()
        {
        }

        /// <summary>
        /// Perform  CallGetToken Action, In case it throws error, Show user and log data
        /// </summary>
        public async Task QuizListAction()
        {
            try
            {

                if (IsBusy)
                    return;

                IsBusy = true;

                if (CrossConnectivity.Current.IsConnected)
                {
                    await CallQuizListAPI();
                }
                else
                {
                    string alertMessage = LocalizationResourceManager.Current["Common_NoInternetConnection"];
                    string alertCancel = LocalizationResourceManager.Current["Common_OK"];
                    // The alert is only queued on the UI thread and not waited for, so IsBusy is
                    // reset right away.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await Application.Current.MainPage.DisplayAlert("", alertMessage, alertCancel);
                    });
                }
                IsBusy = false;
            }
            catch (Exception ex)
            {
                LoggerHelper.LogException(ex);
                IsBusy = false;
            }
        }

        /// <summary>
        /// Call Get Quiz List API To Get Quizzes
        /// </summary>
        public async Task CallQuizListAPI()
        {
            try
            {
                await Global.GetToken();
                List<QuizList> response = await QuizDataAccess.CallGetQuizListAPI();
                // Assigned before the count check; a null response makes response.Count throw,
                // which leaves QuizzesListData null and shows an error alert.
                QuizzesListData = response;
                // An empty list hides the list view and shows the no-data label; any quizzes show
                // the list again.
                if (response.Count == 0)
                {
                    ListViewIsVisible = false;
                    LabelIsVisible = true;
                }
                else
                {
                    ListViewIsVisible = true;
                    LabelIsVisible = false;
                }

                OnPropertyChanged("QuizzesListData");
            }
            catch (Exception ex)
            {
                LoggerHelper.LogException(ex);
                string alertTitle = LocalizationResourceManager.Current["Common_Error"];
                string alertCancel = LocalizationResourceManager.Current["Common_OK"];
                await Application.Current.MainPage.DisplayAlert(alertTitle, ex.Message, alertCancel);
            }
        }
    }
}
