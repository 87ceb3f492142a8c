using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace QuataNor.UserInterface
{
    /// <summary>
    /// The agent's tray icon: double-click and the context menu's Exit are passed on as events.
    /// </summary>
    public sealed class QuataNorNotifyIcon
    {
        private readonly NotifyIcon _notifyIcon = new NotifyIcon { Text = "QuataNor" };
        private Assembly _resourceAssembly;

        public event EventHandler ExitClick;

        public event EventHandler DoubleClick;

        /// <summary>
        /// Builds the context menu and takes the assembly whose embedded resources hold the icons.
        /// </summary>
        public void Initialize(Assembly resourceAssembly)
        {
            _resourceAssembly = resourceAssembly;
            var contextMenu = new ContextMenuStrip();
            contextMenu.Items.Add("Exit", null, (sender, e) => ExitClick?.Invoke(this, e));
            _notifyIcon.ContextMenuStrip = contextMenu;
            _notifyIcon.DoubleClick += (sender, e) => DoubleClick?.Invoke(this, e);
        }

        public void SetIcon(string manifestResourceName)
        {
            using (var stream = _resourceAssembly.GetManifestResourceStream(manifestResourceName))
            {
                _notifyIcon.Icon = new Icon(stream ?? throw new ArgumentException("No such resource: " + manifestResourceName, nameof(manifestResourceName)));
            }
        }

        public void Show() => _notifyIcon.Visible = true;

        public void Hide() => _notifyIcon.Visible = false;
    }
}
