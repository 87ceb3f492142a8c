/*
 * Exception type the data services throw for initialization, finalization and database version
 * errors, with the standard three constructors.
 */
using System;

namespace Solrelio.Data.Services
{
    public class DataServiceException : Exception
    {
        public DataServiceException()
        { }

        public DataServiceException(string message)
            : base(message)
        { }

        public DataServiceException(string message, Exception innerException)
            : base(message, innerException)
        { }
    }
}
