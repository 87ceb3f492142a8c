/*
 * Keeps encodings and their languages in two id-keyed dictionaries, filled from the local Encoding
 * and Language tables and updated from the remote encodings list. Remote encodings are fetched
 * with the last server timestamp and queued. When the base class writes the queue, each encoding
 * and its languages are upserted by id, and the dictionaries are then rebuilt from the available
 * rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using System.Threading.Tasks;
using Solrelio.API;
using Solrelio.API.Common.DataObjects.Common;
using Solrelio.Data.Common.Models;
using Solrelio.Data.Common.Models.Common;
using Solrelio.Data.Extensions;
using Solrelio.Data.Services;
using ServiceStack.OrmLite;
using Encoding = Solrelio.Data.Common.Models.Common.Encoding;

namespace Solrelio.Data.Collections
{
    public class EncodingsCollection : AbstractRemoteCollection<Encoding, EncodingDataObject>
    {
        private const string COLLECTION_META_ID = "EncodingsCollection";

        /// <summary>
        /// Throws KeyNotFoundException for an id that is not loaded.
        /// </summary>
        public Encoding this[string id] => Encodings[id];

        protected override IEnumerable<Encoding> InternalEnumerable => Encodings.Values;

        public Dictionary<string, Encoding> Encodings { get; } = new Dictionary<string, Encoding>();
        public Dictionary<string, Language> Languages { get; } = new Dictionary<string, Language>();

        #region Construction

        public EncodingsCollection(IDataService dataService) : base(dataService, COLLECTION_META_ID)
        {
        }

        #endregion

        protected override async Task<long?> LoadDataFromRemoteApi(IApiClient apiClient, CancellationToken cancellationToken)
        {
            try
            {
                // LastTimestamp is passed to the remote list call; after InvalidateLocalTimestamp
                // it is null.
                var response = await ApiClient.ApiCall(() =>
                    apiClient.CommonService.ListEncodings(
                        timestamp: LastTimestamp, cancellationToken: cancellationToken)).ConfigureAwait(false);

                foreach (var remoteEncodingDataObject in response.Encodings)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    AddPendingDataObject(remoteEncodingDataObject);
                }

                // This value becomes the base class's LastTimestamp.
                return response.ServerTimestamp;
            }
            catch (OperationCanceledException)
            {
                // On cancellation both dictionaries are emptied, so enumeration yields nothing
                // until the next load from the database.
                InvalidateInternalCollections();
                throw;
            }
        }

        protected override async Task LoadCollectionFromLocalDatabaseAsync(IDbConnection db, CancellationToken cancellationToken)
        {
            // Clearing first makes the reload replace the dictionaries' contents rather than merge
            // new rows into the old ones.
            InvalidateInternalCollections();

            // Only rows whose RecordState equals Available are loaded, for both tables.
            var encodingsDbData = await db.SelectAsync<Encoding>(m => m.RecordState == (int)ModelBase.RecordStates.Available, cancellationToken).ConfigureAwait(false);
            encodingsDbData.ForEach(e => Encodings[e.Id] = e);

            var languagesDbData = await db.SelectAsync<Language>(m => m.RecordState == (int)ModelBase.RecordStates.Available, cancellationToken).ConfigureAwait(false);
            foreach (var language in languagesDbData)
            {
                // A language whose encoding was not loaded is skipped: one with EncodingId "x" and
                // no available encoding "x" stays out of Languages and is linked to nothing.
                if (Encodings.ContainsKey(language.EncodingId))
                {
                    language.Encoding = Encodings[language.EncodingId];
                    language.Encoding.Languages.Add(language);
                    Languages[language.Id] = language;
                }
            }
        }

        protected override async Task UpdateLocalDatabaseWithPendingDataAsync(IDbConnection db, IEnumerable<EncodingDataObject> pendingDataObjects, CancellationToken cancellationToken)
        {
            // Runs inside the base class's transaction, so an exception or cancellation here rolls
            // back every upsert made so far.
            foreach (var encodingDataObject in pendingDataObjects)
            {
                var encoding = Encoding.CreateFromDataObject(encodingDataObject);
                // Upsert keyed by Id: an update that matches no row falls through to an insert.
                await db.InsertOrUpdateExistingAsync(encoding, m => m.Id == encoding.Id, cancellationToken).ConfigureAwait(false);

                foreach (var language in encoding.Languages)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    await db.InsertOrUpdateExistingAsync(language, m => m.Id == language.Id, cancellationToken).ConfigureAwait(false);
                }
            }
        }

        protected override void EnsureDatabaseTablesExists(IDbConnection db)
        {
            db.CreateTableIfNotExists<Encoding>();
            db.CreateTableIfNotExists<Language>();
        }

        #region Internal

        private void InvalidateInternalCollections()
        {
            Encodings.Clear();
            Languages.Clear();
        }

        #endregion
    }
}
