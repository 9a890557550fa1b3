// Stand-in for the school portal's quiz calls (list, detail, preview, attempt, submit and marking,
// archive, resources): part of stubs/VleServer.
using System.Text.Json.Nodes;

namespace VleServer
{
    public static class Quizzes
    {
        public static void Map(WebApplication app)
        {
            Program.Authed(app, "GET", "/api/v1/students/{sid:int}/quizlist", (ctx, user) =>
            {
                if (!Modules.Mine(ctx, user))
                {
                    return Task.FromResult(Results.StatusCode(403));
                }
                int id = Store.Int(user, "Id");
                var list = new JsonArray();
                foreach (JsonObject quiz in Store.Items("quizzes").Where(q => Assigned(q, id)))
                {
                    JsonObject last = Attempts(quiz, id).LastOrDefault();
                    DateTime due = Store.Date(quiz, "DueDate");
                    list.Add(new JsonObject
                    {
                        ["QuizID"] = Store.Int(quiz, "QuizID"),
                        ["QuizTitle"] = Store.Str(quiz, "QuizTitle"),
                        ["Class"] = Store.Str(quiz, "Class"),
                        ["Subject"] = Store.Str(quiz, "Subject"),
                        ["Teacher"] = Store.Str(quiz, "Teacher"),
                        ["CreatedDate"] = Store.Str(quiz, "CreatedDate"),
                        ["DueDate"] = Store.Str(quiz, "DueDate"),
                        ["Score"] = last?["Score"]?.DeepClone() ?? 0,
                        ["DayOfWeek"] = due.DayOfWeek.ToString(),
                        ["IsOverDue"] = due < DateTime.Now,
                        ["AttemptNumber"] = Attempts(quiz, id).Count(),
                        ["RetakeCount"] = Store.Int(quiz, "RetakeCount"),
                        ["TimeLimitation"] = Store.Int(quiz, "TimeLimitation"),
                        ["IsHidden"] = Hidden(quiz, id),
                        ["ShowAnswersAfterQuizCompleted"] = Store.Bool(quiz, "ShowAnswersAfterQuizCompleted")
                    });
                }
                return Task.FromResult(Results.Json(list));
            });

            // The quiz to answer: no correct answers and no earlier answers in it.
            Program.Authed(app, "GET", "/api/v1/students/{sid:int}/quizzes/{qid:int}", (ctx, user) =>
                Task.FromResult(With(ctx, user, quiz => Results.Json(Detail(quiz, Store.Int(user, "Id"), false)))));

            // The last submitted attempt with its answers; the correct answers too when the quiz
            // shows them after completion.
            Program.Authed(app, "GET", "/api/v1/students/{sid:int}/quizzes/{qid:int}/preview", (ctx, user) =>
                Task.FromResult(With(ctx, user, quiz => Results.Json(Detail(quiz, Store.Int(user, "Id"), true)))));

            // Records an attempt: the app posts it after a submit (the attempt then carries the
            // submitted answers and score) and when the student leaves a quiz unfinished (no answers,
            // score 0). Refused once all allowed attempts are used.
            Program.Authed(app, "POST", "/api/v1/students/{sid:int}/quizzes/{qid:int}/quizAttempt", (ctx, user) =>
                Task.FromResult(With(ctx, user, quiz =>
                {
                    int id = Store.Int(user, "Id");
                    if (!CanAttempt(quiz, id))
                    {
                        return Results.Json("No attempts left", statusCode: 400);
                    }
                    JsonObject pending = quiz["Pending"]?[id.ToString()]?.AsObject();
                    (quiz["Pending"] as JsonObject)?.Remove(id.ToString());
                    var attempt = new JsonObject
                    {
                        ["QuizID"] = Store.Int(quiz, "QuizID"),
                        ["StudentID"] = id,
                        ["AttemptNumber"] = Attempts(quiz, id).Count() + 1,
                        ["TimeTakenInSeconds"] = Store.Int(pending, "TimeTakenInSeconds"),
                        ["Instant"] = Store.Stamp(DateTime.Now),
                        ["Answers"] = pending?["Answers"]?.DeepClone() ?? new JsonArray(),
                        ["Score"] = pending?["Score"]?.DeepClone() ?? 0
                    };
                    Store.List("quizAttempts").Add(attempt);
                    Program.Log("Quiz " + Store.Int(quiz, "QuizID") + ": attempt " + Store.Int(attempt, "AttemptNumber") + " of " + Store.Str(user, "LoginName") + " recorded, score " + Store.Str(attempt, "Score"));
                    return Results.Json(Store.Int(attempt, "AttemptNumber").ToString());
                })));

            // Submits the answers (QuizQuestionAnswerUpdated rows) and marks them; the attempt call
            // that follows records them.
            Program.Authed(app, "POST", "/api/v1/students/{sid:int}/quizzes/{qid:int}/{time:int}", async (ctx, user) =>
            {
                JsonArray rows = (await Program.Body(ctx)) as JsonArray;
                return With(ctx, user, quiz =>
                {
                    int id = Store.Int(user, "Id");
                    if (rows == null || !CanAttempt(quiz, id))
                    {
                        return Results.BadRequest();
                    }
                    var submitted = new JsonObject
                    {
                        ["TimeTakenInSeconds"] = Modules.Route(ctx, "time"),
                        ["Answers"] = rows.DeepClone(),
                        ["Score"] = Mark(quiz, rows.OfType<JsonObject>().ToList())
                    };
                    quiz["Pending"] ??= new JsonObject();
                    quiz["Pending"][id.ToString()] = submitted;
                    Program.Log("Quiz " + Store.Int(quiz, "QuizID") + " submitted by " + Store.Str(user, "LoginName") + ": score " + Store.Str(submitted, "Score"));
                    return Results.Text("quiz Submitted successfully");
                });
            });

            // Hides the quiz, or shows it again when it is hidden.
            Program.Authed(app, "POST", "/api/v1/students/{sid:int}/quizzes/{qid:int}/archive", (ctx, user) =>
                Task.FromResult(With(ctx, user, quiz =>
                {
                    JsonArray hidden = quiz["HiddenFor"] as JsonArray ?? new JsonArray();
                    quiz["HiddenFor"] = hidden;
                    JsonNode mine = hidden.FirstOrDefault(n => n.GetValue<int>() == Store.Int(user, "Id"));
                    if (mine != null)
                    {
                        hidden.Remove(mine);
                    }
                    else
                    {
                        hidden.Add(Store.Int(user, "Id"));
                    }
                    return Results.Json("true");
                })));

            Program.Authed(app, "GET", "/api/v1/students/{sid:int}/quizzes/resources/{qid:int}/{rid}/{questionId:int}", (ctx, user) =>
                Task.FromResult(With(ctx, user, quiz =>
                {
                    JsonObject resource = Resources(quiz).FirstOrDefault(r => Store.Str(r, "ResourceID") == (string)ctx.Request.RouteValues["rid"]
                        && Store.Int(r, "QuizQuestionID") == Modules.Route(ctx, "questionId"));
                    return resource == null ? Results.NotFound() : Results.Json(Store.Str(resource, "Data"));
                })));
        }

        private static IResult With(HttpContext ctx, JsonObject user, Func<JsonObject, IResult> handler)
        {
            JsonObject quiz = Store.Find("quizzes", "QuizID", Modules.Route(ctx, "qid"));
            return Modules.Mine(ctx, user) && Assigned(quiz, Store.Int(user, "Id")) ? handler(quiz) : Results.NotFound();
        }

        private static bool Assigned(JsonObject quiz, int studentId)
        {
            return quiz?["StudentIDs"] is JsonArray ids && ids.Any(n => n.GetValue<int>() == studentId);
        }

        private static bool Hidden(JsonObject quiz, int studentId)
        {
            return quiz["HiddenFor"] is JsonArray ids && ids.Any(n => n.GetValue<int>() == studentId);
        }

        private static bool CanAttempt(JsonObject quiz, int studentId)
        {
            int retakes = Store.Int(quiz, "RetakeCount");
            return retakes == -1 || Attempts(quiz, studentId).Count() < retakes;
        }

        private static IEnumerable<JsonObject> Attempts(JsonObject quiz, int studentId)
        {
            return Store.Items("quizAttempts").Where(a => Store.Int(a, "QuizID") == Store.Int(quiz, "QuizID") && Store.Int(a, "StudentID") == studentId);
        }

        private static IEnumerable<JsonObject> Questions(JsonObject quiz)
        {
            return (quiz["Questions"] as JsonArray ?? new JsonArray()).OfType<JsonObject>();
        }

        private static IEnumerable<JsonObject> Resources(JsonObject quiz)
        {
            return (quiz["Resources"] as JsonArray ?? new JsonArray()).OfType<JsonObject>();
        }

        /// <summary>
        /// Points for the answers: a choice question (types 1 and 3) scores its correct choices'
        /// points when exactly the correct choices are ticked; a blank (type 2) scores its choice's
        /// points when filled with the choice's text; a free-text answer (type 4) scores the
        /// question's best choice when it equals one of the accepted answers.
        /// </summary>
        private static double Mark(JsonObject quiz, List<JsonObject> rows)
        {
            double score = 0;
            foreach (JsonObject question in Questions(quiz))
            {
                var choices = (question["QuestionChoices"] as JsonArray ?? new JsonArray()).OfType<JsonObject>().ToList();
                var answers = rows.Where(r => Store.Int(r, "QuizQuestionID") == Store.Int(question, "QuizQuestionID")).ToList();
                StringComparison comparison = Store.Bool(question, "IsCaseSensitive") ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
                switch (Store.Int(question, "QuizQuestionType"))
                {
                    case 1:
                    case 3:
                        var ticked = answers.Where(a => string.Equals(Store.Str(a, "Answer"), "true", StringComparison.OrdinalIgnoreCase)).Select(a => Store.Int(a, "QuizQuestionChoiceID")).ToHashSet();
                        var correct = choices.Where(c => Store.Bool(c, "isCorrectAnswer")).ToList();
                        if (ticked.SetEquals(correct.Select(c => Store.Int(c, "QuizQuestionChoiceID"))))
                        {
                            score += correct.Sum(c => Store.Int(c, "Score"));
                        }
                        break;
                    case 2:
                        foreach (JsonObject choice in choices)
                        {
                            JsonObject answer = answers.FirstOrDefault(a => Store.Int(a, "QuizQuestionChoiceID") == Store.Int(choice, "QuizQuestionChoiceID"));
                            if (string.Equals(Store.Str(answer, "Answer")?.Trim(), Store.Str(choice, "ChoiceDescription"), comparison))
                            {
                                score += Store.Int(choice, "Score");
                            }
                        }
                        break;
                    case 4:
                        string text = Store.Str(answers.FirstOrDefault(), "Answer")?.Trim();
                        if (choices.Any(c => string.Equals(text, Store.Str(c, "ChoiceDescription"), comparison)))
                        {
                            score += choices.Max(c => Store.Int(c, "Score"));
                        }
                        break;
                }
            }
            return score;
        }

        private static JsonObject Detail(JsonObject quiz, int studentId, bool preview)
        {
            JsonObject last = preview ? Attempts(quiz, studentId).LastOrDefault() : null;
            bool reveal = last != null && Store.Bool(quiz, "ShowAnswersAfterQuizCompleted");
            var questions = new JsonArray();
            int number = 0;
            foreach (JsonObject q in Questions(quiz).OrderBy(q => Store.Int(q, "SortOrder")))
            {
                JsonObject question = Store.Copy(q, "QuestionChoices", "AnswerSummary");
                number++;
                question["QuestionNumber"] = number.ToString();
                question["IsAnswerText"] = Store.Int(q, "QuizQuestionType") is 2 or 4;
                question["AnswerSummary"] = reveal ? Store.Str(q, "AnswerSummary") : null;
                question["QuestionChoices"] = new JsonArray((q["QuestionChoices"] as JsonArray ?? new JsonArray()).OfType<JsonObject>().Select(c =>
                {
                    JsonObject choice = Store.Copy(c);
                    choice["QuizQuestionID"] = Store.Int(q, "QuizQuestionID");
                    choice["isCorrectAnswer"] = reveal && Store.Bool(c, "isCorrectAnswer");
                    return (JsonNode)choice;
                }).ToArray());
                question["QuizQuestionAnswer"] = new JsonArray(((last?["Answers"] as JsonArray) ?? new JsonArray()).OfType<JsonObject>()
                    .Where(a => Store.Int(a, "QuizQuestionID") == Store.Int(q, "QuizQuestionID"))
                    .Select(a => (JsonNode)new JsonObject
                    {
                        ["StudentID"] = studentId,
                        ["Answer"] = Store.Str(a, "Answer"),
                        ["AttemptNumber"] = Store.Int(last, "AttemptNumber"),
                        ["TimeTakenInSeconds"] = Store.Int(last, "TimeTakenInSeconds"),
                        ["QuizQuestionID"] = Store.Int(a, "QuizQuestionID"),
                        ["QuizQuestionChoiceID"] = Store.Int(a, "QuizQuestionChoiceID"),
                        ["Instant"] = Store.Str(last, "Instant")
                    }).ToArray());
                question["QuestionResources"] = new JsonArray(Resources(quiz).Where(r => Store.Int(r, "QuizQuestionID") == Store.Int(q, "QuizQuestionID")).Select(r => (JsonNode)Store.Copy(r, "Data")).ToArray());
                question["QuestionResourceLinks"] = new JsonArray();
                questions.Add(question);
            }
            return new JsonObject
            {
                ["QuizID"] = Store.Int(quiz, "QuizID"),
                ["QuizTitle"] = Store.Str(quiz, "QuizTitle"),
                ["QuizDecription"] = Store.Str(quiz, "QuizDecription"),
                ["RetakeCount"] = Store.Int(quiz, "RetakeCount"),
                ["IsShared"] = Store.Bool(quiz, "IsShared"),
                ["ShowEachQuestionSeparately"] = Store.Bool(quiz, "ShowEachQuestionSeparately"),
                ["TimeLimitation"] = Store.Int(quiz, "TimeLimitation"),
                ["ShowAnswersAfterQuizCompleted"] = Store.Bool(quiz, "ShowAnswersAfterQuizCompleted"),
                ["Questions"] = questions,
                ["AttemptNumber"] = Attempts(quiz, studentId).Count(),
                ["TimeTakenInSeconds"] = Store.Int(last, "TimeTakenInSeconds"),
                ["CreatedBy"] = Store.Int(quiz, "CreatedBy"),
                ["Subject"] = Store.Str(quiz, "Subject"),
                ["Resources"] = new JsonArray(Resources(quiz).Where(r => Store.Int(r, "QuizQuestionID") == 0).Select(r => (JsonNode)Store.Copy(r, "Data")).ToArray()),
                ["ResourceLinks"] = quiz["ResourceLinks"]?.DeepClone() ?? new JsonArray(),
                ["QuizStartTime"] = Store.Stamp(DateTime.Now)
            };
        }
    }
}
