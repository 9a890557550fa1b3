/*
 * Submits a document for one homework assignment and opens a file that was already submitted. When
 * the constructor gets a student comment other than the NA text, it treats the assignment as
 * submitted. It then fills the description and file names, decodes any stored base64 data into
 * contents, and creates ShowFileCommand. OpenGalleryToPickDocument replaces fileName, contents and
 * DocumentFileName with a picked file. CallAPIForUploadData sends DocumentDesc, fileName and
 * contents for the assignment's ID. fileName and contents are the state shared by picking, showing
 * and uploading.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Serilog;
using StudentApp.DataAccess;
using StudentApp.Helpers;
using StudentApp.Interfaces;
using StudentApp.Models;
using StudentApp.SupportingFiles;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace StudentApp.ViewModels.HomeworkViewModel
{
    public class HomeworkUploadingViewModel : BaseViewModel
    {
        /// <summary>
        /// fileName and contents are set by the constructor or the picker, and read by OnShowFile
        /// and the upload.
        /// </summary>
        public string fileName { get; set; }
        public byte[] contents { get; set; }
        /// <summary>
        /// The selected assignment; its ID and Submission are read again when showing and
        /// uploading.
        /// </summary>
        public HomeworkDescriptionData homeListSItem { get; set; }

        private string _documentTitle;
        public string DocumentTitle
        {
            get { return _documentTitle; }
            set
            {
                // Raises PropertyChanged on every assignment, even when the title is unchanged.
                _documentTitle = value; OnPropertyChanged("DocumentTitle");
            }
        }

        private string _documentDesc;
        public string DocumentDesc
        {
            get { return _documentDesc; }
            set { SetProperty(ref _documentDesc, value); }
        }

        private string _documentFileName;
        public string DocumentFileName
        {
            get { return _documentFileName; }
            set
            {
                SetProperty(ref _documentFileName, value);
            }
        }

        /// <summary>
        /// Starts true; nothing in this class changes it.
        /// </summary>
        private bool _isFileOptionsVisible = true;
        public bool IsFileOptionsVisible
        {
            get { return _isFileOptionsVisible; }
            set
            {
                _isFileOptionsVisible = value;
                OnPropertyChanged("IsFileOptionsVisible");
            }
        }

        /// <summary>
        /// Not set here. CallAPIForUploadData compares it with the literal "No file required" to
        /// allow a submission without a file.
        /// </summary>
        public string SubmissionTypeName { get; set; }

        /// <summary>
        /// Remains null unless the constructor takes the submitted-assignment path.
        /// </summary>
        public System.Windows.Input.ICommand ShowFileCommand { get; set; }

        public HomeworkUploadingViewModel(HomeworkDescriptionData homeListSelectedItem, string studentComments = "")
        {
            homeListSItem = homeListSelectedItem;
            DocumentTitle = homeListSItem.Title;
            // Example: studentComments of "" or of the NA text sets only DocumentTitle.
            // DocumentDesc, DocumentFileName, fileName, contents and ShowFileCommand all stay
            // null.
            if (!string.IsNullOrEmpty(studentComments) && studentComments != LocalizationResourceManager.Current["Common_NA"])
            {
                DocumentDesc = studentComments;
                DocumentFileName = homeListSelectedItem.Submission.SubmissionFileName;
                fileName = homeListSelectedItem.Submission.SubmissionFileName;
                // An empty SubmissionData leaves contents null, so OnShowFile fetches the file from
                // the server instead.
                string tempString = "";
                if (!string.IsNullOrEmpty(homeListSelectedItem.Submission.SubmissionData))
                {
                    tempString = homeListSelectedItem.Submission.SubmissionData;
                }
                else
                {
                    tempString = " ";
                }
                UTF8Encoding utf8EncodingObj = new UTF8Encoding();
                // The conditional repeats the emptiness test, so only real SubmissionData is ever
                // decoded. Invalid base64 there makes the constructor throw.
                contents = string.IsNullOrEmpty(homeListSelectedItem.Submission.SubmissionData) ? null : Convert.FromBase64String(tempString);

                ShowFileCommand = new Command(OnShowFile);
            }
        }

        /// <summary>
        /// This is async void because it is the command handler. Without contents, it fetches the
        /// file as base64 from the server, using the assignment ID and the selected user's id. A
        /// null reply opens nothing. Otherwise it re-encodes the bytes in memory. Permission is not
        /// awaited, so ReportLoad can run before the storage check finishes.
        /// </summary>
        private async void OnShowFile()
        {
            try
            {
                DependencyService.Get<ILoaderInterface>().Show("");
                if (contents == null)
                {
                    await Global.GetToken();
                    // A null selected user throws here; the catch logs it and hides the loader.
                    string base64Str = await HomeworkDataAccess.CallAPIToGetHomeworkResourceData(homeListSItem.ID.ToString(), Global.SelectedUserDetailModel.Id.ToString());
                    if (base64Str != null)
                    {
                        Permission();
                        DependencyService.Get<IReportInterface>().ReportLoad(base64Str, homeListSItem.Submission.SubmissionFileName);
                    }
                }
                else
                {
                    Permission();
                    var base64Str = Convert.ToBase64String(contents);
                    // Uses the picked or stored fileName, not the submission's file name.
                    DependencyService.Get<IReportInterface>().ReportLoad(base64Str, fileName);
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
        /// Returns true only after a file's bytes are in contents. Cancelling, choosing nothing, or
        /// unsupported photo picking returns false. On iOS an action sheet chooses between the
        /// document picker and the photo library; other platforms go straight to the file picker.
        /// </summary>
        public async Task<bool> OpenGalleryToPickDocument()
        {
            try
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    var title = LocalizationResourceManager.Current["Common_SelectFileType"];
                    var cancel = LocalizationResourceManager.Current["Common_Cancel"];
                    var document = LocalizationResourceManager.Current["HomeworkSubmissionPage_Document"];
                    var image = LocalizationResourceManager.Current["HomeworkSubmissionPage_Image"];
                    var action = await Application.Current.MainPage.DisplayActionSheet(title, cancel, null, document, image);
                    // A dismissed sheet gives null or empty. Tapping cancel returns the cancel
                    // text, which falls through to the final else.
                    if (string.IsNullOrEmpty(action))
                    {
                        return false;
                    }
                    else if (action == document)
                    {
                        var result = await FilePicker.PickAsync();
                        if (result == null)
                        {
                            return false;
                        }
                        fileName = result.FileName;
                        var stream1 = await result.OpenReadAsync();
                        using (var memoryStream = new MemoryStream())
                        {
                            stream1.CopyTo(memoryStream);
                            // The whole file is buffered in memory, so memory use grows with file
                            // size.
                            contents = memoryStream.ToArray();
                        }
                        DocumentFileName = fileName;
                        return true;
                    }
                    else if (action == image)
                    {
                        // Without photo-picking support, an alert is shown and nothing is changed.
                        if (!CrossMedia.Current.IsPickPhotoSupported)
                        {
                            var TitleNothingToDisplay = LocalizationResourceManager.Current["Common_PhotoNotSupported"];
                            var noCameraPersmission = LocalizationResourceManager.Current["Common_PersissionDenied_Photos"];
                            var OKButtonText = LocalizationResourceManager.Current["Common_OK"];
                            await Application.Current.MainPage.DisplayAlert(TitleNothingToDisplay, noCameraPersmission, OKButtonText);
                            return false;
                        }
                        // Full size keeps the original image dimensions rather than a scaled copy.
                        var file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions() { PhotoSize = PhotoSize.Full });
                        if (file == null)
                        {
                            return false;
                        }
                        var stram = file.GetStream();
                        // Only the file-name part of the photo's path is kept for display and
                        // upload.
                        fileName = Path.GetFileName(file.Path);
                        using (var memoryStream = new MemoryStream())
                        {
                            // Copies from a fresh stream returned by GetStream.
                            file.GetStream().CopyTo(memoryStream);
                            file.Dispose();
                            contents = memoryStream.ToArray();
                        }
                        DocumentFileName = fileName;
                        file.Dispose();
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    // Non-iOS platforms always use the general file picker, photos included.
                    var result = await FilePicker.PickAsync();
                    if (result == null)
                    {
                        return false;
                    }
                    fileName = result.FileName;
                    var stream1 = await result.OpenReadAsync();
                    using (var memoryStream = new MemoryStream())
                    {
                        stream1.CopyTo(memoryStream);
                        contents = memoryStream.ToArray();
                    }
                    DocumentFileName = fileName;
                    return true;
                }
            }
            catch (Exception)
            {
                // Any exception counts as "no file picked", and nothing is logged.
                return false;
            }
        }

        public async Task<bool> CallAPIForUploadData()
        {

            try
            {
                // Continues when bytes are present, or when the submission type needs no file; in
                // that case fileName and contents may be null.
                if (contents != null || SubmissionTypeName == "No file required")
                {
                    if (string.IsNullOrEmpty(DocumentDesc))
                    {
                        // An empty description is replaced by a single space before sending.
                        DocumentDesc = " ";
                    }
                    DependencyService.Get<ILoaderInterface>().Show("");
                    await Global.GetToken();
                    var suceessSubmitted = await HomeworkDataAccess.CallAPIForUploadingDocuments(homeListSItem.ID.ToString(), DocumentDesc, fileName, contents);

                    // The reply is compared case-insensitively. "true" and "false" become
                    // localized success or failure messages; any other text is shown as received.
                    // A null reply throws at ToLower and goes to the catch.
                    if (suceessSubmitted.ToLower() == "true")
                    {
                        suceessSubmitted = LocalizationResourceManager.Current["HomeworkUploadingViewModel_HomeworkSubmitted"];

                    }
                    else if (suceessSubmitted.ToLower() == "false")
                    {
                        suceessSubmitted = LocalizationResourceManager.Current["HomeworkUploadingViewModel_SubmitHomeworkFailed"];

                    }

                    DependencyService.Get<ILoaderInterface>().Hide();

                    var button = LocalizationResourceManager.Current["Common_OK"];
                    await Application.Current.MainPage.DisplayAlert("", suceessSubmitted, button);

                    // Returns true after any attempted upload, whatever the server answered. False
                    // is returned only when the required file is missing.
                    return true;
                }
                else
                {
                    DependencyService.Get<ILoaderInterface>().Hide();
                    var fileRequired = LocalizationResourceManager.Current["HomeworkSubmissionPage_AttachFileRequired"];
                    
                    var button = LocalizationResourceManager.Current["Common_OK"];
                    await Application.Current.MainPage.DisplayAlert("", fileRequired, button);
                    return false;
                }

            }
            catch (Exception ex)
            {
                DependencyService.Get<ILoaderInterface>().Hide();
                LoggerHelper.LogException(ex);
                return true;
            }
        }

        /// <summary>
        /// Checks storage permission and starts a request if it is not granted, without awaiting
        /// the request. Because this is async void, callers continue at its first await, and any
        /// exception is discarded.
        /// </summary>
        private async void Permission()
        {
            try
            {
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync<StoragePermission>();
                if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    _ = CrossPermissions.Current.RequestPermissionAsync<StoragePermission>();
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
