/*
 * Drives the app through the host with scripted tap and type commands and checks the screen text
 * it returns. The scenarios cover the PIN at first start and after a restart, the minimum-version
 * gate, sign-in checks and failures, magic links, a forgotten PIN, the dashboard, several accounts
 * with their device registration, school information, and changes to the password, email, PIN and
 * language. Most command lists start with the shared PIN or sign-in prefixes. Run starts a fresh
 * phone, while Restart keeps the last phone's PIN, accounts and settings. InOrder checks fragments
 * in sequence, and ServerLog captures what the in-process server printed while a run went on.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace FormsApp.Tests
{
    /// <summary>Start, PIN, sign-in and accounts, with the device registration that follows them, through the host, as a student uses them.</summary>
    [Collection("Portal")]
    public class AccountTests
    {
        /// <summary>
        /// Both entries type the same PIN: the first sets it and the second confirms it, so a fresh
        /// phone reaches the sign-in choices.
        /// </summary>
        private static readonly string[] PinSet = { "type #1 12345", "type #1 12345" };

        /// <summary>
        /// Adds a second seeded account while one is signed in, ending on the account list that
        /// shows both, which the switch and delete steps after it rely on.
        /// </summary>
        private static readonly string[] AddBen =
        {
            "tap Account", "tap Switch account", "tap add_account.png", "tap Username and password",
            "type \"School ID\" 100100", "type Username ben.hall", "type Password banana456", "tap Add"
        };

        /// <summary>
        /// The fixture is shared by every class in the Portal collection, so tests run one at a
        /// time against one server whose data persists from test to test.
        /// </summary>
        private readonly PortalFixture portal;

        public AccountTests(PortalFixture portal)
        {
            this.portal = portal;
        }

        [Fact]
        public void PinIsSetAndConfirmedThenAskedForAtTheNextStart()
        {
            // The second PIN differs, so the mismatch message shows, and after OK, retyping the
            // first PIN completes setup.
            string text = portal.Run("type #1 12345", "type #1 54321", "tap OK", "type #1 12345");

            InOrder(text, "== FirstPinPage ==", "Enter your PIN again", "The PIN you entered does not match.", "== DisplayLoginsPage ==", "[ Username and password ]");

            // Restart reuses the phone from the run above, so its PIN is now asked for: a wrong
            // one is refused before the right one opens the sign-in choices.
            text = portal.Restart("type #1 11111", "tap OK", "type #1 12345");

            InOrder(text, "Enter your PIN", "> type #1 11111", "Please enter the correct PIN.", "> type #1 12345", "== DisplayLoginsPage ==");
        }

        [Fact]
        public void OutdatedAppStaysOnTheSplashAndIsSentToTheStore()
        {
            // The minimum version lives in the server's shared data, so it is saved here and put
            // back in finally; otherwise every later test would stay on the update page.
            string minimum = VleServer.Store.Str(VleServer.Store.Data, "StudentAppMinimumVersion");
            VleServer.Store.Data["StudentAppMinimumVersion"] = "9.0";
            string text;
            try
            {
                text = portal.Run("tap OK");
            }
            finally
            {
                VleServer.Store.Data["StudentAppMinimumVersion"] = minimum;
            }

            // The update page comes back after OK and the PIN page never appears, so the app
            // cannot get past the version gate.
            InOrder(text, "== AppUpdatePage ==", "Please update the app to the latest version to continue.", "> tap OK", "== AppUpdatePage ==");
            Assert.DoesNotContain("== FirstPinPage ==", text);
        }

        [Fact]
        public void SignInChecksTheFieldsThenLandsOnTheDashboard()
        {
            // Each field is checked in turn: an empty school ID, one with a space, then a missing
            // username and a missing password, each alert dismissed with OK before the next field
            // is filled.
            string text = portal.Run(PinSet.Concat(new[]
            {
                "tap Username and password", "tap Continue", "tap OK", "type \"School ID\" 100 100", "tap Continue", "tap OK",
                "type \"School ID\" 100100", "tap Continue", "tap OK", "type Username alice.green", "tap Continue", "tap OK",
                "type Password apple123", "tap Continue"
            }).ToArray());

            InOrder(text, "Please enter the school ID.", "Please enter a value without spaces.", "Please enter your username.",
                "Please enter your password.", "== LandingPage ==", "Alice Green", "Northfield Academy");
        }

        [Fact]
        public void WrongPasswordShowsAnErrorAndStaysOnTheSignInPage()
        {
            // The password differs from the seeded one in its last character, so only the password
            // check fails.
            string text = portal.Run(PinSet.Concat(new[]
            {
                "tap Username and password", "type \"School ID\" 100100", "type Username alice.green", "type Password apple124",
                "tap Continue", "tap OK"
            }).ToArray());

            InOrder(text, "> tap Continue", "Something went wrong. Please try again.", "> tap OK", "== LoginPage ==");
            Assert.DoesNotContain("== LandingPage ==", text);
        }

        [Fact]
        public void FailedBaseUrlLookupSignsNobodyInAndFindsNoMagicLinkAccount()
        {
            string text = portal.Run(PinSet.Concat(new[]
            {
                "tap Username and password", "type \"School ID\" 999999", "type Username alice.green", "type Password apple123",
                "tap Continue", "back", "tap Magic link", "type \"School ID\" 999999", "type Email alice.green@northfield.example",
                "tap Continue"
            }).ToArray());

            InOrder(text, "> tap Continue", "== LoginPage ==", "> back", "== MagicLinkLogin ==", "> tap Continue",
                "== Alert: Error ==", "No account was found for this email address.");
            Assert.DoesNotContain("== LandingPage ==", text);
        }

        [Fact]
        public void MagicLinkIsSentAndOpeningItAddsTheAccountOrSignsIn()
        {
            // The link only appears in the server's console output, so the sending run happens
            // inside ServerLog.
            string log = ServerLog(() =>
            {
                // An account is signed in first, so opening the link later has an existing account
                // to add the new one beside.
                string sent = portal.Run(SignIn("ben.hall", "banana456").Concat(new[]
                {
                    "tap Account", "tap Switch account", "tap add_account.png", "tap Magic link", "type \"School ID\" 100100",
                    "type Email alice.green@northfield.example", "tap Continue"
                }).ToArray());
                InOrder(sent, "> tap Continue", "A magic link has been sent to your email address.");
            });
            // Takes the first MagicLink URL in the log; if none was printed, the assertion shows
            // the whole log.
            string link = Regex.Match(log, @"http://\S+/MagicLink\?link=\S+").Value;
            Assert.False(string.IsNullOrEmpty(link), log);

            // On the restarted phone, which keeps its PIN and account, opening the link and
            // entering the PIN adds the linked account, so the switch page lists both.
            string text = portal.Restart("link " + link, "type #1 12345");

            InOrder(text, "== SwitchAccountPage ==", "ben.hall", "alice.green");

            // On a fresh phone with no account, the link comes before the PIN setup, and once the
            // PIN is set the linked user lands on the dashboard.
            text = portal.Run(new[] { "link " + link }.Concat(PinSet).ToArray());

            InOrder(text, "== LandingPage ==", "Alice Green");
        }

        [Fact]
        public void ForgotPinClearsTheAppAndSetsUpANewPin()
        {
            // Only prepares a phone with a PIN and a signed-in account for the Restart below.
            portal.Run(PortalFixture.SignIn);

            string text = portal.Restart("tap Forgot PIN?", "tap Reset", "tap Yes", "type #1 22222", "type #1 22222");

            InOrder(text, "> tap Reset", "Your accounts and PIN will be removed", "> type #1 22222", "Enter your PIN again",
                "> type #1 22222", "== DisplayLoginsPage ==");
            // Only the text after the final confirmation is searched, so no dashboard may follow
            // the wipe.
            Assert.DoesNotContain("== LandingPage ==", text.Substring(text.IndexOf("> tap Yes")));
        }

        [Fact]
        public void DashboardRefreshesAndItsTilesOpenTheirPages()
        {
            // Back from the exams page must return to the dashboard.
            string text = portal.Run(PortalFixture.SignIn.Concat(new[] { "tap refresh.png", "tap Exams", "back" }).ToArray());

            InOrder(text, "> tap refresh.png", "== LandingPage ==", "Alice Green", "Attendance", "Timetable", "> tap Exams",
                "== ExamsPage ==", "> back", "== LandingPage ==");
        }

        [Fact]
        public void AccountsAreAddedSwitchedAndDeletedAndTheDeviceFollows()
        {
            // Assigned inside the lambda, because ServerLog takes an Action and returns only the
            // log.
            string text = null;
            // After switching to the added account, delete_grey.png removes the account not in
            // use, and delete_white.png then removes the one in use, the last account.
            string log = ServerLog(() => text = portal.Run(PortalFixture.SignIn.Concat(AddBen).Concat(new[]
            {
                "tap ben.hall", "tap Yes", "tap Account", "tap Switch account", "tap delete_grey.png", "tap Yes",
                "tap delete_white.png", "tap Yes"
            }).ToArray()));

            InOrder(text, "> tap Add", "== SwitchAccountPage ==", "alice.green", "ben.hall", "> tap ben.hall",
                "Do you want to switch to this account?", "> tap Yes", "== LandingPage ==", "Ben Hall");
            // Cuts out the screens between the two deletes, so the checks below see only the first
            // delete's result.
            string afterFirstDelete = Between(text, "> tap delete_grey.png", "> tap delete_white.png");
            InOrder(afterFirstDelete, "> tap Yes", "== SwitchAccountPage ==", "ben.hall");
            // The removed account's name may still show before the confirmation but must be gone
            // after it.
            Assert.DoesNotContain("alice.green", afterFirstDelete.Substring(afterFirstDelete.IndexOf("> tap Yes")));
            InOrder(text, "> tap delete_white.png", "Do you want to delete this account from the app?", "> tap Yes",
                "== DisplayLoginsPage ==");

            // Every sign-in or switch registers the device for that user and reports activity, and
            // a switch deregisters the previous registration first.
            InOrder(log, "Device registered: ", "\"UserID\":\"5001\"", "User activity: ", "\"LoginName\":\"alice.green\"",
                "Device deregistered: ", "Device registered: ", "\"UserID\":\"5002\"", "User activity: ", "\"LoginName\":\"ben.hall\"");

            // Deleting the account in use while another stays switches to that one.
            log = ServerLog(() => text = portal.Run(PortalFixture.SignIn.Concat(AddBen).Concat(new[] { "tap delete_white.png", "tap Yes" }).ToArray()));
            InOrder(text, "> tap delete_white.png", "> tap Yes", "== LandingPage ==", "Ben Hall");
            // Deleting the account in use deregisters the device and registers it again for the
            // remaining account.
            InOrder(log, "Device deregistered: ", "Device registered: ", "\"UserID\":\"5002\"");
        }

        [Fact]
        public void SchoolInformationShowsTheSchoolAndCopiesItsEmail()
        {
            string text = portal.Run(PortalFixture.SignIn.Concat(new[]
            {
                "tap Account", "tap School information", "tap office@northfield.example", "tap OK", "tap 01632 960100"
            }).ToArray());

            // Tapping the phone number hands the phone a tel: URI with its spaces removed.
            InOrder(text, "== SchoolnformationPage (modal) ==", "Northfield Academy", "12 School Lane", "office@northfield.example",
                "01632 960100", "> tap office@northfield.example", "Email address copied.",
                "> tap 01632 960100", "tel:01632960100");
        }

        [Fact]
        public void ChangePasswordRefusesAWrongCurrentPasswordThenChangesIt()
        {
            // Templates for Fill: {0} is the current password and {1} the new one, typed into both
            // new-password fields.
            string[] change =
            {
                "tap Account", "tap Change password", "type \"Current password\" {0}", "type \"New password\" {1}",
                "type \"Confirm new password\" {1}", "tap Save", "tap OK"
            };

            // The first Fill gives a wrong current password, so the form stays open after OK; only
            // the current field is retyped, and Save succeeds with the new password already
            // entered.
            string text = portal.Run(SignIn("ben.hall", "banana456").Concat(Fill(change, "banana457", "cherry789"))
                .Concat(new[] { "type \"Current password\" banana456", "tap Save", "tap OK" }).ToArray());

            InOrder(text, "== LandingPage ==", "Ben Hall", "== Change password (modal) ==", "> tap Save", "The current password is not valid.",
                "> tap Save", "Your password has been updated.", "> tap OK", "== AccountPage ==");

            // The new password signs in; then the seeded one is put back for the other tests.
            text = portal.Run(SignIn("ben.hall", "cherry789").Concat(Fill(change, "cherry789", "banana456")).ToArray());

            InOrder(text, "== LandingPage ==", "Ben Hall", "> tap Save", "Your password has been updated.");
        }

        [Fact]
        public void EmailLanguageAndPinAreChangedAndKept()
        {
            // After saving, reopening the email dialog shows the new address filled in. Change PIN
            // asks for the current PIN and then the new one twice. Confirming Welsh returns to the
            // first-PIN page in that language.
            string text = portal.Run(SignIn("ben.hall", "banana456").Concat(new[]
            {
                "tap Account", "tap Change email address", "type \"Enter your email address\" ben.hall@northfield.test", "tap Save",
                "tap OK", "tap Change email address", "back",
                "tap Change PIN", "type #1 12345", "type #1 24680", "type #1 24680",
                "tap Change language", "tap Cymraeg", "tap Yes"
            }).ToArray());

            InOrder(text, "> tap Save", "Your email address has been updated.", "> tap Change email address",
                "entry [Enter your email address]: ben.hall@northfield.test", "> tap Change PIN", "Enter your current PIN",
                "> type #1 12345", "Enter PIN", "Enter your PIN again", "== AccountPage ==", "> tap Yes", "== FirstPinPage ==", "Rhowch eich PIN");

            // Restart clears the thread culture, yet the app still starts in Welsh, so the
            // language was stored; the old PIN is refused and the new one opens the dashboard.
            text = portal.Restart("type #1 12345", "tap Iawn", "type #1 24680", "tap Cyfrif", "tap Newid iaith");

            InOrder(text, "Rhowch y PIN cywir.", "> type #1 24680", "== LandingPage ==", "> tap Newid iaith",
                "image: language_selected  (tap)\nCymraeg");
        }

        /// <summary>
        /// Sets the PIN 12345 on a fresh phone and signs in to school 100100 with the given user
        /// and password.
        /// </summary>
        private static string[] SignIn(string user, string password)
        {
            return PinSet.Concat(new[]
            {
                "tap Username and password", "type \"School ID\" 100100", "type Username " + user, "type Password " + password, "tap Continue"
            }).ToArray();
        }

        /// <summary>
        /// Formats every command with the same values; commands without placeholders pass through
        /// unchanged.
        /// </summary>
        private static string[] Fill(string[] commands, params object[] values)
        {
            return commands.Select(c => string.Format(c, values)).ToArray();
        }

        /// <summary>Asserts that the parts appear in the text in this order.</summary>
        private static void InOrder(string text, params string[] parts)
        {
            // Each search starts just past the previous match, so the parts must appear in order
            // without overlapping. For parts "a", "b" in "b a b", "a" is found at 2 and "b" then
            // at 4.
            int at = 0;
            foreach (string part in parts)
            {
                int found = text.IndexOf(part, at, StringComparison.Ordinal);
                Assert.True(found >= 0, "'" + part + "' not found in order in:\n" + text);
                at = found + part.Length;
            }
        }

        private static string Between(string text, string from, string to)
        {
            // Returns the text from the first "from" up to the first "to" after it, including
            // "from"; a missing marker gives -1 and makes IndexOf or Substring throw.
            int start = text.IndexOf(from, StringComparison.Ordinal);
            return text.Substring(start, text.IndexOf(to, start, StringComparison.Ordinal) - start);
        }

        /// <summary>What the in-process portal stand-in printed (its log) while the action ran.</summary>
        private static string ServerLog(Action action)
        {
            // Console.Out is process-wide, so the earlier writer is restored in finally even if
            // the action throws; the synchronized wrapper lets the server threads write while the
            // host thread runs.
            TextWriter previous = Console.Out;
            var log = new StringWriter();
            Console.SetOut(TextWriter.Synchronized(log));
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(previous);
            }
            return log.ToString();
        }
    }
}
