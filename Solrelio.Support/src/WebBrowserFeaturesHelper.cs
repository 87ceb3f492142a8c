using System;
using Microsoft.Win32;

namespace Solrelio.Support
{
    /// <summary>
    /// Per-user Internet Explorer feature switches for the WebBrowser control of an application (Windows only).
    /// </summary>
    public static class WebBrowserFeaturesHelper
    {
        private const string FEATURE_CONTROL_KEY = @"Software\Microsoft\Internet Explorer\Main\FeatureControl\";

        /// <summary>
        /// Makes the WebBrowser control render as Internet Explorer 11 (FEATURE_BROWSER_EMULATION = 11001).
        /// </summary>
        public static void FixBrowserVersion(string applicationName)
        {
            SetFeature("FEATURE_BROWSER_EMULATION", applicationName, 11001);
        }

        /// <summary>
        /// Turns high-DPI scaling of the WebBrowser control on or off (FEATURE_96DPI_PIXEL).
        /// </summary>
        public static void SetHighDPIBrowserSupport(bool enabled, string applicationName)
        {
            SetFeature("FEATURE_96DPI_PIXEL", applicationName, enabled ? 1 : 0);
        }

        private static void SetFeature(string feature, string applicationName, int value)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return;
            }

            using (RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(FEATURE_CONTROL_KEY + feature))
            {
                key?.SetValue(applicationName + ".exe", value, RegistryValueKind.DWord);
            }
        }
    }
}
