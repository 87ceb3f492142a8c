namespace Belvodex.Caching
{
    using System;

    /// <summary>
    /// Represents an error, which occurs if an error occurs within the cache services facilities.
    /// </summary>
    /// <seealso cref="System.Exception" />
    public class CacheServiceException : Exception
    {
        /// <summary>
        /// Raised for registry misses and duplicates, refused compute-once calls and failed inserts
        /// of computed values.
        /// </summary>
        public CacheServiceException(string message) : base(message)
        {
        }

        public CacheServiceException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
