using System;
using System.Reflection;
using System.Windows.Input;
using Belvodex.MVVM.Core;
using Belvodex.MVVM.Wpf;
using Solrelio.Services.SoftwareUpdate;
using Belvodex.Gettext.Utilities;
using SimpleInjector;

namespace Solrelio.Dialogs
{
    [WpfView(typeof (AboutDialog))]
    public sealed class AboutDialogViewModel : MvvmViewModelBase, IMvvmDialogViewModel
    {
        private readonly NetSparkleUpdateService _sparkleUpdateService;

        public AboutDialogViewModel(NetSparkleUpdateService sparkleUpdateService)
        {
            _sparkleUpdateService = sparkleUpdateService;
        }

        /// <summary>
        ///     Gets the displayed application name
        /// </summary>
        public string ApplicationName => Translator.Translate("Solrelio");

        /// <summary>
        ///     Gets the about dialog window title
        /// </summary>
        public string WindowTitle => Translator.TranslateFormat("About {0}", ApplicationName);

        /// <summary>
        ///     Gets the version info
        /// </summary>
        public string VersionInfo
        {
            get
            {
                var version = Assembly.GetEntryAssembly().GetName().Version.ToString(4);
                var tokens = version.Split('.');
                var versionString = $"{tokens[0]}.{tokens[1]}.{tokens[2]} (build: {tokens[3]})";

                return $"Version: {versionString}";
            }
        }

        /// <summary>
        ///     Gets the copyright info
        /// </summary>
        public string CopyrightInfo
        {
            get
            {
                // The range form is used only once the current year is past the first year, so the
                // line never shows a range that ends where it starts.
                var currentYear = DateTime.Now.Year;

                if (currentYear <= 2015)
                {
                    return "©2015 Solrelio BV — All rights reserved";
                }

                return $"©2015-{currentYear} Solrelio BV — All rights reserved";
            }
        }

        /// <summary>
        ///     Gets the dialog result
        /// </summary>
        public MvvmDialogResult DialogResult { get; } = MvvmDialogResult.None;

        public string BuildTimestampString
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        ///     Gets the check for updates command
        /// </summary>
        public ICommand CheckForUpdatesCommand
        {
            get { return new DelegatingCommand(CheckForUpdatesCommand_ExecuteAction); }
        }

        /// <summary>
        /// ConfigureAwait(true) keeps the continuation on the captured UI context once the update
        /// check finishes.
        /// </summary>
        private async void CheckForUpdatesCommand_ExecuteAction()
        {
            await _sparkleUpdateService.CheckForUpdatesAsync(true).ConfigureAwait(true);
        }
    }
}
