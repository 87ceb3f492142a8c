/*
 * WPF window code-behind whose constructor only loads its markup through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Solrelio.UI.Common.Dialogs
{
    public partial class ErrorDialog : Window
    {
        public ErrorDialog()
        {
            InitializeComponent();
        }
    }
}
