/*
 * Follows the student's jobs in the MAUI app through the shared school site fixture. Each test
 * sends one newline-separated script that starts at the sign-in page. Expected rows come from the
 * site's seed data. Text a test adds gets a GUID suffix from Unique and today's Persian date, so
 * repeated runs against the same site can still find their own rows. Tests that change shared
 * state put it back: the site URL, the menu colour, a password, an environment variable. They do
 * this in a finally block or with a closing run, because every class in the collection uses the
 * one site and the app's statics. After returns all output from a command's last echo onward.
 */
using System;
using System.Globalization;
using System.IO;
using Microsoft.Maui.Graphics;
using Xunit;

namespace MauiHost.Tests
{
    /// <summary>
    /// The student's jobs, each followed from the sign-in page as a student goes.
    /// </summary>
    [Collection("SchoolSite")]
    public class StudentTests
    {
        private readonly SchoolSiteFixture site;

        public StudentTests(SchoolSiteFixture site)
        {
            this.site = site;
        }

        /// <summary>
        /// Builds today's date in the Persian calendar with a four-digit year and a two-digit month
        /// and day, the form that dated rows show. For example, month 9 and day 5 become "09" and
        /// "05".
        /// </summary>
        static string Today
        {
            get
            {
                var pc = new PersianCalendar();
                DateTime now = DateTime.Now;
                return pc.GetYear(now).ToString("0000") + "/" + pc.GetMonth(now).ToString("00") + "/" + pc.GetDayOfMonth(now).ToString("00");
            }
        }

        /// <summary>
        /// Adds a space and the first six hex characters of a new GUID, so a rerun never finds the
        /// row of an earlier run.
        /// </summary>
        static string Unique(string text) => text + " " + Guid.NewGuid().ToString("N").Substring(0, 6);

        static string SignIn(string user, string password)
        {
            // Finds the two entries by their placeholder text; the placeholder is quoted because
            // it contains a space.
            return "type \"نام کاربری\" " + user + "\ntype \"رمز ورود\" " + password + "\ntap ورود\n";
        }

        /// <summary>
        /// Signs in and reaches the menu whether or not the new-notices dialog and the poll and
        /// election pages open on start (a tap with nothing to act on does nothing), then runs commands.
        /// </summary>
        string Student(string commands, string user = "student", string password = "s1234")
        {
            // The OK tap is aimed at the new-notices dialog, and the two save-and-exit taps pass
            // the poll page and then the election page, in that order.
            return site.Run(SignIn(user, password) + "tap OK\ntap \"ثبت و خروج\"\ntap \"ثبت و خروج\"\n" + commands);
        }

        /// <summary>What the host showed after the last run of the command.</summary>
        static string After(string text, string command)
        {
            // Unlike the teacher tests' After, this keeps everything to the end of the transcript,
            // including later commands. It matches Environment.NewLine because that is the line
            // ending the host writes. If the command never ran, LastIndexOf gives -1 and Substring
            // throws.
            return text.Substring(text.LastIndexOf("> " + command + Environment.NewLine, StringComparison.Ordinal));
        }

        [Fact]
        public void SignInWithWrongPasswordThenRightToTheMenu()
        {
            // After the error, OK closes the message and only the password is typed again; the
            // user name entry keeps what was typed before.
            string text = site.Run(SignIn("student", "wrong") + "tap OK\ntype \"رمز ورود\" s1234\ntap ورود\ntap OK\ntap \"ثبت و خروج\"\ntap \"ثبت و خروج\"");
            Assert.Contains("label: نام کاربری یا رمز عبور اشتباه است.", text);
            string menu = After(text, "tap \"ثبت و خروج\"");
            Assert.Contains("== منوی اصلی ==", menu);
            Assert.Contains("label: علی رضایی", menu);
        }

        [Fact]
        public void SignInWhenTheSiteCannotBeReached()
        {
            string url = StudentApp.App.AppSiteUrl;
            try
            {
                // Port 1 on loopback is expected to refuse the connection. The URL is a static
                // shared by every test, so finally puts the fixture's URL back even if the
                // assertion fails.
                StudentApp.App.AppSiteUrl = "http://127.0.0.1:1/";
                string text = site.Run(SignIn("student", "s1234"));
                Assert.Contains("label: ارتباط با سرور برقرار نشد.", text);
            }
            finally
            {
                StudentApp.App.AppSiteUrl = url;
            }
        }

        [Fact]
        public void NewNoticesThenThePollAndElectionOpenOnStart()
        {
            // student2 confirms the dialog, picks the first option of the poll and saves. Then it
            // ticks three election candidates, confirming after each. The third tick goes over the
            // limit of two and should get the limit message instead of a vote.
            string text = site.Run(SignIn("student2", "s1234") + "tap OK\ntap \"RadioButton2 #1\"\ntap \"ثبت و خروج\"\n"
                + "tap \"BtnCheckBox #1\"\ntap OK\ntap \"BtnCheckBox #2\"\ntap OK\ntap \"BtnCheckBox #3\"\ntap OK\ntap \"ثبت و خروج\"\ntap انتخابات");
            Assert.Contains("پیام جدید دارید !", text);
            Assert.Contains("اردوی علمی پایه هفتم" + Environment.NewLine + "    ثبت توسط: معاون پرورشی", text);
            Assert.Contains("item: 1. | از کیفیت غذای مدرسه راضی هستید؟ | خیلی زیاد | زیاد | کم", text);
            Assert.Contains("radio: (o)", After(text, "tap \"RadioButton2 #1\""));
            Assert.Contains("label: صفحه انتخابات : انتخاب مجاز 2 نفر از 3 کاندید", text);
            Assert.Contains("رای شما به سارا احمدی ثبت شد (1 از 2).", text);
            Assert.Contains("رای شما به مهدی کریمی ثبت شد (2 از 2).", text);
            Assert.Contains("حداکثر 2 نفر را می توانید انتخاب کنید.", text);
            Assert.Contains("در حال حاضر انتخاباتی وجود ندارد.", After(text, "tap انتخابات"));
            // A fresh sign-in with only the login commands must show neither page, so the site has
            // stored the poll answer and the votes.
            string again = After(site.Run(SignIn("student2", "s1234")), "tap ورود");
            Assert.DoesNotContain("صفحه نظرسنجی", again);
            Assert.DoesNotContain("صفحه انتخابات", again);
        }

        [Fact]
        public void MenuColourIsKeptAcrossARestart()
        {
            Student("tap \"* Background  Color .\"\ntype \"#RRGGBB\" \"#336699\"\ntap \"* Save And Close .....\"");
            // Setting the static colour to white before a new run means the run must load the
            // saved colour again to pass the assertion.
            StudentApp.App.BackgroundColor = Colors.White;
            site.Run("show");
            Assert.Equal("#336699", StudentApp.App.BackgroundColor.ToHex());
            // Puts the default colour back so later tests do not start with this test's colour.
            Student("tap \"* Set Default Color ...\"");
        }

        [Fact]
        public void AbsencesReportTodayThenGiveTheReason()
        {
            string reason = Unique("بیماری");
            // Reports today's absence, confirms it, then answers the first row with a unique
            // reason.
            string text = Student("tap \"غیبت ها\"\ntap absent.png\ntap تائید\ntap OK\ntap \"answer.png #1\"\ntype txtBody \"" + reason + "\"\ntap تائید\ntap OK");
            Assert.Contains("item: 2. | 1405/09/15 | تاخیر | ترافیک صبح", text);
            Assert.Contains("غیبت امروز ثبت شد، دلیل غیبت را در لیست ثبت کنید.", text);
            Assert.Contains("توضیح غیبت ثبت شد.", text);
            // The last OK follows the saved reason, so the list after it must show today's row
            // first, carrying that reason.
            Assert.Contains("item: 1. | " + Today + " | غایب | " + reason, After(text, "tap OK"));
        }

        [Fact]
        public void HomeworkByCourseReplyWithAFileThenDelete()
        {
            string title = Unique("پاسخ");
            // Hyphens replace the space that Unique adds, so the file name is searched for exactly
            // as written in the attachment link.
            string file = Path.Combine(Path.GetTempPath(), Unique("reply").Replace(' ', '-') + ".txt");
            File.WriteAllText(file, "my answer");
            // The line after AddFile is the path given to the file picker, and the OK after it
            // closes the upload message.
            string text = Student("tap تکالیف\npick CourseNameList \"درس علوم\"\ntap add.png\ntap AddReply\ntype txtTitle \"" + title + "\"\ntype txtBody \"متن پاسخ\"\n"
                + "tap AddFile\n" + file + "\ntap OK\ntap \"ثبت پاسخ\"\ntap OK\ntap attach.png\ntap delete.png\ntap بله\ntap OK");
            Assert.Contains("item: 1. | 1405/09/18 | درس ریاضی | مریم حسینی | تمرین کسرها", text);
            Assert.Contains("item: 1. | 1405/09/19 | درس علوم | حسن محمدی | تحقیق گیاهان", text);
            Assert.Contains("فایل انتخاب شده بارگذاری و ارسال شد.", text);
            Assert.Contains("پاسخ تکلیف ثبت شد.", text);
            Assert.Contains("item: 1. | " + title + " | متن پاسخ | " + Today, text);
            Assert.Contains("/files/Homework/" + Path.GetFileName(file), After(text, "tap attach.png"));
            Assert.Contains("پاسخ حذف شد.", text);
            Assert.DoesNotContain(title, After(text, "tap OK"));
        }

        [Fact]
        public void PointsThenClaimAGiftAndOneWithTooFewPoints()
        {
            // Claims the first gift, then tries the second, then leaves and reopens the points
            // page. The balance goes from 23 to 23 − 10 = 13, which is not enough for the second
            // gift.
            string text = Student("tap امتیازات\ntap \"مشاهده و انتخاب جایزه\"\ntap \"SelectBtn #1\"\ntap OK\ntap \"SelectBtn #2\"\ntap OK\nback\nback\ntap امتیازات");
            Assert.Contains("item: مانده  | 23 امتیاز", text);
            Assert.Contains("جایزه دفتر نقاشی انتخاب شد و 10 امتیاز از امتیاز شما کم شد.", text);
            Assert.Contains("امتیاز شما (13) برای این جایزه کافی نیست.", text);
            Assert.Contains("item: مانده  | 13 امتیاز", After(text, "tap امتیازات"));
        }

        [Fact]
        public void ClassActivitiesExamDatesContentAndOnlineClasses()
        {
            string text = Student("tap \"فعالیت ها\"\nback\ntap \"تقویم آزمون\"\nback\ntap آموزش\npick CourseNameList \"درس ریاضی\"\nback\n"
                + "tap \"کلاس آنلاین\"\ntap \"BtnAttachedFile #2\"");
            Assert.Contains("| 1405/09/12 | کار گروهی اعداد (درس ریاضی) | گروه های سه نفره برای مسابقه ریاضی", text);
            Assert.Contains("| 1405/10/12 | آزمون میان ترم (درس علوم) | فصل های 1 تا 3", text);
            Assert.Contains("item: 1. | درس ادبیات | حسن محمدی | شعر و قالب های آن", text);
            Assert.Contains("item: 1. | درس ریاضی | مریم حسینی | آموزش جمع کسرها", After(text, "pick CourseNameList \"درس ریاضی\""));
            Assert.Contains("item: 2. | کلاس آنلاین علوم | ورود | پایه هفتم کلاس 701", text);
            Assert.Contains("would open in the browser https://vc.example.com/science-701", text);
        }

        [Fact]
        public void SchoolBusDriverCallAndMap()
        {
            try
            {
                Environment.SetEnvironmentVariable("MAUIHOST_LOCATION", "35.70,51.40");
                // MAUIHOST_LOCATION gives the host a device location for the map button. finally
                // clears it so no other test sees it.
                string text = Student("tap سرویس\ntap telephone.png\ntap \"نمایش موقعیت فعلی سرویس\"");
                Assert.Contains("label: محمد صادقی", text);
                Assert.Contains("would dial 09120000000", text);
                Assert.Contains("would open the map at 35.6996", text);
            }
            finally
            {
                Environment.SetEnvironmentVariable("MAUIHOST_LOCATION", null);
            }
        }

        [Fact]
        public void ChatNewMessageToATeacherThenDelete()
        {
            string message = Unique("سوال");
            // Signs in as student3. It sends a unique message, goes back, picks the teacher in the
            // list, deletes the first row and opens the messages page again.
            string text = Student("tap \"پیام ها\"\ntap NewMessage\ntap add.png\ntype txtBody \"" + message + "\"\ntap ارسال\ntap OK\nback\n"
                + "pick TeachersList \"مریم حسینی\"\ntap \"delete.png #1\"\ntap بله\ntap OK\nback\ntap \"پیام ها\"", "student3");
            Assert.Contains("item: 1. | مریم حسینی", text);
            Assert.Contains("پیام شما برای مریم حسینی ارسال شد.", text);
            Assert.Contains("item: 1. | مریم حسینی | " + message + " | " + Today, After(text, "pick TeachersList \"مریم حسینی\""));
            Assert.Contains("پیام حذف شد.", text);
            Assert.DoesNotContain(message, After(text, "tap \"پیام ها\""));
        }

        [Fact]
        public void PaymentsAssistantNotesAndGradesPerCourse()
        {
            string text = Student("tap مالی\nback\ntap انضباط\nback\ntap کارنامه\ntap \"درس ریاضی\"");
            // The three labels are consistent: 8,000,000 − 12,000,000 = −4,000,000.
            Assert.Contains("label: 12,000,000" + Environment.NewLine + "label: 8,000,000" + Environment.NewLine + "label: -4,000,000", text);
            Assert.Contains("item: 2. | 5,000,000 تومان | 1405/07/01 | بابت : قسط اول شهریه", text);
            Assert.Contains("| 1 | حضور منظم و به موقع در کلاس ها", text);
            Assert.Contains("item: 2. | درس علوم | 1 | 17 | خیلی خوب", text);
            string course = After(text, "tap \"درس ریاضی\"");
            Assert.Contains("label: ریز نمرات درس  درس ریاضی", course);
            Assert.Contains("item: 1. | 1405/08/10 | 18 | خیلی خوب | پرسش کلاسی", course);
        }

        [Fact]
        public void ConsultationNewRequestThenDelete()
        {
            string request = Unique("برنامه مطالعه");
            string text = Student("tap مشاوره\ntap \"درخواست مشاوره\"\npick pickerConsultation \"مشاوره انضباطی\"\ntype RequestText \"" + request + "\"\n"
                + "tap BtnNewConsultation\ntap OK\nback\ntap \"delete.png #1\"\ntap بله\ntap OK");
            Assert.Contains("درخواست مشاوره ثبت شد.", text);
            // The first "back" leaves the request form, so its output is the list with the new
            // request in the first row.
            Assert.Contains("item: 1. | مشاوره انضباطی | " + Today + " | " + request, After(text, "back"));
            Assert.Contains("درخواست حذف شد.", text);
            Assert.DoesNotContain(request, After(text, "tap OK"));
        }

        [Fact]
        public void FoodOrderThenMyOrdersAndChangeIt()
        {
            // Orders 2 of the second dish, then changes the order to the first dish in the change
            // list. The sums are 2 × 60,000 = 120,000, and 1 × 85,000 after the change.
            string text = Student("tap غذا\ntype \"StepperNumbers #2\" 2\ntap \"BtnSave #2\"\ntap بله\ntap OK\ntap \"سفارشهای من\"\n"
                + "tap BtnChange\ntap \"BtnSave #1\"\ntap بله\ntap OK\ntap \"سفارشهای من\"");
            Assert.Contains("item: 2. | ماکارونی | با سالاد | قیمت: 60,000", text);
            Assert.Contains("سفارش ماکارونی 2 عدد ثبت شد، مبلغ: 120,000", text);
            Assert.Contains("item: 1. | ماکارونی | 2 عدد | 120,000 پرداخت نشده | " + Today + " | تغییر غذا", text);
            Assert.Contains("آیا می خواهید سفارش انتخاب شده تغییر یابد؟", text);
            Assert.Contains("سفارش شما به چلو کباب 1 عدد تغییر یافت.", text);
            Assert.Contains("item: 1. | چلو کباب | 1 عدد | 85,000 پرداخت نشده | " + Today, After(text, "tap \"سفارشهای من\""));
        }

        [Fact]
        public void PersonalNoteWithPersianDateThenDelete()
        {
            string title = Unique("کتابخانه");
            // The first save has an empty title and must be refused. The reminder date is typed
            // without the leading zero of the day, and the list is expected to show it padded.
            string text = Student("tap یادداشت\ntap \"ایجاد یادداشت جدید\"\ntap BtnNewNote\ntap OK\ntype Title \"" + title + "\"\ntype Body \"پس دادن کتاب\"\n"
                + "type AlterDate 1405/10/1\ntap BtnNewNote\ntap OK\nback\ntap \"delete.png #2\"\ntap بله\ntap OK");
            Assert.Contains("عنوان یادداشت نمی تواند خالی باشد.", text);
            Assert.Contains("یادداشت ثبت شد.", text);
            Assert.Contains("item: 2. | تاریخ یادآوری:   1405/10/01 | " + title + " | پس دادن کتاب | تاریخ ثبت:   " + Today, After(text, "back"));
            Assert.Contains("یادداشت حذف شد.", text);
            Assert.DoesNotContain(title, After(text, "tap OK"));
        }

        [Fact]
        public void PasswordChangeWithWrongOldPasswordThenRight()
        {
            const string Change = "tap رمز\ntype \"رمز ورود فعلی\" {0}\ntype \"رمز ورود جدید\" {1}\ntap BtnSave\ntap بله\ntap OK";
            // The first change uses a wrong old password and fails. The second drops the opening
            // menu tap because the password page is still open.
            string text = Student(string.Format(Change, "bad", "n555") + "\n" + string.Format(Change.Replace("tap رمز\n", ""), "s1234", "n555"), "student3");
            // Signs in with the new password and changes it back. This only works if the run above
            // succeeded, and it gives student3 its usual password again for other tests.
            string back = Student(string.Format(Change, "n555", "s1234"), "student3", "n555");
            Assert.Contains("رمز فعلی اشتباه است.", text);
            Assert.Contains("رمز ورود با موفقیت تغییر یافت.", After(text, "tap بله"));
            Assert.Contains("== منوی اصلی ==", back);
            Assert.Contains("رمز ورود با موفقیت تغییر یافت.", back);
        }

        [Fact]
        public void ExamAnsweredThenItsResultWithTheChart()
        {
            // Answers questions 1, 2, 3 and 5 of the second exam and leaves question 4 empty, then
            // opens the first previous result.
            string text = Student("tap آزمون\ntap \"شروع آزمون #2\"\ntype \"پاسخ سوال 1\" 2\ntype \"پاسخ سوال 2\" 3\ntype \"پاسخ سوال 3\" 1\ntype \"پاسخ سوال 5\" 3\n"
                + "tap \"ثبت پاسخ ها\"\ntap OK\ntap \"نتایج آزمون های قبلی\"\ntap \"DisplayExamResult #1\"");
            Assert.Contains("item: 1. | آزمون آنلاین کسرها | درس ریاضی 5 سوال | زمان آزمون: 30 دقیقه از 00:00 الی 23:59", text);
            Assert.Contains("پاسخ های شما تا سوال 5 ثبت شد.", text);
            Assert.Contains(". | آزمون فصل اول | درس ریاضی 4 سوال | تاریخ آزمون:  1405/09/01", text);
            string result = After(text, "tap \"DisplayExamResult #1\"");
            Assert.Contains("label: نمودار  درس ریاضی - آزمون آنلاین کسرها", result);
            // The figures fit 3 right out of 5 giving 3/5 = 60.00, and one third of a mark taken
            // off per wrong answer giving (3 − 1/3)/5 = 53.33. The blank counts as Null.
            Assert.Contains("label: Grade: 60.00" + Environment.NewLine + "label: Grade -: 53.33" + Environment.NewLine + "label: True: 3 = 60.00%"
                + Environment.NewLine + "label: False: 1 = 20.00%" + Environment.NewLine + "label: Null: 1 = 20.00%", result);
            // In the result view the answer chosen for question 2 shows as selected, and every
            // option is disabled.
            Assert.Contains("item: سوال 2. | 2" + Environment.NewLine + "    radio: ( ) 1 (disabled)" + Environment.NewLine + "    radio: ( ) 2 (disabled)"
                + Environment.NewLine + "    radio: (o) 3 (disabled)", result);
        }
    }
}
