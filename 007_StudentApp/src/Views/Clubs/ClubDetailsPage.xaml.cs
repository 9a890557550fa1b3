/*
 * Shows one club's details for the selected pupil and lets the pupil enrol, join a waiting list or
 * open an attachment. The constructor fills the labels from the view model, works out the free
 * places and relabels the enrol button with the waiting-list text when the club is full and allows
 * a waiting list. The click handler reads those label and button texts back, comparing them with
 * the localized strings, to choose which request to send. Attachments are fetched when tapped and
 * passed to the report viewer, with the loader overlay shown during each server call.
 */
using System;

using Serilog;
using StudentApp.DataAccess;
using StudentApp.Interfaces;
using StudentApp.Models.Clubs;
using StudentApp.SupportingFiles;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace StudentApp.Views.Clubs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClubDetailsPage : ContentPage
    {
        /// <summary>
        /// Supplies the club fields and the attachment list used by the constructor and both
        /// handlers.
        /// </summary>
        private readonly ClubInformationViewModel _clubInfo;
        /// <summary>
        /// When true, the click handler sends no request.
        /// </summary>
        private readonly bool _isWaitingList;
        /// <summary>
        /// Kept so the click handler can compare the spaces label with it instead of working out
        /// the free places again.
        /// </summary>
        private readonly string _full;
        /// <summary>
        /// The button carries this text only when the constructor found the club full with a
        /// waiting list allowed, and the click handler matches on it.
        /// </summary>
        private readonly string _addWaitingList;

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public ClubDetailsPage(ClubInformationViewModel clubInfo, bool isEnrollmentEnabled, bool isWaitingList)
        {
            _clubInfo = clubInfo;

            _isWaitingList = isWaitingList;

            // This creates the named controls, so it must run before any of them are set below.
            InitializeComponent();

            _full = LocalizationResourceManager.Current["ClubDetailsPage_Full"];
            _addWaitingList = LocalizationResourceManager.Current["ClubDetailsPage_AddWaitingList"];

            btnEnrollNow.IsVisible = isEnrollmentEnabled;

            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetBackButtonTitle(this, "");

            lblClubName.Text = _clubInfo.ClubInformation.CollectionName;
            lblMainTeacherValue.Text = _clubInfo.ClubInformation.StaffName;
            lblDayValue.Text = _clubInfo.ClubInformation.DayOfWeek;
            lblStartTimeValue.Text = _clubInfo.ClubInformation.StartTime.ToString("HH:mm");
            lblSessionTimeValue.Text = _clubInfo.ClubInformation.SessionLength.ToString();

            string unlimited = LocalizationResourceManager.Current["ClubDetailsPage_Unlimited"];
            
            // A MembershipLimit of -1 means the club has no limit.
            lblPlacesValue.Text = _clubInfo.ClubInformation.MembershipLimit == -1 ?
                unlimited :
                _clubInfo.ClubInformation.MembershipLimit.ToString();

            // Free spaces are the limit minus reserved spaces minus enrolled pupils. For example,
            // a limit of 20 with 2 reserved and 15 pupils shows 3; none left shows "Full".
            int spaces = _clubInfo.ClubInformation.MembershipLimit - clubInfo.ClubInformation.ReservedSpaces - clubInfo.ClubInformation.StudentCount;
            // The -1 check comes first, so an unlimited club never shows Full. For example, a
            // limit of -1 with 0 reserved and 5 pupils gives -6 spaces, but the label still shows
            // the unlimited text.
            lblSpacesAvailableValue.Text = _clubInfo.ClubInformation.MembershipLimit == -1 ?
                        unlimited :
                        spaces > 0 ? spaces.ToString() : _full;

            lblPupilValue.Text = Global.SelectedUserDetailModel.FullName;
            lblDescriptionValue.Text = _clubInfo.ClubInformation.CollectionDescription;

            if (_clubInfo.ClubAttachmentList.Count > 0)
            {
                AttachmentsStackLayout.IsVisible = true;
                AttachmentsListView.ItemsSource = _clubInfo.ClubAttachmentList;
                // Each row is given 40 units of height, so three attachments request 120.
                var countHeight = _clubInfo.ClubAttachmentList.Count * 40;
                AttachmentsListView.HeightRequest = countHeight;
            }

            // This holds only when the limit is not -1 and the computed spaces are zero or fewer.
            if (lblSpacesAvailableValue.Text.Equals(_full) && _clubInfo.ClubInformation.IsWaitingListEnabled)
            {
                    btnEnrollNow.Text = _addWaitingList;             
            }
        }

        private async void AttachmentsListView_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                DependencyService.Get<ILoaderInterface>().Show("");
                var item = e.Item;

                // Tapped items that are not a ClubAttachment do nothing apart from showing and
                // hiding the loader.
                ClubAttachment clubAttachmentSelect = item as ClubAttachment;

                if (clubAttachmentSelect != null)
                {
                    var result =
                        await ClubsDataAccess.GetClubAttachment(clubAttachmentSelect.ClubID,
                            clubAttachmentSelect.ClubAttachmentID);

                    // The loader is hidden before the file goes to the report viewer, and the
                    // finally block hides it again, including after an exception.
                    DependencyService.Get<ILoaderInterface>().Hide();
                    DependencyService.Get<IReportInterface>().ReportLoad(result.FileData,
                        clubAttachmentSelect.FileName);
                }
            }
            catch (Exception exception)
            {
                // The error is only logged, and the user sees no message.
                Log.Logger.Error(exception, exception.Message);
            }
            finally
            {
                DependencyService.Get<ILoaderInterface>().Hide();
            }
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        private async void BtnEnrollNow_OnClicked(object sender, EventArgs e)
        {
            try
            {
                DependencyService.Get<ILoaderInterface>().Show("");

                var isSuccess = false;

                // When the page is opened for a waiting list, no branch runs, isSuccess stays
                // false and the cannot-enrol alert follows.
                if (!_isWaitingList)
                {
                    if (btnEnrollNow.Text == _addWaitingList) 
                    {
                        isSuccess = await ClubsDataAccess.EnrollWaitingList(_clubInfo.ClubInformation.CollectionID);
                    }
                    else if (!lblSpacesAvailableValue.Text.Equals(_full))
                    {
                        isSuccess = await ClubsDataAccess.EnrollClub(_clubInfo.ClubInformation.CollectionID);
                    }
                    else
                    {
                        // The loader is hidden before the alert, and the return skips the result
                        // handling below.
                        DependencyService.Get<ILoaderInterface>().Hide();

                        string noMoreSpacesAvailable =
                            LocalizationResourceManager.Current["ClubDetailsPage_ClubAlreadyFull"];
                        string ok = LocalizationResourceManager.Current["Common_OK"];

                        await DisplayAlert("", noMoreSpacesAvailable, ok);
                        return;
                    }
                }

                DependencyService.Get<ILoaderInterface>().Hide();

                // A request that returns false shows the alert and leaves the page open.
                if (!isSuccess)
                {
                    if (isSuccess == false)
                    {
                        string cantEnroll = LocalizationResourceManager.Current["ClubDetailsPage_CanNotEnrolClub"];
                        string ok = LocalizationResourceManager.Current["Common_OK"];

                        await DisplayAlert("", cantEnroll, ok);
                        return;
                    }
                }

                // The page pops back only after a successful request.
                await Navigation.PopAsync();
            }
            catch (Exception exception)
            {
                // A failed request is logged and the loader hidden, but no alert is shown.
                Log.Logger.Error(exception, exception.Message);
                DependencyService.Get<ILoaderInterface>().Hide();
            }
        }
    }
}
