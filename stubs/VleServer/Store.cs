// Stand-in for the school portal's data: the in-memory store behind stubs/VleServer, seeded from
// vle-data.json. Nothing is written back to the file; a restart starts from the seed again. The
// file's "seedDate" names the day its dates were written for: at load every date (yyyy-MM-dd or
// yyyy-MM-ddTHH:mm:ss) is moved by the whole weeks from that day to today (Shift), so the weekdays,
// terms and timetables stay aligned and the data stays as current as on the day it was written.
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace VleServer
{
    public static class Store
    {
        // One request at a time reads or changes the data.
        public static readonly SemaphoreSlim Gate = new SemaphoreSlim(1, 1);

        public static JsonObject Data;

        /// <summary>How far the seed's dates were moved at load (whole weeks).</summary>
        public static TimeSpan Shift;

        private static readonly string[] dateForms = { "yyyy-MM-dd", "yyyy-MM-dd'T'HH:mm:ss" };

        // Issued access token -> (user id, expiry in UTC).
        private static readonly Dictionary<string, (int UserId, DateTime Expires)> tokens = new Dictionary<string, (int, DateTime)>();

        public static void Load(string path)
        {
            Data = JsonNode.Parse(File.ReadAllText(path)).AsObject();
            DateTime seed = Date(Data, "seedDate");
            Shift = seed == DateTime.MinValue ? TimeSpan.Zero : TimeSpan.FromDays((DateTime.Today - seed).Days / 7 * 7);
            Move(Data);
        }

        /// <summary>
        /// Moves every date string under node by Shift, keeping its form.
        /// </summary>
        private static void Move(JsonNode node)
        {
            IEnumerable<JsonNode> children = node is JsonObject o ? o.Select(p => p.Value) : node as JsonArray ?? Enumerable.Empty<JsonNode>();
            foreach (JsonNode child in children.ToList())
            {
                string s = child is JsonValue value && value.TryGetValue(out string text) ? text : null;
                string form = dateForms.FirstOrDefault(f => DateTime.TryParseExact(s, f, CultureInfo.InvariantCulture, DateTimeStyles.None, out _));
                if (form != null)
                {
                    child.ReplaceWith((DateTime.ParseExact(s, form, CultureInfo.InvariantCulture) + Shift).ToString(form, CultureInfo.InvariantCulture));
                }
                else
                {
                    Move(child);
                }
            }
        }

        /// <summary>
        /// The named top-level list; a missing one is created empty so that posts can add to it.
        /// </summary>
        public static JsonArray List(string name)
        {
            if (Data[name] is not JsonArray list)
            {
                list = new JsonArray();
                Data[name] = list;
            }
            return list;
        }

        public static IEnumerable<JsonObject> Items(string name)
        {
            return List(name).OfType<JsonObject>();
        }

        public static JsonObject Find(string name, string key, int id)
        {
            return Items(name).FirstOrDefault(o => Int(o, key) == id);
        }

        public static int NextId(string name, string key)
        {
            return Items(name).Select(o => Int(o, key)).DefaultIfEmpty(0).Max() + 1;
        }

        public static int Int(JsonObject o, string key)
        {
            JsonNode n = o?[key];
            if (n == null)
            {
                return 0;
            }
            return n.GetValueKind() == System.Text.Json.JsonValueKind.String ? int.Parse(n.GetValue<string>()) : n.GetValue<int>();
        }

        public static string Str(JsonObject o, string key)
        {
            JsonNode n = o?[key];
            return n == null ? null : (n.GetValueKind() == System.Text.Json.JsonValueKind.String ? n.GetValue<string>() : n.ToJsonString());
        }

        public static bool Bool(JsonObject o, string key)
        {
            JsonNode n = o?[key];
            return n != null && (n.GetValueKind() == System.Text.Json.JsonValueKind.True || (n.GetValueKind() == System.Text.Json.JsonValueKind.String && bool.TryParse(n.GetValue<string>(), out bool b) && b));
        }

        public static DateTime Date(JsonObject o, string key)
        {
            string s = Str(o, key);
            return string.IsNullOrEmpty(s) ? DateTime.MinValue : DateTime.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
        }

        public static string Stamp(DateTime d)
        {
            return d.ToString("yyyy-MM-dd'T'HH:mm:ss");
        }

        /// <summary>
        /// A copy of o without the named keys (for answers that must not carry stored secrets or
        /// joins).
        /// </summary>
        public static JsonObject Copy(JsonObject o, params string[] without)
        {
            JsonObject copy = o.DeepClone().AsObject();
            foreach (string key in without)
            {
                copy.Remove(key);
            }
            return copy;
        }

        /// <summary>
        /// The password hash the user details answer carries and a token request may send back
        /// with isPasswordHash=True.
        /// </summary>
        public static string Hash(string password)
        {
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(password ?? "")));
        }

        public static string IssueToken(int userId)
        {
            string token = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            tokens[token] = (userId, DateTime.UtcNow.AddDays(1));
            return token;
        }

        /// <summary>
        /// The user an Authorization header ("Bearer &lt;token&gt;", any spacing) stands for, or null.
        /// </summary>
        public static JsonObject UserFromHeader(string authorization)
        {
            if (string.IsNullOrEmpty(authorization) || !authorization.StartsWith("Bearer", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            string token = authorization.Substring(6).Trim();
            if (!tokens.TryGetValue(token, out var entry) || entry.Expires < DateTime.UtcNow)
            {
                return null;
            }
            return Find("users", "Id", entry.UserId);
        }
    }
}
