using System;
using System.Reflection;
using Microsoft.Win32;

namespace Solrelio.Support.Registry
{
    /// <summary>
    /// Registers the "solrelio:" URL scheme for the current user (Windows only).
    /// </summary>
    public static class SolrelioProtocolRegistryHelper
    {
        /// <summary>
        /// Points HKCU\Software\Classes\solrelio at the running executable, which receives the URI as its argument.
        /// </summary>
        public static void RegisterSolrelioProtocol()
        {
            string executable = Assembly.GetEntryAssembly()?.Location;
            if (Environment.OSVersion.Platform != PlatformID.Win32NT || string.IsNullOrEmpty(executable))
            {
                return;
            }

            using (RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\Classes\solrelio"))
            {
                key.SetValue(string.Empty, "URL:Solrelio Protocol");
                key.SetValue("URL Protocol", string.Empty);
                using (RegistryKey command = key.CreateSubKey(@"shell\open\command"))
                {
                    command.SetValue(string.Empty, $"\"{executable}\" \"%1\"");
                }
            }
        }
    }
}
