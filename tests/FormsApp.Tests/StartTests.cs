/*
 * Runs the portal with no commands and checks that the update page appears in the transcript
 * before the first PIN page.
 */
using Xunit;

namespace FormsApp.Tests
{
    [Collection("Portal")]
    public class StartTests
    {
        private readonly PortalFixture portal;

        public StartTests(PortalFixture portal)
        {
            this.portal = portal;
        }

        [Fact]
        public void AppShowsTheSplashThenThePinPage()
        {
            string text = portal.Run();

            int splash = text.IndexOf("== AppUpdatePage ==");
            Assert.True(splash >= 0, text);
            Assert.True(text.IndexOf("== FirstPinPage ==") > splash, text);
        }
    }
}
