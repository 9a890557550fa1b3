/*
 * Shows one homework entry in a modal page and turns taps into view-model calls that load details,
 * download resources, open links and fetch submitted files. The constructor builds a
 * HomeworkDetailViewModel from the selected homework, the tab index and the segmented control,
 * gives it the main stack layout and the submit-button flag, and makes it the binding context.
 * Each time the page appears it reloads the details, and it also closes itself when the submission
 * page reports a submission. Most list handlers clear the selection after use so the same row can
 * be picked again; clearing raises the event once more with a null item, which they ignore.
 */
using StudentApp.DataAccess;
using StudentApp.Helpers;
using StudentApp.Interfaces;
using StudentApp.Models;
using StudentApp.SupportingFiles;
using StudentApp.ViewModels.HomeworkViewModel;
using System;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Launcher = Xamarin.Essentials.Launcher;

namespace StudentApp.Views.Homework
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeworkDetailsPage : ContentPage
    {
        public bool isBusy { get; set; }
        public HomeworkListD homeListSItem { get; set; }
        public HomeworkDetailViewModel ViewModel { get; set; }
        public HomeworkDetailsPage(HomeworkListD homeListSelectedItem, bool isUploadButton = false, int cilckFromWhichTab = 0)
        {
            InitializeComponent();
            homeListSItem = homeListSelectedItem;
            ViewModel = new HomeworkDetailViewModel(homeListSelectedItem, cilckFromWhichTab, SegmentedControl);
            ViewModel.MainStack = stackMain;
            // The submit button shows only when the caller passes true; the default false hides
            // it.
            ViewModel.IsSubmitButtonVisible = isUploadButton;
            BindingContext = ViewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // HasSubmitted is a static flag set by the submission page; it is reset before popping
            // so a later appearance does not close this page again.
            if (HomeworkSubmissionPage.HasSubmitted)
            {
                HomeworkSubmissionPage.HasSubmitted = false;
                Navigation.PopModalAsync();
            }
            // This still runs after a pop above, because the pop is not awaited and nothing
            // returns early.
            ViewModel.GetHomeworkDetailsData();
        }
        void Button_Back(System.Object sender, System.EventArgs e)
        {
            Navigation.PopModalAsync();
        }
        void Button_OpenUploadHomeworkPage(System.Object sender, System.EventArgs e)
        {
            try { 
            // Hands the details and student comments currently held by the view model to the
            // submission page.
            Navigation.PushModalAsync(new HomeworkSubmissionPage(ViewModel.HomeworkDetails, ViewModel.HomeworkStudentComments));
            }
            catch
            {

            }
        }
        void TapGestureRecognizer_Tapped(System.Object sender, System.EventArgs e)
        {
            ViewModel.downloadAttachedFile();
        }

        private void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                if (e.SelectedItem == null)
                {
                    return;
                }
                // A selected item that is not a Resource becomes null here, so the next line
                // throws and the exception is logged. The null third argument means no inline file
                // data is passed, unlike the exercise-resource handler.
                var data = e.SelectedItem as Resource;
                ((ListView)sender).SelectedItem = null;
                ViewModel.downloadResourceFile(data.HomeworkResourceID.ToString(), data.ResourceFileName, null);
            }
            catch (Exception error)
            {
                LoggerHelper.LogException(error);
            }
        }

        private void SegmentedControl_OnSegmentSelected(object sender, Plugin.Segmented.Event.SegmentSelectEventArgs e)
        {
            try
            {
                // NewValue is -1 when no segment is selected; otherwise it indexes the exercise
                // list, so tapping the second segment gives 1 and selects HomeworkExercsies[1]. An
                // index past the list's end throws and is ignored.
                if (e.NewValue != -1)
                {
                    ViewModel.SetSelectedExcercise(ViewModel.HomeworkDetails.HomeworkExercsies[e.NewValue]);
                }
            }
            catch (Exception error)
            {

            }
        }

        private async void ExLinkSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                if (e.SelectedItem == null)
                {
                    return;
                }
                var exLink = e.SelectedItem as HomeworkExerciseResourceLink;
                // Tries the Essentials launcher first and falls back to Device.OpenUri only when
                // the launcher reports it cannot open the URL.
                if (await Launcher.CanOpenAsync(exLink.ResourceURL))
                {
                    await Launcher.OpenAsync(exLink.ResourceURL);
                }
                else
                {
                    Device.OpenUri(new Uri(exLink.ResourceURL));
                }
                ((ListView)sender).SelectedItem = null;
            }
            catch (Exception error)
            {
                try
                {
                    // After any failure above, such as a malformed URL, this makes one more
                    // attempt with Device.OpenUri; a second failure is ignored.
                    Device.OpenUri(new Uri((e.SelectedItem as HomeworkExerciseResourceLink).ResourceURL));
                }
                catch
                {

                }
            }

        }


        async void LinksListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                if (e.SelectedItem == null)
                {
                    return;
                }
                // The item's text is used as the URL, so the rows must be strings or objects whose
                // ToString gives a URL.
                var exLink = e.SelectedItem.ToString();
                if (await Launcher.CanOpenAsync(exLink))
                {
                    await Launcher.OpenAsync(exLink);
                }
                else
                {
                    Device.OpenUri(new Uri(exLink));
                }
                ((ListView)sender).SelectedItem = null;
            }
            catch (Exception error)
            {
                try
                {
                    Device.OpenUri(new Uri(e.SelectedItem.ToString()));
                }
                catch
                {

                }
            }
        }

        void ExResource_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                if (e.SelectedItem == null)
                {
                    return;
                }
                var exResource = e.SelectedItem as HomeworkExerciseResource;
                // Sends the inline file data when present; an empty string is sent as null, so the
                // view model sees null for both missing and empty data.
                if (!string.IsNullOrEmpty(exResource.ResourceFileData))
                {
                    ViewModel.downloadResourceFile(exResource.HomeworkExerciseResourceID.ToString(), exResource.ResourceFileName, exResource.ResourceFileData);
                }
                else
                {
                    ViewModel.downloadResourceFile(exResource.HomeworkExerciseResourceID.ToString(), exResource.ResourceFileName, null);
                }
                ((ListView)sender).SelectedItem = null;
            }
            catch (Exception error)
            {

            }
        }

        private async void FilesList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {

                if (e.SelectedItem == null)
                {
                    return;
                }
                var selectedResource = e.SelectedItem as SubmissionResource;
                ((ListView)sender).SelectedItem = null;
                DependencyService.Get<ILoaderInterface>().Show("");
                // The file is requested by the submission resource id together with the id of the
                // currently selected user.
                var fileData = await HomeworkDataAccess.GetHomeworkSubmissionFile(selectedResource.HomeworkSubmissionResourceID.ToString(), Global.SelectedUserDetailModel.Id.ToString());
                // The loader is hidden here on success and again in the catch block, so it does
                // not stay on screen after a failure.
                DependencyService.Get<ILoaderInterface>().Hide();
                if (!string.IsNullOrEmpty(fileData))
                {
                    // Permissions are awaited before the file is handed to the report service; an
                    // empty result shows nothing.
                    await ViewModel.Permission();
                    DependencyService.Get<IReportInterface>().ReportLoad(fileData, selectedResource.SubmissionFileName);
                }
            }
            catch (Exception error)
            {
                LoggerHelper.LogException(error);
                DependencyService.Get<ILoaderInterface>().Hide();
            }
        }
    }
}
