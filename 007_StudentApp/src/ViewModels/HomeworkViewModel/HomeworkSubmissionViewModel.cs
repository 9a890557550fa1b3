using System.Collections.Generic;
using StudentApp.Models;
using StudentApp.Views.Homework;
using Xamarin.CommunityToolkit.Helpers;

namespace StudentApp.ViewModels.HomeworkViewModel
{
    /// <summary>
    /// Backs the submission page: the pupil's comment and the list of files, starting from what
    /// was already submitted. Files removed from the server's list are queued in FilesDeleteList.
    /// </summary>
    public class HomeworkSubmissionViewModel : BaseViewModel
    {
        private string _studentComments;
        private List<FileUploadModel> _filesList = new List<FileUploadModel>();

        /// <summary>
        /// studentComments equal to the localized N/A text count as no comment.
        /// </summary>
        public HomeworkSubmissionViewModel(HomeworkDescriptionData homeworkModel, string studentComments)
        {
            HomeworkModel = homeworkModel;
            StudentComments = studentComments == LocalizationResourceManager.Current["Common_NA"] ? "" : studentComments;

            var files = new List<FileUploadModel>();
            if (homeworkModel.SubmissionResources != null)
            {
                foreach (var resource in homeworkModel.SubmissionResources)
                {
                    files.Add(new FileUploadModel
                    {
                        FileName = resource.SubmissionFileName,
                        HomeworkSubmissionResourceID = resource.HomeworkSubmissionResourceID,
                        IsAlreadyUploaded = true
                    });
                }
            }
            FilesList = files;
        }

        public HomeworkDescriptionData HomeworkModel { get; set; }

        /// <summary>
        /// Set by the page when the comment page hands back an edited comment.
        /// </summary>
        public bool IsCommentChanged { get; set; }

        public List<FileUploadModel> FilesDeleteList { get; set; } = new List<FileUploadModel>();

        public string StudentComments
        {
            get => _studentComments;
            set
            {
                SetProperty(ref _studentComments, value);
                OnPropertyChanged(nameof(IsCommentEmpty));
                OnPropertyChanged(nameof(IsCommentFilled));
            }
        }

        public bool IsCommentEmpty => string.IsNullOrEmpty(StudentComments);

        public bool IsCommentFilled => !IsCommentEmpty;

        /// <summary>
        /// The page assigns a new list on every change, so the setter refreshes the list and its
        /// height.
        /// </summary>
        public List<FileUploadModel> FilesList
        {
            get => _filesList;
            set
            {
                SetProperty(ref _filesList, value);
                OnPropertyChanged(nameof(FileListHeight));
            }
        }

        /// <summary>
        /// 40 per row, the row height of the page's file list.
        /// </summary>
        public double FileListHeight => (FilesList?.Count ?? 0) * 40;

        /// <summary>
        /// Files can be added only to homework that is submitted as a file online.
        /// </summary>
        public bool IsFilesEnabled => HomeworkModel.SubmissionTypeName == "Submit a file online";
    }
}
