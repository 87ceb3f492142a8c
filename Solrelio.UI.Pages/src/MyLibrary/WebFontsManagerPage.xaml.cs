/*
 * WPF user control whose constructor loads the content its XAML markup declares.
 */
using System.Windows.Controls;

namespace Solrelio.UI.Pages.MyLibrary
{
    public partial class WebFontsManagerPage : UserControl
    {
        public WebFontsManagerPage()
        {
            InitializeComponent();
        }
    }
}
