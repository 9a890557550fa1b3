/*
 * Code-behind for an exam timetable screen. The constructor creates the view model, makes it the
 * binding context and hides the navigation bar. Whenever the page appears, it loads data if the
 * device reports a connection and otherwise shows a localized alert. A tap gesture pops the page,
 * and list selections are cleared at once.
 */
using Plugin.Connectivity;
using StudentApp.Helpers;
using StudentApp.ViewModels.ExamViewModel;
using System;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StudentApp.Views.Exams
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExamTimetablePage : ContentPage
        {

        ExamTimetablePageViewModel examTimetablePageViewModel { get; set; }        
        public ExamTimetablePage(string title)
        {           
            InitializeComponent();
            // The chained assignment makes the field and the binding context the same instance, so
            // the loads in GetExam update what the XAML binds to.
            BindingContext = examTimetablePageViewModel = new ExamTimetablePageViewModel();
            examTimetablePageViewModel.Title = title;
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetBackButtonTitle(this, "");
            titleLabel.FontAttributes = FontAttributes.Bold;
        }
        protected override void OnAppearing() 
        {
            base.OnAppearing();
            if (CrossConnectivity.Current.IsConnected)
            {
                // Runs on every appearance, including when returning from another page, so the
                // data is reloaded each time.
                GetExam();
            }
            else { 
            string alertTitle = LocalizationResourceManager.Current["Common_NoInternetConnection"];
            string alertCancel = LocalizationResourceManager.Current["Common_OK"];
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("", alertTitle, alertCancel); 
                });
            }

        }

        public async System.Threading.Tasks.Task GetExam() {

            // The user details are fetched first, then the seat and room data and the exam list
            // are loaded one after the other.
            examTimetablePageViewModel.GetUserDetail();
            await examTimetablePageViewModel.GetExamSeatRoomData();
            await examTimetablePageViewModel.GetExamList();
        }


        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }
       
        private void ItemsListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                // Setting SelectedItem to null below raises ItemSelected again with a null item,
                // and this check ends that second call.
                if (e.SelectedItem == null){
                    return;
                }
                (sender as ListView).SelectedItem = null;
            }
            catch (Exception ex)
            {
                LoggerHelper.LogException(ex);
            }
        }
    }
}
