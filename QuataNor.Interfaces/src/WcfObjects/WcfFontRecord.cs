namespace QuataNor.Interfaces.WcfObjects
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// One font the agent has installed.
    /// </summary>
    [DataContract]
    public class WcfFontRecord
    {
        [DataMember]
        public string FontName { get; set; }

        [DataMember]
        public string FontInstallName { get; set; }

        /// <summary>
        /// Full path of the installed font file.
        /// </summary>
        [DataMember]
        public string FontFileName { get; set; }

        [DataMember]
        public bool IsTrial { get; set; }

        /// <summary>
        /// UTC; null when the font does not expire.
        /// </summary>
        [DataMember]
        public DateTime? ExpiresTime { get; set; }
    }
}
