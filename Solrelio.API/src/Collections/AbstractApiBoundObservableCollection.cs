using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.ComponentModel;
using Belvodex.Commons.Collections;
using Solrelio.API.Common.Collections;
using Solrelio.API.Common.DataObjects;
using Nito.AsyncEx;
using log4net;

namespace Solrelio.API.Collections
{
    /// <summary>
    /// Chooses how RefreshCollectionAsync treats items already loaded. PopulateOnce and
    /// ReplaceExisting clear the collection first; UpdateExisting and Append keep the current
    /// offset and items.
    /// </summary>
    public enum CollectionRefreshModes
    {
        /// <summary>
        /// Populate the collection only once.
        /// </summary>
        PopulateOnce,

        /// <summary>
        /// Replace all existing entries with new entries.
        /// </summary>
        ReplaceExisting,

        /// <summary>
        /// Replace only colliding items. Add new items if any.
        /// </summary>
        UpdateExisting,

        /// <summary>
        /// Append new items.
        /// </summary>
        Append
    }

    /// <summary>
    /// Defines the methods and properties for an object instance how make API calls to retrieve a collection of data objects.
    /// </summary>
    public interface IApiBoundDataSource
    {
        /// <summary>
        /// Occurs when the collection refreshing operation is started.
        /// </summary>
        event EventHandler CollectionRefreshing;

        /// <summary>
        /// Occurs when the collection refreshing operation is completed.
        /// </summary>
        event EventHandler CollectionRefreshed;

        /// <summary>
        /// Gets the total count of all available items. Only valid after the first refresh operation.
        /// </summary>
        /// <returns></returns>
        int TotalCount { get; }

        /// <summary>
        /// Gets or sets the sorting expression.
        /// </summary>
        /// <value>
        /// The sorting expression.
        /// </value>
        string SortingKey { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is first time loading.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is first time loading; otherwise, <c>false</c>.
        /// </value>
        bool IsFirstTimeLoading { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is loading.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is loading; otherwise, <c>false</c>.
        /// </value>
        bool IsLoading { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is more available.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is more available; otherwise, <c>false</c>.
        /// </value>
        bool IsMoreAvailable { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is auto refresh.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is auto refresh; otherwise, <c>false</c>.
        /// </value>
        bool IsAutoRefresh { get; }

        /// <summary>
        /// Discard the existing items and refresh this collection.
        /// </summary>
        /// <returns></returns>
        Task RefreshCollectionAsync(CollectionRefreshModes refreshMode = CollectionRefreshModes.PopulateOnce);

        /// <summary>
        /// Enables the automatic refresh.
        /// </summary>
        void EnableAutoRefresh();

        /// <summary>
        /// Disables the automatic refresh.
        /// </summary>
        void DisableAutoRefresh();

        /// <summary>
        /// Cancel the refresh collection operation.
        /// </summary>
        void CancelRefreshCollection();

        /// <summary>
        /// Invalidates the collection. (Currently existing items will be cleared.)
        /// </summary>
        /// <param name="cancelRefresh">if set to <c>true</c> [cancel refresh].</param>
        void InvalidateCollection(bool cancelRefresh = true);
    }

    /// <summary>
    /// An API bound observable collection whose data objects are the collection items themselves.
    /// </summary>
    /// <typeparam name="TDataObject">The type of the data object.</typeparam>
    public abstract class AbstractApiBoundObservableCollection<TDataObject> : AbstractApiBoundObservableCollection<TDataObject, TDataObject>
        where TDataObject : class, IDataObject, IIdentifiedCollectionItem
    {
        protected AbstractApiBoundObservableCollection() : base()
        {
        }

        protected override TDataObject ConvertDataObjectToCollectionItem(TDataObject dataObject)
        {
            return dataObject;
        }
    }

    /// <summary>
    /// This is an API bound observable collection. It is designed to work together with infinite scrolling controls.
    /// </summary>
    /// <typeparam name="TDataObject">The type of the data object.</typeparam>
    /// <typeparam name="TCollectionItem"></typeparam>
    /// <seealso cref="UpdatableObservableCollection{TItem}" />
    /// <seealso cref="System.ComponentModel.INotifyPropertyChanged" />
    /// <seealso cref="IApiBoundDataSource" />
    public abstract class AbstractApiBoundObservableCollection<TDataObject, TCollectionItem> : UpdatableObservableCollection<TCollectionItem>, INotifyPropertyChanged, IApiBoundDataSource, ICollection<TCollectionItem>
        where TDataObject : IDataObject
        where TCollectionItem : class, IIdentifiedCollectionItem
    {
        #region Backing Fields

        private static readonly ILog Logger = LogManager.GetLogger(typeof(AbstractApiBoundObservableCollection<TDataObject, TCollectionItem>));

        private int _currentOffset;
        private bool _isPopulated;
        private int _totalCount;
        private string _sortingKey;
        private string _searchText;
        private bool _isAutoRefresh;
        private bool _isLoading;
        private bool _isFirstTimeLoading;
        private bool _isMoreAvailable;
        private bool _isCancelled;
        private CancellationTokenSource _cancellationTokenSource;

        #endregion

        #region Backing and Auxiliary Fileds

        /// <summary>
        /// Serializes refreshes so that two calls never page the API or change the items at the
        /// same time.
        /// </summary>
        private readonly AsyncLock _asyncMutex = new AsyncLock();
        private readonly int? _timeoutMillis;
        /// <summary>
        /// The upper limit on items fetched by one refresh, whether loaded in chunks or in a single
        /// call.
        /// </summary>
        private readonly int _maxQueryItems;

        #endregion

        #region Events

        public event EventHandler CollectionRefreshing;
        public event EventHandler CollectionRefreshed;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the total count of all available items.
        /// </summary>
        /// <value>
        /// The total count.
        /// </value>
        public int TotalCount
        {
            get { return _totalCount; }
            private set
            {
                _totalCount = value;
                RaiseNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the sorting key.
        /// </summary>
        /// <value>
        /// The sorting key.
        /// </value>
        public string SortingKey
        {
            get { return _sortingKey; }
            set
            {
                _sortingKey = value;
                RaiseNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the search text.
        /// </summary>
        /// <value>
        /// The search text.
        /// </value>
        public string SearchText
        {
            get { return _searchText; }
            set
            {
                _searchText = value;
                RaiseNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets whether to refresh automatically.
        /// </summary>
        /// <value>
        /// The auto refresh.
        /// </value>
        public bool IsAutoRefresh
        {
            get { return _isAutoRefresh; }
            set
            {
                _isAutoRefresh = value;
                RaiseNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is first time loading.
        /// </summary>
        /// <returns></returns>
        public bool IsFirstTimeLoading
        {
            get { return _isFirstTimeLoading; }
            private set
            {
                _isFirstTimeLoading = value;
                RaiseNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is loading.
        /// </summary>
        public bool IsLoading
        {
            get { return _isLoading; }
            private set
            {
                _isLoading = value;
                RaiseNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is more available.
        /// </summary>
        public bool IsMoreAvailable
        {
            get { return _isMoreAvailable; }
            private set
            {
                _isMoreAvailable = value;
                RaiseNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is cancelled.
        /// </summary>
        public bool IsCancelled
        {
            get { return _isCancelled; }
            private set
            {
                _isCancelled = value;
                RaiseNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// When a subclass returns a value, one refresh is split into several calls of at most this
        /// size. Null means a single call.
        /// </summary>
        public virtual int? ItemsPerChunk => null;
        #endregion

        #region Constructors and Startup Logic

        /// <summary>
        /// Initializes a new instance of the <see cref="AbstractApiBoundObservableCollection{TDataObject, TCollectionItem}"/> class.
        /// </summary>
        protected AbstractApiBoundObservableCollection(int maxQueryItems = 25, int? timeoutMillis = null, bool autoRefresh = true)
        {
            _timeoutMillis = timeoutMillis;
            _currentOffset = 0;
            _maxQueryItems = maxQueryItems;
            _isAutoRefresh = autoRefresh;
            _isPopulated = false;
            // Starts as true so the first refresh is allowed before the total count is known.
            _isMoreAvailable = true;

            // Listens to its own property changes so that changing the sort key or search text
            // triggers a reload.
            PropertyChanged += AbstractApiBoundObservableCollection_PropertyChanged;
        }

        #endregion

        #region Event Procedures

        /// <summary>
        /// Abstracts the API bound observable collection_ property changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private async void AbstractApiBoundObservableCollection_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!IsAutoRefresh)
            {
                return;
            }

            switch (e.PropertyName)
            {
                case nameof(SortingKey):
                case nameof(SearchText):
                    // ConfigureAwait(true) keeps the refresh on the caller's context, because it
                    // changes an observable collection.
                    await RefreshCollectionAsync(CollectionRefreshModes.ReplaceExisting).ConfigureAwait(true);
                    break;
            }
        }

        #endregion

        /// <summary>
        /// Refreshes the collection asynchronously.
        /// </summary>
        /// <returns></returns>
        public async Task RefreshCollectionAsync(CollectionRefreshModes refreshMode = CollectionRefreshModes.PopulateOnce)
        {
            // Reset before the PopulateOnce check, so an early return also clears the flag from an
            // earlier cancellation.
            IsCancelled = false;

            // Checked outside the lock, so two PopulateOnce calls made together can both pass this
            // check; they still run one after the other.
            if (refreshMode == CollectionRefreshModes.PopulateOnce && _isPopulated)
            {
                Logger.Debug("RefreshMode.PopulateOnce and collection already populated.");
                return;
            }

            using (await _asyncMutex.LockAsync())
            {
                OnCollectionRefreshing();

                try
                {
                    IsLoading = true;
                    if (!_isPopulated)
                    {
                        IsFirstTimeLoading = true;
                    }

                    // A new source for each refresh, so an earlier cancel or timeout doesn't carry
                    // over. With _timeoutMillis set, it cancels on its own after that delay.
                    _cancellationTokenSource?.Dispose();
                    _cancellationTokenSource = RefreshCancellationTokenSource();
                    var cancellationToken = _cancellationTokenSource.Token;

                    if (refreshMode == CollectionRefreshModes.ReplaceExisting || refreshMode == CollectionRefreshModes.PopulateOnce)
                    {
                        // Passes false, so invalidation doesn't cancel the token just created. It
                        // resets the offset to 0 and clears the items.
                        InvalidateCollection(false);
                    }

                    Logger.Debug("Querying API for data objects...");
                    IList<TDataObject> loadedItems;

                    if (ItemsPerChunk != null)
                    {
                        var itemsPerChunk = (int)ItemsPerChunk;

                        Logger.Debug($"Chunked loading of items offset={_currentOffset}; maxQueryItems={_maxQueryItems}; chunkSize={itemsPerChunk}");
                        loadedItems = new List<TDataObject>();

                        // Local copies, so the fields don't change during the loop; _currentOffset
                        // advances only once, afterwards.
                        var currentOffset = _currentOffset;
                        var maxQueryItems = _maxQueryItems;

                        int nextChunkSize;
                        IListResponse<TDataObject> loadItemsResponse;
                        do
                        {
                            // Example: a chunk size of 10 and a maximum of 25 give requests of 10,
                            // 10 and 5 items, as long as each chunk comes back full.
                            nextChunkSize = Math.Min(itemsPerChunk, maxQueryItems);
                            Logger.Debug($"Chunk size={nextChunkSize}; remaining={maxQueryItems}; currentOffset={currentOffset}");

                            loadItemsResponse = await LoadItemsFromApiAsync(cancellationToken, refreshMode, currentOffset, nextChunkSize, SortingKey, SearchText).ConfigureAwait(true);
                            // Add here takes the whole page list, which relies on an overload from
                            // the imported collection helpers.
                            loadedItems.Add(loadItemsResponse.Items);

                            TotalCount = loadItemsResponse.TotalCount;

                            currentOffset += loadItemsResponse.Items.Count;
                            maxQueryItems -= loadItemsResponse.Items.Count;
                        } while (maxQueryItems > 0 && loadItemsResponse.Items.Count >= nextChunkSize);

                        Logger.Debug($"Chunk size={nextChunkSize} but only {loadItemsResponse.Items.Count} items returned, chunked loading completed due to exhaustion or max query limit.");
                    }
                    else
                    {
                        var loadItemsResponse = await LoadItemsFromApiAsync(cancellationToken, refreshMode, _currentOffset, _maxQueryItems, SortingKey, SearchText).ConfigureAwait(true);
                        loadedItems = loadItemsResponse.Items;
                        TotalCount = loadItemsResponse.TotalCount;
                    }

                    Logger.Debug($"Returned {loadedItems.Count} data object(s) of total {TotalCount}.");

                    // Checked after the API call returns, so a cancel that arrives while waiting
                    // still drops the loaded page. The offset advances only for items added.
                    cancellationToken.ThrowIfCancellationRequested();

                    foreach (var dataObject in loadedItems)
                    {
                        cancellationToken.ThrowIfCancellationRequested();

                        if (refreshMode == CollectionRefreshModes.UpdateExisting)
                        {
                            // UpdateExisting replaces items with the same Id in place. Other modes
                            // append, and Add skips null or unavailable items.
                            AddOrUpdate(ConvertDataObjectToCollectionItem(dataObject));
                        }
                        else
                        {
                            Logger.Debug($"Adding new item.");
                            Add(ConvertDataObjectToCollectionItem(dataObject));
                        }

                        _currentOffset++;
                    }

                    // The total comes from the last response. Example: offset 25 of a total of 40
                    // means more is available.
                    IsMoreAvailable = _currentOffset < TotalCount;

                    // Set only on success. A cancelled or failed refresh leaves PopulateOnce able
                    // to run again.
                    _isPopulated = true;
                }
                catch (OperationCanceledException)
                {
                    IsCancelled = true;
                }
                catch (HttpRequestException ex)
                {
                    // Network failures are logged and reported as cancelled instead of being
                    // thrown to the caller.
                    Logger.WarnFormat("Refresh operation failed with message: {0}", ex.Message);

                    IsCancelled = true;
                }
                finally
                {
                    // Always runs, so loading flags are cleared and the Refreshed event fires even
                    // on failure or cancel.
                    IsFirstTimeLoading = false;
                    IsLoading = false;

                    OnCollectionRefreshed();
                }
            }
        }

        /// <summary>
        /// Enables the automatic refresh.
        /// </summary>
        public void EnableAutoRefresh()
        {
            IsAutoRefresh = true;
        }

        /// <summary>
        /// Disables the automatic refresh.
        /// </summary>
        public void DisableAutoRefresh()
        {
            IsAutoRefresh = false;
        }

        /// <summary>
        /// Cancels the refresh collection.
        /// </summary>
        public void CancelRefreshCollection()
        {
            // Does nothing unless a refresh is running, so _cancellationTokenSource is used only
            // after a refresh has created it.
            if (_isLoading)
            {
                Logger.Debug("Cancelling collection refresh.");
                _cancellationTokenSource.Cancel();
            }
        }

        /// <summary>
        /// Invalidates the collection.
        /// </summary>
        /// <param name="cancelRefresh"></param>
        public void InvalidateCollection(bool cancelRefresh = true)
        {
            // Cancels any running refresh by default. RefreshCollectionAsync passes false so it
            // doesn't cancel itself.
            if (cancelRefresh)
            {
                CancelRefreshCollection();
            }

            Logger.Debug("Invalidating collection.");

            _currentOffset = 0;
            _isPopulated = false;
            // Writes the field directly, so no change notification is raised for IsCancelled.
            _isCancelled = false;
            IsMoreAvailable = true;
            TotalCount = 0;
            // Clear raises a Reset change, which also rebuilds the Id lookup table.
            Clear();
        }

        #region Hooks

        /// <summary>
        /// Intended for any implementing inherit to perform pre-refresh logic.
        /// <p/>
        /// Don't forget to call: base.OnCollectionRefreshing()
        /// </summary>
        protected virtual void OnCollectionRefreshing()
        {
            CollectionRefreshing?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Intended for any implementing inherit to perform post-refresh logic.
        /// <p/>
        /// Don't forget to call: base.OnCollectionRefreshed()
        /// </summary>
        protected virtual void OnCollectionRefreshed()
        {
            CollectionRefreshed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Refresheses the cancellation token source.
        /// </summary>
        /// <returns></returns>
        private CancellationTokenSource RefreshCancellationTokenSource()
        {
            // Null means no timeout. Otherwise the token cancels itself after that many
            // milliseconds.
            return _timeoutMillis == null ? new CancellationTokenSource() : new CancellationTokenSource((int)_timeoutMillis);
        }
        #endregion Hooks

        #region Methods

        /// <summary>
        /// Request data objects from API.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="refreshMode">The refresh mode.</param>
        /// <param name="limit">The number of items to request.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="sortingKey">The sorting key.</param>
        /// <param name="searchText">The search text.</param>
        /// <returns></returns>
        /// <remarks>Normally you would use this method as the starting point for building your own APIs.</remarks>
        protected abstract Task<IListResponse<TDataObject>> LoadItemsFromApiAsync(CancellationToken cancellationToken, CollectionRefreshModes refreshMode, int offset, int limit, string sortingKey, string searchText);
        /// <summary>
        /// Maps each loaded data object to the item stored in the collection.
        /// </summary>
        protected abstract TCollectionItem ConvertDataObjectToCollectionItem(TDataObject dataObject);

        #endregion

        #region INotifyPropertyChanged Support

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises notify property changed event.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        private void RaiseNotifyPropertyChanged([CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region ICollection<ICollectionItem> Support

        /// <summary>
        /// Routes the interface Add through the filtering Add, so null or unavailable items are
        /// skipped here too.
        /// </summary>
        void ICollection<TCollectionItem>.Add(TCollectionItem item)
        {
            Add(item);
        }
        #endregion ICollection<ICollectionItem> Support
    }
}
