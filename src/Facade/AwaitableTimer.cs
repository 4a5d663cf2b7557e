/*
 * Runs an async callback repeatedly on a pool thread. Start cancels any earlier run and launches a
 * loop that waits the start delay, awaits the callback, then waits the period before each later
 * call. Stop cancels the shared token source.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Tekla.DataSharing.Facade
{
    /// <summary>
    /// Calls an asynchronous callback after a start delay and then once per period, each call
    /// awaited before the next delay begins. Exceptions of the callback go to the exception
    /// handler and the timer goes on.
    /// </summary>
    internal sealed class AwaitableTimer
    {
        private readonly Func<Task> _callback;
        private readonly TimeSpan _startDelay;
        private readonly TimeSpan _period;
        private readonly Action<Exception> _exceptionHandler;
        private CancellationTokenSource _cancellation;

        public AwaitableTimer(Func<Task> callback, TimeSpan startDelay, TimeSpan period, Action<Exception> exceptionHandler)
        {
            _callback = callback;
            _startDelay = startDelay;
            _period = period;
            _exceptionHandler = exceptionHandler;
        }

        public void Start()
        {
            Stop();
            var cancellation = new CancellationTokenSource();
            // The loop captures this local token source, so a later Start that replaces the field
            // does not change which token this run watches.
            _cancellation = cancellation;
            Task.Run(() => RunAsync(cancellation.Token));
        }

        public void Stop()
        {
            if (_cancellation != null)
            {
                // A callback already running is not interrupted; the loop ends at its next delay.
                _cancellation.Cancel();
                _cancellation = null;
            }
        }

        private async Task RunAsync(CancellationToken token)
        {
            var delay = _startDelay;
            while (true)
            {
                try
                {
                    await Task.Delay(delay, token).ConfigureAwait(false);
                    await _callback().ConfigureAwait(false);
                }
                catch (OperationCanceledException) when (token.IsCancellationRequested)
                {
                    return;
                }
                catch (Exception exception)
                {
                    _exceptionHandler(exception);
                }
                // With a 5 s start delay and a 30 s period, calls come at about 5 s, then 30 s
                // after each call finishes.
                delay = _period;
            }
        }
    }
}
