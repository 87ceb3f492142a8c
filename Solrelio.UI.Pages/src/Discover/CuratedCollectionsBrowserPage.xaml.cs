/*
 * Holds the empty navigation argument for the curated collections browser page, together with that
 * page's WPF code-behind, which only loads its XAML.
 */
using System.Windows.Controls;
using Belvodex.MVVM.Wpf;

namespace Solrelio.UI.Pages.Discover
{
	public sealed class CuratedCollectionsBrowserConfiguration
	{
		#region ~ Constructors ~

		public CuratedCollectionsBrowserConfiguration() {}

		#endregion
	}

	public partial class CuratedCollectionsBrowserPage : UserControl
	{
		#region ~ Constructors ~

		public CuratedCollectionsBrowserPage()
		{
			InitializeComponent();
		}

		#endregion
	}
}
