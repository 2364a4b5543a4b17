// Part of the phone host (stands in for the phone): the phone's one UI thread. Everything the app
// does on the main thread runs here: a work queue, a SynchronizationContext for awaits, and the
// IDispatcher / IDispatcherProvider (with dispatcher timers) that MAUI asks for.
using System.Diagnostics;
using Microsoft.Maui.Dispatching;

namespace PhoneHost;

public sealed class UiThread : IDisposable
{
    readonly object gate = new();
    readonly Queue<Action> queue = new();
    readonly List<UiTimer> timers = new();
    readonly Thread thread;
    readonly Stopwatch clock = Stopwatch.StartNew();
    bool stopping;
    bool busy;
    long lastActivity;

    public UiThread(string name = "UI thread")
    {
        Dispatcher = new UiDispatcher(this);
        SynchronizationContext = new UiSynchronizationContext(this);
        thread = new Thread(Loop) { Name = name, IsBackground = true };
        thread.Start();
    }

    public UiDispatcher Dispatcher { get; }

    public SynchronizationContext SynchronizationContext { get; }

    /// <summary>Exceptions thrown by work on this thread (async void included); the screen shows them.</summary>
    public event Action<Exception> UnhandledException;

    public bool IsCurrent => Thread.CurrentThread == thread;

    internal TimeSpan Now => clock.Elapsed;

    public void Post(Action action)
    {
        lock (gate)
        {
            queue.Enqueue(action);
            Monitor.PulseAll(gate);
        }
    }

    public Task InvokeAsync(Action action) => InvokeAsync(() => { action(); return true; });

    public Task<T> InvokeAsync<T>(Func<T> func)
    {
        var tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        Post(() =>
        {
            try { tcs.SetResult(func()); }
            catch (Exception e) { tcs.SetException(e); }
        });
        return tcs.Task;
    }

    public Task InvokeAsync(Func<Task> func) => InvokeAsync<object>(async () => { await func(); return null; });

    public Task<T> InvokeAsync<T>(Func<Task<T>> func)
    {
        var tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        Post(async () =>
        {
            try { tcs.SetResult(await func()); }
            catch (Exception e) { tcs.SetException(e); }
        });
        return tcs.Task;
    }

    /// <summary>Runs on the UI thread and waits (inline when already on it).</summary>
    public T Invoke<T>(Func<T> func) => IsCurrent ? func() : InvokeAsync(func).GetAwaiter().GetResult();

    public void Invoke(Action action) => Invoke(() => { action(); return true; });

    /// <summary>
    /// Waits until the UI thread has had nothing to do, and no HTTP request was in flight, for
    /// <paramref name="settle"/> (at most <paramref name="max"/>). With <paramref name="timerBaseline"/>
    /// (Timer.ActiveCount before the command), it also waits, up to <paramref name="timerGrace"/>,
    /// for timers the command started (Task.Delay) to run out. Call it from another thread.
    /// </summary>
    public bool Drain(TimeSpan settle, TimeSpan max, long? timerBaseline = null, TimeSpan? timerGrace = null)
    {
        if (IsCurrent)
            throw new InvalidOperationException("Drain waits for the UI thread: call it from another thread.");
        var start = clock.Elapsed;
        var deadline = start + max;
        var grace = start + (timerGrace ?? TimeSpan.FromSeconds(3));
        while (clock.Elapsed < deadline)
        {
            bool idle;
            lock (gate)
                idle = queue.Count == 0 && !busy && !DueTimerWithin(TimeSpan.Zero)
                       && clock.ElapsedTicks - lastActivity >= settle.TotalSeconds * Stopwatch.Frequency
                       && HttpActivity.InFlight <= 0;
            if (idle && timerBaseline is long baseline && Timer.ActiveCount > baseline && clock.Elapsed < grace)
                idle = false;
            if (idle)
                return true;
            Thread.Sleep(15);
        }
        return false;
    }

    /// <summary>Lets the UI thread run (timers included) for the given time.</summary>
    public void Wait(TimeSpan time) => Thread.Sleep(time);

    public void Dispose()
    {
        lock (gate)
        {
            stopping = true;
            Monitor.PulseAll(gate);
        }
    }

    internal void AddTimer(UiTimer timer)
    {
        lock (gate)
        {
            if (!timers.Contains(timer))
                timers.Add(timer);
            Monitor.PulseAll(gate);
        }
    }

    internal void RemoveTimer(UiTimer timer)
    {
        lock (gate)
            timers.Remove(timer);
    }

    bool DueTimerWithin(TimeSpan span)
    {
        foreach (var t in timers)
            if (t.Due <= clock.Elapsed + span)
                return true;
        return false;
    }

    void Loop()
    {
        SynchronizationContext.SetSynchronizationContext(SynchronizationContext);
        while (true)
        {
            Action work = null;
            UiTimer timer = null;
            lock (gate)
            {
                while (work == null && timer == null)
                {
                    if (stopping)
                        return;
                    if (queue.Count > 0)
                    {
                        work = queue.Dequeue();
                        break;
                    }
                    var now = clock.Elapsed;
                    UiTimer next = null;
                    foreach (var t in timers)
                        if (next == null || t.Due < next.Due)
                            next = t;
                    if (next != null && next.Due <= now)
                    {
                        timer = next;
                        timer.Fired(now);
                        if (!timer.IsRunning)
                            timers.Remove(timer);
                        break;
                    }
                    var wait = next == null ? Timeout.Infinite : (int)Math.Max(1, Math.Ceiling((next.Due - now).TotalMilliseconds));
                    Monitor.Wait(gate, wait);
                }
                busy = true;
            }
            try
            {
                if (work != null)
                    work();
                else
                    timer.RaiseTick();
            }
            catch (Exception e)
            {
                Report(e);
            }
            finally
            {
                lock (gate)
                {
                    busy = false;
                    // A timer's tick is not work to wait for (a fast timer would never let the
                    // app settle); what the tick starts (posted work, HTTP) is.
                    if (work != null)
                        lastActivity = clock.ElapsedTicks;
                }
            }
        }
    }

    internal void Report(Exception e)
    {
        var handler = UnhandledException;
        if (handler != null)
            handler(e);
        else
            Console.Error.WriteLine("[UI thread] " + e);
    }
}

sealed class UiSynchronizationContext : SynchronizationContext
{
    readonly UiThread ui;

    public UiSynchronizationContext(UiThread ui) => this.ui = ui;

    public override void Post(SendOrPostCallback d, object state) => ui.Post(() => d(state));

    public override void Send(SendOrPostCallback d, object state) => ui.Invoke(() => d(state));

    public override SynchronizationContext CreateCopy() => this;
}

/// <summary>MAUI's dispatcher for the host's UI thread.</summary>
public sealed class UiDispatcher : IDispatcher, IDispatcherProvider
{
    readonly UiThread ui;

    internal UiDispatcher(UiThread ui) => this.ui = ui;

    public bool IsDispatchRequired => !ui.IsCurrent;

    public bool Dispatch(Action action)
    {
        ui.Post(action);
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        var timer = new UiTimer(ui) { Interval = delay, IsRepeating = false };
        timer.Tick += (_, _) => action();
        timer.Start();
        return true;
    }

    public IDispatcherTimer CreateTimer() => new UiTimer(ui);

    /// <summary>One UI thread: every thread gets its dispatcher.</summary>
    public IDispatcher GetForCurrentThread() => this;
}

sealed class UiTimer : IDispatcherTimer
{
    readonly UiThread ui;

    public UiTimer(UiThread ui) => this.ui = ui;

    public TimeSpan Interval { get; set; }

    public bool IsRepeating { get; set; } = true;

    public bool IsRunning { get; private set; }

    internal TimeSpan Due { get; private set; }

    public event EventHandler Tick;

    public void Start()
    {
        if (IsRunning)
            return;
        IsRunning = true;
        Due = ui.Now + Interval;
        ui.AddTimer(this);
    }

    public void Stop()
    {
        IsRunning = false;
        ui.RemoveTimer(this);
    }

    // Called under the UI thread's lock when the timer is due.
    internal void Fired(TimeSpan now)
    {
        if (IsRepeating)
            Due = now + (Interval > TimeSpan.Zero ? Interval : TimeSpan.FromMilliseconds(1));
        else
            IsRunning = false;
    }

    internal void RaiseTick() => Tick?.Invoke(this, EventArgs.Empty);
}

/// <summary>Counts HTTP requests in flight (System.Net.Http diagnostics), so a drain waits for them.</summary>
static class HttpActivity
{
    static int inFlight;
    static int started;

    public static int InFlight => Volatile.Read(ref inFlight);

    public static void Start()
    {
        if (Interlocked.Exchange(ref started, 1) == 1)
            return;
        DiagnosticListener.AllListeners.Subscribe(new Observer<DiagnosticListener>(listener =>
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
                listener.Subscribe(new Observer<KeyValuePair<string, object>>(e =>
                {
                    if (e.Key == "System.Net.Http.HttpRequestOut.Start")
                        Interlocked.Increment(ref inFlight);
                    else if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
                        Interlocked.Decrement(ref inFlight);
                }), (name, _, _) => name.StartsWith("System.Net.Http.HttpRequestOut", StringComparison.Ordinal));
        }));
    }

    sealed class Observer<T> : IObserver<T>
    {
        readonly Action<T> next;

        public Observer(Action<T> next) => this.next = next;

        public void OnCompleted() { }

        public void OnError(Exception error) { }

        public void OnNext(T value) => next(value);
    }
}
