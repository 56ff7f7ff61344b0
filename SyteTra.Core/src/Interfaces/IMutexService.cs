/*
 * Declares running an action, or a value-returning function, asynchronously with a caller-supplied
 * SemaphoreSlim.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace SyteTra.Core.Interfaces
{
    public interface IMutexService
    {
        Task RunAsync(SemaphoreSlim mutex, Action action);
        Task<T> RunAsync<T>(SemaphoreSlim mutex, Func<T> func);
    }
}
