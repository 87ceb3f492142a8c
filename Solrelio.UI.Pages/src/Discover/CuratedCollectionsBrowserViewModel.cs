/*
 * Lists curated collections, with fixed breadcrumbs, two sort options and a translated count
 * label. Items come from the nested data source. It derives from a caching collection whose base
 * class calls LoadItemsFromApiOnCacheMissAsync when cached data is missing. The loaded items are
 * stored in the "api-requests" cache for ten minutes, and each data object is wrapped in a
 * UserCollectionViewModel. Choosing an item opens the curated collection detail page, using the
 * command parameter as the collection id.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Input;
using Belvodex.Caching;
using Belvodex.Commons.Data;
using Belvodex.Gettext.Utilities;
using Belvodex.MVVM.Core;
using Belvodex.MVVM.Wpf;
using Solrelio.API;
using Solrelio.API.Collections;
using Solrelio.API.Common.DataObjects;
using Solrelio.API.Common.DataObjects.Users;
using Solrelio.API.Services;
using Solrelio.UI.Common;
using Solrelio.UI.Common.ViewModels;

namespace Solrelio.UI.Pages.Discover
{
    [WpfView(typeof(CuratedCollectionsBrowserPage))]
    public sealed class CuratedCollectionsBrowserViewModel : ListPageViewModelBase<CuratedCollectionsBrowserViewModel.CuratedCollectionsBrowserDataSource, CuratedCollectionsBrowserConfiguration>
    {
        /// <summary>
        /// Handed to EnableCollectionSynchronization; WPF takes this lock when it reads the bound
        /// collection.
        /// </summary>
        private readonly object _itemsSourceLock = new object();
        public override Tuple<ICommand, string>[] Breadcrumbs
        {
            get
            {
                // Builds a new array and translates the three labels again on each read.
                return new Tuple<ICommand, string>[]
                {
                    new Tuple<ICommand, string>(null, Translator.Translate("Store")),
                    new Tuple<ICommand, string>(null, Translator.Translate("Discover")),
                    new Tuple<ICommand, string>(null, Translator.Translate("Curated Collections")),
                };
            }
        }

        public override CuratedCollectionsBrowserDataSource ItemsSource { get; }
        
        protected override string TotalCountFormat
        {
            get
            {
                // Example: 0 items, or no source, give "No Collections". One item gives "1
                // Collection", and 3 give "3 Collections", with TranslateNum choosing the plural
                // form from the count.
                if (ItemsSource == null || ItemsSource.Count == 0)
                    return Translator.@_("No Collections");
                return Translator.TranslateNum("{0} Collection", "{0} Collections", ItemsSource.Count);
            }
        }
        
        public ICommand ShowCuratedCollectionDetailCommand
        {
            get
            {
                // The parameter is cast with "as String", so a parameter that is not a string
                // yields a configuration with a null id.
                return this.CreateShowContentPageCommand<CuratedCollectionDetailConfiguration>(ContentPages.CuratedCollectionDetail, p => new CuratedCollectionDetailConfiguration(p as String));
            }
        }

        /// <summary>
        /// Each key is the sorting key passed on to the API, and each value is the label shown to
        /// the user. "publish-date" matches the default given to the base constructor.
        /// </summary>
        public override IList<KeyValuePair<string, string>> SortingOptions { get; } = new List<KeyValuePair<string, string>>
        {
            new KeyValuePair<string, string>("publish-date", Translator.Translate("Sort Date")),
            new KeyValuePair<string, string>("az", Translator.Translate("Sort A-Z")),
        };

        public override ContentPages ContentPage { get; } = ContentPages.CuratedCollectionsBrowser;
        
        /// <summary>
        /// The base constructor receives "publish-date", so the list starts sorted by publish date.
        /// </summary>
        public CuratedCollectionsBrowserViewModel(ICacheRegistry cacheRegistry, IUserService userService)
            : base("publish-date")
        {
            this.ItemsSource = new CuratedCollectionsBrowserDataSource(cacheRegistry["api-requests"], userService);
            // Called right after the source is created and before any view binds to it, so that
            // WPF uses the lock from the first read.
            BindingOperations.EnableCollectionSynchronization(this.ItemsSource, _itemsSourceLock);
        }

        public class CuratedCollectionsBrowserDataSource : AbstractCachingApiBoundObservableCollection<UserCollectionDataObject, UserCollectionViewModel>
        {
            private readonly IUserService _userService;
            protected override string CacheEntityName { get; } = "CuratedCollectionsBrowserItems";

            /// <summary>
            /// Forwards the shared "api-requests" cache facade, which the constructor above takes
            /// from the registry, to the base collection.
            /// </summary>
            public CuratedCollectionsBrowserDataSource(ICacheFacade cacheFacade, IUserService userService)
                : base(cacheFacade, 25, null, true)
            {
                this._userService = userService;
            }

            protected override async Task<IListResponse<UserCollectionDataObject>> LoadItemsFromApiOnCacheMissAsync(CancellationToken cancellationToken,
                CollectionRefreshModes refreshMode, int offset, int limit, string sortingKey, string searchText)
            {
                // The cancellation token is forwarded, so cancelling the load also cancels the
                // HTTP request made through ApiClient.ApiCall.
                return await ApiClient.ApiCall(() => this._userService.ListCuratedCollections(null, null, sortingKey, "small", null, cancellationToken)).ConfigureAwait(false);
            }

            protected override UserCollectionViewModel ConvertDataObjectToCollectionItem(UserCollectionDataObject dataObject)
            {
                // Each API data object becomes a UserCollectionViewModel when it is added to the
                // collection.
                return UserCollectionViewModel.CreateFromDataObject(dataObject, true);
            }

            protected override DateTimeOffset GetCacheAbsoluteExpiration()
            {
                // The expiry is computed from the local clock when the entry is stored; an entry
                // stored at 12:00:00 expires at 12:10:00.
                return DateTimeOffset.Now.AddSeconds(600);
            }
        }
    }
}
