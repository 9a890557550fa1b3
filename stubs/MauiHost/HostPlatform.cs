// Stand-in for the platform part of a MAUI app (what MauiApplication/MauiUIApplicationDelegate and
// the window handler do on a phone): builds the app through its own MauiProgram, creates its
// window through IApplication.CreateWindow with an activation state, gives the window a handler
// with no native view (the application one notes its Quit), and answers alerts, action sheets and
// prompts as pending requests.
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Internals;

namespace MauiHost;

/// <summary>An alert, action sheet, prompt or file picker waiting for the user.</summary>
public sealed class PendingRequest
{
    readonly Action<string> answer;

    internal PendingRequest(string kind, string title, string message, IReadOnlyList<string> buttons, string cancel, bool takesLine, Action<string> answer)
    {
        Kind = kind;
        Title = title;
        Message = message;
        Buttons = buttons;
        Cancel = cancel;
        TakesLine = takesLine;
        this.answer = answer;
    }

    public string Kind { get; }
    public string Title { get; }
    public string Message { get; }
    public IReadOnlyList<string> Buttons { get; }
    public string Cancel { get; }

    /// <summary>True when the next input line is the answer (a prompt or the file picker).</summary>
    public bool TakesLine { get; }

    internal void Answer(string value) => answer(value);
}

public sealed class HostPlatform
{
    readonly List<PendingRequest> pending = new();

    public HostPlatform(HostDispatcher dispatcher)
    {
        Dispatcher = dispatcher;
    }

    public HostDispatcher Dispatcher { get; }
    public IReadOnlyList<PendingRequest> Pending => pending;
    public MauiApp MauiApp { get; private set; }
    public IMauiContext Context { get; private set; }
    public Application Application { get; private set; }
    public Window Window { get; private set; }

    /// <summary>True once the app has asked to quit.</summary>
    public bool HasQuit { get; private set; }

    /// <summary>Where the stand-ins print what the phone would do (open a browser, dial...).</summary>
    public TextWriter Output { get; set; } = Console.Out;

    /// <summary>Builds the app and creates its window, as the platform does at launch.</summary>
    public void Launch(Func<MauiApp> createMauiApp)
    {
        MauiApp = createMauiApp();
        var services = new HostServiceProvider(MauiApp.Services, this);
        Context = new MauiContext(services);
        var application = (IApplication)services.GetRequiredService<IApplication>();
        var window = (Window)application.CreateWindow(new ActivationState(Context));
        window.Handler = new HostWindowHandler(Context);
        Application = (Application)application;
        // Application.Quit() asks the application's handler to "Terminate"; the phone then closes the app.
        Application.Handler = new HostWindowHandler(Context, command => HasQuit |= command == "Terminate");
        Window = window;
        ((IWindow)window).Created();
        ((IWindow)window).Activated();
        // MAUI subscribes the window's (internal) alert manager when the page's platform view
        // arrives; there is none here, so the host does it once.
        var alerts = typeof(Window).GetProperty("AlertManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window);
        alerts.GetType().GetMethod("Subscribe").Invoke(alerts, null);
    }

    internal Task<T> Add<T>(string kind, string title, string message, IReadOnlyList<string> buttons, string cancel, bool takesLine, Func<string, T> convert)
    {
        var result = new TaskCompletionSource<T>();
        PendingRequest request = null;
        request = new PendingRequest(kind, title, message, buttons, cancel, takesLine, value =>
        {
            pending.Remove(request);
            result.TrySetResult(convert(value));
        });
        pending.Add(request);
        return result.Task;
    }

    Task<bool> Alert(Page page, AlertArguments args)
    {
        var buttons = new[] { args.Accept, args.Cancel }.Where(b => b != null).ToList();
        return Add("alert", args.Title, args.Message, buttons, args.Cancel, false, v => v != null && v == args.Accept);
    }

    Task<string> ActionSheet(Page page, ActionSheetArguments args)
    {
        var buttons = new List<string>();
        if (args.Destruction != null)
        {
            buttons.Add(args.Destruction);
        }
        buttons.AddRange(args.Buttons ?? Enumerable.Empty<string>());
        if (args.Cancel != null)
        {
            buttons.Add(args.Cancel);
        }
        return Add("action sheet", args.Title, null, buttons, args.Cancel, false, v => v);
    }

    Task<string> Prompt(Page page, PromptArguments args)
    {
        string message = args.Message + (args.Placeholder != null ? " [" + args.Placeholder + "]" : "");
        return Add("prompt", args.Title, message, new[] { args.Accept, args.Cancel }, null, true, v => v);
    }

    /// <summary>The app's services, with the keyed alert, action sheet and prompt handlers that
    /// MAUI's AlertManager looks up in the window's services before it needs a platform.</summary>
    sealed class HostServiceProvider : IServiceProvider, IKeyedServiceProvider
    {
        readonly IServiceProvider inner;
        readonly Dictionary<string, object> keyed;

        public HostServiceProvider(IServiceProvider inner, HostPlatform platform)
        {
            this.inner = inner;
            keyed = new Dictionary<string, object>
            {
                ["Microsoft.Maui.Controls.DisplayAlert"] = new Func<Page, AlertArguments, Task<bool>>(platform.Alert),
                ["Microsoft.Maui.Controls.DisplayActionSheet"] = new Func<Page, ActionSheetArguments, Task<string>>(platform.ActionSheet),
                ["Microsoft.Maui.Controls.DisplayPrompt"] = new Func<Page, PromptArguments, Task<string>>(platform.Prompt),
            };
        }

        public object GetService(Type serviceType) => inner.GetService(serviceType);

        public object GetKeyedService(Type serviceType, object serviceKey)
        {
            if (serviceKey is string key && keyed.TryGetValue(key, out var handler) && serviceType.IsInstanceOfType(handler))
            {
                return handler;
            }
            return (inner as IKeyedServiceProvider)?.GetKeyedService(serviceType, serviceKey);
        }

        public object GetRequiredKeyedService(Type serviceType, object serviceKey)
            => GetKeyedService(serviceType, serviceKey) ?? throw new InvalidOperationException("No service " + serviceType + " for " + serviceKey);
    }

    /// <summary>The window's handler with no native window behind it: it only carries the
    /// MauiContext that the window, its alert manager and its navigation ask for.</summary>
    sealed class HostWindowHandler : IElementHandler
    {
        readonly Action<string> invoke;

        public HostWindowHandler(IMauiContext context, Action<string> invoke = null)
        {
            MauiContext = context;
            this.invoke = invoke;
        }

        public object PlatformView => null;
        public IElement VirtualView { get; private set; }
        public IMauiContext MauiContext { get; private set; }

        public void SetMauiContext(IMauiContext mauiContext) => MauiContext = mauiContext;
        public void SetVirtualView(IElement view) => VirtualView = view;
        public void UpdateValue(string property) { }
        public void Invoke(string command, object args = null) => invoke?.Invoke(command);
        public void DisconnectHandler() => VirtualView = null;
    }
}
