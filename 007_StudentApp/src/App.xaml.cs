using System;
using System.Globalization;
using System.Web;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using StudentApp.Helpers;
using StudentApp.Resources;
using StudentApp.SupportingFiles;
using StudentApp.Views;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace StudentApp
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();

            LogHelper.Init();
            string culture = SettingsHelper.SelectedCulture;
            LocalizationResourceManager.Current.Init(AppResources.ResourceManager,
                string.IsNullOrEmpty(culture) ? CultureInfo.CurrentUICulture : new CultureInfo(culture));
            Global.appVersion = typeof(App).Assembly.GetName().Version.ToString(3);
            Connectivity.ConnectivityChanged += Global.Connectivity_ConnectivityChanged;

            // The splash runs the minimum-version check, then the PIN and sign-in pages.
            MainPage = new AppUpdatePage();
        }

        protected override void OnStart()
        {
            AppCenter.Start(Constants.APP_CENTER_ANALYTICS_ANDROIDKEY + Constants.APP_CENTER_ANALYTICS_IOSKEY,
                typeof(Analytics), typeof(Crashes));
        }

        // A magic link carries the encrypted account in its "link" query value, which the login
        // pages read from Global.CurrentDeepLink.
        protected override void OnAppLinkRequestReceived(Uri uri)
        {
            base.OnAppLinkRequestReceived(uri);
            Global.CurrentDeepLink = HttpUtility.ParseQueryString(uri.Query)["link"] ?? uri.ToString();
        }
    }
}
