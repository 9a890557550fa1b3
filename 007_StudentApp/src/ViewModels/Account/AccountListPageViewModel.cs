/*
 * Supplies a bindable list of account entries for a list page. The page view model fills NavItems
 * in its constructor from Gettems, which builds three fixed entries. Each entry is an
 * AccountListViewModel holding a Text and a Description. Both levels assign their backing fields
 * through BaseViewModel's SetProperty.
 */
using System.Collections.ObjectModel;
using Xamarin.CommunityToolkit.Helpers;

namespace StudentApp.ViewModels.Account
{
    public class AccountListPageViewModel : BaseViewModel
    {
        #region Private Variables

        ObservableCollection<AccountListViewModel> navItems;

        /// <summary>
        /// Assigning a new collection goes through SetProperty; adding to or removing from the
        /// existing collection relies on ObservableCollection's own change events instead.
        /// </summary>
        public ObservableCollection<AccountListViewModel> NavItems
        {
            get { return navItems; }

            set
            {
                SetProperty(ref navItems, value);
            }
        }
        #endregion

        #region Constructors

        public AccountListPageViewModel()
        {
             NavItems = Gettems(); 
        }

        #endregion
        /// <summary>
        /// Builds a fresh collection on each call with three hard-coded entries whose Text is
        /// numbered 1 to 3 and whose Description is "1" for all of them.
        /// </summary>
        public ObservableCollection<AccountListViewModel> Gettems()
        {
            ObservableCollection<AccountListViewModel> items = new ObservableCollection<AccountListViewModel>();
            AccountListViewModel vm = new AccountListViewModel();
            vm.Text = "1 GGGFDGJDKNJHDJNGJNHJGNHNGNNFGN";
            vm.Description = "1";
            items.Add(vm);

            AccountListViewModel vm1 = new AccountListViewModel();
            vm1.Text = "2 GGGFDGJDKNJHDJNGJNHJGNHNGNNFGN";
            vm1.Description = "1";
            items.Add(vm1);


            AccountListViewModel vm2 = new AccountListViewModel();
            vm2.Text = "3 GGGFDGJDKNJHDJNGJNHJGNHNGNNFGN";
            vm2.Description = "1";
            items.Add(vm2);

            return items;
        }
    }

    /// <summary>
    /// One row of the account list: a pair of strings whose setters go through SetProperty.
    /// </summary>
    public class AccountListViewModel : BaseViewModel
    {

         #region Private Variables
        private string _Text;
        private string _Description;
       
        #endregion

        #region Public Properties

        public string Text
        {
            get
            {
                return _Text;
            }
           
            set
            {
                SetProperty<string>(ref _Text, value);
            }
        }


        public string Description
        {
            get
            {
                return _Description;
            }
           
            set
            {
                SetProperty<string>(ref _Description, value);
            }
        }

       

        #endregion
    }
}
