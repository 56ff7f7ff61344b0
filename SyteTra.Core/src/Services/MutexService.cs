/*
 * Runs a delegate while holding a caller-supplied SemaphoreSlim, so callers sharing one semaphore
 * run their delegates one at a time. Exceptions from the delegate are logged at high level rather
 * than thrown. The generic overload returns default(T) instead.
 */
using SyteTra.Logging.Interfaces;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace SyteTra.Core.Services
{
    public class MutexService : Interfaces.IMutexService
    {
        private const string LOG_SOURCE = "MUTEX_SVC";

        private ILogService _logService;

        public MutexService(ILogService logService)
        {
            _logService = logService;
        }

        public async Task RunAsync(SemaphoreSlim mutex, Action action)
        {
            // If WaitAsync throws, the semaphore was never taken, which is why this call sits
            // outside the try and finally. ConfigureAwait(false) means the delegate may run off
            // the caller's synchronization context.
            await mutex.WaitAsync().ConfigureAwait(false);

            try
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    _logService.LogHigh(LOG_SOURCE, "Error in RunAsync", e);
                }
            }
            finally
            {
                // The release runs whether the action succeeds or fails, so later waiters are
                // never blocked by a failed action.
                mutex.Release();
            }
        }

        public async Task<T> RunAsync<T>(SemaphoreSlim mutex, Func<T> func)
        {
            await mutex.WaitAsync().ConfigureAwait(false);

            try
            {
                return func();
            }
            catch (Exception e)
            {
                var type = typeof(T).FullName;
                _logService.LogHigh(LOG_SOURCE, $"Error in RunAsync<{type}>", e);

                // Callers cannot tell a failed call from a func that truly returned default(T),
                // such as null or zero.
                return default(T);
            }
            finally
            {
                mutex.Release();
            }
        }

    }
}
