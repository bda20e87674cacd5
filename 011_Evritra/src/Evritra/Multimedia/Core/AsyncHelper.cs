/*
 * Runs asynchronous delegates to completion from synchronous code. Each delegate starts on the
 * default thread-pool scheduler and the caller blocks on the unwrapped task, so the delegate's
 * awaits do not resume on the blocked caller's context.
 */
using System;
using System.Threading;
using System.Threading.Tasks;


namespace Evritra.Multimedia.Core
{
    public static class AsyncHelper
    {
        private static readonly TaskFactory _myTaskFactory = new
          TaskFactory(CancellationToken.None, TaskCreationOptions.None, TaskContinuationOptions.None, TaskScheduler.Default);

        /// <summary>
        /// GetResult rethrows the task's own exception rather than an AggregateException.
        /// </summary>
        public static TResult RunSync<TResult>(Func<Task<TResult>> func) => _myTaskFactory.StartNew(func).Unwrap().GetAwaiter().GetResult();

        public static void RunSync(Func<Task> func) => _myTaskFactory.StartNew(func).Unwrap().GetAwaiter().GetResult();

    }
}
