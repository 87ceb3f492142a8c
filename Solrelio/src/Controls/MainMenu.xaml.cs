/*
 * WPF user control whose constructor loads the content its XAML declares.
 */
using System.Windows.Controls;

namespace Solrelio.Controls
{
    public partial class MainMenu : UserControl
    {
        public MainMenu()
        {
            InitializeComponent();
        }
    }
}
