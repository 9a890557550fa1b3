/*
 * Checks the portal's school-record screens after sign-in: exams, timetables, subjects,
 * attendance, behaviour, reports and lesson plans. Each test sends a command list through the
 * shared portal fixture and searches the transcript it returns. Screen cuts one command's output
 * out of that transcript, from the command's echoed "> " line up to the next prompt. The expected
 * values match exact multi-line layouts, and expected dates are built with PortalFixture.Day so
 * they follow its formatting.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace FormsApp.Tests
{
    /// <summary>
    /// Exams, timetable, subjects, attendance, behaviour, reports and lesson plans, each from the
    /// dashboard (or recent activity) as alice.green.
    /// </summary>
    [Collection("Portal")]
    public class SchoolRecordTests
    {
        private readonly PortalFixture portal;

        public SchoolRecordTests(PortalFixture portal)
        {
            this.portal = portal;
        }

        private string RunSignedIn(params string[] commands)
        {
            return portal.Run(PortalFixture.SignIn.Concat(commands).ToArray());
        }

        /// <summary>The screen that a command gave (its last run).</summary>
        internal static string Screen(string text, string command)
        {
            // LastIndexOf means a repeated command gives its last run. The ordinal comparison
            // keeps the current culture out of the match. The trailing "\n" stops a command from
            // matching a longer command that begins with the same text.
            int start = text.LastIndexOf("> " + command + "\n", StringComparison.Ordinal);
            // The whole transcript is the failure message, so a missing command shows everything
            // the app printed.
            Assert.True(start >= 0, text);
            // The search starts past this command's own "> ", so it finds the next command's
            // prompt. Cutting at the newline before that prompt leaves the next command out.
            int end = text.IndexOf("\n> ", start + 2, StringComparison.Ordinal);
            // The last command has no prompt after it, so its screen runs to the end of the
            // transcript.
            return end < 0 ? text.Substring(start) : text.Substring(start, end - start);
        }

        [Fact]
        public void ExamResultOpensItsDetailAndTheTimetableShowsRoomAndSeat()
        {
            string text = RunSignedIn("tap Exams", "tap English reading test", "back", "back", "tap ExamTimetable", "tap Past", "tap Upcoming");

            Assert.Contains("Result 1\n85%\nResult 2\nN/A", Screen(text, "tap English reading test"));
            // The exam's day can fall before or after the day the test runs, so both tabs are
            // joined and the row only has to appear in one of them.
            Assert.Contains("• Mathematics end of term\n  " + PortalFixture.Day(2026, 12, 15) + " | 09:00 | B12\n  Sports hall\n  60", Screen(text, "tap Past") + Screen(text, "tap Upcoming"));
        }

        [Fact]
        public void PickingAMonthMovesTheTimetableAndCloseKeepsIt()
        {
            // The first day of the spring term (a Tuesday in the seed).
            string month = PortalFixture.Day(2027, 1, 5, "MMMM");
            // "MMMM" gives the full month name. "%d" asks for the single custom specifier d, the
            // day number with no leading zero; a bare "d" would be taken as the short-date
            // pattern.
            string day = PortalFixture.Day(2027, 1, 5, "%d");
            // Opens the month picker, picks the month and then the day, opens the picker again and
            // closes it.
            string text = RunSignedIn("tap Timetable", "tap arrow_down.png", "tap " + month, "tap " + day, "tap arrow_down.png", "tap close.png");

            Assert.Contains("• 7A Eng  |  English\n  E4\n  Ms R. Patel\n  P1 (09:00)", Screen(text, "tap " + day));
            string closed = Screen(text, "tap close.png");
            Assert.Contains("== TimetablePage ==", closed);
            // After closing the picker, the page still shows the month that was picked, so closing
            // does not reset the choice.
            Assert.Contains(month + "  (tap)", closed);
        }

        [Fact]
        public void SubjectShowsItsClassAndTeacherTimetables()
        {
            string text = RunSignedIn("tap Subjects", "tap Science", "tap Teacher timetable");

            Assert.Contains("Monday\n• 7A Sci | Science\n  Lab 2\n  P3 (11:30)", Screen(text, "tap Science"));
            Assert.Contains("• 9B Sci | Science", Screen(text, "tap Teacher timetable"));
        }

        [Fact]
        public void AttendanceShowsTheSummaryChartAndTheMarks()
        {
            string text = RunSignedIn("tap Attendance");

            string screen = Screen(text, "tap Attendance");
            Assert.Contains("chart: 27 (#ffc6efce), 1 (#ffffeb9c), 2 (#ffbdd7ee), 1 (#ffffc7ce)", screen);
            Assert.Contains("Present\n84.4 %", screen);
            Assert.Contains("• " + PortalFixture.Day(2026, 12, 7) + " | Period P3\n  7A Sci | Science", screen);
            Assert.Equal(5, Regex.Matches(screen, "image: cross.png").Count);
        }

        [Fact]
        public void BehaviourDetailOpensEvenAfterTheExamTimetableReloadedTheSettings()
        {
            // The test depends on this order: the exam timetable is visited first, and the
            // behaviour detail must still open afterwards.
            string text = RunSignedIn("tap ExamTimetable", "back", "tap Behaviour", "tap Forgot equipment", "tap Close");

            Assert.Contains("image: cross.png\n  Forgot equipment | Dr S. Moore", Screen(text, "tap Behaviour"));
            string detail = Screen(text, "tap Forgot equipment");
            Assert.Contains("== BehaviourDetailView (popup) ==", detail);
            Assert.Contains("Teacher\nDr S. Moore\nComment\nNo goggles in practical.", detail);
        }

        [Fact]
        public void ReportsOpenInTheirOwnFormat()
        {
            string text = RunSignedIn("tap Reports", "tap Autumn progress report", "tap Reading log");

            Assert.Contains("Autumn progress report.pdf in the viewer", Screen(text, "tap Autumn progress report"));
            // The viewer line holds the full path of the file the app wrote, and the capture group
            // keeps that path so the file can be read from disk.
            Match csv = Regex.Match(Screen(text, "tap Reading log"), @"opened (.*Reading log\.csv) in the viewer");
            Assert.True(csv.Success, text);
            Assert.StartsWith("Book,Pages", File.ReadAllText(csv.Groups[1].Value));
        }

        [Fact]
        public void LessonPlanFromRecentActivityShowsItsContentsAndFiles()
        {
            string text = RunSignedIn("tap RecentActivity", "tap New lesson plan: Adding fractions", "tap Adding fractions", "tap Next", "tap examples.txt", "tap Exit");

            string detail = Screen(text, "tap Adding fractions");
            Assert.Contains("== LessonDetailPage (modal) ==", detail);
            Assert.Contains("Lesson plan\nCommon denominators", detail);
            Assert.Contains("Lesson plan\nWorked examples", Screen(text, "tap Next"));
            Assert.Contains("examples.txt in the viewer", Screen(text, "tap examples.txt"));
            Assert.Contains("== LessonPlansPage ==", Screen(text, "tap Exit"));
        }

        [Fact]
        public void LessonPlanTileOpensTheList()
        {
            string text = RunSignedIn("tap Lesson plan");

            Assert.Contains("== LessonPlansPage ==\n", Screen(text, "tap Lesson plan"));
            Assert.Contains("• Adding fractions", Screen(text, "tap Lesson plan"));
        }
    }
}
