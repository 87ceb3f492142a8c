namespace QuataNor.Interfaces
{
    using System;

    /// <summary>
    /// A failure talking to or inside the QuataNor agent.
    /// </summary>
    public class QuataNorException : Exception
    {
        public QuataNorException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
