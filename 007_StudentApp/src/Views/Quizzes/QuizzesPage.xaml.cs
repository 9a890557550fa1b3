/*
 * Loads the quiz list through a page-owned view model and shows it in a list view. The list
 * reloads on every appearance and on pull-to-refresh, and picking a row opens that quiz's front
 * page modally. A platform loader from DependencyService is shown around loads and hidden once the
 * load ends or fails.
 */
using StudentApp.Interfaces;
using StudentApp.ViewModels.QuizzesViewModel;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace StudentApp.Views.Quizzes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuizzesPage : ContentPage
    {
        public QuizzesViewModel ViewModel { get; set; }

        public QuizzesPage(string title)
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            // One instance serves as both the binding source and the target of each QuizListAction
            // call, so reloads update the bound list directly.
            BindingContext = ViewModel = new QuizzesViewModel();
            ViewModel.Title = title;
            listView.RefreshCommand = new Command(async () =>
            {
                listView.IsRefreshing = true;
                await ViewModel.QuizListAction();
                listView.IsRefreshing = false;

            });
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // The list's height follows the main page's requested height minus 70; for example 800
            // gives 730.
            listView.HeightRequest = (int)Application.Current.MainPage.HeightRequest - 70;
            DependencyService.Get<ILoaderInterface>().Show("");
            try
            {
                await ViewModel.QuizListAction();
            }
            catch (Exception ex)
            {
                Helpers.LoggerHelper.LogException(ex);
            }
            finally
            {
                DependencyService.Get<ILoaderInterface>().Hide();
            }
        }

        void BackCommandPopAsync(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        async void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                // Setting SelectedItem to null below raises this handler again with a null item;
                // returning here ends that second call.
                if (e.SelectedItem == null)
                {
                    return;
                }
                var item = (sender as ListView).SelectedItem;
                (sender as ListView).SelectedItem = null;
                (sender as ListView).IsEnabled = false;
                // The lookup by IndexOf returns the same object as e.SelectedItem from
                // QuizzesListData.
                var holidayDescription = new QuizFrontPage((ViewModel.QuizzesListData[ViewModel.QuizzesListData.IndexOf(e.SelectedItem)]));
                await Navigation.PushModalAsync(holidayDescription, false);
                (sender as ListView).IsEnabled = true;
            }
            catch (Exception ex)
            {
                Helpers.LoggerHelper.LogException(ex);
            }
        }

        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        async void listView_Refreshing(object sender, EventArgs e)
        {
            try
            {
                (sender as ListView).IsRefreshing = false;
                DependencyService.Get<ILoaderInterface>().Show("");
                await ViewModel.QuizListAction();
                DependencyService.Get<ILoaderInterface>().Hide();
            }
                catch (Exception ex)
                {
                    Helpers.LoggerHelper.LogException(ex);
                    // The loader is hidden here too, because the hide call in the try block is
                    // skipped when the load throws.
                    DependencyService.Get<ILoaderInterface>().Hide();
                }
        }
    }
}
