/*
 * Opens the application database at schema version 3 and exposes the encodings, filter nodes and
 * suggestions collections built on it. The base constructor creates the collections and runs any
 * needed migration. Initialization then refreshes all three collections from the API concurrently
 * and afterwards writes their queued data.
 */
using System;
using System.Data;
using System.Threading;
using System.Threading.Tasks;
using Solrelio.API;
using log4net;
using ServiceStack.OrmLite;
using Solrelio.Support;
using Solrelio.Data.Collections;
using Solrelio.Data.Common.Models.Common;
using Nito.AsyncEx;

namespace Solrelio.Data.Services
{
    public class ApplicationDataService : DataServiceBase
    {
        private readonly IApiClient _apiClient;
        /// <summary>
        /// A different stored version makes the base class call MigrateDatabaseToCurrentVersion.
        /// </summary>
        protected override int RequiredDatabaseVersion => 3;

        public EncodingsCollection Encodings { get; private set; }
        public FilterNodesCollection FilterNodes { get; private set; }
        public SuggestionsCollection Suggestions { get; private set; }

        #region Construction

        /// <summary>
        /// Uses the shared context's database path; without a shared context the path passed on is
        /// null.
        /// </summary>
        public ApplicationDataService(IApiClient apiClient) : this(apiClient, ApplicationContext.SharedContext?.DatabaseFilePath)
        {
        }

        private ApplicationDataService(IApiClient apiClient, string dbFilePath) : base(dbFilePath, DatabasePassword)
        {
            // Assigned after the base constructor returns, so CreateCollections and any migration
            // run before _apiClient is set.
            _apiClient = apiClient;
        }

        #endregion

        public static ApplicationDataService CreateDataService(IApiClient apiClient, string dbFilePath)
        {
            return new ApplicationDataService(apiClient, dbFilePath);
        }

        protected override void CreateCollections()
        {
            // The base call comes first so Options exists before the version check reads it.
            base.CreateCollections();
            Encodings = new EncodingsCollection(this);
            FilterNodes = new FilterNodesCollection(this);
            Suggestions = new SuggestionsCollection(this);
        }

        #region Overrides for DataServiceBase

        protected override async Task PerformInitializationAsync(CancellationToken cancellationToken)
        {
            Logger.Debug("Performing Initialization of ApplicationDataService...");
            // The three refreshes run concurrently and each only fills its own pending queue, so
            // the database writes wait for the second step.
            await Task.WhenAll(Encodings.InitializeAndRefreshFromRemoteApi(_apiClient, cancellationToken), FilterNodes.InitializeAndRefreshFromRemoteApi(_apiClient, cancellationToken), Suggestions.InitializeAndRefreshFromRemoteApi(_apiClient, cancellationToken)).ConfigureAwait(false);
            cancellationToken.ThrowIfCancellationRequested();
            await Task.WhenAll(Encodings.UpdateDatabaseAsync(cancellationToken), FilterNodes.UpdateDatabaseAsync(cancellationToken), Suggestions.UpdateDatabaseAsync(cancellationToken)).ConfigureAwait(false);
            Logger.Debug("Completed Initialization of ApplicationDataService.");
        }

        protected override void MigrateDatabaseToCurrentVersion(IDbConnection db, int fromVersion)
        {
            // Example: stored version 1 goes to the base method, which throws, so the base
            // constructor's recovery runs; stored version 2 skips this and applies only the
            // version 3 step.
            if (fromVersion < 2)
            {
                base.MigrateDatabaseToCurrentVersion(db, fromVersion);
            }

            if (fromVersion < 3)
            {
                Logger.Debug("Migrating database to version 3...");
                var tx = db.BeginTransaction(IsolationLevel.Serializable);
                try
                {
                    // Clearing Encodings' stored timestamp along with the rows means the next
                    // refresh is no longer based on a timestamp for data that has just been
                    // deleted.
                    db.DeleteAll<Language>();
                    db.DeleteAll<Encoding>();
                    db.AlterTable<Language>("add column LanguageId varchar(24)");
                    Encodings.InvalidateLocalTimestamp();
                    tx.Commit();
                    Logger.Debug("Database successfully migrated to version 3.");
                }
                catch (Exception ex)
                {
                    // Undoes the deletes and the column change together before the error reaches
                    // the constructor.
                    tx.Rollback();
                    Logger.Error("Error migrating database to version 3.", ex);
                    throw;
                }
            }
        }

        #endregion

        #region Internal Data

        private static readonly ILog Logger = LogManager.GetLogger(typeof(ApplicationDataService));

        private static readonly string DatabasePassword = "<DATABASE_PASSWORD>";
        
        #endregion
    }
}
