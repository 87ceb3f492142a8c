/*
 * Drives the foundry detail page. On activation it first blanks every foundry field, then fetches
 * the full foundry record through the font service. It fills name, subtitle, description, logo,
 * website, colour and authors, posts updated breadcrumbs and marks loading complete. The foundry
 * id is copied into the nested family data source, whose cache keys carry it. ResetSorting is
 * called with auto refresh allowed once a foundry is known. Further pages of families are appended
 * through ShowMoreFontsCommand, which the page's scroll handler runs when the view comes within 80
 * units of the bottom.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Belvodex.Caching;
using Belvodex.Gettext.Utilities;
using Belvodex.MVVM.Core;
using Belvodex.MVVM.Messages;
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
using Solrelio.UI.Pages.Messages;

namespace Solrelio.UI.Pages.Store
{
	[WpfView(typeof(FoundryDetailPage))]
	public sealed class FoundryDetailViewModel : ListPageViewModelBase<FoundryDetailViewModel.FoundryFontsBrowserDataSource, FoundryDetailPageConfiguration>,
		IConfigurableContentPage
	{
		/// <summary>
		/// Page size for the family list, passed to the data source as maxQueryItems.
		/// </summary>
		private const int FONTS_BROWSER_INITIAL_ITEMS = 25;

		#region DependencyProperties

		private string _foundryId;
		public string FoundryId
		{
			get { return _foundryId; }
			private set
			{
				_foundryId = value;
				RaiseNotifyPropertyChanged();
			}
		}

		private string _foundryName;
		public string FoundryName
		{
			get { return _foundryName; }
			private set
			{
				_foundryName = value;
				RaiseNotifyPropertyChanged();
			}
		}
		private string _foundrySubtitle;
		public string FoundrySubtitle
		{
			get { return _foundrySubtitle; }
			private set
			{
				_foundrySubtitle = value;
				RaiseNotifyPropertyChanged();
			}
		}


		private string _foundryDescription;
		public string FoundryDescription
		{
			get { return _foundryDescription; }
			private set
			{
				_foundryDescription = value;
				RaiseNotifyPropertyChanged();
			}
		}
		
		private string _foundryLogoUri;
		public string FoundryLogoUri
		{
			get { return _foundryLogoUri; }
			private set
			{
				_foundryLogoUri = value;
				RaiseNotifyPropertyChanged();
			}
		}

		private string _foundryWebsiteUrl;
		public string FoundryWebsiteUrl
		{
			get { return _foundryWebsiteUrl; }
			private set
			{
				_foundryWebsiteUrl = value;
				RaiseNotifyPropertyChanged();
				// The display URL is derived from this value, so it is notified as well; without
				// this the bound host text would keep the old site.
				RaiseNotifyPropertyChanged("FoundryWebsiteDisplayUrl");
			}
		}
		
		/// <summary>
		/// Shows only the host of the website link. new Uri throws UriFormatException when
		/// CustomLink is not an absolute URI.
		/// </summary>
		public string FoundryWebsiteDisplayUrl => FoundryWebsiteUrl == null
			? null
			: new Uri(FoundryWebsiteUrl).Host;

		private Color _foundryColor;
		public Color FoundryColor
		{
			get { return _foundryColor; }
			private set
			{
				_foundryColor = value;
				RaiseNotifyPropertyChanged();
			}
		}
		#endregion

		public override FoundryFontsBrowserDataSource ItemsSource { get; }

		/// <summary>
		/// A new list is built on every read.
		/// </summary>
		public override IList<KeyValuePair<string, string>> SortingOptions => new List<KeyValuePair<string, string>>
		{
			new KeyValuePair<string, string>("az", Translator.Translate("Sort A-Z")),
			new KeyValuePair<string, string>("release-date", Translator.Translate("Sort Release Date"))
		};

		public ObservableCollection<FontAuthorViewModel> AuthorsItemsSource { get; } = new ObservableCollection<FontAuthorViewModel>();

		public override ContentPages ContentPage { get; } = ContentPages.FoundryDetail;

		private readonly object _itemsSourceLock = new object();
		private readonly object _authorsItemsSourceLock = new object();
		private readonly IFontService _fontService;

		/// <summary>
		/// Rebuilt on every read, so once FoundryName is set the last crumb shows the name instead
		/// of "Loading...". Only the middle crumb has a command, which returns to the foundries
		/// browser.
		/// </summary>
		public override Tuple<ICommand, string>[] Breadcrumbs => new[]
		{
			new Tuple<ICommand, string>(null, Translator.Translate("Store")),
			new Tuple<ICommand, string>(ShowFoundriesBrowserCommand, Translator.Translate("Foundries")),
			new Tuple<ICommand, string>(null, FoundryName ?? Translator.Translate("Loading..."))
		};


		/// <summary>
		/// The base constructor gets "az", so families start sorted A-Z.
		/// </summary>
		public FoundryDetailViewModel(ICacheRegistry cacheRegistry, IFontService fontService)
			: base("az")
		{
			_fontService = fontService;
			ItemsSource = new FoundryFontsBrowserDataSource(cacheRegistry["api-requests"], fontService);
			BindingOperations.EnableCollectionSynchronization(ItemsSource, _itemsSourceLock);
			BindingOperations.EnableCollectionSynchronization(AuthorsItemsSource, _authorsItemsSourceLock);
		}

		protected override async Task ActivateContentPageWithConfigurationAsync(FoundryDetailPageConfiguration configuration, CancellationToken cancellationToken = new CancellationToken())
		{
			// Called with no data first so the previous foundry's fields, authors and family
			// filter are cleared while the new one loads.
			PopulateViewModel();

			var response = await ApiClient.ApiCall(
				() => _fontService.GetTypeFoundry(configuration.FoundryId, output: "full", cancellationToken: cancellationToken), false).ConfigureAwait(false);

			PopulateViewModel(response.Foundry);
			// The breadcrumbs are recomputed after PopulateViewModel has set FoundryName, then
			// posted so the main window replaces "Loading...".
			PostViewModelMessage(UpdateMainWindowMessage.CreateBreadcrumbsUpdateMessage(Breadcrumbs));

			LoadingTracker.SetCompleted();
		}

		/// <summary>
		/// With null, every string becomes null, the colour becomes Transparent and the authors are
		/// cleared, but sorting is not reset, so no family reload starts.
		/// </summary>
		private void PopulateViewModel(TypeFoundryDataObject dataObject = null)
		{
			FoundryId = dataObject?.Id;
			FoundryName = dataObject?.Name;
			FoundrySubtitle = dataObject?.Subtitle;
			FoundryDescription = dataObject?.Description;
			FoundryLogoUri = dataObject?.LogoRetina;
			FoundryWebsiteUrl = dataObject?.CustomLink;
			FoundryColor = dataObject?.Color ?? Colors.Transparent;

			// Set before ResetSorting below, so any reload queries the new foundry and caches
			// under its key.
			ItemsSource.FoundryId = dataObject?.Id;
			// The same lock object is registered with BindingOperations in the constructor, so the
			// binding never reads the list while it is being cleared.
			lock (_authorsItemsSourceLock)
			{
				AuthorsItemsSource.Clear();
			}

			if (dataObject != null)
			{
				ResetSorting(allowAutoRefresh: true);

				if (dataObject.Authors != null)
				{
					lock (_authorsItemsSourceLock)
					{
						// Authors flagged as deleted are skipped.
						foreach (var dataObjectAuthor in dataObject.Authors.Where(d => !d.IsDeleted))
							AuthorsItemsSource.Add(FontAuthorViewModel.CreateFromDataObject(dataObjectAuthor));
					}
				}
			}
		}

		public class FoundryFontsBrowserDataSource : AbstractCachingApiBoundObservableCollection<FontFamilyDataObject, FontFamilyViewModel>
		{
			public string FoundryId { get; internal set; }

			protected override string CacheEntityName => "FoundryDetailFontFamilies";

			private readonly IFontService _fontService;

			public FoundryFontsBrowserDataSource(ICacheFacade cacheFacade, IFontService fontService)
				: base(cacheFacade, maxQueryItems: FONTS_BROWSER_INITIAL_ITEMS, autoRefresh: true)
			{
				_fontService = fontService;
			}

			/// <summary>
			/// Unlike the foundries browser, offset and limit are passed on, so Append refreshes
			/// fetch the next page. FoundryId limits results to one foundry.
			/// </summary>
			protected override async Task<IListResponse<FontFamilyDataObject>> LoadItemsFromApiOnCacheMissAsync(CancellationToken cancellationToken, CollectionRefreshModes refreshMode, int offset, int limit, string sortingKey, string searchText)
			{
				return await ApiClient.ApiCall(
					() => _fontService.ListFontFamilies(
						limit,
						offset,
						null,
						sortingKey,
						null,
						FoundryId,
						0,
						"small",
						null,
						cancellationToken), false).ConfigureAwait(false);
			}

			protected override string GetCacheKey(int offset, int limit, string sortingKey, string searchText)
			{
				// Never load from or save to the cache if random sort is selected
				if (sortingKey == "random") return null;
				// The foundry id is appended so two foundries never share an entry; for a foundry
				// "abc" the key ends in ":abc".
				return base.GetCacheKey(offset, limit, sortingKey, searchText) + $":{FoundryId}";
			}

			protected override FontFamilyViewModel ConvertDataObjectToCollectionItem(FontFamilyDataObject dataObject) => FontFamilyViewModel.CreateFromDataObject(dataObject);

			protected override DateTimeOffset GetCacheAbsoluteExpiration() => DateTimeOffset.Now.AddSeconds(600);
		}

		#region Command Properties

		/// <summary>
		/// Returns an ICommand implementation for showing the foundries browser and hiding the current content page.
		/// </summary>
		public ICommand ShowFoundriesBrowserCommand => this.CreateShowContentPageCommand(ContentPages.FoundriesBrowser);

		/// <summary>
		/// Returns an ICommand implementation for showing the fonts browser and hiding the current content page.
		/// </summary>
		public ICommand ShowFontsBrowserCommand => this.CreateShowContentPageCommand<FontsBrowserPageConfiguration>(ContentPages.FontsBrowser,
			p => new FontsBrowserPageConfiguration((SearchInfo?)p));

		/// <summary>
		/// Returns an ICommand implementation for showing the font detail page and hiding the current content page.
		/// </summary>
		public ICommand ShowFontDetailCommand => this.CreateShowContentPageCommand<FontDetailPageConfiguration>(ContentPages.FontDetail,
			p => new FontDetailPageConfiguration(p as string));

		/// <summary>
		/// Appends the next page. CanExecute is false while a load is running or nothing more is
		/// available, which stops the scroll handler from starting overlapping requests.
		/// </summary>
		private ICommand CreateShowMoreFontsCommand()
		{
			return new DelegatingCommand(
				async () => { await RefreshItemsSourceAsync(CollectionRefreshModes.Append).ConfigureAwait(true); },
				() => IsConfigured && !ItemsSource.IsLoading && ItemsSource.IsMoreAvailable);
		}
		/// <summary>
		/// Each read creates a new command instance.
		/// </summary>
		public ICommand ShowMoreFontsCommand => CreateShowMoreFontsCommand();



		public ICommand NavigateToUrlCommand => this.CreateNavigateToUrlCommand();


		#endregion

		/// <summary>
		/// TranslateNum chooses the singular or plural form from the total; a null ItemsSource
		/// counts as 0.
		/// </summary>
		protected override string TotalCountFormat => Translator.TranslateNum("{0} Family", "{0} Families", ItemsSource?.TotalCount ?? 0);
	}
}
