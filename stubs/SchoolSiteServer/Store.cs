// Stand-in for the school site's database: the in-memory data behind stubs/SchoolSiteServer,
// seeded from school-data.json (the text "@today" in it stands for today's Persian date). Nothing is
// written back to the file; a restart starts from the seed again.
using System.Globalization;
using System.Text.Json;

namespace SchoolSiteServer
{
    public class School { public long Id { get; set; } public string Name { get; set; } }
    public class Level { public int Id { get; set; } public string Name { get; set; } }
    public class SchoolClass { public int Id { get; set; } public int LevelId { get; set; } public string Name { get; set; } }
    public class Course { public int Id { get; set; } public string Name { get; set; } }

    /// <summary>
    /// A student, a teacher, the cook or other school staff; one id space for all of them.
    /// </summary>
    public class User
    {
        public long Id { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Role { get; set; }
        public string FullName { get; set; }
        public int ClassId { get; set; }
    }

    /// <summary>
    /// A teacher teaching one course to one class.
    /// </summary>
    public class TeacherClass { public int Id { get; set; } public long TeacherId { get; set; } public int ClassId { get; set; } public int CourseId { get; set; } }

    public class Grade
    {
        public int Id { get; set; }
        public long StudentId { get; set; }
        public long TeacherId { get; set; }
        public int CourseId { get; set; }
        public decimal Value { get; set; }
        public int GradeType { get; set; }
        public string Description { get; set; }
        public string Date { get; set; }
        public long ExamId { get; set; }
    }

    public class Point { public int Id { get; set; } public long StudentId { get; set; } public long TeacherId { get; set; } public int CourseId { get; set; } public int Value { get; set; } public string Date { get; set; } }

    /// <summary>
    /// Absent is 1 for an absence and 2 for a late arrival; Reply is the student's explanation.
    /// </summary>
    public class Absence { public int Id { get; set; } public long StudentId { get; set; } public int CourseId { get; set; } public int Absent { get; set; } public string Reply { get; set; } public string Date { get; set; } }

    /// <summary>
    /// A roll call with nobody absent, as a teacher reports it.
    /// </summary>
    public class RollCall { public int TeacherClassId { get; set; } public string Date { get; set; } }

    /// <summary>
    /// A teacher's post to a class: homework, a class activity or education content (File is the
    /// name of the uploaded file in the FTP folder of that kind).
    /// </summary>
    public class Post { public int Id { get; set; } public int TeacherClassId { get; set; } public string Title { get; set; } public string Text { get; set; } public string File { get; set; } public string Date { get; set; } }

    public class HomeworkReply
    {
        public int Id { get; set; }
        public int HomeworkId { get; set; }
        public long StudentId { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public string File { get; set; }
        public string TeacherReply { get; set; }
        public string Date { get; set; }
    }

    public class ExamDate { public int Id { get; set; } public int TeacherClassId { get; set; } public long CreatorUserId { get; set; } public string Title { get; set; } public string Body { get; set; } public string Date { get; set; } }

    public class ClassLink { public int Id { get; set; } public int TeacherClassId { get; set; } public string Title { get; set; } public string Body { get; set; } public string ClassUrl { get; set; } public bool IsActive { get; set; } }

    /// <summary>
    /// A message between a teacher and a student (also the office-share messages between staff).
    /// </summary>
    public class Message
    {
        public int Id { get; set; }
        public long SenderId { get; set; }
        public long ReceiverId { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public string File { get; set; }
        public bool Visit { get; set; }
        public string Date { get; set; }
    }

    public class Exam
    {
        public long Id { get; set; }
        public int TeacherClassId { get; set; }
        public string Title { get; set; }
        public string File { get; set; }
        public string Date { get; set; }
        public string StartTime { get; set; }
        public string EndTime { get; set; }
        public int QuestionCount { get; set; }
        public bool IsNegativePoint { get; set; }
        public bool IsAddToGrade { get; set; }
        public int Duration { get; set; }
        public bool ExamLevel { get; set; }
    }

    public class ExamKey { public long Id { get; set; } public long ExamId { get; set; } public int QuestionNo { get; set; } public int Key { get; set; } }

    public class ExamAnswer { public long ExamId { get; set; } public long StudentId { get; set; } public int QuestionNo { get; set; } public int AnswerKey { get; set; } public DateTime Time { get; set; } }

    public class Gift { public int Id { get; set; } public string Title { get; set; } public string Description { get; set; } public int Score { get; set; } public int MaxCount { get; set; } public int UseTime { get; set; } public string Image { get; set; } }

    public class GiftClaim { public int Id { get; set; } public int GiftId { get; set; } public long StudentId { get; set; } public int Score { get; set; } public bool IsActive { get; set; } public string Date { get; set; } }

    public class PollQuestion
    {
        public int Id { get; set; }
        public int PollingId { get; set; }
        public string Question { get; set; }
        public string QuestionUrl { get; set; }
        public string Reply1 { get; set; }
        public string Reply2 { get; set; }
        public string Reply3 { get; set; }
        public string Reply4 { get; set; }
        public string Reply5 { get; set; }
    }

    public class PollAnswer { public int QuestionId { get; set; } public long StudentId { get; set; } public int Reply { get; set; } }

    public class Election { public bool IsOpen { get; set; } public int PollCount { get; set; } public List<Candidate> Candidates { get; set; } = new List<Candidate>(); }
    public class Candidate { public int Id { get; set; } public string FullName { get; set; } public string Description { get; set; } public string Image { get; set; } }
    public class Vote { public int CandidateId { get; set; } public long StudentId { get; set; } }

    /// <summary>
    /// A dish on the daily menu: Count portions a day at price Fi (0: not sold).
    /// </summary>
    public class Food { public int Id { get; set; } public string Title { get; set; } public string Description { get; set; } public int Count { get; set; } public int Fi { get; set; } }

    public class FoodOrder { public int Id { get; set; } public long StudentId { get; set; } public int FoodId { get; set; } public int Count { get; set; } public string Date { get; set; } public bool IsPaid { get; set; } }

    /// <summary>
    /// As the app's Payments page sums them: PeyType 1 is a charge (the account's total), IsActive
    /// marks what is paid.
    /// </summary>
    public class Payment { public int Id { get; set; } public long StudentId { get; set; } public int Amount { get; set; } public string Description { get; set; } public int PeyType { get; set; } public string PayId { get; set; } public string PayFor { get; set; } public string Date { get; set; } public bool IsActive { get; set; } }

    public class Consultation { public int Id { get; set; } public long StudentId { get; set; } public int RequestType { get; set; } public string RequestText { get; set; } public long ReplyBy { get; set; } public string ReplyText { get; set; } public string Date { get; set; } }

    /// <summary>
    /// A note of the school's assistant about a student; Date is ISO (the page parses it).
    /// </summary>
    public class AssistantNote { public int Id { get; set; } public long StudentId { get; set; } public int Type { get; set; } public string Body { get; set; } public string Date { get; set; } }

    public class PersonalNote { public int Id { get; set; } public long UserId { get; set; } public string Title { get; set; } public string Body { get; set; } public string AlertDate { get; set; } public string Date { get; set; } }

    public class Report { public int Id { get; set; } public long TeacherId { get; set; } public long StudentId { get; set; } public int TeacherClassId { get; set; } public int RequestType { get; set; } public string RequestText { get; set; } public string Date { get; set; } }

    public class TaxiService { public long StudentId { get; set; } public string DriverName { get; set; } public string DriverMobile { get; set; } public float Lat { get; set; } public float Lng { get; set; } public string Date { get; set; } }

    /// <summary>
    /// A notice shown once to each user it is meant for: everyone, a role, a class or one user.
    /// </summary>
    public class Notice
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string CreatorName { get; set; }
        public string Date { get; set; }
        public string Role { get; set; }
        public int ClassId { get; set; }
        public long UserId { get; set; }
        public List<long> SeenBy { get; set; } = new List<long>();
    }

    public class Data
    {
        public School School { get; set; }
        public List<Level> Levels { get; set; } = new List<Level>();
        public List<SchoolClass> Classes { get; set; } = new List<SchoolClass>();
        public List<Course> Courses { get; set; } = new List<Course>();
        public List<User> Users { get; set; } = new List<User>();
        public List<TeacherClass> TeacherClasses { get; set; } = new List<TeacherClass>();
        public List<Grade> Grades { get; set; } = new List<Grade>();
        public List<Point> Points { get; set; } = new List<Point>();
        public List<Absence> Absences { get; set; } = new List<Absence>();
        public List<RollCall> RollCalls { get; set; } = new List<RollCall>();
        public List<Post> Homework { get; set; } = new List<Post>();
        public List<HomeworkReply> HomeworkReplies { get; set; } = new List<HomeworkReply>();
        public List<Post> Activities { get; set; } = new List<Post>();
        public List<Post> EducationContents { get; set; } = new List<Post>();
        public List<ExamDate> ExamDates { get; set; } = new List<ExamDate>();
        public List<ClassLink> ClassLinks { get; set; } = new List<ClassLink>();
        public List<Message> Messages { get; set; } = new List<Message>();
        public List<Message> OfficeShares { get; set; } = new List<Message>();
        public List<Exam> Exams { get; set; } = new List<Exam>();
        public List<ExamKey> ExamKeys { get; set; } = new List<ExamKey>();
        public List<ExamAnswer> ExamAnswers { get; set; } = new List<ExamAnswer>();
        public List<Gift> Gifts { get; set; } = new List<Gift>();
        public List<GiftClaim> GiftClaims { get; set; } = new List<GiftClaim>();
        public List<PollQuestion> PollQuestions { get; set; } = new List<PollQuestion>();
        public List<PollAnswer> PollAnswers { get; set; } = new List<PollAnswer>();
        public Election Election { get; set; } = new Election();
        public List<Vote> Votes { get; set; } = new List<Vote>();
        public List<Food> Foods { get; set; } = new List<Food>();
        public List<FoodOrder> FoodOrders { get; set; } = new List<FoodOrder>();
        public List<Payment> Payments { get; set; } = new List<Payment>();
        public List<Consultation> Consultations { get; set; } = new List<Consultation>();
        public List<AssistantNote> AssistantNotes { get; set; } = new List<AssistantNote>();
        public List<PersonalNote> PersonalNotes { get; set; } = new List<PersonalNote>();
        public List<Report> Reports { get; set; } = new List<Report>();
        public List<TaxiService> TaxiServices { get; set; } = new List<TaxiService>();
        public List<Notice> Notices { get; set; } = new List<Notice>();
    }

    public static class Store
    {
        // One request at a time reads or changes the data.
        public static readonly object Gate = new object();

        public static Data Data;

        public static void Load(string path)
        {
            string text = File.ReadAllText(path).Replace("@today", Today());
            Data = JsonSerializer.Deserialize<Data>(text, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }

        /// <summary>
        /// The next free id of a list: one more than the largest.
        /// </summary>
        public static int NextId<T>(List<T> list, Func<T, long> id)
        {
            return (int)list.Select(id).DefaultIfEmpty(0).Max() + 1;
        }

        public static User User(long id)
        {
            return Data.Users.FirstOrDefault(u => u.Id == id);
        }

        public static string Name(long id)
        {
            return User(id)?.FullName ?? "";
        }

        public static User Student(long id)
        {
            User user = User(id);
            return user?.Role == "Student" ? user : null;
        }

        public static SchoolClass Class(int id)
        {
            return Data.Classes.FirstOrDefault(c => c.Id == id);
        }

        public static string LevelName(int levelId)
        {
            return Data.Levels.FirstOrDefault(l => l.Id == levelId)?.Name ?? "";
        }

        public static string CourseName(int id)
        {
            return Data.Courses.FirstOrDefault(c => c.Id == id)?.Name ?? "";
        }

        public static TeacherClass TeacherClass(int id)
        {
            return Data.TeacherClasses.FirstOrDefault(t => t.Id == id);
        }

        /// <summary>
        /// The teacher-classes (course and teacher) of a student's class.
        /// </summary>
        public static List<TeacherClass> ClassCourses(int classId)
        {
            return Data.TeacherClasses.Where(t => t.ClassId == classId).ToList();
        }

        public static List<User> StudentsOf(int classId)
        {
            return Data.Users.Where(u => u.Role == "Student" && u.ClassId == classId).OrderBy(u => u.FullName).ToList();
        }

        /// <summary>
        /// A date in the Persian calendar as the pages show and compare it: yyyy/MM/dd.
        /// </summary>
        public static string PersianDate(DateTime time)
        {
            PersianCalendar pc = new PersianCalendar();
            return pc.GetYear(time).ToString("0000") + "/" + pc.GetMonth(time).ToString("00") + "/" + pc.GetDayOfMonth(time).ToString("00");
        }

        public static string Today()
        {
            return PersianDate(DateTime.Now);
        }

        public static string NowText()
        {
            return Today() + " " + DateTime.Now.ToString("HH:mm");
        }

        /// <summary>
        /// A date the app sends (yyyy/MM/dd in the Persian calendar), or today when it sends none.
        /// </summary>
        public static string DateOrToday(string date)
        {
            return string.IsNullOrWhiteSpace(date) ? Today() : date.Trim();
        }
    }
}
