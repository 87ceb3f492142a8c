/*
 * Stores a typed configuration for a content page and runs the page's activation and deactivation
 * hooks with it. ConfigureContentPage stores the value before the page is shown. The Activated
 * handler then passes it to the async hook and then to the sync hook, under a token that the
 * Deactivated handler cancels.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Solrelio.UI.Pages
{
	public abstract class ContentPageViewModelBase<TConfiguration> : ContentPageViewModelBase, IContentPageViewModel<TConfiguration>, IConfigurableContentPage
	{
		private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(typeof(ContentPageViewModelBase<TConfiguration>));

		public TConfiguration Configuration { get; protected set; }

		public bool IsConfigured { get; private set; }

		private CancellationTokenSource _activateCancellationTokenSource = null;

		protected ContentPageViewModelBase()
		{
			Activated += ContentPageViewModelBase_Activated;
			Deactivated += ContentPageViewModelBase_Deactivated;
		}

		public virtual void ConfigureContentPage(object configuration)
		{
			Logger.DebugFormat("FontDetail: Configuration = '{0}'", configuration);
			// This is cleared on every call and set again only when an activation finishes. A null
			// configuration keeps the Configuration stored earlier.
			IsConfigured = false;

			if (configuration != null)
			{
				if (configuration is TConfiguration)
				{
					this.Configuration = (TConfiguration)configuration;
				}
				else
				{
					throw new ArgumentOutOfRangeException($"{nameof(configuration)} must be of type {typeof(TConfiguration)}");
				}
			}
		}

		protected virtual Task ActivateContentPageWithConfigurationAsync(TConfiguration configuration, CancellationToken cancellationToken = default) => Task.CompletedTask;
		protected virtual void ActivateContentPageWithConfiguration(TConfiguration configuration) { }

		protected virtual Task DeactivateContentPageAsync() => Task.CompletedTask;
		protected virtual void DeactivateContentPage() { }

		private async void ContentPageViewModelBase_Activated(object sender, EventArgs e)
		{
			LoadingTracker.BeginProcessing();
			_activateCancellationTokenSource = new CancellationTokenSource();

			try
			{
				// ConfigureAwait(true) resumes on the captured context, so the sync hook and the
				// tracker updates run there. If the async hook throws OperationCanceledException,
				// the sync hook is skipped.
				await ActivateContentPageWithConfigurationAsync(Configuration, _activateCancellationTokenSource.Token).ConfigureAwait(true);
				ActivateContentPageWithConfiguration(Configuration);
			}
			catch (OperationCanceledException)
			{ 
				// NOOP
			}

			// This is reached after a normal finish and after a cancellation alike, so
			// IsConfigured becomes true and the tracker completes even when the page was left in
			// the middle of loading.
			IsConfigured = true;
			LoadingTracker.SetCompleted(true);
		}
		
		private async void ContentPageViewModelBase_Deactivated(object sender, EventArgs e)
		{
			_activateCancellationTokenSource.Cancel();
			
			await DeactivateContentPageAsync().ConfigureAwait(true);
			DeactivateContentPage();
		}
	}
}
