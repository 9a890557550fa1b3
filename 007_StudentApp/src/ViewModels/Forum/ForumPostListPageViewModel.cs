/*
 * Shows the posts of one forum thread, identified by the int Id, and lets the user add a post.
 * GetForumPostList (with the loader) and GetRefreshForumPostList (through RefreshCommand) fetch
 * the posts and set the visibility flags. When posts exist, both start GetAllImages without
 * awaiting it, so author photos are filled in after the list is shown. CallAddPostAPI sends a new
 * post, reloads the list and scrolls to its last item through PostList, which must be assigned
 * from outside for scrolling to happen.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Serilog;
using StudentApp.DataAccess;
using StudentApp.Helpers;
using StudentApp.Interfaces;
using StudentApp.Models;
using StudentApp.SupportingFiles;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace StudentApp.ViewModels.Forum
{
    [Preserve(AllMembers = true)]
    public class ForumPostListPageViewModel : BaseViewModel
    {
        /// <summary>
        /// True only while RefreshAction awaits GetRefreshForumPostList.
        /// </summary>
        private bool _IsRefreshing;
        public bool IsRefreshing
        {
            get { return _IsRefreshing; }
            set
            {
                SetProperty(ref _IsRefreshing, value);
            }
        }
        public ICommand RefreshCommand { get; set; }

        /// <summary>
        /// The setter raises PropertyChanged on every assignment, including when the value is
        /// unchanged. Clearing it after a post therefore always notifies.
        /// </summary>
        private string _newMessage = "";
        public string NewMessage
        {
            get { return _newMessage; }
            set
            {
                _newMessage = value;
                OnPropertyChanged("NewMessage");
            }
        }

        private bool _listViewIsVisible = true;
        public bool ListViewIsVisible
        {
            get { return _listViewIsVisible; }
            set { SetProperty(ref _listViewIsVisible, value); }
        }

        private bool _labelIsVisible = false;
        public bool LabelIsVisible
        {
            get { return _labelIsVisible; }
            set { SetProperty(ref _labelIsVisible, value); }
        }

        private string _labelMessage = LocalizationResourceManager.Current["Common_NoDataAvailable"];
        public string LabelMessage
        {
            get { return _labelMessage; }
            set { SetProperty(ref _labelMessage, value); }
        }

        /// <summary>
        /// Converted to a string on each posts request.
        /// </summary>
        private int _id;
        public int Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }

        private string _title;
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        private ObservableCollection<ForumPostDataModel> forumPostItems;
        public ObservableCollection<ForumPostDataModel> ForumPostItems
        {
            get { return forumPostItems; }
            set { SetProperty(ref forumPostItems, value); }
        }

        public ForumPostListPageViewModel()
        {
            RefreshCommand = new Command(RefreshAction);
        }

        /// <summary>
        /// The list control used only for scrolling. While it is null, ScrollListToBottom returns
        /// without doing anything.
        /// </summary>
        public ListView PostList { set; get; }

        public async Task GetForumPostList()
        {
            try
            {
                DependencyService.Get<ILoaderInterface>().Show("");
                await Global.GetToken();
                // The result is fetched into a local variable first, then assigned to the bound
                // property.
                var tempForumPostItems = await ForumDataAccess.CallAPIToGetForumPosts(Id.ToString());
                ForumPostItems = tempForumPostItems;
                if (ForumPostItems.Count == 0)
                {
                    LabelMessage = LocalizationResourceManager.Current["Common_NoDataAvailable"];
                    ListViewIsVisible = false;
                    LabelIsVisible = true;
                }
                else
                {
                    ListViewIsVisible = true;
                    LabelIsVisible = false;
                    // GetAllImages is async void, so this method hides the loader and returns
                    // while photos are still downloading.
                    GetAllImages();
                }
                DependencyService.Get<ILoaderInterface>().Hide();
            }
            catch (Exception ex)
            {
                LoggerHelper.LogException(ex);
                DependencyService.Get<ILoaderInterface>().Hide();
            }
        }

        public void ScrollListToBottom()
        {
            try
            {
                if (PostList is null) return;

                // LastOrDefault gives null for an empty ItemsSource. A null ItemsSource makes Cast
                // throw, and the catch logs it. With animation off, the list jumps straight to the
                // item and aligns it to the end.
                var LastOrDefaultItem = PostList.ItemsSource.Cast<object>().LastOrDefault();
                PostList.ScrollTo(LastOrDefaultItem, ScrollToPosition.End, false);
            }
            catch (Exception ex)
            {
                LoggerHelper.LogException(ex);
            }
        }

        public async void GetAllImages()
        {
            try
            {
                {
                    // Photos are fetched one post at a time. Each request runs through Task.Run
                    // and is awaited before the next starts. An exception stops the loop and
                    // leaves the remaining posts without photos.
                    foreach (var group in ForumPostItems)
                    {
                        var imageBase64 = await Task.Run(async () =>
                        {
                            var base64String = await GetUserPhotoDataAccess.CallAPIToGetUserPhoto(group.CreatedBy);
                            return base64String;
                        });

                        // An empty or null reply leaves the post's image unchanged. The stream
                        // factory decodes the captured base64 string into a new MemoryStream each
                        // time the image source is read. A malformed string therefore throws when
                        // the image loads, not here.
                        if (!string.IsNullOrEmpty(imageBase64))
                        {
                            group.AssignUserImage(ImageSource.FromStream(() => { return new MemoryStream(Convert.FromBase64String(imageBase64)); }));
                            // Raised for the same collection instance after each photo is
                            // assigned, and once more after the loop.
                            OnPropertyChanged("ForumPostItems");

                        }


                    }
                }
                OnPropertyChanged("ForumPostItems");
            }
            catch (Exception ex)
            {
                LoggerHelper.LogException(ex);
            }
        }

        /// <summary>
        /// dictDict and id are passed straight to the add-post call. A null or empty reply shows a
        /// "something went wrong" alert and keeps the current list. NewMessage is cleared on both
        /// paths unless an exception is thrown first.
        /// </summary>
        public async Task CallAddPostAPI(Dictionary<string, string> dictDict, string id)
        {
            try
            {
                DependencyService.Get<ILoaderInterface>().Show("");
                var result = await ForumDataAccess.CallAddForumPostAPI(dictDict, id);
                DependencyService.Get<ILoaderInterface>().Hide();
                if (string.IsNullOrEmpty(result))
                {
                    var error = LocalizationResourceManager.Current["Common_SomethingWentWrong"];
                    var welcomeMessage = LocalizationResourceManager.Current["Common_OK"];
                    await Application.Current.MainPage.DisplayAlert("", error, welcomeMessage);
                }
                else
                {
                    // Awaited so that ScrollListToBottom sees the reloaded items. The reload shows
                    // and hides its own loader.
                    await GetForumPostList();
                    ScrollListToBottom();
                }
                NewMessage = "";
            }
            catch (Exception ex)
            {
                LoggerHelper.LogException(ex);
                DependencyService.Get<ILoaderInterface>().Hide();
            }
        }

        /// <summary>
        /// This is async void for Command. The refresh method catches its own errors, so
        /// IsRefreshing always returns to false.
        /// </summary>
        public async void RefreshAction()
        {
            IsRefreshing = true;
            await GetRefreshForumPostList();
            IsRefreshing = false;
        }

        public async Task GetRefreshForumPostList()
        {
            try
            {
                await Global.GetToken();
                // Same flow as GetForumPostList, including the background photo load, but without
                // the loader overlay.
                var tempForumPostItems = await ForumDataAccess.CallAPIToGetForumPosts(Id.ToString());
                ForumPostItems = tempForumPostItems;
                if (ForumPostItems.Count == 0)
                {
                    LabelMessage = LocalizationResourceManager.Current["Common_NoDataAvailable"];
                    ListViewIsVisible = false;
                    LabelIsVisible = true;
                }
                else
                {
                    ListViewIsVisible = true;
                    LabelIsVisible = false;
                    GetAllImages();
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
