/*
 * Shows the student's clubs in three tabs: enrolled, available and waiting list. Each time the
 * page appears, all three lists are reloaded through ClubsDataAccess into a new ClubsViewModel
 * while a loader overlay is shown, and then UpdateUI binds them. Each tab handler sets its own
 * appeared flag and clears the other two, so no more than one is true at a time. It restyles the
 * tab buttons and calls UpdateUI, which shows either the available list or ListViewEnrolled, and
 * ListViewEnrolled serves both the enrolled and waiting-list tabs. Tapping a list item or its
 * image fetches the full club details and pushes a ClubDetailsPage.
 */
using Serilog;
using StudentApp.DataAccess;
using StudentApp.Interfaces;
using StudentApp.Models.Clubs;
using System;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StudentApp.Views.Clubs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClubsHomePage
    {
        /// <summary>
        /// Set only by InitializeDataAsync, and UpdateUI reads its lists, so it must be loaded
        /// before UpdateUI runs.
        /// </summary>
        private ClubsViewModel _clubsViewModel;
        private bool _isAvailableClubsAndTripsViewAppeared;
        private bool _isWaitingListClubsAndTripsViewAppeared;
        /// <summary>
        /// Enrolled starts selected, so the first UpdateUI after loading shows the enrolled list.
        /// </summary>
        private bool _isEnrolledClubsAndTipsViewAppeared = true;
        ViewCell lastCell;

        public ClubsHomePage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetBackButtonTitle(this, "");
            btnEnrolledClubsAndTrips.Text = LocalizationResourceManager.Current["Common_Enrolled"];
            btnAvailableClubsAndTrips.Text = LocalizationResourceManager.Current["Common_Available"];
            Title = LocalizationResourceManager.Current["Common_Clubs"];
            clubWaitingListData.IsVisible = true;
        }

        /// <summary>
        /// async void because this is a lifecycle override; an exception from the data calls is
        /// logged here, and the loader is hidden.
        /// </summary>
        protected override async void OnAppearing()
        {
            // OnAppearing runs each time the page becomes visible, so coming back from
            // ClubDetailsPage reloads all three lists.
            base.OnAppearing();
            try
            {
                await InitializeDataAsync();
            }
            catch (Exception exc)
            {
                Log.Logger.Error(exc, exc.Message);
                // If a fetch throws, the Hide at the end of InitializeDataAsync never runs, so the
                // loader is hidden here instead.
                DependencyService.Get<ILoaderInterface>().Hide();
            }
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // The constructor hides the navigation bar, so this tap handler is the page's own way
            // back.
            Navigation.PopAsync();
        }

        private void EnrolledClubsAndTrips(object sender, EventArgs e)
        {
            // The selected tab's button is disabled and the other two are enabled, so only a
            // different tab can be pressed.
            btnAvailableClubsAndTrips.IsEnabled = true;
            btnEnrolledClubsAndTrips.IsEnabled = false;
            btnWaitingClubsAndTrips.IsEnabled = true;

            // Colours change only when switching tabs; the selected tab gets dark grey text and
            // underline, and the others get silver text and a light background. Re-selecting the
            // current tab skips to UpdateUI.
            if (!_isEnrolledClubsAndTipsViewAppeared)
            {
                _isEnrolledClubsAndTipsViewAppeared = true;
                _isAvailableClubsAndTripsViewAppeared = false;
                _isWaitingListClubsAndTripsViewAppeared = false;

                btnEnrolledClubsAndTrips.TextColor = Color.FromHex("#555555");
                boxViewEnrolledClubsAndTrips.BackgroundColor = Color.FromHex("#555555");

                btnAvailableClubsAndTrips.TextColor = Color.Silver;
                btnWaitingClubsAndTrips.TextColor = Color.Silver;

                boxViewAvailableClubsAndTrips.BackgroundColor = Color.FromHex("#F6F6F6");
                boxViewWaitingClubsAndTrips.BackgroundColor = Color.FromHex("#F6F6F6");
            }

            UpdateUI();
        }

        private void AvailableClubsAndTripsClicked(object sender, EventArgs e)
        {
            // Same pattern as the enrolled tab, with the available tab as the selected one.
            btnAvailableClubsAndTrips.IsEnabled = false;
            btnEnrolledClubsAndTrips.IsEnabled = true;
            btnWaitingClubsAndTrips.IsEnabled = true;

            if (!_isAvailableClubsAndTripsViewAppeared)
            {
                _isAvailableClubsAndTripsViewAppeared = true;
                _isEnrolledClubsAndTipsViewAppeared = false;
                _isWaitingListClubsAndTripsViewAppeared = false;

                btnAvailableClubsAndTrips.TextColor = Color.FromHex("#555555");
                boxViewAvailableClubsAndTrips.BackgroundColor = Color.FromHex("#555555");

                btnEnrolledClubsAndTrips.TextColor = Color.Silver;
                btnWaitingClubsAndTrips.TextColor = Color.Silver;

                boxViewEnrolledClubsAndTrips.BackgroundColor = Color.FromHex("#F6F6F6");
                boxViewWaitingClubsAndTrips.BackgroundColor = Color.FromHex("#F6F6F6");
            }

            UpdateUI();
        }

        private void WaitingListClubsAndTrips(object sender, EventArgs e)
        {
            // Same pattern, with the waiting-list tab as the selected one.
            btnAvailableClubsAndTrips.IsEnabled = true;
            btnEnrolledClubsAndTrips.IsEnabled = true;
            btnWaitingClubsAndTrips.IsEnabled = false;

            if (!_isWaitingListClubsAndTripsViewAppeared)
            {
                _isWaitingListClubsAndTripsViewAppeared = true;
                _isAvailableClubsAndTripsViewAppeared = false;
                _isEnrolledClubsAndTipsViewAppeared = false;

                btnWaitingClubsAndTrips.TextColor = Color.FromHex("#555555");
                boxViewWaitingClubsAndTrips.BackgroundColor = Color.FromHex("#555555");

                btnEnrolledClubsAndTrips.TextColor = Color.Silver;
                btnAvailableClubsAndTrips.TextColor = Color.Silver;

                boxViewEnrolledClubsAndTrips.BackgroundColor = Color.FromHex("#F6F6F6");
                boxViewAvailableClubsAndTrips.BackgroundColor = Color.FromHex("#F6F6F6");
            }

            UpdateUI();
        }

        private async void OnTapImage(object sender, EventArgs e)
        {
            try
            {
                // A sender that is not an Image throws here; the catch logs it and finally hides
                // the loader.
                var grid = (Image)sender;
                DependencyService.Get<ILoaderInterface>().Show();
                // Only a ClubDetails binding context leads to navigation; otherwise the loader is
                // simply hidden by finally.
                if (grid.BindingContext is ClubDetails selectedProgram)
                {
                    var clubDetails = await ClubsDataAccess.GetClubDetails(selectedProgram.ClubID);
                    // Hidden before the push so the overlay does not cover the new page; the Hide
                    // in finally also covers the exception path.
                    DependencyService.Get<ILoaderInterface>().Hide();
                    await Navigation.PushAsync(new ClubDetailsPage(clubDetails, false, false));
                }
            }
            catch (Exception exc)
            {
                Log.Logger.Error(exc, exc.Message);
            }
            finally
            {
                DependencyService.Get<ILoaderInterface>().Hide();
            }
        }

        private async Task InitializeDataAsync()
        {
            DependencyService.Get<ILoaderInterface>().Show();
            // A new view model on each load replaces the lists from any earlier appearance.
            _clubsViewModel = new ClubsViewModel();
            // The three fetches run one after another. If any of them throws, the remaining
            // fetches, the Hide and UpdateUI are skipped, and the exception goes to OnAppearing.
            _clubsViewModel.EnrolledClubs = await ClubsDataAccess.GetEnrolledClubs();
            _clubsViewModel.AvailableClubs = await ClubsDataAccess.GetAvailableClubs();
            _clubsViewModel.WaitingListClubs = await ClubsDataAccess.GetWaitingListClubs();
            DependencyService.Get<ILoaderInterface>().Hide();
            UpdateUI();
        }
        
        private void UpdateUI()
        {
            // The available list always gets its source, but it is visible only while its flag is
            // set.
            ListViewAvailableClubs.ItemsSource = _clubsViewModel.AvailableClubs;
            ListViewAvailableClubs.IsVisible = _isAvailableClubsAndTripsViewAppeared;

            // On the waiting-list tab the enrolled flag is false, so WaitingListClubs is bound. On
            // the available tab both flags are false, so the list is hidden even though the
            // waiting-list source is still assigned.
            ListViewEnrolled.IsVisible = _isEnrolledClubsAndTipsViewAppeared || _isWaitingListClubsAndTripsViewAppeared;
            ListViewEnrolled.ItemsSource = _isEnrolledClubsAndTipsViewAppeared ? _clubsViewModel.EnrolledClubs : _clubsViewModel.WaitingListClubs;
        }

        /// <summary>
        /// Used for both the enrolled and waiting-list tabs, since both display through
        /// ListViewEnrolled.
        /// </summary>
        private async void ListViewEnrolled_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                DependencyService.Get<ILoaderInterface>().Show();
                if (e.Item is ClubDetails selectedProgram)
                {
                    var clubDetails = await ClubsDataAccess.GetClubDetails(selectedProgram.ClubID);
                    DependencyService.Get<ILoaderInterface>().Hide();
                    await Navigation.PushAsync(new ClubDetailsPage(clubDetails, false, false));
                }
            }
            catch (Exception exc)
            {
                Log.Logger.Error(exc, exc.Message);
            }
            finally
            {
                DependencyService.Get<ILoaderInterface>().Hide();
            }
        }

        private async void ListViewAvailableClubs_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                DependencyService.Get<ILoaderInterface>().Show();
                if (e.Item is ClubDetails selectedProgram)
                {
                    var clubDetails = await ClubsDataAccess.GetClubDetails(selectedProgram.ClubID);
                    DependencyService.Get<ILoaderInterface>().Hide();
                    // Unlike the other two tap handlers, this one passes true and the current
                    // waiting-list flag to ClubDetailsPage.
                    await Navigation.PushAsync(new ClubDetailsPage(clubDetails, true, _isWaitingListClubsAndTripsViewAppeared));
                }
            }
            catch (Exception exc)
            {
                Log.Logger.Error(exc, exc.Message);
            }
            finally
            {
                DependencyService.Get<ILoaderInterface>().Hide();
            }
        }
    }
}
