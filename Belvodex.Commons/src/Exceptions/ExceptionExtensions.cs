using System;
using System.Linq;

namespace Belvodex.Commons.Exceptions
{
    /// <summary>
    /// Extension methods for exceptions.
    /// </summary>
    public static class ExceptionExtensions
    {
        /// <summary>
        /// Returns the first <see cref="IUserPresentableException" /> found in <paramref name="exception" /> or among
        /// its inner exceptions (an AggregateException's included), otherwise <paramref name="exception" /> itself.
        /// </summary>
        public static Exception UnwrapUserPresentableException(this Exception exception)
        {
            return FindUserPresentableException(exception) ?? exception;
        }

        private static Exception FindUserPresentableException(Exception exception)
        {
            if (exception == null || exception is IUserPresentableException)
            {
                return exception;
            }

            if (exception is AggregateException aggregate)
            {
                return aggregate.InnerExceptions.Select(FindUserPresentableException).FirstOrDefault(e => e != null);
            }

            return FindUserPresentableException(exception.InnerException);
        }
    }
}
