/*
 * Lists saved accounts and switches the active one. The constructor binds the given ListView to
 * AccountListData. GetListData appends one row per entry in Global's SavedUserDetailsList.
 * SwitchAccount marks the row with the chosen Id as selected and passes that Id to
 * SetSelectedAccountAsync. It then awaits UpdateBaseUrl, rebinds the list on the main thread, and
 * clears Global's SelectedUserImageBase64.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using static StudentApp.SupportingFiles.Global;
using Xamarin.CommunityToolkit.Helpers;
using StudentApp.Views.Account;
using StudentApp.CustomControls;
using StudentApp.Interfaces;
using StudentApp.Models;
using StudentApp.Helpers;

namespace StudentApp.ViewModels.Acount
{
    public class SwitchAccountViewModel : BaseViewModel
    {
        #region Private Variables
        private bool _uiVisible;
        #endregion

        #region Public Properties
        public bool UiVisible
        {
            get { return _uiVisible; }
            set
            {
                SetProperty(ref _uiVisible, value);
            }
        }
        public ObservableCollection<SwitchAccountListViewModel> AccountListData
        {
            get
            {
                return _accountListData;
            }
            // Replacing the collection does not update ListViewAccounts.ItemsSource, so the list
            // keeps showing the previous collection until it is rebound.
            set
            {
                this._accountListData = value;
                OnPropertyChanged(nameof(AccountListData));
            }
        }
        public SwitchAccountPage switchAccountPage
        {
            get;
            set;
        }
        #endregion

        #region Private Variables
        ObservableCollection<SwitchAccountListViewModel> _accountListData = new ObservableCollection<SwitchAccountListViewModel>();
        ListView ListViewAccounts { get; set; }
        bool _isAppearing = true;
        #endregion

        #region Constructors
        /// <summary>
        /// The ListView is bound to the collection instance that exists at construction; later rows
        /// added to it appear through ObservableCollection's change events.
        /// </summary>
        public SwitchAccountViewModel(ListView listViewAccounts)
        {
            this.ListViewAccounts = listViewAccounts;
            this.ListViewAccounts.ItemsSource = this.AccountListData;
        }
        #endregion

        #region Public Methods

        public bool IsAppearing
        {
            get { return _isAppearing; }
            set
            {
                SetProperty(ref _isAppearing, value);
            }
        }

        /// <summary>
        /// Selection matches on Id, so rows sharing the chosen Id are all marked selected. Any
        /// exception makes the method return false without changing the list binding.
        /// </summary>
        public async Task<bool> SwitchAccount(SwitchAccountListViewModel selectedAccount)
        {
            try
            {
                for (int i = 0; i < AccountListData.Count; i++)
                {
                    if (AccountListData[i].Id != selectedAccount.Id)
                    {
                        AccountListData[i].IsSelected = false;
                    }
                    else
                    {
                        AccountListData[i].IsSelected = true;
                    }
                }

                SetSelectedAccountAsync(selectedAccount.Id);

              await UpdateBaseUrl();

                Device.BeginInvokeOnMainThread(() =>
                    {
                        // Setting ItemsSource to null and back makes the ListView rebuild its rows
                        // from the items whose IsSelected just changed.
                        this.ListViewAccounts.ItemsSource = null;
                        this.ListViewAccounts.ItemsSource = AccountListData;
                    });
                SelectedUserImageBase64 = "";
              
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Appends without clearing, so calling it twice lists each account twice. FullName is
        /// filled from LoginName. An exception in the loop leaves the loader showing.
        /// </summary>
        public async Task GetListData()
        {
            DependencyService.Get<ILoaderInterface>().Show();

            foreach (var item in SavedUserDetailsList)
            {
                SwitchAccountListViewModel vm = new SwitchAccountListViewModel();
                vm.Id = item.Id;
                vm.FullName = item.LoginName;
                vm.EmailAddress = item.EmailAddress;
                vm.IsSelected = item.IsSelected;
                vm.SchoolName = item.SchoolName;
                this.AccountListData.Add(vm);
            }
            DependencyService.Get<ILoaderInterface>().Hide();
        }

        #endregion
    }
}
