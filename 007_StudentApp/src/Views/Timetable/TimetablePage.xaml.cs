/*
 * Shows a month's timetable as a horizontal strip of dates above an exam list, with both bound to
 * a TimetableViewModel that the constructor creates and sets as the binding context. Picking a
 * date marks it as the only selected entry and reloads the view model for that day. Picking a
 * month in a modal page reloads the date list for that month once the modal disappears. When the
 * page appears or the modal closes, the strip scrolls so the marked date sits at its start. Date
 * and month reloads show a platform loader that is hidden in a finally block, and handler failures
 * are logged rather than thrown.
 */
using System;
using System.Linq;
using StudentApp.ViewModels.TimetableViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using StudentApp.Helpers;
using StudentApp.Interfaces;
using StudentApp.Models;
using Serilog;

namespace StudentApp.Views.Timetable
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimetablePage : ContentPage
    {
        public TimetableViewModel ViewModel { get; set; }

        /// <summary>
        /// Stops SelectMonth_Tapped from pushing a second month picker while a push is still being
        /// awaited; it is reset once the push completes.
        /// </summary>
        private bool tapped = false;

        public TimetablePage(string title)
        {
            NavigationPage.SetHasNavigationBar(this, false);
            
            InitializeComponent();
            ViewModel = new TimetableViewModel();
            // The view model starts on today's month and year; SelectMonth_Disappearing later
            // overwrites both.
            ViewModel.MonthSelected = DateTime.Today.Month;
            ViewModel.YearSelected = DateTime.Today.Year;

            ViewModel.Title = title;

            BindingContext = ViewModel;

            // Pull-to-refresh reloads the dates for SelectedMonthDateTime, which the month picker
            // sets. IsRefreshing is cleared after the await so the spinner stops when the reload
            // ends.
            examListView.RefreshCommand = new Command(async () =>
            {
                examListView.IsRefreshing = true;
                await ViewModel.RefreshDates(ViewModel.SelectedMonthDateTime);
                examListView.IsRefreshing = false;
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            ScrollToCurrent();
        }

        private void ScrollToCurrent()
        {
            try
            {
                // The entry marked IsDateSelected is the one to show. If none is marked,
                // FirstOrDefault yields null, IndexOf finds no entry, and the method returns
                // without scrolling.
                var todayDate = ViewModel.DateList.Where(d => d.IsDateSelected).FirstOrDefault();
                int currentIndex = ViewModel.DateList.IndexOf(todayDate);

                if (currentIndex < 0) return;

                DateCollectionView.IsEnabled = false;
                DateCollectionView.ScrollTo(currentIndex, 0, ScrollToPosition.Start, true);
                DateCollectionView.IsEnabled = true;
            }
            catch (Exception ex)
            {
                LoggerHelper.LogException(ex);
            }
        }

        void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                // Clearing SelectedItem below raises this event again with a null item, and that
                // second call ends here.
                if (e.SelectedItem == null) return;

                var item = e.SelectedItem;

                var cell = sender as ListView;

                // Clearing the selection lets the same exam row be tapped again; the selected item
                // itself is not used.
                cell.SelectedItem = null;
            }
            catch (Exception ex)
            {
                LoggerHelper.LogException(ex);
            }
        }

        async void OnDateSelected(object sender, SelectionChangedEventArgs e)
        {
            var previousSelection = e.PreviousSelection;
            try
            {
                // Setting SelectedItem to null below raises SelectionChanged again with an empty
                // selection, and that second call returns here.
                if (e.CurrentSelection == null || e.CurrentSelection.Count == 0) return;
                var selectedDate = e.CurrentSelection[0] as DateTimeSelectorModel;
                var paginationView = sender as CollectionView;
                paginationView.SelectedItem = null;
                int selectedIndex = ViewModel.DateList.IndexOf(selectedDate);

                if (selectedIndex < 0) return;

                // If there are five dates and index 2 is chosen, entries 0, 1, 3 and 4 end false
                // and entry 2 ends true. Exactly one date stays marked, which ScrollToCurrent
                // relies on.
                for (int i = 0; i < ViewModel.DateList.Count; i++)
                {
                    ViewModel.DateList[i].IsDateSelected = false;
                    if (i == selectedIndex)
                    {
                        ViewModel.DateList[i].IsDateSelected = true;
                    }
                }

                //Show loader
                DependencyService.Get<ILoaderInterface>().Show("");

                try
                {
                    // The loader is hidden even if RefreshAsync throws. The exception then reaches
                    // the outer catch, and the scroll and height reset below are skipped.
                    await ViewModel.RefreshAsync(selectedDate.CurrentDateTime);
                }
                finally
                {
                    //hide loader
                    DependencyService.Get<ILoaderInterface>().Hide();
                }

                (sender as CollectionView).IsEnabled = false;

                DateCollectionView.ScrollTo(selectedIndex, 0, ScrollToPosition.Start, true);

                (sender as CollectionView).IsEnabled = true;
                
                (sender as CollectionView).HeightRequest = 120;
            }
            catch (Exception ex)
            {
                LoggerHelper.LogException(ex);
            }
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Returns to the previous page without awaiting the returned task.
            Navigation.PopAsync();
        }

        private async void SelectMonth_Tapped(object sender, EventArgs e)
        {
            if (tapped) return;
            tapped = true;
            var selectMonthPage = new SelectMonthPageAlternative();
            // The chosen month is read when the modal disappears, because PushModalAsync returns
            // once the page is shown, not when it closes.
            selectMonthPage.Disappearing += SelectMonth_Disappearing;
            await Navigation.PushModalAsync(selectMonthPage);
            tapped = false;
        }

        private async void SelectMonth_Disappearing(object sender, EventArgs e)
        {
            try
            {
                var selectMonthPageAlternative = sender as SelectMonthPageAlternative;
                
                // Handle null ViewModel or SelectedMonth (user closed without selecting)
                if (selectMonthPageAlternative?.ViewModel?.SelectedMonth != null)
                {
                    var selectedMonth = selectMonthPageAlternative.ViewModel.SelectedMonth;
                    var selectedMonthDateTime = selectMonthPageAlternative.ViewModel.SelectedMonthDateTime;
                    
                    // SelectedMonthDateTime is stored on this view model because both the reload
                    // below and pull-to-refresh read it from there.
                    ViewModel.SelectedMonthDateTime = selectedMonthDateTime;
                    ViewModel.MonthSelected = selectedMonth.MonthNumber;
                    ViewModel.YearSelected = selectedMonth.YearNumber;
                    ViewModel.MonthName = selectedMonth.Name;

                    //Show loader
                    DependencyService.Get<ILoaderInterface>().Show("");

                    try
                    {
                        await ViewModel.RefreshDates(ViewModel.SelectedMonthDateTime);
                    }
                    finally
                    {
                        //Hide loader
                        DependencyService.Get<ILoaderInterface>().Hide();
                    }
                }
                else
                {
                    Log.Warning("TimetablePage: No month selected or ViewModel is null");
                }

                // Runs whether or not a month was picked, so the strip returns to the marked date
                // after the modal closes.
                ScrollToCurrent();
                DateCollectionView.HeightRequest = 120;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "TimetablePage: SelectMonth_Disappearing failed - {ErrorMessage}", ex.Message);
                LoggerHelper.LogException(ex);
                // The exception is logged and not rethrown, since an async void handler has no
                // caller to receive it.
            }
        }
    }
}
