/*
 * Loads the conversation list for the messages page and switches between the list and a no-data
 * label depending on whether any conversations came back. Each conversation then gets a photo:
 * from the shared cache when the cached list has the same length, or otherwise a placeholder that
 * GetAllImages replaces one download at a time before storing the list as the new cache. The
 * ListOfMessages setter raises no notification, so the methods raise it themselves after each
 * change.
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
using StudentApp.Interfaces;

namespace StudentApp.ViewModels.MessagesViewModel
{
    public class MessageListViewModel : BaseViewModel
    {
        private List<Conversation> _listOfMessages;
        private bool _listViewIsVisible = true;
        private bool _labelIsVisible = false;
        /// <summary>
        /// The localized no-data text is read once, when the view model is created.
        /// </summary>
        private string _labelMessage = LocalizationResourceManager.Current["Common_NoDataFound"];

        public List<Conversation> ListOfMessages
        {
            get
            {
                return _listOfMessages;
            }
            set
            {
                _listOfMessages = value;
            }
        }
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

        /// <summary>
        /// Perform  CallGetToken Action, In case it throws error, Show user and log data
        /// </summary>
        public async Task ConversationsListAction()
        {
            try
            {

                // Returns at once while a load is already in progress; CallConversationsAPI
                // handles its own failures, so IsBusy is reset after it returns.
                if (IsBusy)
                    return;

                IsBusy = true;
                await CallConversationsAPI();

                IsBusy = false;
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
                // ListOfMessages is the response just assigned, so a null response also falls to
                // the else branch and shows the label.
                if (ListOfMessages != null && response.Count > 0)
                {
                    ListViewIsVisible = true;
                    LabelIsVisible = false;
                    // Cached photos are reused only when the cached and new lists have the same
                    // length, matched by recipient id; otherwise every photo is reloaded.
                    if (Global.CachedListOfConversations.Count == response.Count)
                    {
                        foreach (var newConv in response)
                        {
                            foreach (var cachedConv in Global.CachedListOfConversations)
                            {
                                // Only the first cached entry with the same recipient id gives its
                                // photo; a conversation with no cached match keeps the image it
                                // came with. The cache itself is not replaced in this branch.
                                if (cachedConv.RecipientId == newConv.RecipientId)
                                {
                                    newConv.UserImage = cachedConv.UserImage;
                                    break;
                                }
                            }
                        }
                        OnPropertyChanged("ListOfMessages");
                    }
                    else
                    {
                        foreach (var newConv in response)
                            newConv.UserImage = ImageSource.FromFile("ProfileGrey.png");
                        OnPropertyChanged("ListOfMessages");
                        // Not awaited; the downloads carry on after this method has returned.
                        GetAllImages();
                    }

                }
                else
                {
                    ListViewIsVisible = false;
                    LabelIsVisible = true;
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.LogException(ex);
                string alertTitle = LocalizationResourceManager.Current["Common_Error"];
                string alertCancel = LocalizationResourceManager.Current["Common_Okay"];
                await Application.Current.MainPage.DisplayAlert(alertTitle, ex.Message, alertCancel);
            }
        }

        /// <summary>
        /// Downloads one photo at a time for each conversation, with the recipient id cast to int.
        /// An empty result keeps the placeholder. A notification after each image lets rows update
        /// as their photos arrive. The base64 text is decoded inside the stream factory, so
        /// decoding happens when the image source opens the stream, not in this loop.
        /// </summary>
        public async void GetAllImages()
        {
            try
            {
                foreach (var conversation in ListOfMessages)
                {
                    string imageBase64 = await GetUserPhotoDataAccess.CallAPIToGetUserPhoto((int)conversation.RecipientId);
                    if (!string.IsNullOrEmpty(imageBase64))
                    {
                        conversation.AssignUserImage(ImageSource.FromStream(() => new System.IO.MemoryStream(Convert.FromBase64String(imageBase64))));
                        OnPropertyChanged("ListOfMessages");
                    }
                }
                OnPropertyChanged("ListOfMessages");
                // The list becomes the shared cache only when the whole loop has finished; an
                // exception on the way leaves the cache as it was.
                Global.CachedListOfConversations = ListOfMessages;
            }
            catch (Exception ex)
            {
                LoggerHelper.LogException(ex);
            }

        }
    }
}
