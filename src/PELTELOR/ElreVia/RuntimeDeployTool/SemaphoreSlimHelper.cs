using System;
using System.Threading;
using System.Threading.Tasks;

namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    /// <summary>
    /// Turns SemaphoreSlim waits into disposable holders so a using block pairs every acquire with
    /// one release.
    /// </summary>
    internal static class SemaphoreSlimHelper
    {
        /// <summary>
        /// Blocks the current thread until it can enter the SemaphoreSlim.
        /// </summary>
        /// <param name="asyncSem">The SemaphoreSlim</param>
        /// <returns>A SemaphoreHolder that releases this semaphore on disposal.</returns>
        internal static SemaphoreHolder Acquire(this SemaphoreSlim asyncSem)
        {
            // Blocks without cancellation or timeout.
            asyncSem.Wait();
            return new SemaphoreHolder(asyncSem);
        }

        /// <summary>
        /// Asynchronously waits for a semaphore by using the SemaphoreSlim.WaitAsync.
        /// </summary>
        /// <param name="asyncSem">The SemaphoreSlim</param>
        /// <param name="token">Cancellation Token</param>
        /// <returns>A SemaphoreHolder that releases this semaphore on disposal.</returns>
        internal static async Task<SemaphoreHolder> AcquireAsync(this SemaphoreSlim asyncSem, CancellationToken token = default(CancellationToken))
        {
            // ConfigureAwait(false) means the holder may be returned on a pool thread rather than
            // the caller's context.
            await asyncSem.WaitAsync(token).ConfigureAwait(false);
            return new SemaphoreHolder(asyncSem);
        }

        /// <summary>
        /// Asynchronously waits for a semaphore by using the SemaphoreSlim.WaitAsync.
        /// </summary>
        /// <param name="asyncSem">The SemaphoreSlim</param>
        /// <param name="timeout">A TimeSpan that represents a timeout.</param>
        /// <param name="token">Cancellation Token</param>
        /// <returns>Null in case of timeout. A SemaphoreHolder that releases this semaphore on disposal.</returns>
        internal static async Task<SemaphoreHolder?> AcquireAsync(this SemaphoreSlim asyncSem, TimeSpan timeout, CancellationToken token = default(CancellationToken))
        {
            // WaitAsync returns false on timeout, in which case nothing was acquired and no holder
            // is created, so no release happens.
            if (await asyncSem.WaitAsync(timeout, token).ConfigureAwait(false))
            {
                return new SemaphoreHolder(asyncSem);
            }

            return null;
        }

        /// <summary>
        /// Disposable Helper class that releases the semaphore on disposal.
        /// </summary>
        internal struct SemaphoreHolder : IDisposable
        {
            /// <summary>
            /// A struct holder: copies share the semaphore, so disposing more than one copy
            /// releases more than once.
            /// </summary>
            private readonly SemaphoreSlim _asyncSem;

            public SemaphoreHolder(SemaphoreSlim asyncSem)
            {
                _asyncSem = asyncSem ?? throw new ArgumentNullException(nameof(asyncSem));
            }

            /// <summary>
            /// Will release the semaphore on disposal.
            /// </summary>
            public void Dispose()
            {
                // A default-constructed holder has a null semaphore and throws here.
                _asyncSem.Release();
            }
        }
    }
}
