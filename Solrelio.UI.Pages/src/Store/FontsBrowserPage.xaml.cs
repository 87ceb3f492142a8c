/*
 * Code-behind for a WPF user control that answers named control messages and reacts to scrolling
 * of its main scroll viewer. A "scroll.top" message scrolls back to the top, and
 * "fontFamiliesGrid.refresh" re-reads the font families grid's items. Any scroll away from the top
 * closes all five filter popup buttons. Scrolling near the bottom asks the data context's view
 * model to load more fonts.
 */
using System.Windows;
using System.Windows.Controls;
using Belvodex.MVVM.Core;
using log4net;

namespace Solrelio.UI.Pages.Store
{
    public partial class FontsBrowserPage : UserControl, IMvvmControlMessageAware
    {
        /// <summary>
        /// Distance from the bottom of the scrollable range, in the scroll viewer's offset units,
        /// within which more fonts are requested.
        /// </summary>
        private const double AUTO_LOAD_THRESHOLD = 320;

        public FontsBrowserPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns true only for "scroll.top"; the grid refresh and unknown messages both fall
        /// through to false.
        /// </summary>
        public bool HandleControlMessage(string message, object parameter = null)
        {
            switch (message)
            {
                case "scroll.top":
                    PART_MainScrollViewer.ScrollToTop();
                    return true;
                case "fontFamiliesGrid.refresh":
                    PART_FontFamiliesGrid.Items.Refresh();
                    break;
            }
            return false;
        }

        private void PART_MainScrollViewer_OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            var scrollViewer = sender as ScrollViewer;
            if (scrollViewer == null)
                return;
            if (scrollViewer.VerticalOffset > 0)
            {
                PART_CategoryPopupButton.ClosePopup();
                PART_ProportionsPopupButton.ClosePopup();
                PART_IntendedUsePopupButton.ClosePopup();
                PART_FeaturesPopupButton.ClosePopup();
                PART_LanguageSupportPopupButton.ClosePopup();
            }

            // With a ScrollableHeight of 1000, any offset above 680 triggers loading; if
            // ScrollableHeight is below 320, the bound is negative, so even offset 0 qualifies.
            if (scrollViewer.VerticalOffset > scrollViewer.ScrollableHeight - AUTO_LOAD_THRESHOLD)
            {
                var vm = DataContext as FontsBrowserViewModel;
                // The command's own CanExecute decides whether another load may start during
                // repeated scroll events.
                if (vm != null && vm.ShowMoreFontsCommand.CanExecute(null))
                    vm.ShowMoreFontsCommand.Execute(null);
            }
        }
    }
}
