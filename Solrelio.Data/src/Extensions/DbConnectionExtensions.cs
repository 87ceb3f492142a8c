/*
 * Adds upsert helpers to a database connection: each first updates the rows matched by the
 * predicate and inserts the object only when no row changed. The async form returns the insert
 * result or null and lets exceptions through, while the synchronous forms report success as a
 * bool.
 */
using System;
using System.Data;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using ServiceStack.OrmLite;

namespace Solrelio.Data.Extensions
{
    public static class DbConnectionExtensions
    {
        public static bool InsertOrUpdateExisting<T>(this IDbConnection db, T obj, Expression<Func<T, bool>> @where)
        {
            return InsertOrUpdateExisting(db, obj, @where, out _);
        }

        public static async Task<long?> InsertOrUpdateExistingAsync<T>(this IDbConnection db, T obj, Expression<Func<T, bool>> @where, CancellationToken cancellationToken = default)
        {
            var numRowsAffected = await db.UpdateAsync(obj, @where, token: cancellationToken).ConfigureAwait(false);
            // Example: with where m.Id == "a" and no stored row, the update changes 0 rows and the
            // object is inserted; a null return means the update matched at least one row.
            if (numRowsAffected == 0)
            {
                return await db.InsertAsync(obj, token: cancellationToken).ConfigureAwait(false);
            }
            return null;
        }

        public static bool InsertOrUpdateExisting<T>(this IDbConnection db, T obj, Expression<Func<T, bool>> @where, out long? insertId)
        {
            insertId = null;
            try
            {
                var numRowsAffected = db.Update(obj, where);
                if (numRowsAffected == 0)
                {
                    insertId = db.Insert(obj);
                }
                return true;
            }
            catch (Exception)
            {
                // Any exception from the update or the insert is reported as false, with insertId
                // left null.
                return false;
            }
        }
    }
}
