/*
 * Turns clicks on its minimize, maximize and close buttons into the routed events MinimizeClick,
 * MaximizeClick and CloseClick, so any ancestor can handle them; each private Click handler raises
 * one event with fresh arguments.
 */
using System.Windows;
using System.Windows.Controls;

namespace Solrelio.UI.Components.Controls
{
    /// <summary>
    /// Interaction logic for WindowButtons.xaml
    /// </summary>
    public partial class WindowButtons : UserControl
    {
        public WindowButtons()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Bubble routing lets a handler on any ancestor element receive these events, not only one
        /// attached to this control.
        /// </summary>
        public static readonly RoutedEvent MinimizeClickEvent =
            EventManager.RegisterRoutedEvent("MinimizeClick",
                RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(WindowButtons));

        public static readonly RoutedEvent MaximizeClickEvent =
            EventManager.RegisterRoutedEvent("MaximizeClick",
                RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(WindowButtons));

        public static readonly RoutedEvent CloseClickEvent =
            EventManager.RegisterRoutedEvent("CloseClick",
                RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(WindowButtons));

        /// <summary>
        /// These event wrappers store handlers through the routed-event system, so the handlers
        /// also see events raised here via RaiseEvent.
        /// </summary>
        public event RoutedEventHandler MinimizeClick
        {
            add => AddHandler(MinimizeClickEvent, value);
            remove => RemoveHandler(MinimizeClickEvent, value);
        }

        public event RoutedEventHandler MaximizeClick
        {
            add => AddHandler(MaximizeClickEvent, value);
            remove => RemoveHandler(MaximizeClickEvent, value);
        }

        public event RoutedEventHandler CloseClick
        {
            add => AddHandler(CloseClickEvent, value);
            remove => RemoveHandler(CloseClickEvent, value);
        }

        /// <summary>
        /// RaiseEvent fills in this control as the source, so handlers see WindowButtons rather
        /// than the inner button.
        /// </summary>
        private void MinimizeButton_Click(object sender, RoutedEventArgs e) =>
            RaiseEvent(new RoutedEventArgs(MinimizeClickEvent));

        private void MaximizeButton_Click(object sender, RoutedEventArgs e) =>
            RaiseEvent(new RoutedEventArgs(MaximizeClickEvent));

        private void CloseButton_Click(object sender, RoutedEventArgs e) =>
            RaiseEvent(new RoutedEventArgs(CloseClickEvent));
    }
}
