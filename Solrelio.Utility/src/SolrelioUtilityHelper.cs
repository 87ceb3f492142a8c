/*
 * Starts a helper executable from the application's base directory and passes it a target program
 * through a quoted --start argument, returning success as a bool instead of throwing.
 */
namespace Solrelio.Utility
{
    public static class SolrelioUtilityHelper
    {
        public static bool StartUtilProcess()
        {
            // The helper is told to start itself.
            return StartProcess(GetUtilityExecutable());
        }

        public static bool StartProcess(string processExecutable)
        {
            string utilExe = GetUtilityExecutable();
            // Literal quotes keep a path with spaces as one argument.
            string args =  "--start \"" + QuoteArgument(processExecutable) + "\"";

            try
            {
                return System.Diagnostics.Process.Start(utilExe, args) != null;
            }
            catch (System.Exception)
            {
                // Any launch failure yields false.
                return false;
            }
        }

        public static string GetUtilityExecutable()
        {
            string utilityExe = "fsutil.exe";
            return System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, utilityExe);
        }

        private static string QuoteArgument(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            // Backslashes before a quote are doubled and the quote is escaped, so a\"b becomes
            // a\\\"b.
            string escaped = System.Text.RegularExpressions.Regex.Replace(value, "(\\\\*)\"", "$1$1\\\"");
            // Trailing backslashes are doubled so they don't escape the closing quote added by the
            // caller.
            return System.Text.RegularExpressions.Regex.Replace(escaped, "(\\\\+)$", "$1$1");
        }
    }
}
