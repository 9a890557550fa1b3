/*
 * Loads the conversation list as soon as the view model is created, showing a loader while the
 * load starts, and publishes the result through ListOfMessages, whose setter raises a change
 * notification. The token is refreshed before each request. An empty result brings up a localized
 * no-data alert, and any failure is logged and shown to the user with the exception message.
 */
using StudentApp.DataAccess;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;
using StudentApp.Models;
using StudentApp.Helpers;
using StudentApp.SupportingFiles;
using StudentApp.Messages;
using StudentApp.Interfaces;

namespace StudentApp.ViewModels.Messages
{
    public class MessageListViewModel : BaseViewModel
    {
        private List<Conversation> _listOfMessages;
        public List<Conversation> ListOfMessages
        {
            get
            {
                return _listOfMessages;
            }
            set
            {
                _listOfMessages = value;
                OnPropertyChanged(nameof(ListOfMessages));
            }
        }

        public MessageListViewModel()
        {
            try
            {
                // IsBusy stops a second load from starting while one is under way.
                if (IsBusy)
                    return;
                IsBusy = true;
                DependencyService.Get<ILoaderInterface>().Show("");
                // This call is not awaited, so IsBusy is reset and the loader hidden as soon as it
                // yields at its first pending await, which can be before the response arrives;
                // failures inside it are caught and shown by the method itself.
                CallConversationsAPI();
                IsBusy = false;
                DependencyService.Get<ILoaderInterface>().Hide();
            }
            catch (Exception ex)
            {
                LoggerHelper.LogException(ex);
                IsBusy = false;
            }
        }

        /// <summary>
        /// Call Get Conversation API To Get Messages
        /// </summary>
        public async Task CallConversationsAPI()
        {
            try
            {
                await Global.GetToken();

                List<Conversation> response =
                   await MessagesDataAccess.CallGetconversationsAPI();
                ListOfMessages = response;
                // Enumerable.Count throws on a null response, which goes to the catch below and
                // shows an error alert; an empty list gets the no-data alert with an empty title
                // instead.
                if (Enumerable.Count(response) == 0)
                {
                    string alertCancel = LocalizationResourceManager.Current["Common_OK"];
                    await Application.Current.MainPage.DisplayAlert("", LocalizationResourceManager.Current["Common_NoDataFound"], alertCancel);
                }

            }
            catch (Exception ex)
            {
                LoggerHelper.LogException(ex);
                string alertTitle = LocalizationResourceManager.Current["Common_Error"];
                string alertCancel = LocalizationResourceManager.Current["Common_OK"];
                await Application.Current.MainPage.DisplayAlert(alertTitle, ex.Message, alertCancel);
            }
        }
    }
}
