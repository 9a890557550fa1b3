/*
 * Shows the exam list for the signed-in user. The constructor creates the view model, sets its
 * title and binds it to the page. Each time the page appears, it checks for a network connection.
 * With a connection, it loads the user detail and then the exam list; without one, it shows a
 * localized alert. Tapping an exam opens its details in a popup.
 */
using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Connectivity;
using StudentApp.ViewModels.ExamViewModel;
using Xamarin.CommunityToolkit.Helpers;
using StudentApp.Helpers;

namespace StudentApp.Views.Exams
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExamsPage : ContentPage
    {
        public ExamsViewModel ViewModel { get; set; }

        public ExamsPage(string Title)
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetBackButtonTitle(this, "");

            ViewModel = new ExamsViewModel();
            ViewModel.Title = Title;
            BindingContext = ViewModel;

            titleLabel.FontAttributes = FontAttributes.Bold;
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The check runs on every appearance, so the exam list is requested again each time
            // the page is shown.
            if (CrossConnectivity.Current.IsConnected)
            {
                GetExams();
            }
            else
            {
                var alertTitle = LocalizationResourceManager.Current["Common_NoInternetConnection"];
                var alertCancel = LocalizationResourceManager.Current["Common_OK"];

                // The alert is dispatched to the main thread because it is UI work.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("", alertTitle, alertCancel);
                });
            }
        }

        public async Task GetExams()
        {
            // The user detail is fetched before the exam list is awaited.
            ViewModel.GetUserDetail();
            await ViewModel.GetExamList();
        }

        private void ItemsListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                if (e.SelectedItem == null)
                    return;

                var obj = e.SelectedItem as StudentApp.Models.ExamDataModel;
                var listView = sender as ListView;
                // Setting SelectedItem to null raises this handler again with a null item, which
                // the early return handles. It also lets the same exam be tapped again.
                listView.SelectedItem = null;
                listView.IsEnabled = false;
                Navigation.PushPopupAsync(new ExamDetailPage(obj));
                listView.IsEnabled = true;
            }
            catch (Exception ex)
            {
                // Exceptions are logged here rather than thrown out of the event handler.
                LoggerHelper.LogException(ex);
            }
        }
    }
}
