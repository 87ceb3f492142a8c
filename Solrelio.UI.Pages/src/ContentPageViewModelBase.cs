/*
 * Common base for content pages. Each page supplies its breadcrumbs, its ContentPages value and an
 * optional menu item id, and on activation these are posted as an UpdateMainWindowMessage and an
 * UpdateMainMenuMessage.
 */
using Belvodex.Commons.Data;
using Belvodex.MVVM.Messages;
using Solrelio.UI.Common;
using Solrelio.UI.Pages.Messages;
using log4net;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Solrelio.UI.Pages
{
	public abstract class ContentPageViewModelBase : MessageAwareViewModelBase, IContentPageViewModel, IBreadcrumbsProvider
	{
		private static readonly ILog Logger = LogManager.GetLogger(typeof(ContentPageViewModelBase));

		public abstract Tuple<ICommand, string>[] Breadcrumbs { get; }
		public abstract ContentPages ContentPage { get; }

		public virtual string MenuItemId => null;

		/// <summary>
		/// Loading tracker.
		/// </summary>
		public ObservableProgressTracker LoadingTracker { get; } = new ObservableProgressTracker(initialIsIndeterminate: true);

		protected override void OnActivate()
		{
			base.OnActivate();

			// Both messages are posted after base.OnActivate has run. A null MenuItemId, which is
			// the default, is sent as it is.
			PostViewModelMessage(UpdateMainWindowMessage.CreateBreadcrumbsUpdateMessage(Breadcrumbs));
			PostViewModelMessage(new UpdateMainMenuMessage(ContentPage, MenuItemId));
		}

		public virtual Task RefreshContentPageAsync(CancellationToken token = default) => Task.CompletedTask;
	}
}
