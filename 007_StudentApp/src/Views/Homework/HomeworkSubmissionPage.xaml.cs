/*
 * Lets a student attach up to five files and a comment to one homework item, then submits them and
 * closes the modal page. The constructor builds a HomeworkSubmissionViewModel and binds it, and
 * every handler reads or replaces its shared state: StudentComments, IsCommentChanged, FilesList
 * and FilesDeleteList. Comments are edited on a separate modal HomeworkCommentPage whose text is
 * copied back when it disappears. Files come from OpenGalleryToPickDocument and are appended to a
 * fresh copy of FilesList. Submitting checks what the submission type requires, then calls
 * UploadHomework, and only a true result sets HasSubmitted and pops the page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using StudentApp.DataAccess;
using StudentApp.Helpers;
using StudentApp.Interfaces;
using StudentApp.Models;
using StudentApp.SupportingFiles;
using StudentApp.ViewModels.HomeworkViewModel;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StudentApp.Views.Homework
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeworkSubmissionPage : ContentPage
    {
        /// <summary>
        /// Static, so it can be read after the page is gone without a reference to it; it is false
        /// from construction and set to true only after UploadHomework succeeds.
        /// </summary>
        public static bool HasSubmitted;

        public HomeworkSubmissionViewModel ViewModel { get; set; }

        public HomeworkSubmissionPage(HomeworkDescriptionData homeworkDetails, string homeworkStudentComments)
        {
            InitializeComponent();

            // Reset on every construction because the flag is shared by all instances, and a true
            // left by an earlier page would otherwise still be visible.
            HasSubmitted = false;
            this.ViewModel = new HomeworkSubmissionViewModel(homeworkDetails, homeworkStudentComments);

            BindingContext = this.ViewModel;
        }

        /// <summary>
        /// Closes the page without uploading anything, so HasSubmitted stays false.
        /// </summary>
        void Button_Back(object sender, EventArgs e)
        {
            this.Navigation.PopModalAsync();
        }

        /// <summary>
        /// Opens the comment editor with the current text and listens for its Disappearing event,
        /// which is the only route by which the edited text returns to this page; any error is
        /// swallowed.
        /// </summary>
        void CommentTapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                var _page = new HomeworkCommentPage(this.ViewModel.StudentComments);

                _page.Disappearing += CommentPage_Disappearing;

                this.Navigation.PushModalAsync(_page);
            }
            catch { }
        }

        private void CommentPage_Disappearing(object sender, EventArgs e)
        {
            try
            {
                // The comment page's OldComment is compared with the view model's text, and only a
                // difference marks IsCommentChanged, which makes UploadHomework send the comment
                // call; the keyboard is dismissed only if a platform IHideKeyBoard service is
                // registered.
                if ((sender as HomeworkCommentPage).OldComment != this.ViewModel.StudentComments)
                {
                    this.ViewModel.StudentComments = (sender as HomeworkCommentPage).OldComment;
                    this.ViewModel.IsCommentChanged = true;
                    IHideKeyBoard _hideKeyboard = DependencyService.Get<IHideKeyBoard>();
                    if (_hideKeyboard != null)
                    {
                        _hideKeyboard.DismissKeyboard();
                    }
                }
            }
            catch { }
        }

        async void FileTapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                // The check uses >= before picking, so with five files already listed the picker
                // is never opened and a sixth cannot be added here.
                if (this.ViewModel.FilesList.Count >= 5)
                {
                    var msg = string.Format(LocalizationResourceManager.Current["HomeworkSubmissionPage_FileNumberNotAllowed"], 5);
                    var ok = LocalizationResourceManager.Current["Common_OK"];
                    await DisplayAlert("", msg, ok);
                    return;
                }

                // A null result means the user cancelled, the choice did not match an option, or
                // picking threw, and in every case nothing is added.
                var resultFile = await OpenGalleryToPickDocument();

                if (resultFile != null)
                {

                    // Files of 25 MB or more are rejected, so a file of exactly 25 MB is refused
                    // while 24.9 MB is accepted.
                    if (resultFile.FileSizeInMB >= 25)
                    {
                        var msg = string.Format(LocalizationResourceManager.Current["HomeworkMessagesPage_FileSizeNotAllowed"], 25);
                        var ok = LocalizationResourceManager.Current["Common_OK"];
                        await DisplayAlert("", msg, ok);
                        return;
                    }

                    // Existing entries are copied into a new list and the new file appended, and
                    // the new list is then assigned to FilesList instead of adding to the existing
                    // one.
                    var _fileList = new List<FileUploadModel>();
                    foreach (var _item in this.ViewModel.FilesList)
                    {
                        _fileList.Add(_item);
                    }

                    _fileList.Add(resultFile);

                    this.ViewModel.FilesList = _fileList;
                }

            }
            catch (Exception ex)
            {

            }
        }

        async void SubmitButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                // "No file required" needs a non-empty comment and "Submit a file online" needs at
                // least one listed file; any other submission type goes to the upload with no
                // check here.
                if (this.ViewModel.HomeworkModel.SubmissionTypeName == "No file required")
                {
                    if (string.IsNullOrEmpty(this.ViewModel.StudentComments))
                    {
                        var msg = LocalizationResourceManager.Current["Common_CommentRequired"];
                        var ok = LocalizationResourceManager.Current["Common_OK"];
                        await DisplayAlert("", msg, ok);
                        return;
                    }
                }
                else if (this.ViewModel.HomeworkModel.SubmissionTypeName == "Submit a file online")
                {
                    if ((this.ViewModel.FilesList == null) || (this.ViewModel.FilesList.Count == 0))
                    {
                        var msg = LocalizationResourceManager.Current["HomeworkSubmissionPage_AttachFileRequired"];
                        var ok = LocalizationResourceManager.Current["Common_OK"];
                        await DisplayAlert("", msg, ok);
                        return;
                    }
                }

                var _success = await UploadHomework();

                // On false the page stays open with its files and comment unchanged, so the
                // student can submit again.
                if (_success)
                {
                    HasSubmitted = true;
                    await Navigation.PopModalAsync();
                }
            }
            catch (Exception ex)
            {

            }
        }

        public async Task<FileUploadModel> OpenGalleryToPickDocument()
        {
            try
            {
                // Storage permission is checked and, if not granted, requested before a file is
                // chosen.
                Permission();

                FileUploadModel _uploaded = new FileUploadModel();
                // On iOS an action sheet first chooses between the document picker and the photo
                // library; every other platform goes straight to the document picker.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    var title = LocalizationResourceManager.Current["Common_SelectFileType"];
                    var cancel = LocalizationResourceManager.Current["Common_Cancel"];
                    var document = LocalizationResourceManager.Current["HomeworkSubmissionPage_Document"];
                    var image = LocalizationResourceManager.Current["HomeworkSubmissionPage_Image"];

                    var action = await App.Current.MainPage.DisplayActionSheet(title, cancel, null, document, image);

                    // An empty or null choice from the action sheet ends the pick with null.
                    if (string.IsNullOrEmpty(action))
                        return null;

                    if (action == document)
                    {
                        var result = await FilePicker.PickAsync();

                        if (result == null)
                        {
                            return null;
                        }
                        _uploaded.FileName = result.FileName;
                        // The whole file is copied into memory, so FileData holds the complete
                        // content that is later uploaded or Base64-encoded for viewing.
                        var stream = await result.OpenReadAsync();
                        using (var ms = new MemoryStream())
                        {
                            stream.CopyTo(ms);
                            _uploaded.FileData = ms.ToArray();
                        }
                        return _uploaded;
                    }
                    else if (action == image)
                    {
                        // Devices that cannot pick photos get an alert and a null result instead
                        // of a picker.
                        if (!Plugin.Media.CrossMedia.Current.IsPickPhotoSupported)
                        {
                            var messagetitle = LocalizationResourceManager.Current["Common_PhotoNotSupported"];
                            var message = LocalizationResourceManager.Current["Common_PersissionDenied_Photos"];
                            var ok = LocalizationResourceManager.Current["Common_OK"];
                            await App.Current.MainPage.DisplayAlert(messagetitle, message, ok);
                            return null;
                        }
                        // The photo is requested at full size.
                        var image_ = await Plugin.Media.CrossMedia.Current.PickPhotoAsync(
                            new Plugin.Media.Abstractions.PickMediaOptions()
                            {
                                PhotoSize = Plugin.Media.Abstractions.PhotoSize.Full,
                            });

                        if (image_ == null) return null;


                        using (var imageStream = image_.GetStream())
                        {
                            // The file name is taken from the path of the picked photo.
                            var _fileName = Path.GetFileName(image_.Path);
                            _uploaded.FileName = _fileName;
                        }

                        using (var ms = new MemoryStream())
                        {
                            image_.GetStream().CopyTo(ms);
                            image_.Dispose();
                            _uploaded.FileData = ms.ToArray();
                        }
                        image_.Dispose();
                        return _uploaded;
                    }


                    // Reached when the chosen text matches neither option, such as the cancel
                    // button.
                    return null;
                }
                else
                {
                    var result = await FilePicker.PickAsync();
                    if (result == null)
                    {
                        return null;
                    }
                    _uploaded.FileName = result.FileName;
                    var stream = await result.OpenReadAsync();
                    using (var ms = new MemoryStream())
                    {
                        stream.CopyTo(ms);
                        _uploaded.FileData = ms.ToArray();
                    }
                    return _uploaded;
                }

            }
            catch (Exception ex)
            {
                // Errors are written to the console and turned into null, which the caller treats
                // like a cancelled pick.
                System.Console.WriteLine("Exception choosing file: " + ex.ToString());
                return null;
            }
        }

        void RemoveFileTapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                // The file to remove is the CommandParameter of the first gesture recognizer on
                // the tapped Frame.
                var _fileUploaded = ((sender as Frame).GestureRecognizers[0] as TapGestureRecognizer).CommandParameter as FileUploadModel;

                var _filesList = new List<FileUploadModel>();

                // Local files are matched by FileName, so all local files sharing the name are
                // removed together; server files are matched by HomeworkSubmissionResourceID. For
                // example, with server file 7 and local files a.pdf and b.png, removing a.pdf
                // leaves server file 7 and b.png.
                if (!_fileUploaded.IsAlreadyUploaded)
                {
                    foreach (var _item in this.ViewModel.FilesList)
                    {
                        if (_item.IsAlreadyUploaded)
                        { _filesList.Add(_item); }
                        else if (_item.FileName != _fileUploaded.FileName)
                        { _filesList.Add(_item); }
                    }
                }
                else
                {
                    foreach (var _item in this.ViewModel.FilesList)
                    {
                        if (_item.HomeworkSubmissionResourceID != _fileUploaded.HomeworkSubmissionResourceID)
                        {
                            _filesList.Add(_item);
                        }
                    }
                }

                this.ViewModel.FilesList = _filesList;

                // A removed server file is recorded in FilesDeleteList, whose non-zero count makes
                // UploadHomework resend the comment with only the IDs still listed.
                if(_fileUploaded.IsAlreadyUploaded)
                {
                    this.ViewModel.FilesDeleteList.Add(_fileUploaded);
                }
            }
            catch { }
        }

        /// <summary>
        /// Shows a loader while the file is loaded: server files are fetched by resource ID and the
        /// selected user's ID, and local bytes are Base64-encoded so ReportLoad receives a string
        /// in both cases.
        /// </summary>
        async void OpenFileForViewing(FileUploadModel file)
        {
            try
            {
                DependencyService.Get<ILoaderInterface>().Show("");

                this.Permission();

                var fileData = "";

                if(file.IsAlreadyUploaded)
                {
                    fileData = await HomeworkDataAccess.GetHomeworkSubmissionFile(file.HomeworkSubmissionResourceID.ToString(), Global.SelectedUserDetailModel.Id.ToString());
                }
                else
                {
                    fileData = Convert.ToBase64String(file.FileData);
                }

                DependencyService.Get<IReportInterface>().ReportLoad(fileData, file.FileName);

                DependencyService.Get<ILoaderInterface>().Hide();
            }
            catch (Exception ex)
            {
                // The null-conditional call hides the loader even when the failure came from a
                // missing service.
                DependencyService.Get<ILoaderInterface>()?.Hide();
            }
        }

        /// <summary>
        /// Checks storage permission and requests it only when the status is not Granted; errors
        /// are written to the console.
        /// </summary>
        async void Permission()
        {
            try
            {
                var status = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync<Plugin.Permissions.StoragePermission>();

                if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    await Plugin.Permissions.CrossPermissions.Current.RequestPermissionAsync<Plugin.Permissions.StoragePermission>();
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Exception for permission: " + ex.ToString());
            }
        }

        #region ListView
        void OpenFile_Tapped(object sender, EventArgs e)
        {
            try
            {
                // The file to open is the CommandParameter of the first gesture recognizer on the
                // tapped Label.
                var _selectedItem = ((sender as Label).GestureRecognizers[0] as TapGestureRecognizer).CommandParameter as FileUploadModel;

                if (_selectedItem != null)
                {
                    OpenFileForViewing(_selectedItem);
                }
            }
            catch { }
        }
        /// <summary>
        /// Clearing the selection raises this handler again with a null item, which the early
        /// return ignores, and lets the same row be tapped again.
        /// </summary>
        void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                // don't do anything if we just de-selected the row.
                if (e.SelectedItem == null) return;
                (sender as ListView).SelectedItem = null;
            }
            catch { }
        }
        #endregion
        /// <summary>
        /// Submits in two phases: the comment (with the IDs of kept server files) when the comment
        /// changed or server files were removed, then each new local file one by one. Returns false
        /// when a call throws or a file upload reports a non-numeric message; those messages are
        /// shown instead of the comment response.
        /// </summary>
        public async Task<Boolean> UploadHomework()
        {
            try
            {
                // A second guard on the file count: more than five listed files stops the upload
                // before any network call.
                if ((this.ViewModel.FilesList != null) && (this.ViewModel.FilesList.Count > 5))
                {
                    string _message = string.Format(LocalizationResourceManager.Current["HomeworkSubmissionPage_FileNumberNotAllowed"], 5);
                    var okText = LocalizationResourceManager.Current["Common_OK"];
                    await DisplayAlert("", _message, okText);
                    return false;
                }
                // The loader is hidden on both the normal and the exception path before the method
                // returns.
                DependencyService.Get<ILoaderInterface>().Show("");

                var _response = "";
                var _stringForShow = new StringBuilder();

                await Global.GetToken();
                // This localized success text is what is shown when no comment call is made and
                // every file upload succeeds.
                var responseComment = LocalizationResourceManager.Current["HomeworkSubmissionPage_HomeworkSubmitted"];
                // A non-null status other than SUBMITTED or MARKED forces the comment call, so the
                // comment is sent even if it was not edited; a null status does not force it.
                if ((this.ViewModel.HomeworkModel != null) && (this.ViewModel.HomeworkModel.Status != null) && (this.ViewModel.HomeworkModel.Status.ToString() != "SUBMITTED") && (this.ViewModel.HomeworkModel.Status.ToString() != "MARKED"))
                {
                    ViewModel.IsCommentChanged = true;
                }

                if ((this.ViewModel.IsCommentChanged) || (this.ViewModel.FilesDeleteList.Count > 0))
                {
                    // Only IDs of server files still in FilesList are sent, so any server file
                    // left out of this list is one the student removed.
                    List<string> alreadySubmittedFIlesIds = new List<string>();

                    if ((this.ViewModel.FilesList != null) && (this.ViewModel.FilesList.Count > 0))
                    {
                        for (int _i = 0; _i < this.ViewModel.FilesList.Count; _i++)
                        {
                            if (this.ViewModel.FilesList[_i].IsAlreadyUploaded)
                            {
                                alreadySubmittedFIlesIds.Add(this.ViewModel.FilesList[_i].HomeworkSubmissionResourceID.ToString());
                            }
                        }
                    }

                    await Task.Delay(1000);

                    await Global.GetToken();

                    responseComment = await HomeworkDataAccess.SaveHomeworkComment(this.ViewModel.HomeworkModel.ID.ToString(),
                            this.ViewModel.StudentComments, alreadySubmittedFIlesIds);

                    // The server's English success reply is matched without regard to case and
                    // replaced by the localized text; any other reply is shown as it came back.
                    if (responseComment.ToLower().Equals("homework submitted successfully"))
                    {
                        responseComment = LocalizationResourceManager.Current["HomeworkSubmissionPage_HomeworkSubmitted"];
                    }
                }

                if ((this.ViewModel.FilesList != null) && (this.ViewModel.FilesList.Count > 0))
                {
                    // New files are uploaded one at a time in list order, and files already on the
                    // server are skipped.
                    for (int _i = 0; _i < this.ViewModel.FilesList.Count; _i++)
                    {
                        if (!this.ViewModel.FilesList[_i].IsAlreadyUploaded)
                        {
                            var _res = await HomeworkDataAccess.SaveHomeworkFile(this.ViewModel.HomeworkModel.ID.ToString(),
                            this.ViewModel.FilesList[_i].FileData, this.ViewModel.FilesList[_i].FileName);

                            // A numeric reply is taken as a successful upload: the file is then
                            // kept as a server file with that ID, so a submit after another file
                            // failed does not upload it again. Any other non-empty reply is
                            // treated as an error message, and repeated messages are shown once.
                            if ((!string.IsNullOrEmpty(_res)) && (!int.TryParse(_res, out int result)) && (!_stringForShow.ToString().Contains(_res)))
                            {
                                _stringForShow.AppendLine(_res);
                            }
                            else if (int.TryParse(_res, out int resourceId))
                            {
                                this.ViewModel.FilesList[_i].IsAlreadyUploaded = true;
                                this.ViewModel.FilesList[_i].HomeworkSubmissionResourceID = resourceId;
                            }
                        }
                    }
                }

                // For example, with two new files where the first replies "42" and the second
                // replies with an error text, the first becomes a server file with ID 42, the
                // error is shown, and false is returned; the next submit uploads only the second
                // file.
                var IsSuccess = true;

                if (!string.IsNullOrEmpty(_stringForShow.ToString()))
                {
                    _response = _stringForShow.ToString();
                    IsSuccess = false;
                }
                else
                {
                    _response = responseComment;
                }

                DependencyService.Get<ILoaderInterface>().Hide();

                var ok = LocalizationResourceManager.Current["Common_OK"];
                // The alert shows either the collected error lines or the comment response, and
                // the method returns only after it is dismissed.
                await Application.Current.MainPage.DisplayAlert("", _response, ok);

                return IsSuccess;
            }
            catch (Exception ex)
            {
                DependencyService.Get<ILoaderInterface>().Hide();

                LoggerHelper.LogException(ex);

                // An exception here returns false, so the caller leaves the homework unsubmitted
                // and keeps the page open.
                return false;
            }
        }

    }
}
