// Stand-in for the phone, its OS and its renderer: the one place that names the app and the
// packages around it. It creates the app's start class, and registers what the platform project
// would: the StudentApp.Interfaces services, the device of the Xamarin.Essentials stand-in, the
// popup stack of the Rg.Plugins.Popup stand-in, and charts (Microcharts.Forms) shown as text.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Microcharts.Forms;
using Rg.Plugins.Popup.Services;
using StudentApp.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace FormsHost
{
    internal static class AppWiring
    {
        /// <summary>The app's start class: the only part of the app that the host creates.</summary>
        public static Application CreateApp() => new StudentApp.App();

        public static void RegisterServices()
        {
            DependencyService.Register<ILoaderInterface, HostLoader>();
            DependencyService.Register<IDevice, HostDeviceId>();
            DependencyService.Register<IHideKeyBoard, HostKeyboard>();
            DependencyService.Register<IInAppReview, HostReview>();
            DependencyService.Register<IReportInterface, HostFileViewer>();
            DependencyService.Register<IWebViewLoad, HostFileViewer>();
            DeviceActions.Current = new HostDeviceActions();
            Host.PopupStack = () => PopupNavigation.Instance.PopupStack;
            Host.PopPopup = () => PopupNavigation.Instance.PopAsync();
            Host.Describe = element => element is ChartView chart && chart.Chart?.Entries != null
                ? "chart: " + string.Join(", ", chart.Chart.Entries.Select(e => e.Value.ToString(CultureInfo.InvariantCulture) + " (" + e.Color + ")"))
                : null;
        }
    }

    internal sealed class HostLoader : ILoaderInterface
    {
        public void Show(string message = "")
        {
            if (!Host.LoaderShowing)
            {
                Host.Print(("loading… " + message).TrimEnd());
            }
            Host.LoaderShowing = true;
        }

        public void Hide() => Host.LoaderShowing = false;
    }

    /// <summary>An identifier that stays the same on this machine, like a phone's Android ID.</summary>
    internal sealed class HostDeviceId : IDevice
    {
        public string GetIdentifier()
        {
            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                return Convert.ToHexString(hash, 0, 8).ToLowerInvariant();
            }
        }
    }

    internal sealed class HostKeyboard : IHideKeyBoard
    {
        public void DismissKeyboard()
        {
        }
    }

    internal sealed class HostReview : IInAppReview
    {
        public void LaunchReview() => Host.Print("[phone] would ask the user to rate the app in the store");
    }

    /// <summary>The device's file viewer: saves the file in the host's data folder and says where.</summary>
    internal sealed class HostFileViewer : IReportInterface, IWebViewLoad
    {
        public void ReportLoad(string fileData, string fileName) => Save(Decode(fileData), fileName);

        public void ReportLoad(byte[] fileData, string fileName) => Save(fileData, fileName);

        public void WebViewLoad(string fileData, string fileName) => Save(Decode(fileData), fileName);

        /// <summary>Base64 content as the services send it; a path of a file already saved is read.</summary>
        private static byte[] Decode(string fileData)
        {
            if (string.IsNullOrEmpty(fileData))
            {
                return Array.Empty<byte>();
            }
            if (File.Exists(fileData))
            {
                return File.ReadAllBytes(fileData);
            }
            try
            {
                return Convert.FromBase64String(fileData);
            }
            catch (FormatException)
            {
                return Encoding.UTF8.GetBytes(fileData);
            }
        }

        private static void Save(byte[] data, string fileName)
        {
            string name = Path.GetFileName(string.IsNullOrEmpty(fileName) ? "file" : fileName);
            string path = Path.Combine(Host.Settings.DataFolder, name);
            File.WriteAllBytes(path, data ?? Array.Empty<byte>());
            Host.Print("[phone] opened " + path + " in the viewer");
        }
    }

    /// <summary>What the phone does for Xamarin.Essentials: open a URL, dialer or mail, pick a file, share.</summary>
    internal sealed class HostDeviceActions : IDeviceActions
    {
        public DisplayInfo MainDisplayInfo { get; } = new ConsoleDeviceActions().MainDisplayInfo;

        public Task OpenUriAsync(Uri uri)
        {
            Host.Print("[phone] would open " + uri);
            return Task.CompletedTask;
        }

        public async Task<string> PickFileAsync(string title, bool photosOnly)
        {
            string path = (await Host.AskAsync((title ?? "Pick a file") + ": the path of a " + (photosOnly ? "photo" : "file")))?.Trim();
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            if (!File.Exists(path))
            {
                Host.Print("[phone] no such file: " + path);
                return null;
            }
            return Path.GetFullPath(path);
        }

        public Task ShareAsync(string title, string text, string uri)
        {
            Host.Print("[phone] would share \"" + title + "\": " + string.Join(" ", new[] { text, uri }.Where(s => !string.IsNullOrEmpty(s))));
            return Task.CompletedTask;
        }
    }
}
