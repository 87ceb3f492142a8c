using System;

namespace Solrelio.API.Support
{
    /// <summary>
    /// Applies a handler to exceptions of one type inside an AggregateException.
    /// </summary>
    public static class AggregateExceptionExtensions
    {
        /// <summary>
        ///     Invokes handlerAction on specific inner exception (with specified type) inside aggregate exception.
        /// </summary>
        /// <typeparam name="T">Type of target exception. Exception must be derived from Exception type.</typeparam>
        /// <param name="aggregateException">Aggregate Exception instance.</param>
        /// <param name="handlerAction">Action to perform for each Inner Exception of type T contained.</param>
        /// <returns>Boolean value indicating if there are any inner exceptions that have not been handled.</returns>
        public static bool HandleException<T>(this AggregateException aggregateException, Action<T> handlerAction) where T : Exception
        {
            var hasUnhandledExceptions = false;
            // Only direct inner exceptions are checked; nested aggregates count as unhandled
            // unless T matches them.
            foreach (var innerException in aggregateException.InnerExceptions)
            {
                if (innerException is T)
                {
                    handlerAction(innerException as T);
                }
                else
                {
                    hasUnhandledExceptions = true;
                }
            }

            // An empty aggregate returns false.
            return hasUnhandledExceptions;
        }
    }
}
