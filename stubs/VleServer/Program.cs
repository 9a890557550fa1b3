// Stand-in for the school portal API (base-URL lookup, MIS minimum version, token, user, school,
// configuration, dashboard, account settings, devices, magic link, and the student modules) that
// the Xamarin.Forms half of 007_StudentApp calls. Bound to 127.0.0.1; data in memory, seeded from
// vle-data.json. Settings: VLE_SERVER_PORT (default 5070), VLE_SERVER_DATA (default the
// vle-data.json beside the program), VLE_DEEPLINK_KEY (the key the app decrypts magic links with).
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace VleServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string port = Environment.GetEnvironmentVariable("VLE_SERVER_PORT") ?? "5070";
            string dataFile = Environment.GetEnvironmentVariable("VLE_SERVER_DATA") ?? Path.Combine(AppContext.BaseDirectory, "vle-data.json");
            Store.Load(dataFile);

            WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
            builder.WebHost.UseUrls("http://127.0.0.1:" + port);
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            // The app reads the answers with Newtonsoft.Json; keep the property names as written.
            builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
            WebApplication app = builder.Build();

            app.Use(async (ctx, next) =>
            {
                await next();
                Log(ctx.Request.Method + " " + ctx.Request.Path + ctx.Request.QueryString + " -> " + ctx.Response.StatusCode);
            });

            MapAccount(app);
            Modules.Map(app);

            Log("VleServer: data " + dataFile + ", listening on http://127.0.0.1:" + port + "/");
            app.Run();
        }

        public static void Log(string text)
        {
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " " + text);
        }

        /// <summary>
        /// Maps a call that needs a valid access token; without one it answers 401 with the body
        /// the app looks for.
        /// </summary>
        public static void Authed(WebApplication app, string method, string pattern, Func<HttpContext, JsonObject, Task<IResult>> handler)
        {
            app.MapMethods(pattern, new[] { method }, async (HttpContext ctx) =>
            {
                await Store.Gate.WaitAsync();
                try
                {
                    JsonObject user = Store.UserFromHeader(ctx.Request.Headers.Authorization);
                    if (user == null)
                    {
                        return Results.Json(new { Message = "Authorization has been denied for this request." }, statusCode: 401);
                    }
                    return await handler(ctx, user);
                }
                catch (System.Text.Json.JsonException)
                {
                    Log(ctx.Request.Path + ": the body is not valid JSON (cut short?)");
                    return Results.BadRequest();
                }
                finally
                {
                    Store.Gate.Release();
                }
            });
        }

        public static void Open(WebApplication app, string method, string pattern, Func<HttpContext, Task<IResult>> handler)
        {
            app.MapMethods(pattern, new[] { method }, async (HttpContext ctx) =>
            {
                await Store.Gate.WaitAsync();
                try
                {
                    return await handler(ctx);
                }
                catch (System.Text.Json.JsonException)
                {
                    Log(ctx.Request.Path + ": the body is not valid JSON (cut short?)");
                    return Results.BadRequest();
                }
                finally
                {
                    Store.Gate.Release();
                }
            });
        }

        public static async Task<Dictionary<string, string>> Form(HttpContext ctx)
        {
            var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (ctx.Request.HasFormContentType)
            {
                IFormCollection form = await ctx.Request.ReadFormAsync();
                foreach (var kvp in form)
                {
                    values[kvp.Key.Trim()] = kvp.Value.ToString();
                }
            }
            return values;
        }

        public static async Task<JsonNode> Body(HttpContext ctx)
        {
            using var reader = new StreamReader(ctx.Request.Body, Encoding.UTF8);
            string text = await reader.ReadToEndAsync();
            return string.IsNullOrWhiteSpace(text) ? null : JsonNode.Parse(text);
        }

        public static string Get(Dictionary<string, string> form, string key)
        {
            return form.TryGetValue(key, out string v) ? v : null;
        }

        public static string BaseUrl(HttpContext ctx)
        {
            return ctx.Request.Scheme + "://" + ctx.Request.Host + "/";
        }

        public static JsonObject School(int id)
        {
            return Store.Find("schools", "ID", id);
        }

        private static void MapAccount(WebApplication app)
        {
            // Base-URL lookup: the school's API address, as plain text ending in "/".
            Open(app, "GET", "/proxy/baseurl/vle/{schoolId}", ctx =>
            {
                int.TryParse((string)ctx.Request.RouteValues["schoolId"], out int id);
                return Task.FromResult(School(id) == null ? Results.NotFound() : Results.Text(BaseUrl(ctx)));
            });

            // MIS minimum app version, a JSON string ("1.0").
            Open(app, "GET", "/api/v1/devices/getStudentAppMinimumVersion", ctx =>
                Task.FromResult(Results.Json(Store.Str(Store.Data, "StudentAppMinimumVersion"))));

            Open(app, "POST", "/token", async ctx =>
            {
                var form = await Form(ctx);
                if (Get(form, "grant_Type") != "password")
                {
                    return Results.Json(new { error = "unsupported_grant_type" }, statusCode: 400);
                }
                int.TryParse(Get(form, "schoolId"), out int schoolId);
                string password = Get(form, "password") ?? "";
                bool isHash = string.Equals(Get(form, "isPasswordHash"), "true", StringComparison.OrdinalIgnoreCase);
                JsonObject user = Store.Items("users").FirstOrDefault(u => Store.Int(u, "SchoolId") == schoolId
                    && string.Equals(Store.Str(u, "LoginName"), Get(form, "username"), StringComparison.OrdinalIgnoreCase));
                string stored = Store.Str(user, "Password");
                if (user == null || (isHash ? Store.Hash(stored) != password.ToUpperInvariant() : stored != password))
                {
                    return Results.Json(new { error = "invalid_grant", error_description = "The user name or password is incorrect." }, statusCode: 400);
                }
                return Results.Json(new { access_token = Store.IssueToken(Store.Int(user, "Id")), token_type = "bearer", expires_in = 86399 });
            });

            Authed(app, "GET", "/api/v1/vle/user/details", (ctx, user) => Task.FromResult(Results.Json(UserDetails(user))));

            Authed(app, "GET", "/api/v1/school/details/{id:int}", (ctx, user) =>
            {
                JsonObject school = School(int.Parse((string)ctx.Request.RouteValues["id"]));
                return Task.FromResult(school == null ? Results.NotFound() : Results.Json(Store.Copy(school, "Configuration")));
            });

            // The named configuration keys of the user's school, as one object.
            Authed(app, "GET", "/api/v1/vle/configuration/{keys}", (ctx, user) =>
            {
                JsonObject config = Config(user);
                var answer = new JsonObject();
                foreach (string key in ((string)ctx.Request.RouteValues["keys"]).Split(','))
                {
                    if (config[key] != null)
                    {
                        answer[key] = config[key].DeepClone();
                    }
                }
                return Task.FromResult(Results.Json(answer));
            });

            Authed(app, "GET", "/api/v1/school/config", (ctx, user) =>
            {
                JsonObject config = Config(user);
                var answer = new JsonArray();
                foreach (string key in ctx.Request.Query["keys"].ToString().Split(','))
                {
                    if (config[key] != null)
                    {
                        answer.Add(new JsonObject { ["Name"] = key, ["Value"] = Store.Str(config, key), ["IsActive"] = true });
                    }
                }
                return Task.FromResult(Results.Json(answer));
            });

            // Account settings: a new password (with the current one) or a new e-mail address.
            // Answers "0" done, "1" wrong current password, "2" e-mail address taken.
            Authed(app, "POST", "/api/v1/vle/user/settings", async (ctx, user) =>
            {
                JsonObject body = (await Body(ctx))?.AsObject() ?? new JsonObject();
                if (Store.Int(body, "Id") != Store.Int(user, "Id"))
                {
                    return Results.StatusCode(403);
                }
                string newPassword = Store.Str(body, "NewPassword");
                string email = Store.Str(body, "EmailAddress");
                if (!string.IsNullOrEmpty(newPassword))
                {
                    if (Store.Str(body, "CurrentPassword") != Store.Str(user, "Password"))
                    {
                        return Results.Json("1");
                    }
                    user["Password"] = newPassword;
                    Log("Password changed for " + Store.Str(user, "LoginName"));
                }
                else if (!string.IsNullOrEmpty(email))
                {
                    if (Store.Items("users").Any(u => u != user && string.Equals(Store.Str(u, "EmailAddress"), email, StringComparison.OrdinalIgnoreCase)))
                    {
                        return Results.Json("2");
                    }
                    user["EmailAddress"] = email;
                    Log("E-mail changed for " + Store.Str(user, "LoginName") + ": " + email);
                }
                return Results.Json("0");
            });

            Authed(app, "POST", "/api/v1/vle/update/password", async (ctx, user) =>
            {
                var form = await Form(ctx);
                if (Get(form, "userid") != Store.Str(user, "Id"))
                {
                    return Results.StatusCode(403);
                }
                JsonObject school = School(Store.Int(user, "SchoolId"));
                var answer = new JsonObject
                {
                    ["SchoolID"] = Store.Str(user, "SchoolId"),
                    ["UserName"] = Store.Str(user, "LoginName"),
                    ["Street"] = Store.Str(school["Address"]?.AsObject(), "Street"),
                    ["Town"] = Store.Str(school["Address"]?.AsObject(), "Town"),
                    ["BuildingNameNumber"] = Store.Str(school["Address"]?.AsObject(), "BuildingNameNumber"),
                    ["AdministrativeArea"] = Store.Str(school["Address"]?.AsObject(), "AdministrativeArea"),
                    ["PostCode"] = Store.Str(school["Address"]?.AsObject(), "PostCode"),
                    ["EmailAddress"] = Store.Str(user, "EmailAddress"),
                    ["Number"] = Store.Str(school["Telephone"]?.AsObject(), "Number"),
                    ["SchoolName"] = Store.Str(school, "SchoolName")
                };
                if (Get(form, "password1") != Store.Str(user, "Password"))
                {
                    answer["ExceptionMsg"] = "The current password is not correct.";
                    return Results.Json(answer);
                }
                user["Password"] = Get(form, "password2");
                answer["Password"] = Store.Hash(Get(form, "password2"));
                Log("Password changed for " + Store.Str(user, "LoginName"));
                return Results.Json(answer);
            });

            Authed(app, "POST", "/api/v1/devices/register", async (ctx, user) =>
            {
                var form = await Form(ctx);
                JsonObject device = Device(Get(form, "UniqueDeviceID"));
                if (device == null)
                {
                    device = new JsonObject { ["UniqueDeviceID"] = Get(form, "UniqueDeviceID") };
                    Store.List("devices").Add(device);
                }
                device["UserID"] = Get(form, "UserID");
                device["DeviceType"] = Get(form, "DeviceType");
                device["DeviceToken"] = Get(form, "DeviceToken");
                Log("Device registered: " + device.ToJsonString());
                return Results.Content("true", "application/json");
            });

            Authed(app, "POST", "/api/v1/devices/deregister", async (ctx, user) =>
            {
                var form = await Form(ctx);
                JsonObject device = Device(Get(form, "UniqueDeviceID"));
                bool found = device != null && Store.Str(device, "UserID") == Get(form, "UserID");
                if (found)
                {
                    Store.List("devices").Remove(device);
                }
                Log("Device deregistered: " + Get(form, "UniqueDeviceID") + " user " + Get(form, "UserID") + (found ? "" : " (not registered)"));
                return Results.Content(found ? "true" : "false", "application/json");
            });

            Authed(app, "POST", "/api/v1/devices/update", async (ctx, user) =>
            {
                var form = await Form(ctx);
                JsonObject device = Device(Get(form, "UniqueDeviceID"));
                if (device != null)
                {
                    device["DeviceToken"] = Get(form, "DeviceToken");
                }
                Log("Device token update: " + Get(form, "UniqueDeviceID") + (device != null ? " -> " + Get(form, "DeviceToken") : " (not registered)"));
                return Results.Content(device != null ? "true" : "false", "application/json");
            });

            Authed(app, "POST", "/api/v1/vle/user/activity", async (ctx, user) =>
            {
                var form = await Form(ctx);
                var activity = new JsonObject
                {
                    ["LogPersonID"] = Get(form, "LogPersonID"),
                    ["LoginName"] = Get(form, "LoginName"),
                    ["Time"] = Store.Stamp(DateTime.Now)
                };
                Store.List("userActivity").Add(activity);
                Log("User activity: " + activity.ToJsonString());
                return Results.Content("true", "application/json");
            });

            // Cannot send mail: prints the link it would send to the account with this school id
            // and e-mail address, and answers "true" (or "false" when there is no such account).
            Open(app, "POST", "/api/v1/vle/MagicLink", async ctx =>
            {
                JsonObject body = (await Body(ctx))?.AsObject() ?? new JsonObject();
                int.TryParse(Store.Str(body, "schoolid"), out int schoolId);
                JsonObject user = Store.Items("users").FirstOrDefault(u => Store.Int(u, "SchoolId") == schoolId
                    && string.Equals(Store.Str(u, "EmailAddress"), Store.Str(body, "email"), StringComparison.OrdinalIgnoreCase));
                if (user == null)
                {
                    return Results.Content("false", "application/json");
                }
                string link = MagicLink(user, BaseUrl(ctx));
                Log("Magic link for " + Store.Str(user, "EmailAddress") + " (open it in the app, e.g. the host's link command):");
                Console.WriteLine(BaseUrl(ctx) + "MagicLink?link=" + Uri.EscapeDataString(link));
                return Results.Content("true", "application/json");
            });
        }

        private static JsonObject Device(string uniqueDeviceId)
        {
            return Store.Items("devices").FirstOrDefault(d => Store.Str(d, "UniqueDeviceID") == uniqueDeviceId);
        }

        public static JsonObject Config(JsonObject user)
        {
            return School(Store.Int(user, "SchoolId"))?["Configuration"]?.AsObject() ?? new JsonObject();
        }

        private static JsonObject UserDetails(JsonObject user)
        {
            return new JsonObject
            {
                ["Id"] = Store.Int(user, "Id"),
                ["FullName"] = Store.Str(user, "FullName"),
                ["LoginName"] = Store.Str(user, "LoginName"),
                ["Password"] = Store.Hash(Store.Str(user, "Password")),
                ["EmailAddress"] = Store.Str(user, "EmailAddress"),
                ["IsUserEmailValidated"] = true,
                ["MemorableInformation"] = null,
                ["SchoolId"] = Store.Int(user, "SchoolId"),
                ["IsExpired"] = false,
                ["Preferences"] = user["Preferences"]?.DeepClone(),
                ["ModifiedBy"] = Store.Int(user, "Id"),
                ["LastUpdateNotification"] = Store.Str(user, "LastUpdateNotification"),
                ["photo"] = Store.Str(user, "Photo")
            };
        }

        /// <summary>
        /// The magic link's value: the account's sign-in data (DeepLinkData), valid two hours, as
        /// UTF-16 JSON encrypted the way the app's LoginPage/AddAccountPage decrypt it (AES-256-CBC,
        /// key and IV from PasswordDeriveBytes over VLE_DEEPLINK_KEY), in base64.
        /// </summary>
        private static string MagicLink(JsonObject user, string baseUrl)
        {
            var data = new JsonObject
            {
                ["ExpiryDate"] = Store.Stamp(DateTime.UtcNow.AddHours(2)),
                ["SchoolID"] = Store.Str(user, "SchoolId"),
                ["Name"] = Store.Str(user, "LoginName"),
                ["Value"] = Store.Hash(Store.Str(user, "Password")),
                ["BaseUrl"] = baseUrl,
                ["IsPasswordHash"] = true
            };
            string key = Environment.GetEnvironmentVariable("VLE_DEEPLINK_KEY") ?? "PLACEHOLDER_DEEPLINK_KEY";
#pragma warning disable SYSLIB0041
            var secret = new PasswordDeriveBytes(key, Encoding.ASCII.GetBytes(key.Length.ToString()));
#pragma warning restore SYSLIB0041
            using Aes aes = Aes.Create();
            aes.Key = secret.GetBytes(32);
            aes.IV = secret.GetBytes(16);
            byte[] plain = Encoding.Unicode.GetBytes(data.ToJsonString());
            return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length));
        }
    }
}
