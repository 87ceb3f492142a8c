using System;
using System.IO;
using SimpleInjector;
using Solrelio.Support;

namespace QuataNor
{
    /// <summary>
    /// The agent's context: the API host from its App.config (see <see cref="ApplicationContextBase" />), and its
    /// database and font folder under %LOCALAPPDATA%\QuataNor.
    /// </summary>
    public class AgentServiceContext : ApplicationContextBase
    {
        private static readonly string DefaultDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "QuataNor");

        private readonly string _dataFolder;

        /// <summary>
        /// Creates the data and font folders.
        /// </summary>
        /// <param name="dataFolder">The folder for the database and fonts; null is %LOCALAPPDATA%\QuataNor.</param>
        public AgentServiceContext(Container container, string dataFolder = null)
            : base(container)
        {
            _dataFolder = dataFolder ?? DefaultDataFolder;
            Directory.CreateDirectory(FontsFolder);
        }

        public string DatabaseFilePath => Path.Combine(_dataFolder, "QuataNor.db");

        /// <summary>
        /// Where the agent keeps the font files it downloads.
        /// </summary>
        public string FontsFolder => Path.Combine(_dataFolder, "Fonts");
    }
}
