/*
 * Loads a student's behaviour events through BehaviourDataAccess, sorts them newest first, and
 * toggles between the list and a no-data label for the behaviour list page. Callers set Id,
 * normally through GetUserDetail, before calling GetBehaviourList. The full load also fetches the
 * behaviour column configuration into Global.studentConfigurationDataModel. RefreshCommand reloads
 * without the loader overlay and without fetching that configuration again.
 */
using StudentApp.DataAccess;
using StudentApp.Helpers;
using StudentApp.Interfaces;
using StudentApp.Models;
using StudentApp.SupportingFiles;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;

namespace StudentApp.ViewModels
{
    public class BehaviourListPageViewModel : BaseViewModel
    {
        string _title;
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        public BehaviourListPageViewModel()
        {
            RefreshCommand = new Command(RefreshAction);
        }

        bool _IsRefreshing;
        public bool IsRefreshing
        {
            get { return _IsRefreshing; }
            set { SetProperty(ref _IsRefreshing, value); }
        }

        public ICommand RefreshCommand { get; set; }



        /// <summary>
        /// Bindable flag for a detail view; nothing in this class changes it.
        /// </summary>
        bool _detailIsVisible;
        public bool DetailIsVisible
        {
            get { return _detailIsVisible; }
            set { SetProperty(ref _detailIsVisible, value); }
        }
        /// <summary>
        /// Plain auto-property: setting it raises no PropertyChanged, so bindings do not see
        /// changes.
        /// </summary>
        public bool IsSlide { get; set; }


        bool _listViewIsVisible = true;
        public bool ListViewIsVisible
        {
            get { return _listViewIsVisible; }
            set { SetProperty(ref _listViewIsVisible, value); }
        }

        bool _labelIsVisible;
        public bool LabelIsVisible
        {
            get { return _labelIsVisible; }
            set { SetProperty(ref _labelIsVisible, value); }
        }

        string _labelMessage = LocalizationResourceManager.Current["Common_NoDataAvailable"];
        public string LabelMessage
        {
            get { return _labelMessage; }
            set { SetProperty(ref _labelMessage, value); }
        }

        /// <summary>
        /// Student Id passed to the behaviour API; set by GetUserDetail.
        /// </summary>
        string _id;
        public string Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }


        BehaviourDataModel behaviourItems;
        public BehaviourDataModel BehaviourItems
        {
            get { return behaviourItems; }
            set { SetProperty(ref behaviourItems, value); }
        }

        /// <summary>
        /// Full load with the loader overlay. Any failure, including a null result or null
        /// StudentEvents, is logged and the overlay hidden. The header configuration is fetched
        /// last, so a failed list load leaves the previous configuration in place.
        /// </summary>
        public async Task GetBehaviourList()
        {
            try
            {
                DependencyService.Get<ILoaderInterface>().Show("");
                await Global.GetToken();
                BehaviourDataModel Behaviour = await BehaviourDataAccess.CallAPIToGetBehaviour(Id);
                // Sorted before assignment, so the single PropertyChanged for BehaviourItems
                // already carries newest-first order. Example: events on days 1, 5 and 3 are
                // listed as 5, 3, 1.
                Behaviour.StudentEvents = Behaviour.StudentEvents.OrderByDescending(r => r.EventDate).ToList();
                BehaviourItems = Behaviour;
                // Emptiness comes from the server's TotalRecordCount, not the list length, so the
                // label follows that count even if StudentEvents holds items.
                if (BehaviourItems.TotalRecordCount == 0)
                {
                    LabelMessage = LocalizationResourceManager.Current["Common_NoDataAvailable"];
                    ListViewIsVisible = false;
                    LabelIsVisible = true;
                }
                else
                {
                    ListViewIsVisible = true;
                    LabelIsVisible = false;
                }
                // The detail popup shows the fields that the school's behaviour columns switch on.
                Global.studentConfigurationDataModel.VLEBehaviourEventDisplayInformation = await BehaviourDataAccess.GetBehaviourHeadersConfiguration();

                DependencyService.Get<ILoaderInterface>().Hide();

            }

            catch (Exception ex)
            {
                LoggerHelper.LogException(ex);
                
                DependencyService.Get<ILoaderInterface>().Hide();

            }
           
        }

        /// <summary>
        /// Sets Id from the selected student. An Id of 0 shows an alert that is not awaited and
        /// leaves Id unchanged; with no selected student nothing happens.
        /// </summary>
        public void GetUserDetail()
        {
            if (Global.SelectedUserDetailModel != null)
            {
                if (Global.SelectedUserDetailModel.Id != 0)
                {
                    Id = Global.SelectedUserDetailModel.Id.ToString();
                }
                else
                {
                    var Message = LocalizationResourceManager.Current["Common_DataNotFound"];
                    var Ok = LocalizationResourceManager.Current["Common_OK"];
                    Application.Current.MainPage.DisplayAlert(" ", Message, Ok);
                }
            }

        }

        /// <summary>
        /// Command handler; IsRefreshing is cleared after the await because RefreshBehaviourList
        /// catches its own exceptions.
        /// </summary>
        public async void RefreshAction()
        {
            IsRefreshing = true;
            await RefreshBehaviourList();
            IsRefreshing = false;
        }
        /// <summary>
        /// Same fetch, sort and visibility steps as GetBehaviourList, without the overlay and
        /// without reloading the header configuration.
        /// </summary>
        public async Task RefreshBehaviourList()
        {
            try
            {
                await Global.GetToken();
                var Behaviour = await BehaviourDataAccess.CallAPIToGetBehaviour(Id);
                Behaviour.StudentEvents = Behaviour.StudentEvents.OrderByDescending(r => r.EventDate).ToList();
                BehaviourItems = Behaviour;
                if (BehaviourItems.TotalRecordCount == 0)
                {
                    LabelMessage = LocalizationResourceManager.Current["Common_NoDataAvailable"];
                    ListViewIsVisible = false;
                    LabelIsVisible = true;
                }
                else
                {
                    ListViewIsVisible = true;
                    LabelIsVisible = false;
                }

            }
            catch (Exception ex)
            {
                LoggerHelper.LogException(ex);
                DependencyService.Get<ILoaderInterface>().Hide();
            }
        }
    }
}
