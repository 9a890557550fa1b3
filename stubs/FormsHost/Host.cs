// Stand-in for the phone, its OS and its renderer: starts the platform part, creates the app,
// and reads the text renderer's commands (show, tap, type, pick, back, link, quit).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace FormsHost
{
    /// <summary>Settings, read from the environment at start.</summary>
    public sealed class HostSettings
    {
        /// <summary>FORMSHOST_PLATFORM: Device.RuntimePlatform (default Android).</summary>
        public string Platform { get; set; } = Environment.GetEnvironmentVariable("FORMSHOST_PLATFORM") ?? Device.Android;

        /// <summary>FORMSHOST_DATA: where reports, viewed files and app storage go.</summary>
        public string DataFolder { get; set; } = Environment.GetEnvironmentVariable("FORMSHOST_DATA") ?? Path.Combine(Path.GetTempPath(), "FormsHost");

        /// <summary>FORMSHOST_QUIET_MS: how long the main thread must stay idle after a command.</summary>
        public int QuietMs { get; set; } = Number("FORMSHOST_QUIET_MS", 200);

        /// <summary>FORMSHOST_WAIT_MS: the longest wait for pending work after a command.</summary>
        public int WaitMs { get; set; } = Number("FORMSHOST_WAIT_MS", 15000);

        private static int Number(string name, int fallback) => int.TryParse(Environment.GetEnvironmentVariable(name), out int value) ? value : fallback;
    }

    /// <summary>
    /// The host's entry points, for Program and for tests: Init() installs the platform part,
    /// Start() creates the app, Execute() runs one command and returns what the screen then shows.
    /// Calls come from one thread at a time; the calling thread becomes the main thread.
    /// </summary>
    public static class Host
    {
        private static readonly object Subscriber = new object();
        private static readonly ConditionalWeakTable<VisualElement, object> Hooked = new ConditionalWeakTable<VisualElement, object>();
        private static readonly BindablePropertyKey IsFocusedKey = (BindablePropertyKey)typeof(VisualElement)
            .GetField("IsFocusedPropertyKey", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null);
        private static List<Page> visible = new List<Page>();
        private static TextWriter output = Console.Out;
        private static bool initialized;
        private static string lastShown;

        public static HostSettings Settings { get; } = new HostSettings();

        public static Application App { get; private set; }

        public static bool QuitRequested { get; set; }

        /// <summary>The popup pages shown above the app, bottom first (set by the popup package's wiring).</summary>
        public static Func<IReadOnlyList<Page>> PopupStack { get; set; } = () => Array.Empty<Page>();

        /// <summary>Closes the top popup (set by the popup package's wiring).</summary>
        public static Func<Task> PopPopup { get; set; } = () => Task.CompletedTask;

        /// <summary>Text for a view that shows something only its package knows how to draw (a chart); null for others.</summary>
        public static Func<Element, string> Describe { get; set; } = element => null;

        /// <summary>Whether the loader overlay is showing; while it is, the host waits for the app.</summary>
        public static bool LoaderShowing { get; set; }

        internal static List<PendingDialog> Dialogs { get; } = new List<PendingDialog>();

        public static void Init()
        {
            if (initialized)
            {
                return;
            }
            initialized = true;
            Directory.CreateDirectory(Settings.DataFolder);
            HostLoop.Attach();
            HostLoop.AfterWork = SyncAppearing;
            HostLoop.OnError = Crash;
            Device.PlatformServices = new HostPlatformServices(Settings.Platform);
            Device.Info = new HostDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlags(new List<string>());
            DependencyService.Register<ISystemResourcesProvider, HostSystemResources>();
            MessagingCenter.Subscribe<Page, AlertArguments>(Subscriber, Page.AlertSignalName, (page, args) => Dialogs.Add(new PendingDialog { Alert = args }));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Subscriber, Page.ActionSheetSignalName, (page, args) => Dialogs.Add(new PendingDialog { Sheet = args }));
            AppWiring.RegisterServices();
        }

        /// <summary>
        /// Creates the app (by default the one named in AppWiring), starts it and lets it settle;
        /// returns what the screen showed meanwhile and then shows.
        /// </summary>
        public static string Start(Func<Application> create = null)
        {
            Init();
            Dialogs.Clear();
            LoaderShowing = false;
            QuitRequested = false;
            return Capture(() =>
            {
                HostLoop.Restart();
                // Created in a flow of its own, as in a phone's start callback: a culture that the app
                // sets there stays the threads' default, which a later language change replaces, and is
                // not pinned to the host's loop.
                ExecutionContext.Run(ExecutionContext.Capture(), _ => App = (create ?? AppWiring.CreateApp)(), null);
                App.NavigationProxy.Inner = new HostNavigation(App);
                App.SendStart();
                // The first frame: the page that the app opens with (its splash).
                SyncAppearing();
                lastShown = Screen();
                output.Write(lastShown);
            });
        }

        /// <summary>Prints a line from the phone (a device service, an error) to the current output.</summary>
        public static void Print(string line) => output.WriteLine(line);

        /// <summary>Asks the person for a line (a file path for a picker); null when they go back.</summary>
        public static Task<string> AskAsync(string prompt)
        {
            var dialog = new PendingDialog { Prompt = prompt, PromptResult = new TaskCompletionSource<string>() };
            Dialogs.Add(dialog);
            return dialog.PromptResult.Task;
        }

        /// <summary>What the screen shows now.</summary>
        public static string Screen() => new TextScreen().Render();

        /// <summary>Runs one command line, lets the app settle, and returns what was printed and the screen.</summary>
        public static string Execute(string line) => Capture(() => Dispatch(line.Trim()));

        private static string Capture(Action action)
        {
            HostLoop.Attach();
            var writer = new StringWriter();
            TextWriter previous = output;
            output = writer;
            try
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    Crash(ex);
                }
                Settle();
                if (!QuitRequested)
                {
                    string screen = Screen();
                    if (!writer.ToString().EndsWith(screen))
                    {
                        writer.Write(screen);
                    }
                    lastShown = screen;
                }
            }
            finally
            {
                output = previous;
            }
            return writer.ToString();
        }

        /// <summary>Lets the app run for a while with no command (timers tick, posted work runs).</summary>
        public static void Idle(int ms)
        {
            HostLoop.Attach();
            HostLoop.RunFor(ms);
        }

        /// <summary>
        /// Reads commands, one a line, until quit or the end of the input; while it waits for a
        /// line the app goes on running.
        /// </summary>
        public static void Run(TextReader input, TextWriter writer, bool echo)
        {
            output = writer;
            var lines = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                string next;
                while ((next = input.ReadLine()) != null)
                {
                    lines.Add(next);
                }
                lines.CompleteAdding();
            });
            reader.IsBackground = true;
            reader.Start();
            while (!QuitRequested && !lines.IsCompleted)
            {
                if (!lines.TryTake(out string line))
                {
                    Idle(50);
                    continue;
                }
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                if (echo)
                {
                    writer.WriteLine("> " + line);
                }
                writer.Write(Execute(line));
                writer.Flush();
            }
        }

        private static void Dispatch(string line)
        {
            int space = line.IndexOf(' ');
            string verb = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
            string rest = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
            PendingDialog prompt = Dialogs.Count > 0 && Dialogs[Dialogs.Count - 1].Prompt != null ? Dialogs[Dialogs.Count - 1] : null;
            if (prompt != null && verb != "back" && verb != "quit" && verb != "show")
            {
                Dialogs.Remove(prompt);
                prompt.PromptResult.TrySetResult(line);
                return;
            }
            switch (verb)
            {
                case "show":
                    break;
                case "tap":
                    new TextScreen().Tap(rest);
                    break;
                case "type":
                    new TextScreen().Type(rest);
                    break;
                case "pick":
                    new TextScreen().Pick(rest);
                    break;
                case "back":
                    Back();
                    break;
                case "link":
                    App.SendOnAppLinkRequestReceived(new Uri(rest));
                    break;
                case "quit":
                    QuitRequested = true;
                    break;
                default:
                    Print("unknown command '" + verb + "' (show, tap TEXT, type FIELD VALUE, pick PICKER ITEM, back, link URL, quit)");
                    break;
            }
        }

        /// <summary>The phone's back button: a dialog, then a popup, a modal page, the page stack.</summary>
        private static void Back()
        {
            if (Dialogs.Count > 0)
            {
                PendingDialog dialog = Dialogs[Dialogs.Count - 1];
                Dialogs.Remove(dialog);
                dialog.Cancel();
                return;
            }
            IReadOnlyList<Page> popups = PopupStack();
            if (popups.Count > 0)
            {
                Page popup = popups[popups.Count - 1];
                if (!OverridesBack(popup) || !popup.SendBackButtonPressed())
                {
                    PopPopup();
                }
                return;
            }
            IReadOnlyList<Page> modals = App.NavigationProxy.ModalStack;
            if (modals.Count > 0)
            {
                if (!modals[modals.Count - 1].SendBackButtonPressed())
                {
                    App.NavigationProxy.PopModalAsync();
                }
                return;
            }
            if (App.MainPage != null && !App.MainPage.SendBackButtonPressed())
            {
                Print("(back on the first page: the phone would leave the app)");
            }
        }

        /// <summary>Whether the app's own page class decides what back does (else a popup just closes).</summary>
        private static bool OverridesBack(Page page)
        {
            MethodInfo method = page.GetType().GetMethod("OnBackButtonPressed", BindingFlags.Instance | BindingFlags.NonPublic);
            return method != null && method.DeclaringType.Assembly == page.GetType().Assembly && method.DeclaringType != typeof(Page);
        }

        private static void Settle()
        {
            SyncAppearing();
            HostLoop.RunUntilIdle(Settings.QuietMs, Settings.WaitMs, () => LoaderShowing, () => Dialogs.Count > 0, () =>
            {
                string now = Screen();
                if (now != lastShown)
                {
                    lastShown = now;
                    output.Write(now);
                }
            });
        }

        /// <summary>The pages on screen: the top modal page (or the main page) down to its current
        /// child, and each popup; the pages that come and go get Appearing/Disappearing.</summary>
        internal static List<Page> VisiblePages()
        {
            var pages = new List<Page>();
            if (App == null)
            {
                return pages;
            }
            IReadOnlyList<Page> modals = App.NavigationProxy.ModalStack;
            AddChain(modals.Count > 0 ? modals[modals.Count - 1] : App.MainPage, pages);
            foreach (Page popup in PopupStack())
            {
                AddChain(popup, pages);
            }
            return pages;
        }

        private static void AddChain(Page page, List<Page> pages)
        {
            while (page != null)
            {
                pages.Add(page);
                if (page is FlyoutPage flyout)
                {
                    if (flyout.IsPresented)
                    {
                        pages.Add(flyout.Flyout);
                    }
                    page = flyout.Detail;
                }
                else
                {
                    page = (page as IPageContainer<Page>)?.CurrentPage;
                }
            }
        }

        /// <summary>The element that has the keyboard's focus, if any.</summary>
        internal static VisualElement Focused { get; private set; }

        /// <summary>Answers Focus()/Unfocus() on the element and everything under it, and pops of navigation pages, as a renderer does.</summary>
        internal static void HookFocus(Element root)
        {
            foreach (Element element in new[] { root }.Concat(((IElementController)root).Descendants()))
            {
                if (element is VisualElement visual && !Hooked.TryGetValue(visual, out _))
                {
                    Hooked.Add(visual, null);
                    if (visual is NavigationPage navigation)
                    {
                        // As the Android renderer does, a popped page leaves the stack when its
                        // animation ends, after the code that popped it has gone on.
                        ((INavigationPageController)navigation).PopRequested += (sender, args) => args.Task = NextFrame();
                    }
                    visual.FocusChangeRequested += (sender, args) =>
                    {
                        args.Result = true;
                        SetFocus((VisualElement)sender, args.Focus);
                    };
                }
            }
        }

        private static Task<bool> NextFrame()
        {
            var done = new TaskCompletionSource<bool>();
            HostLoop.Post(() => done.SetResult(true));
            return done.Task;
        }

        internal static void SetFocus(VisualElement element, bool focus)
        {
            if (focus && Focused != element)
            {
                VisualElement previous = Focused;
                Focused = element;
                if (previous != null)
                {
                    ((IElementController)previous).SetValueFromRenderer(IsFocusedKey, false);
                }
                ((IElementController)element).SetValueFromRenderer(IsFocusedKey, true);
            }
            else if (!focus && Focused == element)
            {
                Focused = null;
                ((IElementController)element).SetValueFromRenderer(IsFocusedKey, false);
            }
        }

        private static void Safe(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Crash(ex);
            }
        }

        /// <summary>An exception that the app let through: the phone would close the app; here it is shown and the app goes on.</summary>
        private static void Crash(Exception ex)
        {
            Exception inner = ex is AggregateException || ex is TargetInvocationException ? ex.InnerException ?? ex : ex;
            string[] stack = (inner.StackTrace ?? string.Empty).Split('\n');
            Print("[crash] " + inner.GetType().FullName + ": " + inner.Message);
            foreach (string frame in stack.Take(3))
            {
                Print("   " + frame.Trim());
            }
        }

        private static void SyncAppearing()
        {
            for (int round = 0; round < 10; round++)
            {
                List<Page> now = VisiblePages();
                List<Page> before = visible;
                visible = now;
                bool changed = false;
                for (int i = before.Count - 1; i >= 0; i--)
                {
                    if (!now.Contains(before[i]))
                    {
                        Safe(before[i].SendDisappearing);
                        changed = true;
                    }
                }
                foreach (Page page in now)
                {
                    page.IsPlatformEnabled = true;
                    HookFocus(page);
                    if (!before.Contains(page))
                    {
                        Safe(page.SendAppearing);
                        changed = true;
                    }
                }
                if (!changed)
                {
                    return;
                }
            }
        }
    }
}
