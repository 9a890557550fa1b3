// Stand-in for the phone that runs the MAUI half of StudentApp in a terminal: starts the platform
// part (MauiHostSession), then reads renderer commands from standard input. See README, "Start
// the programs", for the commands and settings.
namespace MauiHost;

public static class Program
{
    /// <summary>The app's own start class, and the only part of the app the host calls.</summary>
    public static MauiApp CreateApp() => StudentApp.MauiProgram.CreateMauiApp();

    public static void Main()
    {
        Console.OutputEncoding = System.Text.Encoding.UTF8;
        var session = MauiHostSession.Start(CreateApp, Console.Out);
        session.Run(Console.In, Console.Out, Console.IsInputRedirected);
    }
}
