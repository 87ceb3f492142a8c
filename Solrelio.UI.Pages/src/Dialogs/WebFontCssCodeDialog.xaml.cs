/*
 * Code-behind for the web font CSS code window; it only loads its XAML.
 */
using System.Windows;

namespace Solrelio.UI.Pages.Dialogs
{
    public partial class WebFontCssCodeDialog : Window
    {
        public WebFontCssCodeDialog()
        {
            InitializeComponent();
        }
    }
}
