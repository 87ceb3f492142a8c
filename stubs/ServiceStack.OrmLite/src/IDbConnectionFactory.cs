// Stand-in for ServiceStack.OrmLite's ServiceStack.Data.IDbConnectionFactory, written from the callers in 012
// (DataServiceBase keeps one and opens its connection with the Open() extension).
using System.Data;

namespace ServiceStack.Data
{
    /// <summary>
    /// Opens connections to one database.
    /// </summary>
    public interface IDbConnectionFactory
    {
        IDbConnection OpenDbConnection();
    }
}
