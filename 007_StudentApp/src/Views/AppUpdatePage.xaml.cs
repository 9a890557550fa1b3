/*
 * Gates entry on a minimum-version check each time the page appears: a loader covers the await, a
 * false result forces an update alert and opens the store while this page stays, and a true result
 * or any exception swaps in a navigation stack rooted at FirstPinPage.
 */
using System;
using Plugin.LatestVersion;
using Serilog;
using StudentApp.Interfaces;
using StudentApp.SupportingFiles;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager;

namespace StudentApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppUpdatePage : ContentPage
    {
        public AppUpdatePage()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            // Consuming every back press keeps the user on this page until the check completes.
            return true;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                DependencyService.Get<ILoaderInterface>().Show("");
                var result = await Global.CheckStudentAppMinimumVersion();
                DependencyService.Get<ILoaderInterface>().Hide();
                if (result == false)
                {
                    var message = Current["Common_ForceUpdateMessage"];
                    var updateButtonText = Current["Common_OK"];
                    await Application.Current.MainPage.DisplayAlert(
                        "",
                        message,
                        updateButtonText);
                    await CrossLatestVersion.Current.OpenAppInStore();
                    // Returning keeps this page as the main page, so the user stays blocked until
                    // the check passes.
                    return;
                }
                Application.Current.MainPage = new NavigationPage(new FirstPinPage(false));
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "Splash - Check minimum app version failed!");
                // An exception from the check can skip the earlier Hide call, so the loader is
                // hidden here too.
                DependencyService.Get<ILoaderInterface>().Hide();
                Application.Current.MainPage = new NavigationPage(new FirstPinPage(false));
            }
        }
    }
}
