// Stand-in for the school portal's timetable and calendar calls (student, teacher and class
// timetables, academic calendar, academic weeks): part of stubs/VleServer. School days come from
// the academic year's terms and holidays in vle-data.json; lessons repeat weekly.
using System.Text.Json.Nodes;

namespace VleServer
{
    public static class Calendar
    {
        public static void Map(WebApplication app)
        {
            // Type 1: the student's own lessons; 2: a teacher's; 3: a class's.
            Program.Authed(app, "GET", "/api/v1/students/{id:int}/vle/timetable/{start}/{end}/{type:int}", (ctx, user) =>
            {
                int id = Modules.Route(ctx, "id");
                int type = Modules.Route(ctx, "type");
                if (!DateTime.TryParse((string)ctx.Request.RouteValues["start"], out DateTime start) || !DateTime.TryParse((string)ctx.Request.RouteValues["end"], out DateTime end)
                    || (type == 1 && id != Store.Int(user, "Id")) || type < 1 || type > 3)
                {
                    return Task.FromResult(Results.NotFound());
                }
                var lessons = Store.Items("lessons").Where(l => type == 1 ? Store.Int(l, "StudentID") == id : Store.Int(l, type == 2 ? "TeacherId" : "ClassId") == id)
                    .GroupBy(l => Store.Str(l, "DayOfWeek") + Store.Str(l, "Periods") + Store.Int(l, "ClassId")).Select(g => g.First()).ToList();
                var table = new JsonArray();
                var periods = new JsonArray();
                var days = new JsonArray();
                var weeks = new JsonArray();
                for (DateTime day = start.Date; day <= end.Date; day = day.AddDays(1))
                {
                    if (Status(day) != "S")
                    {
                        continue;
                    }
                    int week = WeekId(day);
                    days.Add(new JsonObject { ["WeekBeginningDate"] = Store.Stamp(Monday(day)), ["StartDate"] = Store.Stamp(day), ["DayofDate"] = day.DayOfWeek.ToString(), ["WeekID"] = week });
                    if (!weeks.Any(w => Store.Int(w.AsObject(), "WeekID") == week))
                    {
                        weeks.Add(new JsonObject { ["WeekID"] = week, ["WeekLabel"] = "Week " + week });
                    }
                    foreach (JsonObject lesson in Lessons(lessons, day))
                    {
                        table.Add(Row(lesson, day));
                        if (!periods.Any(p => Store.Str(p.AsObject(), "Periods") == Store.Str(lesson, "Periods") && Store.Date(p.AsObject(), "StartDate").Date == day))
                        {
                            periods.Add(new JsonObject { ["Periods"] = Store.Str(lesson, "Periods"), ["StartTime"] = Store.Str(lesson, "StartTime"), ["StartDate"] = Store.Stamp(At(day, lesson)), ["DayofDate"] = day.DayOfWeek.ToString(), ["WeekID"] = week });
                        }
                    }
                }
                return Task.FromResult(Results.Json(new JsonObject { ["Table"] = table, ["Table1"] = periods, ["Table2"] = days, ["Table3"] = weeks }));
            });

            // Every day of the academic year with its status (school day, weekend, holiday).
            Program.Authed(app, "GET", "/api/v1/calendars/mcas/academiccalendar", (ctx, user) =>
            {
                var days = new JsonArray();
                int index = 0;
                for (DateTime day = Year("Start"); day <= Year("End"); day = day.AddDays(1))
                {
                    string status = Status(day);
                    string colour = status == "S" ? "#FFFFFF" : status == "H" ? "#F4B183" : "#D9D9D9";
                    days.Add(new JsonObject
                    {
                        ["Index"] = index++,
                        ["Month"] = day.Month,
                        ["Year"] = day.Year,
                        ["YearName"] = Store.Str(Store.Data["academicYear"]?.AsObject(), "YearName"),
                        ["Day"] = Store.Stamp(day),
                        ["DayStatusCode"] = status,
                        ["DayStatusDescription"] = Description(status),
                        ["AMColour"] = colour,
                        ["PMColour"] = colour,
                        ["AMTextColour"] = "#000000",
                        ["PMTextColour"] = "#000000",
                        ["HasDiaryEvents"] = Store.Items("events").Any(e => Store.Date(e, "StartDate").Date <= day && Store.Date(e, "EndDate").Date >= day)
                    });
                }
                var legend = new JsonArray(new[] { "S", "W", "H" }.Select(s => (JsonNode)new JsonObject
                {
                    ["ColourCode"] = s == "S" ? "#FFFFFF" : s == "H" ? "#F4B183" : "#D9D9D9",
                    ["DayStatusDescription"] = Description(s),
                    ["DayStatusCode"] = s,
                    ["TextColour"] = "#000000"
                }).ToArray());
                return Task.FromResult(Results.Json(new JsonObject { ["Table"] = days, ["Table1"] = legend, ["Table2"] = new JsonArray() }));
            });

            // The academic year's weeks that hold school days.
            Program.Authed(app, "GET", "/api/v1/calendars/vle/weeks", (ctx, user) =>
            {
                var weeks = new JsonArray();
                int number = 0;
                for (DateTime monday = Monday(Year("Start")); monday <= Year("End"); monday = monday.AddDays(7))
                {
                    var school = Enumerable.Range(0, 7).Select(i => monday.AddDays(i)).Where(d => Status(d) == "S").ToList();
                    if (school.Count == 0)
                    {
                        continue;
                    }
                    number++;
                    weeks.Add(new JsonObject
                    {
                        ["WeekID"] = WeekId(monday),
                        ["WeekNumber"] = number,
                        ["TermNumber"] = Store.Str(Term(school[0]), "Number"),
                        ["WeekStartDate"] = Store.Stamp(monday),
                        ["WeekEndDate"] = Store.Stamp(monday.AddDays(6)),
                        ["FirstNormalDay"] = Store.Stamp(school.First()),
                        ["LastNormalDay"] = Store.Stamp(school.Last()),
                        ["Name"] = "Week " + number,
                        ["YearNumber"] = monday.Year,
                        ["MonthNumber"] = monday.Month
                    });
                }
                return Task.FromResult(Results.Json(new JsonObject { ["Table"] = weeks }));
            });
        }

        /// <summary>
        /// The student's next lesson from now (within three weeks), as a timetable row, or null.
        /// </summary>
        public static JsonObject NextLesson(int studentId)
        {
            var lessons = Store.Items("lessons").Where(l => Store.Int(l, "StudentID") == studentId).ToList();
            for (DateTime day = DateTime.Today; day < DateTime.Today.AddDays(21); day = day.AddDays(1))
            {
                JsonObject lesson = Status(day) == "S" ? Lessons(lessons, day).FirstOrDefault(l => At(day, l) > DateTime.Now) : null;
                if (lesson != null)
                {
                    return Row(lesson, day);
                }
            }
            return null;
        }

        private static IEnumerable<JsonObject> Lessons(List<JsonObject> lessons, DateTime day)
        {
            return lessons.Where(l => Store.Str(l, "DayOfWeek") == day.DayOfWeek.ToString()).OrderBy(l => At(day, l));
        }

        private static JsonObject Row(JsonObject lesson, DateTime day)
        {
            return new JsonObject
            {
                ["Periods"] = Store.Str(lesson, "Periods"),
                ["Subject"] = Store.Str(lesson, "Subject"),
                ["Class"] = Store.Str(lesson, "Class"),
                ["TeacherName"] = Store.Str(lesson, "TeacherName"),
                ["SubjectColour"] = Store.Str(lesson, "SubjectColour"),
                ["WeekBeginningDate"] = Store.Stamp(Monday(day)),
                ["StartDate"] = Store.Stamp(At(day, lesson)),
                ["Room"] = Store.Str(lesson, "Room"),
                ["StaffCode"] = Store.Str(lesson, "StaffCode"),
                ["DayOfDate"] = day.DayOfWeek.ToString(),
                ["WeekID"] = WeekId(day),
                ["ClassAndSubject"] = Store.Str(lesson, "Class") + "  |  " + Store.Str(lesson, "Subject")
            };
        }

        private static DateTime At(DateTime day, JsonObject lesson)
        {
            return day.Date + TimeSpan.Parse(Store.Str(lesson, "StartTime") ?? "00:00");
        }

        private static DateTime Monday(DateTime day)
        {
            return day.Date.AddDays(-(((int)day.DayOfWeek + 6) % 7));
        }

        private static int WeekId(DateTime day)
        {
            return (Monday(day) - Monday(Year("Start"))).Days / 7 + 1;
        }

        private static DateTime Year(string key)
        {
            return Store.Date(Store.Data["academicYear"]?.AsObject(), key);
        }

        private static JsonObject Term(DateTime day)
        {
            return (Store.Data["academicYear"]?["Terms"] as JsonArray ?? new JsonArray()).OfType<JsonObject>()
                .FirstOrDefault(t => Store.Date(t, "Start") <= day && day <= Store.Date(t, "End"));
        }

        /// <summary>
        /// "W" weekend, "S" school day (in a term, not in a holiday), else "H" holiday.
        /// </summary>
        private static string Status(DateTime day)
        {
            if (day.DayOfWeek is DayOfWeek.Saturday or DayOfWeek.Sunday)
            {
                return "W";
            }
            bool holiday = (Store.Data["academicYear"]?["Holidays"] as JsonArray ?? new JsonArray()).OfType<JsonObject>()
                .Any(h => Store.Date(h, "Start") <= day && day <= Store.Date(h, "End"));
            return Term(day) != null && !holiday ? "S" : "H";
        }

        private static string Description(string status)
        {
            return status == "S" ? "School Day" : status == "H" ? "Holiday" : "Weekend";
        }
    }
}
