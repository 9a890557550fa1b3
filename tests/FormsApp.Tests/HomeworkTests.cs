/*
 * Checks homework scenarios for a signed-in student: submitting with a comment and a file, hiding
 * and unhiding an item, and exchanging messages with the teacher. Files to attach are written to
 * unique temp paths, and each bare path is sent as the command that follows the attach or upload
 * step. The Screen helper picks the n-th run of a command, so repeated commands can be checked one
 * by one; the other test classes use it too.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace FormsApp.Tests
{
    [Collection("Portal")]
    public class HomeworkTests
    {
        private readonly PortalFixture portal;

        public HomeworkTests(PortalFixture portal)
        {
            this.portal = portal;
        }

        /// <summary>
        /// Prefixes the shared PIN and sign-in commands.
        /// </summary>
        private static string[] SignedIn(params string[] commands)
        {
            return PortalFixture.SignIn.Concat(commands).ToArray();
        }

        /// <summary>The screen(s) that the n-th run of the command gave, up to the next command.</summary>
        internal static string Screen(string text, string command, int n = 1)
        {
            // Counts n matches of the whole command line, each search starting past the last, then
            // takes the text up to the next command. The trailing newline keeps "tap Submit" from
            // matching "tap Submitted"; with n = 2 the second "> tap Submit" line is used.
            int at = -1;
            for (int i = 0; i < n; i++)
            {
                at = text.IndexOf("> " + command + "\n", at + 1, StringComparison.Ordinal);
                Assert.True(at >= 0, "no '" + command + "' #" + n + " in:\n" + text);
            }
            int end = text.IndexOf("\n> ", at + 1, StringComparison.Ordinal);
            return end < 0 ? text.Substring(at) : text.Substring(at, end - at);
        }

        [Fact]
        public void SubmittedHomeworkWithCommentAndFileShowsUnderSubmitted()
        {
            // A unique temp file to attach; it is written first because its path is later sent as
            // a command.
            string file = Path.Combine(Path.GetTempPath(), "working-" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".txt");
            File.WriteAllText(file, "1) 3/4  2) 5/8");

            // The first Submit opens the form, the second, with no file yet, is refused, and the
            // third, after the comment and the file, succeeds.
            string text = portal.Run(SignedIn(
                "tap Homework", "tap Fractions worksheet", "tap Submit", "tap Submit", "tap OK",
                "tap Enter your comments", "type #1 All ten done", "tap Save", "tap Upload files", file,
                "tap Submit", "tap OK", "tap Submitted", "tap Fractions worksheet"));

            // Without a file the submission is refused.
            Assert.Contains("Please attach a file.", Screen(text, "tap Submit", 2));
            Assert.Contains("Your homework has been submitted.", Screen(text, "tap Submit", 3));
            Assert.Contains("Fractions worksheet", Screen(text, "tap Submitted"));
            // The second tap opens the submitted item's details, which must show the comment and
            // the file name.
            string details = Screen(text, "tap Fractions worksheet", 2);
            Assert.Contains("All ten done", details);
            Assert.Contains(Path.GetFileName(file), details);
        }

        [Fact]
        public void HiddenHomeworkIsUnhiddenAndHiddenAgain()
        {
            // "tap 1" opens the hidden list; Unhide removes the item from it, back shows it in the
            // main list, and "Hide #1" with Proceed hides it again.
            string text = portal.Run(SignedIn(
                "tap Homework", "tap 1", "tap Unhide", "back", "tap Hide #1", "tap Proceed"));

            Assert.Contains("Times tables practice", Screen(text, "tap 1"));
            Assert.DoesNotContain("Times tables practice", Screen(text, "tap Unhide"));
            Assert.Contains("Times tables practice", Screen(text, "back"));
            Assert.Contains("Do you want to hide this homework?", Screen(text, "tap Hide #1"));
            Assert.DoesNotContain("Times tables practice", Screen(text, "tap Proceed"));
        }

        [Fact]
        public void MessagesWithTheTeacherAreSentAndKept()
        {
            string reply = "Thank you " + Guid.NewGuid().ToString("N").Substring(0, 6);
            string notes = Path.Combine(Path.GetTempPath(), "notes-" + Guid.NewGuid().ToString("N").Substring(0, 6) + ".txt");
            File.WriteAllText(notes, "my notes");
            // A file with an .exe name is attached only to check the file-type refusal.
            string program = Path.Combine(Path.GetTempPath(), "tool-" + Guid.NewGuid().ToString("N").Substring(0, 6) + ".exe");
            File.WriteAllText(program, "MZ");

            string text = portal.Run(SignedIn(
                "tap Homework", "tap Submitted", "tap Send a message to Ms R. Patel",
                "type \"Type a message\" " + reply, "tap Send", "tap Attach", notes, "tap Attach", program, "tap OK",
                "back", "tap Send a message to Ms R. Patel"));

            Assert.Contains("Thanks, I will mark it this week.", Screen(text, "tap Send a message to Ms R. Patel"));
            Assert.Contains("This file type is not allowed.", Screen(text, program));
            // The refused attachment must not crash the app anywhere in the run.
            Assert.DoesNotContain("[crash]", text);
            // Read again from the server: the reply and the document were posted.
            string again = Screen(text, "tap Send a message to Ms R. Patel", 2);
            Assert.Contains(reply, again);
            Assert.Contains(Path.GetFileName(notes), again);
            Assert.DoesNotContain(Path.GetFileName(program), again);
        }
    }
}
