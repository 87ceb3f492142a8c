/*
 * Holds one open SQLite connection through OrmLite and the options collection in which collections
 * store their metadata. The constructor builds the connection string, opens the connection,
 * creates collections and checks the stored schema version, migrating if it differs.
 * InitializeAsync and FinalizeAsync run subclass hooks under one async lock and must alternate,
 * initialize before finalize. Dispose closes the connection.
 */
using System;
using System.Data;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Belvodex.Commons.Exceptions;
using Belvodex.Gettext.Utilities;
using log4net;
using Nito.AsyncEx;
using ServiceStack.Data;
using ServiceStack.OrmLite;
using Solrelio.Data.Collections;

namespace Solrelio.Data.Services
{
    public abstract class DataServiceBase : IDataService
    {
        #region Construction

        protected DataServiceBase(string dbFilePath, string password = null)
        {
            // Example: path "app.db" without a password gives "Data Source=app.db;Version=3".
            var connectionString = password != null
                ? $"Data Source={dbFilePath};Version=3;Password={password}"
                : $"Data Source={dbFilePath};Version=3";

            Logger.Info("Using database: " + dbFilePath);
            ConnectionFactory = CreateConnectionFactory(connectionString) 
                ?? throw new DataServiceException("Unable to create database connection factory.");
            // The connection stays open for the object's lifetime and is shared by every
            // collection.
            Connection = ConnectionFactory.Open();
            try
            {
                // Collections must exist before the version check, because the check reads Options
                // and a migration can use subclass collections.
                CreateCollections();
                EnsureDatabaseCorrectVersion(Connection);

            }
            catch (Exception)
            {
                // Deleting the file lets the next start create a new database, and the
                // FatalErrorException tells the user to restart.
                Connection.Close();
                if (File.Exists(dbFilePath))
                {
                    // A copy is kept beside it, so the stored data is not lost with the file.
                    File.Copy(dbFilePath, dbFilePath + ".bak", true);
                    File.Delete(dbFilePath);
                    throw new FatalErrorException(Translator.Translate("Database Error"), Translator.Translate("Unable to open application database. Please restart the application."));
                }
                // Without a file there is nothing to delete; the error goes to the caller.
                throw;
            }
        }

        protected virtual void CreateCollections()
        {
            Options = new OptionsCollection(this);
        }

        #endregion

        public IDbConnection Connection { get; private set; }

        public OptionsCollection Options { get; private set; }

        #region IDisposable support

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Connection is nulled so a second Dispose does nothing.
                Connection?.Close();
                Connection = null;
            }
        }

        #endregion

        #region Database versioning and migration

        private const string DATABASE_VERSION_KEY = "database.version";

        protected virtual int RequiredDatabaseVersion => 1;

        protected void EnsureDatabaseCorrectVersion(IDbConnection db)
        {
            // A database with no version key is treated as new and stamped with the required
            // version, with no migration.
            if (!Options.HasValue(DATABASE_VERSION_KEY))
            {
                Options.SetIntValue(DATABASE_VERSION_KEY, RequiredDatabaseVersion);
            }
            else
            {
                // A null stored value becomes 0, so the migration then receives fromVersion 0.
                var currentVersion = Options.GetIntValue(DATABASE_VERSION_KEY, default) ?? 0;
                if (currentVersion != RequiredDatabaseVersion)
                {
                    Logger.Info($"Performing database migration from version {currentVersion}...");
                    MigrateDatabaseToCurrentVersion(db, currentVersion);
                    // Written only after the migration returns; if it throws, the old version
                    // stays and the constructor's catch handles the failure.
                    Options.SetIntValue(DATABASE_VERSION_KEY, RequiredDatabaseVersion);
                    Logger.Info($"Database migration completed. Current database version is {RequiredDatabaseVersion}");
                }
            }
        }

        protected virtual void MigrateDatabaseToCurrentVersion(IDbConnection db, int fromVersion)
        {
            // By default every differing version fails; subclasses override to support upgrades.
            throw new DataServiceException($"Database migration from version {fromVersion} is not supported.");
        }

        #endregion

        #region Async Initialize/Finalize

        public async Task InitializeAsync(CancellationToken cancellationToken)
        {
            using (await _asyncMutex.LockAsync())
            {
                // _isInitialized is set only after the hook completes, so a failed initialization
                // can be tried again.
                if (_isInitialized) throw new DataServiceException("DataService is already initialized.");
                await PerformInitializationAsync(cancellationToken);
                _isInitialized = true;
            }
        }

        public async Task FinalizeAsync(CancellationToken cancellationToken)
        {
            using (await _asyncMutex.LockAsync())
            {
                // Finalizing requires a completed InitializeAsync and resets the flag afterwards
                // so the service can be initialized again.
                if (!_isInitialized) throw new DataServiceException("DataService was not initialized.");
                await PerformFinalizationAsync(cancellationToken);
                _isInitialized = false;
            }
        }

        protected virtual Task PerformInitializationAsync(CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }

        protected virtual Task PerformFinalizationAsync(CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }

        #endregion

        #region Connection Factory

        protected IDbConnectionFactory ConnectionFactory { get; }

        private static IDbConnectionFactory CreateConnectionFactory(string connectionString)
        {
            // Uses the SQLite dialect for every connection this factory opens.
            return new OrmLiteConnectionFactory(connectionString, SqliteDialect.Provider);
        }

        #endregion

        #region Internal Members

        private static readonly ILog Logger = LogManager.GetLogger(typeof(DataServiceBase));

        private bool _isInitialized = false;
        private readonly AsyncLock _asyncMutex = new AsyncLock();

        #endregion
    }
}
