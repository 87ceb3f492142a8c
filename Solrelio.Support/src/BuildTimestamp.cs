using System;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Solrelio.Support
{
    /// <summary>
    /// Expiry of this build: a build is valid for <see cref="VALIDITY_DAYS" /> days after the time it was built,
    /// which MSBuild writes into this assembly as the "BuildTimestamp" metadata attribute.
    /// </summary>
    public static class BuildTimestamp
    {
        /// <summary>
        /// Validity window of a build: one year.
        /// </summary>
        private const int VALIDITY_DAYS = 365;

        /// <summary>
        /// True once the validity window has passed, or when the build time cannot be read.
        /// </summary>
        public static bool IsBuildExpired
        {
            get
            {
                string value = typeof(BuildTimestamp).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>()
                    .FirstOrDefault(a => a.Key == "BuildTimestamp")?.Value;
                return !DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out DateTime buildTime)
                       || DateTime.UtcNow > buildTime.ToUniversalTime().AddDays(VALIDITY_DAYS);
            }
        }
    }
}
