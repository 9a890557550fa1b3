// Stand-in for the school portal's messaging calls (recipients, conversations, send, read,
// attachments, user photo): part of stubs/VleServer.
using System.Text.Json.Nodes;

namespace VleServer
{
    public static class Messages
    {
        public static void Map(WebApplication app)
        {
            // Staff the student may write to (recipient type 1), by name search, a page at a time.
            Program.Authed(app, "GET", "/api/v1/person/{sid:int}/messages/recipients/{type:int}/{size:int}/{page:int}/{search?}", (ctx, user) =>
            {
                if (!Modules.Mine(ctx, user))
                {
                    return Task.FromResult(Results.StatusCode(403));
                }
                string search = (string)ctx.Request.RouteValues["search"] ?? "";
                var staff = Modules.Route(ctx, "type") == 1
                    ? Store.Items("staff").Where(s => Store.Str(s, "Name").Contains(search, StringComparison.OrdinalIgnoreCase)).ToList()
                    : new List<JsonObject>();
                int size = Math.Max(1, Modules.Route(ctx, "size"));
                var page = staff.Skip((Math.Max(1, Modules.Route(ctx, "page")) - 1) * size).Take(size)
                    .Select(s => (JsonNode)new JsonObject { ["Name"] = Store.Str(s, "Name"), ["Value"] = Store.Int(s, "ID"), ["AdditionalProperties"] = Store.Str(s, "Subject") });
                return Task.FromResult(Results.Json(new JsonObject
                {
                    ["Students"] = new JsonArray(),
                    ["Staff"] = new JsonArray(page.ToArray()),
                    ["Parents"] = new JsonArray(),
                    ["TotalRecordCount"] = staff.Count
                }));
            });

            // The student's messages grouped by the other person, newest conversation first.
            Program.Authed(app, "GET", "/api/v1/person/{sid:int}/conversations", (ctx, user) =>
            {
                if (!Modules.Mine(ctx, user))
                {
                    return Task.FromResult(Results.StatusCode(403));
                }
                int id = Store.Int(user, "Id");
                var mine = Mine(id).OrderBy(m => Store.Date(m, "MessageDate")).ToList();
                var conversations = new JsonArray();
                foreach (var group in mine.GroupBy(m => Other(m, id)).OrderByDescending(g => g.Max(m => Store.Date(m, "MessageDate"))))
                {
                    JsonObject last = group.Last();
                    conversations.Add(new JsonObject
                    {
                        ["RecipientID"] = group.Key,
                        ["RecipientName"] = Name(group.Key),
                        ["Messages"] = new JsonArray(group.Select(m => (JsonNode)new JsonObject
                        {
                            ["MessageID"] = Store.Int(m, "MessageID"),
                            ["MessageDate"] = Store.Str(m, "MessageDate"),
                            ["Subject"] = Store.Str(m, "Subject"),
                            ["Message"] = Store.Str(m, "Body"),
                            ["IsRead"] = Store.Int(m, "SenderID") == id || Store.Bool(m, "IsRead"),
                            ["Mode"] = Store.Int(m, "SenderID") == id ? 1 : 0
                        }).ToArray()),
                        ["UnreadCount"] = group.Count(m => Store.Int(m, "SenderID") != id && !Store.Bool(m, "IsRead")),
                        ["LastMessage"] = Store.Str(last, "Body"),
                        ["LastMessageDate"] = Store.Str(last, "MessageDate")
                    });
                }
                var ids = mine.Select(m => Store.Int(m, "MessageID")).ToHashSet();
                var attachments = Store.Items("messageAttachments").Where(a => ids.Contains(Store.Int(a, "MessageID"))).Select(a => (JsonNode)Store.Copy(a, "Data"));
                return Task.FromResult(Results.Json(new JsonObject { ["Conversations"] = conversations, ["MessageAttachments"] = new JsonArray(attachments.ToArray()) }));
            });

            Program.Authed(app, "POST", "/api/v1/person/{sid:int}/messages", async (ctx, user) =>
            {
                JsonObject body = (await Program.Body(ctx))?.AsObject();
                if (!Modules.Mine(ctx, user) || body == null)
                {
                    return Results.StatusCode(403);
                }
                var recipients = (body["RecipientIDs"] as JsonArray ?? new JsonArray()).Select(n => int.TryParse(n?.ToString(), out int r) ? r : 0).ToList();
                if (recipients.Count == 0 || recipients.Any(r => Store.Find("staff", "ID", r) == null))
                {
                    return Results.NotFound();
                }
                int messageId = 0;
                foreach (int recipient in recipients)
                {
                    messageId = Store.NextId("messages", "MessageID");
                    Store.List("messages").Add(new JsonObject
                    {
                        ["MessageID"] = messageId,
                        ["SenderID"] = Store.Int(user, "Id"),
                        ["RecipientID"] = recipient,
                        ["Subject"] = Store.Str(body, "Subject"),
                        ["Body"] = Store.Str(body, "Body"),
                        ["MessageDate"] = Store.Stamp(DateTime.Now),
                        ["IsRead"] = false
                    });
                    Program.Log("Message from " + Store.Str(user, "LoginName") + " to " + Name(recipient) + ": " + Store.Str(body, "Body"));
                }
                return Results.Json(messageId.ToString());
            });

            // Marks the listed (comma-separated) messages to the student as read.
            Program.Authed(app, "POST", "/api/v1/person/{sid:int}/conversations/{ids}/{read:bool}", (ctx, user) =>
            {
                if (!Modules.Mine(ctx, user))
                {
                    return Task.FromResult(Results.StatusCode(403));
                }
                var ids = ((string)ctx.Request.RouteValues["ids"]).Split(',').Select(s => int.TryParse(s, out int i) ? i : 0).ToHashSet();
                int count = 0;
                foreach (JsonObject m in Mine(Store.Int(user, "Id")).Where(m => ids.Contains(Store.Int(m, "MessageID")) && Store.Int(m, "RecipientID") == Store.Int(user, "Id")))
                {
                    m["IsRead"] = bool.Parse((string)ctx.Request.RouteValues["read"]);
                    count++;
                }
                return Task.FromResult(Results.Json(count.ToString()));
            });

            Program.Authed(app, "GET", "/api/v1/person/{sid:int}/messages/{mid:int}/attachments/{aid:int}", (ctx, user) =>
            {
                JsonObject attachment = Store.Find("messageAttachments", "AttachmentID", Modules.Route(ctx, "aid"));
                bool ok = attachment != null && Modules.Mine(ctx, user) && Mine(Store.Int(user, "Id")).Any(m => Store.Int(m, "MessageID") == Store.Int(attachment, "MessageID"));
                return Task.FromResult(ok ? Results.Json(Store.Str(attachment, "Data")) : Results.NotFound());
            });

            Program.Authed(app, "GET", "/api/v1/person/rawphoto/{id:int}", (ctx, user) =>
            {
                int id = Modules.Route(ctx, "id");
                string photo = Store.Str(Store.Find("users", "Id", id) ?? Store.Find("staff", "ID", id), "Photo");
                return Task.FromResult(photo == null ? Results.NotFound() : Results.Json(photo));
            });
        }

        private static IEnumerable<JsonObject> Mine(int id)
        {
            return Store.Items("messages").Where(m => Store.Int(m, "SenderID") == id || Store.Int(m, "RecipientID") == id);
        }

        private static int Other(JsonObject message, int id)
        {
            return Store.Int(message, "SenderID") == id ? Store.Int(message, "RecipientID") : Store.Int(message, "SenderID");
        }

        private static string Name(int id)
        {
            return Store.Str(Store.Find("staff", "ID", id), "Name") ?? Store.Str(Store.Find("users", "Id", id), "FullName");
        }

        public static int Unread(int id)
        {
            return Store.Items("messages").Count(m => Store.Int(m, "RecipientID") == id && !Store.Bool(m, "IsRead"));
        }
    }
}
