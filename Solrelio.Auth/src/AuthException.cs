/*
 * Exception for authentication failures, built from a message, an inner exception, or an API error
 * data object passed to the base API exception.
 */
using System;
using Solrelio.API;
using Solrelio.API.Common.DataObjects;

namespace Solrelio.Auth
{
    public class AuthException : SolrelioApiException
    {
        public AuthException() : base() { }
        public AuthException(string message) : base(message) { }
        public AuthException(string message, Exception innerException) : base(message, innerException) { }

        public AuthException(ErrorDataObject errorDataObject) : base(errorDataObject) { }
    }
}
