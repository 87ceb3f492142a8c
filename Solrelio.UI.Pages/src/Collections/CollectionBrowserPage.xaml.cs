/*
 * A WPF user control that answers the "grid.updateLayout" control message by forcing the font
 * families grid to measure, redraw and lay out again on the dispatcher thread.
 */
using System.Windows;
using System.Windows.Controls;
using Belvodex.MVVM.Core;
using Solrelio.UI.Components.Controls.ListViews;

namespace Solrelio.UI.Pages.Collections
{
    public partial class CollectionBrowserPage : UserControl, IMvvmControlMessageAware
    {
        public CollectionBrowserPage()
        {
            InitializeComponent();
        }

        public bool HandleControlMessage(string message, object parameter = null)
        {
            switch (message)
            {
                case "grid.updateLayout":
                    // Invoke runs synchronously, so the grid layout is up to date when this
                    // returns true.
                    this.Dispatcher.Invoke(() =>
                    {
                        // Invalidating first makes the UpdateLayout below redo the grid's layout
                        // instead of skipping it as already valid.
                        this.FontFamiliesGrid.InvalidateMeasure();
                        this.FontFamiliesGrid.InvalidateVisual();
                        this.FontFamiliesGrid.UpdateLayout();
                    });
                    return true;
            }

            // Any message other than the one above falls through to false.
            return false;
        }
    }
}
