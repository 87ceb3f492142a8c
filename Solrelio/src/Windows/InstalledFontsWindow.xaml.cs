/*
 * WPF window whose constructor loads the content its XAML declares.
 */
using System.Windows;

namespace Solrelio.Windows
{
    public partial class InstalledFontsWindow : Window
    {
        public InstalledFontsWindow()
        {
            InitializeComponent();
        }
    }
}
