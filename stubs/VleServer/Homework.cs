// Stand-in for the school portal's homework calls (list, description, resources, submission,
// submission files, archive, messages with the teacher): part of stubs/VleServer.
using System.Text.Json.Nodes;

namespace VleServer
{
    public static class Homework
    {
        public static void Map(WebApplication app)
        {
            Program.Authed(app, "GET", "/api/v1/students/{sid:int}/homeworklist", (ctx, user) =>
            {
                if (!Modules.Mine(ctx, user))
                {
                    return Task.FromResult(Results.StatusCode(403));
                }
                var list = new JsonArray();
                foreach (JsonObject hw in Store.Items("homework").Where(h => Store.Int(h, "StudentID") == Store.Int(user, "Id")))
                {
                    list.Add(ListItem(hw, user));
                }
                return Task.FromResult(Results.Json(new JsonObject { ["TotalRecordCount"] = list.Count, ["HomeworkList"] = list }));
            });

            Program.Authed(app, "GET", "/api/v1/students/{sid:int}/homework/{hid:int}", (ctx, user) =>
                Task.FromResult(With(ctx, user, hw =>
                {
                    JsonObject answer = ListItem(hw, user);
                    answer.Remove("UnreadMessageCount");
                    answer.Remove("IsMessagingEnabled");
                    answer["Resources"] = new JsonArray(Store.Items("homeworkResources").Where(r => Store.Int(r, "HomeworkID") == Store.Int(hw, "ID"))
                        .Select(r => (JsonNode)Store.Copy(r, "Data")).ToArray());
                    answer["ResourceLinks"] = hw["ResourceLinks"]?.DeepClone() ?? new JsonArray();
                    var exercises = Store.Items("homeworkExercises").Where(x => Store.Int(x, "HomeworkID") == Store.Int(hw, "ID")).ToList();
                    var exerciseIds = exercises.Select(x => Store.Int(x, "HomeworkExerciseID")).ToHashSet();
                    answer["HomeworkExercsies"] = new JsonArray(exercises.Select(x => (JsonNode)Store.Copy(x)).ToArray());
                    answer["HomeworkExerciseResources"] = new JsonArray(Store.Items("homeworkExerciseResources").Where(r => exerciseIds.Contains(Store.Int(r, "HomeworkExerciseID")))
                        .Select(r => (JsonNode)Store.Copy(r)).ToArray());
                    answer["HomeworkExerciseResourceLinks"] = new JsonArray(Store.Items("homeworkExerciseResourceLinks").Where(l => exerciseIds.Contains(Store.Int(l, "HomeworkExerciseID")))
                        .Select(l => (JsonNode)Store.Copy(l)).ToArray());
                    answer["HomeworkExerciseStudents"] = new JsonArray(exerciseIds.Select(x => (JsonNode)new JsonObject { ["HomeworkExerciseID"] = x, ["StudentID"] = Store.Int(user, "Id") }).ToArray());
                    answer["SubmissionResources"] = new JsonArray(Files(hw).Select(f => (JsonNode)Store.Copy(f, "Data")).ToArray());
                    answer["SubmissionTypeName"] = Store.Str(hw, "SubmissionTypeName");
                    return Results.Json(answer);
                })));

            // Hides the homework, or shows it again when it is hidden.
            Program.Authed(app, "GET", "/api/v1/students/{sid:int}/homework/{hid:int}/archive", (ctx, user) =>
                Task.FromResult(With(ctx, user, hw =>
                {
                    hw["IsHidden"] = !Store.Bool(hw, "IsHidden");
                    return Results.Content("true", "application/json");
                })));

            // Submission in one multipart call: comment and (optionally) one file.
            Program.Authed(app, "POST", "/api/v1/students/{sid:int}/mobile/homework", async (ctx, user) =>
            {
                if (!Modules.Mine(ctx, user) || !ctx.Request.HasFormContentType)
                {
                    return Results.StatusCode(403);
                }
                IFormCollection form = await ctx.Request.ReadFormAsync();
                JsonObject hw = Find(user, int.TryParse(form["HomeworkID"], out int hid) ? hid : 0);
                if (hw == null)
                {
                    return Results.NotFound();
                }
                IFormFile file = form.Files["FileData"];
                if (file != null && !string.IsNullOrEmpty(form["FileName"]))
                {
                    AddFile(hw, form["FileName"], await Read(file));
                }
                Submit(hw, form["StudentComment"]);
                return Results.Content("true", "application/json");
            });

            // Submission comment; the files not listed in SubmissionResources are removed.
            Program.Authed(app, "POST", "/api/v1/students/{sid:int}/homework", async (ctx, user) =>
            {
                JsonObject body = (await Program.Body(ctx))?.AsObject();
                JsonObject hw = Modules.Mine(ctx, user) ? Find(user, Store.Int(body, "HomeworkID")) : null;
                if (hw == null)
                {
                    return Results.NotFound();
                }
                var keep = (body["SubmissionResources"] as JsonArray ?? new JsonArray()).OfType<JsonObject>().Select(r => Store.Int(r, "HomeworkSubmissionResourceID")).ToHashSet();
                foreach (JsonObject f in Files(hw).Where(f => !keep.Contains(Store.Int(f, "HomeworkSubmissionResourceID"))).ToList())
                {
                    Store.List("submissionFiles").Remove(f);
                }
                Submit(hw, Store.Str(body, "StudentComment"));
                return Results.Text("Homework submitted successfully");
            });

            // One submission file; answers the new file's id.
            Program.Authed(app, "POST", "/api/v1/students/{sid:int}/homework/{hid:int}/submissionFile", async (ctx, user) =>
            {
                if (!ctx.Request.HasFormContentType)
                {
                    return Results.BadRequest();
                }
                IFormCollection form = await ctx.Request.ReadFormAsync();
                JsonObject hw = Modules.Mine(ctx, user) ? Find(user, Modules.Route(ctx, "hid")) : null;
                IFormFile file = form.Files["FileData"];
                if (hw == null || file == null)
                {
                    return Results.NotFound();
                }
                return Results.Text(Store.Str(AddFile(hw, string.IsNullOrEmpty(form["FileName"]) ? file.FileName : form["FileName"].ToString(), await Read(file)), "HomeworkSubmissionResourceID"));
            });

            Program.Authed(app, "GET", "/api/v1/students/{sid:int}/homework/submissionFile/{rid:int}", (ctx, user) =>
            {
                JsonObject f = Store.Find("submissionFiles", "HomeworkSubmissionResourceID", Modules.Route(ctx, "rid"));
                bool ok = f != null && Modules.Mine(ctx, user) && Store.Int(Store.Find("homework", "ID", Store.Int(f, "HomeworkID")), "StudentID") == Store.Int(user, "Id");
                return Task.FromResult(ok ? Results.Json(Store.Str(f, "Data")) : Results.NotFound());
            });

            Program.Authed(app, "GET", "/api/v1/homework/resources/{rid:int}", (ctx, user) =>
            {
                JsonObject r = Store.Find("homeworkResources", "HomeworkResourceID", Modules.Route(ctx, "rid"));
                bool ok = r != null && Store.Int(Store.Find("homework", "ID", Store.Int(r, "HomeworkID")), "StudentID") == Store.Int(user, "Id");
                return Task.FromResult(ok ? Results.Json(Store.Str(r, "Data")) : Results.NotFound());
            });

            // The student's latest submission file for the homework ("" when there is none).
            Program.Authed(app, "GET", "/api/v1/homework/{hid:int}/submissionFile/{sid:int}", (ctx, user) =>
                Task.FromResult(With(ctx, user, hw => Results.Json(Store.Str(Files(hw).LastOrDefault(), "Data") ?? ""))));

            Program.Authed(app, "GET", "/api/v1/students/{sid:int}/homework/{hid:int}/message", (ctx, user) =>
                Task.FromResult(With(ctx, user, hw =>
                {
                    var list = new JsonArray();
                    foreach (JsonObject m in Messages(hw))
                    {
                        JsonObject item = Store.Copy(m, "FileData");
                        item["IsOwner"] = Store.Int(m, "SentByID") == Store.Int(user, "Id");
                        list.Add(item);
                    }
                    return Results.Json(list);
                })));

            Program.Authed(app, "POST", "/api/v1/students/{sid:int}/homework/{hid:int}/message", async (ctx, user) =>
            {
                JsonNode body = await Program.Body(ctx);
                return With(ctx, user, hw =>
                {
                    JsonObject m = AddMessage(hw, user, Store.Str(body?.AsObject(), "Message"));
                    return Results.Json(Store.Int(m, "HomeworkMessageID"));
                });
            });

            Program.Authed(app, "POST", "/api/v1/students/{sid:int}/homework/{hid:int}/message/document", async (ctx, user) =>
            {
                if (!ctx.Request.HasFormContentType)
                {
                    return Results.BadRequest();
                }
                IFormCollection form = await ctx.Request.ReadFormAsync();
                IFormFile file = form.Files["FileData"];
                string data = file == null ? null : await Read(file);
                return With(ctx, user, hw =>
                {
                    if (data == null)
                    {
                        return Results.BadRequest();
                    }
                    string name = string.IsNullOrEmpty(form["FileName"]) ? file.FileName : form["FileName"].ToString();
                    JsonObject m = AddMessage(hw, user, name);
                    m["IsDocument"] = true;
                    m["FileExtension"] = Path.GetExtension(name);
                    m["FileData"] = data;
                    return Results.Json(Store.Int(m, "HomeworkMessageID"));
                });
            });

            Program.Authed(app, "GET", "/api/v1/students/homework/message/{mid:int}", (ctx, user) =>
            {
                JsonObject m = Store.Find("homeworkMessages", "HomeworkMessageID", Modules.Route(ctx, "mid"));
                bool ok = m != null && Store.Bool(m, "IsDocument") && Store.Int(m, "StudentID") == Store.Int(user, "Id");
                return Task.FromResult(ok ? Results.Json(Store.Str(m, "FileData")) : Results.NotFound());
            });

            // Marks the teacher's messages on this homework as read.
            Program.Authed(app, "POST", "/api/v1/students/{sid:int}/homework/{hid:int}/message/read", (ctx, user) =>
                Task.FromResult(With(ctx, user, hw =>
                {
                    foreach (JsonObject m in Messages(hw).Where(m => Store.Int(m, "SentByID") != Store.Int(user, "Id")))
                    {
                        m["ReadStatus"] = "Read";
                    }
                    return Results.Content("true", "application/json");
                })));
        }

        /// <summary>
        /// Runs the handler on the route's homework when it is the signed-in student's; else 404.
        /// </summary>
        private static IResult With(HttpContext ctx, JsonObject user, Func<JsonObject, IResult> handler)
        {
            JsonObject hw = Modules.Mine(ctx, user) ? Find(user, Modules.Route(ctx, "hid")) : null;
            return hw == null ? Results.NotFound() : handler(hw);
        }

        private static JsonObject Find(JsonObject user, int id)
        {
            JsonObject hw = Store.Find("homework", "ID", id);
            return Store.Int(hw, "StudentID") == Store.Int(user, "Id") ? hw : null;
        }

        private static IEnumerable<JsonObject> Files(JsonObject hw)
        {
            return Store.Items("submissionFiles").Where(f => Store.Int(f, "HomeworkID") == Store.Int(hw, "ID"));
        }

        private static IEnumerable<JsonObject> Messages(JsonObject hw)
        {
            return Store.Items("homeworkMessages").Where(m => Store.Int(m, "HomeworkID") == Store.Int(hw, "ID"));
        }

        private static async Task<string> Read(IFormFile file)
        {
            using var stream = new MemoryStream();
            await file.CopyToAsync(stream);
            return Convert.ToBase64String(stream.ToArray());
        }

        private static JsonObject AddFile(JsonObject hw, string name, string data)
        {
            var f = new JsonObject
            {
                ["HomeworkSubmissionResourceID"] = Store.NextId("submissionFiles", "HomeworkSubmissionResourceID"),
                ["HomeworkSubmissionID"] = Store.Int(hw, "ID"),
                ["HomeworkID"] = Store.Int(hw, "ID"),
                ["SubmissionFileName"] = name,
                ["SubmissionData"] = null,
                ["FileData"] = null,
                ["Data"] = data
            };
            Store.List("submissionFiles").Add(f);
            Program.Log("Homework " + Store.Int(hw, "ID") + ": file " + name + " saved");
            return f;
        }

        private static void Submit(JsonObject hw, string comment)
        {
            hw["StudentComment"] = comment?.Trim();
            hw["SubmissionDate"] = Store.Stamp(DateTime.Now);
            Program.Log("Homework " + Store.Int(hw, "ID") + " submitted, comment: " + comment?.Trim());
        }

        private static JsonObject AddMessage(JsonObject hw, JsonObject user, string text)
        {
            var m = new JsonObject
            {
                ["HomeworkMessageID"] = Store.NextId("homeworkMessages", "HomeworkMessageID"),
                ["HomeworkID"] = Store.Int(hw, "ID"),
                ["SentByID"] = Store.Int(user, "Id"),
                ["StudentID"] = Store.Int(user, "Id"),
                ["Instant"] = Store.Stamp(DateTime.Now),
                ["Message"] = text,
                ["SentByName"] = Store.Str(user, "FullName"),
                ["ReadStatus"] = "Unread",
                ["IsDocument"] = false
            };
            Store.List("homeworkMessages").Add(m);
            Program.Log("Homework " + Store.Int(hw, "ID") + " message from " + Store.Str(user, "LoginName") + ": " + text);
            return m;
        }

        /// <summary>
        /// MARKED once a teacher marked it, SUBMITTED once handed in, else LATE or NOTDUE by the due date.
        /// </summary>
        public static string Status(JsonObject hw)
        {
            if (!string.IsNullOrEmpty(Store.Str(hw, "MarkedBy")))
            {
                return "MARKED";
            }
            if (!string.IsNullOrEmpty(Store.Str(hw, "SubmissionDate")))
            {
                return "SUBMITTED";
            }
            return Store.Date(hw, "DueDate") < DateTime.Now ? "LATE" : "NOTDUE";
        }

        private static JsonObject ListItem(JsonObject hw, JsonObject user)
        {
            DateTime submitted = Store.Date(hw, "SubmissionDate");
            return new JsonObject
            {
                ["ID"] = Store.Int(hw, "ID"),
                ["Title"] = Store.Str(hw, "Title"),
                ["Description"] = Store.Str(hw, "Description"),
                ["Score"] = hw["Score"]?.DeepClone() ?? 0,
                ["TeacherComment"] = Store.Str(hw, "TeacherComment"),
                ["MarkedBy"] = Store.Str(hw, "MarkedBy") ?? "N/A",
                ["Status"] = Status(hw),
                ["Class"] = Store.Str(hw, "Class"),
                ["Subject"] = Store.Str(hw, "Subject"),
                ["Teacher"] = Store.Str(hw, "Teacher"),
                ["DueDate"] = Store.Str(hw, "DueDate"),
                ["DayOfWeek"] = Store.Date(hw, "DueDate").DayOfWeek.ToString(),
                ["AvailableFrom"] = Store.Str(hw, "AvailableFrom"),
                ["StudentComment"] = Store.Str(hw, "StudentComment"),
                ["Submission"] = new JsonObject
                {
                    ["HomeworkID"] = Store.Int(hw, "ID"),
                    ["SubmissionFileName"] = Store.Str(Files(hw).LastOrDefault(), "SubmissionFileName"),
                    ["SubmissionDate"] = Store.Stamp(submitted),
                    ["ValidSubmission"] = submitted != DateTime.MinValue,
                    ["MaximumScore"] = Store.Int(hw, "MaximumScore"),
                    ["SubmissionData"] = null
                },
                ["Resources"] = null,
                ["IsHidden"] = Store.Bool(hw, "IsHidden"),
                ["UnreadMessageCount"] = Messages(hw).Count(m => Store.Int(m, "SentByID") != Store.Int(user, "Id") && Store.Str(m, "ReadStatus") != "Read"),
                ["IsMessagingEnabled"] = Store.Bool(Program.Config(user), "VLEEnableHomeworkMessage")
            };
        }
    }
}
