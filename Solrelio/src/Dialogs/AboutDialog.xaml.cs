/*
 * WPF window whose constructor loads the layout its XAML declares.
 */
using System.Windows;

namespace Solrelio.Dialogs
{
    public partial class AboutDialog : Window
    {
        public AboutDialog()
        {
            InitializeComponent();
        }
    }
}
