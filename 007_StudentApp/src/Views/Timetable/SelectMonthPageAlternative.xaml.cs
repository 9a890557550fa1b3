/*
 * Lets the user pick a month from grouped lists held by a SelectMonthViewModel, then stores the
 * pick on that view model and closes the page. When the page appears, it waits 100 ms and then
 * polls ListOfMonths every 100 ms for up to 30 tries while a loading label is shown. If data
 * arrives, it builds one button per month; if not, it shows diagnostic labels and a retry button.
 * All of this content goes into monthStackLayout, and each rebuild clears it first. Each month
 * button carries its month as CommandParameter, and one click handler reads the month back, sets
 * SelectedMonth and SelectedMonthDateTime, and pops the modal page. A SkiaSharp paint handler
 * draws a gradient backdrop whose direction follows Horizontal.
 */
using Rg.Plugins.Popup.Pages;
using Serilog;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using StudentApp.DataAccess;
using StudentApp.ViewModels;
using StudentApp.ViewModels.TimetableViewModel;
using StudentApp.Views.Timetable;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StudentApp.Views.Timetable
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectMonthPageAlternative : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Created in the constructor and set as the binding context. Every step below reads months
        /// from it and writes the chosen month back to it. Assigning a new instance later would not
        /// update BindingContext, so the bindings would still point at the old one.
        /// </summary>
        public SelectMonthViewModel ViewModel { get; set; }

        /// <summary>
        /// Chooses the gradient direction in OnCanvasViewPaintSurface: true runs left to right, and
        /// the default false runs top to bottom.
        /// </summary>
        public bool Horizontal { get; set; }

        public SelectMonthPageAlternative()
        {
            try
            {
                // Must run first, because it builds the XAML tree, including monthStackLayout,
                // which the loading code later clears and fills.
                InitializeComponent();
                ViewModel = new SelectMonthViewModel();
                BindingContext = ViewModel;
            }
            catch (Exception ex)
            {
                // The failure is logged and then rethrown, so a page whose XAML or view model
                // could not be built is not returned.
                Log.Error(ex, "SelectMonthPageAlternative: Constructor failed - {ErrorMessage}", ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Starts the month load each time the page appears. Because the method is async void, the
        /// awaits hand control back to the framework, and the page shows whatever the loading code
        /// has put in monthStackLayout so far.
        /// </summary>
        protected override async void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                
                // Wait a bit for ViewModel to load data
                await Task.Delay(100);
                
                // Wait for data to be ready, then create buttons
                await WaitForDataAndCreateButtons();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "SelectMonthPageAlternative: OnAppearing failed - {ErrorMessage}", ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Polls ListOfMonths until it holds at least one group, giving the view model about 3
        /// seconds (30 tries of 100 ms) on top of the 100 ms wait in OnAppearing. The retry button
        /// calls it again, and each run starts by replacing the layout's content with the loading
        /// label.
        /// </summary>
        private async Task WaitForDataAndCreateButtons()
        {
            Log.Information("SelectMonthPageAlternative: WaitForDataAndCreateButtons started");
            
            // Wait up to 3 seconds for data to load
            const int maxAttempts = 30;
            const int delayMs = 100;
            
            // Example: if the data arrives 450 ms after polling begins, tries 1 to 5 find nothing
            // and wait, and try 6 (at 500 ms) builds the buttons and returns.
            for (int attempt = 0; attempt < maxAttempts; attempt++)
            {
                try
                {
                    // Log attempt info
                    Log.Debug("SelectMonthPageAlternative: Attempt {Attempt}/{MaxAttempts}", attempt + 1, maxAttempts);
                    
                    // On first attempt, add a loading indicator
                    if (attempt == 0)
                    {
                        Log.Information("SelectMonthPageAlternative: Adding loading indicator");
                        // Clearing first removes any buttons or labels left from an earlier run,
                        // such as one started by the retry button.
                        monthStackLayout.Children.Clear();
                        var loadingLabel = new Label
                        {
                            Text = "Loading months...",
                            TextColor = Color.White,
                            HorizontalOptions = LayoutOptions.Center,
                            VerticalOptions = LayoutOptions.Center
                        };
                        monthStackLayout.Children.Add(loadingLabel);
                    }
                    
                    // Check if ViewModel has data
                    Log.Debug("SelectMonthPageAlternative: Checking ViewModel - IsNull: {IsNull}, ListOfMonths: {IsNull}, Count: {Count}", 
                        ViewModel == null, 
                        ViewModel?.ListOfMonths == null, 
                        ViewModel?.ListOfMonths?.Count ?? 0);
                    
                    // A list that is not null but empty counts as not ready, so an empty result
                    // ends on the no-data screen after all 30 tries.
                    if (ViewModel?.ListOfMonths != null && ViewModel.ListOfMonths.Count > 0)
                    {
                        Log.Information("SelectMonthPageAlternative: Data is ready, creating month buttons");
                        // Data is ready, create buttons
                        CreateMonthButtons();
                        Log.Information("SelectMonthPageAlternative: WaitForDataAndCreateButtons completed successfully");
                        // Returning here skips the fallback screen below. The catch also returns,
                        // so the fallback is reached only when every try found no data.
                        return;
                    }
                    
                    // Wait a bit before trying again
                    await Task.Delay(delayMs);
                }
                catch (Exception ex)
                {
                    // Any exception in a try, including one rethrown by CreateMonthButtons,
                    // replaces the layout with a red message and stops polling; no more tries are
                    // made.
                    monthStackLayout.Children.Clear();
                    var debugErrorLabel = new Label
                    {
                        Text = "Error loading months: " + ex.Message,
                        TextColor = Color.Red,
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.Center,
                        FontSize = 14
                    };
                    monthStackLayout.Children.Add(debugErrorLabel);
                    Helpers.LoggerHelper.LogException(ex);
                    return;
                }
            }
            
            // If we get here, data still isn't ready after waiting
            monthStackLayout.Children.Clear();
            
            // Add debug info
            var debugLabel = new Label
            {
                Text = $"Debug: ListOfMonths is {(ViewModel?.ListOfMonths == null ? "null" : "not null")}, Count: {ViewModel?.ListOfMonths?.Count ?? 0}, IsBusy: {ViewModel?.IsBusy ?? false}",
                TextColor = Color.Yellow,
                FontSize = 12,
                HorizontalOptions = LayoutOptions.Center
            };
            // The yellow line reports whether the list is null, its count and the view model's
            // IsBusy flag. This shows whether the load returned nothing or was still running when
            // polling gave up.
            monthStackLayout.Children.Add(debugLabel);
            
            var noDataLabel = new Label
            {
                Text = "No months available - API call may have failed",
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            monthStackLayout.Children.Add(noDataLabel);
            
            // Add retry button
            var retryButton = new Button
            {
                Text = "Retry Loading",
                TextColor = Color.White,
                BackgroundColor = Color.Blue,
                HorizontalOptions = LayoutOptions.Center
            };
            // Retrying asks the view model to reload and then runs this whole method again. The
            // loading label, the 30 tries and, if needed, this fallback screen with a fresh retry
            // button all repeat.
            retryButton.Clicked += async (s, e) =>
            {
                await ViewModel.GetAcademicYearAsync();
                await WaitForDataAndCreateButtons();
            };
            monthStackLayout.Children.Add(retryButton);
        }

        /// <summary>
        /// Rebuilds monthStackLayout from ListOfMonths. For each group it adds an optional spacer,
        /// a bold heading label and one full-width button per month, in list order. It assumes
        /// ViewModel and ListOfMonths are not null, which WaitForDataAndCreateButtons checks before
        /// calling it. Any exception is logged twice and rethrown to that caller, which shows it as
        /// an error label.
        /// </summary>
        private void CreateMonthButtons()
        {
            Log.Information("SelectMonthPageAlternative: CreateMonthButtons started");
            
            try
            {
                Log.Information("SelectMonthPageAlternative: Clearing monthStackLayout children");
                monthStackLayout.Children.Clear();
                
                int totalGroups = ViewModel.ListOfMonths.Count;
                Log.Information("SelectMonthPageAlternative: Processing {GroupCount} month groups", totalGroups);
                
                int groupIndex = 0;
                foreach (var monthGroup in ViewModel.ListOfMonths)
                {
                    // Add divider before section (except first section)
                    if (groupIndex > 0)
                    {
                        // A transparent 30-unit box forms the gap between groups. It is skipped
                        // for the first group, so 3 groups get 2 spacers.
                        var divider = new BoxView
                        {
                            HeightRequest = 30,
                            BackgroundColor = Color.Transparent
                        };
                        monthStackLayout.Children.Add(divider);
                    }

                    // The heading text comes from the group's own Heading, so each group must
                    // expose one alongside its months.
                    var monthYear = new Label
                    {
                        Text = monthGroup.Heading,
                        
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.Center,
                        Margin = new Thickness(10, 10, 10, 5),
                        TextColor = Color.White,
                        FontSize = 22,
                        FontAttributes = FontAttributes.Bold,
                        HeightRequest = 50
                    };
                    monthStackLayout.Children.Add(monthYear);
                    
                    int monthCount = monthGroup.Count;
                    Log.Information("SelectMonthPageAlternative: Creating {MonthCount} month buttons for group {GroupIndex}", monthCount, groupIndex);
                    
                    int monthIndex = 0;
                    foreach (var month in monthGroup)
                    {
                        Log.Debug("SelectMonthPageAlternative: Creating button for month: {MonthName}", month.Name);
                        
                        // The month itself is stored in CommandParameter. OnMonthButtonClicked
                        // reads it back from the button as a WeekRecord and does nothing if that
                        // cast fails.
                        var monthButton = new Button
                        {
                            Text = $"{month.Name}",
                            TextColor = Color.FromHex("#9B9B9B"),
                            BackgroundColor = Color.Transparent,
                            FontSize = 20,
                            FontAttributes = FontAttributes.Bold,
                            HeightRequest = 60,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            Margin = new Thickness(0, 2),
                            CommandParameter = month
                        };

                        Log.Information("SelectMonthPageAlternative: Adding OnMonthButtonClicked event handler for {MonthName}", month.Name);
                        Log.Information("SelectMonthPageAlternative: Device.RuntimePlatform: {RuntimePlatform}", Device.RuntimePlatform);
                        
                        // iOS 17 specific: Use Command instead of Clicked event to avoid crash
                        if (Device.RuntimePlatform == Device.iOS)
                        {
                            Log.Information("SelectMonthPageAlternative: iOS platform detected for {MonthName}", month.Name);
                            Log.Information("SelectMonthPageAlternative: Using Command instead of Clicked event for iOS {MonthName}", month.Name);
                            // The command calls the same handler as the Clicked path and passes
                            // this button as sender, so CommandParameter can be read. monthButton
                            // is declared inside the loop, so each lambda captures its own button.
                            // Errors are logged here and not rethrown.
                            monthButton.Command = new Command(() => 
                            {
                                try
                                {
                                    OnMonthButtonClicked(monthButton, EventArgs.Empty);
                                }
                                catch (Exception ex)
                                {
                                    Log.Error(ex, "SelectMonthPageAlternative: OnMonthButtonClicked failed in Command for {MonthName} - {ErrorMessage}", month.Name, ex.Message);
                                }
                            });
                            Log.Information("SelectMonthPageAlternative: Command set successfully for {MonthName}", month.Name);
                        }
                        else
                        {
                            Log.Information("SelectMonthPageAlternative: Non-iOS platform detected for {MonthName}, using Clicked event", month.Name);
                            // On other platforms the handler is attached directly, and the
                            // framework passes the button itself as sender.
                            monthButton.Clicked += OnMonthButtonClicked;
                            Log.Information("SelectMonthPageAlternative: Clicked event added for {MonthName}", month.Name);
                        }
                        Log.Information("SelectMonthPageAlternative: Event handler added successfully for {MonthName}", month.Name);

                        Log.Information("SelectMonthPageAlternative: Adding button to monthStackLayout for {MonthName}", month.Name);
                        monthStackLayout.Children.Add(monthButton);
                        Log.Information("SelectMonthPageAlternative: Button added to monthStackLayout successfully for {MonthName}", month.Name);

                        monthIndex++;
                        Log.Debug("SelectMonthPageAlternative: Month button {Index}/{Count} created", monthIndex, monthCount);
                    }
                    
                    groupIndex++;
                }
                
                Log.Information("SelectMonthPageAlternative: CreateMonthButtons completed successfully - {TotalGroups} groups processed", totalGroups);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "SelectMonthPageAlternative: CreateMonthButtons failed - {ErrorMessage}", ex.Message);
                Helpers.LoggerHelper.LogException(ex);
                throw;
            }
        }

        /// <summary>
        /// Fills the whole canvas with a linear gradient from black at alpha 50 (out of 255) to
        /// opaque black. The canvas is cleared to transparent first, so earlier frames do not show
        /// through the translucent end.
        /// </summary>
        void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            SKImageInfo info = args.Info;
            SKCanvas canvas = args.Surface.Canvas;

            canvas.Clear(SKColors.Transparent);

            SKColor[] colors =
            {
                SKColors.Black.WithAlpha(50),
                SKColors.Black,
            };

            SKPoint start = new SKPoint(0, 0);
            // With Horizontal false the gradient runs from the top edge to the bottom edge; with
            // true it runs from the left edge to the right edge.
            SKPoint end = Horizontal ?
                new SKPoint(info.Width, 0) :
                new SKPoint(0, info.Height);

            // Passing null for positions spreads the two colours evenly from start to end, and
            // Clamp repeats the end colours beyond that line.
            SKShader linearGradient = SKShader.CreateLinearGradient(start, end, colors, null, SKShaderTileMode.Clamp);
            SKPaint paint = new SKPaint
            {
                Style = SKPaintStyle.Fill,
                Shader = linearGradient
            };

            canvas.DrawRect(new SKRect(0, 0, info.Width, info.Height), paint);
        }

        /// <summary>
        /// Closes the page without picking a month, so the timetable keeps its month.
        /// </summary>
        private async void OnClose(object sender, EventArgs e)
        {
            // Unlike a month pick, this pops at once, with no delay and no posting to the main
            // thread. SelectedMonth and SelectedMonthDateTime are left as they were.
            Log.Information("SelectMonthPageAlternative: OnClose started");
            try
            {
                // Close the modal page (not the popup) to avoid the iOS 17 crash, as a month pick does
                await Navigation.PopModalAsync();

                Log.Information("SelectMonthPageAlternative: OnClose completed successfully");
            }
            catch (Exception ex)
            {
                Log.Error(ex, "SelectMonthPageAlternative: OnClose failed - {ErrorMessage}", ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Handles a month button from either wiring path. It checks the sender, the month in its
        /// CommandParameter and the view model, and returns with a log entry if any is missing.
        /// Otherwise it stores the month and a date in that month on the view model, then closes
        /// the page.
        /// </summary>
        private async void OnMonthButtonClicked(object sender, EventArgs e)
        {
            try
            {
                Button monthButton = sender as Button;
                if(monthButton==null)
                {
                    Log.Error("SelectMonthPageAlternative: Button is null, cannot proceed");
                    return;
                }

                var SelectedMonth = monthButton.CommandParameter as WeekRecord;
                if (SelectedMonth == null)
                {
                    Log.Warning("SelectMonthPageAlternative: SelectedMonth is null, returning");
                    return;
                }

               if(ViewModel == null)
                {
                    Log.Error("SelectMonthPageAlternative: ViewModel is null!");
                    return;
                }
                
                // The month and its date are both set on the view model before the close is
                // started, so they are in place by the time the modal page is popped.
                ViewModel.SelectedMonth = SelectedMonth;
                
                // Create DateTime safely
                try
                {
                    // The current month keeps today's day, and any other month starts on the 1st.
                    // Example: if today is the 7th, "dd" gives "07", which parses as 7, so the
                    // date falls on the 7th. Only the month number is compared, so the same month
                    // in another year also keeps today's day.
                    if (ViewModel.SelectedMonth.MonthNumber == DateTime.Now.Month)
                    {
                        var date = DateTime.Now.Date;
                        var day = Convert.ToInt32(date.ToString("dd"));
                        ViewModel.SelectedMonthDateTime = new DateTime(ViewModel.SelectedMonth.YearNumber, ViewModel.SelectedMonth.MonthNumber, day);
                    }
                    else
                    {
                        ViewModel.SelectedMonthDateTime = new DateTime(ViewModel.SelectedMonth.YearNumber, ViewModel.SelectedMonth.MonthNumber, 1);
                    }
                }
                catch (Exception dateEx)
                {
                    // If today's day does not exist in the chosen month, for example 29 February
                    // when the pick is February of a non-leap year, the constructor throws and
                    // this falls back to the 1st. If the year or month values themselves are out
                    // of range, this line throws too, and the outer catch handles it.
                    Log.Error(dateEx, "SelectMonthPageAlternative: Failed to create DateTime - {ErrorMessage}", dateEx.Message);
                    ViewModel.SelectedMonthDateTime = new DateTime(ViewModel.SelectedMonth.YearNumber, ViewModel.SelectedMonth.MonthNumber, 1);
                }

                // Close modal page (not popup page) to avoid iOS 17 crash
                try
                {
                    // The pop is posted to the main thread and delayed by 100 ms, so this handler
                    // returns before the page closes. Pop failures are only logged, and the outer
                    // catch never sees them.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        try
                        {
                            await Task.Delay(100); // Small delay to ensure proper timing
                            await Navigation.PopModalAsync();
                        }
                        catch (Exception popEx)
                        {
                            Log.Error(popEx, "SelectMonthPageAlternative: Modal page close failed - {ErrorMessage}", popEx.Message);
                        }
                    });
                }
                catch (Exception closeEx)
                {
                    Log.Error(closeEx, "SelectMonthPageAlternative: Modal page close initiation failed - {ErrorMessage}", closeEx.Message);
                }
            }
            catch (Exception ex)
            {
                // Errors from the checks and assignments above are logged twice and rethrown. On
                // iOS the command lambda catches and logs them again; on other platforms they
                // leave this async void handler.
                Log.Error(ex, "SelectMonthPageAlternative: OnMonthButtonClicked failed - {ErrorMessage}", ex.Message);
                Helpers.LoggerHelper.LogException(ex);
                throw;
            }
        }
    }
}
