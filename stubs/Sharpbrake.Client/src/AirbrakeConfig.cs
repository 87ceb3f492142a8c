// Stand-in for Sharpbrake.Client's AirbrakeConfig, written from the callers (004 AirbrakeService).
namespace Sharpbrake.Client
{
    using System.Collections.Generic;

    /// <summary>
    /// Settings of an <see cref="AirbrakeNotifier"/>: where and as which project notices are sent.
    /// </summary>
    public class AirbrakeConfig
    {
        /// <summary>Project id, part of the notices path.</summary>
        public string ProjectId { get; set; }

        /// <summary>Project key, sent as the <c>key</c> query parameter.</summary>
        public string ProjectKey { get; set; }

        /// <summary>Environment name sent with each notice (e.g. "production").</summary>
        public string Environment { get; set; }

        /// <summary>Version of the reporting application sent with each notice.</summary>
        public string AppVersion { get; set; }

        /// <summary>Airbrake (or compatible) server; https://api.airbrake.io when empty, https:// added when no scheme is given.</summary>
        public string Host { get; set; }

        /// <summary>Environments for which nothing is sent.</summary>
        public IList<string> IgnoreEnvironments { get; set; }
    }
}
