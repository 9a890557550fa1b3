/*
 * Shows the current student's reports and opens one when it is tapped. Each time the page appears,
 * it checks connectivity: when online it asks the view model for user details and then the report
 * list, and when offline it shows a localized alert. Tapping a report shows a loader, checks
 * storage permission, renews the token and asks the data access object for a local file path. That
 * path and a sanitized file name go to the platform report service, or a localized "not available"
 * alert is shown if either is empty. The loader is hidden on both success and exception.
 */
using StudentApp.DataAccess;
using StudentApp.Interfaces;
using StudentApp.Models;
using StudentApp.SupportingFiles;
using StudentApp.ViewModels;
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StudentApp.Views
{
    /// <summary>
    /// Report list page
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportListPage : ContentPage
    {
        /// <summary>
        /// Set once in the constructor and also used as the BindingContext, so the XAML bindings
        /// and this code share one instance.
        /// </summary>
        ReportListPageViewModel viewModel { get; set; }

        ReportDataAccess _reportDataAccess = new ReportDataAccess();

        public ReportListPage(string title)
        {
            InitializeComponent();
            // The view model is assigned before Title is set, so the title lands on the same
            // object the page binds to.
            BindingContext = viewModel = new ReportListPageViewModel();
            viewModel.Title = title;
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetBackButtonTitle(this, "");
            titleLabel.FontAttributes = FontAttributes.Bold;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                // Called without await, so the page shows while the list loads. OnAppearing fires
                // on every appearance, so the list also reloads when returning from another page.
                GetReports();
            }
            else
            {
                var alertMessage = LocalizationResourceManager.Current["Common_NoInternetConnection"];
                var alertCancel = LocalizationResourceManager.Current["Common_OK"];
                // The alert is queued on the main thread because DisplayAlert is a UI call.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("", alertMessage, alertCancel);
                });
            }
        }

        /// <summary>
        /// Get reports
        /// </summary>
        /// <returns></returns>
        public async Task GetReports()
        {
            //Get User Details for current student
            viewModel.GetUserDetail();
            //Call to get Reports
            await viewModel.GetReportList();
        }

        /// <summary>
        /// Back to previous page
        /// </summary>
        private void Button_Clicked(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        /// <summary>
        /// Request Storage Permission
        /// </summary>
        private async void Permission()
        {
            // Only storage permission is checked, and only when the status is not Granted is a
            // request made.
            var status = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Storage);
            if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
            {
                // The request is not awaited, so the tap handler keeps going before the user
                // answers the prompt.
                Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(Plugin.Permissions.Abstractions.Permission.Storage);
            }
        }

        /// <summary>
        /// Turns a report name into a file name by replacing invalid and reserved characters with
        /// underscores and appending the extension, capped at 255 characters. For example, "Term 1:
        /// Math/Sci" with "pdf" becomes "Term 1_ Math_Sci.pdf".
        /// </summary>
        private string SanitizeReportFileName(string fileName, string extension)
        {
            // A null or empty name falls back to a fixed base name, giving "report.pdf" for the
            // extension "pdf".
            if (string.IsNullOrEmpty(fileName))
            {
                return $"report.{extension}";
            }
            // Remove invalid file name characters for iOS
            char[] invalidChars = Path.GetInvalidFileNameChars();
            string sanitized = fileName;
            foreach (char c in invalidChars)
            {
                sanitized = sanitized.Replace(c, '_');
            }
            // Replace forward slashes with underscores
            sanitized = sanitized.Replace("/", "_").Replace("\\", "_");
            // Replace other potentially problematic characters
            sanitized = sanitized.Replace(":", "_").Replace("*", "_").Replace("?", "_")
                                 .Replace("\"", "_").Replace("<", "_").Replace(">", "_")
                                 .Replace("|", "_");
            // Ensure the filename with extension isn't too long (iOS has a 255 char limit)
            string finalFileName = $"{sanitized}.{extension}";
            if (finalFileName.Length > 255)
            {
                // With "pdf", maxLength is 255 - 3 - 1 = 251, so 251 characters plus ".pdf" makes
                // exactly 255.
                int maxLength = 255 - extension.Length - 1; // -1 for the dot
                sanitized = sanitized.Substring(0, Math.Min(sanitized.Length, maxLength));
                finalFileName = $"{sanitized}.{extension}";
            }
            return finalFileName;
        }

        /// <summary>
        /// Display report items
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void ItemsListView_ItemTappedAsync(object sender, ItemTappedEventArgs e)
        {
            try
            {
                // Returning here happens before the loader is shown, so nothing needs to be
                // hidden.
                if (e.Item == null)
                {
                    return;
                }

                DependencyService.Get<ILoaderInterface>().Show("");
                Permission();
                // If the item is not a ReportDataModel, reportInfo is null and the next use of it
                // throws into the catch, which hides the loader. Clearing SelectedItem lets the
                // same row be tapped again.
                var reportInfo = e.Item as ReportDataModel;
                (sender as ListView).SelectedItem = null;

                //Renew the user's token before the request
                await Global.GetToken();
                {
                    // The stored path, extension and encryption flag go to the data access layer,
                    // and an empty result is treated as "not available".
                    string filePath = await _reportDataAccess.LoadReportDetailsAsync(reportInfo.FilePath, reportInfo.FileExtension, reportInfo.IsEncrypted);

                    string fileName = SanitizeReportFileName(reportInfo.FileName, reportInfo.FileExtension);

                    if (!string.IsNullOrEmpty(filePath) && !string.IsNullOrEmpty(fileName))
                    {
                        // Both the local path and the display name go to the platform-specific
                        // viewer.
                        DependencyService.Get<IReportInterface>().ReportLoad(filePath, fileName);
                    }
                    else
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            var alertMessage = LocalizationResourceManager.Current["ReportListPage_ReportSectionNotAvailable"];
                            var alertCancel = LocalizationResourceManager.Current["Common_OK"];
                            await DisplayAlert("", alertMessage, alertCancel);
                        });
                    }
                }

                DependencyService.Get<ILoaderInterface>().Hide();

            }
            catch (Exception)
            {
                // Any failure only hides the loader, and no message is shown to the user.
                DependencyService.Get<ILoaderInterface>().Hide();
            }
        }
    }
}
