using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Permissions;
using Plugin.Segmented.Control;
using StudentApp.DataAccess;
using StudentApp.Helpers;
using StudentApp.Interfaces;
using StudentApp.Models;
using StudentApp.SupportingFiles;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;

namespace StudentApp.ViewModels.HomeworkViewModel
{
    /// <summary>
    /// Backs the homework details page: the homework's description, its resources and links, its
    /// exercises (one segment each, with their own resources and links), the pupil's submission
    /// and, for marked homework, the teacher's marking.
    /// </summary>
    public class HomeworkDetailViewModel : BaseViewModel
    {
        private readonly HomeworkListD _homework;
        private readonly int _fromTab;
        private readonly SegmentedControl _segmentedControl;
        private HomeworkDescriptionData _homeworkDetails;
        private string _homeworkStudentComments;
        private bool _isSubmitButtonVisible;
        private HomeworkExercsy _selectedExercise;
        private List<HomeworkExerciseResource> _selectedExerciseResources = new List<HomeworkExerciseResource>();
        private List<HomeworkExerciseResourceLink> _selectedExerciseLinks = new List<HomeworkExerciseResourceLink>();

        /// <summary>
        /// fromTab is the homework list tab the item was opened from: 1 outstanding, 2 submitted,
        /// 3 marked. The segmented control gets one segment per exercise once the details load.
        /// </summary>
        public HomeworkDetailViewModel(HomeworkListD homework, int fromTab, SegmentedControl segmentedControl)
        {
            _homework = homework;
            _fromTab = fromTab;
            _segmentedControl = segmentedControl;
            Title = homework.Title;
        }

        /// <summary>
        /// The page's content, hidden while the details load.
        /// </summary>
        public StackLayout MainStack { get; set; }

        public bool IsSubmitButtonVisible
        {
            get => _isSubmitButtonVisible;
            set => SetProperty(ref _isSubmitButtonVisible, value);
        }

        public HomeworkDescriptionData HomeworkDetails
        {
            get => _homeworkDetails;
            set
            {
                SetProperty(ref _homeworkDetails, value);
                OnPropertyChanged(nameof(IsMarkedVisible));
                OnPropertyChanged(nameof(IsSubmittedFileVisible));
                OnPropertyChanged(nameof(IsExercisesVisible));
            }
        }

        /// <summary>
        /// The pupil's comment, or the localized N/A text when there is none.
        /// </summary>
        public string HomeworkStudentComments
        {
            get => _homeworkStudentComments;
            set => SetProperty(ref _homeworkStudentComments, value);
        }

        /// <summary>
        /// The marking (score, teacher's comment, marker) shows for items opened from the marked
        /// tab.
        /// </summary>
        public bool IsMarkedVisible => _fromTab == 3 && HomeworkDetails != null;

        public bool IsSubmittedFileVisible => HomeworkDetails?.Submission != null && !string.IsNullOrEmpty(HomeworkDetails.Submission.SubmissionFileName);

        public bool IsExercisesVisible => HomeworkDetails?.HomeworkExercsies != null && HomeworkDetails.HomeworkExercsies.Count > 0;

        public HomeworkExercsy SelectedExercise
        {
            get => _selectedExercise;
            set => SetProperty(ref _selectedExercise, value);
        }

        public List<HomeworkExerciseResource> SelectedExerciseResources
        {
            get => _selectedExerciseResources;
            set => SetProperty(ref _selectedExerciseResources, value);
        }

        public List<HomeworkExerciseResourceLink> SelectedExerciseLinks
        {
            get => _selectedExerciseLinks;
            set => SetProperty(ref _selectedExerciseLinks, value);
        }

        /// <summary>
        /// Loads the details under a fresh token. A failed load leaves the previous details shown.
        /// </summary>
        public async Task GetHomeworkDetailsData()
        {
            try
            {
                DependencyService.Get<ILoaderInterface>().Show("");
                if (MainStack != null)
                {
                    MainStack.IsVisible = false;
                }
                await Global.GetToken();
                var details = await HomeworkDataAccess.CallAPIToGetHomeworkDescription(_homework.ID.ToString());
                if (details != null)
                {
                    HomeworkDetails = details;
                    HomeworkStudentComments = string.IsNullOrEmpty(details.StudentComment) ? LocalizationResourceManager.Current["Common_NA"] : details.StudentComment;
                    SetExercises();
                }
                if (MainStack != null)
                {
                    MainStack.IsVisible = true;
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
        /// One segment per exercise, in the order of HomeworkExercsies, which the page's segment
        /// handler indexes; the first exercise is shown.
        /// </summary>
        private void SetExercises()
        {
            _segmentedControl.Children.Clear();
            if (!IsExercisesVisible)
            {
                SelectedExercise = null;
                SelectedExerciseResources = new List<HomeworkExerciseResource>();
                SelectedExerciseLinks = new List<HomeworkExerciseResourceLink>();
                return;
            }
            foreach (var exercise in HomeworkDetails.HomeworkExercsies)
            {
                _segmentedControl.Children.Add(new SegmentedControlOption { Text = exercise.HomeworkExerciseTitle });
            }
            _segmentedControl.SelectedSegment = 0;
            SetSelectedExcercise(HomeworkDetails.HomeworkExercsies[0]);
        }

        public void SetSelectedExcercise(HomeworkExercsy exercise)
        {
            SelectedExercise = exercise;
            SelectedExerciseResources = (HomeworkDetails.HomeworkExerciseResources ?? new List<HomeworkExerciseResource>())
                .Where(r => r.HomeworkExerciseID == exercise.HomeworkExerciseID).ToList();
            SelectedExerciseLinks = (HomeworkDetails.HomeworkExerciseResourceLinks ?? new List<HomeworkExerciseResourceLink>())
                .Where(l => l.HomeworkExerciseID == exercise.HomeworkExerciseID).ToList();
        }

        /// <summary>
        /// Opens the pupil's submitted file: its data when the details carry it, else fetched
        /// from the server for the selected pupil.
        /// </summary>
        public async void downloadAttachedFile()
        {
            try
            {
                DependencyService.Get<ILoaderInterface>().Show("");
                var fileData = HomeworkDetails.Submission.SubmissionData;
                if (string.IsNullOrEmpty(fileData))
                {
                    await Global.GetToken();
                    fileData = await HomeworkDataAccess.CallAPIToGetHomeworkResourceData(HomeworkDetails.ID.ToString(), Global.SelectedUserDetailModel.Id.ToString());
                }
                DependencyService.Get<ILoaderInterface>().Hide();
                if (!string.IsNullOrEmpty(fileData))
                {
                    await Permission();
                    DependencyService.Get<IReportInterface>().ReportLoad(fileData, HomeworkDetails.Submission.SubmissionFileName);
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.LogException(ex);
                DependencyService.Get<ILoaderInterface>().Hide();
            }
        }

        /// <summary>
        /// Opens a homework or exercise resource; fileData is used when the caller already has it,
        /// otherwise the resource is fetched by its ID.
        /// </summary>
        public async void downloadResourceFile(string resourceId, string fileName, string fileData)
        {
            try
            {
                DependencyService.Get<ILoaderInterface>().Show("");
                if (string.IsNullOrEmpty(fileData))
                {
                    await Global.GetToken();
                    fileData = await HomeworkDataAccess.CallAPIToGetResourceData(resourceId);
                }
                DependencyService.Get<ILoaderInterface>().Hide();
                if (!string.IsNullOrEmpty(fileData))
                {
                    await Permission();
                    DependencyService.Get<IReportInterface>().ReportLoad(fileData, fileName);
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.LogException(ex);
                DependencyService.Get<ILoaderInterface>().Hide();
            }
        }

        /// <summary>
        /// Asks for storage access when it is not granted yet, so an opened file can be saved.
        /// </summary>
        public async Task Permission()
        {
            try
            {
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync<StoragePermission>();
                if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    await CrossPermissions.Current.RequestPermissionAsync<StoragePermission>();
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.LogException(ex);
            }
        }
    }
}
