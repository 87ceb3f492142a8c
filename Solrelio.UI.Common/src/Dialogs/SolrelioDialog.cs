/*
 * WPF window whose constructor only runs InitializeComponent to build its markup-defined content.
 */
using System.Windows;

namespace Solrelio.UI.Common.Dialogs
{
    public partial class SolrelioDialog : Window
    {
        /// <summary>
        /// View for SolrelioDialogViewModel.
        /// </summary>
        public SolrelioDialog()
        {
            InitializeComponent();
        }
    }
}
