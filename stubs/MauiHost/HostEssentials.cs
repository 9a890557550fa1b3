// Stand-ins for the phone's services that MAUI Essentials cannot reach on plain net10.0: file
// picker (asks for a path on the terminal), launcher, browser, map and phone dialer (print what
// would open), the app's data and cache folders, and the location (MAUIHOST_LOCATION "lat,lon").
// Essentials has no public setter for these, so they go in through its internal static
// SetDefault/SetCurrent methods (one reflection call each, in Install); reading a picked file
// (FileResult.OpenReadAsync) has no such method and is patched in with Lib.Harmony.
using System.Reflection;
using HarmonyLib;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.Devices.Sensors;

namespace MauiHost;

static class HostEssentials
{
    public static void Install(HostPlatform platform)
    {
        var device = new HostDevice(platform);
        Set(typeof(FilePicker), "SetDefault", device);
        Set(typeof(Launcher), "SetDefault", device);
        Set(typeof(Browser), "SetDefault", device);
        Set(typeof(Map), "SetDefault", device);
        Set(typeof(PhoneDialer), "SetDefault", device);
        Set(typeof(FileSystem), "SetCurrent", device);
        Set(typeof(Geolocation), "SetDefault", device);
        // FileBase.OpenReadAsync has no setter to hand a service to: its platform part throws in
        // the plain net10.0 build, so the phone's part (open the picked file) is patched in.
        if (!HarmonyLib.Harmony.HasAnyPatches("MauiHost"))
        {
            new HarmonyLib.Harmony("MauiHost").Patch(AccessTools.Method(typeof(FileBase), "PlatformOpenReadAsync"), prefix: new HarmonyMethod(typeof(HostEssentials), nameof(OpenRead)));
        }
    }

    static bool OpenRead(FileBase __instance, ref Task<Stream> __result)
    {
        __result = Task.FromResult<Stream>(File.OpenRead(__instance.FullPath));
        return false;
    }

    static void Set(Type type, string method, object implementation)
    {
        type.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new[] { implementation });
    }

    sealed class HostDevice : IFilePicker, ILauncher, IBrowser, IMap, IPhoneDialer, IFileSystem, IGeolocation
    {
        readonly HostPlatform platform;

        public HostDevice(HostPlatform platform)
        {
            this.platform = platform;
        }

        void Say(string text) => platform.Output.WriteLine("[device] " + text);

        // File picker: the next input line is the path; an empty line or "back" picks nothing.
        public Task<FileResult> PickAsync(PickOptions options = null)
        {
            return platform.Add("file picker", options?.PickerTitle ?? "Pick a file", "type the path of the file (empty line: cancel)",
                Array.Empty<string>(), null, true, path => string.IsNullOrWhiteSpace(path) ? null : new FileResult(Path.GetFullPath(path.Trim())));
        }

        public async Task<IEnumerable<FileResult>> PickMultipleAsync(PickOptions options = null)
        {
            var one = await PickAsync(options);
            return one == null ? Array.Empty<FileResult>() : new[] { one };
        }

        public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);

        public Task<bool> OpenAsync(Uri uri)
        {
            Say("would open " + uri);
            return Task.FromResult(true);
        }

        public Task<bool> OpenAsync(OpenFileRequest request)
        {
            Say("would open the file " + request.File?.FullPath);
            return Task.FromResult(true);
        }

        public Task<bool> TryOpenAsync(Uri uri) => OpenAsync(uri);

        public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options)
        {
            Say("would open in the browser " + uri);
            return Task.FromResult(true);
        }

        public Task OpenAsync(double latitude, double longitude, MapLaunchOptions options)
        {
            Say("would open the map at " + latitude + "," + longitude + (options?.Name != null ? " (" + options.Name + ")" : ""));
            return Task.CompletedTask;
        }

        public Task OpenAsync(Placemark placemark, MapLaunchOptions options)
        {
            Say("would open the map at " + placemark?.Thoroughfare + " " + placemark?.Locality + " " + placemark?.CountryName);
            return Task.CompletedTask;
        }

        public async Task<bool> TryOpenAsync(double latitude, double longitude, MapLaunchOptions options)
        {
            await OpenAsync(latitude, longitude, options);
            return true;
        }

        public async Task<bool> TryOpenAsync(Placemark placemark, MapLaunchOptions options)
        {
            await OpenAsync(placemark, options);
            return true;
        }

        public bool IsSupported => true;

        public void Open(string number) => Say("would dial " + number);

        // App data folder: MAUIHOST_DATA, else MauiHost under the user's local data folder.
        public string AppDataDirectory => Folder(Environment.GetEnvironmentVariable("MAUIHOST_DATA")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "MauiHost"));

        public string CacheDirectory => Folder(Path.Combine(Path.GetTempPath(), "MauiHost"));

        static string Folder(string path)
        {
            Directory.CreateDirectory(path);
            return path;
        }

        // The app package's files: beside the host, or under Resources/Raw as MauiAsset keeps them.
        public Task<Stream> OpenAppPackageFileAsync(string filename) => Task.FromResult<Stream>(File.OpenRead(PackageFile(filename)));

        public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(File.Exists(PackageFile(filename)));

        static string PackageFile(string filename)
        {
            string beside = Path.Combine(AppContext.BaseDirectory, filename);
            return File.Exists(beside) ? beside : Path.Combine(AppContext.BaseDirectory, "Resources", "Raw", filename);
        }

        // Location: MAUIHOST_LOCATION ("latitude,longitude"); without it the phone has no fix.
        public Task<Location> GetLastKnownLocationAsync() => Task.FromResult(Here());

        public Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken) => Task.FromResult(Here());

        Location Here()
        {
            string setting = Environment.GetEnvironmentVariable("MAUIHOST_LOCATION");
            var parts = setting?.Split(',');
            if (parts == null || parts.Length != 2)
            {
                throw new FeatureNotEnabledException("No location: set MAUIHOST_LOCATION to \"latitude,longitude\".");
            }
            return new Location(double.Parse(parts[0], System.Globalization.CultureInfo.InvariantCulture), double.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture));
        }

        public bool IsListeningForeground => false;
        public bool IsEnabled => Environment.GetEnvironmentVariable("MAUIHOST_LOCATION") != null;
        public event EventHandler<GeolocationLocationChangedEventArgs> LocationChanged { add { } remove { } }
        public event EventHandler<GeolocationListeningFailedEventArgs> ListeningFailed { add { } remove { } }
        public Task<bool> StartListeningForegroundAsync(GeolocationListeningRequest request) => Task.FromResult(false);
        public void StopListeningForeground() { }
    }
}
