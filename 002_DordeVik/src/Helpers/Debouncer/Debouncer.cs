/*
 * Delays an action until calls stop arriving: each Debounce call cancels the pending timer and
 * starts a new one, so only the last action queued within the delay runs. A lock guards the shared
 * token source so concurrent callers and Cancel replace it one at a time. Cancel and Dispose drop
 * the pending action without running it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace DordeVik.Helpers.Debouncer
{
    public class Debouncer : IDisposable
    {
        private CancellationTokenSource _cancellationTokenSource;
        private readonly TimeSpan _delay;
        private readonly object _lock = new object();

        public Debouncer(TimeSpan? delay = null)
        {
            // Without a delay given, the wait is 500 ms; calls at 0, 300 and 600 ms run only the
            // third action, at about 1100 ms.
            _delay = delay ?? TimeSpan.FromMilliseconds(500);
        }

        public void Debounce(Action action)
        {
            lock (_lock)
            {
                // Cancelling the previous source makes its Task.Delay throw, so the earlier action
                // never runs.
                _cancellationTokenSource?.Cancel();
                _cancellationTokenSource?.Dispose();
                _cancellationTokenSource = new CancellationTokenSource();
                var token = _cancellationTokenSource.Token;

                Task.Run(async () =>
                {
                    try
                    {
                        await Task.Delay(_delay, token);
                        // Skips the action when cancellation was requested just as the delay
                        // ended.
                        if (!token.IsCancellationRequested)
                        {
                            action?.Invoke();
                        }
                    }
                    catch (TaskCanceledException)
                    {
                        // Задача была отменена, ничего не делаем
                    }
                }, token);
            }
        }

        public void Debounce(Func<Task> action)
        {
            lock (_lock)
            {
                _cancellationTokenSource?.Cancel();
                _cancellationTokenSource?.Dispose();
                _cancellationTokenSource = new CancellationTokenSource();
                var token = _cancellationTokenSource.Token;

                Task.Run(async () =>
                {
                    try
                    {
                        await Task.Delay(_delay, token);
                        if (!token.IsCancellationRequested)
                        {
                            // Awaits the returned task, so the action runs to completion inside
                            // this background task.
                            await action?.Invoke();
                        }
                    }
                    catch (TaskCanceledException)
                    {
                        // Задача была отменена, ничего не делаем
                    }
                }, token);
            }
        }

        public void Cancel()
        {
            lock (_lock)
            {
                _cancellationTokenSource?.Cancel();
                _cancellationTokenSource?.Dispose();
                _cancellationTokenSource = null;
            }
        }

        public void Dispose()
        {
            Cancel();
        }
    }
}
