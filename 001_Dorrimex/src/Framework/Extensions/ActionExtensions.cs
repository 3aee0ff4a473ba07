/*
 * Runs an action on the thread pool and invokes a callback through the caller's synchronization
 * context if the action has not finished when the timeout elapses. The action keeps running either
 * way and is never cancelled.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Dorrimex.Framework.Extensions
{
    public static class ActionExtensions
    {
        #region Public Methods

        public static Task RunAsync(this Action action, TimeSpan timeout, Action timeoutCallback)
        {
            if (timeoutCallback == null)
            {
                throw new ArgumentNullException(nameof(timeoutCallback));
            }

            // Is this called from main thread?
            if (SynchronizationContext.Current == null)
            {
                // FromCurrentSynchronizationContext throws when no context is current, so a plain
                // one is installed on the calling thread, where it stays. That plain context posts
                // the callback to the thread pool.
                SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            }

            var taskScheduler = TaskScheduler.FromCurrentSynchronizationContext();
            var mre = new ManualResetEventSlim();

            Task.Delay(timeout).ContinueWith((t) =>
            {
                // With a 2 s timeout and an action taking 3 s, the flag is still unset at 2 s, so
                // the callback runs and the returned task finishes near 3 s. If the action throws,
                // the flag is never set and the callback runs too.
                if (mre.IsSet)
                    return;

                timeoutCallback();
            }, taskScheduler);

            return Task.Run(() =>
            {
                action();
                mre.Set();
            });
        }

        #endregion Public Methods
    }
}
