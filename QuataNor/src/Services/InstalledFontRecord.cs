using ServiceStack.DataAnnotations;

namespace QuataNor.Services
{
    /// <summary>
    /// A font the agent has installed for the user, one row per font ID.
    /// </summary>
    [Alias("InstalledFonts")]
    public class InstalledFontRecord
    {
        /// <summary>
        /// The font's ID (SynchronizationItemDataObject.Id).
        /// </summary>
        public string Id { get; set; }

        public string FontName { get; set; }

        public string FontInstallName { get; set; }

        /// <summary>
        /// Full path of the installed font file.
        /// </summary>
        public string FontFileName { get; set; }

        public string Checksum { get; set; }

        public bool IsTrial { get; set; }

        /// <summary>
        /// Unix seconds; 0 when the font does not expire.
        /// </summary>
        public long ExpiresTimestamp { get; set; }
    }
}
