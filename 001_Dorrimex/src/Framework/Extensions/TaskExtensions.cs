/*
 * Lets a task run without the caller awaiting it and swallows only those exceptions whose exact
 * type is listed.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Dorrimex.Framework.Extensions
{
    public static class TaskExtensions
    {
        #region Public Methods

        public static async void Forget(this Task task, params Type[] acceptableExceptions)
        {
            try
            {
                await task.ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                // The match is by exact type, so listing OperationCanceledException does not cover
                // TaskCanceledException. Other exceptions are rethrown from this async void method
                // onto the context current at call time, or onto the thread pool if there is none.
                if (!acceptableExceptions.Contains(exception.GetType()))
                {
                    throw;
                }
            }
        }

        #endregion Public Methods
    }
}
