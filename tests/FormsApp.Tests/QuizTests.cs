/*
 * Runs two quiz flows in the portal app after sign-in and checks the screens recorded in the run's
 * transcript. SignedIn puts the fixture's sign-in commands in front of each test's own commands,
 * so every run starts signed in. One test answers each question type to the end and checks the
 * submission, the score and the review. The other leaves a quiz part way through and checks the
 * attempt count and hiding and unhiding.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static FormsApp.Tests.HomeworkTests;

namespace FormsApp.Tests
{
    /// <summary>
    /// Every class in the "Portal" collection gets the same PortalFixture instance, and xUnit runs
    /// the tests of one collection one after another.
    /// </summary>
    [Collection("Portal")]
    public class QuizTests
    {
        private readonly PortalFixture portal;

        public QuizTests(PortalFixture portal)
        {
            this.portal = portal;
        }

        /// <summary>
        /// The sign-in commands come first, so the app is signed in before any of the test's own
        /// commands run.
        /// </summary>
        private static string[] SignedIn(params string[] commands)
        {
            return PortalFixture.SignIn.Concat(commands).ToArray();
        }

        [Fact]
        public void QuizTakenToTheEndIsMarkedAndShowsItsResult()
        {
            // One of each question type: single answer, blanks, multiple answer, free text.
            string text = portal.Run(SignedIn(
                "tap Homework", "tap Fractions check", "tap Start quiz",
                "tap 5", "tap Next", "type #1 2/4", "type #2 3/7", "tap Next", "tap 4/8", "tap 5/10", "tap Next",
                "type \"Type your answers\" denominator", "tap Next", "tap Submit answers", "tap OK",
                "tap Marked", "tap Fractions check", "tap View my answers", "tap Next"));

            // Counting "tap Next" in the commands above, the fourth one follows the free-text
            // answer, which is the last question, so it should reach the end message.
            Assert.Contains("You have reached the end of the quiz.", Screen(text, "tap Next", 4));
            Assert.Contains("Quiz Submitted Successfully", Screen(text, "tap Submit answers"));
            // 1 + 1 of the 2 blanks + 2 + 2.
            Assert.Matches(new Regex(@"Attempt\n1 of 2\n.*\nYour score\n6\n", RegexOptions.Singleline), Screen(text, "tap Fractions check", 2));
            Assert.Contains("Correct answer", Screen(text, "tap View my answers"));
            // The fifth "tap Next" is the first one in the review, so it moves to the blanks
            // question, where only one of the two blanks scored.
            Assert.Contains("Incorrect answer", Screen(text, "tap Next", 5));
        }

        [Fact]
        public void LeavingAQuizRecordsTheAttemptAndTheQuizCanBeHidden()
        {
            string text = portal.Run(SignedIn(
                "tap RecentActivity", "tap New quiz: Cells recap", "tap Cells recap", "tap Start quiz", "tap button", "tap Leave quiz",
                "tap Cells recap", "tap Hide", "tap button", "tap Cells recap", "tap Unhide"));

            int before = Attempts(Screen(text, "tap Cells recap"));
            // Leaving the quiz part way through still counts as an attempt, so reopening it must
            // show exactly one more attempt than the first visit did.
            Assert.Equal(before + 1, Attempts(Screen(text, "tap Cells recap", 2)));
            Assert.Contains("Unhide", Screen(text, "tap Hide"));
            // Read again from the server: the quiz stays hidden until it is unhidden.
            Assert.Contains("Unhide", Screen(text, "tap Cells recap", 3));
            Assert.Contains("Hide", Screen(text, "tap Unhide"));
        }

        private static int Attempts(string screen)
        {
            // Reads the digits on the line after "Attempt". If nothing matches, the captured group
            // is empty and int.Parse throws a FormatException, which fails the test.
            return int.Parse(Regex.Match(screen, @"Attempt\n(\d+)\n").Groups[1].Value);
        }
    }
}
