// Stand-in for the platform's main thread (the UI looper of the phone): one queue of work run on
// the thread that started the host, delayed work and timers, handed to MAUI through
// DispatcherProvider.SetCurrent and to async code through a SynchronizationContext.
namespace MauiHost;

public sealed class HostDispatcher : IDispatcher, IDispatcherProvider
{
    readonly Queue<(Action Work, bool FromTimer)> queue = new();
    readonly object gate = new();
    readonly int mainThreadId;
    int busy;
    // async void methods (the pages' handlers) still running; one may be awaiting a Task.Delay
    // before it shows its alert, so the wait for quiet is longer while any runs.
    int operations;
    static readonly TimeSpan OperationQuiet = TimeSpan.FromMilliseconds(1500);

    public HostDispatcher()
    {
        mainThreadId = Environment.CurrentManagedThreadId;
    }

    /// <summary>Where an exception thrown by queued work is reported.</summary>
    public Action<Exception> OnError { get; set; } = e => Console.Error.WriteLine(e);

    public bool IsDispatchRequired => Environment.CurrentManagedThreadId != mainThreadId;

    public IDispatcher GetForCurrentThread() => this;

    public bool Dispatch(Action action)
    {
        Enqueue(action, false);
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        Interlocked.Increment(ref busy);
        Timer timer = null;
        timer = new Timer(_ =>
        {
            timer.Dispose();
            Enqueue(action, false);
            Interlocked.Decrement(ref busy);
        });
        timer.Change(delay, Timeout.InfiniteTimeSpan);
        return true;
    }

    public IDispatcherTimer CreateTimer() => new HostTimer(this);

    internal void OperationStarted() => Interlocked.Increment(ref operations);

    internal void OperationCompleted() => Interlocked.Decrement(ref operations);

    internal void Enqueue(Action action, bool fromTimer)
    {
        lock (gate)
        {
            queue.Enqueue((action, fromTimer));
            Monitor.PulseAll(gate);
        }
    }

    /// <summary>Runs queued work on this (the main) thread until nothing but timer ticks has
    /// arrived for <paramref name="quiet"/>, or until <paramref name="limit"/> has passed.</summary>
    public void RunUntilIdle(TimeSpan quiet, TimeSpan limit)
    {
        var start = DateTime.UtcNow;
        var lastWork = DateTime.UtcNow;
        while (DateTime.UtcNow - start < limit)
        {
            if (RunOne(10, out bool fromTimer))
            {
                if (!fromTimer)
                {
                    lastWork = DateTime.UtcNow;
                }
            }
            else if (DateTime.UtcNow - lastWork >= (Volatile.Read(ref operations) > 0 && OperationQuiet > quiet ? OperationQuiet : quiet) && Volatile.Read(ref busy) == 0)
            {
                return;
            }
        }
    }

    /// <summary>Runs queued work until <paramref name="done"/> is completed.</summary>
    public void RunUntil(Task done)
    {
        while (!done.IsCompleted)
        {
            RunOne(20, out _);
        }
    }

    bool RunOne(int waitMs, out bool fromTimer)
    {
        (Action Work, bool FromTimer) item;
        lock (gate)
        {
            if (queue.Count == 0)
            {
                Monitor.Wait(gate, waitMs);
            }
            if (queue.Count == 0)
            {
                fromTimer = false;
                return false;
            }
            item = queue.Dequeue();
        }
        fromTimer = item.FromTimer;
        try
        {
            item.Work();
        }
        catch (Exception e)
        {
            OnError(e);
        }
        return true;
    }

    sealed class HostTimer : IDispatcherTimer
    {
        readonly HostDispatcher dispatcher;
        Timer timer;

        public HostTimer(HostDispatcher dispatcher)
        {
            this.dispatcher = dispatcher;
        }

        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning => timer != null;
        public event EventHandler Tick;

        public void Start()
        {
            Stop();
            var period = Interval <= TimeSpan.Zero ? TimeSpan.FromMilliseconds(1) : Interval;
            timer = new Timer(_ => dispatcher.Enqueue(Fire, true), null, period, IsRepeating ? period : Timeout.InfiniteTimeSpan);
        }

        public void Stop()
        {
            timer?.Dispose();
            timer = null;
        }

        void Fire()
        {
            if (timer == null)
            {
                return;
            }
            if (!IsRepeating)
            {
                Stop();
            }
            Tick?.Invoke(this, EventArgs.Empty);
        }
    }
}

/// <summary>Brings await continuations back to the host's main thread.</summary>
public sealed class HostSynchronizationContext : SynchronizationContext
{
    readonly HostDispatcher dispatcher;

    public HostSynchronizationContext(HostDispatcher dispatcher)
    {
        this.dispatcher = dispatcher;
    }

    public override void Post(SendOrPostCallback d, object state) => dispatcher.Enqueue(() => d(state), false);

    public override void Send(SendOrPostCallback d, object state)
    {
        if (!dispatcher.IsDispatchRequired)
        {
            d(state);
            return;
        }
        using var done = new ManualResetEventSlim();
        dispatcher.Enqueue(() => { try { d(state); } finally { done.Set(); } }, false);
        done.Wait();
    }

    public override void OperationStarted() => dispatcher.OperationStarted();

    public override void OperationCompleted() => dispatcher.OperationCompleted();

    public override SynchronizationContext CreateCopy() => this;
}
