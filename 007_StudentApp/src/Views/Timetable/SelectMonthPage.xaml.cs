/*
 * Shows a popup in which the user picks a month from a list bound to a SelectMonthViewModel, over
 * a backdrop painted as a black gradient on a Skia canvas. Picking a month stores it and a derived
 * date on the view model, clears the list selection, and closes the popup. The close handler only
 * closes the popup.
 */
using Rg.Plugins.Popup.Services;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using StudentApp.DataAccess;
using StudentApp.Helpers;
using StudentApp.ViewModels.TimetableViewModel;
using System;
using Xamarin.Forms;

namespace StudentApp.Views.Timetable
{
    public partial class SelectMonthPage
    {
        public SelectMonthViewModel ViewModel { get; set; }

        public bool Horizontal { get; set; }

        public SelectMonthPage()
        {
            InitializeComponent();

            ViewModel = new SelectMonthViewModel();
            BindingContext = ViewModel;
            listView.BackgroundColor = Color.Transparent;
        }

        void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            SKImageInfo info = args.Info;
            SKCanvas canvas = args.Surface.Canvas;

            canvas.Clear(SKColors.Transparent);

            SKColor[] colors = new SKColor[]
            {
                SKColors.Black.WithAlpha(50),
                SKColors.Black
            };

            SKPoint start = new SKPoint(0.0f, 0.0f);
            // When Horizontal is set, the gradient runs left to right across the width. Otherwise
            // it runs top to bottom, going from black at alpha 50 to opaque black.
            SKPoint finish = Horizontal ?
                            new SKPoint(info.Width, 0.0f) :
                            new SKPoint(0.0f, info.Height);

            // Passing null positions spreads the two colours evenly from start to finish, and
            // Clamp keeps the end colours beyond them.
            SKShader gradientShader = SKShader.CreateLinearGradient(start, finish, colors, null, SKShaderTileMode.Clamp);

            SKPaint paint = new SKPaint
            {
                Style = SKPaintStyle.Fill,
                Shader = gradientShader
            };

            canvas.DrawRect(new SKRect(0.0f, 0.0f, info.Width, info.Height), paint);
        }

        async void OnClose(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync();
        }

        async void OnMonthSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                // Clearing SelectedItem below raises this event again with null, and this return
                // ends that second pass.
                if (e.SelectedItem == null)
                {
                    return;
                }

                ListView lv = sender as ListView;

                ViewModel.SelectedMonth = e.SelectedItem as WeekRecord;
                int monthNumber = ViewModel.SelectedMonth.MonthNumber;
                // If the picked month is the current month, the date keeps today's day; for
                // example, if today is the 14th, picking this month gives day 14. Any other month
                // starts on day 1.
                if (monthNumber == DateTime.Now.Month)
                {
                    ViewModel.SelectedMonthDateTime = new DateTime(ViewModel.SelectedMonth.YearNumber, ViewModel.SelectedMonth.MonthNumber, Convert.ToInt32(DateTime.Now.Date.ToString("dd")));
                }
                else
                {
                    ViewModel.SelectedMonthDateTime = new DateTime(ViewModel.SelectedMonth.YearNumber, ViewModel.SelectedMonth.MonthNumber, 1);
                }

                // Clearing the selection lets the same month be tapped again later and still raise
                // this event.
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (lv != null)
                    {
                        lv.SelectedItem = null;
                    }
                });

                await PopupNavigation.Instance.PopAsync(true);
            }
            catch (Exception ex)
            {
                // An async void handler has no caller to observe exceptions, so they are logged
                // and swallowed here.
                LoggerHelper.LogException(ex);
            }
        }
    }
}
