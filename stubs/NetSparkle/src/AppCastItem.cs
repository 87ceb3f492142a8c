// Stand-in for NetSparkle's AppCastItem, written from the callers (004 NetSparkleUpdateService, DownloadProgressDialogViewModel).
namespace NetSparkle
{
    /// <summary>
    /// One update offered by the appcast.
    /// </summary>
    public class AppCastItem
    {
        /// <summary>Name of the application being updated.</summary>
        public string AppName { get; internal set; }

        /// <summary>Version of the update (the enclosure's sparkle:version).</summary>
        public string Version { get; internal set; }

        /// <summary>Whether the update must be installed (sparkle:criticalUpdate).</summary>
        public bool IsCriticalUpdate { get; internal set; }

        /// <summary>URL of the installer (the enclosure's url).</summary>
        internal string DownloadLink { get; set; }
    }
}
