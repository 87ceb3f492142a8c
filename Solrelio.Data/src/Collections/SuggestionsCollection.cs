/*
 * Keeps search suggestions from the remote API in a local table and in a list in memory.
 * LoadDataFromRemoteApi fetches what changed since LastTimestamp and queues the response.
 * UpdateLocalDatabaseWithPendingDataAsync then splits each queued response into its four groups
 * and upserts every item under its group's type string. LoadCollectionFromLocalDatabaseAsync
 * rebuilds Suggestions from rows in the Available state, so the list shows new data only after
 * that reload.
 */
using System.Collections.Generic;
using System;
using System.Threading;
using System.Threading.Tasks;
using Solrelio.API;
using Solrelio.API.Common.DataObjects;
using Solrelio.API.Services.CommonService;
using Solrelio.Data.Common.Models;
using Solrelio.Data.Common.Models.Common;
using System.Data;
using System.Collections;
using ServiceStack.OrmLite;
using System.Linq;
using Solrelio.Data.Extensions;
using Solrelio.Data.Services;

namespace Solrelio.Data.Collections
{
    /// <summary>
    /// Search suggestions synced in increments, merged by remote id and type, kept sorted by text
    /// in memory.
    /// </summary>
    public class SuggestionsCollection : AbstractRemoteCollection<Suggestion, ListSuggestionsResponse.SuggestionsDataObject>
    {
        #region Constants

        /// <summary>
        /// Passed to the base constructor as this collection's identifier.
        /// </summary>
        private const string COLLECTION_META_ID = nameof(SuggestionsCollection);

        #endregion

        #region Constructor
        public SuggestionsCollection(IDataService dataService) : base(dataService, COLLECTION_META_ID)
        { }
        #endregion

        #region Fields

        /// <summary>
        /// Enumeration reads the Suggestions list directly, so it yields items in text order as of
        /// the last reload, or nothing after a cancelled fetch.
        /// </summary>
        protected override IEnumerable<Suggestion> InternalEnumerable => this.Suggestions;

        #region Properties

        public IList<Suggestion> Suggestions { get; } = new List<Suggestion>();

        #endregion

        #endregion

        #region AbstractRemoteCollection Abstracts

        protected override async Task<long?> LoadDataFromRemoteApi(IApiClient apiClient, CancellationToken cancellationToken)
        {
            try
            {
                // Sends the last stored timestamp so the server returns only what changed; the
                // returned ServerTimestamp becomes the next one.
                var response = await ApiClient.ApiCall(() => apiClient.CommonService.ListSuggestions(0, "micro", this.LastTimestamp, cancellationToken)).ConfigureAwait(false);

                // The whole response is queued as one pending item; its font family, author, tag
                // and foundry groups are split apart only when it is written to the database.
                this.AddPendingDataObject(response.Suggestions);

                return response.ServerTimestamp;
            }
            catch (OperationCanceledException)
            {
                // A cancelled fetch empties the list in memory but leaves database rows alone, so
                // the collection enumerates nothing until the next local reload; rethrowing passes
                // the cancellation on to the caller.
                InvalidateInternalCollections();
                throw;
            }
        }

        protected override async Task UpdateLocalDatabaseWithPendingDataAsync(IDbConnection db, IEnumerable<ListSuggestionsResponse.SuggestionsDataObject> pendingDataObjects, CancellationToken cancellationToken)
        {
            foreach (var pendingDataObject in pendingDataObjects)
            {
                // The type string is part of the upsert key, so the same remote id may appear once
                // per type without overwriting.
                await this.UpdateLocalDatabaseWithSuggestableDataObjectsAsync(db, "font-family", pendingDataObject.FontFamilies, cancellationToken).ConfigureAwait(false);
                await this.UpdateLocalDatabaseWithSuggestableDataObjectsAsync(db, "author", pendingDataObject.Authors, cancellationToken).ConfigureAwait(false);
                await this.UpdateLocalDatabaseWithSuggestableDataObjectsAsync(db, "tag", pendingDataObject.Tags, cancellationToken).ConfigureAwait(false);
                await this.UpdateLocalDatabaseWithSuggestableDataObjectsAsync(db, "type-foundry", pendingDataObject.Foundries, cancellationToken).ConfigureAwait(false);
            }
        }

        protected override async Task LoadCollectionFromLocalDatabaseAsync(IDbConnection db, CancellationToken cancellationToken)
        {
            // Clearing first keeps a repeated load from appending each suggestion a second time.
            InvalidateInternalCollections();

            var suggestions = await db.SelectAsync<Suggestion>(m => m.RecordState == (int)ModelBase.RecordStates.Available, cancellationToken)
                .ConfigureAwait(false);

            // Sorted by text here because the query does not order the rows.
            foreach (var suggestion in suggestions.OrderBy(i => i.Text))
            {
                // The list is filled one item at a time because the Suggestions property is
                // get-only, so the list instance is never replaced.
                this.Suggestions.Add(suggestion);
            }
        }

        private async Task UpdateLocalDatabaseWithSuggestableDataObjectsAsync(IDbConnection db, string suggestionType, IEnumerable dataObjects, CancellationToken cancellationToken)
        {
            // The groups arrive as a non-generic IEnumerable so that groups of different element
            // types can share this one method; a null group would throw here.
            foreach (var dataObject in dataObjects)
            {
                cancellationToken.ThrowIfCancellationRequested();
                // Items that do not implement ISuggestableDataObject are skipped quietly.
                if (dataObject is ISuggestableDataObject suggestableDataObject)
                {
                    await this.UpdateLocalDatabaseWithDataObjectAsync(db, suggestionType, suggestableDataObject, cancellationToken).ConfigureAwait(false);
                }
            }
        }

        private async Task UpdateLocalDatabaseWithDataObjectAsync(IDbConnection db, string suggestionType, ISuggestableDataObject dataObject, CancellationToken cancellationToken)
        {
            // The type string is stored on the row, so later loads can tell groups apart even
            // though all of them share one table.
            var suggestion = Suggestion.CreateFromDataObject(suggestionType, dataObject);
            // Matches on both ApiId and Type because ids are only unique within a type.
            await db.InsertOrUpdateExistingAsync(suggestion, m => m.ApiId == suggestion.ApiId  && m.Type == suggestion.Type, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Only the list in memory is cleared; the table is untouched.
        /// </summary>
        private void InvalidateInternalCollections()
        {
            this.Suggestions.Clear();
        }

        protected override void EnsureDatabaseTablesExists(IDbConnection db)
        {
            // Creates the Suggestion table only when it is absent, so rows already stored are
            // kept.
            db.CreateTableIfNotExists<Suggestion>();
        }

        #endregion
    }
}
