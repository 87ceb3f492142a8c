namespace Solrelio.Support
{
    /// <summary>
    /// Names and keys shared by the Solrelio programs. The Airbrake values are placeholders.
    /// </summary>
    public static class SolrelioConstants
    {
        public const string AIRBRAKE_SERVER_HOST = "https://airbrake.typeshop.example";
        public const string AIRBRAKE_PROJECT_ID = "<AIRBRAKE_PROJECT_ID>";
        public const string AIRBRAKE_PROJECT_KEY = "<AIRBRAKE_PROJECT_KEY>";

        /// <summary>
        /// Mutex that keeps the QuataNor agent to a single instance.
        /// </summary>
        public const string AGENT_MUTEX_NAME = "Local\\Solrelio.QuataNor.Agent";

        /// <summary>
        /// Mutex held by the running fsutil.exe utility.
        /// </summary>
        public const string UTILITY_MUTEX_NAME = "Local\\Solrelio.FsUtil";

        public const string SOLRELIO_EXECUTABLE = "Solrelio.exe";
    }
}
