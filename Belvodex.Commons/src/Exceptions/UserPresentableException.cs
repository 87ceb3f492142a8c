using System;

namespace Belvodex.Commons.Exceptions
{
    /// <summary>
    /// An exception carrying a title and message for the user.
    /// </summary>
    public class UserPresentableException : Exception, IUserPresentableException
    {
        public UserPresentableException(string title, string message, Exception innerException = null)
            : base(message, innerException)
        {
            Title = title;
        }

        public string Title { get; }
    }
}
