/*
 * Signals an access token failure; because it derives from ApiClientException, a handler for that
 * base type also catches it.
 */
using System;

namespace Solrelio.API.Exceptions
{
    public class ApiAccessTokenException : ApiClientException
    {
        public ApiAccessTokenException() { }
        public ApiAccessTokenException(string message) : base(message) { }
        public ApiAccessTokenException(string message, Exception innerException) : base(message, innerException) { }
    }
}
