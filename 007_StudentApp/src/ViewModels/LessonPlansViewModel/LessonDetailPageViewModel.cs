/*
 * Loads one lesson plan's detail for the selected user, sends a save call for it, and tracks how
 * much of the plan's content has been viewed. The constructor fixes LessonPlanId, GetUserDetail
 * fills Id from the globally selected user, and GetLessonDetail needs both before it fetches the
 * detail, computes progress and passes the content at index LessonPlanCount to SetDetailData.
 * SetDetailData copies that content into the bound properties, awaits SaveLessonPlan, which
 * replaces LessonDetailDataModel with the save response, and recomputes progress from it. Each API
 * call shows the shared loader, gets the token first, and hides the loader on both success and
 * failure.
 */
using StudentApp.DataAccess;
using StudentApp.Helpers;
using StudentApp.Interfaces;
using StudentApp.Models;
using StudentApp.SupportingFiles;
using System;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;

namespace StudentApp.ViewModels.LessonPlansViewModel
{
    public class LessonDetailPageViewModel : BaseViewModel
    {
        //Fields
        private string _continueButtonText;

        private string _resourceFileName;

        private string _resourceFileData;

        private string _referenceURL;

        /// <summary>
        /// Index into LessonDetailDataModel.Contents of the content that is shown; nothing in this
        /// class changes it from its default of 0.
        /// </summary>
        private int _lessonPlanCount;

        private int _totalCount;

        /// <summary>
        /// Whole-number percentage computed from ViewCount and ContentCount; its setter also
        /// notifies ProgressDouble.
        /// </summary>
        private int _progress;

        private string _progressPercent;

        private string _lessonPlanId;

        private string _id;

        private string _lessonPlan;

        private string _lessonPlanContent;

        private string _Class;

        private string _teacher;

        private string _Subject;

        private string _EventDate;

        private LessonDetailDataModel _lessonDetailDataModel;

        //Properties
        public string ContinueButtonText
        {
            set => SetProperty(ref _continueButtonText, value);
            get => _continueButtonText;
        }

        public string ResourceFileName
        {
            set => SetProperty(ref _resourceFileName, value);
            get => _resourceFileName;
        }

        public string ResourceFileData
        {
            set => SetProperty(ref _resourceFileData, value);
            get => _resourceFileData;
        }

        public string ReferenceURL
        {
            set => SetProperty(ref _referenceURL, value);
            get => _referenceURL;
        }

        public int LessonPlanCount
        {
            set => SetProperty(ref _lessonPlanCount, value);
            get => _lessonPlanCount;
        }

        public int TotalCount
        {
            set => SetProperty(ref _totalCount, value);
            get => _totalCount;
        }

        public int Progress
        {
            set
            {
                SetProperty(ref _progress, value);
                // ProgressDouble has no setter or backing field, so this notification is what
                // makes bindings to it refresh when Progress changes.
                OnPropertyChanged("ProgressDouble");
            }
            get => _progress;
        }

        /// <summary>
        /// Scales Progress to a fraction, e.g. 37 gives 0.37; parsing the integer's string form
        /// yields the same value as a plain conversion.
        /// </summary>
        public double ProgressDouble { get => double.Parse(Progress.ToString()) / 100; }

        public string ProgressPercent
        {
            set => SetProperty(ref _progressPercent, value);
            get => _progressPercent;
        }

        public string LessonPlanId
        {
            set => SetProperty(ref _lessonPlanId, value);
            get => _lessonPlanId;
        }

        public string Id
        {
            set => SetProperty(ref _id, value);
            get => _id;
        }

        public string LessonPlan
        {
            set => SetProperty(ref _lessonPlan, value);
            get => _lessonPlan;
        }

        public string LessonPlanContent
        {
            set => SetProperty(ref _lessonPlanContent, value);
            get => _lessonPlanContent;
        }

        public string Class
        {
            set => SetProperty(ref _Class, value);
            get => _Class;
        }

        public string Teacher
        {
            set => SetProperty(ref _teacher, value);
            get => _teacher;
        }

        public string Subject
        {
            set => SetProperty(ref _Subject, value);
            get => _Subject;
        }

        public string EventDate
        {
            set => SetProperty(ref _EventDate, value);
            get => _EventDate;
        }

        public LessonDetailDataModel LessonDetailDataModel
        {
            get { return _lessonDetailDataModel; }
            set => SetProperty(ref _lessonDetailDataModel, value);
        }


        //Constructor
        public LessonDetailPageViewModel(LessonListDataModel lessonListDataModel)
        {
            // Only the plan id is taken from the list item; Id must still be set by GetUserDetail
            // before either API call.
            LessonPlanId = lessonListDataModel.LessonPlanID.ToString();
        }

        public async Task GetLessonDetail()
        {
            try
            {

                DependencyService.Get<ILoaderInterface>().Show("");

                await Global.GetToken();

                LessonDetailDataModel = await LessonDataAccess.CallAPIToGetLessonDetail(Id, LessonPlanId);

                if (LessonDetailDataModel != null)
                {
                    // Integer division truncates: 3 viewed of 8 gives 300 / 8 = 37. A ContentCount
                    // of 0 throws DivideByZeroException, which the catch below logs, so no content
                    // is shown.
                    Progress = (LessonDetailDataModel.ViewCount * 100) / LessonDetailDataModel.ContentCount;
                    ProgressPercent = Progress.ToString() + " %";

                    // An index outside Contents throws here and is caught the same way.
                    // SetDetailData is async void, so this call returns at its first pending
                    // await, and TotalCount and the Hide below run without waiting for the save.
                    SetDetailData(LessonDetailDataModel.Contents[LessonPlanCount]);
                    TotalCount = LessonDetailDataModel.ContentCount;
                }
                DependencyService.Get<ILoaderInterface>().Hide();
            }
            catch (Exception e)
            {
                LoggerHelper.LogException(e);
                DependencyService.Get<ILoaderInterface>().Hide();
            }
        }

        public void GetUserDetail()
        {
            // With no selected user nothing happens and Id keeps its old value; a selected user
            // whose Id is 0 gets an alert instead and Id is also left unchanged.
            if (StudentApp.SupportingFiles.Global.SelectedUserDetailModel != null)
                if (StudentApp.SupportingFiles.Global.SelectedUserDetailModel.Id != 0)
                {
                    Id = StudentApp.SupportingFiles.Global.SelectedUserDetailModel.Id.ToString();
                }
                else
                {
                    var strErrorDataNotFound = LocalizationResourceManager.Current["Common_DataNotFound"];
                    string strOk = LocalizationResourceManager.Current["Common_OK"];
                    // The alert's task is not awaited, so the method returns before the alert is
                    // dismissed.
                    Xamarin.Forms.Application.Current.MainPage.DisplayAlert(" ", strErrorDataNotFound, strOk);
                }


        }

        public async Task SaveLessonPlan()
        {
            try
            {
                DependencyService.Get<ILoaderInterface>().Show("");

                await Global.GetToken();

                // The save response overwrites the detail model, so later progress reads come from
                // it; if it is null, SetDetailData skips its progress update.
                LessonDetailDataModel = await LessonDataAccess.CallAPIToSaveLessonPlan(Id, LessonPlanId);

                DependencyService.Get<ILoaderInterface>().Hide();
            }
            catch (Exception e)
            {
                LoggerHelper.LogException(e);
                DependencyService.Get<ILoaderInterface>().Hide();
            }
        }

        /// <summary>
        /// The displayed fields are set before the save call, so they update even when the save
        /// fails.
        /// </summary>
        public async void SetDetailData(Content content)
        {
            LessonPlan = content.LessonPlanContentTitle;
            LessonPlanContent = content.LessonPlanContentText;
            ResourceFileData = content.ResourceFileData;
            ReferenceURL = content.ReferenceURL;
            ResourceFileName = content.ResourceFileName;

            await SaveLessonPlan();

            if (LessonDetailDataModel == null)
                return;

            // Same truncating formula as in GetLessonDetail, now applied to the counts returned by
            // the save, which may differ from the earlier ones.
            Progress = (LessonDetailDataModel.ViewCount * 100) / LessonDetailDataModel.ContentCount;
            ProgressPercent = Progress.ToString() + " %";

           
        }
    }
}
