// Stand-in for the school site API (api/UserApp/...) that the .NET MAUI half of 007_StudentApp
// calls: sign-in, the student's books (grades, absences, homework, points and gifts, activities,
// exam dates, education content, class links, school bus, chat, payments, polls, consultation,
// assistant notes, food orders, personal notes, password, online exams), the teacher's books and
// the cook's orders. Bound to 127.0.0.1; data in memory, seeded from school-data.json. Files that
// the app uploads by FTP land in SCHOOLSITE_FTP_DIR (see ftp.sh); this server hands them out at
// /files/<folder>/<name>, the download links in its answers.
// Settings: SCHOOLSITE_PORT (default 5080), SCHOOLSITE_DATA (default the school-data.json beside
// the program), SCHOOLSITE_FTP_DIR (default /tmp/schoolsite-ftp).
using System.Globalization;
using System.Text.Encodings.Web;
using System.Text.Json;
using Microsoft.Extensions.FileProviders;

namespace SchoolSiteServer
{
    public static class Program
    {
        /// <summary>
        /// The FTP folders the pages upload into (App.UpLoadUrl + folder + "/" + file name).
        /// </summary>
        public static readonly string[] Folders = { "Homework", "ClassActivity", "EducationContent", "OfficeShare", "Message", "Exam" };

        private static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public static void Main(string[] args)
        {
            string port = Environment.GetEnvironmentVariable("SCHOOLSITE_PORT") ?? "5080";
            string dataFile = Environment.GetEnvironmentVariable("SCHOOLSITE_DATA") ?? Path.Combine(AppContext.BaseDirectory, "school-data.json");
            string filesDir = Environment.GetEnvironmentVariable("SCHOOLSITE_FTP_DIR") ?? "/tmp/schoolsite-ftp";
            foreach (string folder in Folders)
            {
                Directory.CreateDirectory(Path.Combine(filesDir, folder));
            }
            Store.Load(dataFile);

            WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
            builder.WebHost.UseUrls("http://127.0.0.1:" + port);
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            WebApplication app = builder.Build();

            app.Use(async (ctx, next) =>
            {
                await next();
                Log(ctx.Request.Method + " " + ctx.Request.Path + ctx.Request.QueryString + " -> " + ctx.Response.StatusCode);
            });
            app.UseStaticFiles(new StaticFileOptions
            {
                FileProvider = new PhysicalFileProvider(Path.GetFullPath(filesDir)),
                RequestPath = "/files",
                ServeUnknownFileTypes = true
            });

            StudentApi.Map(app);
            TeacherApi.Map(app);

            Log("SchoolSiteServer: data " + dataFile + ", files " + filesDir + ", listening on http://127.0.0.1:" + port + "/");
            app.Run();
        }

        public static void Log(string text)
        {
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " " + text);
        }

        public static string Json(object value)
        {
            return JsonSerializer.Serialize(value, jsonOptions);
        }

        /// <summary>
        /// Maps GET api/UserApp/name. The pages read every answer as a JSON string: a message is that
        /// string itself, and a list or a record is JSON written inside it (encoded twice).
        /// </summary>
        public static void Map(WebApplication app, string name, Func<Query, object> handler)
        {
            app.MapGet("/api/UserApp/" + name, (HttpContext ctx) =>
            {
                object answer;
                lock (Store.Gate)
                {
                    answer = handler(new Query(ctx));
                }
                string body = answer is string text ? Json(text) : Json(Json(answer));
                return Results.Content(body, "application/json; charset=utf-8");
            });
        }
    }

    /// <summary>
    /// The query string of a call, read the way the controllers write it.
    /// </summary>
    public class Query
    {
        private readonly HttpContext ctx;

        public Query(HttpContext ctx)
        {
            this.ctx = ctx;
        }

        public string Text(string name)
        {
            return ctx.Request.Query[name].ToString().Trim();
        }

        public long Long(string name)
        {
            return long.TryParse(Text(name), out long value) ? value : 0;
        }

        public int Int(string name)
        {
            return int.TryParse(Text(name), out int value) ? value : 0;
        }

        /// <summary>
        /// A decimal as the app's culture writes it ("18.5", "18,5" or "18٫5").
        /// </summary>
        public decimal Decimal(string name)
        {
            string text = Text(name).Replace('٫', '.').Replace(',', '.').Replace('/', '.');
            return decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal value) ? value : 0;
        }

        public bool Bool(string name)
        {
            return bool.TryParse(Text(name), out bool value) ? value : Text(name) == "1";
        }

        /// <summary>
        /// The download link of a file uploaded into one of the FTP folders, or null for no file.
        /// </summary>
        public string Link(string folder, string file)
        {
            if (string.IsNullOrEmpty(file))
            {
                return null;
            }
            return ctx.Request.Scheme + "://" + ctx.Request.Host + "/files/" + folder + "/" + Uri.EscapeDataString(file);
        }
    }
}
