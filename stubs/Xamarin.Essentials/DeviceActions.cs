// Stand-in for the phone's own part of Xamarin.Essentials: what the device does for the user
// (open a URL, a dialer or a mail composer, pick a file or photo, share, its screen). The host
// stand-in sets DeviceActions.Current; by default the console prints what would open and asks
// for a file path.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public interface IDeviceActions
    {
        DisplayInfo MainDisplayInfo { get; }

        // A web page, "tel:" for the dialer or "mailto:" for the mail composer.
        Task OpenUriAsync(Uri uri);

        // The full path of the chosen file, or null when the user cancels.
        Task<string> PickFileAsync(string title, bool photosOnly);

        Task ShareAsync(string title, string text, string uri);
    }

    public static class DeviceActions
    {
        public static IDeviceActions Current { get; set; } = new ConsoleDeviceActions();
    }

    public class ConsoleDeviceActions : IDeviceActions
    {
        // A phone screen in portrait, in pixels.
        public DisplayInfo MainDisplayInfo { get; } = new DisplayInfo(1080, 1920, 3);

        public Task OpenUriAsync(Uri uri)
        {
            Console.WriteLine($"[device] would open {uri}");
            return Task.CompletedTask;
        }

        public Task<string> PickFileAsync(string title, bool photosOnly)
        {
            Console.Write($"[device] {title}: path of the {(photosOnly ? "photo" : "file")} (empty to cancel): ");
            var path = Console.ReadLine()?.Trim();
            if (string.IsNullOrEmpty(path))
            {
                return Task.FromResult<string>(null);
            }
            if (!File.Exists(path))
            {
                Console.WriteLine($"[device] no such file: {path}");
                return Task.FromResult<string>(null);
            }
            return Task.FromResult(Path.GetFullPath(path));
        }

        public Task ShareAsync(string title, string text, string uri)
        {
            Console.WriteLine($"[device] would share \"{title}\": {string.Join(" ", new[] { text, uri }.Where(s => !string.IsNullOrEmpty(s)))}");
            return Task.CompletedTask;
        }
    }

    public struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density)
        {
            Width = width;
            Height = height;
            Density = density;
        }

        // In pixels.
        public double Width { get; }

        public double Height { get; }

        public double Density { get; }
    }

    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo => DeviceActions.Current.MainDisplayInfo;
    }
}
