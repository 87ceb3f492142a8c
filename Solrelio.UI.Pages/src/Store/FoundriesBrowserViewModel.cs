/*
 * Backs the store's foundry listing page. The view model builds a caching data source of type
 * foundries, offers A-Z and random sorting with random as the starting key, and hands a foundry id
 * to the detail page through its command. On a cache miss the data source fetches through the font
 * service and turns each data object into a TypeFoundryViewModel. Results stay in the
 * "api-requests" cache for ten minutes, except under random sort. The items source is registered
 * for collection synchronization so it can change while bound.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Belvodex.Caching;
using Belvodex.Gettext.Utilities;
using Belvodex.MVVM.Wpf;
using Solrelio.API;
using Solrelio.API.Collections;
using Solrelio.API.Common.DataObjects;
using Solrelio.API.Common.DataObjects.Fonts;
using Solrelio.API.Services;
using Solrelio.API.Services.FontService;
using Solrelio.UI.Common;
using Solrelio.UI.Common.Support;
using Solrelio.UI.Common.ViewModels;

namespace Solrelio.UI.Pages.Store
{
	[WpfView(typeof(FoundriesBrowserPage))]
	public sealed class FoundriesBrowserViewModel : ListPageViewModelBase<FoundriesBrowserViewModel.TypeFoundriesDataSource, FoundriesBrowserPageConfiguration>
	{
		public override TypeFoundriesDataSource ItemsSource { get; }

		public override IList<KeyValuePair<string, string>> SortingOptions { get; } = new List<KeyValuePair<string, string>>
		{
			new KeyValuePair<string, string>("az", Translator.Translate("Sort A-Z")),
			new KeyValuePair<string, string>("random", Translator.Translate("Sort Random"))
		};

		public override ContentPages ContentPage { get; } = ContentPages.FoundriesBrowser;

		public override Tuple<ICommand, string>[] Breadcrumbs => new[]
		{
			new Tuple<ICommand, string>(null, Translator.Translate("Store")),
			new Tuple<ICommand, string>(null, Translator.Translate("Foundries"))
		};

		/// <summary>
		/// The parameter is cast with "as string", so a non-string parameter gives a configuration
		/// whose FoundryId is null.
		/// </summary>
		public ICommand ShowFoundryDetailCommand => this.CreateShowContentPageCommand<FoundryDetailPageConfiguration>
		(
			ContentPages.FoundryDetail,
			p => new FoundryDetailPageConfiguration(p as string)
		);

		/// <summary>
		/// Passed to EnableCollectionSynchronization below; WPF takes this lock whenever the
		/// binding reads ItemsSource.
		/// </summary>
		private readonly object _itemsSourceLock = new object();

		/// <summary>
		/// The base constructor gets "random", so the first load uses random sort and GetCacheKey
		/// keeps it out of the cache.
		/// </summary>
		public FoundriesBrowserViewModel(ICacheRegistry cacheRegistry, IFontService fontService)
			: base("random")
		{
			ItemsSource = new TypeFoundriesDataSource(cacheRegistry["api-requests"], fontService);
			System.Windows.Data.BindingOperations.EnableCollectionSynchronization(ItemsSource, _itemsSourceLock);
		}

		public class TypeFoundriesDataSource : AbstractCachingApiBoundObservableCollection<TypeFoundryDataObject, TypeFoundryViewModel>
		{
			protected override string CacheEntityName => "FoundriesBrowserItems";

			private readonly IFontService _fontService;

			public TypeFoundriesDataSource(ICacheFacade cacheFacade, IFontService fontService)
				: base(cacheFacade, maxQueryItems: 25, autoRefresh: true)
			{
				_fontService = fontService;
			}

			protected override async Task<IListResponse<TypeFoundryDataObject>> LoadItemsFromApiOnCacheMissAsync(
				CancellationToken cancellationToken, CollectionRefreshModes refreshMode,
				int offset, int limit, string sortingKey, string searchText)
			{
				// Offset and limit are not passed, so each call asks for the whole foundry list
				// rather than one page; an error that OnApiCallError handles gives a null response
				// instead of throwing.
				return await ApiClient.ApiCall(
					() => _fontService.ListTypeFoundries(null, null,
						sortingKey, 0,
						"small", null,
						cancellationToken), false).ConfigureAwait(false);
			}

			/// <summary>
			/// A null key means a shuffled order is neither served from nor written to the cache,
			/// so each load can reshuffle.
			/// </summary>
			protected override string GetCacheKey(int offset, int limit, string sortingKey, string searchText)
			{
				// Never load from or save to the cache if random sort is selected
				if (sortingKey == "random") return null;
				// Every other sorting key, such as "az", uses the key built by the base class.
				return base.GetCacheKey(offset, limit, sortingKey, searchText);
			}

			protected override TypeFoundryViewModel ConvertDataObjectToCollectionItem(TypeFoundryDataObject dataObject)
				=> TypeFoundryViewModel.CreateFromDataObject(dataObject);

			/// <summary>
			/// The expiry is computed at the moment of storing, so each entry lives 600 seconds, or
			/// ten minutes, from when it was cached.
			/// </summary>
			protected override DateTimeOffset GetCacheAbsoluteExpiration() => DateTimeOffset.Now.AddSeconds(600);
		}
	}
}
