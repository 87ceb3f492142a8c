/*
 * Keeps an in-memory collection of models mirrored from a local database and brought up to date
 * from a remote API. A subclass supplies table creation, loading from the database, fetching
 * remote data and writing queued data objects, and this base class orders those steps.
 * Initialization creates tables, loads rows, and reads the last server timestamp and refresh time
 * from the data service's options. A refresh fetches remote data only when due and queues data
 * objects through AddPendingDataObject. UpdateDatabaseAsync then writes that queue, stores both
 * metadata values in one transaction and reloads the collection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using System.Threading.Tasks;
using Solrelio.API;
using Solrelio.Data.Services;
using log4net;
using Nito.AsyncEx;

namespace Solrelio.Data.Collections
{
    public abstract class AbstractRemoteCollection<TModel, TDataObject> : IEnumerable<TModel>
    {
        /// <summary>
        /// collectionId prefixes every option key and every log line, so collections sharing one
        /// data service need distinct ids to keep their metadata apart.
        /// </summary>
        protected AbstractRemoteCollection(IDataService dataService, string collectionId)
        {
            _dataService = dataService;
            _collectionId = collectionId;
        }

        public async Task InitializeCollectionAsync(bool forceInitialize = false, CancellationToken cancellationToken = default)
        {
            // Runs once per instance unless forced; _isInitialized is set only after every step
            // below succeeds, so a failed attempt runs again in full on the next call.
            if (_isInitialized && !forceInitialize) return;
            
            Logger.Debug(_collectionId + ": Initializing collection...");

            // Tables must exist before the load below selects from them.
            EnsureDatabaseTablesExists(_dataService.Connection);

            await LoadCollectionFromLocalDatabaseAsync(_dataService.Connection, cancellationToken).ConfigureAwait(false);

            // Restores the metadata that UpdateDatabaseAsync persisted; with collectionId
            // "EncodingsCollection" the key read here is "EncodingsCollection.lastTimestamp".
            LastTimestamp = _dataService.Options.GetLongValue(GetOptionFullKey(LAST_TIMESTAMP_META_KEY));
            RefreshTime = _dataService.Options.GetDateTimeValue(GetOptionFullKey(REFRESH_TIME_META_KEY));
            _isInitialized = true;

            Logger.Debug(_collectionId + ": Done initializing collection");
        }

        public void InvalidateLocalTimestamp()
        {
            // Removing the stored values and nulling the in-memory ones makes the next refresh
            // unconditional, because RefreshTime is null, and hands the subclass a null
            // LastTimestamp.
            _dataService.Options.RemoveOption(GetOptionFullKey(LAST_TIMESTAMP_META_KEY));
            _dataService.Options.RemoveOption(GetOptionFullKey(REFRESH_TIME_META_KEY));
            LastTimestamp = null;
            RefreshTime = null;
        }

        //--------------------------------------------------
        // Async methods
        //--------------------------------------------------

        public async Task RefreshWithRemoteApiAsync(IApiClient apiClient, CancellationToken cancellationToken = default, bool forceRefresh = false)
        {
            // Ensures the stored LastTimestamp is loaded before the subclass uses it for the
            // remote request.
            await InitializeCollectionAsync(cancellationToken: cancellationToken).ConfigureAwait(false);

            Logger.DebugFormat(_collectionId + ": Begin RefreshWithRemoteApiAsync");

            // A refresh runs when forced, when no refresh time is known, or once local time passes
            // it; with the default ComputeRefreshTimestamp returning null, every call refreshes.
            if (forceRefresh || RefreshTime == null || DateTime.Now > RefreshTime)
            {
                Logger.DebugFormat(_collectionId + ": Refreshing...");
                // Fetched data only lands in the pending queue here; nothing reaches the database
                // until UpdateDatabaseAsync, which is also the only place the new LastTimestamp
                // and RefreshTime are persisted.
                var lastTimestamp = await LoadDataFromRemoteApi(apiClient, cancellationToken).ConfigureAwait(false);
                LastTimestamp = lastTimestamp;
                RefreshTime = ComputeRefreshTimestamp(lastTimestamp);
            }

            Logger.DebugFormat(_collectionId + ": End RefreshWithRemoteApiAsync");
        }

        public async Task InitializeAndRefreshFromRemoteApi(IApiClient apiClient, CancellationToken cancellationToken = default)
        {
            await InitializeCollectionAsync(cancellationToken: cancellationToken).ConfigureAwait(false);
            cancellationToken.ThrowIfCancellationRequested();
            await RefreshWithRemoteApiAsync(apiClient, cancellationToken).ConfigureAwait(false);
        }

        public async Task UpdateDatabaseAsync(CancellationToken cancellationToken = default)
        {
            // AddPendingDataObject takes the same lock, so no object can be appended between the
            // write below and the Clear and then be dropped without being written.
            using (await _pendingDataObjectsLock.LockAsync(cancellationToken))
            {
                var tx = _dataService.Connection.BeginTransaction();

                bool dataObjectsProcessed;
                try
                {
                    await UpdateLocalDatabaseWithPendingDataAsync(_dataService.Connection, _pendingDataObjects, cancellationToken).ConfigureAwait(false);

                    // Metadata is written inside the same transaction as the data, so the stored
                    // timestamp and the stored rows commit or roll back together.
                    _dataService.Options.SetLongValue(GetOptionFullKey(LAST_TIMESTAMP_META_KEY), LastTimestamp);
                    _dataService.Options.SetDateTimeValue(GetOptionFullKey(REFRESH_TIME_META_KEY), RefreshTime);

                    tx.Commit();

                    // The queue is cleared only after Commit; if any step throws, the transaction
                    // rolls back and the queued objects remain for the next call.
                    dataObjectsProcessed = _pendingDataObjects.Count > 0;
                    _pendingDataObjects.Clear();
                }
                catch (Exception)
                {
                    tx.Rollback();
                    throw;
                }

                // Reloading only when rows were written keeps an empty update from rebuilding the
                // in-memory collection.
                if (dataObjectsProcessed)
                {
                    await LoadCollectionFromLocalDatabaseAsync(_dataService.Connection, cancellationToken).ConfigureAwait(false);
                }
            }
        }

        public async Task LoadCollectionAndRefreshWithRemoteApiAsync(IApiClient apiClient, CancellationToken cancellationToken = default)
        {
            // Full sequence: load local data, refresh from the API if due, then persist whatever
            // was queued.
            await InitializeAndRefreshFromRemoteApi(apiClient, cancellationToken).ConfigureAwait(false);
            cancellationToken.ThrowIfCancellationRequested();
            await UpdateDatabaseAsync(cancellationToken).ConfigureAwait(false);
        }

        //--------------------------------------------------
        // Meta-data
        //--------------------------------------------------

        public long? LastTimestamp { get; private set; }
        public DateTime? RefreshTime { get; private set; }

        //--------------------------------------------------
        // IEnumerable
        //--------------------------------------------------

        IEnumerator IEnumerable.GetEnumerator()
        {
            // The non-generic enumerator delegates to the typed one.
            return GetEnumerator();
        }

        public IEnumerator<TModel> GetEnumerator()
        {
            // Enumeration reads the subclass's live collection, which each reload from the
            // database rebuilds.
            return InternalEnumerable.GetEnumerator();
        }

        //--------------------------------------------------
        // Members left to be implemented by subclass
        //--------------------------------------------------

        protected abstract IEnumerable<TModel> InternalEnumerable { get; }
        /// <summary>
        /// Must return the server timestamp to store as LastTimestamp, and should queue remote
        /// objects through AddPendingDataObject rather than write them.
        /// </summary>
        protected abstract Task<long?> LoadDataFromRemoteApi(IApiClient apiClient, CancellationToken cancellationToken);
        protected abstract Task LoadCollectionFromLocalDatabaseAsync(IDbConnection db, CancellationToken cancellationToken);
        protected abstract Task UpdateLocalDatabaseWithPendingDataAsync(IDbConnection db, IEnumerable<TDataObject> pendingDataObjects, CancellationToken cancellationToken);

        protected abstract void EnsureDatabaseTablesExists(IDbConnection db);

        //--------------------------------------------------
        // Helpers
        //--------------------------------------------------

        private string GetOptionFullKey(string key) => _collectionId + "." + key;

        protected virtual void AddPendingDataObject(TDataObject dataObject)
        {
            // Takes the lock synchronously, so a call blocks while UpdateDatabaseAsync holds it.
            using (_pendingDataObjectsLock.Lock())
            {
                _pendingDataObjects.Add(dataObject);
            }
        }

        /// <summary>
        /// Null keeps RefreshTime null, so RefreshWithRemoteApiAsync fetches on every call; an
        /// override can return the next due time instead.
        /// </summary>
        protected virtual DateTime? ComputeRefreshTimestamp(long? lastTimestamp)
        {
            return null;
        }

        #region Internal Data

        private static readonly ILog Logger = LogManager.GetLogger(typeof(AbstractRemoteCollection<TModel, TDataObject>));

        private const string LAST_TIMESTAMP_META_KEY = "lastTimestamp";
        private const string REFRESH_TIME_META_KEY = "refreshTime";

        private readonly string _collectionId;
        private readonly IDataService _dataService;
        /// <summary>
        /// Data objects fetched but not yet written; read and changed only under the lock below.
        /// </summary>
        private readonly List<TDataObject> _pendingDataObjects = new List<TDataObject>();
        private readonly AsyncLock _pendingDataObjectsLock = new AsyncLock();

        private bool _isInitialized = false;

        #endregion
    }

}
