// Stand-in for ServiceStack.OrmLite's IDbConnection extension methods, written from the callers in 012: only the
// overloads they call. Every call runs at once under a lock on the connection (the async ones too, as OrmLite's
// SQLite provider does), and its command joins the transaction pending on the connection.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

namespace ServiceStack.OrmLite
{
    public static class OrmLiteApi
    {
        #region Schema

        public static void CreateTableIfNotExists<T>(this IDbConnection db)
        {
            var model = ModelDefinition.Of<T>();
            var columns = model.Fields.Select(p => ModelDefinition.Quote(ModelDefinition.GetColumnName(p)) + " "
                + SqliteOrmLiteDialectProvider.GetColumnType(p.PropertyType) + (p == model.PrimaryKey ? " PRIMARY KEY" : ""));
            ExecuteNonQuery(db, command => $"CREATE TABLE IF NOT EXISTS {model.TableName} ({string.Join(", ", columns)})");
        }

        /// <summary>
        /// Runs ALTER TABLE on the model's table with the given clause, e.g. "add column X varchar(24)".
        /// </summary>
        public static void AlterTable<T>(this IDbConnection db, string command)
        {
            ExecuteNonQuery(db, c => $"ALTER TABLE {ModelDefinition.Of<T>().TableName} {command}");
        }

        #endregion

        #region Read

        /// <summary>
        /// The first row matching the predicate, or null.
        /// </summary>
        public static T Single<T>(this IDbConnection db, Expression<Func<T, bool>> predicate)
        {
            return Query<T>(db, command => $"SELECT * FROM {ModelDefinition.Of<T>().TableName} WHERE {SqlExpression.ToWhere(predicate, command)} LIMIT 1").FirstOrDefault();
        }

        public static Task<List<T>> SelectAsync<T>(this IDbConnection db, Expression<Func<T, bool>> predicate, CancellationToken token = default)
        {
            token.ThrowIfCancellationRequested();
            return Task.FromResult(Query<T>(db, command => $"SELECT * FROM {ModelDefinition.Of<T>().TableName} WHERE {SqlExpression.ToWhere(predicate, command)}"));
        }

        /// <summary>
        /// Every row, read from the database while the caller enumerates.
        /// </summary>
        public static IEnumerable<T> SelectLazy<T>(this IDbConnection db)
        {
            var model = ModelDefinition.Of<T>();
            using (var command = db.CreateCommand())
            {
                command.CommandText = "SELECT * FROM " + model.TableName;
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                        yield return model.ReadRow<T>(reader);
                }
            }
        }

        #endregion

        #region Write

        /// <summary>
        /// Inserts every column of obj; returns the number of rows inserted.
        /// </summary>
        public static long Insert<T>(this IDbConnection db, T obj)
        {
            var model = ModelDefinition.Of<T>();
            return ExecuteNonQuery(db, command => $"INSERT INTO {model.TableName} ({string.Join(", ", model.Fields.Select(p => ModelDefinition.Quote(ModelDefinition.GetColumnName(p))))}) "
                + $"VALUES ({string.Join(", ", model.Fields.Select(p => SqlExpression.AddParameter(command, SqliteOrmLiteDialectProvider.ToDbValue(p.GetValue(obj), p.PropertyType))))})");
        }

        public static Task<long> InsertAsync<T>(this IDbConnection db, T obj, CancellationToken token = default)
        {
            token.ThrowIfCancellationRequested();
            return Task.FromResult(db.Insert(obj));
        }

        /// <summary>
        /// Writes every column of obj into the rows matching where; returns the number of rows matched.
        /// </summary>
        public static int Update<T>(this IDbConnection db, T obj, Expression<Func<T, bool>> where)
        {
            var model = ModelDefinition.Of<T>();
            return ExecuteNonQuery(db, command => $"UPDATE {model.TableName} SET "
                + string.Join(", ", model.Fields.Select(p => ModelDefinition.Quote(ModelDefinition.GetColumnName(p)) + " = "
                    + SqlExpression.AddParameter(command, SqliteOrmLiteDialectProvider.ToDbValue(p.GetValue(obj), p.PropertyType))))
                + " WHERE " + SqlExpression.ToWhere(where, command));
        }

        public static Task<int> UpdateAsync<T>(this IDbConnection db, T obj, Expression<Func<T, bool>> where, CancellationToken token = default)
        {
            token.ThrowIfCancellationRequested();
            return Task.FromResult(db.Update(obj, where));
        }

        public static int Delete<T>(this IDbConnection db, Expression<Func<T, bool>> where)
        {
            return ExecuteNonQuery(db, command => $"DELETE FROM {ModelDefinition.Of<T>().TableName} WHERE {SqlExpression.ToWhere(where, command)}");
        }

        public static int DeleteAll<T>(this IDbConnection db)
        {
            return ExecuteNonQuery(db, command => "DELETE FROM " + ModelDefinition.Of<T>().TableName);
        }

        #endregion

        #region Internal

        private static int ExecuteNonQuery(IDbConnection db, Func<IDbCommand, string> buildSql)
        {
            lock (db)
            {
                using (var command = db.CreateCommand())
                {
                    command.CommandText = buildSql(command);
                    return command.ExecuteNonQuery();
                }
            }
        }

        private static List<T> Query<T>(IDbConnection db, Func<IDbCommand, string> buildSql)
        {
            var model = ModelDefinition.Of<T>();
            var rows = new List<T>();
            lock (db)
            {
                using (var command = db.CreateCommand())
                {
                    command.CommandText = buildSql(command);
                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                            rows.Add(model.ReadRow<T>(reader));
                    }
                }
            }
            return rows;
        }

        #endregion
    }
}
