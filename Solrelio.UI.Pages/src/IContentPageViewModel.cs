/*
 * Common surface of content pages: loading progress, page kind, menu id and breadcrumbs.
 */
using Belvodex.Commons.Data;
using Solrelio.UI.Common;

namespace Solrelio.UI.Pages
{
	public interface IContentPageViewModel : IBreadcrumbsProvider
	{
		ObservableProgressTracker LoadingTracker { get; }
		ContentPages ContentPage { get; }
		string MenuItemId { get; }
	}
}
