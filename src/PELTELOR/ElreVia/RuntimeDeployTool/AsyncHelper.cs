using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.MessageStorage;
using PELTELOR.ElreVia.PInvoke;

namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    public static class AsyncHelper
    {
        internal static bool IsCLI { get; set; }

        internal static readonly IMessageLoopAwaiter DefaultInstance = new MessageLoopAwaiterImpl();

        private static readonly Action DoNothingReally = () => { };

        internal static readonly TaskScheduler PrimaryThreadScheduler = FindPrimaryScheduler();

        /// <summary>
        /// Must run on the thread whose context should receive the primary-thread continuations.
        /// FromCurrentSynchronizationContext throws if no context is installed when this static
        /// field is initialised.
        /// </summary>
        private static TaskScheduler FindPrimaryScheduler()
        {
            _ = TaskScheduler.Default;
            return System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext();
        }

        internal static bool HaveMessageLoop
        {
            get
            {
                var synchronizationContext = SynchronizationContext.Current;

                if (synchronizationContext is WindowsFormsSynchronizationContext)
                    return true;

                // Matched by type name, so WPF's context is detected without referencing WPF
                // assemblies.
                if (synchronizationContext?.GetType().Name == "DispatcherSynchronizationContext")
                    return true;

                return false;
            }
        }        
        
        /// <summary>
        /// WaitMessage blocks until a window message arrives. Without a message loop it polls the
        /// task every 10 ms instead, and a cancelled token throws OperationCanceledException.
        /// </summary>
        private static void WaitMessageOrPoll(Task task, CancellationToken token)
        {
            if (HaveMessageLoop)
            {
                User32.WaitMessage();
            }
            else
            {
                task.Wait(10, token);
            }
        }

        /// <summary>
        ///     Waits for <paramref name="task"/> to complete while run the message loop.
        ///     Should only be used where existing code requires synchronous execution,
        ///     but the called method will use operations that need to dispatch messages.
        /// </summary>
        /// <remarks>
        ///     Consider switching to the asynchronous model (async/await) instead of using this method,
        ///     if possible.
        ///
        ///     If using this from the main app thread/UI thread, you will block the UI thread
        ///     while running the message loop. This should mostly be ok, if the awaited action finishes
        ///     quickly; though it has the possibility of reentrancy.
        ///     
        ///     If using this from a background thread (for example, when running this in the build log thread),
        ///     you will only block the background thread, not the UI thread.
        ///     However, if the awaited action needs work to be done on the UI thread,
        ///     you can experience deadlocks where the UI thread waits for you to complete, and you
        ///     are waiting for the UI thread to do its thing.
        /// </remarks>
        /// <param name="task"> The task the await. </param>
        public static void AwaitMessageLoop(
            this Task task,
            IProgressCallback progress = null,
            CancellationTokenSource tokenSource = null,
            bool throwExceptions = true)
        {
            // Requiring a token source alongside progress is checked here, so that an abort
            // request can cancel the token while waiting.
            if (progress != null && tokenSource == null)
            {
                throw new ArgumentNullException("tokenSource");
            }

            Application.DoEvents();

            // Spins on DoEvents without WaitMessageOrPoll, so it keeps a core busy until the task
            // completes. Handlers run during DoEvents can re-enter calling code.
            while (!task.IsCompleted)
            {
                Application.DoEvents();

                if (progress != null && progress.Aborting)
                    tokenSource.Cancel();

                if (tokenSource != null)
                    tokenSource.Token.ThrowIfCancellationRequested();
            }

            CheckAsyncResultAndThrowExceptionIf(task, throwExceptions);
        }

        /// <summary>
        ///     Waits for <paramref name="task"/> to complete while run the message loop.
        ///     Should only be used where existing code requires synchronous execution,
        ///     but the called method will use operations that need to dispatch messages.
        /// </summary>
        /// <remarks>
        ///     Consider switching to the asynchronous model (async/await) instead of using this method,
        ///     if possible.
        ///
        ///     If using this from the main app thread/UI thread, you will block the UI thread
        ///     while running the message loop. This should mostly be ok, if the awaited action finishes
        ///     quickly; though it has the possibility of reentrancy.
        ///     
        ///     If using this from a background thread (for example, when running this in the build log thread),
        ///     you will only block the background thread, not the UI thread.
        ///     However, if the awaited action needs work to be done on the UI thread,
        ///     you can experience deadlocks where the UI thread waits for you to complete, and you
        ///     are waiting for the UI thread to do its thing.
        /// </remarks>
        /// <typeparam name="TResult"> The result type. </typeparam>
        /// <param name="task"> The task the await. </param>
        public static TResult AwaitMessageLoop<TResult>(
            this Task<TResult> task,
            IProgressCallback progress = null,
            CancellationTokenSource tokenSource = null)
        {
            AwaitMessageLoop((Task) task, progress, tokenSource);
            // Result cannot block here, because the wait above has already completed the task. Any
            // exception was already rethrown unwrapped, unless a caller suppressed it.
            return task.Result;
        }

        /// <summary>
        ///     Waits for <paramref name="task"/> to complete while run the message loop.
        ///     Should only be used where existing code requires synchronous execution,
        ///     but the called method will use operations that need to dispatch messages.
        /// </summary>
        /// <remarks>
        ///     Consider switching to the asynchronous model (async/await) instead of using this method,
        ///     if possible.
        ///
        ///     If using this from the main app thread/UI thread, you will block the UI thread
        ///     while running the message loop. This should mostly be ok, if the awaited action finishes
        ///     quickly; though it has the possibility of reentrancy.
        ///     
        ///     If using this from a background thread (for example, when running this in the build log thread),
        ///     you will only block the background thread, not the UI thread.
        ///     However, if the awaited action needs work to be done on the UI thread,
        ///     you can experience deadlocks where the UI thread waits for you to complete, and you
        ///     are waiting for the UI thread to do its thing.
        /// </remarks>
        /// <param name="task"> The task the await. </param>
        public static void AwaitMessageLoop(this Task task, bool bThrowException)
        {
            AwaitMessageLoop(task, null, null, bThrowException);
        }

        internal static void AwaitMessageLoop(this IAsyncResult asyncResult, bool bThrowException = true)
        {
            Application.DoEvents();

            while (!asyncResult.IsCompleted)
            {
                Application.DoEvents();

                // Waits for a message or a 10 ms poll between DoEvents calls, so this loop does
                // not spin.
                if (HaveMessageLoop)
                {
                    User32.WaitMessage();
                }
                else
                {
                    asyncResult.AsyncWaitHandle.WaitOne(10);
                }
            }

            CheckAsyncResultAndThrowExceptionIf(asyncResult, bThrowException);
        }

        private static void CheckAsyncResultAndThrowExceptionIf(IAsyncResult asyncResult, bool bThrowException)
        {
            if (!bThrowException)
                return;

            if (!asyncResult.IsCompleted)
                throw new InvalidOperationException("Async Result must be completed!");

            // Unwraps SimpleAsyncResult-style wrappers so that the fault of the underlying task is
            // reported.
            var task = asyncResult as ITaskWrappingAsyncResult;
            if (task != null)
            {
                asyncResult = task.OriginalTask;
            }

            if (asyncResult is Task)
            {
                var exception = ((Task) asyncResult).Exception;
                if (exception != null)
                {
                    var exceptions = exception.Flatten();
                    // A single inner exception is rethrown with its original stack trace instead
                    // of being wrapped in an AggregateException.
                    if (exceptions.InnerExceptions.Count == 1)
                    {
                        ExceptionDispatchInfo.Capture(exceptions.InnerExceptions[0])
                            .Throw();
                    }

                    throw exceptions;
                }

                return;
            }

            // Only Task-based results can be checked. Any other IAsyncResult throws, even when it
            // completed successfully.
            throw new InvalidOperationException(
                string.Format(
                    "Invalid type {0} for CheckAsyncResultAndThrowException!",
                    asyncResult.GetType()));
        }

        public static void ThrowIfCancelled(this IProgressCallback progress)
        {
            if (progress != null && progress.Aborting)
            {
                throw new OperationCanceledException();
            }
        }

        internal static Task ContinueWith<TResult>(
            this Task<TResult> task,
            Action<Task<TResult>> continuationAction,
            bool forceOnPrimaryThread)
        {
            // The primary scheduler runs continuations on the thread captured by
            // FindPrimaryScheduler; Default uses the thread pool.
            var scheduler = forceOnPrimaryThread
                ? PrimaryThreadScheduler
                : TaskScheduler.Default;

            return task.ContinueWith(continuationAction, scheduler);
        }

        internal static Task ContinueWith(
            this Task task,
            Action<Task> continuationAction,
            bool forceOnPrimaryThread)
        {
            var scheduler = forceOnPrimaryThread
                ? PrimaryThreadScheduler
                : TaskScheduler.Default;

            return task.ContinueWith(continuationAction, scheduler);
        }

        internal static IAsyncResult AsAsyncResult<T>(
            this Task<T> task,
            AsyncCallback callback,
            object state,
            bool forcePrimaryThread)
        {
            // Optimization: if they're asking for the task itself, just return it.
            if (state == task.AsyncState
                && callback == null)
            {
                return task;
            }

            return new SimpleAsyncResult<T>(task, callback, state, forcePrimaryThread);
        }

        public static IAsyncResult AsAsyncResult(
            this Task task,
            AsyncCallback callback,
            object state,
            bool forcePrimaryThread)
        {
            // Optimization: if they're asking for the task itself, just return it.
            if (state == task.AsyncState
                && callback == null)
            {
                return task;
            }

            return new SimpleAsyncResult(task, callback, state, forcePrimaryThread);
        }

        #region Nested type: MessageLoopAwaiterImpl

        /// <summary>
        /// Adapts the static helpers to IMessageLoopAwaiter so that callers can use DefaultInstance
        /// through the interface.
        /// </summary>
        private sealed class MessageLoopAwaiterImpl : IMessageLoopAwaiter
        {
            void IMessageLoopAwaiter.AwaitMessageLoop(
                Task task,
                IProgressCallback progress,
                CancellationTokenSource tokenSource,
                bool bThrowException)
            {
                AwaitMessageLoop(task, progress, tokenSource, bThrowException);
            }

            TResult IMessageLoopAwaiter.AwaitMessageLoop<TResult>(
                Task<TResult> task,
                IProgressCallback progress,
                CancellationTokenSource tokenSource)
            {
                return AwaitMessageLoop(task, progress, tokenSource);
            }
        }

        #endregion
    }
}
