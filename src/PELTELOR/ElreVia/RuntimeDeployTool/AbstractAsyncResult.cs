/*
 * Adapts tasks to the IAsyncResult begin/end pattern and to await. A derived constructor hands the
 * task to RegisterOriginalTask. That method stores the task once and, when a callback was given,
 * attaches a continuation through AsyncHelper that calls the callback with the wrapper itself. The
 * wait handle, the completion flags and the awaiter all come from that stored task, so the wrapper
 * completes when the task does. The generic and non-generic variants differ only in the task type
 * and the awaiter, while CompletedAsyncResult holds no task and reports completion only after
 * SetCompleted is called.
 */
using System;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Runtime.CompilerServices;


namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    internal abstract class AbstractAsyncResultBase<TTask> : ITaskWrappingAsyncResult where TTask: Task
    {
        protected readonly AsyncCallback AsyncCallback;
        /// <summary>
        /// Passed unchanged to AsyncHelper.ContinueWith when the continuation is registered, and
        /// not read anywhere else in this class.
        /// </summary>
        protected readonly bool ForcePrimaryThread;

        /// <summary>
        /// Null until a derived constructor calls RegisterOriginalTask; the wait-handle, completion
        /// and awaiter members dereference it, so reading them earlier throws
        /// NullReferenceException.
        /// </summary>
        protected internal TTask OriginalTask { get; protected set; }

        protected AbstractAsyncResultBase(AsyncCallback asyncCallback, object state, bool forcePrimaryThread)
        {
            AsyncCallback = asyncCallback;
            ForcePrimaryThread = forcePrimaryThread;
            AsyncState = state;
        }

        /// <summary>
        /// Runs when the task finishes; it ignores the finished task and hands this wrapper to the
        /// callback, which then reads the outcome through this object.
        /// </summary>
        protected void ContinuationAction(TTask t)
        {
            AsyncCallback.Invoke(this);
        }

        #region IAsyncResult implementation

        public object AsyncState { get; }
        public System.Threading.WaitHandle AsyncWaitHandle => ((IAsyncResult)OriginalTask).AsyncWaitHandle;
        public bool CompletedSynchronously => ((IAsyncResult)OriginalTask).CompletedSynchronously;
        public bool IsCompleted => OriginalTask.IsCompleted;

        #endregion

        #region ITaskWrappingAsyncResult implementation

        Task ITaskWrappingAsyncResult.OriginalTask => OriginalTask;

        #endregion

        #region IDisposable implementation

        public void Dispose()
        {
            // Task.Dispose throws if the task has not finished yet, so dispose only after
            // completion; the null check covers a wrapper that never got a task.
            OriginalTask?.Dispose();
        }

        #endregion
    }

    internal abstract class AbstractAsyncResult<TResult> : AbstractAsyncResultBase<Task<TResult>>, IAwaitableAsyncResult<TResult> 
    {
        protected AbstractAsyncResult(AsyncCallback asyncCallback, object state, bool forcePrimaryThread) : base(asyncCallback, state, forcePrimaryThread)
        {
        }

        protected void RegisterOriginalTask(Task<TResult> originalTask)
        {
            // Registration happens once: a second call or a null task fails the assertion.
            Trace.Assert(OriginalTask == null);
            Trace.Assert(originalTask != null);

            OriginalTask = originalTask;
            // Without a callback no continuation is attached, and callers observe completion only
            // through the wait handle, IsCompleted or await.
            if (AsyncCallback != null)
            {
                AsyncHelper.ContinueWith(OriginalTask, ContinuationAction, ForcePrimaryThread);
            }
        }

        #region IAwaitableAsyncResult implementation

        /// <summary>
        /// Returns an awaiter for this instance. This allows you to use an asynchronous result as an argument to the C# 5 await keyword.
        /// </summary>		
        public TaskAwaiter<TResult> GetAwaiter()
        {
            return OriginalTask.GetAwaiter();
        }

        #endregion
    }

    internal abstract class AbstractAsyncResult : AbstractAsyncResultBase<Task>, IAwaitableAsyncResult 
    {
        protected AbstractAsyncResult(AsyncCallback asyncCallback, object state, bool forcePrimaryThread) : base(asyncCallback, state, forcePrimaryThread)
        {
        }

        protected void RegisterOriginalTask(Task originalTask)
        {
            Trace.Assert(OriginalTask == null);
            Trace.Assert(originalTask != null);

            OriginalTask = originalTask;
            if (AsyncCallback != null)
            {
                AsyncHelper.ContinueWith(OriginalTask, ContinuationAction, ForcePrimaryThread);
            }
        }

        #region IAwaitableAsyncResult implementation

        /// <summary>
        /// Returns an awaiter for this instance. This allows you to use an asynchronous result as an argument to the C# 5 await keyword.
        /// </summary>		
        public TaskAwaiter GetAwaiter()
        {
            return OriginalTask.GetAwaiter();
        }

        #endregion
    }

    /// <summary>
    /// Simple implementation of <see cref="IAsyncResult"/>. Nothing too spectacular.
    /// </summary>
    internal class SimpleAsyncResult<TResult>: AbstractAsyncResult<TResult>
    {
        /// <summary>
        /// The explicit check throws ArgumentNullException before RegisterOriginalTask runs, so a
        /// null task is reported as an argument error rather than as a failed assertion.
        /// </summary>
        public SimpleAsyncResult(Task<TResult> originalTask, AsyncCallback asyncCallback, object state, bool forcePrimaryThread): base(asyncCallback, state, forcePrimaryThread)
        {
            if (originalTask == null)
            {
                throw new ArgumentNullException(nameof(originalTask));
            }

            RegisterOriginalTask(originalTask);
        }
    }

    internal class SimpleAsyncResult: AbstractAsyncResult
    {
        public SimpleAsyncResult(Task originalTask, AsyncCallback asyncCallback, object state, bool forcePrimaryThread): base(asyncCallback, state, forcePrimaryThread)
        {
            if (originalTask == null)
            {
                throw new ArgumentNullException(nameof(originalTask));
            }

            RegisterOriginalTask(originalTask);
        }
    }

    /// <summary>
    /// IAsyncResult for work that needs no task; IsCompleted stays false until SetCompleted is
    /// called.
    /// </summary>
    internal class CompletedAsyncResult : IAsyncResult
    {
        public object AsyncState { get; }
        /// <summary>
        /// Borrows the handle of the shared, already completed Task.CompletedTask, so a wait on it
        /// returns at once.
        /// </summary>
        public System.Threading.WaitHandle AsyncWaitHandle => ((IAsyncResult)Task.CompletedTask).AsyncWaitHandle;
        public bool CompletedSynchronously => IsCompleted;
        public bool IsCompleted { get; private set; }

        public CompletedAsyncResult(object asyncState)
        {
            AsyncState = asyncState;
        }

        /// <summary>
        /// The flag is set before the callback runs, so the callback sees IsCompleted and
        /// CompletedSynchronously as true; a null callback throws NullReferenceException after the
        /// flag is already set.
        /// </summary>
        internal void SetCompleted(AsyncCallback callback)
        {
            IsCompleted = true;
            callback(this);
        }
    }
}
