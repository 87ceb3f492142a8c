/*
 * Keeps the storefront view model's item counts matched to how many columns each square grid
 * shows. Each grid's Tag names the items source to update. Column-count change events and the
 * "refreshGridColumnCount" message both pass the grid's current count.
 */
using System.Windows;
using System.Windows.Controls;
using Belvodex.MVVM.Core;
using Solrelio.UI.Components.Controls.ListViews;

namespace Solrelio.UI.Pages.Store
{
	/// <summary>
	/// Interaction logic for StorefrontPage.xaml
	/// </summary>
	public partial class StorefrontPage : UserControl, IMvvmControlMessageAware
	{
		public StorefrontPage()
		{
			InitializeComponent();
		}

		private void SquareGrid_OnColumnCountChanged(object sender, RoutedEventArgs e)
		{
			var grid = sender as SquareGrid;
			if (grid == null) return;

			var viewModel = DataContext as StorefrontViewModel;
			viewModel?.UpdateItemsSourceForSquareGridColumnCount(grid.Tag as string, grid.ColumnCount);
		}

		public bool HandleControlMessage(string message, object parameter = null)
		{
			switch (message)
			{
				case "refreshGridColumnCount":
					var viewModel= DataContext as StorefrontViewModel;
					if (viewModel == null) break;
					viewModel.UpdateItemsSourceForSquareGridColumnCount(FontFamiliesGrid.Tag as string, FontFamiliesGrid.ColumnCount);
					viewModel.UpdateItemsSourceForSquareGridColumnCount(CuratedCollectionsGrid.Tag as string, CuratedCollectionsGrid.ColumnCount);
					return true;

				// Re-evaluates the grid's item view but returns false; only the column-count
				// message reports itself as handled.
				case "fontFamiliesGrid.refresh":
					FontFamiliesGrid.Items.Refresh();
					break;
			}

			return false;
		}
	}
}
