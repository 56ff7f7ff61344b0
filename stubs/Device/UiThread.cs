// Stand-in for the phone's main thread: one thread runs the posted work in order; its SynchronizationContext
// brings await continuations and Device.BeginInvokeOnMainThread back to it.
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace StandIn
{
    internal sealed class UiThread : SynchronizationContext, IDisposable
    {
        readonly BlockingCollection<(SendOrPostCallback Callback, object State)> _queue =
            new BlockingCollection<(SendOrPostCallback, object)>();
        readonly Thread _thread;
        volatile bool _running;

        public UiThread()
        {
            _thread = new Thread(Run) { IsBackground = true, Name = "main" };
            _thread.Start();
        }

        /// <summary>When the thread last finished a piece of work.</summary>
        public DateTime LastWork { get; private set; } = DateTime.UtcNow;

        public bool IsIdle => !_running && _queue.Count == 0;

        /// <summary>An exception the app's code let escape on the main thread (Android would close the app).</summary>
        public event Action<Exception> Crashed;

        public override void Post(SendOrPostCallback callback, object state)
        {
            if (!_queue.IsAddingCompleted)
                _queue.Add((callback, state));
        }

        public override void Send(SendOrPostCallback callback, object state) =>
            Invoke(() => { callback(state); return true; });

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>Runs the function on the main thread and waits for its result.</summary>
        public T Invoke<T>(Func<T> function)
        {
            if (Thread.CurrentThread == _thread)
                return function();
            var result = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(_ =>
            {
                try { result.SetResult(function()); }
                catch (Exception e) { result.SetException(e); }
            }, null);
            return result.Task.GetAwaiter().GetResult();
        }

        void Run()
        {
            SetSynchronizationContext(this);
            foreach (var work in _queue.GetConsumingEnumerable())
            {
                _running = true;
                try { work.Callback(work.State); }
                catch (Exception e) { Crashed?.Invoke(e); }
                LastWork = DateTime.UtcNow;
                _running = false;
            }
        }

        public void Dispose() => _queue.CompleteAdding();
    }
}
