using System;
using System.IO;
using MauiHost;
using Xunit;

namespace MauiHost.Tests
{
    public class StartTests
    {
        /// <summary>
        /// The MAUI app starts as the phone starts it (MauiProgram.CreateMauiApp, then the window of
        /// its App) and shows AppShell's first page, the sign-in page with its two entries.
        /// </summary>
        [Fact]
        public void AppStartsOnTheSignInPage()
        {
            string data = Path.Combine(Path.GetTempPath(), "MauiHost.Tests", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("MAUIHOST_DATA", data);
            var output = new StringWriter();

            var session = MauiHostSession.Start(MauiHost.Program.CreateApp, output);
            session.Run(new StringReader("show\nquit\n"), output);

            string text = output.ToString();
            Assert.Contains("== ورود به سامانه ==", text);
            Assert.Contains("entry [نام کاربری]:", text);
            Assert.Contains("entry [رمز ورود]:", text);
            Assert.Contains("button: [ورود]", text);
        }
    }
}
