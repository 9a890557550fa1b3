namespace StudentApp;

public partial class App : Application
{
    /// <summary>
    /// The school site whose api/UserApp/... the controllers call, ending in "/"; set by SCHOOLSITE_URL.
    /// </summary>
    public static string AppSiteUrl = Environment.GetEnvironmentVariable("SCHOOLSITE_URL") ?? "http://127.0.0.1:5080/";
    public static string AppVersionNumber = "1.0";

    /// <summary>
    /// The FTP folder that uploads go into (ending in "/"), and its user and password.
    /// </summary>
    public static string UpLoadUrl = Environment.GetEnvironmentVariable("SCHOOLSITE_FTP_URL") ?? "ftp://127.0.0.1:2121/";
    public static string UpLoadUserName = Environment.GetEnvironmentVariable("SCHOOLSITE_FTP_USER") ?? "schoolapp";
    public static string UpLoadPassword = Environment.GetEnvironmentVariable("SCHOOLSITE_FTP_PASSWORD") ?? "schoolapp";

    /// <summary>
    /// The colours the menus' colour picker changes and saves; loaded at start from the same files.
    /// </summary>
    public static Color BackgroundColor = Color.FromArgb("#EEEEFF");
    public static Color ShellBackgroundColor = Colors.Blue;
    public static Color ShellTitleColor = Colors.White;

    /// <summary>
    /// The signed-in user (a student, a teacher or the cook), and the choices that one page hands
    /// to the next.
    /// </summary>
    public static string StudentId;
    public static string StudentName;
    public static long TeacherId;
    public static long SchoolId;
    public static int TeacherClassId;
    public static int LevelId;
    public static int ClassId;
    public static int ClassCourseId;
    public static string ClassName;
    public static long ExamId;
    public static int ExamCount;
    public static long ResultExamId;
    public static int HomeWorkId;
    public static int MyScore;
    public static int MyUseScore;
    public static int OrderId;
    public static string OrderDate;
    public static int CoursId;
    public static long OfficeShareUserId;
    public static string OfficeShareUserName;

    public App()
    {
        InitializeComponent();
        BackgroundColor = LoadColor("BackgroundColor.txt", BackgroundColor);
        ShellBackgroundColor = LoadColor("ShellBackgroundColor.txt", ShellBackgroundColor);
        ShellTitleColor = LoadColor("ShellTitleColor.txt", ShellTitleColor);
    }

    /// <summary>
    /// Each file holds one hex colour, as StudentMainMenu and TeacherMainMenu write it.
    /// </summary>
    static Color LoadColor(string fileName, Color defaultColor)
    {
        string path = Path.Combine(FileSystem.Current.AppDataDirectory, fileName);
        return File.Exists(path) ? Color.FromArgb(File.ReadAllText(path)) : defaultColor;
    }

    protected override Window CreateWindow(IActivationState? activationState)
    {
        return new Window(new AppShell());
    }
}
