using Xunit;

namespace MauiHost.Tests
{
    [Collection("SchoolSite")]
    public class StartTests
    {
        private readonly SchoolSiteFixture site;

        public StartTests(SchoolSiteFixture site)
        {
            this.site = site;
        }

        /// <summary>
        /// The MAUI app starts as the phone starts it (MauiProgram.CreateMauiApp, then the window of
        /// its App) and shows AppShell's first page, the sign-in page with its two entries.
        /// </summary>
        [Fact]
        public void AppStartsOnTheSignInPage()
        {
            string text = site.Run("show");
            Assert.Contains("== ورود به سامانه ==", text);
            Assert.Contains("entry [نام کاربری]:", text);
            Assert.Contains("entry [رمز ورود]:", text);
            Assert.Contains("button: [ورود]", text);
        }
    }
}
