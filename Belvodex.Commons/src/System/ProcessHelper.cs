using System;
using System.Diagnostics;
using System.IO;

namespace Belvodex.Commons.System
{
    /// <summary>
    /// Helpers for starting processes.
    /// </summary>
    public static class ProcessHelper
    {
        /// <summary>
        /// Starts <paramref name="executable" /> from the application's base directory.
        /// </summary>
        public static Process StartInAppPath(string executable)
        {
            return Process.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, executable));
        }
    }
}
