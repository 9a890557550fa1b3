/*
 * Checks the community screens of a signed-in student: forum posts and refusals, the events list,
 * a news item clearing the dashboard badge, bookmarks being added, opened, shared, deleted and
 * validated, and recent-activity rows opening their pages. Each test scripts commands through the
 * shared fixture and then inspects the screen that followed a given command. Expected dates come
 * from the fixture's Day, so they track the server's shifted seed data.
 */
using System;
using System.Linq;
using Xunit;

namespace FormsApp.Tests
{
    /// <summary>
    /// Forum, events, news, bookmarks and recent activity.
    /// </summary>
    [Collection("Portal")]
    public class CommunityTests
    {
        private readonly PortalFixture portal;

        public CommunityTests(PortalFixture portal)
        {
            this.portal = portal;
        }

        private string RunSignedIn(params string[] commands)
        {
            return portal.Run(PortalFixture.SignIn.Concat(commands).ToArray());
        }

        private static string Screen(string text, string command)
        {
            // Uses the Messages helper, which takes the last occurrence, so a repeated command
            // such as "> tap Add" yields the screen of its final run.
            return MessagesTests.Screen(text, command);
        }

        [Fact]
        public void ForumPostIsAddedToTheTopic()
        {
            // A random suffix makes the post unique on the shared server, so the check cannot
            // match a post left by an earlier test.
            string post = "Try Holes " + Guid.NewGuid().ToString("N").Substring(0, 6);

            string text = RunSignedIn("tap Forum", "tap Book club picks", "type #1 " + post);

            Assert.Contains("Alice Green\n  " + post, Screen(text, "> type #1 " + post));
        }

        [Fact]
        public void ForumRefusesAnEmptyPostAndAPostToALockedTopic()
        {
            // The empty send is refused locally, while the post to the locked topic is refused
            // with a server error.
            string text = RunSignedIn("tap Forum", "tap Science fair ideas (closed)", "tap message_send_arrow.png", "tap OK", "type #1 One more idea");

            Assert.Contains("Please enter some text.", Screen(text, "> tap message_send_arrow.png"));
            Assert.Contains("Something went wrong.", Screen(text, "> type #1 One more idea"));
        }

        [Fact]
        public void EventsListShowsUpcomingEventsWithTheirTimes()
        {
            string text = RunSignedIn("tap Events");

            // Day adds the server's date shift to the seed date, so the expected date matches what
            // the server serves.
            Assert.Contains("Year 9 options evening\n  " + PortalFixture.Day(2027, 1, 14) + " | 18:30", Screen(text, "> tap Events"));
        }

        [Fact]
        public void OpeningNewsShowsTheItemAndClearsTheBadge()
        {
            // Signs in as another seeded student whose dashboard shows unread news, spelling the
            // steps out instead of using the shared prefix.
            string text = portal.Run(
                "type #1 12345", "type #1 12345", "tap Username and password",
                "type \"School ID\" 100100", "type Username ben.hall", "type Password banana456", "tap Continue",
                "tap News", "tap Winter concert", "tap Close", "tap Dashboard");

            Assert.Contains("News (2)", Screen(text, "> tap Continue"));
            Assert.Contains("Winter concert\n  " + PortalFixture.Day(2026, 12, 8), Screen(text, "> tap News"));
            Assert.Contains("The winter concert is on 17 December", Screen(text, "> tap Winter concert"));
            string dashboard = Screen(text, "> tap Dashboard");
            // After the item is read, the tile shows its plain label with no count.
            Assert.Contains(" News Bookmark", dashboard);
            Assert.DoesNotContain("News (", dashboard);
        }

        [Fact]
        public void BookmarkIsAddedOpenedSharedAndDeleted()
        {
            string title = "Portal " + Guid.NewGuid().ToString("N").Substring(0, 6);
            // The link points at the in-process server through the URL the fixture set, so it is a
            // valid URL.
            string url = Environment.GetEnvironmentVariable("VLE_SERVER_URL") + "proxy/baseurl/vle/100100";

            string text = RunSignedIn(
                "tap Bookmark", "tap Add", "type Title " + title, "type Link " + url, "type Comments Our portal", "tap Add", "tap OK",
                "tap " + title, "tap export.png", "tap Whitecross.png", "tap three_dots.png #2", "tap Delete", "tap Yes");

            // The form is opened by the first Add and saved by the second; the last one gives the
            // confirmation.
            Assert.Contains("Bookmark saved.", Screen(text, "> tap Add"));
            Assert.Contains(title + "\n  " + url, Screen(text, "> tap OK"));
            Assert.Contains("web page: " + url, Screen(text, "> tap " + title));
            Assert.Contains("would share \"" + title + "\": " + url, Screen(text, "> tap export.png"));
            Assert.Contains("Do you want to delete this bookmark?", Screen(text, "> tap Delete"));
            // After the delete, the seeded bookmark remains while the new one is gone.
            string after = Screen(text, "> tap Yes");
            Assert.Contains("Times tables game", after);
            Assert.DoesNotContain(title, after);
        }

        [Fact]
        public void BookmarkFormChecksTitleAndLinkAndAnUnreachableLinkIsReported()
        {
            // An empty form is submitted first, then a malformed link, and finally a school link
            // that cannot be opened.
            string text = RunSignedIn(
                "tap Bookmark", "tap Add", "tap Add", "tap OK", "type Title Broken", "type Link not-a-link", "tap Add #1", "tap OK",
                "tap back.png", "tap School", "tap School website");

            Assert.Contains("Please enter a title.", Screen(text, "> tap Add"));
            Assert.Contains("The link is not a valid URL.", Screen(text, "> tap Add #1"));
            Assert.Contains("This link cannot be opened", Screen(text, "> tap School website"));
        }

        [Fact]
        public void RecentActivityRowsOpenTheirPages()
        {
            string text = RunSignedIn("tap RecentActivity", "tap Ben Hall posted in Book club picks", "back", "tap New homework: Fractions worksheet");

            Assert.Contains("== ForumListPage ==", Screen(text, "> tap Ben Hall posted in Book club picks"));
            Assert.Contains("tabs: Dashboard [Homework", Screen(text, "> tap New homework: Fractions worksheet"));
        }
    }
}
