/*
 * Loads a student's events through EventsDataAccess into an observable collection and rewrites a
 * leading or trailing AM/PM marker in names and descriptions into localized titles. It then
 * switches between the list and a no-data label. Id must be set, normally by GetUserDetail, before
 * GetEventsList runs. Pull-to-refresh goes through RefreshCommand and GetRefreshEventsList, which
 * skip the loader overlay and rewrite only EventName.
 */
using StudentApp.DataAccess;
using StudentApp.Helpers;
using StudentApp.Interfaces;
using StudentApp.Models;
using StudentApp.SupportingFiles;
using System;
using Xamarin.Forms;
using Xamarin.CommunityToolkit.Helpers;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;

namespace StudentApp.ViewModels
{
    public class EventListPageViewModel : BaseViewModel
    {
        string _title;
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        public EventListPageViewModel()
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

        string _id;
        public string Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }


        /// <summary>
        /// Assigned before the AM/PM rewrite, so the rewrite edits items already in the bound
        /// collection instead of raising PropertyChanged for EventItems.
        /// </summary>
        ObservableCollection<EventListDataModel> eventItems;
        public ObservableCollection<EventListDataModel> EventItems
        {
            get { return eventItems; }
            set { SetProperty(ref eventItems, value); }
        }

        /// <summary>
        /// Full load with the loader overlay; a failure, including a null result, is logged and the
        /// overlay hidden.
        /// </summary>
        public async Task GetEventsList()
        {
            try
            {
                DependencyService.Get<ILoaderInterface>().Show("");
                await Global.GetToken();
                EventItems = await EventsDataAccess.CallAPIToGetEvents(Id);

                // Empty or null texts are skipped because AdjustAmPmTranslation calls StartsWith
                // on its argument.
                foreach (var item in EventItems)
                {
                    if (!string.IsNullOrEmpty(item.EventDescription))
                    {
                        item.EventDescription = AdjustAmPmTranslation(item.EventDescription);
                    }
                    if (!string.IsNullOrEmpty(item.EventName))
                    {
                        item.EventName = AdjustAmPmTranslation(item.EventName);
                    }
                }

                // A non-null but empty collection switches to the no-data label.
                if (EventItems.Count == 0)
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
        /// Command handler; relies on GetRefreshEventsList catching its own exceptions, so
        /// IsRefreshing is cleared after a failed reload too.
        /// </summary>
        public async void RefreshAction()
        {
            IsRefreshing = true;
            await GetRefreshEventsList();
            IsRefreshing = false;
        }

        public async Task GetRefreshEventsList()
        {
            try
            {
                await Global.GetToken();
                EventItems = await EventsDataAccess.CallAPIToGetEvents(Id);
               
                // Only EventName is rewritten on refresh; descriptions keep the text the API sent.
                foreach (var item in EventItems)
                {
                    if (!string.IsNullOrEmpty(item.EventName))
                    {
                        item.EventName = AdjustAmPmTranslation(item.EventName);
                    }
                }

                if (EventItems.Count == 0)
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
        /// <summary>
        /// Rewrites one uppercase AM or PM marker separated by a space, checking prefixes before
        /// suffixes, and puts the localized title in front. Substring drops the marker and its
        /// space. Examples: "AM Assembly" becomes am + " Assembly", "Trip PM" becomes pm + " Trip",
        /// and "AM" alone or "am Club" are returned unchanged. A null argument would throw at
        /// StartsWith.
        /// </summary>
        private string AdjustAmPmTranslation(string text)
        {
            var am = StudentApp.Resources.AppResources.Change_AMTitle;
            var pm = StudentApp.Resources.AppResources.Change_PMTitle;

            if (text.StartsWith("AM "))
            {
                return $"{am} {text.Substring(3)}";
            }
            else if (text.StartsWith("PM "))
            {
                return $"{pm} {text.Substring(3)}";
            }
            else if (text.EndsWith(" AM"))
            {
                return $"{am} {text.Substring(0, text.Length - 3)}";
            }
            else if (text.EndsWith(" PM"))
            {
                return $"{pm} {text.Substring(0, text.Length - 3)}";
            }
            else
            {
                return text;
            }
        }
    }
}
