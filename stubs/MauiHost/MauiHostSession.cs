// Stand-in for the phone as a whole: starts the host's platform part and the app, then reads the
// renderer's commands (show, tap, type, pick, back, quit), one a line, from a TextReader.
namespace MauiHost;

public sealed class MauiHostSession
{
    readonly HostPlatform platform;
    readonly TextRenderer renderer;
    readonly TimeSpan wait;
    TextWriter output;

    MauiHostSession(HostPlatform platform, TextWriter output)
    {
        this.platform = platform;
        this.output = output;
        renderer = new TextRenderer(platform);
        string seconds = Environment.GetEnvironmentVariable("MAUIHOST_WAIT");
        wait = TimeSpan.FromSeconds(double.TryParse(seconds, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double s) ? s : 10);
    }

    public HostPlatform Platform => platform;

    /// <summary>Makes the calling thread the main thread, installs the dispatcher and the device
    /// stand-ins, builds the app with <paramref name="createMauiApp"/> and creates its window.</summary>
    public static MauiHostSession Start(Func<MauiApp> createMauiApp, TextWriter output)
    {
        var dispatcher = new HostDispatcher();
        SynchronizationContext.SetSynchronizationContext(new HostSynchronizationContext(dispatcher));
        DispatcherProvider.SetCurrent(dispatcher);
        var platform = new HostPlatform(dispatcher) { Output = output };
        var session = new MauiHostSession(platform, output);
        dispatcher.OnError = e => session.output.WriteLine("! " + e.GetType().Name + ": " + e.Message);
        HostEssentials.Install(platform);
        platform.Launch(createMauiApp);
        session.Settle();
        return session;
    }

    /// <summary>Shows the page, then runs each command line of <paramref name="input"/> until
    /// "quit" or its end, showing the page after each.</summary>
    public void Run(TextReader input, TextWriter writer, bool echo = true)
    {
        output = writer;
        platform.Output = writer;
        Show();
        while (true)
        {
            var read = Task.Run(input.ReadLine);
            platform.Dispatcher.RunUntil(read);
            string line = read.Result;
            if (line == null)
            {
                return;
            }
            if (echo)
            {
                output.WriteLine("> " + line);
            }
            if (!Execute(line))
            {
                return;
            }
        }
    }

    /// <summary>Runs one command line and shows the page; false after "quit".</summary>
    public bool Execute(string line)
    {
        var request = platform.Pending.FirstOrDefault();
        if (request != null && request.TakesLine)
        {
            request.Answer(line.Trim() == "back" ? null : line);
            Settle();
            Show();
            return true;
        }
        string trimmed = line.Trim();
        int space = trimmed.IndexOf(' ');
        string command = space < 0 ? trimmed : trimmed[..space];
        string rest = space < 0 ? "" : trimmed[(space + 1)..].Trim();
        try
        {
            switch (command)
            {
                case "":
                    return true;
                case "quit":
                    return false;
                case "show":
                    break;
                case "tap":
                    Find(rest, n => n.Tap != null).Tap();
                    break;
                case "type":
                    var (input, value) = Split(rest, n => n.Type != null);
                    input.Type(value);
                    break;
                case "pick":
                    var (picker, item) = Split(rest, n => n.Picker != null);
                    Pick(picker.Picker, item);
                    break;
                case "back":
                    Back();
                    break;
                default:
                    output.WriteLine("! commands: show, tap TEXT, type TEXT-OR-PLACEHOLDER VALUE, pick PICKER ITEM, back, quit");
                    return true;
            }
        }
        catch (Exception e)
        {
            output.WriteLine("! " + (e is System.Reflection.TargetInvocationException { InnerException: not null } t ? t.InnerException.Message : e.Message));
        }
        Settle();
        if (platform.HasQuit)
        {
            output.WriteLine("[device] the app has quit");
            return false;
        }
        Show();
        return true;
    }

    /// <summary>The current page as the lines that "show" prints.</summary>
    public IReadOnlyList<string> Lines()
    {
        renderer.Appear();
        return renderer.Render().Where(n => n.Line != null).Select(n => Indent(n.Line)).ToList();
    }

    /// <summary>Lines of a multi-line text go under the first, indented.</summary>
    static string Indent(string line)
    {
        string pad = new string(' ', line.Length - line.TrimStart().Length + 4);
        return line.Replace("\r\n", "\n").TrimEnd('\n').Replace("\n", Environment.NewLine + pad);
    }

    public void Show()
    {
        foreach (var line in Lines())
        {
            output.WriteLine(line);
        }
        output.Flush();
    }

    /// <summary>Lets the app's pending work on the main thread finish (bounded by MAUIHOST_WAIT).</summary>
    void Settle()
    {
        platform.Dispatcher.RunUntilIdle(TimeSpan.FromMilliseconds(250), wait);
        renderer.Appear();
        platform.Dispatcher.RunUntilIdle(TimeSpan.FromMilliseconds(100), wait);
    }

    Node Find(string name, Func<Node, bool> can)
    {
        var nodes = renderer.Render().Where(can).ToList();
        var found = Match(nodes, name);
        return found ?? throw new InvalidOperationException("nothing to act on called \"" + name + "\"");
    }

    /// <summary>The node called NAME: the first whose name is NAME, else the only one whose name
    /// holds it; "NAME #N" takes the N-th of those (for rows that repeat the same button).</summary>
    static Node Match(List<Node> nodes, string name)
    {
        name = Unquote(name);
        int nth = 1;
        var numbered = System.Text.RegularExpressions.Regex.Match(name, @"^(.*\S)\s+#(\d+)$");
        if (numbered.Success)
        {
            name = Unquote(numbered.Groups[1].Value);
            nth = int.Parse(numbered.Groups[2].Value);
        }
        var exact = nodes.Where(n => n.Names.Any(x => x != null && string.Equals(x.Trim(), name, StringComparison.OrdinalIgnoreCase))).ToList();
        if (exact.Count > 0)
        {
            return exact.ElementAtOrDefault(nth - 1);
        }
        var partial = nodes.Where(n => n.Names.Any(x => !string.IsNullOrEmpty(x) && x.Contains(name, StringComparison.OrdinalIgnoreCase))).ToList();
        return partial.Count == 1 || numbered.Success ? partial.ElementAtOrDefault(nth - 1) : null;
    }

    /// <summary>Splits "TARGET VALUE": a quoted target, else the longest leading words that name one.</summary>
    (Node, string) Split(string rest, Func<Node, bool> can)
    {
        var nodes = renderer.Render().Where(can).ToList();
        if (rest.StartsWith('"'))
        {
            int close = rest.IndexOf('"', 1);
            if (close > 0)
            {
                var quoted = Match(nodes, rest[1..close]);
                if (quoted != null)
                {
                    return (quoted, Unquote(rest[(close + 1)..].Trim()));
                }
            }
        }
        var words = rest.Split(' ');
        for (int i = words.Length - 1; i >= 1; i--)
        {
            var node = Match(nodes, string.Join(' ', words[..i]));
            if (node != null)
            {
                return (node, Unquote(string.Join(' ', words[i..])));
            }
        }
        throw new InvalidOperationException("nothing to act on at the start of \"" + rest + "\"");
    }

    static string Unquote(string text) => text.Length >= 2 && text[0] == '"' && text[^1] == '"' ? text[1..^1] : text;

    static void Pick(IPicker picker, string item)
    {
        for (int i = 0; i < picker.GetCount(); i++)
        {
            if (string.Equals(picker.GetItem(i), item, StringComparison.OrdinalIgnoreCase))
            {
                picker.SelectedIndex = i;
                return;
            }
        }
        throw new InvalidOperationException("no item \"" + item + "\" in that picker");
    }

    /// <summary>The phone's back button: dismisses an alert, else asks the page on top, else closes
    /// the top modal page.</summary>
    void Back()
    {
        var request = platform.Pending.FirstOrDefault();
        if (request != null)
        {
            request.Answer(request.Cancel);
            return;
        }
        var window = platform.Window;
        var modal = window.Navigation.ModalStack.LastOrDefault();
        if (modal != null)
        {
            if (!modal.SendBackButtonPressed())
            {
                _ = window.Navigation.PopModalAsync();
            }
            return;
        }
        if (!window.Page.SendBackButtonPressed())
        {
            output.WriteLine("! nothing to go back to");
        }
    }
}
