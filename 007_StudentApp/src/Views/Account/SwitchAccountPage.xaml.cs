/*
 * Code-behind for a page that lists saved accounts and lets the user switch to one, add one or
 * delete one. The constructor builds a SwitchAccountViewModel around the list view, binds it, and
 * reloads the list whenever an AddAccountPage sends "DisplayAccounts". OnAppearing checks
 * connectivity, sends the app to login when no users are saved, otherwise reloads the list, and
 * then passes any pending deep link to an AddAccountPage. A confirmed switch goes through
 * SwitchToAccount, which asks the view model to switch, re-registers the device token and rebuilds
 * the main page. Deletes reload the list through AssignListAsync; deleting the current account
 * switches to the first remaining one, and deleting the last one leads back to the logins page.
 */
using StudentApp.Helpers;
using StudentApp.SupportingFiles;
using StudentApp.ViewModels;
using StudentApp.ViewModels.Acount;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StudentApp.Views.Account
{
    /// <summary>
    /// SwitchAccountPage
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SwitchAccountPage : ContentPage
    {
        /// <summary>
        /// View model passed as BindingContext
        /// </summary>
        public SwitchAccountViewModel ViewModel { get; set; }

        public SwitchAccountPage()
        {
            // Must run first, because accountListView and titleLabel only exist once the XAML is
            // loaded.
            InitializeComponent();

            // The view model gets the list view control itself, not just data, so it can only be
            // built after InitializeComponent.
            ViewModel = new SwitchAccountViewModel(accountListView);

            BindingContext = ViewModel;

            titleLabel.FontAttributes = FontAttributes.Bold;

            // Subscribed with this page as the subscriber, so any "DisplayAccounts" message from
            // an AddAccountPage reloads the list through DisplayList.
            MessagingCenter.Subscribe<AddAccountPage>(this, "DisplayAccounts", DisplayList);

        }

        /// <summary>
        /// Display list
        /// </summary>
        /// <param name="sender"></param>
        public async void DisplayList(Xamarin.Forms.Page sender)
        {
            // AssignListAsync catches its own exceptions, so this async void handler does not let
            // them escape.
            await AssignListAsync();
        }

        /// <summary>
        /// Navigate to add account page
        /// </summary>
        public async void NavigateToAddAccountPage()
        {
            await Navigation.PushAsync(new AddAccountPage());
        }

        /// <summary>
        /// Override the OnAppearing Method
        /// </summary>
        protected async override void OnAppearing()
        {
            // Set on every appearance so the dashboard reloads after any visit to this page.
            Global.ShouldRefreshDashboard = true;
            ViewModel.IsAppearing = false;

            if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                // With connectivity but no saved users, the whole MainPage is replaced by the
                // login page rather than pushed, so this page leaves the navigation stack.
                if (Global.SavedUserDetailsList.Count == 0)
                {
                    Application.Current.MainPage = new Views.LoginPage();
                }
                else
                {
                    await AssignListAsync();
                }
            }

            else
            {
                string alertMessage = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_NoInternetConnection"];
                string alertCancel = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_OK"];

                // The offline alert is posted to the main thread; the deep link check below still
                // runs without waiting for it.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("", alertMessage, alertCancel);
                });
            }

            // Deep links are handled whether or not the device is online.
            if (!string.IsNullOrEmpty(Global.CurrentDeepLink))
            {
                if (Navigation.ModalStack.Count > 0)
                {
                    // If an AddAccountPage is already the top modal, the link is handed to it and
                    // the method returns, so a second modal is not pushed.
                    if (Navigation.ModalStack[Navigation.ModalStack.Count - 1] is AddAccountPage addAccountPage)
                    {
                        addAccountPage.AddAccountFromDeepLink();
                        return;
                    }
                }

                await Navigation.PushModalAsync(new AddAccountPage());
            }
        }

        /// <summary>
        /// On item selected from account list. Check account selected and Switch account.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        async void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                // Clearing SelectedItem below raises this event again with a null item, and this
                // return ignores that second call.
                if (e.SelectedItem == null)
                {
                    return;
                }

                // Clearing the selection on the next line lets the same row be tapped again, since
                // SelectedItemChanged only fires when the selection changes.
                var SelectedAccountData = e.SelectedItem as SwitchAccountListViewModel;

                (sender as ListView).SelectedItem = null;

                //Check if the selected account is the current account 
                if (SelectedAccountData.IsSelected)
                {
                    // IsSelected marks the account in use, so tapping it does nothing.
                    return;
                }

                string alertMessage = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["SwitchAccountPage_AskSwitchAccount"];
                string alertYes = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_Yes"];
                string alertNo = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_No"];

                // Returns true when the user chooses the Yes text.
                var confirmResponse = await DisplayAlert("", alertMessage, alertYes, alertNo);

                if (confirmResponse)
                {
                    await SwitchToAccount(SelectedAccountData);
                }
            }
            catch (System.Exception ex)
            {
                // Failures are logged and not shown to the user.
                LoggerHelper.LogException(ex);
            }
        }

        /// <summary>
        /// Makes the account the current one; on success the app is set up again for that user.
        /// </summary>
        async System.Threading.Tasks.Task SwitchToAccount(SwitchAccountListViewModel account)
        {
            // The rest only runs when the view model reports that the switch succeeded.
            if (await ViewModel.SwitchAccount(account))
            {

                // The token is re-registered before the UI is rebuilt; TokenRegisterAndDeregister
                // logs its own failures, so the rebuild goes ahead even if it fails.
                await TokenRegisterAndDeregister();

                // Update slider menu name after user changed
                SettingsHelper.CurrentUserUpdated = true;
                Global.showAuthenticationAlertOnce = false;
                Global.ShouldRefreshDashboard = true;
                // A new NavPage is stored in Global and made MainPage, which discards the current
                // stack, this page included.
                Global.BaseNavePage = new NavPage();
                Application.Current.MainPage = Global.BaseNavePage;

            }
        }

        /// <summary>
        /// Token registration and Deregistration
        /// </summary>
        /// <returns></returns>
        public async System.Threading.Tasks.Task TokenRegisterAndDeregister()
        {
            try
            {
                // Any platform other than iOS is reported as "ANDROID".
                string DeviceType = "";

                if (Device.RuntimePlatform == Device.iOS)
                {
                    DeviceType = "IOS";
                }
                else
                {
                    DeviceType = "ANDROID";
                }

                var device = DependencyService.Get<Interfaces.IDevice>();
                // The deregister and register calls both use this identifier and
                // Global.SelectedUserDetailModel's Id; the register call also sends
                // SettingsHelper.DeviceToken. The two calls are awaited in that order.
                string deviceIdentifier = device.GetIdentifier();
                //call deregister API
                await DataAccess.TokenDataAccess.CallAPIForDeRegisterDevice(deviceIdentifier, Global.SelectedUserDetailModel.Id.ToString());

                //call register API
                await DataAccess.TokenDataAccess.CallAPIForRegisterDevice(deviceIdentifier, Global.SelectedUserDetailModel.Id.ToString(), DeviceType, SettingsHelper.DeviceToken);
            }
            catch (System.Exception ex)
            {
                LoggerHelper.LogException(ex);
            }
        }

        

        /// <summary>
        /// Back button to Navigate to AccountPage
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void TapGestureRecognizer_Tapped(System.Object sender, System.EventArgs e)
        {
            // Not awaited, so the handler returns before the pop finishes.
            Navigation.PopToRootAsync();
        }

        /// <summary>
        /// Add account option
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        async void TapGestureRecognizer_Tapped_1(System.Object sender, System.EventArgs e)
        {
            // The button stays disabled while the page is pushed, so fast double taps cannot push
            // two pages.
            addButton.IsEnabled = false;
            await GotToAddAccountPage();
            addButton.IsEnabled = true;
        }

        /// <summary>
        /// Go to Add account page
        /// </summary>
        public async System.Threading.Tasks.Task GotToAddAccountPage()
        {
            // Passes true here; after the last account is deleted the same page is opened with
            // false as a new root.
            await Navigation.PushAsync(new DisplayLoginsPage(true));
        }
        /// <summary>
        /// Assign the list
        /// </summary>
        /// <returns></returns>
        public async System.Threading.Tasks.Task AssignListAsync()
        {
            // The list is hidden while loading and shown again afterwards; any exception is
            // swallowed without logging.
            try
            {
                // do not show the list until it is fully loaded to the list view
                ViewModel.UiVisible = false;

                // With no saved users the ItemsSource is cleared instead of the collection;
                // otherwise AccountListData is emptied and then filled by GetListData.
                if (Global.SavedUserDetailsList.Count == 0)
                {
                    accountListView.ItemsSource = null;
                }
                else
                {
                    ViewModel.AccountListData.Clear();
                    await ViewModel.GetListData();
                }

                ViewModel.UiVisible = true;
            }
            catch (System.Exception)
            {
            }

        }

        /// <summary>
        /// Delete the account
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        async void Delete_Tapped(object sender, System.EventArgs e)
        {
            //Get the item from the list for delete
            var itemToBeDeleted = (sender as Image).BindingContext as SwitchAccountListViewModel;

            // One entry left means this delete removes the only account, so this branch logs the
            // user out.
            if (ViewModel.AccountListData.Count == 1)
            {
                string alertMessage = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["SwitchAccountPage_AskDeleteAccount"];
                string alertYes = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_Yes"];
                string alertNo = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_No"];

                var confirmResponse = await DisplayAlert("", alertMessage, alertYes, alertNo);

                // Nothing changes if the user declines or the tapped image had no account bound.
                if (confirmResponse && itemToBeDeleted != null)
                {
                    ViewModel.AccountListData.Remove(itemToBeDeleted);

                    // Removes the account from the global saved list by Id, which AssignListAsync
                    // and OnAppearing read.
                    Global.RemoveUserDetailsInList(itemToBeDeleted.Id);

                    SettingsHelper.IsUserLoggedIn = false;

                    // After logout, the navigation root becomes a DisplayLoginsPage opened with
                    // false.
                    Global.ShouldRefreshDashboard = true;

                    //Navigate to login screen
                    Application.Current.MainPage = new NavigationPage(new Views.Account.DisplayLoginsPage(false));
                }
            }
            else
            {
                string alertMessage = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["SwitchAccountPage_AskDeleteAccountShort"];
                string alertYes = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_Yes"];
                string alertNo = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_No"];

                // Here the short message is the alert title and the body is a single space.
                var confirmResponse = await DisplayAlert(alertMessage, " ", alertYes, alertNo);

                if (confirmResponse && itemToBeDeleted != null)
                {
                    // If the current account is deleted, the list is reloaded and the app switches
                    // to whatever GetListData put first. For example, with A current plus B and C,
                    // deleting A reloads B and C and then switches to B.
                    if (itemToBeDeleted.IsSelected)
                    {
                        Global.RemoveUserDetailsInList(itemToBeDeleted.Id);

                        await AssignListAsync();

                        try
                        {
                            if (ViewModel.AccountListData.Count > 0)
                            {
                                await SwitchToAccount(ViewModel.AccountListData[0]);
                            }
                        }
                        catch (System.Exception ex)
                        {
                            LoggerHelper.LogException(ex);
                        }
                    }
                    else
                    {
                        // Deleting an account that is not current only reloads the list; the
                        // current account stays the same.
                        Global.RemoveUserDetailsInList(itemToBeDeleted.Id);

                        await AssignListAsync();
                    }
                }
            }

        }

        public void GotoAccountPage()
        {
            // Pops the top modal page without awaiting it.
            Navigation.PopModalAsync();
        }
    }
}
