/*
 * Loads the contacts a new conversation can be started with and groups them into sections by first
 * letter, sorted by heading, with names sorted within each section. The search phrase is passed to
 * the contact API, and the first grouped list built is kept in OriginalListOfPeople so
 * refreshOriginalData can restore it without a request. After a list is built, GetAllImages
 * downloads each contact's photo and stores the grouped list as the shared cache. A load without a
 * search phrase reuses that cache when its total number of contacts equals the response count.
 */
using StudentApp.DataAccess;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using StudentApp.Helpers;
using StudentApp.Models;
using StudentApp.SupportingFiles;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;
using StudentApp.Interfaces;

namespace StudentApp.ViewModels.MessagesViewModel
{
    public class NewConversationViewModel : BaseViewModel
    {
        private bool _listViewIsVisible = true;
        private bool _labelIsVisible = false;
        private string _labelMessage = LocalizationResourceManager.Current["Common_NoDataFound"];
        /// <summary>
        /// The list of sections currently shown; its setter raises no notification, so callers
        /// raise it after each change.
        /// </summary>
        private List<StudentApp.Models.PersonList> _listOfPeople;
        /// <summary>
        /// Kept from the first grouped list built, whatever search phrase was set at that time.
        /// </summary>
        private List<StudentApp.Models.PersonList> _originalListOfPeople;
        private string _searchPhrase;

        public bool ListViewIsVisible
        {
            get { return _listViewIsVisible; }
            set { SetProperty(ref _listViewIsVisible, value); }
        }
        public bool LabelIsVisible
        {
            get { return _labelIsVisible; }
            set { SetProperty(ref _labelIsVisible, value); }
        }
        public string LabelMessage
        {
            get { return _labelMessage; }
            set { SetProperty(ref _labelMessage, value); }
        }
        public List<StudentApp.Models.PersonList> ListOfPeople
        {
            get
            {
                return _listOfPeople;
            }
            set
            {
                _listOfPeople = value;
            }
        }

        public List<StudentApp.Models.PersonList> OriginalListOfPeople
        {
            get
            {
                return _originalListOfPeople;
            }
            set
            {
                _originalListOfPeople = value;
            }
        }

        /// <summary>
        /// Passed to the contact API on the next load; null until it is first set.
        /// </summary>
        public string SearchPhrase
        {
            get { return _searchPhrase; }
            set
            {
                SetProperty(ref _searchPhrase, value);
                OnPropertyChanged("SearchPhrase");
            }
        }

        /// <summary>
        /// Restores the kept list without a request; it does nothing until a first grouped list has
        /// been built.
        /// </summary>
        public void refreshOriginalData()
        {
            if (OriginalListOfPeople != null)
            {
                ListViewIsVisible = true;
                LabelIsVisible = false;
                ListOfPeople = OriginalListOfPeople;
                OnPropertyChanged("ListOfPeople");
            }
        }

        /// <summary>
        /// Perform  CallGetToken Action, In case it throws error, Show user and log data
        /// </summary>
        public async Task StudentContactListAction()
        {
            try
            {

                // Returns at once while a load is already in progress; CallStudentContactListAPI
                // handles its own failures, so IsBusy is reset after it returns.
                if (IsBusy)
                    return;

                IsBusy = true;

                await CallStudentContactListAPI();

                IsBusy = false;
            }
            catch (Exception ex)
            {
                LoggerHelper.LogException(ex);
                IsBusy = false;
            }
        }

        public async Task CallStudentContactListAPI()
        {
            try
            {
                string LoaderMessage = LocalizationResourceManager.Current["Common_Alert_Loading"];
                DependencyService.Get<ILoaderInterface>().Show(LoaderMessage);
                await Global.GetToken();
                List<Staff> response;

                response =
                   await MessagesDataAccess.CallGetStudentContactListAPI("1",
                   "1000", "1", SearchPhrase);
                // With a null or empty response only the label is shown; ListOfPeople and
                // OriginalListOfPeople keep their previous values.
                if (response == null || response.Count == 0)
                {
                    DependencyService.Get<ILoaderInterface>().Hide();
                    ListViewIsVisible = false;
                    LabelIsVisible = true;
                    return;
                }

                ListViewIsVisible = true;
                LabelIsVisible = false;
                // The cached groups are reused when no search phrase is set and their total count
                // equals the response count, e.g. groups of 3 and 5 match a response of 8.
                if (string.IsNullOrEmpty(SearchPhrase) && Global.CachedListOfPeople.Count > 0)
                {
                    var count = 0;
                    foreach (var p in Global.CachedListOfPeople)
                    {
                        count += p.Count;
                    }
                    // If the totals differ, the code goes on to rebuild the groups from the
                    // response.
                    if (count == response.Count)
                    {
                        // On a cache hit the cached entries keep their photos; GetAllImages is not
                        // called and OriginalListOfPeople is not set.
                        ListOfPeople = Global.CachedListOfPeople;
                        DependencyService.Get<ILoaderInterface>().Hide();
                        OnPropertyChanged("ListOfPeople");
                        return;
                    }
                }
                List<Staff> TempList;
                TempList = new List<Staff>();
                foreach (var staff in response)
                {
                    staff.AssignAdditionalProperties();
                    // Contacts still without a FirstLetter after AssignAdditionalProperties are
                    // left out of every section.
                    if (!string.IsNullOrEmpty(staff.FirstLetter))
                        TempList.Add(staff);
                }

                var grouped = TempList
                 .GroupBy(s => s.FirstLetter).ToList();

                ListOfPeople = new List<StudentApp.Models.PersonList>();

                foreach (var grp in grouped)
                {
                    if (grp.Count() > 0)
                    {
                        // Each section is sorted by NameOnly, and its heading is the FirstLetter
                        // that all of its members share.
                        var temp = grp.OrderBy(s => s.NameOnly).ToList();
                        var staffList = new StudentApp.Models.PersonList();
                        staffList.AddRange(temp);
                        staffList.Heading = staffList[0].FirstLetter;
                        ListOfPeople.Add(staffList);
                    }
                }

                // Sections are ordered by heading with the default string comparison, so "A" comes
                // before "B".
                ListOfPeople =
                    ListOfPeople.OrderBy(g => g.Heading).ToList();
                if (OriginalListOfPeople == null)
                    OriginalListOfPeople = ListOfPeople;
                DependencyService.Get<ILoaderInterface>().Hide();

                OnPropertyChanged("ListOfPeople");

                // Not awaited; photos fill in after the list is already shown.
                GetAllImages();
            }
            catch (Exception ex)
            {
                LoggerHelper.LogException(ex);
                DependencyService.Get<ILoaderInterface>().Hide();
                string alertTitle = LocalizationResourceManager.Current["Common_Error"];
                string alertCancel = LocalizationResourceManager.Current["Common_OK"];
                await Application.Current.MainPage.DisplayAlert(alertTitle, ex.Message, alertCancel);
            }
        }

        /// <summary>
        /// Goes through every contact of every section in turn, parsing the string form of
        /// person.Value as the int id. Each download runs through Task.Run, and the calls are
        /// awaited one after another. An empty result leaves that contact's image unchanged, and a
        /// notification after each image updates the rows. A non-numeric Value makes int.Parse
        /// throw, which stops the loop and is only logged.
        /// </summary>
        public async void GetAllImages()
        {
            try
            {
                foreach (var item in ListOfPeople)
                {
                    foreach (Staff person in item)
                    {
                        var imageBase64 = await Task.Run(async () => await GetUserPhotoDataAccess.CallAPIToGetUserPhoto(int.Parse(person.Value.ToString())));
                        if (!string.IsNullOrEmpty(imageBase64))
                        {
                            person.AssignUserImage(ImageSource.FromStream(() => new System.IO.MemoryStream(Convert.FromBase64String(imageBase64))));
                            OnPropertyChanged("ListOfPeople");
                        }
                    }
                }
                OnPropertyChanged("ListOfPeople");
                // The grouped list becomes the shared cache only when every contact has been
                // processed.
                Global.CachedListOfPeople = ListOfPeople;
            }
            catch (Exception ex)
            {
                LoggerHelper.LogException(ex);
            }

        }
    }
}
