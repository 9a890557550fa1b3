/*
 * Builds the signed-in tab bar and stores each tab in Global.page1 to page5, so that this page and
 * other code can compare against and retitle the same NavigationPage objects. The tab titles come
 * from localized text plus the homework and news badge counts. These are read from SettingsHelper
 * at construction and updated whenever the view model raises a change for either count. Choosing a
 * tab whose section SettingsHelper reports as disabled pops an alert, but the switch to that tab
 * still happens.
 */
using System;
using System.ComponentModel;
using StudentApp.Helpers;
using StudentApp.SupportingFiles;
using StudentApp.ViewModels;
using StudentApp.Views.Bookmark;
using StudentApp.Views.Homework;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;

namespace StudentApp.Views
{
    /// <summary>
    /// The root page after sign-in: five tabs, each a NavigationPage, in the order the callers
    /// index them: 0 dashboard, 1 homework, 2 news, 3 bookmarks, 4 account. The homework, news and
    /// bookmark tabs are always present; their pages hide their content while the school has the
    /// section switched off, and this page says so when such a tab is chosen.
    /// </summary>
    public class NavPage : TabbedPage
    {
        public NavPageViewModel ViewModel { get; set; }

        public NavPage()
        {
            ViewModel = new NavPageViewModel();
            BindingContext = ViewModel;

            // The Global.page fields are overwritten each time a NavPage is built. Title updates
            // and tab comparisons therefore always act on the most recently built page's tabs.
            Global.page1 = CreateTab(new LandingPage(), "dashboard.png");
            Global.page2 = CreateTab(new HomeworkList(false), "homework.png");
            Global.page3 = CreateTab(new NewsListPage(false), "newsdash.png");
            Global.page4 = CreateTab(new BookmarkPage(), "bookmark.png");
            Global.page5 = CreateTab(new AccountPage(), "ProfileGrey.png");

            // The order the tabs are added fixes their index: 0 dashboard, 1 homework, 2 news, 3
            // bookmarks, 4 account.
            Children.Add(Global.page1);
            Children.Add(Global.page2);
            Children.Add(Global.page3);
            Children.Add(Global.page4);
            Children.Add(Global.page5);

            // The handler is attached before the badge counts are assigned, so any change those
            // assignments raise retitles the tabs. UpdateTabTitles is also called directly so the
            // titles are set even if no change is raised.
            ViewModel.PropertyChanged += ViewModel_PropertyChanged;
            ViewModel.HomeworkBadgeCount = SettingsHelper.HomeworkBadgeCount;
            ViewModel.BadgeCount = SettingsHelper.NewsBadgeCount;
            UpdateTabTitles();
        }

        /// <summary>
        /// Each root page is wrapped in its own NavigationPage, giving every tab a separate
        /// navigation stack. The icon goes on the wrapper because the wrapper is the tabbed page's
        /// child.
        /// </summary>
        private static NavigationPage CreateTab(Page root, string icon)
        {
            return new NavigationPage(root)
            {
                IconImageSource = icon
            };
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the two badge counts affect titles; other view model properties are ignored
            // here.
            if (e.PropertyName == nameof(NavPageViewModel.BadgeCount) || e.PropertyName == nameof(NavPageViewModel.HomeworkBadgeCount))
            {
                UpdateTabTitles();
            }
        }

        /// <summary>
        /// The badge counts show after the homework and news tab titles, e.g. "Homework (2)"; an
        /// empty count shows no badge.
        /// </summary>
        private void UpdateTabTitles()
        {
            Global.page1.Title = LocalizationResourceManager.Current["Common_Dashboard"];
            Global.page2.Title = WithBadge(LocalizationResourceManager.Current["Common_Homework"], ViewModel.HomeworkBadgeCount);
            Global.page3.Title = WithBadge(LocalizationResourceManager.Current["Common_News"], ViewModel.BadgeCount);
            Global.page4.Title = LocalizationResourceManager.Current["Common_Bookmark"];
            Global.page5.Title = LocalizationResourceManager.Current["Common_Account"];
        }

        private static string WithBadge(string title, string count)
        {
            // Example: ("News", "5") gives "News (5)"; null or "" gives just "News". A count of
            // "0" is still shown, as "News (0)".
            return string.IsNullOrEmpty(count) ? title : title + " (" + count + ")";
        }

        protected override void OnCurrentPageChanged()
        {
            base.OnCurrentPageChanged();
            try
            {
                string messageKey = null;
                // Tabs are compared by reference against the Global fields, and only the first
                // matching disabled section sets a message.
                if (CurrentPage == Global.page2 && !SettingsHelper.IsHomeworkEnabled)
                {
                    messageKey = "NavPage_HomeworkSectionNotEnabled";
                }
                else if (CurrentPage == Global.page3 && !SettingsHelper.IsNewsEnabled)
                {
                    messageKey = "NavPage_NewsSectionNotEnabled";
                }
                else if (CurrentPage == Global.page4 && !SettingsHelper.IsBookmarkEnabled)
                {
                    messageKey = "NavPage_BookmarkSectionNotEnabled";
                }

                if (messageKey != null)
                {
                    var message = LocalizationResourceManager.Current[messageKey];
                    var ok = LocalizationResourceManager.Current["Common_OK"];
                    // The alert is posted to the main thread, so it appears after the tab switch
                    // rather than blocking it.
                    Device.BeginInvokeOnMainThread(async () => await DisplayAlert("", message, ok));
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged, so a tab change never throws out of this override.
                LoggerHelper.LogException(ex);
            }
        }
    }
}
