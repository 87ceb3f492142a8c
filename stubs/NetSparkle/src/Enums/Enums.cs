// Stand-in for NetSparkle's enums, written from the callers (004 NetSparkleUpdateService) and the stand-in's own UI factory.
namespace NetSparkle.Enums
{
    /// <summary>
    /// How downloaded update files are checked.
    /// </summary>
    public enum SecurityMode
    {
        /// <summary>Files must be signature-checked; this stand-in has no signature check, so it accepts no file.</summary>
        Strict,

        /// <summary>Files are accepted without a signature check.</summary>
        Unsafe
    }

    /// <summary>
    /// The user's answer to an available update.
    /// </summary>
    public enum UpdateAvailableResult
    {
        /// <summary>Download and install it now.</summary>
        InstallUpdate,

        /// <summary>Do not offer this version again.</summary>
        SkipUpdate,

        /// <summary>Ask again at the next check.</summary>
        RemindMeLater
    }
}
