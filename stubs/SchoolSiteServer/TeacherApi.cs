// Stand-in for the school site's teacher and cook calls (api/UserApp/...) that the MAUI app's
// RestControllerTeacher and RestControllerCook classes make; each answer is computed from the
// in-memory store and the request, and what a teacher writes shows in the students' books.
namespace SchoolSiteServer
{
    public static class TeacherApi
    {
        private static Data D => Store.Data;

        static readonly string[] gradeTypes = { "", "نمره کلاسی", "نمره آزمون", "نمره کارنامه ماهانه" };
        static readonly string[] reportTypes = { "مورد آموزشی", "مورد انضباطی", "مورد بهداشتی" };

        public static void Map(WebApplication app)
        {
            Program.Map(app, "GetTeacherClass", TeacherClasses);
            Program.Map(app, "GetStudentClass", StudentClass);
            Program.Map(app, "PutGetGrades", Grades);
            Program.Map(app, "PutGetPoints", Points);
            Program.Map(app, "PutGetAbsents", Absents);
            Program.Map(app, "PutGetHomeWork", HomeWork);
            Program.Map(app, "PutGetActivity", q => Posts(q, D.Activities, "ClassActivity", "فعالیت کلاسی"));
            Program.Map(app, "PutGetEducation", q => Posts(q, D.EducationContents, "EducationContent", "محتوای آموزشی"));
            Program.Map(app, "PutGetExamDate", PutGetExamDate);
            Program.Map(app, "PutGetExam", PutGetExam);
            Program.Map(app, "PutGetExamKey", PutGetExamKey);
            Program.Map(app, "GetExamResults", ExamResults);
            Program.Map(app, "AddExamGradesIntoGradesBook", ExamGradesIntoGradesBook);
            Program.Map(app, "PutGetMessages", Messages);
            Program.Map(app, "PutGetReport", PutGetReport);
            Program.Map(app, "GetOfficeShare", OfficeShare);
            Program.Map(app, "Cook", Cook);
        }

        /// <summary>
        /// The teacher-class that the call names, when it is this teacher's.
        /// </summary>
        static TeacherClass Mine(Query q)
        {
            TeacherClass tc = Store.TeacherClass(q.Int("TeacherClassId"));
            return tc != null && tc.TeacherId == q.Long("TeacherId") ? tc : null;
        }

        /// <summary>
        /// A notice to the students of a class about something a teacher posted.
        /// </summary>
        static void Notify(TeacherClass tc, string what, string title)
        {
            D.Notices.Add(new Notice
            {
                Id = Store.NextId(D.Notices, n => n.Id),
                Title = what + " جدید در " + Store.CourseName(tc.CourseId) + ": " + title,
                CreatorName = Store.Name(tc.TeacherId),
                Date = Store.Today(),
                Role = "Student",
                ClassId = tc.ClassId
            });
        }

        static object TeacherClasses(Query q)
        {
            long teacherId = q.Long("TeacherId");
            return D.TeacherClasses.Where(t => t.TeacherId == teacherId).Select(t =>
            {
                SchoolClass c = Store.Class(t.ClassId);
                return new
                {
                    TeacherClassId = t.Id,
                    t.TeacherId,
                    SchoolId = D.School.Id,
                    c.LevelId,
                    Level = Store.LevelName(c.LevelId),
                    ClassId = c.Id,
                    Class = c.Name,
                    courseNameId = t.CourseId,
                    courseName = Store.CourseName(t.CourseId)
                };
            }).ToList();
        }

        static object StudentClass(Query q)
        {
            SchoolClass c = Store.Class(q.Int("ClassId"));
            if (q.Long("SchoolId") != D.School.Id || c == null || c.LevelId != q.Int("LevelId"))
            {
                return new List<object>();
            }
            return Store.StudentsOf(c.Id).Select(s => new { s.Id, StudentFullName = s.FullName }).ToList();
        }

        /// <summary>
        /// The students a class-wide write goes to: those of the teacher-class's class.
        /// </summary>
        static List<User> Students(TeacherClass tc)
        {
            return tc == null ? new List<User>() : Store.StudentsOf(tc.ClassId);
        }

        /// <summary>
        /// An Id changes that grade to Grade (or deletes it when Grade is 0); a StudentId grades that
        /// student and a bare TeacherClassId the whole class; with no grade, message or date the
        /// course's grades are listed, of ClassId or, for ClassId 0, of the whole level.
        /// </summary>
        static object Grades(Query q)
        {
            long teacherId = q.Long("TeacherId");
            int courseId = q.Int("CourseId");
            decimal value = q.Decimal("Grade");
            int id = q.Int("Id");
            int gradeType = q.Int("GradeType") is >= 1 and <= 3 ? q.Int("GradeType") : 1;
            if (id != 0)
            {
                Grade grade = D.Grades.FirstOrDefault(g => g.Id == id && g.TeacherId == teacherId);
                if (grade == null)
                {
                    return "نمره یافت نشد.";
                }
                if (value == 0)
                {
                    D.Grades.Remove(grade);
                    return "نمره حذف شد.";
                }
                grade.Value = value;
                return "نمره به " + value + " تغییر یافت.";
            }
            List<User> students;
            if (q.Long("StudentId") != 0)
            {
                User student = Store.Student(q.Long("StudentId"));
                students = student == null ? new List<User>() : new List<User> { student };
            }
            else if (value != 0 || q.Text("Message").Length > 0 || q.Text("NewDate").Length > 0)
            {
                students = Students(Mine(q));
            }
            else
            {
                TeacherClass tc = Mine(q);
                if (tc == null)
                {
                    return new List<object>();
                }
                int levelId = Store.Class(tc.ClassId).LevelId;
                int classId = q.Int("ClassId");
                return D.Grades.Where(g => g.CourseId == tc.CourseId)
                    .Select(g => (G: g, S: Store.Student(g.StudentId)))
                    .Where(x => x.S != null && (classId != 0 ? x.S.ClassId == classId : Store.Class(x.S.ClassId)?.LevelId == levelId))
                    .Select(x => new
                    {
                        x.G.Id,
                        x.G.StudentId,
                        StudentFullName = x.S.FullName,
                        Grade = x.G.Value,
                        GradeDescription = x.G.Description,
                        GradeDate = x.G.Date,
                        CourseName = Store.CourseName(x.G.CourseId),
                        x.G.CourseId,
                        x.G.GradeType,
                        GradeTypeDescription = gradeTypes[x.G.GradeType is >= 1 and <= 3 ? x.G.GradeType : 1]
                    }).ToList();
            }
            if (students.Count == 0)
            {
                return "دانش آموزی یافت نشد.";
            }
            if (value < 0 || value > 100)
            {
                return "نمره باید بین 0 و 100 باشد.";
            }
            foreach (User student in students)
            {
                D.Grades.Add(new Grade
                {
                    Id = Store.NextId(D.Grades, g => g.Id),
                    StudentId = student.Id,
                    TeacherId = teacherId,
                    CourseId = courseId,
                    Value = value,
                    GradeType = gradeType,
                    Description = q.Text("Message"),
                    Date = Store.DateOrToday(q.Text("NewDate"))
                });
            }
            return "نمره " + value + " برای " + (students.Count == 1 ? students[0].FullName : students.Count + " دانش آموز") + " ثبت شد.";
        }

        /// <summary>
        /// An Id deletes that point; a Point goes to StudentId or, for StudentId 0, to the whole
        /// class; with no point the class's points in the course are listed.
        /// </summary>
        static object Points(Query q)
        {
            long teacherId = q.Long("TeacherId");
            int point = q.Int("Point");
            if (q.Int("Id") != 0)
            {
                Point p = D.Points.FirstOrDefault(x => x.Id == q.Int("Id") && x.TeacherId == teacherId);
                if (p == null)
                {
                    return "امتیاز یافت نشد.";
                }
                D.Points.Remove(p);
                return "امتیاز حذف شد.";
            }
            if (point == 0)
            {
                TeacherClass tc = Mine(q);
                if (tc == null)
                {
                    return new List<object>();
                }
                return D.Points.Where(p => p.CourseId == tc.CourseId)
                    .Select(p => (P: p, S: Store.Student(p.StudentId)))
                    .Where(x => x.S != null && x.S.ClassId == tc.ClassId)
                    .Select(x => new
                    {
                        x.P.Id,
                        x.P.StudentId,
                        StudentFullName = x.S.FullName,
                        Point = x.P.Value,
                        x.P.Date,
                        CourseName = Store.CourseName(x.P.CourseId),
                        x.P.CourseId
                    }).ToList();
            }
            List<User> students;
            if (q.Long("StudentId") != 0)
            {
                User student = Store.Student(q.Long("StudentId"));
                students = student == null ? new List<User>() : new List<User> { student };
            }
            else
            {
                students = Students(Mine(q));
            }
            if (students.Count == 0)
            {
                return "دانش آموزی یافت نشد.";
            }
            foreach (User student in students)
            {
                D.Points.Add(new Point
                {
                    Id = Store.NextId(D.Points, p => p.Id),
                    StudentId = student.Id,
                    TeacherId = teacherId,
                    CourseId = q.Int("CourseId"),
                    Value = point,
                    Date = Store.DateOrToday(q.Text("NewDate"))
                });
            }
            return point + " امتیاز برای " + (students.Count == 1 ? students[0].FullName : students.Count + " دانش آموز") + " ثبت شد.";
        }

        /// <summary>
        /// flag 1 marks StudentId absent today, 2 late, 3 lists the student's absences in the course
        /// (with those reported from home), and 4 records today's roll call with nobody absent.
        /// </summary>
        static object Absents(Query q)
        {
            int courseId = q.Int("CourseId");
            int flag = q.Int("flag");
            string today = Store.Today();
            if (flag == 4)
            {
                TeacherClass tc = Mine(q);
                if (tc == null)
                {
                    return "کلاس یافت نشد.";
                }
                if (!D.RollCalls.Any(r => r.TeacherClassId == tc.Id && r.Date == today))
                {
                    D.RollCalls.Add(new RollCall { TeacherClassId = tc.Id, Date = today });
                }
                return "حضور همه دانش آموزان امروز ثبت شد.";
            }
            User student = Store.Student(q.Long("StudentId"));
            if (flag == 3)
            {
                if (student == null)
                {
                    return new List<object>();
                }
                return D.Absences.Where(a => a.StudentId == student.Id && (a.CourseId == courseId || a.CourseId == 0)).OrderByDescending(a => a.Date)
                    .Select(a => new { StudentId = a.StudentId.ToString(), StudentFullName = student.FullName, a.Absent, a.Date, a.Reply }).ToList();
            }
            if (student == null || (flag != 1 && flag != 2))
            {
                return "دانش آموز یافت نشد.";
            }
            Absence absence = D.Absences.FirstOrDefault(a => a.StudentId == student.Id && a.CourseId == courseId && a.Date == today);
            if (absence == null)
            {
                absence = new Absence { Id = Store.NextId(D.Absences, a => a.Id), StudentId = student.Id, CourseId = courseId, Date = today };
                D.Absences.Add(absence);
            }
            absence.Absent = flag;
            return (flag == 1 ? "غیبت " : "تاخیر ") + student.FullName + " ثبت شد.";
        }

        /// <summary>
        /// flag 2 lists the class's homework, 1 adds one (its file uploaded to the FTP folder
        /// Homework), 0 deletes homework Id, 3 lists the students' replies to homework Id, and 4
        /// writes the teacher's comment Text on reply Id.
        /// </summary>
        static object HomeWork(Query q)
        {
            TeacherClass tc = Mine(q);
            int flag = q.Int("flag");
            int id = q.Int("Id");
            if (tc == null)
            {
                return flag == 2 || flag == 3 ? new List<object>() : "کلاس یافت نشد.";
            }
            switch (flag)
            {
                case 0:
                    Post homework = D.Homework.FirstOrDefault(h => h.Id == id && h.TeacherClassId == tc.Id);
                    if (homework == null)
                    {
                        return "تکلیف یافت نشد.";
                    }
                    D.Homework.Remove(homework);
                    D.HomeworkReplies.RemoveAll(r => r.HomeworkId == id);
                    return "تکلیف حذف شد.";
                case 1:
                    return Add(q, D.Homework, tc, "تکلیف");
                case 3:
                    return D.HomeworkReplies.Where(r => r.HomeworkId == id && D.Homework.Any(h => h.Id == id && h.TeacherClassId == tc.Id))
                        .Select(r => new
                        {
                            r.Id,
                            r.Title,
                            HomeworkText = r.Text,
                            HomeworkFile = string.IsNullOrEmpty(r.File) ? null : r.File,
                            HomeworkDownloadFile = q.Link("Homework", r.File),
                            r.Date,
                            StudentFullName = Store.Name(r.StudentId),
                            TeacherReply = string.IsNullOrEmpty(r.TeacherReply) ? null : r.TeacherReply
                        }).ToList();
                case 4:
                    HomeworkReply reply = D.HomeworkReplies.FirstOrDefault(r => r.Id == id && D.Homework.Any(h => h.Id == r.HomeworkId && h.TeacherClassId == tc.Id));
                    if (reply == null)
                    {
                        return "پاسخ یافت نشد.";
                    }
                    if (q.Text("Text").Length == 0)
                    {
                        return "متن نظر نمی تواند خالی باشد.";
                    }
                    reply.TeacherReply = q.Text("Text");
                    return "نظر شما ثبت شد.";
                default:
                    return D.Homework.Where(h => h.TeacherClassId == tc.Id).OrderByDescending(h => h.Date)
                        .Select(h => new
                        {
                            h.Id,
                            h.Title,
                            HomeworkText = h.Text,
                            HomeworkFile = string.IsNullOrEmpty(h.File) ? null : h.File,
                            HomeworkDownloadFile = q.Link("Homework", h.File),
                            h.Date,
                            StudentReplyCount = D.HomeworkReplies.Count(r => r.HomeworkId == h.Id).ToString()
                        }).ToList();
            }
        }

        /// <summary>
        /// Adds a post (Title, Text, File) to the teacher-class and tells its students.
        /// </summary>
        static string Add(Query q, List<Post> posts, TeacherClass tc, string what)
        {
            if (q.Text("Title").Length == 0)
            {
                return "عنوان نمی تواند خالی باشد.";
            }
            posts.Add(new Post
            {
                Id = Store.NextId(posts, p => p.Id),
                TeacherClassId = tc.Id,
                Title = q.Text("Title"),
                Text = q.Text("Text"),
                File = q.Text("File"),
                Date = Store.Today()
            });
            Notify(tc, what, q.Text("Title"));
            return what + " ثبت شد.";
        }

        /// <summary>
        /// Class activities and education content: flag 2 lists them, 1 adds one (its file uploaded
        /// to the FTP folder of that kind), and 0 deletes post Id.
        /// </summary>
        static object Posts(Query q, List<Post> posts, string folder, string what)
        {
            TeacherClass tc = Mine(q);
            int flag = q.Int("flag");
            if (tc == null)
            {
                return flag == 2 ? new List<object>() : "کلاس یافت نشد.";
            }
            if (flag == 1)
            {
                return Add(q, posts, tc, what);
            }
            if (flag == 0)
            {
                Post post = posts.FirstOrDefault(p => p.Id == q.Int("Id") && p.TeacherClassId == tc.Id);
                if (post == null)
                {
                    return what + " یافت نشد.";
                }
                posts.Remove(post);
                return what + " حذف شد.";
            }
            List<Post> mine = posts.Where(p => p.TeacherClassId == tc.Id).OrderByDescending(p => p.Date).ToList();
            if (posts == D.Activities)
            {
                return mine.Select(p => new
                {
                    p.Id,
                    ClassActivityTitle = p.Title,
                    ClassActivityText = p.Text,
                    ClassActivityFile = string.IsNullOrEmpty(p.File) ? null : p.File,
                    ClassActivityDownloadFile = q.Link(folder, p.File),
                    RegistrationDatePersian = p.Date
                }).ToList();
            }
            return mine.Select(p => new
            {
                p.Id,
                p.Title,
                Description = p.Text,
                Url = string.IsNullOrEmpty(p.File) ? null : p.File,
                UrlDownloadFile = q.Link(folder, p.File),
                RegistrationDatePersian = p.Date
            }).ToList();
        }

        /// <summary>
        /// An Id deletes that exam date (the creator's own); an ExamTitle adds one on NewDate; else
        /// the exam dates of the whole class are listed.
        /// </summary>
        static object PutGetExamDate(Query q)
        {
            long teacherId = q.Long("TeacherId");
            TeacherClass tc = Mine(q);
            if (q.Int("Id") != 0)
            {
                ExamDate date = D.ExamDates.FirstOrDefault(e => e.Id == q.Int("Id") && e.CreatorUserId == teacherId);
                if (date == null)
                {
                    return "تاریخ آزمون یافت نشد.";
                }
                D.ExamDates.Remove(date);
                return "تاریخ آزمون حذف شد.";
            }
            if (tc == null)
            {
                return q.Text("ExamTitle").Length > 0 ? "کلاس یافت نشد." : new List<object>();
            }
            if (q.Text("ExamTitle").Length > 0)
            {
                D.ExamDates.Add(new ExamDate
                {
                    Id = Store.NextId(D.ExamDates, e => e.Id),
                    TeacherClassId = tc.Id,
                    CreatorUserId = teacherId,
                    Title = q.Text("ExamTitle"),
                    Body = q.Text("ExamBody"),
                    Date = Store.DateOrToday(q.Text("NewDate"))
                });
                Notify(tc, "تاریخ آزمون", q.Text("ExamTitle") + " در " + Store.DateOrToday(q.Text("NewDate")));
                return "تاریخ آزمون ثبت شد.";
            }
            return D.ExamDates.Select(e => (E: e, Tc: Store.TeacherClass(e.TeacherClassId)))
                .Where(x => x.Tc != null && x.Tc.ClassId == tc.ClassId).OrderBy(x => x.E.Date)
                .Select(x => new
                {
                    x.E.Id,
                    TeacherName = Store.Name(x.Tc.TeacherId),
                    x.E.CreatorUserId,
                    CourseName = Store.CourseName(x.Tc.CourseId),
                    x.E.Title,
                    x.E.Body,
                    x.E.Date
                }).ToList();
        }

        /// <summary>
        /// An Id deletes that online exam; a Title adds one (its sheet uploaded to the FTP folder
        /// Exam); else the teacher-class's exams are listed.
        /// </summary>
        static object PutGetExam(Query q)
        {
            TeacherClass tc = Mine(q);
            long id = q.Long("Id");
            if (tc == null)
            {
                return id == 0 && q.Text("Title").Length == 0 ? new List<object>() : "کلاس یافت نشد.";
            }
            if (id != 0)
            {
                Exam exam = D.Exams.FirstOrDefault(e => e.Id == id && e.TeacherClassId == tc.Id);
                if (exam == null)
                {
                    return "آزمون یافت نشد.";
                }
                D.Exams.Remove(exam);
                D.ExamKeys.RemoveAll(k => k.ExamId == id);
                D.ExamAnswers.RemoveAll(a => a.ExamId == id);
                return "آزمون حذف شد.";
            }
            if (q.Text("Title").Length > 0)
            {
                string start = q.Text("StartTime");
                string end = q.Text("EndTime");
                if (q.Int("QuestionCount") < 1)
                {
                    return "تعداد سوال باید حداقل یک باشد.";
                }
                if (!TimeSpan.TryParse(start, out _) || !TimeSpan.TryParse(end, out _) || string.CompareOrdinal(start, end) >= 0)
                {
                    return "ساعت شروع باید پیش از ساعت پایان باشد.";
                }
                D.Exams.Add(new Exam
                {
                    Id = Store.NextId(D.Exams, e => e.Id),
                    TeacherClassId = tc.Id,
                    Title = q.Text("Title"),
                    File = q.Text("ExamSheet"),
                    Date = Store.DateOrToday(q.Text("ExamDate")),
                    StartTime = start,
                    EndTime = end,
                    QuestionCount = q.Int("QuestionCount"),
                    IsNegativePoint = q.Bool("IsNegativePoint"),
                    IsAddToGrade = q.Bool("IsAddToGrade"),
                    Duration = q.Int("ExamDuration"),
                    ExamLevel = q.Bool("ExamLevel")
                });
                Notify(tc, "آزمون آنلاین", q.Text("Title") + " در " + Store.DateOrToday(q.Text("ExamDate")) + " ساعت " + start);
                return "آزمون ثبت شد، کلید سوال ها را وارد کنید.";
            }
            return D.Exams.Where(e => e.TeacherClassId == tc.Id).OrderByDescending(e => e.Date).Select(e => new
            {
                e.Id,
                e.Title,
                ExamFilePath = string.IsNullOrEmpty(e.File) ? null : e.File,
                ExamDownloadFile = q.Link("Exam", e.File),
                ExampleDate = e.Date,
                e.StartTime,
                e.EndTime,
                ExampleCount = e.QuestionCount,
                ExamDuration = e.Duration,
                e.IsNegativePoint,
                e.IsAddToGrade,
                examLevel = e.ExamLevel
            }).ToList();
        }

        /// <summary>
        /// A key (1 to 4) sets the key of QuestionNo in the exam, Del 1 deletes all the exam's keys,
        /// and otherwise the keys are listed.
        /// </summary>
        static object PutGetExamKey(Query q)
        {
            TeacherClass tc = Mine(q);
            Exam exam = D.Exams.FirstOrDefault(e => e.Id == q.Long("ExamId") && e.TeacherClassId == tc?.Id);
            int key = q.Int("key");
            if (exam == null)
            {
                return key == 0 && q.Int("Del") == 0 ? new List<object>() : "آزمون یافت نشد.";
            }
            if (q.Int("Del") == 1)
            {
                D.ExamKeys.RemoveAll(k => k.ExamId == exam.Id);
                return "کلید های آزمون حذف شد.";
            }
            if (key != 0)
            {
                int no = q.Int("QuestionNo");
                if (key < 1 || key > 4 || no < 1 || no > exam.QuestionCount)
                {
                    return "شماره سوال یا کلید نادرست است.";
                }
                ExamKey existing = D.ExamKeys.FirstOrDefault(k => k.ExamId == exam.Id && k.QuestionNo == no);
                if (existing == null)
                {
                    D.ExamKeys.Add(new ExamKey { Id = Store.NextId(D.ExamKeys, k => k.Id), ExamId = exam.Id, QuestionNo = no, Key = key });
                }
                else
                {
                    existing.Key = key;
                }
                return "کلید سوال " + no + " ثبت شد.";
            }
            return D.ExamKeys.Where(k => k.ExamId == exam.Id).OrderBy(k => k.QuestionNo)
                .Select(k => new { k.Id, k.ExamId, k.QuestionNo, EExamKey = k.Key }).ToList();
        }

        /// <summary>
        /// flag 0: every student's result in the exam, PositiveScore being the rank; flag 1: the
        /// answers of StudentId with the keys.
        /// </summary>
        static object ExamResults(Query q)
        {
            Exam exam = D.Exams.FirstOrDefault(e => e.Id == q.Long("ExamId"));
            if (exam == null)
            {
                return new List<object>();
            }
            if (q.Int("flag") == 1)
            {
                return StudentApi.Answers(exam, q.Long("StudentId"));
            }
            return StudentApi.Ranking(exam).Select(s => new
            {
                ExamId = exam.Id,
                s.StudentId,
                StudentFullName = Store.Name(s.StudentId),
                FinalPercent = s.Final.ToString(),
                FinalRawPercentNegative = s.FinalNegative.ToString(),
                percentTrue = s.PercentTrue.ToString(),
                ResultTrue = s.True.ToString(),
                percentFalse = s.PercentFalse.ToString(),
                ResultFalse = s.False.ToString(),
                percentNull = s.PercentNull.ToString(),
                ResultNull = s.Null.ToString(),
                PositiveScore = s.Rank
            }).ToList();
        }

        /// <summary>
        /// Writes the exam's results into the grades book out of Scale (20 or 100), replacing what an
        /// earlier call wrote; an Id limits it to that student.
        /// </summary>
        static object ExamGradesIntoGradesBook(Query q)
        {
            long teacherId = q.Long("TeacherId");
            Exam exam = D.Exams.FirstOrDefault(e => e.Id == q.Long("ExamId"));
            TeacherClass tc = exam == null ? null : Store.TeacherClass(exam.TeacherClassId);
            int scale = q.Int("Scale");
            if (tc == null || tc.TeacherId != teacherId)
            {
                return "آزمون یافت نشد.";
            }
            if (scale != 20 && scale != 100)
            {
                return "مقیاس نمره باید 20 یا 100 باشد.";
            }
            List<StudentApi.ExamScore> scores = StudentApi.Ranking(exam).Where(s => q.Int("Id") == 0 || s.StudentId == q.Int("Id")).ToList();
            if (scores.Count == 0)
            {
                return "کسی در این آزمون شرکت نکرده است.";
            }
            foreach (StudentApi.ExamScore s in scores)
            {
                D.Grades.RemoveAll(g => g.ExamId == exam.Id && g.StudentId == s.StudentId);
                D.Grades.Add(new Grade
                {
                    Id = Store.NextId(D.Grades, g => g.Id),
                    StudentId = s.StudentId,
                    TeacherId = teacherId,
                    CourseId = tc.CourseId,
                    Value = Math.Round(Math.Max(s.FinalNegative, 0) * scale / 100, 2),
                    GradeType = 2,
                    Description = "آزمون آنلاین: " + exam.Title,
                    Date = exam.Date,
                    ExamId = exam.Id
                });
            }
            return "نمره آزمون " + scores.Count + " دانش آموز از " + scale + " در دفتر نمره ثبت شد.";
        }

        /// <summary>
        /// An Id deletes that message of the teacher; a Message goes to StudentId (with the file
        /// uploaded to the FTP folder Message); otherwise all the teacher's messages are listed,
        /// New marking those from students not read before, which are now marked read.
        /// </summary>
        static object Messages(Query q)
        {
            long teacherId = q.Long("TeacherId");
            if (q.Int("Id") != 0)
            {
                Message message = D.Messages.FirstOrDefault(m => m.Id == q.Int("Id") && (m.SenderId == teacherId || m.ReceiverId == teacherId));
                if (message == null)
                {
                    return "پیام یافت نشد.";
                }
                D.Messages.Remove(message);
                return "پیام حذف شد.";
            }
            if (q.Long("StudentId") != 0)
            {
                User student = Store.Student(q.Long("StudentId"));
                if (student == null || Store.User(teacherId)?.Role != "Teacher")
                {
                    return "دانش آموز یافت نشد.";
                }
                if (q.Text("Message").Length == 0)
                {
                    return "متن پیام نمی تواند خالی باشد.";
                }
                D.Messages.Add(new Message
                {
                    Id = Store.NextId(D.Messages, m => m.Id),
                    SenderId = teacherId,
                    ReceiverId = student.Id,
                    Title = Store.Name(teacherId),
                    Text = q.Text("Message"),
                    File = q.Text("FileUrl"),
                    Date = Store.NowText()
                });
                return "پیام برای " + student.FullName + " ارسال شد.";
            }
            List<Message> mine = D.Messages.Where(m => m.SenderId == teacherId || m.ReceiverId == teacherId).ToList();
            var list = mine.Select(m => new
            {
                m.Id,
                Title = Store.Name(m.SenderId),
                Message = m.Text,
                m.ReceiverId,
                ReceiverName = Store.Name(m.ReceiverId),
                CreatorUserId = m.SenderId,
                m.Visit,
                IsActive = true,
                Url = string.IsNullOrEmpty(m.File) ? null : m.File,
                UrlPath = q.Link("Message", m.File),
                m.Date,
                New = m.ReceiverId == teacherId && !m.Visit ? 1 : 0
            }).ToList();
            foreach (Message m in mine.Where(m => m.ReceiverId == teacherId))
            {
                m.Visit = true;
            }
            return list;
        }

        /// <summary>
        /// With a StudentId, a teacher's report (RequestType 0 educational, 1 disciplinary, 2
        /// health) on that student; without, the teacher's reports in the class.
        /// </summary>
        static object PutGetReport(Query q)
        {
            long teacherId = q.Long("TeacherId");
            TeacherClass tc = Mine(q);
            if (q.Long("StudentId") == 0)
            {
                return D.Reports.Where(r => r.TeacherId == teacherId && r.TeacherClassId == tc?.Id).OrderByDescending(r => r.Date)
                    .Select(r => new
                    {
                        RequestBy = r.TeacherId,
                        r.RequestType,
                        r.RequestText,
                        IsActive = true,
                        IsDisplay = true,
                        r.Date,
                        r.StudentId,
                        StudentFullName = Store.Name(r.StudentId)
                    }).ToList();
            }
            User student = Store.Student(q.Long("StudentId"));
            if (tc == null || student == null || student.ClassId != tc.ClassId)
            {
                return "دانش آموز یافت نشد.";
            }
            if (q.Text("RequestText").Length == 0)
            {
                return "متن گزارش نمی تواند خالی باشد.";
            }
            int type = q.Int("RequestType") is >= 0 and <= 2 ? q.Int("RequestType") : 0;
            D.Reports.Add(new Report
            {
                Id = Store.NextId(D.Reports, r => r.Id),
                TeacherId = teacherId,
                StudentId = student.Id,
                TeacherClassId = tc.Id,
                RequestType = type,
                RequestText = q.Text("RequestText"),
                Date = Store.Today()
            });
            return "گزارش " + reportTypes[type] + " برای " + student.FullName + " ثبت شد.";
        }

        /// <summary>
        /// Messages between staff: flag 1 sends Title, Message and File (uploaded to the FTP folder
        /// OfficeShare) to ReceiverId, 2 marks those from ReceiverId read, 3 lists all the teacher's,
        /// and 0 deletes message Id.
        /// </summary>
        static object OfficeShare(Query q)
        {
            long teacherId = q.Long("TeacherId");
            long receiverId = q.Long("ReceiverId");
            switch (q.Int("flag"))
            {
                case 0:
                    Message message = D.OfficeShares.FirstOrDefault(m => m.Id == q.Int("Id") && (m.SenderId == teacherId || m.ReceiverId == teacherId));
                    if (message == null)
                    {
                        return "پیام یافت نشد.";
                    }
                    D.OfficeShares.Remove(message);
                    return "پیام حذف شد.";
                case 1:
                    User receiver = Store.User(receiverId);
                    if (receiver == null || receiver.Role == "Student" || Store.User(teacherId) == null)
                    {
                        return "گیرنده یافت نشد.";
                    }
                    if (q.Text("Message").Length == 0)
                    {
                        return "متن پیام نمی تواند خالی باشد.";
                    }
                    D.OfficeShares.Add(new Message
                    {
                        Id = Store.NextId(D.OfficeShares, m => m.Id),
                        SenderId = teacherId,
                        ReceiverId = receiverId,
                        Title = q.Text("Title"),
                        Text = q.Text("Message"),
                        File = q.Text("File"),
                        Date = Store.NowText()
                    });
                    return "پیام برای " + receiver.FullName + " ارسال شد.";
                case 2:
                    int read = 0;
                    foreach (Message m in D.OfficeShares.Where(m => m.SenderId == receiverId && m.ReceiverId == teacherId && !m.Visit))
                    {
                        m.Visit = true;
                        read++;
                    }
                    return read + " پیام خوانده شد.";
                default:
                    return D.OfficeShares.Where(m => m.SenderId == teacherId || m.ReceiverId == teacherId).Select(m => new
                    {
                        m.Id,
                        m.Title,
                        Message = m.Text,
                        m.ReceiverId,
                        CreatorUserId = m.SenderId,
                        m.Visit,
                        IsActive = true,
                        Url = string.IsNullOrEmpty(m.File) ? null : m.File,
                        OfficeShareDownloadFile = q.Link("OfficeShare", m.File),
                        RegistrationDatePersian = m.Date,
                        ShareType = 0
                    }).ToList();
            }
        }

        /// <summary>
        /// For the cook: every food order of the school, with the student, class and price.
        /// </summary>
        static object Cook(Query q)
        {
            if (Store.User(q.Long("TeacherId"))?.Role != "Cook")
            {
                return new List<object>();
            }
            List<object> list = new List<object>();
            foreach (FoodOrder o in D.FoodOrders)
            {
                Food food = D.Foods.FirstOrDefault(f => f.Id == o.FoodId);
                User student = Store.Student(o.StudentId);
                SchoolClass c = student == null ? null : Store.Class(student.ClassId);
                if (food == null || c == null)
                {
                    continue;
                }
                list.Add(new
                {
                    FoodId = food.Id,
                    o.Count,
                    food.Fi,
                    FoodName = food.Title,
                    RegistrationDatePersian = o.Date,
                    IsActive = o.IsPaid,
                    c.LevelId,
                    ClassId = c.Id,
                    LevelDescription = Store.LevelName(c.LevelId),
                    ClassDescription = c.Name,
                    StudentName = student.FullName
                });
            }
            return list;
        }
    }
}
