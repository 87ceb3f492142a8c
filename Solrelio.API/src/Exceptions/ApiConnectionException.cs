/*
 * Signals a connection failure to the API; because it derives from ApiClientException, a handler
 * for that base type also catches it.
 */
using System;

namespace Solrelio.API.Exceptions
{
    public class ApiConnectionException : ApiClientException
    {
        public ApiConnectionException() { }
        public ApiConnectionException(string message) : base(message) { }
        public ApiConnectionException(string message, Exception innerException) : base(message, innerException) { }
    }
}
