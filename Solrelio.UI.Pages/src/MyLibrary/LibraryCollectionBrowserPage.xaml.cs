/*
 * Code-behind for the library page that carries out control messages from its view model. It
 * scrolls the main scroll viewer to the top, and opens or closes the rental options popover.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Belvodex.MVVM.Core;
using Solrelio.UI.Components.Controls;
using Solrelio.UI.Pages.Store;

namespace Solrelio.UI.Pages.MyLibrary
{
    /// <summary>
    /// Interaction logic for LibraryCollectionBrowserPage.xaml
    /// </summary>
    public partial class LibraryCollectionBrowserPage : IMvvmControlMessageAware
    {
        public LibraryCollectionBrowserPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Unknown messages are ignored. "rentalOptions.open" does nothing unless the parameter is
        /// a FrameworkElement. Every path returns false, whether or not the message was handled.
        /// </summary>
        public bool HandleControlMessage(string message, object parameter = null)
        {
            switch (message)
            {
                case "scrollViewer.scrollTop":
                    PART_MainScrollViewer.ScrollToTop();
                    break;

                case "rentalOptions.open":
                    if (parameter is FrameworkElement targetElement)
                    {
                        PART_OptionsPopover.OpenAtElement(targetElement);
                    }
                    break;

                case "rentalOptions.close":
                    PART_OptionsPopover.Close();
                    break;
            }

            return false;
        }
    }
}
