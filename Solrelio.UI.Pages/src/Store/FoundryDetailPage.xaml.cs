using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Solrelio.UI.Pages.Store
{
	/// <summary>
	/// Interaction logic for FoundryDetailPage.xaml
	/// </summary>
	public partial class FoundryDetailPage : UserControl
	{
		private const double AUTO_LOAD_THRESHOLD = 80;

		public FoundryDetailPage()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Loads the next page of fonts automatically once the user scrolls to within 80 pixels of
		/// the bottom.
		/// </summary>
		private void PART_MainScrollViewer_OnScrollChanged(object sender, ScrollChangedEventArgs e)
		{
			var scrollViewer = sender as ScrollViewer;
			if (scrollViewer == null) return;

			// If the end of the page is being approached request more data (if available)
			if (scrollViewer.VerticalOffset > scrollViewer.ScrollableHeight - AUTO_LOAD_THRESHOLD)
			{
				var viewModel = DataContext as FoundryDetailViewModel;
				// CanExecute prevents a second request while one is running or when nothing more
				// is available, since this event fires many times per scroll.
				if (viewModel != null && viewModel.ShowMoreFontsCommand.CanExecute(null))
					viewModel.ShowMoreFontsCommand.Execute(null);
			}
		}
	}
}
