// Stand-in for ServiceStack.OrmLite's OrmLiteConnectionFactory and its Open() extension, written from the callers
// in 012 (DataServiceBase): new OrmLiteConnectionFactory(connectionString, SqliteDialect.Provider).Open().
using System.Data;
using ServiceStack.Data;

namespace ServiceStack.OrmLite
{
    /// <summary>
    /// Opens SQLite connections for the connection string the caller builds.
    /// </summary>
    public class OrmLiteConnectionFactory : IDbConnectionFactory
    {
        private readonly string _connectionString;
        private readonly SqliteOrmLiteDialectProvider _dialectProvider;

        public OrmLiteConnectionFactory(string connectionString, SqliteOrmLiteDialectProvider dialectProvider)
        {
            _connectionString = connectionString;
            _dialectProvider = dialectProvider;
        }

        /// <summary>
        /// Returns an open connection; a command created on it joins the transaction pending on it.
        /// </summary>
        public IDbConnection OpenDbConnection()
        {
            var connection = _dialectProvider.CreateConnection(_connectionString);
            connection.Open();
            return connection;
        }
    }

    public static class OrmLiteConnectionFactoryExtensions
    {
        public static IDbConnection Open(this IDbConnectionFactory connectionFactory)
        {
            return connectionFactory.OpenDbConnection();
        }
    }
}
