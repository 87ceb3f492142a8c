// Stand-in for Sharpbrake.Client's notice model, written from the callers (004 AirbrakeService).
namespace Sharpbrake.Client.Model
{
    using System.Collections.Generic;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using Newtonsoft.Json.Serialization;

    /// <summary>
    /// One error report as posted to the Airbrake v3 notices API; filters may change or drop it.
    /// </summary>
    public sealed class Notice
    {
        /// <summary>The exception and its inner exceptions, outermost first.</summary>
        [JsonProperty("errors")]
        public IList<ErrorEntry> Errors { get; set; } = new List<ErrorEntry>();

        /// <summary>Environment, application version and severity of the report.</summary>
        [JsonProperty("context")]
        public Context Context { get; set; } = new Context();
    }

    /// <summary>
    /// One exception of a notice.
    /// </summary>
    public sealed class ErrorEntry
    {
        /// <summary>Full name of the exception type.</summary>
        [JsonProperty("type")]
        public string Type { get; set; }

        /// <summary>Exception message.</summary>
        [JsonProperty("message")]
        public string Message { get; set; }

        /// <summary>Stack frames, innermost call first.</summary>
        [JsonProperty("backtrace")]
        public IList<Frame> Backtrace { get; set; } = new List<Frame>();
    }

    /// <summary>
    /// One stack frame of an error.
    /// </summary>
    public sealed class Frame
    {
        /// <summary>Source file, when debug symbols give one.</summary>
        [JsonProperty("file")]
        public string File { get; set; }

        /// <summary>Source line, 0 when unknown.</summary>
        [JsonProperty("line")]
        public int Line { get; set; }

        /// <summary>Declaring type and method name.</summary>
        [JsonProperty("function")]
        public string Function { get; set; }
    }

    /// <summary>
    /// Context of a notice.
    /// </summary>
    public sealed class Context
    {
        /// <summary>Environment name from the configuration.</summary>
        [JsonProperty("environment")]
        public string Environment { get; set; }

        /// <summary>Application version from the configuration.</summary>
        [JsonProperty("version")]
        public string AppVersion { get; set; }

        /// <summary>Severity given with the notice.</summary>
        [JsonProperty("severity")]
        [JsonConverter(typeof(StringEnumConverter), typeof(CamelCaseNamingStrategy))]
        public Severity Severity { get; set; }
    }

    /// <summary>
    /// Severity of a notice (sent lower-case); the callers use Error only.
    /// </summary>
    public enum Severity
    {
        /// <summary>An error.</summary>
        Error
    }
}
