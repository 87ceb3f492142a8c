/*
 * Base for list pages that show items from an API-bound data source, with sorting, a total-count
 * label and a flag for more items. Activation picks a sorting key, which a PropertyChanged handler
 * copies to the source, and then refreshes the source unless it refreshes itself. Deactivation
 * invalidates the source. While the page is active, the source's refreshing and refreshed events
 * update TotalCountInfo and IsMoreAvailable.
 */
using Belvodex.Commons.Data;
using Solrelio.API.Collections;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Belvodex.Gettext.Utilities;
using Belvodex.MVVM.Core;

namespace Solrelio.UI.Pages
{
	public abstract class ListPageViewModelBase<TDataSource, TConfiguration> : ContentPageViewModelBase<TConfiguration>
		where TDataSource : class, IApiBoundDataSource
	{
		private string _totalCountInfo = Translator.Translate("Loading...");

		private string _sortingKey = null;
		public string SortingKey
		{
			get => _sortingKey;
			set
			{
				_sortingKey = value;
				// The event is raised even when the value is unchanged, so the constructor's
				// handler pushes the key to ItemsSource again.
				RaiseNotifyPropertyChanged();
			}
		}

		public string TotalCountInfo
		{
			get => _totalCountInfo;
			set
			{
				_totalCountInfo = value;
				RaiseNotifyPropertyChanged();
			}
		}

		private bool _isMoreAvailable = false;
		public bool IsMoreAvailable
		{
			get => _isMoreAvailable;
			set
			{
				_isMoreAvailable = value;
				RaiseNotifyPropertyChanged();
			}
		}

		public abstract TDataSource ItemsSource { get; }

		public abstract IList<KeyValuePair<string, string>> SortingOptions { get; }

		protected virtual string LoadingString => Translator.Translate("Loading...");

		/// <summary>
		/// TranslateNum picks the singular or plural form from the current TotalCount, using 0 when
		/// there is no source. The {0} is filled later by string.Format, so a count of 1 gives "1
		/// Item" and 5 gives "5 Items".
		/// </summary>
		protected virtual string TotalCountFormat => Translator.TranslateNum("{0} Item", "{0} Items", ItemsSource?.TotalCount ?? 0);

		protected string DefaultSortingKey { get; }

		/// <summary>
		/// Indicates if items source sorting must be implemented manually; e.g. sorting needs to be performed on returned collection items.
		/// For example full text search that is not capable of sorting.
		/// </summary>
		protected virtual bool IsManualSortImplementation => false;

		protected ListPageViewModelBase(string defaultSortingKey = null)
		{
			this.DefaultSortingKey = defaultSortingKey;

			PropertyChanged += (sender, args) =>
			{
				// Skipped while ItemsSource is null, so a key set before the source exists reaches
				// it only on a later assignment, such as the one made during activation.
				if (ItemsSource != null && args.PropertyName == nameof(SortingKey))
				{
					ItemsSource.SortingKey = SortingKey;
				}
			};

			Deactivated += ListPageViewModelBase_Deactivated;
		}

		protected override async Task ActivateContentPageWithConfigurationAsync(TConfiguration configuration, System.Threading.CancellationToken cancellationToken = default) 
		{
			// A key chosen on an earlier visit is kept, and the default is used only when none is
			// set. The assignment raises PropertyChanged either way, which copies the key to the
			// source.
			SortingKey = SortingKey ?? DefaultSortingKey;

			// A null source also takes this branch, where RefreshItemsSourceAsync does nothing.
			if (ItemsSource?.IsAutoRefresh != true)
			{
				await RefreshItemsSourceAsync();
			}
		}

		protected override void DeactivateContentPage() => InvalidateItemsSource();

		protected void ResetSorting(bool allowAutoRefresh = true)
		{
			// Example: with auto refresh on and allowAutoRefresh false, auto refresh is switched
			// off so the key change triggers no refresh, then it is switched back on. With auto
			// refresh off, neither call is made.
			var savedAutoRefreshFlag = ItemsSource?.IsAutoRefresh == true;

			if (savedAutoRefreshFlag && !allowAutoRefresh)
			{
				ItemsSource.DisableAutoRefresh();
			}

			SortingKey = DefaultSortingKey;

			if (savedAutoRefreshFlag)
			{
				ItemsSource.EnableAutoRefresh();
			}
		}

		protected virtual async Task RefreshItemsSourceAsync(CollectionRefreshModes refreshMode = CollectionRefreshModes.PopulateOnce) 
		{
			if (ItemsSource != null)
			{
				// With ConfigureAwait(false), the rest of this method may continue on any thread.
				// Callers that await it keep their own context.
				await ItemsSource.RefreshCollectionAsync(refreshMode).ConfigureAwait(false);
			}
		}

		protected void CancelRefreshItemsSource() => ItemsSource?.CancelRefreshCollection();
		
		protected void InvalidateItemsSource(bool cancelRefresh = true) => ItemsSource?.InvalidateCollection(cancelRefresh);

		/// <summary>
		/// Handlers are attached on every activation and removed on deactivation, so the source
		/// never calls into a page that is not shown. They are attached before the Activated
		/// handlers start the refresh, which a cached answer finishes at once.
		/// </summary>
		protected override void OnActivate()
		{
			if (ItemsSource != null)
			{
				ItemsSource.CollectionRefreshing += ItemsSource_CollectionRefreshing;
				ItemsSource.CollectionRefreshed += ItemsSource_CollectionRefreshed;
			}
			base.OnActivate();
		}

		private void ListPageViewModelBase_Deactivated(object sender, EventArgs e)
		{
			if (ItemsSource != null)
			{
				ItemsSource.CollectionRefreshing -= ItemsSource_CollectionRefreshing;
				ItemsSource.CollectionRefreshed -= ItemsSource_CollectionRefreshed;
			}
		}

		private void ItemsSource_CollectionRefreshing(object sender, EventArgs e)
		{
			TotalCountInfo = LoadingString;
		}

		private void ItemsSource_CollectionRefreshed(object sender, EventArgs e)
		{
			// An event from a sender that is not an IApiBoundDataSource leaves both properties
			// unchanged.
			if (sender is IApiBoundDataSource ds)
			{
				TotalCountInfo = string.Format(TotalCountFormat, ds.TotalCount);
				IsMoreAvailable = ds.IsMoreAvailable;
			}
		}
	}
}
