/*
 * Builds an alphabetically grouped contact list for starting a new conversation.
 * StudentContactListAction uses IsBusy to keep loads from overlapping and calls
 * CallStudentContactListAPI, which makes one request with SearchPhrase, groups the returned staff
 * by first letter and publishes the groups through ListOfPeople. The first list built is also kept
 * in OriginalListOfPeople.
 */
using StudentApp.Helpers;
using StudentApp.Models;
using StudentApp.SupportingFiles;
using System;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;
using System.Collections.Generic;
using System.Linq;

namespace StudentApp.ViewModels.Messages
{
    public class NewConversationViewModel : BaseViewModel
    {
        private List<PersonList> _listOfPeople;

        /// <summary>
        /// Set only when still null, so it keeps the first successful load; later loads build new
        /// lists and leave it as it was.
        /// </summary>
        private List<PersonList> _originalListOfPeople;

        /// <summary>
        /// The setter raises no change notification; CallStudentContactListAPI raises it by hand
        /// once the grouped list is complete.
        /// </summary>
        public List<PersonList> ListOfPeople
        {
            set => _listOfPeople = value;
            get => _listOfPeople;
        }

        public List<PersonList> OriginalListOfPeople
        {
            set => _originalListOfPeople = value;
            get => _originalListOfPeople;
        }

        private string _searchPhrase;

        public string SearchPhrase
        {
            set
            {
                SetProperty(ref _searchPhrase, value);
                OnPropertyChanged();
            }
            get => _searchPhrase;
        }




        public async Task StudentContactListAction()
        {
            try
            {
                // A call made while another load is running returns at once instead of starting a
                // parallel request.
                if (IsBusy)
                {
                    return;
                }

                IsBusy = true;

                await CallStudentContactListAPI();

                IsBusy = false;
            }
            catch (Exception e)
            {
                LoggerHelper.LogException(e);
                IsBusy = false;
            }
        }

        public async Task CallStudentContactListAPI()
        {
            try
            {
                await Global.GetToken();

                List<StudentApp.Models.Staff> staffs;
                int pageNo = 1;
                    // A single request is made, and SearchPhrase is passed to it as is, including
                    // when it is null.
                    List<StudentApp.Models.Staff> staffAPI = await DataAccess.MessagesDataAccess.CallGetStudentContactListAPI(pageNo.ToString(), "1000", "1", SearchPhrase);

                    staffs = new List<StudentApp.Models.Staff>();
                    foreach (var staff in staffAPI)
                    {
                       // AssignAdditionalProperties runs before the check so that FirstLetter is
                       // filled for this entry; entries whose FirstLetter stays null or empty are
                       // left out of every group.
                       staff.AssignAdditionalProperties();
                       if (!string.IsNullOrEmpty(staff.FirstLetter))
                        staffs.Add(staff);
                    }

                // Example: entries with FirstLetter B, A, B give groups A with one entry and B
                // with two, each sorted by NameOnly, and the group list is then ordered by heading
                // so A comes before B.
                var groupedResult = staffs.GroupBy(s => s.FirstLetter).ToList();

                ListOfPeople = new List<PersonList>();
                foreach (var group in groupedResult)
                {
                    if (group.Count() > 0)
                    {
                        var sortedList = group.OrderBy(s => s.NameOnly).ToList();
                        var personList = new PersonList();
                        personList.AddRange(sortedList);
                        // Every member of a group shares its FirstLetter key, so the first member
                        // gives the heading.
                        personList.Heading = personList[0].FirstLetter;
                        ListOfPeople.Add(personList);
                    }
                }

                ListOfPeople = ListOfPeople.OrderBy(g => g.Heading).ToList();

                if (OriginalListOfPeople == null)
                    OriginalListOfPeople = ListOfPeople;

                OnPropertyChanged("ListOfPeople");
            }
            catch (Exception e)
            {
                LoggerHelper.LogException(e);
                var strError = LocalizationResourceManager.Current["Common_Error"];

                string strOk = LocalizationResourceManager.Current["Common_OK"];

                // After logging, the exception's own message is shown in the alert, and the alert
                // is awaited before the method returns.
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(strError, e.Message, strOk);
            }

        }
    }
}
