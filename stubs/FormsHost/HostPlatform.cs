// Stand-in for the phone, its OS and its renderer: the platform services that a Xamarin.Forms
// platform project installs (Device.PlatformServices, Device.Info, system resources, the
// application-level navigation that holds modal pages, alerts and action sheets).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace FormsHost
{
    internal sealed class HostPlatformServices : IPlatformServices
    {
        private static readonly HttpClient Http = new HttpClient();

        public HostPlatformServices(string runtimePlatform)
        {
            RuntimePlatform = runtimePlatform;
        }

        public bool IsInvokeRequired => !HostLoop.IsMainThread;

        /// <summary>
        /// Always Light, whatever the machine's setting; the Android platform reports Dark when the
        /// system's night mode is on, so theme-dependent code here only ever sees Light.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform { get; }

        public void BeginInvokeOnMainThread(Action action) => HostLoop.Post(action);

        public Ticker CreateTicker() => new HostTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (MD5 md5 = MD5.Create())
            {
                return Convert.ToHexString(md5.ComputeHash(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
            }
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Title: return 24;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Http.GetStreamAsync(uri, cancellationToken);

        public IIsolatedStorageFile GetUserStoreForApplication() => new HostStorage(Host.Settings.DataFolder);

        /// <summary>
        /// Prints a line instead of opening the address; on Android the platform starts an activity
        /// for the URI (a browser, a dialer).
        /// </summary>
        public void OpenUriAction(Uri uri) => Host.Print("[phone] would open " + uri);

        public void StartTimer(TimeSpan interval, Func<bool> callback) => HostLoop.StartTimer(interval, callback);

        /// <summary>
        /// No activity closes here: the flag only makes Run stop reading commands and Capture skip
        /// printing the final screen.
        /// </summary>
        public void QuitApplication() => Host.QuitRequested = true;

        /// <summary>
        /// Every view measures 100 by 20 whatever its content and the constraints; the Android
        /// platform measures the native view, so sizes here do not follow text length or font.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 20));
    }

    /// <summary>Animations finish at once: there is no screen to draw their frames on.</summary>
    internal sealed class HostTicker : Ticker
    {
        public override bool SystemEnabled => false;

        protected override void EnableTimer()
        {
        }

        protected override void DisableTimer()
        {
        }
    }

    internal sealed class HostDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(360, 640);

        public override double ScalingFactor => 3;
    }

    /// <summary>The platform's own styles (Device.Styles): none here.</summary>
    internal sealed class HostSystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>Application storage in a folder of this machine (Application.Properties, caches).</summary>
    internal sealed class HostStorage : IIsolatedStorageFile
    {
        private readonly string root;

        public HostStorage(string root)
        {
            this.root = root;
        }

        private string Full(string path) => Path.Combine(root, path);

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(Full(path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Full(path)));
            return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }

    /// <summary>
    /// The application-level navigation of the platform: it holds the modal pages, and refuses a
    /// global PushAsync as Android does.
    /// </summary>
    internal sealed class HostNavigation : INavigation
    {
        private readonly Application app;
        private readonly List<Page> modals = new List<Page>();

        public HostNavigation(Application app)
        {
            this.app = app;
            // A new main page replaces the whole screen, modal pages included, as on Android.
            app.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                {
                    modals.Clear();
                }
            };
        }

        public IReadOnlyList<Page> ModalStack => modals;

        public IReadOnlyList<Page> NavigationStack => Array.Empty<Page>();

        public Task PushModalAsync(Page page) => PushModalAsync(page, true);

        public Task PushModalAsync(Page page, bool animated)
        {
            if (page.Parent == null)
            {
                page.Parent = app;
            }
            page.NavigationProxy.Inner = app.NavigationProxy;
            modals.Add(page);
            return Task.CompletedTask;
        }

        public Task<Page> PopModalAsync() => PopModalAsync(true);

        public Task<Page> PopModalAsync(bool animated)
        {
            if (modals.Count == 0)
            {
                // Android's platform fails the returned task rather than the call.
                return Task.FromException<Page>(new InvalidOperationException("PopModalAsync failed because modal stack is currently empty."));
            }
            Page page = modals[modals.Count - 1];
            modals.RemoveAt(modals.Count - 1);
            return Task.FromResult(page);
        }

        public Task PushAsync(Page page) => PushAsync(page, true);

        public Task PushAsync(Page page, bool animated) => throw Global("PushAsync");

        public Task<Page> PopAsync() => PopAsync(true);

        public Task<Page> PopAsync(bool animated) => throw Global("PopAsync");

        public Task PopToRootAsync() => PopToRootAsync(true);

        public Task PopToRootAsync(bool animated) => throw Global("PopToRootAsync");

        public void InsertPageBefore(Page page, Page before) => throw Global("InsertPageBefore");

        public void RemovePage(Page page) => throw Global("RemovePage");

        private static Exception Global(string what) => new InvalidOperationException(what + " is not supported globally on Android, please use a NavigationPage.");
    }

    /// <summary>A DisplayAlert or DisplayActionSheet that waits for the user's answer.</summary>
    internal sealed class PendingDialog
    {
        public AlertArguments Alert;
        public ActionSheetArguments Sheet;
        public string Prompt;
        public TaskCompletionSource<string> PromptResult;

        public void Cancel()
        {
            Alert?.SetResult(false);
            Sheet?.SetResult(null);
            PromptResult?.TrySetResult(null);
        }
    }
}
