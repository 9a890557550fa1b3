/*
 * Shows the details of one subject: the constructor builds a SubjectDetailPageViewModel from the
 * given item and binds the page to it. Each time the page appears, the view model's InitialLoad
 * runs, and the handlers below deal with the page's own back control and its exam list.
 */
using StudentApp.Helpers;
using StudentApp.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StudentApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubjectDetailPage : ContentPage
    {
        SubjectDetailPageViewModel ViewModel { get; set; }

        /// <summary>
        /// The item, or null when none is given, goes straight to the view model. Any exception
        /// during setup is ignored.
        /// </summary>
        public SubjectDetailPage(Models.SubjectDataModel subjetcItem = null)
        {
            try
            {
                InitializeComponent();
                ViewModel = new SubjectDetailPageViewModel(subjetcItem);
                BindingContext = ViewModel;
                // With the navigation bar hidden, the tap handler below is how the user goes back.
                NavigationPage.SetHasNavigationBar(this, false);
                NavigationPage.SetBackButtonTitle(this, "");
            }
            catch (Exception) { }
        }

        #region Event Handlers

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // This runs every time the page appears, including on return from another page, not
            // only the first time.
            ViewModel.InitialLoad();
        }

        void TapGestureRecognizer_Tapped(System.Object sender, System.EventArgs e)
        {
            try
            {
                Navigation.PopAsync();
            }
            catch (Exception) { }
        }

        void ExamListView_ItemSelected(System.Object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                // Setting SelectedItem to null below raises ItemSelected again with a null item.
                // This check ends that second call, so only a real selection gets cleared.
                if (e.SelectedItem == null)
                    return;
                (sender as ListView).SelectedItem = null;
            }
            catch (Exception ex)
            {
                LoggerHelper.LogException(ex);
            }
        }

        #endregion

    }
}
