// Stand-in for the school portal's clubs and trips calls (available, enrolled and waiting lists,
// details, attachments, enrolment, waiting list): part of stubs/VleServer.
using System.Text.Json.Nodes;

namespace VleServer
{
    public static class Clubs
    {
        public static void Map(WebApplication app)
        {
            MapList(app, "Available", id => Store.Items("clubs").Where(c => !Has(c, "Enrolled", id) && !Has(c, "Waiting", id)));
            MapList(app, "Enrolled", Enrolled);
            MapList(app, "WaitingList", id => Store.Items("clubs").Where(c => Has(c, "Waiting", id)));

            Program.Authed(app, "GET", "/api/v1/vle/clubsandtrips/GetClubDetail/{cid:int}/{sid:int}", (ctx, user) =>
            {
                JsonObject club = Store.Find("clubs", "ClubID", Modules.Route(ctx, "cid"));
                if (club == null || !Modules.Mine(ctx, user))
                {
                    return Task.FromResult(Results.NotFound());
                }
                DateTime start = Store.Date(club, "StartTime");
                return Task.FromResult(Results.Json(new JsonObject
                {
                    ["ClubInformation"] = new JsonObject
                    {
                        ["CollectionID"] = Store.Int(club, "ClubID"),
                        ["CollectionName"] = Store.Str(club, "ClubName"),
                        ["CollectionDescription"] = Store.Str(club, "CollectionDescription"),
                        ["CollectionTypeName"] = Store.Str(club, "CollectionTypeName"),
                        ["StaffName"] = Store.Str(club, "Teacher"),
                        ["StartTime"] = Store.Str(club, "StartTime"),
                        ["SessionLength"] = Store.Int(club, "SessionLength"),
                        ["Price"] = Store.Str(club, "Price"),
                        ["MembershipLimit"] = Store.Int(club, "MembershipLimit"),
                        ["ReservedSpaces"] = Store.Int(club, "ReservedSpaces"),
                        ["StudentCount"] = Members(club, "Enrolled").Count(),
                        ["SpacesAvailable"] = Spaces(club).ToString(),
                        ["IsWaitingListEnabled"] = Store.Bool(club, "IsWaitingListEnabled"),
                        ["DayOfWeek"] = start.ToString("ddd HH:mm")
                    },
                    ["ClubAttachmentList"] = new JsonArray(Store.Items("clubAttachments").Where(a => Store.Int(a, "ClubID") == Store.Int(club, "ClubID"))
                        .Select(a => (JsonNode)new JsonObject { ["ClubAttachmentID"] = Store.Int(a, "ClubAttachmentID"), ["ClubID"] = Store.Int(a, "ClubID"), ["FileName"] = Store.Str(a, "FileName"), ["FileData"] = null }).ToArray())
                }));
            });

            Program.Authed(app, "GET", "/api/v1/vle/clubsandtrips/GetClubAttachments/{cid:int}/{aid:int}", (ctx, user) =>
            {
                JsonObject attachment = Store.Find("clubAttachments", "ClubAttachmentID", Modules.Route(ctx, "aid"));
                if (attachment == null || Store.Int(attachment, "ClubID") != Modules.Route(ctx, "cid"))
                {
                    return Task.FromResult(Results.NotFound());
                }
                return Task.FromResult(Results.Json(new JsonObject { ["ClubAttachmentID"] = Store.Int(attachment, "ClubAttachmentID"), ["ClubID"] = Store.Int(attachment, "ClubID"), ["FileName"] = Store.Str(attachment, "FileName"), ["FileData"] = Store.Str(attachment, "Data") }));
            });

            // Enrols the student when a space is free: true, else false.
            Program.Authed(app, "GET", "/api/v1/vle/clubsandtrips/CheckAndEnrolStudent/{cid:int}/{sid:int}", (ctx, user) =>
                Task.FromResult(With(ctx, user, (club, id) =>
                {
                    if (Has(club, "Enrolled", id) || Spaces(club) <= 0)
                    {
                        return false;
                    }
                    Remove(club, "Waiting", id);
                    Add(club, "Enrolled", id);
                    Program.Log("Club " + Store.Str(club, "ClubName") + ": enrolled " + id);
                    return true;
                })));

            // Puts the student on the club's waiting list when it has one: true, else false.
            Program.Authed(app, "GET", "/api/v1/vle/clubsandtrips/AddToClubWaitingList/{cid:int}/{sid:int}", (ctx, user) =>
                Task.FromResult(With(ctx, user, (club, id) =>
                {
                    if (!Store.Bool(club, "IsWaitingListEnabled") || Has(club, "Enrolled", id) || Has(club, "Waiting", id))
                    {
                        return false;
                    }
                    Add(club, "Waiting", id);
                    Program.Log("Club " + Store.Str(club, "ClubName") + ": waiting list " + id);
                    return true;
                })));
        }

        public static IEnumerable<JsonObject> Enrolled(int studentId)
        {
            return Store.Items("clubs").Where(c => Has(c, "Enrolled", studentId));
        }

        private static IResult With(HttpContext ctx, JsonObject user, Func<JsonObject, int, bool> handler)
        {
            JsonObject club = Store.Find("clubs", "ClubID", Modules.Route(ctx, "cid"));
            return club == null || !Modules.Mine(ctx, user) ? Results.NotFound() : Results.Json(handler(club, Store.Int(user, "Id")));
        }

        private static void MapList(WebApplication app, string name, Func<int, IEnumerable<JsonObject>> clubs)
        {
            Program.Authed(app, "GET", "/api/v1/vle/clubsandtrips/" + name + "/{sid:int}", (ctx, user) =>
            {
                if (!Modules.Mine(ctx, user))
                {
                    return Task.FromResult(Results.StatusCode(403));
                }
                var table = clubs(Store.Int(user, "Id")).Select(c => (JsonNode)new JsonObject
                {
                    ["ClubID"] = Store.Int(c, "ClubID"),
                    ["ClubName"] = Store.Str(c, "ClubName"),
                    ["Teacher"] = Store.Str(c, "Teacher"),
                    ["NextSession"] = Store.Stamp(NextSession(c)),
                    ["StartTime"] = Store.Str(c, "StartTime"),
                    ["Duration"] = Store.Int(c, "SessionLength"),
                    ["SpacesAvailable"] = Spaces(c).ToString(),
                    ["Room"] = Store.Str(c, "Room"),
                    ["SessionLength"] = Store.Int(c, "SessionLength"),
                    ["DayOfTheWeek"] = Store.Date(c, "StartTime").DayOfWeek.ToString()
                });
                return Task.FromResult(Results.Json(new JsonObject { ["Table"] = new JsonArray(table.ToArray()) }));
            });
        }

        /// <summary>
        /// The first weekly session from now (sessions repeat weekly from StartTime).
        /// </summary>
        private static DateTime NextSession(JsonObject club)
        {
            DateTime session = Store.Date(club, "StartTime");
            while (session < DateTime.Now)
            {
                session = session.AddDays(7);
            }
            return session;
        }

        private static int Spaces(JsonObject club)
        {
            return Store.Int(club, "MembershipLimit") - Store.Int(club, "ReservedSpaces") - Members(club, "Enrolled").Count();
        }

        private static IEnumerable<int> Members(JsonObject club, string list)
        {
            return (club[list] as JsonArray ?? new JsonArray()).Select(n => n.GetValue<int>());
        }

        private static bool Has(JsonObject club, string list, int id)
        {
            return Members(club, list).Contains(id);
        }

        private static void Add(JsonObject club, string list, int id)
        {
            if (club[list] is not JsonArray members)
            {
                members = new JsonArray();
                club[list] = members;
            }
            members.Add(id);
        }

        private static void Remove(JsonObject club, string list, int id)
        {
            if (club[list] is JsonArray members)
            {
                members.Remove(members.FirstOrDefault(n => n.GetValue<int>() == id));
            }
        }
    }
}
