// Phone-platform stand-in: the phone's UI thread. It is MAUI's dispatcher, Essentials' main thread and
// the SynchronizationContext that awaits in UI code come back to; work posted to it runs in order.
using System.Collections.Concurrent;
using Microsoft.Maui.Dispatching;

namespace Phone;

/// <summary>
/// One background thread runs queued actions in order and serves as MAUI dispatcher and
/// SynchronizationContext; Run and Send wait for the result and rethrow its exception, running
/// inline when already on that thread, while faults of posted work go to PhoneHost.Fault. UiTimer
/// raises its ticks through that queue and drops ticks from a timer that Stop or a later Start has
/// replaced.
/// </summary>
sealed class UiThread : SynchronizationContext, IDispatcher, IDispatcherProvider
{
    readonly BlockingCollection<Action> _queue = new();
    readonly Thread _thread;

    public UiThread()
    {
        _thread = new Thread(() =>
        {
            SetSynchronizationContext(this);
            foreach (var work in _queue.GetConsumingEnumerable())
            {
                try { work(); }
                catch (Exception e) { PhoneHost.Fault(e); }
            }
        }) { IsBackground = true, Name = "UI" };
        _thread.Start();
    }

    public bool IsDispatchRequired => Thread.CurrentThread != _thread;

    public bool Dispatch(Action action)
    {
        _queue.Add(action);
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        Task.Delay(delay).ContinueWith(_ => Dispatch(action));
        return true;
    }

    public IDispatcherTimer CreateTimer() => new UiTimer(this);

    public IDispatcher GetForCurrentThread() => IsDispatchRequired ? null : this;

    public override void Post(SendOrPostCallback d, object state) => Dispatch(() => d(state));

    public override void Send(SendOrPostCallback d, object state) => Run(() => d(state));

    public override SynchronizationContext CreateCopy() => this;

    /// <summary>Runs work on the UI thread and waits for it; its exception is thrown here.</summary>
    public T Run<T>(Func<T> work)
    {
        if (!IsDispatchRequired)
            return work();
        var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        Dispatch(() =>
        {
            try { done.SetResult(work()); }
            catch (Exception e) { done.SetException(e); }
        });
        return done.Task.GetAwaiter().GetResult();
    }

    public void Run(Action work) => Run(() => { work(); return 0; });
}

sealed class UiTimer(UiThread ui) : IDispatcherTimer
{
    Timer _timer;

    public TimeSpan Interval { get; set; }
    public bool IsRepeating { get; set; } = true;
    public bool IsRunning => _timer != null;
    public event EventHandler Tick;

    public void Start()
    {
        Stop();
        Timer timer = null;
        timer = _timer = new Timer(_ => ui.Dispatch(() =>
        {
            if (_timer != timer) return;
            if (!IsRepeating) Stop();
            Tick?.Invoke(this, EventArgs.Empty);
        }), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
    }

    public void Stop()
    {
        _timer?.Dispose();
        _timer = null;
    }
}
