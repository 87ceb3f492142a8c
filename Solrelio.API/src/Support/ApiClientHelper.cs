/*
 * Supplies the identifying header values sent with every request. UserAgent and the MAC address
 * are computed once, on first use, through Lazy. The build number and the application identifier
 * are read again on each access, the identifier from a Formo configuration object.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;

namespace Solrelio.API.Support
{
    internal class ApiClientHelper
    {
        internal static string UserAgent => LazyUserAgent.Value;

        internal static string ApplicationIdentifier
        {
            get { return Configuration.ApplicationIdentifier; }
        }

        internal static string CurrentMacAddress => LazyCurrentMacAddress.Value;

        internal static int AssemblyBuildNumber => Assembly.GetEntryAssembly().GetName().Version.Revision;

        private static readonly dynamic Configuration = new Formo.Configuration();

        /// <summary>
        /// Takes the first interface reporting Up, in the order the system lists them; the result
        /// is null if none is up.
        /// </summary>
        private static readonly Lazy<string> LazyCurrentMacAddress = new Lazy<string>(() => (from nic in NetworkInterface.GetAllNetworkInterfaces() where nic.OperationalStatus == OperationalStatus.Up select nic.GetPhysicalAddress().ToString()).FirstOrDefault());

        private static readonly Lazy<string> LazyUserAgent = new Lazy<string>(() =>
        {
            var entryAssembly = Assembly.GetEntryAssembly();

            var productName  = (entryAssembly.GetCustomAttributes(typeof(AssemblyTitleAttribute)).SingleOrDefault() as AssemblyTitleAttribute)?.Title;
            var productVersion = entryAssembly.GetName().Version.ToString(4);
            var osVersion      = Environment.OSVersion.ToString();
            var osArchitecture = Environment.Is64BitOperatingSystem ? "x64" : "x32";

            return productName + @"/" + productVersion + @" (" + osVersion + "; " + osArchitecture + ")";
        });
    }
}
