/*
 * Code-behind for the rental dialog window: it builds the XAML content, then hands the window to
 * the shared drop-shadow helper.
 */
using Belvodex.Commons.Wpf;
using System.Windows;
using System.Windows.Controls;

namespace Solrelio.Rentals.Dialogs
{
	/// <summary>
	/// Interaction logic for FontRentalDialog.xaml
	/// </summary>
	public partial class FontRentalDialog : Window
	{
		public FontRentalDialog()
		{
			InitializeComponent();
			// Runs after InitializeComponent, so the helper receives a window whose XAML content
			// has already been built.
			WindowDropShadowHelper.DropShadowToWindow(this);
		}
	}
}
