// Stand-in for the phone, its OS and its renderer: the main (UI) thread's message loop and
// timers, as the platform would run them for Xamarin.Forms.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace FormsHost
{
    /// <summary>
    /// The main thread's queue: work posted with BeginInvokeOnMainThread, await continuations
    /// (through <see cref="HostSynchronizationContext"/>) and Device.StartTimer callbacks all
    /// run on the one thread that pumps it.
    /// </summary>
    internal static class HostLoop
    {
        private sealed class HostTimer
        {
            public TimeSpan Interval;
            public Func<bool> Callback;
            public long Due;
            public bool Fired;
        }

        private static readonly object Gate = new object();
        private static readonly Queue<Action> Queue = new Queue<Action>();
        private static readonly List<HostTimer> Timers = new List<HostTimer>();
        private static readonly AutoResetEvent Signal = new AutoResetEvent(false);
        private static readonly Stopwatch Clock = Stopwatch.StartNew();
        private static int pendingOperations;

        /// <summary>How long pending async void work (an await on a delay or a web call) is waited for
        /// while nothing runs; past it the work is taken to wait on something that the user does.</summary>
        private const int PatienceMs = 3000;

        public static Thread MainThread { get; private set; }

        public static HostSynchronizationContext Context { get; private set; }

        /// <summary>Called after each batch of work (the renderer's "next frame").</summary>
        public static Action AfterWork { get; set; }

        /// <summary>Written to when posted work throws (the phone would show a crash).</summary>
        public static Action<Exception> OnError { get; set; }

        public static bool IsMainThread => Thread.CurrentThread == MainThread;

        /// <summary>Makes the calling thread the main thread (Init, and each start or command from a test).</summary>
        public static void Attach()
        {
            MainThread = Thread.CurrentThread;
            Context = Context ?? new HostSynchronizationContext();
            SynchronizationContext.SetSynchronizationContext(Context);
        }

        public static void Post(Action action)
        {
            lock (Gate)
            {
                Queue.Enqueue(action);
            }
            Signal.Set();
        }

        public static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            lock (Gate)
            {
                Timers.Add(new HostTimer { Interval = interval, Callback = callback, Due = Clock.ElapsedMilliseconds + (long)interval.TotalMilliseconds });
            }
            Signal.Set();
        }

        /// <summary>
        /// A new app start: async void work that the previous app left waiting (an alert nobody
        /// answered) no longer counts as pending, as on a phone where that app has been closed.
        /// </summary>
        public static void Restart()
        {
            Context = new HostSynchronizationContext();
            SynchronizationContext.SetSynchronizationContext(Context);
            Interlocked.Exchange(ref pendingOperations, 0);
        }

        internal static void OperationStarted(HostSynchronizationContext from)
        {
            if (from == Context)
            {
                Interlocked.Increment(ref pendingOperations);
            }
        }

        internal static void OperationCompleted(HostSynchronizationContext from)
        {
            if (from == Context)
            {
                Interlocked.Decrement(ref pendingOperations);
            }
            Signal.Set();
        }

        /// <summary>Runs what is queued and the timers that are due; true if anything ran.</summary>
        private static bool RunOnce(out bool firstTimerRan)
        {
            bool ran = false;
            firstTimerRan = false;
            while (true)
            {
                Action next = null;
                lock (Gate)
                {
                    if (Queue.Count > 0)
                    {
                        next = Queue.Dequeue();
                    }
                }
                if (next == null)
                {
                    break;
                }
                Invoke(next);
                ran = true;
            }
            List<HostTimer> due;
            long now = Clock.ElapsedMilliseconds;
            lock (Gate)
            {
                due = Timers.FindAll(t => t.Due <= now);
            }
            foreach (HostTimer timer in due)
            {
                bool again = false;
                firstTimerRan |= !timer.Fired;
                timer.Fired = true;
                Invoke(() => again = timer.Callback());
                lock (Gate)
                {
                    if (again)
                    {
                        timer.Due = Clock.ElapsedMilliseconds + Math.Max(1, (long)timer.Interval.TotalMilliseconds);
                    }
                    else
                    {
                        Timers.Remove(timer);
                    }
                }
            }
            if (ran || due.Count > 0)
            {
                Invoke(() => AfterWork?.Invoke());
            }
            return ran;
        }

        private static void Invoke(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex);
            }
        }

        /// <summary>Pumps the queue and the timers for <paramref name="ms"/>, as the phone does between touches.</summary>
        public static void RunFor(int ms)
        {
            long end = Clock.ElapsedMilliseconds + ms;
            while (Clock.ElapsedMilliseconds < end)
            {
                RunOnce(out _);
                Signal.WaitOne(10);
            }
        }

        /// <summary>
        /// Pumps the queue until nothing has run for <paramref name="quietMs"/>, no async void
        /// work is pending (unless <paramref name="waitingForUser"/> says the app waits on the user,
        /// or nothing has run for PatienceMs),
        /// no new timer falls due within the wait, and <paramref name="busy"/> is false;
        /// at most <paramref name="maxMs"/> in all. <paramref name="quietButWaiting"/> is called
        /// once each time the loop has been quiet that long but still waits (what the screen shows meanwhile).
        /// </summary>
        public static void RunUntilIdle(int quietMs, int maxMs, Func<bool> busy, Func<bool> waitingForUser, Action quietButWaiting)
        {
            long start = Clock.ElapsedMilliseconds;
            long lastWork = start;
            bool quietReported = false;
            while (true)
            {
                if (RunOnce(out bool firstTimerRan) || firstTimerRan)
                {
                    lastWork = Clock.ElapsedMilliseconds;
                    quietReported = false;
                }
                long now = Clock.ElapsedMilliseconds;
                if (now - start >= maxMs)
                {
                    return;
                }
                bool waiting = waitingForUser();
                bool pending = !waiting && (busy() || Volatile.Read(ref pendingOperations) > 0 && now - lastWork < PatienceMs);
                bool timerSoon;
                long nextDue;
                lock (Gate)
                {
                    timerSoon = !waiting && Timers.Exists(t => !t.Fired && t.Due <= start + maxMs);
                    nextDue = Timers.Count == 0 ? long.MaxValue : Timers.ConvertAll(t => t.Due).Min();
                    if (Queue.Count > 0)
                    {
                        continue;
                    }
                }
                if (now - lastWork >= quietMs)
                {
                    if (!pending && !timerSoon)
                    {
                        return;
                    }
                    if (!quietReported)
                    {
                        quietReported = true;
                        Invoke(quietButWaiting);
                    }
                }
                long sleep = Math.Min(10, Math.Max(0, nextDue - now));
                Signal.WaitOne((int)sleep);
            }
        }

        private static long Min(this List<long> values)
        {
            long min = long.MaxValue;
            foreach (long v in values)
            {
                min = Math.Min(min, v);
            }
            return min;
        }
    }

    /// <summary>Sends await continuations and async void bookkeeping to the main thread's loop.</summary>
    internal sealed class HostSynchronizationContext : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object state) => HostLoop.Post(() => d(state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (HostLoop.IsMainThread)
            {
                d(state);
                return;
            }
            using (var done = new ManualResetEventSlim(false))
            {
                HostLoop.Post(() =>
                {
                    try
                    {
                        d(state);
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                done.Wait();
            }
        }

        public override void OperationStarted() => HostLoop.OperationStarted(this);

        public override void OperationCompleted() => HostLoop.OperationCompleted(this);

        public override SynchronizationContext CreateCopy() => this;
    }
}
