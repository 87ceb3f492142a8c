/*
 * Base exception for API client errors; ApiAccessTokenException and ApiConnectionException derive
 * from it, so one catch covers all three.
 */
using System;

namespace Solrelio.API.Exceptions
{
    public class ApiClientException : Exception
    {
        public ApiClientException() { }
        public ApiClientException(string message) : base(message) { }
        public ApiClientException(string message, Exception innerException) : base(message, innerException) { }
    }
}
