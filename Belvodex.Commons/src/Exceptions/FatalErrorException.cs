using System;

namespace Belvodex.Commons.Exceptions
{
    /// <summary>
    /// A user-presentable error after which the application cannot go on.
    /// </summary>
    public class FatalErrorException : UserPresentableException
    {
        public FatalErrorException(string title, string message, Exception innerException = null)
            : base(title, message, innerException)
        {
        }
    }
}
