/*
 * Code-behind of the page that LogoPageViewModel's WpfView attribute names.
 */
using System.Windows.Controls;

namespace Solrelio.UI.Pages.Common
{
    public partial class LogoPage : UserControl
    {
        public LogoPage()
        {
            InitializeComponent();
        }
    }
}
