/*
 * Homework submission page that binds to a HomeworkUploadingViewModel, lets the student attach or
 * remove one document, and uploads it with comments. The constructor sets the starting attach or
 * remove state from the passed comments and the submission type. A tap switches between picking a
 * document and clearing ViewModel.contents. Submitting checks the comment rule, calls the view
 * model's upload and, on success, lowers the stored homework badge count before closing the modal.
 */
using StudentApp.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StudentApp.Views.Homework
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeworkUploadingPage : ContentPage
    {
        public ViewModels.HomeworkViewModel.HomeworkUploadingViewModel ViewModel { get; set; }

        public HomeworkUploadingPage(Models.HomeworkDescriptionData homeListSelectedItem, string studentComments = "")
        {
            InitializeComponent();
            ViewModel = new ViewModels.HomeworkViewModel.HomeworkUploadingViewModel(homeListSelectedItem, studentComments);
            ViewModel.SubmissionTypeName = homeListSelectedItem.SubmissionTypeName;
            BindingContext = ViewModel;
            // A non-empty comment that differs from the localized "Common_NA" text is taken to
            // mean a document is already attached, so the page opens in the remove state.
            if (!string.IsNullOrEmpty(studentComments) && studentComments != Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_NA"])
            {
                AttachedFileLabel.FontSize = 10;
                AttachedFileLabel.TextColor = Color.Red;
                AttachedFileLabel.Text = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_RemoveDocument"];
                RemoveFileStackL.IsVisible = true;
                AddFileStackL.IsVisible = false;
            }
            // This runs after the comment check, so for "No file required" it overrides any remove
            // state set above and hides every file control.
            if (homeListSelectedItem.SubmissionTypeName == "No file required")
            {
                ViewModel.IsFileOptionsVisible = false;
                AttachedFileLabel.IsVisible = false;
                RemoveFileStackL.IsVisible = false;
                AddFileStackL.IsVisible = false;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            SetEditor();
        }

        /// <summary>
        /// Each time the page appears, a newline is appended to the comment text and the original
        /// text is restored after 500 ms; any exception is swallowed.
        /// </summary>
        private async void SetEditor()
        {
            try
            {
                var homeworkComments = HomeworkComments.Text;
                HomeworkComments.Text = homeworkComments + System.Environment.NewLine;
                await System.Threading.Tasks.Task.Delay(500);
                HomeworkComments.Text = homeworkComments;
            }
            catch (System.Exception)
            {
            }
        }

        void Button_Clicked(System.Object sender, System.EventArgs e)
        {
            Navigation.PopModalAsync();
        }

        void TapGestureRecognizer_Tapped(System.Object sender, System.EventArgs e)
        {
            // The returned task is discarded, so exceptions from OpenMedia are not observed here.
            _ = OpenMedia();
        }
        public async System.Threading.Tasks.Task OpenMedia()
        {
            // The label text is the only attach state: "+" means nothing is attached, and any
            // other text, localized or literal, means a tap removes the document.
            if (AttachedFileLabel.Text == "+")
            {
                // The label switches only when the view model reports that a document was picked.
                if (await ViewModel.OpenGalleryToPickDocument())
                {
                    AttachedFileLabel.FontSize = 10;
                    AttachedFileLabel.TextColor = Color.Red;
                    AttachedFileLabel.Text = "Remove document";
                    RemoveFileStackL.IsVisible = true;
                    AddFileStackL.IsVisible = false;
                }
            }
            else
            {
                AttachedFileLabel.FontSize = 25;
                AttachedFileLabel.TextColor = Color.LightGray;
                AttachedFileLabel.Text = "+";
                // Clearing contents drops the picked document data held by the view model.
                ViewModel.contents = null;
                RemoveFileStackL.IsVisible = false;
                AddFileStackL.IsVisible = true;
            }
        }

        async void Button_Clicked_1(System.Object sender, System.EventArgs e)
        {
            // For "No file required", an empty comment stops submission with an alert; other
            // submission types go straight to upload.
            if (ViewModel.homeListSItem.SubmissionTypeName == "No file required" && string.IsNullOrEmpty(HomeworkComments.Text
            ))
            {
                var Mssg = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_CommentRequired"];
                var ok = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_OK"];
                await DisplayAlert("", Mssg, ok);
                return;
            }
            // Not awaited; HomeworkUpload catches and logs its own exceptions.
            HomeworkUpload();
        }

        public async System.Threading.Tasks.Task HomeworkUpload()
        {
            try
            {
                var result = await ViewModel.CallAPIForUploadData();
                if (result)
                {
                    // The badge is stored as a string, so "3" becomes "2", and "1" becomes "0",
                    // which is then cleared to "". A non-numeric value makes int.Parse throw; the
                    // exception is logged and the page stays open.
                    if (!string.IsNullOrEmpty(SettingsHelper.HomeworkBadgeCount))
                    {
                        SettingsHelper.HomeworkBadgeCount = (int.Parse(SettingsHelper.HomeworkBadgeCount) - 1).ToString();
                        if (int.Parse(SettingsHelper.HomeworkBadgeCount) <= 0)
                        {
                            SettingsHelper.HomeworkBadgeCount = "";
                        }
                        StudentApp.SupportingFiles.Global.BaseNavePage.ViewModel.HomeworkBadgeCount = SettingsHelper.HomeworkBadgeCount;
                    }
                    // The modal closes only after a successful upload, so a failure leaves the
                    // page open.
                    Navigation.PopModalAsync();
                }
            }
            catch (System.Exception e)
            {
                LoggerHelper.LogException(e);
            }
        }
    }
}
