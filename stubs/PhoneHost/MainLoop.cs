// Stand-in for the phone's main (UI) thread and MAUI's dispatcher on it.
using System.Collections.Concurrent;
using System.Reflection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Dispatching;

namespace PhoneHost;

/// <summary>
/// One thread that runs posted work in order, with a synchronization context so that awaits on it
/// come back to it, as on the phone's main thread.
/// </summary>
public sealed class MainLoop : SynchronizationContext, IDispatcher, IDispatcherProvider
{
    readonly BlockingCollection<(SendOrPostCallback callback, object? state)> _queue = new();
    readonly Thread _thread;

    public MainLoop()
    {
        _thread = new Thread(Run) { IsBackground = true, Name = "main" };
        _thread.Start();
    }

    public event EventHandler<Exception>? UnhandledException;

    public bool IsDispatchRequired => Thread.CurrentThread != _thread;

    /// <summary>
    /// Makes this loop the app's main thread for MAUI: its dispatcher and MainThread.
    /// </summary>
    public void Install()
    {
        DispatcherProvider.SetCurrent(this);
        typeof(MainThread).GetMethod("SetCustomImplementation", BindingFlags.Static | BindingFlags.NonPublic)!
            .Invoke(null, [new Func<bool>(() => !IsDispatchRequired), new Action<Action>(action => Dispatch(action))]);
    }

    public IDispatcher? GetForCurrentThread() => this;

    public override void Post(SendOrPostCallback d, object? state) => _queue.Add((d, state));

    public override void Send(SendOrPostCallback d, object? state)
    {
        if (!IsDispatchRequired)
        {
            d(state);
            return;
        }
        using var done = new ManualResetEventSlim();
        Post(_ => { try { d(state); } finally { done.Set(); } }, null);
        done.Wait();
    }

    public bool Dispatch(Action action)
    {
        Post(_ => action(), null);
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        Task.Delay(delay).ContinueWith(_ => Dispatch(action));
        return true;
    }

    public IDispatcherTimer CreateTimer() => new LoopTimer(this);

    /// <summary>
    /// Runs the function on the loop and waits for the task it starts.
    /// </summary>
    public T Invoke<T>(Func<Task<T>> function)
    {
        if (!IsDispatchRequired)
        {
            var task = function();
            if (!task.IsCompleted) throw new InvalidOperationException("The main thread cannot wait for itself");
            return task.Result;
        }
        var result = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        Dispatch(async () =>
        {
            try { result.SetResult(await function()); }
            catch (Exception ex) { result.SetException(ex); }
        });
        return result.Task.GetAwaiter().GetResult();
    }

    public void Invoke(Action action) => Invoke<bool>(() => { action(); return Task.FromResult(true); });

    void Run()
    {
        SetSynchronizationContext(this);
        foreach (var (callback, state) in _queue.GetConsumingEnumerable())
        {
            try
            {
                callback(state);
            }
            catch (Exception ex)
            {
                // An exception on the main thread would end the app on the phone: here it is told.
                UnhandledException?.Invoke(this, ex);
            }
        }
    }

    sealed class LoopTimer(MainLoop loop) : IDispatcherTimer
    {
        Timer? _timer;

        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning => _timer != null;
        public event EventHandler? Tick;

        public void Start()
        {
            Stop();
            _timer = new Timer(_ => loop.Dispatch(() =>
            {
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
}
