/*
 * Defines the navigation argument for the curated collection detail page, together with the page's
 * WPF code-behind, which only loads its XAML. The argument carries either a collection id, which
 * the view model then loads, or an already loaded collection view model, which is shown without a
 * fetch.
 */
using System.Windows.Controls;
using Belvodex.MVVM.Wpf;
using Solrelio.UI.Common.ViewModels;

namespace Solrelio.UI.Pages.Discover
{
	public sealed class CuratedCollectionDetailConfiguration
	{
		#region ~ Properties ~

		public string CuratedCollectionId { get; }
		public UserCollectionViewModel CollectionViewModel { get; }

		#endregion

		#region ~ Constructors ~

		/// <summary>
		/// Each constructor sets one property and leaves the other null. The view model checks
		/// CollectionViewModel first.
		/// </summary>
		public CuratedCollectionDetailConfiguration(string curatedCollectionId)
		{
			this.CuratedCollectionId = curatedCollectionId;
		}

		public CuratedCollectionDetailConfiguration(UserCollectionViewModel viewModel)
		{
			this.CollectionViewModel = viewModel;
		}

		#endregion
	}

	public partial class CuratedCollectionDetailPage : UserControl
	{
		#region ~ Constructors ~

		public CuratedCollectionDetailPage()
		{
			InitializeComponent();
		}

		#endregion
	}
}
