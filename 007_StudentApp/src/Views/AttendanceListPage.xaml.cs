/*
 * Shows the attendance page: each time it appears it checks connectivity and, if online, loads
 * user details and attendance through the view model and draws a donut chart from the result; if
 * offline it shows a localized alert instead. The view model is both the binding context and a
 * field the page drives directly, with GetAttendance calling it in a fixed sequence before
 * building the chart. Tapping the back control pops the page, and list selections are cleared at
 * once.
 */
using System;
using StudentApp.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microcharts.Forms;
using Microcharts;
using SkiaSharp;
using System.Threading.Tasks;
using StudentApp.Helpers;
using Plugin.Connectivity;
using Xamarin.CommunityToolkit.Helpers;


namespace StudentApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AttendanceListPage : ContentPage
    {
        AttendanceListPageViewModel viewModel;
        public AttendanceListPage(string title)
        {
            InitializeComponent();
            // The page's bindings and the field share one view model instance, so values set
            // through the field are the ones the bindings see.
            this.BindingContext = viewModel = new AttendanceListPageViewModel();
            viewModel.Title = title;
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetBackButtonTitle(this, "");
            titleLabel.FontAttributes = FontAttributes.Bold;

        }

        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
		{
            Navigation.PopAsync();
		}

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (CrossConnectivity.Current.IsConnected)
            {
                GetAttendance();
            }
            else
            {
                var alertMessage = LocalizationResourceManager.Current["Common_NoInternetConnection"];
                var alertCancel = LocalizationResourceManager.Current["Common_OK"];
                Device.BeginInvokeOnMainThread(async () => { await DisplayAlert("", alertMessage, alertCancel); });
            }
        }

        public async Task GetAttendance()
		{
            // The chart stays hidden from before the fetch until ChartValue has run.
            viewModel.ChartVisible = false;
            viewModel.GetUserDetail();
            await viewModel.GetAttendanceList();
            viewModel.ChartValue();
            viewModel.ChartVisible = true;

            // Entries come from ChartItems as filled just above, and a new chart replaces the old
            // one on every online appearance.
            Chart3.Chart = new DonutChart()
            {
                Entries = viewModel.ChartItems,
                HoleRadius = 0.4f,
            };
            Chart3.Chart.BackgroundColor = SKColor.Parse("#0000ffcc");
        }

        void ItemsListView_ItemSelected(System.Object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
        {
            try
            {
                // Clearing SelectedItem below raises ItemSelected again with a null item, and this
                // early return ends that second call.
                if (e.SelectedItem == null)
                    return;
                (sender as ListView).SelectedItem = null;
            }
            catch (Exception ex)
            {
                LoggerHelper.LogException(ex);
            }
        }
    }
}
