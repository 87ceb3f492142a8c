/*
 * Code-behind for the font detail page: it opens or closes the rental options popover when the
 * view model sends control messages, and applies typed custom preview text on Return.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Belvodex.MVVM.Core;
using Solrelio.Rentals;
using Solrelio.Rentals.Dialogs;

namespace Solrelio.UI.Pages.Store
{
	/// <summary>
	/// Interaction logic for FontDetailPage.xaml
	/// </summary>
	public partial class FontDetailPage: IMvvmControlMessageAware
	{
		public FontDetailPage()
		{
			InitializeComponent();
		}

		public bool HandleControlMessage(string message, object parameter = null)
		{
			switch(message)
			{
				case "rentalOptions.open":
					var targetElement = parameter as FrameworkElement;
					// A null or non-element parameter leaves the popover closed.
					if(targetElement == null) break;

					PART_OptionsPopover.OpenAtElement(targetElement);
					break;
				case "rentalOptions.close":
					PART_OptionsPopover.Close();
					break;
			}

			// Returns false for every message, including both handled ones.
			return false;
		}

		private void CustomText_OnKeyUp(object sender, KeyEventArgs e)
		{
			if(e.Key != Key.Return)
			{
				return;
			}

			var viewModel = DataContext as FontDetailViewModel;
			if(viewModel != null)
			{
				var textBox = sender as TextBox;
				if(textBox != null)
				{
					var updateCommand = viewModel.CustomTextSettingsUpdateCommand;
					if(updateCommand != null && updateCommand.CanExecute(null))
					{
						// Only runs when the update command exists and can execute, and the typed
						// text is copied into the preview before the command runs.
						viewModel.CustomTextPreview.Text = textBox.Text;
						updateCommand.Execute(null);
					}
				}
			}
		}
	}
}
