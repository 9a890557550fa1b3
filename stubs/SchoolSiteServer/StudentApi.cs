// Stand-in for the school site's sign-in and student calls (api/UserApp/...) that the MAUI app's
// RestController classes make; each answer is computed from the in-memory store and the request.
namespace SchoolSiteServer
{
    public static class StudentApi
    {
        private static Data D => Store.Data;

        public static void Map(WebApplication app)
        {
            Program.Map(app, "GetLogin", Login);
            Program.Map(app, "SetNewPassword", SetNewPassword);
            Program.Map(app, "GetNewAction", NewAction);
            Program.Map(app, "GetPersonalNoteBook", PersonalNoteBook);
            Program.Map(app, "GetTeachers", Teachers);
            Program.Map(app, "GetEnterClass", EnterClass);
            Program.Map(app, "GetGradesBook", GradesBook);
            Program.Map(app, "GetStudentAbsents", StudentAbsents);
            Program.Map(app, "GetHomeWorksBook", HomeWorksBook);
            Program.Map(app, "GetReplyStudentToHomeWork", ReplyStudentToHomeWork);
            Program.Map(app, "GetPointsBook", PointsBook);
            Program.Map(app, "GetGiftsBook", GiftsBook);
            Program.Map(app, "GetClassActivation", ClassActivation);
            Program.Map(app, "GetExamDateBook", ExamDateBook);
            Program.Map(app, "GetEducationContent", EducationContent);
            Program.Map(app, "GetTaxiServiceDriverPosition", TaxiServiceDriverPosition);
            Program.Map(app, "GetChatBook", ChatBook);
            Program.Map(app, "GetPayments", Payments);
            Program.Map(app, "GetPolling", Polling);
            Program.Map(app, "GetSchoolPollingDo", SchoolPollingDo);
            Program.Map(app, "GetConsultation", GetConsultation);
            Program.Map(app, "GetAssistant", Assistant);
            Program.Map(app, "GetFoodOrderBook", FoodOrderBook);
            Program.Map(app, "GetExamSheet", ExamSheet);
            Program.Map(app, "GetOldExamSheet", OldExamSheet);
            Program.Map(app, "GetOldExamResults", OldExamResults);
        }

        static object Login(Query q)
        {
            string userName = q.Text("UserName");
            User user = D.Users.FirstOrDefault(u => string.Equals(u.UserName, userName, StringComparison.OrdinalIgnoreCase) && u.Password == q.Text("Password"));
            if (user == null)
            {
                return new { Id = 0, Message = "نام کاربری یا رمز عبور اشتباه است." };
            }
            return new { user.Id, Name = user.FullName, user.Role };
        }

        static object SetNewPassword(Query q)
        {
            User user = Store.User(q.Long("UserId"));
            if (user == null)
            {
                return "کاربر یافت نشد.";
            }
            if (user.Password != q.Text("OldPassword"))
            {
                return "رمز فعلی اشتباه است.";
            }
            if (q.Text("NewPassword").Length == 0)
            {
                return "رمز جدید نمی تواند خالی باشد.";
            }
            user.Password = q.Text("NewPassword");
            return "رمز ورود با موفقیت تغییر یافت.";
        }

        /// <summary>
        /// What is new for the user: the notices meant for them that they have not been shown yet
        /// (shown once), and the messages to them that they have not read.
        /// </summary>
        static object NewAction(Query q)
        {
            User user = Store.User(q.Long("UserId"));
            List<object> list = new List<object>();
            if (user == null)
            {
                return list;
            }
            foreach (Notice notice in D.Notices.Where(n => !n.SeenBy.Contains(user.Id)
                && (n.Role == null || n.Role == user.Role)
                && (n.ClassId == 0 || n.ClassId == user.ClassId)
                && (n.UserId == 0 || n.UserId == user.Id)).ToList())
            {
                notice.SeenBy.Add(user.Id);
                list.Add(new { notice.Id, notice.Title, notice.CreatorName, notice.Date });
            }
            foreach (Message m in D.Messages.Concat(D.OfficeShares).Where(m => m.ReceiverId == user.Id && !m.Visit))
            {
                list.Add(new { m.Id, Title = "پیام جدید: " + m.Text, CreatorName = Store.Name(m.SenderId), m.Date });
            }
            return list;
        }

        /// <summary>
        /// Id deletes that note of the user, a title adds one, and no title lists the user's notes.
        /// </summary>
        static object PersonalNoteBook(Query q)
        {
            long userId = q.Long("UserId");
            int id = q.Int("Id");
            if (id != 0)
            {
                PersonalNote note = D.PersonalNotes.FirstOrDefault(n => n.Id == id && n.UserId == userId);
                if (note == null)
                {
                    return "یادداشت یافت نشد.";
                }
                D.PersonalNotes.Remove(note);
                return "یادداشت حذف شد.";
            }
            if (q.Text("Title").Length > 0)
            {
                if (Store.User(userId) == null)
                {
                    return "کاربر یافت نشد.";
                }
                D.PersonalNotes.Add(new PersonalNote
                {
                    Id = Store.NextId(D.PersonalNotes, n => n.Id),
                    UserId = userId,
                    Title = q.Text("Title"),
                    Body = q.Text("Body"),
                    AlertDate = Store.DateOrToday(q.Text("AlertDate")),
                    Date = Store.Today()
                });
                return "یادداشت ثبت شد.";
            }
            return D.PersonalNotes.Where(n => n.UserId == userId).OrderBy(n => n.AlertDate)
                .Select(n => new { n.Id, n.Title, n.Body, n.AlertDate, RegistrationDatePersian = n.Date }).ToList();
        }

        /// <summary>
        /// A student's teachers, or for anyone else the school staff but themselves.
        /// </summary>
        static object Teachers(Query q)
        {
            User user = Store.User(q.Long("UserId"));
            if (user == null)
            {
                return new List<object>();
            }
            IEnumerable<User> people = user.Role == "Student"
                ? Store.ClassCourses(user.ClassId).Select(t => Store.User(t.TeacherId)).Where(t => t != null).Distinct()
                : D.Users.Where(u => u.Role != "Student" && u.Id != user.Id);
            return people.Select(u => new { u.Id, u.FullName }).ToList();
        }

        /// <summary>
        /// The online class links of a student's class, or of a teacher's classes.
        /// </summary>
        static object EnterClass(Query q)
        {
            User user = Store.User(q.Long("UserId"));
            List<object> list = new List<object>();
            if (user == null)
            {
                return list;
            }
            foreach (ClassLink link in D.ClassLinks)
            {
                TeacherClass tc = Store.TeacherClass(link.TeacherClassId);
                if (tc == null || (user.Role == "Student" ? tc.ClassId != user.ClassId : tc.TeacherId != user.Id))
                {
                    continue;
                }
                SchoolClass c = Store.Class(tc.ClassId);
                list.Add(new
                {
                    link.Title,
                    Body = link.Body + " (" + Store.CourseName(tc.CourseId) + ")",
                    link.ClassUrl,
                    link.IsActive,
                    c.LevelId,
                    Level = Store.LevelName(c.LevelId),
                    ClassId = c.Id,
                    Class = c.Name
                });
            }
            return list;
        }

        static object GradesBook(Query q)
        {
            long studentId = q.Long("StudentId");
            return D.Grades.Where(g => g.StudentId == studentId).OrderBy(g => g.Date)
                .Select(g => new
                {
                    Grade = g.Value,
                    GradeDescription = g.Description,
                    g.CourseId,
                    CourseName = Store.CourseName(g.CourseId),
                    g.GradeType,
                    DateTimeGrade = g.Date
                }).ToList();
        }

        /// <summary>
        /// ReadWrite 1 lists the student's absences, 2 records the explanation ReplyText of absence
        /// Id, and 3 reports the student absent today.
        /// </summary>
        static object StudentAbsents(Query q)
        {
            User student = Store.Student(q.Long("StudentId"));
            if (student == null)
            {
                return q.Int("ReadWrite") == 1 ? new List<object>() : "دانش آموز یافت نشد.";
            }
            switch (q.Int("ReadWrite"))
            {
                case 2:
                    Absence absence = D.Absences.FirstOrDefault(a => a.Id == q.Int("Id") && a.StudentId == student.Id);
                    if (absence == null)
                    {
                        return "غیبت یافت نشد.";
                    }
                    if (q.Text("ReplyText").Length == 0)
                    {
                        return "متن توضیح نمی تواند خالی باشد.";
                    }
                    absence.Reply = q.Text("ReplyText");
                    return "توضیح غیبت ثبت شد.";
                case 3:
                    if (D.Absences.Any(a => a.StudentId == student.Id && a.Date == Store.Today() && a.CourseId == 0))
                    {
                        return "غیبت امروز قبلا اعلام شده است.";
                    }
                    D.Absences.Add(new Absence { Id = Store.NextId(D.Absences, a => a.Id), StudentId = student.Id, Absent = 1, Date = Store.Today() });
                    return "غیبت امروز ثبت شد، دلیل غیبت را در لیست ثبت کنید.";
                default:
                    return D.Absences.Where(a => a.StudentId == student.Id).OrderByDescending(a => a.Date)
                        .Select(a => new { a.Id, Absent = a.Absent.ToString(), a.Reply, RegistrationDatePersian = a.Date }).ToList();
            }
        }

        static object HomeWorksBook(Query q)
        {
            User student = Store.Student(q.Long("StudentId"));
            List<object> list = new List<object>();
            if (student == null)
            {
                return list;
            }
            foreach (TeacherClass tc in Store.ClassCourses(student.ClassId))
            {
                foreach (Post h in D.Homework.Where(h => h.TeacherClassId == tc.Id).OrderByDescending(h => h.Date))
                {
                    list.Add(new
                    {
                        h.Id,
                        h.Title,
                        HomeworkText = h.Text,
                        HomeworkFilePath = q.Link("Homework", h.File),
                        HomeworkFileName = string.IsNullOrEmpty(h.File) ? null : h.File,
                        CourseName = Store.CourseName(tc.CourseId),
                        TeacherName = Store.Name(tc.TeacherId),
                        RegistrationDatePersian = h.Date
                    });
                }
            }
            return list;
        }

        /// <summary>
        /// flag 3 lists the student's replies to HomeWorkId, 4 adds one (the file was uploaded to the
        /// FTP folder Homework), and 1 deletes the reply whose id comes in HomeWorkId.
        /// </summary>
        static object ReplyStudentToHomeWork(Query q)
        {
            User student = Store.Student(q.Long("StudentId"));
            int homeworkId = q.Int("HomeWorkId");
            int flag = q.Int("flag");
            if (student == null)
            {
                return flag == 3 ? new List<object>() : "دانش آموز یافت نشد.";
            }
            if (flag == 1)
            {
                HomeworkReply reply = D.HomeworkReplies.FirstOrDefault(r => r.Id == homeworkId && r.StudentId == student.Id);
                if (reply == null)
                {
                    return "پاسخ یافت نشد.";
                }
                D.HomeworkReplies.Remove(reply);
                return "پاسخ حذف شد.";
            }
            if (flag == 4)
            {
                Post homework = D.Homework.FirstOrDefault(h => h.Id == homeworkId);
                if (homework == null || Store.TeacherClass(homework.TeacherClassId)?.ClassId != student.ClassId)
                {
                    return "تکلیف یافت نشد.";
                }
                if (q.Text("Title").Length == 0 && q.Text("Text").Length == 0)
                {
                    return "عنوان یا متن پاسخ نمی تواند خالی باشد.";
                }
                D.HomeworkReplies.Add(new HomeworkReply
                {
                    Id = Store.NextId(D.HomeworkReplies, r => r.Id),
                    HomeworkId = homeworkId,
                    StudentId = student.Id,
                    Title = q.Text("Title"),
                    Text = q.Text("Text"),
                    File = q.Text("File"),
                    Date = Store.Today()
                });
                return "پاسخ تکلیف ثبت شد.";
            }
            return D.HomeworkReplies.Where(r => r.HomeworkId == homeworkId && r.StudentId == student.Id)
                .Select(r => new
                {
                    r.Id,
                    r.HomeworkId,
                    r.Title,
                    HomeworkText = r.Text,
                    HomeworkFile = string.IsNullOrEmpty(r.File) ? null : r.File,
                    HomeworkDownloadFile = q.Link("Homework", r.File),
                    TeacherReply = string.IsNullOrEmpty(r.TeacherReply) ? null : r.TeacherReply,
                    RegistrationDatePersian = r.Date
                }).ToList();
        }

        /// <summary>
        /// The score a student has spent on gifts.
        /// </summary>
        static int SpentScore(long studentId)
        {
            return D.GiftClaims.Where(c => c.StudentId == studentId).Sum(c => c.Score);
        }

        /// <summary>
        /// The student's points summed per course; PointResult is the score spent on gifts.
        /// </summary>
        static object PointsBook(Query q)
        {
            long studentId = q.Long("StudentId");
            int spent = SpentScore(studentId);
            return D.Points.Where(p => p.StudentId == studentId).GroupBy(p => p.CourseId)
                .Select(g => new { CourseId = g.Key, CourseName = Store.CourseName(g.Key), PointSum = g.Sum(p => p.Value), PointResult = spent }).ToList();
        }

        /// <summary>
        /// GiftId 0 lists the gifts (StudentId is the student's own id on a gift they chose, else 0);
        /// a GiftId spends the student's remaining score on that gift.
        /// </summary>
        static object GiftsBook(Query q)
        {
            User student = Store.Student(q.Long("StudentId"));
            int giftId = q.Int("GiftId");
            if (student == null)
            {
                return giftId == 0 ? new List<object>() : "دانش آموز یافت نشد.";
            }
            if (giftId != 0)
            {
                Gift gift = D.Gifts.FirstOrDefault(g => g.Id == giftId);
                if (gift == null)
                {
                    return "جایزه یافت نشد.";
                }
                int remaining = D.Points.Where(p => p.StudentId == student.Id).Sum(p => p.Value) - SpentScore(student.Id);
                if (D.GiftClaims.Count(c => c.GiftId == gift.Id && c.StudentId == student.Id) >= gift.UseTime)
                {
                    return "این جایزه را قبلا انتخاب کرده اید.";
                }
                if (D.GiftClaims.Count(c => c.GiftId == gift.Id) >= gift.MaxCount)
                {
                    return "این جایزه تمام شده است.";
                }
                if (remaining < gift.Score)
                {
                    return "امتیاز شما (" + remaining + ") برای این جایزه کافی نیست.";
                }
                D.GiftClaims.Add(new GiftClaim { Id = Store.NextId(D.GiftClaims, c => c.Id), GiftId = gift.Id, StudentId = student.Id, Score = gift.Score, Date = Store.Today() });
                return "جایزه " + gift.Title + " انتخاب شد و " + gift.Score + " امتیاز از امتیاز شما کم شد.";
            }
            List<object> list = new List<object>();
            foreach (Gift gift in D.Gifts)
            {
                GiftClaim claim = D.GiftClaims.LastOrDefault(c => c.GiftId == gift.Id && c.StudentId == student.Id);
                list.Add(new
                {
                    StudentId = claim == null ? 0 : student.Id,
                    GiftId = gift.Id,
                    gift.Title,
                    gift.Description,
                    GiftScore = gift.Score.ToString(),
                    gift.Image,
                    ImagePath = string.IsNullOrEmpty(gift.Image) ? null : gift.Image,
                    ScoreMaxCount = gift.MaxCount.ToString(),
                    ScoreUseTime = gift.UseTime.ToString(),
                    UseScore = D.GiftClaims.Where(c => c.GiftId == gift.Id && c.StudentId == student.Id).Sum(c => c.Score).ToString(),
                    GiftExists = (gift.MaxCount - D.GiftClaims.Count(c => c.GiftId == gift.Id)).ToString(),
                    IsActive = claim != null && claim.IsActive ? "true" : "false"
                });
            }
            return list;
        }

        /// <summary>
        /// The posts of one kind (homework, activities, education content) to a student's class,
        /// newest first, with their teacher-class.
        /// </summary>
        static IEnumerable<(Post Post, TeacherClass Tc)> ClassPosts(List<Post> posts, long studentId)
        {
            User student = Store.Student(studentId);
            if (student == null)
            {
                return Enumerable.Empty<(Post, TeacherClass)>();
            }
            return posts.Select(p => (Post: p, Tc: Store.TeacherClass(p.TeacherClassId)))
                .Where(x => x.Tc != null && x.Tc.ClassId == student.ClassId)
                .OrderByDescending(x => x.Post.Date).ToList();
        }

        static object ClassActivation(Query q)
        {
            return ClassPosts(D.Activities, q.Long("StudentId")).Select(x => new
            {
                ClassActivityTitle = x.Post.Title + " (" + Store.CourseName(x.Tc.CourseId) + ")",
                ClassActivityText = x.Post.Text,
                ClassActivityFile = string.IsNullOrEmpty(x.Post.File) ? null : x.Post.File,
                ClassActivityPath = q.Link("ClassActivity", x.Post.File),
                RegistrationDate = x.Post.Date
            }).ToList();
        }

        static object EducationContent(Query q)
        {
            return ClassPosts(D.EducationContents, q.Long("StudentId")).Select(x => new
            {
                x.Post.Title,
                Description = x.Post.Text,
                x.Tc.CourseId,
                CourseName = Store.CourseName(x.Tc.CourseId),
                EducationContentFile = string.IsNullOrEmpty(x.Post.File) ? null : x.Post.File,
                EducationContentPath = q.Link("EducationContent", x.Post.File),
                IsActive = true,
                RegistrationDate = x.Post.Date,
                TeacherName = Store.Name(x.Tc.TeacherId)
            }).ToList();
        }

        static object ExamDateBook(Query q)
        {
            User student = Store.Student(q.Long("StudentId"));
            if (student == null)
            {
                return new List<object>();
            }
            return D.ExamDates.Select(e => (E: e, Tc: Store.TeacherClass(e.TeacherClassId)))
                .Where(x => x.Tc != null && x.Tc.ClassId == student.ClassId)
                .OrderBy(x => x.E.Date)
                .Select(x => new { Title = x.E.Title + " (" + Store.CourseName(x.Tc.CourseId) + ")", x.E.Body, RegistrationDate = x.E.Date }).ToList();
        }

        /// <summary>
        /// The school bus driver of the student and where the bus was last seen, or a message with
        /// "خطا" (error), which the page looks for.
        /// </summary>
        static object TaxiServiceDriverPosition(Query q)
        {
            TaxiService taxi = D.TaxiServices.FirstOrDefault(t => t.StudentId == q.Long("StudentId"));
            if (taxi == null)
            {
                return "خطا: برای این دانش آموز سرویس مدرسه ثبت نشده است.";
            }
            return new { taxi.DriverName, taxi.DriverMobile, taxi.Lat, taxi.Lng, RegistrationDate = taxi.Date };
        }

        /// <summary>
        /// Id deletes that message of the student, a TeacherId with a Message sends one to that
        /// teacher, and otherwise the student's messages are listed (ReceiverName is the teacher's
        /// name either way) and those to the student are marked read.
        /// </summary>
        static object ChatBook(Query q)
        {
            User student = Store.Student(q.Long("StudentId"));
            if (student == null)
            {
                return q.Int("Id") == 0 && q.Long("TeacherId") == 0 ? new List<object>() : "دانش آموز یافت نشد.";
            }
            if (q.Int("Id") != 0)
            {
                Message message = D.Messages.FirstOrDefault(m => m.Id == q.Int("Id") && (m.SenderId == student.Id || m.ReceiverId == student.Id));
                if (message == null)
                {
                    return "پیام یافت نشد.";
                }
                D.Messages.Remove(message);
                return "پیام حذف شد.";
            }
            if (q.Long("TeacherId") != 0)
            {
                User teacher = Store.User(q.Long("TeacherId"));
                if (teacher == null || teacher.Role != "Teacher")
                {
                    return "معلم یافت نشد.";
                }
                if (q.Text("Message").Length == 0)
                {
                    return "متن پیام نمی تواند خالی باشد";
                }
                D.Messages.Add(new Message
                {
                    Id = Store.NextId(D.Messages, m => m.Id),
                    SenderId = student.Id,
                    ReceiverId = teacher.Id,
                    Title = student.FullName,
                    Text = q.Text("Message"),
                    Date = Store.NowText()
                });
                return "پیام شما برای " + teacher.FullName + " ارسال شد.";
            }
            List<Message> mine = D.Messages.Where(m => m.SenderId == student.Id || m.ReceiverId == student.Id).OrderBy(m => m.Date).ToList();
            var list = mine.Select(m => new
            {
                m.Id,
                Title = Store.Name(m.SenderId),
                Message = m.Text,
                m.ReceiverId,
                ReceiverName = Store.Name(m.SenderId == student.Id ? m.ReceiverId : m.SenderId),
                CreatorUserId = m.SenderId,
                m.Visit,
                IsActive = true,
                Url = q.Link("Message", m.File),
                RegistrationDate = m.Date
            }).ToList();
            foreach (Message m in mine.Where(m => m.ReceiverId == student.Id))
            {
                m.Visit = true;
            }
            return list;
        }

        static object Payments(Query q)
        {
            long studentId = q.Long("StudentId");
            return D.Payments.Where(p => p.StudentId == studentId)
                .Select(p => new { SchoolId = D.School.Id, AppUserId = p.StudentId, p.Amount, p.Description, p.PeyType, p.PayId, p.PayFor, RegistrationDate = p.Date, p.IsActive }).ToList();
        }

        /// <summary>
        /// Reply 0 lists the poll questions the student has not answered; Reply 1 to 5 answers
        /// question Id.
        /// </summary>
        static object Polling(Query q)
        {
            long studentId = q.Long("StudentId");
            int reply = q.Int("Reply");
            if (Store.Student(studentId) == null)
            {
                return reply == 0 ? new List<object>() : "دانش آموز یافت نشد.";
            }
            if (reply != 0)
            {
                PollQuestion question = D.PollQuestions.FirstOrDefault(p => p.Id == q.Int("Id"));
                string[] replies = question == null ? null : new[] { question.Reply1, question.Reply2, question.Reply3, question.Reply4, question.Reply5 };
                if (question == null || reply < 1 || reply > 5 || string.IsNullOrEmpty(replies[reply - 1]))
                {
                    return "گزینه یافت نشد.";
                }
                D.PollAnswers.RemoveAll(a => a.QuestionId == question.Id && a.StudentId == studentId);
                D.PollAnswers.Add(new PollAnswer { QuestionId = question.Id, StudentId = studentId, Reply = reply });
                return "پاسخ شما ثبت شد.";
            }
            return D.PollQuestions.Where(p => !D.PollAnswers.Any(a => a.QuestionId == p.Id && a.StudentId == studentId))
                .Select(p => new
                {
                    p.Id,
                    p.PollingId,
                    p.Question,
                    p.QuestionUrl,
                    VideoImageDownloadFile = p.QuestionUrl,
                    Reply1 = NullIfEmpty(p.Reply1),
                    Reply2 = NullIfEmpty(p.Reply2),
                    Reply3 = NullIfEmpty(p.Reply3),
                    Reply4 = NullIfEmpty(p.Reply4),
                    Reply5 = NullIfEmpty(p.Reply5)
                }).ToList();
        }

        static string NullIfEmpty(string text)
        {
            return string.IsNullOrEmpty(text) ? null : text;
        }

        /// <summary>
        /// Id 0 lists the candidates while the election is open and the student has votes left; with
        /// an Id, Vote 1 votes for that candidate and Vote 0 takes the vote back.
        /// </summary>
        static object SchoolPollingDo(Query q)
        {
            long studentId = q.Long("StudentId");
            Election election = D.Election;
            int used = D.Votes.Count(v => v.StudentId == studentId);
            if (q.Int("Id") == 0)
            {
                if (!election.IsOpen || Store.Student(studentId) == null || used >= election.PollCount)
                {
                    return new List<object>();
                }
                return election.Candidates.Select(c => new { election.PollCount, c.Id, c.FullName, c.Description, c.Image, VideoImageDownloadFile = c.Image }).ToList();
            }
            Candidate candidate = election.Candidates.FirstOrDefault(c => c.Id == q.Int("Id"));
            if (!election.IsOpen || candidate == null || Store.Student(studentId) == null)
            {
                return "انتخاباتی در جریان نیست.";
            }
            bool voted = D.Votes.Any(v => v.StudentId == studentId && v.CandidateId == candidate.Id);
            if (q.Int("Vote") == 0)
            {
                if (!voted)
                {
                    return "به " + candidate.FullName + " رای نداده اید.";
                }
                D.Votes.RemoveAll(v => v.StudentId == studentId && v.CandidateId == candidate.Id);
                return "رای شما به " + candidate.FullName + " پس گرفته شد.";
            }
            if (voted)
            {
                return "قبلا به " + candidate.FullName + " رای داده اید.";
            }
            if (used >= election.PollCount)
            {
                return "حداکثر " + election.PollCount + " نفر را می توانید انتخاب کنید.";
            }
            D.Votes.Add(new Vote { CandidateId = candidate.Id, StudentId = studentId });
            return "رای شما به " + candidate.FullName + " ثبت شد (" + (used + 1) + " از " + election.PollCount + ").";
        }

        /// <summary>
        /// Id deletes that request of the student, a RequestText adds one of RequestType (0
        /// educational, 1 disciplinary), and otherwise the student's requests are listed.
        /// </summary>
        static object GetConsultation(Query q)
        {
            long studentId = q.Long("StudentId");
            int id = q.Int("Id");
            if (Store.Student(studentId) == null)
            {
                return id == 0 && q.Text("RequestText").Length == 0 ? new List<object>() : "دانش آموز یافت نشد.";
            }
            if (id != 0)
            {
                Consultation c = D.Consultations.FirstOrDefault(x => x.Id == id && x.StudentId == studentId);
                if (c == null)
                {
                    return "درخواست یافت نشد.";
                }
                D.Consultations.Remove(c);
                return "درخواست حذف شد.";
            }
            if (q.Text("RequestText").Length > 0)
            {
                int type = q.Int("RequestType");
                if (type != 0 && type != 1)
                {
                    return "نوع درخواست را انتخاب کنید.";
                }
                D.Consultations.Add(new Consultation { Id = Store.NextId(D.Consultations, x => x.Id), StudentId = studentId, RequestType = type, RequestText = q.Text("RequestText"), Date = Store.Today() });
                return "درخواست مشاوره ثبت شد.";
            }
            return D.Consultations.Where(c => c.StudentId == studentId).OrderByDescending(c => c.Date)
                .Select(c => new
                {
                    c.Id,
                    RequestBy = c.StudentId,
                    RequestType = c.RequestType.ToString(),
                    c.RequestText,
                    c.ReplyBy,
                    c.ReplyText,
                    IsDisplay = true,
                    IsActive = true,
                    RegistrationDatePersian = c.Date
                }).ToList();
        }

        static object Assistant(Query q)
        {
            long studentId = q.Long("StudentId");
            return D.AssistantNotes.Where(n => n.StudentId == studentId).OrderByDescending(n => n.Date)
                .Select(n => new { n.Type, n.Body, RegistrationDate = n.Date }).ToList();
        }

        /// <summary>
        /// flag 3 lists the student's orders; flag 0 lists today's menu, or with a FoodListsId orders
        /// Count of it (OrderId 0) or changes the student's order OrderId of today.
        /// </summary>
        static object FoodOrderBook(Query q)
        {
            User student = Store.Student(q.Long("StudentId"));
            int foodId = q.Int("FoodListsId");
            int orderId = q.Int("OrderId");
            if (student == null)
            {
                return foodId == 0 ? new List<object>() : "دانش آموز یافت نشد.";
            }
            string today = Store.Today();
            if (q.Int("flag") == 3)
            {
                return D.FoodOrders.Where(o => o.StudentId == student.Id).OrderByDescending(o => o.Date)
                    .Select(o =>
                    {
                        Food food = D.Foods.FirstOrDefault(f => f.Id == o.FoodId);
                        return new { o.Id, food?.Title, Fi = food?.Fi ?? 0, o.Count, IsActive = o.IsPaid ? "پرداخت شده" : "پرداخت نشده", o.Date };
                    }).ToList();
            }
            if (foodId == 0)
            {
                return D.Foods.Select(f => new
                {
                    f.Id,
                    f.Title,
                    f.Description,
                    f.Count,
                    Fi = f.Fi.ToString(),
                    balance = (f.Count - D.FoodOrders.Where(o => o.FoodId == f.Id && o.Date == today).Sum(o => o.Count)).ToString()
                }).ToList();
            }
            Food chosen = D.Foods.FirstOrDefault(f => f.Id == foodId && f.Fi > 0);
            int count = q.Int("Count");
            if (chosen == null)
            {
                return "غذا یافت نشد.";
            }
            if (count < 1)
            {
                return "تعداد سفارش باید حداقل یک باشد.";
            }
            FoodOrder order = null;
            if (orderId != 0)
            {
                order = D.FoodOrders.FirstOrDefault(o => o.Id == orderId && o.StudentId == student.Id);
                if (order == null || order.Date != today || order.IsPaid)
                {
                    return "فقط سفارش پرداخت نشده امروز را می توانید تغییر دهید.";
                }
            }
            int left = chosen.Count - D.FoodOrders.Where(o => o.FoodId == chosen.Id && o.Date == today && o != order).Sum(o => o.Count);
            if (count > left)
            {
                return "از " + chosen.Title + " فقط " + left + " عدد باقی مانده است.";
            }
            if (order != null)
            {
                order.FoodId = chosen.Id;
                order.Count = count;
                return "سفارش شما به " + chosen.Title + " " + count + " عدد تغییر یافت.";
            }
            D.FoodOrders.Add(new FoodOrder { Id = Store.NextId(D.FoodOrders, o => o.Id), StudentId = student.Id, FoodId = chosen.Id, Count = count, Date = today });
            return "سفارش " + chosen.Title + " " + count + " عدد ثبت شد، مبلغ: " + (chosen.Fi * count).ToString("N0");
        }

        /// <summary>
        /// Whether the exam is meant for the student: their class, or their level for a level exam.
        /// </summary>
        public static bool ExamFor(Exam exam, User student)
        {
            TeacherClass tc = Store.TeacherClass(exam.TeacherClassId);
            if (tc == null || student == null)
            {
                return false;
            }
            if (!exam.ExamLevel)
            {
                return tc.ClassId == student.ClassId;
            }
            return Store.Class(student.ClassId)?.LevelId == Store.Class(tc.ClassId)?.LevelId
                && Store.ClassCourses(student.ClassId).Any(t => t.CourseId == tc.CourseId);
        }

        static string NowTime()
        {
            return DateTime.Now.ToString("HH:mm");
        }

        public static bool IsOpen(Exam exam)
        {
            return exam.Date == Store.Today() && string.CompareOrdinal(exam.StartTime, NowTime()) <= 0 && string.CompareOrdinal(NowTime(), exam.EndTime) <= 0;
        }

        public static bool HasEnded(Exam exam)
        {
            return string.CompareOrdinal(exam.Date, Store.Today()) < 0 || (exam.Date == Store.Today() && string.CompareOrdinal(exam.EndTime, NowTime()) < 0);
        }

        /// <summary>
        /// Whether the student's own time (ExamDuration minutes from their first answer) is over.
        /// </summary>
        static bool TimeUsed(Exam exam, long studentId)
        {
            List<ExamAnswer> answers = D.ExamAnswers.Where(a => a.ExamId == exam.Id && a.StudentId == studentId).ToList();
            return exam.Duration > 0 && answers.Count > 0 && DateTime.Now > answers.Min(a => a.Time).AddMinutes(exam.Duration);
        }

        static object ExamRow(Query q, Exam exam, long studentId)
        {
            TeacherClass tc = Store.TeacherClass(exam.TeacherClassId);
            List<ExamAnswer> answers = D.ExamAnswers.Where(a => a.ExamId == exam.Id && a.StudentId == studentId).ToList();
            return new
            {
                exam.Id,
                exam.Title,
                CourseName = Store.CourseName(tc.CourseId),
                ExamFilePath = NullIfEmpty(exam.File),
                ExamDownloadFile = q.Link("Exam", exam.File),
                exam.StartTime,
                exam.EndTime,
                ExampleCount = exam.QuestionCount,
                exam.IsNegativePoint,
                ExamDuration = exam.Duration.ToString(),
                RegistrationDatePersian = exam.Date,
                startExam = answers.Count == 0 ? null : answers.Min(a => a.Time).ToString("HH:mm"),
                endExam = answers.Count == 0 ? null : answers.Max(a => a.Time).ToString("HH:mm")
            };
        }

        /// <summary>
        /// ExamId 0 lists the exams open now to the student; otherwise records AnswerKey (1 to 4) as
        /// the student's answer to QuestionNo.
        /// </summary>
        static object ExamSheet(Query q)
        {
            User student = Store.Student(q.Long("StudentId"));
            long examId = q.Long("ExamId");
            if (examId == 0)
            {
                return D.Exams.Where(e => ExamFor(e, student) && IsOpen(e) && !TimeUsed(e, student.Id)).Select(e => ExamRow(q, e, student.Id)).ToList();
            }
            Exam exam = D.Exams.FirstOrDefault(e => e.Id == examId);
            if (exam == null || !ExamFor(exam, student))
            {
                return "آزمون یافت نشد.";
            }
            if (!IsOpen(exam))
            {
                return "زمان آزمون نیست.";
            }
            if (TimeUsed(exam, student.Id))
            {
                return "زمان آزمون شما به پایان رسیده است.";
            }
            int questionNo = q.Int("QuestionNo");
            int key = q.Int("AnswerKey");
            if (questionNo < 1 || questionNo > exam.QuestionCount || key < 1 || key > 4)
            {
                return "شماره سوال یا گزینه نادرست است.";
            }
            D.ExamAnswers.RemoveAll(a => a.ExamId == exam.Id && a.StudentId == student.Id && a.QuestionNo == questionNo);
            D.ExamAnswers.Add(new ExamAnswer { ExamId = exam.Id, StudentId = student.Id, QuestionNo = questionNo, AnswerKey = key, Time = DateTime.Now });
            return "پاسخ های شما تا سوال " + questionNo + " ثبت شد.";
        }

        /// <summary>
        /// The student's exams that have ended or that they have answered, with the times of their
        /// first and last answers.
        /// </summary>
        static object OldExamSheet(Query q)
        {
            User student = Store.Student(q.Long("StudentId"));
            return D.Exams.Where(e => ExamFor(e, student) && (HasEnded(e) || D.ExamAnswers.Any(a => a.ExamId == e.Id && a.StudentId == student.Id))).OrderByDescending(e => e.Date).Select(e => ExamRow(q, e, student.Id)).ToList();
        }

        /// <summary>
        /// flag 0: the student's result in the exam (counts, percentages, and their rank as
        /// ExamScore); flag 1: every question with the student's answer and the key.
        /// </summary>
        static object OldExamResults(Query q)
        {
            long studentId = q.Long("StudentId");
            Exam exam = D.Exams.FirstOrDefault(e => e.Id == q.Long("ExamId"));
            if (exam == null)
            {
                return new List<object>();
            }
            if (q.Int("flag") == 1)
            {
                return Answers(exam, studentId);
            }
            ExamScore score = Ranking(exam).FirstOrDefault(s => s.StudentId == studentId);
            if (score == null)
            {
                return new List<object>();
            }
            return new List<object>
            {
                new
                {
                    ResultCourseName = Store.CourseName(Store.TeacherClass(exam.TeacherClassId)?.CourseId ?? 0) + " - " + exam.Title,
                    FinalPercent = score.Final,
                    FinalRawPercentNegative = score.FinalNegative,
                    ResultTrue = score.True,
                    percentTrue = score.PercentTrue,
                    ResultFalse = score.False,
                    PercentFalse = score.PercentFalse,
                    ResultNull = score.Null,
                    PercentNull = score.PercentNull,
                    ExamScore = score.Rank
                }
            };
        }

        public static List<object> Answers(Exam exam, long studentId)
        {
            List<object> list = new List<object>();
            for (int no = 1; no <= exam.QuestionCount; no++)
            {
                list.Add(new
                {
                    QuestionNo = no,
                    StudentAnswerKey = D.ExamAnswers.FirstOrDefault(a => a.ExamId == exam.Id && a.StudentId == studentId && a.QuestionNo == no)?.AnswerKey ?? 0,
                    ExamKey = D.ExamKeys.FirstOrDefault(k => k.ExamId == exam.Id && k.QuestionNo == no)?.Key ?? 0
                });
            }
            return list;
        }

        public class ExamScore
        {
            public long StudentId;
            public int True;
            public int False;
            public int Null;
            public decimal PercentTrue;
            public decimal PercentFalse;
            public decimal PercentNull;
            public decimal Final;
            public decimal FinalNegative;
            public int Rank;
        }

        /// <summary>
        /// The result of every student who answered the exam, best first, ranked with ties sharing a
        /// rank. A question without a key counts every answer as wrong; with negative marking three
        /// wrong answers take away one right one.
        /// </summary>
        public static List<ExamScore> Ranking(Exam exam)
        {
            int count = Math.Max(exam.QuestionCount, 1);
            List<ExamScore> scores = new List<ExamScore>();
            foreach (long studentId in D.ExamAnswers.Where(a => a.ExamId == exam.Id).Select(a => a.StudentId).Distinct())
            {
                ExamScore s = new ExamScore { StudentId = studentId };
                for (int no = 1; no <= exam.QuestionCount; no++)
                {
                    int answer = D.ExamAnswers.FirstOrDefault(a => a.ExamId == exam.Id && a.StudentId == studentId && a.QuestionNo == no)?.AnswerKey ?? 0;
                    int key = D.ExamKeys.FirstOrDefault(k => k.ExamId == exam.Id && k.QuestionNo == no)?.Key ?? 0;
                    if (answer == 0)
                    {
                        s.Null++;
                    }
                    else if (answer == key)
                    {
                        s.True++;
                    }
                    else
                    {
                        s.False++;
                    }
                }
                s.PercentTrue = Math.Round(s.True * 100m / count, 2);
                s.PercentFalse = Math.Round(s.False * 100m / count, 2);
                s.PercentNull = Math.Round(s.Null * 100m / count, 2);
                s.Final = s.PercentTrue;
                s.FinalNegative = exam.IsNegativePoint ? Math.Round((s.True - s.False / 3m) * 100m / count, 2) : s.Final;
                scores.Add(s);
            }
            scores = scores.OrderByDescending(s => s.FinalNegative).ToList();
            for (int i = 0; i < scores.Count; i++)
            {
                scores[i].Rank = i > 0 && scores[i].FinalNegative == scores[i - 1].FinalNegative ? scores[i - 1].Rank : i + 1;
            }
            return scores;
        }
    }
}
