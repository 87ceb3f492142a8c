// Stand-in for NetSparkle's Sparkle, written from the callers (004 NetSparkleUpdateService): reads the appcast (RSS items
// with sparkle:version enclosures), compares the newest item with the running version, raises UpdateDetected and drives
// the IUIFactory (ask, download with progress, run the installer and relaunch).
namespace NetSparkle
{
    using System;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Reflection;
    using System.Text;
    using System.Threading.Tasks;
    using System.Xml.Linq;

    using NetSparkle.Enums;
    using NetSparkle.Interfaces;

    /// <summary>Handles <see cref="Sparkle.UpdateDetected"/>.</summary>
    public delegate void UpdateDetected(object sender, UpdateDetectedEventArgs e);

    /// <summary>Handles <see cref="Sparkle.RemindMeLaterSelected"/>.</summary>
    public delegate void RemindMeLaterSelected(AppCastItem item);

    /// <summary>
    /// Arguments of <see cref="Sparkle.UpdateDetected"/>.
    /// </summary>
    public class UpdateDetectedEventArgs : EventArgs
    {
        public UpdateDetectedEventArgs(AppCastItem latestVersion)
        {
            this.LatestVersion = latestVersion;
        }

        /// <summary>The newest update found.</summary>
        public AppCastItem LatestVersion { get; }
    }

    /// <summary>
    /// Checks an appcast for a newer version of the running application and offers to install it.
    /// UI calls run on the synchronization context of the caller that started the check or loop.
    /// </summary>
    public class Sparkle
    {
        private static readonly XNamespace SparkleNamespace = "http://www.andymatuschak.org/xml-namespaces/sparkle";
        private static readonly TimeSpan CheckFrequency = TimeSpan.FromHours(24);

        private readonly string _appcastUrl;
        private readonly Icon _applicationIcon;
        private readonly SecurityMode _securityMode;
        private bool _isLoopStarted;
        private DateTime _lastCheckUtc = DateTime.MinValue;
        private string _skippedVersion;

        public Sparkle(string appcastUrl, Icon applicationIcon, SecurityMode securityMode)
        {
            this._appcastUrl = appcastUrl;
            this._applicationIcon = applicationIcon;
            this._securityMode = securityMode;
        }

        /// <summary>The user interface shown by checks and installs.</summary>
        public IUIFactory UIFactory { get; set; } = new DefaultUIFactory();

        /// <summary>Raised when the appcast offers a version newer than the running one.</summary>
        public event UpdateDetected UpdateDetected;

        /// <summary>Raised when the user postpones an update.</summary>
        public event RemindMeLaterSelected RemindMeLaterSelected;

        /// <summary>
        /// Starts checking quietly every 24 hours (once per instance; later calls do nothing). The first check runs now when
        /// <paramref name="doInitialCheck"/>, and then only if no check ran in the last 24 hours unless <paramref name="forceInitialCheck"/>.
        /// </summary>
        public void StartLoop(bool doInitialCheck, bool forceInitialCheck)
        {
            if (this._isLoopStarted)
            {
                return;
            }

            this._isLoopStarted = true;
            this.RunLoop(doInitialCheck && (forceInitialCheck || DateTime.UtcNow - this._lastCheckUtc >= CheckFrequency));
        }

        /// <summary>Checks and tells the user every outcome; returns the newer item offered, or null.</summary>
        public Task<AppCastItem> CheckForUpdatesAtUserRequest() => this.CheckForUpdates(true);

        /// <summary>Checks and shows UI only when an update is offered; returns the newer item offered, or null.</summary>
        public Task<AppCastItem> CheckForUpdatesQuietly() => this.CheckForUpdates(false);

        private async void RunLoop(bool checkNow)
        {
            while (true)
            {
                if (checkNow)
                {
                    await this.CheckForUpdatesQuietly();
                }

                checkNow = true;
                await Task.Delay(CheckFrequency);
            }
        }

        private async Task<AppCastItem> CheckForUpdates(bool atUserRequest)
        {
            this._lastCheckUtc = DateTime.UtcNow;
            AppCastItem latest;
            try
            {
                latest = await this.ReadNewestItemAsync();
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("Appcast {0} not read: {1}", this._appcastUrl, ex.Message);
                if (atUserRequest)
                {
                    this.UIFactory.ShowCannotDownloadAppcast(this._appcastUrl, this._applicationIcon);
                }

                return null;
            }

            Version running = Normalize(Assembly.GetEntryAssembly()?.GetName().Version ?? new Version(0, 0));
            if (latest == null || ParseVersion(latest.Version) <= running)
            {
                if (atUserRequest)
                {
                    this.UIFactory.ShowVersionIsUpToDate(this._applicationIcon);
                }

                return null;
            }

            if (latest.Version == this._skippedVersion && !latest.IsCriticalUpdate)
            {
                if (atUserRequest)
                {
                    this.UIFactory.ShowVersionIsSkippedByUserRequest(this._applicationIcon);
                }

                return null;
            }

            this.UpdateDetected?.Invoke(this, new UpdateDetectedEventArgs(latest));
            switch (this.UIFactory.ShowUpdateAvailable(latest, this._applicationIcon))
            {
                case UpdateAvailableResult.InstallUpdate:
                    this.DownloadAndInstall(latest);
                    break;
                case UpdateAvailableResult.SkipUpdate:
                    this._skippedVersion = latest.Version;
                    break;
                default:
                    this.RemindMeLaterSelected?.Invoke(latest);
                    break;
            }

            return latest;
        }

        private async Task<AppCastItem> ReadNewestItemAsync()
        {
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                XDocument appcast = XDocument.Parse(await client.DownloadStringTaskAsync(this._appcastUrl));
                string appName = Assembly.GetEntryAssembly()?.GetName().Name;
                return appcast.Descendants("item")
                    .Select(item => new { item, enclosure = item.Element("enclosure") })
                    .Select(x => new AppCastItem
                    {
                        AppName = appName,
                        Version = (string)x.enclosure?.Attribute(SparkleNamespace + "version") ?? (string)x.item.Element(SparkleNamespace + "version"),
                        DownloadLink = (string)x.enclosure?.Attribute("url"),
                        IsCriticalUpdate = string.Equals((string)x.enclosure?.Attribute(SparkleNamespace + "criticalUpdate"), "true", StringComparison.OrdinalIgnoreCase)
                            || x.item.Element(SparkleNamespace + "criticalUpdate") != null
                    })
                    .Where(i => ParseVersion(i.Version) != null && Uri.IsWellFormedUriString(i.DownloadLink, UriKind.Absolute))
                    .OrderByDescending(i => ParseVersion(i.Version))
                    .FirstOrDefault();
            }
        }

        private void DownloadAndInstall(AppCastItem item)
        {
            string fileName = Path.Combine(Path.GetTempPath(), Path.GetFileName(new Uri(item.DownloadLink).LocalPath));
            bool isValid = false;
            IDownloadProgress progress = this.UIFactory.CreateProgressWindow(item, this._applicationIcon);
            var client = new WebClient();
            client.DownloadProgressChanged += progress.OnDownloadProgressChanged;
            client.DownloadFileCompleted += (sender, e) =>
            {
                client.Dispose();
                if (e.Cancelled || e.Error != null)
                {
                    File.Delete(fileName);
                }

                if (e.Cancelled)
                {
                    return;
                }

                if (e.Error != null)
                {
                    if (!progress.DisplayErrorMessage(e.Error.Message))
                    {
                        this.UIFactory.ShowDownloadErrorMessage(e.Error.Message, this._appcastUrl, this._applicationIcon);
                    }

                    progress.ForceClose();
                    return;
                }

                isValid = this._securityMode == SecurityMode.Unsafe && new FileInfo(fileName).Length > 0;
                progress.FinishedDownloadingFile(isValid);
            };
            progress.InstallAndRelaunch += (sender, e) =>
            {
                if (isValid)
                {
                    this.RunInstallerAndExit(fileName);
                }
            };
            progress.SetDownloadAndInstallButtonEnabled(false);
            client.DownloadFileAsync(new Uri(item.DownloadLink), fileName);
            if (!progress.ShowDialog())
            {
                client.CancelAsync();
            }
        }

        private void RunInstallerAndExit(string fileName)
        {
            string extension = Path.GetExtension(fileName).ToLowerInvariant();
            string command = extension == ".exe" ? $"\"{fileName}\"" : extension == ".msi" ? $"msiexec /i \"{fileName}\"" : null;
            if (command == null)
            {
                this.UIFactory.ShowUnknownInstallerFormatMessage(fileName, this._applicationIcon);
                return;
            }

            // The script waits for this process to end, runs the installer, then starts the application again.
            Process current = Process.GetCurrentProcess();
            string script = Path.Combine(Path.GetTempPath(), "NetSparkleInstall.cmd");
            File.WriteAllText(script, string.Join("\r\n",
                "@echo off",
                ":wait",
                $"tasklist /fi \"PID eq {current.Id}\" | find \"{current.Id}\" >nul && (timeout /t 1 /nobreak >nul & goto wait)",
                $"start \"\" /wait {command}",
                $"start \"\" \"{current.MainModule.FileName}\""));
            Process.Start(new ProcessStartInfo("cmd.exe", $"/c \"\"{script}\"\"") { CreateNoWindow = true, UseShellExecute = false });
            Environment.Exit(0);
        }

        private static Version ParseVersion(string text) => Version.TryParse(text, out Version version) ? Normalize(version) : null;

        private static Version Normalize(Version version)
            => new Version(version.Major, version.Minor, Math.Max(version.Build, 0), Math.Max(version.Revision, 0));
    }
}
