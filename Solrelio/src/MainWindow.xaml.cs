/*
 * WPF window whose constructor loads the content its XAML declares.
 */
using System.Windows;

namespace Solrelio
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
