using System;

namespace Belvodex.Commons.Exceptions
{
    /// <summary>
    /// An invalid command line argument.
    /// </summary>
    public class CmdLineArgumentException : Exception
    {
        public CmdLineArgumentException(string message)
            : base(message)
        {
        }
    }
}
