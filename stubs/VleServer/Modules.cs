// Stand-in for the school portal's student modules (dashboard, configuration keys, news, events,
// bookmarks, exams, timetable, subjects, attendance, behaviour, reports, forum, clubs, lesson
// plans, ...): part of stubs/VleServer; every answer is computed from the seeded data and the request.
using System.Text.Json.Nodes;

namespace VleServer
{
    public static class Modules
    {
        public static void Map(WebApplication app)
        {
            Homework.Map(app);
            Quizzes.Map(app);
            Messages.Map(app);

            Program.Authed(app, "GET", "/api/v1/vle/configuration/keys", (ctx, user) =>
            {
                JsonObject config = Program.Config(user);
                var answer = new JsonObject();
                foreach (string key in ctx.Request.Query["keys"].ToString().Split(','))
                {
                    answer[key] = config[key]?.DeepClone();
                }
                return Task.FromResult(Results.Json(answer));
            });

            Program.Authed(app, "GET", "/api/v1/vle/configuration/behaviourEventColumns", (ctx, user) =>
                Task.FromResult(Results.Json(Program.Config(user)["VLEBehaviourEventDisplayInformation"]?.DeepClone() ?? new JsonArray())));

            // Dashboard tiles, worked out from the signed-in student's data.
            Program.Authed(app, "GET", "/api/v1/VLE/dashboard/mobiledashboard", (ctx, user) => Task.FromResult(Results.Json(Dashboard(user))));

            MapLists(app);
            Calendar.Map(app);
            Clubs.Map(app);
        }

        private static JsonArray Dashboard(JsonObject user)
        {
            int id = Store.Int(user, "Id");
            JsonObject attendance = Attendance(id);
            JsonObject summary = attendance["AttendanceSummary"].AsObject();
            JsonObject absence = attendance["AttendanceDetails"].AsArray().OfType<JsonObject>()
                .Where(a => Store.Str(a, "Category") is "Authorised" or "Unauthorised").OrderBy(a => Store.Date(a, "AttendanceDate")).LastOrDefault();
            JsonObject next = Calendar.NextLesson(id);
            return new JsonArray
            {
                Tile("Homework", Count(Store.Items("homework").Count(h => Store.Int(h, "StudentID") == id && !Store.Bool(h, "IsHidden") && Homework.Status(h) is "NOTDUE" or "LATE"))),
                Tile("News", Count(News(user).Count(n => !Seen(user, n)))),
                Tile("Messages", Count(Messages.Unread(id))),
                Tile("Attendance", new JsonObject
                {
                    ["Count"] = Store.Int(summary, "Total"),
                    ["PresentPercentage"] = Store.Int(summary, "Total") == 0 ? null : summary["PresentPercentage"].ToJsonString(),
                    ["LastAbsenceDate"] = absence == null ? null : Store.Date(absence, "AttendanceDate").ToString("dd/MM/yyyy"),
                    ["LastAbsencePeriod"] = Store.Str(absence, "Period")
                }),
                Tile("Timetable", new JsonObject
                {
                    ["Group"] = Store.Str(next, "Class"),
                    ["Staff"] = Store.Str(next, "TeacherName"),
                    ["Time"] = next == null ? null : Store.Date(next, "StartDate").ToString("ddd dd/MM HH:mm")
                }),
                Tile("Exams", Count(Owned("examResults", id).Count())),
                Tile("ExamTimetable", Count(Owned("examTimetables", id).Count(e => Store.Date(e, "ExamDate") >= DateTime.Today))),
                Tile("Behaviour", Count(Owned("behaviour", id).Count())),
                Tile("Subjects", Count(Owned("subjects", id).Count())),
                Tile("Reports", Count(Owned("reports", id).Count())),
                Tile("Forum", Count(Topics(id).Count())),
                Tile("Events", Count(Store.Items("events").Count(e => Store.Date(e, "EndDate") >= DateTime.Today))),
                Tile("Clubs", Count(Clubs.Enrolled(id).Count())),
                Tile("RecentActivity", Count(RecentActivity(user).Count)),
                Tile("Bookmarks", Count(Bookmarks(id).Count()))
            };
        }

        private static JsonObject Count(int count)
        {
            return new JsonObject { ["Count"] = count };
        }

        /// <summary>
        /// Items of a list that carry this student's id in StudentID.
        /// </summary>
        public static IEnumerable<JsonObject> Owned(string name, int studentId)
        {
            return Store.Items(name).Where(o => Store.Int(o, "StudentID") == studentId);
        }

        /// <summary>
        /// Maps a GET on a student's own list ({sid} in the path), answered with the items as stored
        /// (less the named keys), in the given order.
        /// </summary>
        private static void OwnList(WebApplication app, string pattern, string name, Func<JsonObject, object> order, params string[] without)
        {
            Program.Authed(app, "GET", pattern, (ctx, user) =>
            {
                if (!Mine(ctx, user))
                {
                    return Task.FromResult(Results.StatusCode(403));
                }
                var items = Owned(name, Store.Int(user, "Id")).OrderBy(order).Select(o => (JsonNode)Store.Copy(o, without));
                return Task.FromResult(Results.Json(new JsonArray(items.ToArray())));
            });
        }

        private static IEnumerable<JsonObject> News(JsonObject user)
        {
            return Store.Items("news").Where(n => Store.Int(n, "SchoolId") == Store.Int(user, "SchoolId")).OrderByDescending(n => Store.Date(n, "NewsDate"));
        }

        private static bool Seen(JsonObject user, JsonObject news)
        {
            return user["NewsSeen"] is JsonArray seen && seen.Any(n => n.GetValue<int>() == Store.Int(news, "NewsID"));
        }

        private static IEnumerable<JsonObject> Bookmarks(int id)
        {
            return Store.Items("bookmarks").Where(b => Store.Int(b, "BookmarkTypeID") == 1 || Store.Int(b, "CreatedBy") == id);
        }

        private static IEnumerable<JsonObject> Topics(int id)
        {
            return Store.Items("forumTopics").Where(t => t["StudentIDs"] is JsonArray ids && ids.Any(n => n.GetValue<int>() == id));
        }

        /// <summary>
        /// The student's attendance marks with a summary: counts by category and their share of all marks.
        /// </summary>
        public static JsonObject Attendance(int id)
        {
            JsonObject marks = Store.Data["attendanceMarks"]?.AsObject() ?? new JsonObject();
            var details = new JsonArray();
            var counts = new Dictionary<string, int>();
            foreach (JsonObject record in Owned("attendance", id).OrderByDescending(a => Store.Date(a, "AttendanceDate")))
            {
                JsonObject mark = marks[Store.Str(record, "Mark")]?.AsObject();
                JsonObject detail = Store.Copy(record, "StudentID");
                detail["MarkMeaning"] = Store.Str(mark, "Meaning");
                detail["MarkColour"] = Store.Str(mark, "Colour");
                detail["TextColour"] = Store.Str(mark, "TextColour");
                detail["Category"] = Store.Str(mark, "Category");
                details.Add(detail);
                string category = Store.Str(mark, "Category") ?? "NotTaken";
                counts[category] = counts.GetValueOrDefault(category) + 1;
            }
            int total = details.Count;
            var summary = new JsonObject { ["Total"] = total };
            foreach (var (field, category) in new[] { ("Present", "Present"), ("AuthorisedAbsence", "Authorised"), ("UnauthorisedAbsence", "Unauthorised"), ("Late", "Late"), ("EducationalActivity", "EducationalActivity"), ("NotTaken", "NotTaken") })
            {
                int count = counts.GetValueOrDefault(category);
                string countField = field switch { "AuthorisedAbsence" => "AuthorisedAbsences", "UnauthorisedAbsence" => "UnauthorisedAbsences", "Late" => "Lates", _ => field };
                summary[countField] = count;
                summary[field + "Percentage"] = total == 0 ? 0 : Math.Round(count * 100.0 / total, 1);
                JsonObject mark = marks.Select(m => m.Value as JsonObject).FirstOrDefault(m => Store.Str(m, "Category") == category);
                summary[field + "MarkCode"] = marks.FirstOrDefault(m => m.Value == mark).Key;
                summary[field + "MarkName"] = Store.Str(mark, "Meaning");
                summary[field + "MarkColour"] = Store.Str(mark, "Colour");
                summary[field + "MarkTextColour"] = Store.Str(mark, "TextColour");
            }
            return new JsonObject { ["AttendanceSummary"] = summary, ["AttendanceDetails"] = details };
        }

        /// <summary>
        /// What was set for the student lately: homework, quizzes, news, lesson plans and forum
        /// posts by others, newest first.
        /// </summary>
        private static List<JsonObject> RecentActivity(JsonObject user)
        {
            int id = Store.Int(user, "Id");
            var items = new List<(DateTime Date, int Type, string Format, string Title)>();
            items.AddRange(Owned("homework", id).Select(h => (Store.Date(h, "AvailableFrom"), 2, "New homework: {0}", Store.Str(h, "Title"))));
            items.AddRange(Store.Items("quizzes").Where(q => q["StudentIDs"] is JsonArray ids && ids.Any(n => n.GetValue<int>() == id)).Select(q => (Store.Date(q, "CreatedDate"), 3, "New quiz: {0}", Store.Str(q, "QuizTitle"))));
            items.AddRange(News(user).Select(n => (Store.Date(n, "NewsDate"), 5, "News: {0}", Store.Str(n, "Title"))));
            items.AddRange(Owned("lessonPlans", id).Select(l => (Store.Date(l, "AvailableFrom"), 1, "New lesson plan: {0}", Store.Str(l, "LessonPlanTitle"))));
            var topics = Topics(id).ToDictionary(t => Store.Int(t, "ID"), t => Store.Str(t, "Title"));
            items.AddRange(Store.Items("forumPosts").Where(p => topics.ContainsKey(Store.Int(p, "TopicID")) && Store.Int(p, "CreatedBy") != id)
                .Select(p => (Store.Date(p, "CreatedDate"), 6, Store.Str(p, "CreatedByName") + " posted in {0}", topics[Store.Int(p, "TopicID")])));
            return items.Where(i => i.Date <= DateTime.Now && i.Date >= DateTime.Now.AddDays(-60)).OrderByDescending(i => i.Date)
                .Select(i => new JsonObject { ["ActivityDate"] = Store.Stamp(i.Date), ["MessageFormat"] = i.Format, ["ActivityTitle"] = i.Title, ["ActivityTypeID"] = i.Type }).ToList();
        }

        private static void MapLists(WebApplication app)
        {
            // NewsDate goes out as the text the list shows: the app keeps it a string.
            Program.Authed(app, "GET", "/api/v1/VLE/dashboard/widgets/news", (ctx, user) =>
                Task.FromResult(Results.Json(new JsonArray(News(user).Select(n =>
                {
                    JsonObject item = Store.Copy(n, "SchoolId");
                    item["NewsDate"] = Store.Date(n, "NewsDate").ToString("dd/MM/yyyy");
                    return (JsonNode)item;
                }).ToArray()))));

            // Clears the student's news badge: the news shown so far counts as seen.
            Program.Authed(app, "PUT", "/api/v1/VLE/dashboard/news/remove/{sid:int}", (ctx, user) =>
            {
                if (!Mine(ctx, user))
                {
                    return Task.FromResult(Results.StatusCode(403));
                }
                user["NewsSeen"] = new JsonArray(News(user).Select(n => (JsonNode)Store.Int(n, "NewsID")).ToArray());
                return Task.FromResult(Results.Json(true));
            });

            Program.Authed(app, "GET", "/api/v1/VLE/dashboard/widgets/calendarevents/{sid:int}", (ctx, user) =>
                Task.FromResult(Mine(ctx, user)
                    ? Results.Json(new JsonArray(Store.Items("events").Where(e => Store.Date(e, "EndDate") >= DateTime.Today).OrderBy(e => Store.Date(e, "StartDate")).Select(e => (JsonNode)Store.Copy(e)).ToArray()))
                    : Results.StatusCode(403)));

            Program.Authed(app, "GET", "/api/v1/VLE/dashboard/widgets/recentactivities/{sid:int}", (ctx, user) =>
                Task.FromResult(Mine(ctx, user) ? Results.Json(new JsonArray(RecentActivity(user).ToArray())) : Results.StatusCode(403)));

            Program.Authed(app, "GET", "/api/v1/vle/dashboard/widgets/bookmarks/{sid:int}", (ctx, user) =>
                Task.FromResult(Mine(ctx, user)
                    ? Results.Json(new JsonArray(Bookmarks(Store.Int(user, "Id")).Select(b => (JsonNode)Store.Copy(b)).ToArray()))
                    : Results.StatusCode(403)));

            // Adds a bookmark of the student's own (BookMarkID 0) or changes one.
            Program.Authed(app, "POST", "/api/v1/vle/bookmarks", async (ctx, user) =>
            {
                JsonObject body = (await Program.Body(ctx))?.AsObject();
                int id = Store.Int(user, "Id");
                int.TryParse(Store.Str(body, "BookMarkID"), out int bookmarkId);
                JsonObject bookmark = bookmarkId == 0 ? null : Store.Find("bookmarks", "BookMarkID", bookmarkId);
                if (body == null || string.IsNullOrWhiteSpace(Store.Str(body, "BookMarkTitle")) || string.IsNullOrWhiteSpace(Store.Str(body, "BookMarkUrl"))
                    || (bookmarkId != 0 && (bookmark == null || Store.Int(bookmark, "CreatedBy") != id)))
                {
                    return Results.BadRequest();
                }
                if (bookmark == null)
                {
                    bookmark = new JsonObject { ["BookMarkID"] = Store.NextId("bookmarks", "BookMarkID"), ["CreatedBy"] = id, ["BookmarkTypeID"] = 2 };
                    Store.List("bookmarks").Add(bookmark);
                }
                bookmark["BookMarkTitle"] = Store.Str(body, "BookMarkTitle");
                bookmark["BookMarkUrl"] = Store.Str(body, "BookMarkUrl");
                bookmark["BookMarkDescription"] = Store.Str(body, "BookMarkDescription");
                Program.Log("Bookmark saved: " + bookmark.ToJsonString());
                return Results.Json(Store.Str(bookmark, "BookMarkID"));
            });

            Program.Authed(app, "POST", "/api/v1/vle/bookmarks/{id:int}", (ctx, user) =>
            {
                JsonObject bookmark = Store.Find("bookmarks", "BookMarkID", Route(ctx, "id"));
                if (bookmark == null || Store.Int(bookmark, "CreatedBy") != Store.Int(user, "Id"))
                {
                    return Task.FromResult(Results.NotFound());
                }
                Store.List("bookmarks").Remove(bookmark);
                Program.Log("Bookmark deleted: " + Store.Str(bookmark, "BookMarkTitle"));
                return Task.FromResult(Results.Json(true));
            });

            OwnList(app, "/api/v1/students/{sid:int}/vle/exam/results", "examResults", e => -Store.Date(e, "StartDate").Ticks, "StudentID");
            OwnList(app, "/api/v1/students/{sid:int}/vle/exam/timetables", "examTimetables", e => Store.Date(e, "ExamDate"), "StudentID");
            OwnList(app, "/api/v1/students/{sid:int}/vle/reports", "reports", r => -Store.Date(r, "Date").Ticks, "StudentID", "Data");

            // Subjects with the student's attendance in each.
            Program.Authed(app, "GET", "/api/v1/students/{sid:int}/vle/subjects/{all}", (ctx, user) =>
            {
                if (!Mine(ctx, user))
                {
                    return Task.FromResult(Results.StatusCode(403));
                }
                int id = Store.Int(user, "Id");
                var marks = Attendance(id)["AttendanceDetails"].AsArray().OfType<JsonObject>().ToList();
                var list = new JsonArray();
                foreach (JsonObject subject in Owned("subjects", id))
                {
                    var mine = marks.Where(m => Store.Int(m, "SubjectId") == Store.Int(subject, "SubjectId")).ToList();
                    JsonObject item = Store.Copy(subject, "StudentID");
                    item["AttendancePercentage"] = mine.Count == 0 ? "N/A" : Math.Round(mine.Count(m => Store.Str(m, "Category") is "Present" or "Late") * 100.0 / mine.Count).ToString() + "%";
                    list.Add(item);
                }
                return Task.FromResult(Results.Json(list));
            });

            // The page lists these details as absences: present marks are counted in the summary only.
            Program.Authed(app, "GET", "/api/v1/students/{sid:int}/vle/attendance", (ctx, user) =>
            {
                if (!Mine(ctx, user))
                {
                    return Task.FromResult(Results.StatusCode(403));
                }
                JsonObject attendance = Attendance(Store.Int(user, "Id"));
                attendance["AttendanceDetails"].AsArray().RemoveAll(a => Store.Str(a.AsObject(), "Category") == "Present");
                return Task.FromResult(Results.Json(attendance));
            });

            // Behaviour events with counts by event and by event type.
            Program.Authed(app, "GET", "/api/v1/students/{sid:int}/vle/behaviour", (ctx, user) =>
            {
                if (!Mine(ctx, user))
                {
                    return Task.FromResult(Results.StatusCode(403));
                }
                var events = Owned("behaviour", Store.Int(user, "Id")).OrderByDescending(e => Store.Date(e, "EventDate")).ToList();
                return Task.FromResult(Results.Json(new JsonObject
                {
                    ["StudentEvents"] = new JsonArray(events.Select(e => (JsonNode)Store.Copy(e, "StudentID")).ToArray()),
                    ["EventChart"] = new JsonArray(events.GroupBy(e => Store.Str(e, "EventName")).Select(g => (JsonNode)new JsonObject { ["EventName"] = g.Key, ["Count"] = g.Count() }).ToArray()),
                    ["EventTypeChart"] = new JsonArray(events.GroupBy(e => Store.Str(e, "EventType")).Select(g => (JsonNode)new JsonObject { ["EventType"] = g.Key, ["Count"] = g.Count(), ["Adjustment"] = g.Sum(e => Store.Int(e, "Adjustment")) }).ToArray()),
                    ["TotalRecordCount"] = events.Count
                }));
            });

            // A report file of the student's, by its path, as base64; the format and encryption
            // asked for must be the report's own (the file is read back as stored).
            Program.Authed(app, "POST", "/api/v1/studentDetails/report", async (ctx, user) =>
            {
                JsonObject body = (await Program.Body(ctx))?.AsObject();
                string Field(string key) => body?.FirstOrDefault(p => p.Key.Equals(key, StringComparison.OrdinalIgnoreCase)).Value?.ToString();
                JsonObject report = Owned("reports", Store.Int(user, "Id")).FirstOrDefault(r => Store.Str(r, "FilePath") == Field("filePath"));
                if (report == null)
                {
                    return Results.NotFound();
                }
                if (!string.Equals(Field("fileExtension"), Store.Str(report, "FileExtension"), StringComparison.OrdinalIgnoreCase)
                    || !string.Equals(Field("IsEncrypted"), Store.Bool(report, "IsEncrypted").ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    return Results.BadRequest();
                }
                return Results.Json(Store.Str(report, "Data"));
            });

            Program.Authed(app, "GET", "/api/v1/students/{sid:int}/lessonplanlist", (ctx, user) =>
            {
                if (!Mine(ctx, user))
                {
                    return Task.FromResult(Results.StatusCode(403));
                }
                var list = Owned("lessonPlans", Store.Int(user, "Id")).OrderBy(l => Store.Date(l, "DueDate")).Select(l =>
                {
                    JsonObject item = Store.Copy(l, "StudentID", "Contents", "LessonPlanText", "AvailableFrom", "IsShared", "CreatedBy");
                    item["ContentCount"] = Contents(l).Count();
                    item["ViewCount"] = Math.Min(Store.Int(l, "ViewCount"), Contents(l).Count());
                    item["DayOfWeek"] = Store.Date(l, "DueDate").DayOfWeek.ToString();
                    return (JsonNode)item;
                });
                return Task.FromResult(Results.Json(new JsonArray(list.ToArray())));
            });

            // The lesson plan; each call records one more view (the app calls it to save a view).
            Program.Authed(app, "GET", "/api/v1/students/{sid:int}/lessonPlans/{id:int}", (ctx, user) =>
            {
                JsonObject plan = Store.Find("lessonPlans", "LessonPlanID", Route(ctx, "id"));
                if (!Mine(ctx, user) || Store.Int(plan, "StudentID") != Store.Int(user, "Id"))
                {
                    return Task.FromResult(Results.NotFound());
                }
                var contents = Contents(plan).OrderBy(c => Store.Int(c, "SortOrder")).ToList();
                plan["ViewCount"] = Math.Min(Store.Int(plan, "ViewCount") + 1, contents.Count);
                JsonObject answer = Store.Copy(plan, "StudentID", "Class", "Subject", "Teacher", "DueDate", "AvailableFrom");
                answer["ContentCount"] = contents.Count;
                answer["Contents"] = new JsonArray(contents.Select((c, i) =>
                {
                    JsonObject content = Store.Copy(c);
                    content["IsViewed"] = i < Store.Int(plan, "ViewCount");
                    content["ChildContents"] = new JsonArray();
                    return (JsonNode)content;
                }).ToArray());
                return Task.FromResult(Results.Json(answer));
            });

            Program.Authed(app, "GET", "/api/v1/forums/{sid:int}/topics", (ctx, user) =>
            {
                if (!Mine(ctx, user))
                {
                    return Task.FromResult(Results.StatusCode(403));
                }
                var topics = Topics(Store.Int(user, "Id")).Select(t =>
                {
                    var posts = Posts(Store.Int(t, "ID")).ToList();
                    JsonObject topic = Store.Copy(t, "StudentIDs");
                    topic["PostsCount"] = posts.Count;
                    topic["LastUpdated"] = posts.Count == 0 ? Store.Str(t, "CreatedDate") : Store.Str(posts.Last(), "CreatedDate");
                    topic["ForumTopicPosts"] = null;
                    return (JsonNode)topic;
                });
                return Task.FromResult(Results.Json(new JsonArray(topics.ToArray())));
            });

            Program.Authed(app, "GET", "/api/v1/forums/topics/{id:int}/posts", (ctx, user) =>
            {
                int id = Store.Int(user, "Id");
                if (!Topics(id).Any(t => Store.Int(t, "ID") == Route(ctx, "id")))
                {
                    return Task.FromResult(Results.NotFound());
                }
                var posts = Posts(Route(ctx, "id")).ToList();
                return Task.FromResult(Results.Json(new JsonArray(posts.Select(p =>
                {
                    JsonObject post = Store.Copy(p, "TopicID");
                    post["LastUpdated"] = Store.Str(p, "CreatedDate");
                    post["PostCount"] = posts.Count;
                    return (JsonNode)post;
                }).ToArray())));
            });

            Program.Authed(app, "POST", "/api/v1/forums/topics/{id:int}/posts", async (ctx, user) =>
            {
                JsonObject body = (await Program.Body(ctx))?.AsObject();
                JsonObject topic = Topics(Store.Int(user, "Id")).FirstOrDefault(t => Store.Int(t, "ID") == Route(ctx, "id"));
                if (topic == null)
                {
                    return Results.NotFound();
                }
                if (Store.Bool(topic, "Locked") || string.IsNullOrWhiteSpace(Store.Str(body, "PostTitle")))
                {
                    return Results.BadRequest();
                }
                var post = new JsonObject
                {
                    ["PostID"] = Store.NextId("forumPosts", "PostID"),
                    ["TopicID"] = Store.Int(topic, "ID"),
                    ["PostTitle"] = Store.Str(body, "PostTitle"),
                    ["PostContent"] = Store.Str(body, "PostContent") is string content && content != "null" ? content : null,
                    ["CreatedBy"] = Store.Int(user, "Id"),
                    ["CreatedByName"] = Store.Str(user, "FullName"),
                    ["UserType"] = "Student",
                    ["CreatedDate"] = Store.Stamp(DateTime.Now),
                    ["IsLive"] = true
                };
                Store.List("forumPosts").Add(post);
                Program.Log("Forum post in \"" + Store.Str(topic, "Title") + "\" by " + Store.Str(user, "LoginName") + ": " + Store.Str(post, "PostTitle"));
                return Results.Json(Store.Str(post, "PostID"));
            });
        }

        private static IEnumerable<JsonObject> Contents(JsonObject plan)
        {
            return (plan?["Contents"] as JsonArray ?? new JsonArray()).OfType<JsonObject>();
        }

        private static IEnumerable<JsonObject> Posts(int topicId)
        {
            return Store.Items("forumPosts").Where(p => Store.Int(p, "TopicID") == topicId).OrderBy(p => Store.Date(p, "CreatedDate"));
        }

        private static JsonObject Tile(string name, JsonObject data)
        {
            return new JsonObject { ["Name"] = name, ["Title"] = name, ["Data"] = data, ["IsEnabled"] = true };
        }

        /// <summary>
        /// True when the route's student id ({sid}) is the signed-in student's own.
        /// </summary>
        public static bool Mine(HttpContext ctx, JsonObject user)
        {
            return Route(ctx, "sid") == Store.Int(user, "Id");
        }

        public static int Route(HttpContext ctx, string name)
        {
            return int.TryParse(ctx.Request.RouteValues[name]?.ToString(), out int value) ? value : 0;
        }
    }
}
