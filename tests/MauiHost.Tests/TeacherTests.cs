/*
 * Follows teacher and cook jobs in the MAUI app through the shared school site fixture, each test
 * signing in from the sign-in page. Teacher signs in with the teacher password, picks a class in
 * the chooser and reaches that class's menu before running the test's commands. After cuts out one
 * command's screen, up to the next prompt. Row turns a row's text into the number used to aim at
 * that row's buttons, so tests can delete rows they created among seeded ones. Several tests run
 * more than one session, for example one user writes and another reads, and rely on the site
 * keeping data between runs.
 */
using System;
using System.Globalization;
using System.IO;
using Xunit;

namespace MauiHost.Tests
{
    /// <summary>
    /// The teacher's and the cook's jobs, each followed from the sign-in page as a user goes.
    /// </summary>
    [Collection("SchoolSite")]
    public class TeacherTests
    {
        private readonly SchoolSiteFixture site;

        public TeacherTests(SchoolSiteFixture site)
        {
            this.site = site;
        }

        /// <summary>
        /// Today's Persian date with zero-padded month and day, in the form dated rows show.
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

        static string Unique(string text) => text + " " + Guid.NewGuid().ToString("N").Substring(0, 6);

        /// <summary>
        /// Signs in, picks the class and reaches its menu whether or not the new-notices dialog
        /// shows (back closes the dialog, or leaves the menu for the chooser), then runs commands.
        /// </summary>
        string Teacher(string commands, string user = "teacher", string course = "کلاس 701")
        {
            // The class is tapped, then back, then tapped again. So the script reaches the class
            // menu whether the first tap met the notices dialog or went straight through.
            return site.Run("type \"نام کاربری\" " + user + "\ntype \"رمز ورود\" t1234\ntap ورود\ntap \"" + course + "\"\nback\ntap \"" + course + "\"\n" + commands);
        }

        /// <summary>The screen the host showed after the last run of the command.</summary>
        static string After(string text, string command)
        {
            // The +2 skips the echo's "> ", so the screen starts with the command text. A command
            // that never ran gives -1 here and Substring throws.
            string screen = text.Substring(text.LastIndexOf("> " + command + Environment.NewLine, StringComparison.Ordinal) + 2);
            // Stops before the next command's prompt; the last command's screen runs to the end.
            int next = screen.IndexOf(Environment.NewLine + "> ", StringComparison.Ordinal);
            return next < 0 ? screen : screen.Substring(0, next);
        }

        /// <summary>The number of the list row that holds the text (the N of a row's "button #N").</summary>
        static int Row(string screen, string text)
        {
            // The row's own "item: " comes before its "| text", so counting the "item: " marks
            // before the text gives the row number. For example, text in the third row has three
            // marks before it, Split makes four parts, and 4 − 1 = 3. If the text is missing,
            // IndexOf gives -1 and Substring throws.
            string before = screen.Substring(0, screen.IndexOf("| " + text, StringComparison.Ordinal));
            return before.Split("item: ").Length - 1;
        }

        [Fact]
        public void ClassChooserMenuShowsNewNoticesAndSavesColours()
        {
            string note = Unique("جلسه");
            Teacher("tap share.png\ntap \"مریم حسینی\"\ntype Message \"" + note + "\"\ntap BtnAddMessage\ntap OK", "teacher2", "درس علوم");
            // Uses site.Run directly instead of Teacher, so the OK that closes the new-notices
            // dialog is part of the script and the dialog's text lands in the transcript.
            string text = site.Run("type \"نام کاربری\" teacher\ntype \"رمز ورود\" t1234\ntap ورود\ntap \"کلاس 702\"\ntap OK\n"
                + "tap \"Background  Color .\"\ntype \"#RRGGBB\" \"#FF0000\"\ntap \"Save And Close .....\"");
            Assert.Contains("== کلاس های من ==", text);
            Assert.Contains("button: [پایه هفتم کلاس 701", text);
            Assert.Contains("پیام جدید: " + note + Environment.NewLine + "    ثبت توسط: حسن محمدی", text);
            Assert.Contains("label: پایه هفتم کلاس 702 , درس ریاضی", After(text, "tap OK"));
            // MAUIHOST_DATA is the folder the fixture set, and the saved colour is read straight
            // from the file there.
            Assert.Equal("#FF0000", File.ReadAllText(Path.Combine(Environment.GetEnvironmentVariable("MAUIHOST_DATA"), "BackgroundColor.txt")));
            // Resets the colour so later tests start from the default. The first exit is cancelled
            // and must leave the menu showing; the second is confirmed.
            string exit = Teacher("tap \"Set Default Color ...\"\ntap exit.png\ntap لغو\ntap exit.png\ntap بله", course: "کلاس 702");
            Assert.Contains("== منوی اصلی ==", After(exit, "tap لغو"));
            Assert.Contains("[device] the app has quit", After(exit, "tap بله"));
        }

        [Fact]
        public void GradesForClassAndStudentThenDetailsAndProgress()
        {
            string note = Unique("پرسش");
            // Gives 12 to everyone as an exam grade and 17.5 with a note as a class grade. It then
            // edits the second row with nothing typed, then with 0, then with 19, deletes the
            // first row and checks the class ranking before and after setting the from-date to
            // today.
            string text = Teacher("tap grades.png\ntype \"نمره برای همه\" 12\ntap \"نمره آزمون\"\ntap \"ثبت برای همه\"\ntap OK\n"
                + "tap \"نمره کلاسی\"\ntype نمره 17.5\ntype توضیح \"" + note + "\"\ntap save.png\ntap OK\n"
                + "tap \"لیست نمرات\"\ntap \"مهدی کریمی\"\ntap \"edit.png #2\"\ntap بله\ntap OK\n"
                + "tap \"edit.png #2\"\ntype \"پیام خود را وارد کنید:\" 0\ntap بله\ntap OK\n"
                + "tap \"edit.png #2\"\ntype \"پیام خود را وارد کنید:\" 19\ntap بله\ntap OK\ntap \"Delete.png #1\"\ntap بله\ntap OK\n"
                + "back\ntap \"پیشرفت تحصیلی\"\ntap \"رتبه در کلاس\"\ntype \"از تاریخ\" " + Today + "\ntap BtnClass", course: "کلاس 702");
            Assert.Contains("نمره 12 برای مهدی کریمی ثبت شد.", text);
            Assert.Contains("نمره 17.5 برای مهدی کریمی ثبت شد.", text);
            Assert.Contains("item: 1. | " + Today + " | 12 | قابل قبول | نمره آزمون", text);
            Assert.Contains("item: 2. | " + Today + " | 17.5 | خیلی خوب | نمره کلاسی | " + note, text);
            Assert.Contains("نمره را بصورت عدد صحیح یا اعشاری و بصورت درست وارد کنید.", text);
            Assert.Contains("نمره به 19 تغییر یافت.", text);
            Assert.Contains("نمره حذف شد.", text);
            string details = After(text, "tap OK");
            // After the delete, the 19 that replaced 17.5 is the only row left, so it moves up to
            // row 1 and the 12 is gone.
            Assert.Contains("item: 1. | " + Today + " | 19 | خیلی خوب | نمره کلاسی | " + note, details);
            Assert.DoesNotContain("| 12 |", details);
            string progress = After(text, "tap \"رتبه در کلاس\"");
            Assert.Contains("item: 1 | 17.50 | 2 | مهدی کریمی", progress);
            Assert.Contains("label: " + Today + ": 19.00", progress);
            Assert.Contains("item: 1 | 19.00 | 1 | مهدی کریمی", After(text, "tap BtnClass"));
        }

        [Fact]
        public void PointsForStudentAndClassThenBookAndDelete()
        {
            // Gives 4 points to the student, then 3 to the whole class, opens that student's
            // points and deletes the first row.
            string text = Teacher("tap medal.png\ntype \"1 امتیاز\" 4\ntap save.png\ntap OK\ntype StepperPoints 3\ntap \"ثبت برای همه\"\ntap OK\n"
                + "tap \"لیست امتیازات\"\ntap \"مهدی کریمی\"\ntap \"Delete.png #1\"\ntap بله\ntap OK", course: "کلاس 702");
            Assert.Contains("4 امتیاز برای مهدی کریمی ثبت شد.", text);
            Assert.Contains("3 امتیاز برای مهدی کریمی ثبت شد.", text);
            // 4 + 3 = 7 points over 2 rows.
            Assert.Contains("item: 1. | مهدی کریمی | 2 | 7 امتیاز", text);
            Assert.Contains("item: 2. | " + Today + " | درس ریاضی | 3", text);
            Assert.Contains("امتیاز حذف شد.", text);
            // Before the delete, 3 was the second row, so the deleted first row held the 4 and the
            // 3 moves up to row 1.
            Assert.Contains("item: 1. | " + Today + " | درس ریاضی | 3", After(text, "tap OK"));
        }

        [Fact]
        public void AbsentLateAndNoneTodayThenDetails()
        {
            string text = Teacher("tap absent.png\ntap absent.png\ntap بله\ntap OK\ntap delay.png\ntap بله\ntap OK\n"
                + "tap \"امروز غایب نداریم\"\ntap بله\ntap OK\ntap detail.png", course: "کلاس 702");
            Assert.Contains("غیبت مهدی کریمی ثبت شد.", text);
            Assert.Contains("تاخیر مهدی کریمی ثبت شد.", text);
            Assert.Contains("حضور همه دانش آموزان امروز ثبت شد.", text);
            Assert.Contains("item: 1. | " + Today + " | تاخیر", After(text, "tap detail.png"));
        }

        [Fact]
        public void HomeworkWithUploadRepliesCommentAndDelete()
        {
            string title = Unique("تمرین");
            string file = Path.Combine(Path.GetTempPath(), Unique("hw").Replace(' ', '-') + ".txt");
            File.WriteAllText(file, "homework sheet");
            // The first AddFile gets an empty path line and must report that no file was sent. The
            // first save has no title and must be refused. After both, the real upload and save
            // run.
            string text = Teacher("tap homework.png\ntap AddFile\n\ntap OK\ntap SaveHomeWork\ntap OK\n"
                + "type txtTitle \"" + title + "\"\ntype txtBody \"صفحه 50\"\ntap AddFile\n" + file + "\ntap OK\ntap SaveHomeWork\ntap OK\n"
                + "tap attach.png\ntap \"detail.png #1\"\ntap \"reply.png #1\"\ntype \"پیام خود را وارد کنید:\" \"" + title + "\"\ntap بله\ntap OK\nback\n"
                + "tap \"delete.png #1\"\ntap بله\ntap OK");
            Assert.Contains("فایلی بارگذاری و ارسال نشد.", text);
            Assert.Contains("عنوان نمی تواند خالی باشد.", text);
            Assert.Contains("فایل انتخاب شده بارگذاری و ارسال شد.", text);
            Assert.Contains("item: 1. | " + Today + " | " + title + " | صفحه 50", text);
            // The attachment opens in the host's browser through the site's own address and port,
            // ending with the uploaded file's name.
            Assert.Contains("would open in the browser http://127.0.0.1:", text);
            Assert.Contains("/files/Homework/" + Path.GetFileName(file), text);
            Assert.Contains("سارا احمدی | پاسخ تمرین | تمرین ها حل شد. | نظر معلم: " + title, text);
            Assert.Contains("تکلیف حذف شد.", text);
            Assert.DoesNotContain(title + " | صفحه 50", After(text, "tap OK"));
        }

        [Fact]
        public void ClassActivityWithUploadListAndDelete()
        {
            string title = Unique("فعالیت");
            string text = Teacher("tap activity.png\ntype txtTitle \"" + title + "\"\ntype txtBody شرح\ntap AddFile\n" + UploadFile() + "\ntap OK\ntap Save\ntap OK\n"
                + "tap \"delete.png #1\"\ntap بله\ntap OK");
            Assert.Contains("فعالیت کلاسی ثبت شد.", text);
            Assert.Contains("item: 1. | " + Today + " | " + title + " | شرح", text);
            Assert.Contains("فعالیت کلاسی حذف شد.", text);
            Assert.DoesNotContain(title + " | شرح", After(text, "tap OK"));
        }

        [Fact]
        public void EducationContentWithUploadListAndDelete()
        {
            string title = Unique("محتوا");
            // Unlike deleting a class activity, deleting education content has no yes/no step;
            // only the OK after the result follows.
            string text = Teacher("tap presentation.png\ntype txtTitle \"" + title + "\"\ntype txtBody شرح\ntap AddFile\n" + UploadFile() + "\ntap OK\ntap Save\ntap OK\n"
                + "tap \"delete.png #1\"\ntap OK");
            Assert.Contains("محتوای آموزشی ثبت شد.", text);
            Assert.Contains("item: 1. | " + Today + " | " + title + " | شرح", text);
            Assert.Contains("محتوای آموزشی حذف شد.", text);
            Assert.DoesNotContain(title + " | شرح", After(text, "tap OK"));
        }

        static string UploadFile()
        {
            // Every call writes the same fixed file in the temp folder. The activity, content and
            // office-share tests all upload it.
            string file = Path.Combine(Path.GetTempPath(), "teacher-upload.txt");
            File.WriteAllText(file, "class file");
            return file;
        }

        [Fact]
        public void ExamDatesAddWithPersianDateListAndDelete()
        {
            string title = Unique("آزمون");
            // The first save has no title and must be refused. Then the title, the body and a
            // Persian date are filled in and saved.
            string text = Teacher("tap calendar.png\ntap \"ثبت تاریخ آزمون جدید\"\ntap OK\n"
                + "type ExamTitle \"" + title + "\"\ntype ExamBody \"فصل سوم\"\ntype \"تاریخ آزمون\" 1405/12/20\ntap \"ثبت تاریخ آزمون جدید\"\ntap OK\n"
                + "tap \"delete.png #2\"\ntap بله\ntap OK");
            Assert.Contains("عنوان آزمون نمی تواند خالی باشد", text);
            Assert.Contains("تاریخ آزمون ثبت شد.", text);
            Assert.Contains("| 1405/12/20 | درس ریاضی | مریم حسینی | " + title + " | فصل سوم", text);
            Assert.Contains("item: 2. | 1405/10/12 | درس علوم | حسن محمدی | آزمون میان ترم", text);
            Assert.Contains("تاریخ آزمون حذف شد.", text);
            Assert.DoesNotContain(title, After(text, "tap OK"));
        }

        [Fact]
        public void OnlineClassLinksOfTheChosenClass()
        {
            string text = Teacher("tap enter.png\ntap \"ورود #2\"");
            Assert.Contains("item: 1. | کلاس آنلاین ریاضی | ورود | پایه هفتم کلاس 701", text);
            Assert.DoesNotContain("کلاس آنلاین علوم", text);
            Assert.Contains("would open in the browser https://vc.example.com/math-701", text);
            // Class 702 has no online classes, so its page must list no rows at all.
            Assert.DoesNotContain("item:", After(Teacher("tap enter.png", course: "کلاس 702"), "tap enter.png"));
        }

        [Fact]
        public void MessagesWithAStudentSendAndDelete()
        {
            string message = Unique("پیام");
            string sent = Teacher("tap discussion.png\ntap \"علی رضایی\"\ntype Message \"" + message + "\"\ntap BtnAddMessage\ntap OK");
            // The row number is read from the list shown after sending, because seeded or older
            // messages can come before the new one.
            int row = Row(After(sent, "tap OK"), message);
            // The second session's transcript comes last, so After finds its final OK and shows
            // the list after the delete.
            string text = sent + Teacher("tap discussion.png\ntap \"علی رضایی\"\ntap \"delete.png #" + row + "\"\ntap بله\ntap OK");
            Assert.Contains("پیام برای علی رضایی ارسال شد.", text);
            Assert.Contains("فرستنده: مریم حسینی | گیرنده: علی رضایی | " + message, text);
            Assert.Contains("پیام حذف شد.", text);
            Assert.DoesNotContain(message, After(text, "tap OK"));
        }

        [Fact]
        public void ExamSheetCreateKeysResultsIntoGradesBook()
        {
            string title = Unique("آزمون تستی");
            // The first save has a non-numeric question count and a start after the end. The count
            // message must come from that save, because only it has a bad count. The second save
            // fixes the count and gets the time-order message. The third moves the start earlier,
            // turns on negative marking and saves.
            string text = Teacher("tap exam.png\ntype Title \"" + title + "\"\ntype StartTime 11:00\ntype EndTime 10:00\ntype ExamDuration 20\ntype QuestionCount x\ntap SaveHomeWork\ntap OK\ntype QuestionCount 3\n"
                + "tap SaveHomeWork\ntap OK\ntype StartTime 09:00\ntap \"نمره منفی\"\ntap SaveHomeWork\ntap OK\ntap آزمونها\n"
                + "tap \"keyword.png #2\"\ntap \"1 #1\"\ntap \"4 #3\"\nback\ntap \"keyword.png #2\"\ntap \"2 #2\"\ntap \"بررسی صحت ثبت کلید\"\ntap OK\nback\ntap \"keyword.png #2\"\nback\n"
                + "tap \"users.png #3\"\ntap \"detail.png #1\"\nback\ntap \"ثبت نمره از 20\"\ntap بله\ntap OK\n"
                + "back\ntap \"delete.png #2\"\ntap بله\ntap OK\nback\nback\ntap grades.png\ntap \"لیست نمرات\"\ntap \"سارا احمدی\"");
            Assert.Contains("تعداد سوالات و مدت آزمون را به صورت عدد وارد کنید.", text);
            Assert.Contains("ساعت شروع باید پیش از ساعت پایان باشد.", text);
            Assert.Contains("آزمون ثبت شد، کلید سوال ها را وارد کنید.", text);
            Assert.Contains("item: 2. | " + Today + " | " + title + " | از ساعت 09:00 الی 10:00 به مدت 20 دقیقه | تعداد سوال 3 و نمره منفی  دارد", text);
            string keys = After(text, "tap \"keyword.png #2\"");
            // Split on the key-page tap gives part [2] as the output of the second visit, from
            // that tap to the third. It shows question 3 still keyed 4 from the first visit and
            // question 2 not yet keyed.
            string reopened = text.Split("> tap \"keyword.png #2\"")[2];
            Assert.Contains("item: سوال 2." + Environment.NewLine + "    radio: ( ) 1" + Environment.NewLine + "    radio: ( ) 2" + Environment.NewLine + "    radio: ( ) 3" + Environment.NewLine + "    radio: ( ) 4"
                + Environment.NewLine + "  item: سوال 3." + Environment.NewLine + "    radio: ( ) 1" + Environment.NewLine + "    radio: ( ) 2" + Environment.NewLine + "    radio: ( ) 3" + Environment.NewLine + "    radio: (o) 4", reopened);
            Assert.Contains("item: سوال 3." + Environment.NewLine + "    radio: ( ) 1" + Environment.NewLine + "    radio: ( ) 2" + Environment.NewLine + "    radio: ( ) 3" + Environment.NewLine + "    radio: (o) 4", keys);
            Assert.Contains("item: 1. | رتبه 1 | سارا احمدی | نمره بدون منفی 75 |  با منفی 75 | تعداد درست : 3", text);
            Assert.Contains("item: 2. | رتبه 2 | علی رضایی | نمره بدون منفی 50", text);
            Assert.Contains("item: سوال 2 | پاسخ: 2 | کلید: 3 | غلط", text);
            Assert.Contains("نمره آزمون 2 دانش آموز از 20 در دفتر نمره ثبت شد.", text);
            Assert.Contains("آزمون حذف شد.", text);
            Assert.DoesNotContain(title, After(text, "tap OK"));
            // Besides the new exam's grades, the student's list keeps a grade from a seeded online
            // exam.
            Assert.Contains("| 1405/09/01 | 15 | خوب | نمره آزمون | آزمون آنلاین: آزمون فصل اول", After(text, "tap \"سارا احمدی\""));
        }

        [Fact]
        public void ReportOnAStudentThenTheReportsList()
        {
            string report = Unique("بی نظمی");
            // Marks the second student's row as a behaviour case, writes the unique text in that
            // row's note and saves it.
            string text = Teacher("tap consultation.png\ntap \"انضباطی #2\"\ntype \"توضیح #2\" \"" + report + "\"\ntap \"save.png #2\"\ntap OK\ntap \"لیست گزارش ها\"");
            Assert.Contains("گزارش مورد انضباطی برای علی رضایی ثبت شد.", text);
            Assert.Contains("item: 1. | " + Today + " | علی رضایی | مورد انضباطی | " + report, After(text, "tap \"لیست گزارش ها\""));
        }

        [Fact]
        public void OfficeShareSendReadAndDelete()
        {
            string message = Unique("صورتجلسه");
            string sent = Teacher("tap share.png\ntap \"حسن محمدی\"\ntype Message \"" + message + "\"\ntap AddFile\n" + UploadFile() + "\ntap OK\ntap BtnAddMessage\ntap OK");
            // teacher2 must open the thread before the sender looks again. That order is what
            // turns the sender's notseen.png into seen.png.
            string read = Teacher("tap share.png\ntap \"مریم حسینی\"", "teacher2", "درس علوم");
            // The row to delete is found in the first session's list after sending, the same way
            // as in the student-message test.
            string seen = Teacher("tap share.png\ntap \"حسن محمدی\"\ntap \"delete.png #" + Row(After(sent, "tap OK"), message) + "\"\ntap بله\ntap OK");
            Assert.Contains("پیام برای حسن محمدی ارسال شد.", sent);
            Assert.Contains("گیرند: حسن محمدی | ارسال از طریق موبایل | " + message, sent);
            Assert.Contains("button: [notseen.png]", After(sent, "tap OK"));
            Assert.Contains("فرستنده: مریم حسینی | ارسال از طریق موبایل | " + message, read);
            Assert.Contains("button: [seen.png]", After(seen, "tap \"حسن محمدی\""));
            Assert.Contains("پیام حذف شد.", seen);
            Assert.DoesNotContain(message, After(seen, "tap OK"));
        }

        [Fact]
        public void CookOrdersByDayAndADaysOrders()
        {
            // The same day is used for from and to, so the search gives one day group, and
            // detail.png opens that day's orders.
            string text = site.Run("type \"نام کاربری\" cook\ntype \"رمز ورود\" c1234\ntap ورود\ntype \"از تاریخ\" 1405/09/20\ntype \"تا تاریخ\" 1405/09/20\ntap جستجو\ntap detail.png");
            Assert.Contains("== دفتر ثبت سفارش ==", text);
            Assert.Contains("group: 1405/09/20 | مانده : 0 | جمع : 1", text);
            string day = After(text, "tap detail.png");
            Assert.Contains("label: لیست سفارش های تاریخ : 1405/09/20", day);
            Assert.Contains("item: 1. | 1 |  هفتم  701 : علی رضایی", day);
        }
    }
}
