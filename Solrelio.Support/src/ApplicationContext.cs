using System;
using System.IO;
using System.Linq;
using SimpleInjector;

namespace Solrelio.Support
{
    /// <summary>
    /// The Solrelio program's context: its folders under %LOCALAPPDATA%\Solrelio and the solrelio: URI it was started with.
    /// </summary>
    public class ApplicationContext : ApplicationContextBase
    {
        private static readonly string DataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Solrelio");

        /// <summary>
        /// Creates the data folder and sets <see cref="SharedContext" /> to this instance.
        /// </summary>
        public ApplicationContext(Container container)
            : base(container)
        {
            Directory.CreateDirectory(DataFolder);
            SolrelioProtocolURI = Environment.GetCommandLineArgs().FirstOrDefault(arg => arg.StartsWith("solrelio:", StringComparison.OrdinalIgnoreCase));
            SharedContext = this;
        }

        /// <summary>
        /// The last context created; null before that.
        /// </summary>
        public static ApplicationContext SharedContext { get; private set; }

        public string FileCacheRootFolder => Path.Combine(DataFolder, "Cache");

        public string DatabaseFilePath => Path.Combine(DataFolder, "Solrelio.db");

        public string WebViewTempFolder => Path.Combine(DataFolder, "WebView");

        /// <summary>
        /// The solrelio: URI from the command line, until the program handles it and sets it to null.
        /// </summary>
        public string SolrelioProtocolURI { get; set; }
    }
}
