/*
 * Checks club enrolment flows: it signs in, scripts club commands and inspects the screen that
 * followed a command, using the Screen helper from SchoolRecordTests. Enrolling moves a club from
 * the available list to the enrolled list. A full club offers its attachment and a waiting list
 * that then shows the club. A full club without a waiting list refuses enrolment.
 */
using System.Linq;
using Xunit;

namespace FormsApp.Tests
{
    /// <summary>
    /// Clubs: the enrolled, available and waiting lists, details, attachment, enrolment and the
    /// waiting list, as alice.green.
    /// </summary>
    [Collection("Portal")]
    public class ClubTests
    {
        private readonly PortalFixture portal;

        public ClubTests(PortalFixture portal)
        {
            this.portal = portal;
        }

        /// <summary>
        /// Adds the shared PIN and sign-in prefix, so every scenario starts on the dashboard of a
        /// fresh phone.
        /// </summary>
        private string RunSignedIn(params string[] commands)
        {
            return portal.Run(PortalFixture.SignIn.Concat(commands).ToArray());
        }

        private static string Screen(string text, string command)
        {
            return SchoolRecordTests.Screen(text, command);
        }

        [Fact]
        public void EnrolMovesTheClubFromAvailableToEnrolled()
        {
            string text = RunSignedIn("tap Clubs", "tap Available", "tap Chess club", "tap Enrol now", "tap Enrolled");

            // The club has one space before enrolling, and after Enrol now the available list no
            // longer names it.
            Assert.Contains("Spaces available\n1", Screen(text, "tap Chess club"));
            Assert.DoesNotContain("Chess club", Screen(text, "tap Enrol now"));
            Assert.Contains("• Chess club", Screen(text, "tap Enrolled"));
        }

        [Fact]
        public void FullClubOffersTheWaitingList()
        {
            string text = RunSignedIn("tap Clubs", "tap Available", "tap Museum trip", "tap trip-letter.txt", "tap Add to waiting list", "tap Waiting list");

            string details = Screen(text, "tap Museum trip");
            Assert.Contains("Spaces available\nFull", details);
            Assert.Contains("[ Add to waiting list ]", details);
            Assert.Contains("trip-letter.txt in the viewer", Screen(text, "tap trip-letter.txt"));
            // Once the club is on the waiting list it drops out of the available list.
            Assert.DoesNotContain("Museum trip", Screen(text, "tap Add to waiting list"));
            Assert.Contains("• Museum trip", Screen(text, "tap Waiting list"));
        }

        [Fact]
        public void FullClubWithoutAWaitingListRefusesEnrolment()
        {
            string text = RunSignedIn("tap Clubs", "tap Available", "tap Robotics club", "tap Enrol now");

            // Without a waiting list, enrolling in a full club only produces the refusal message.
            Assert.Contains("This club is already full.", Screen(text, "tap Enrol now"));
        }
    }
}
