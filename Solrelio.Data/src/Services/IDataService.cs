/*
 * Describes a data service that owns a database connection and an options store, is disposable,
 * and is started and finished through async calls.
 */
using System;
using System.Data;
using System.Threading;
using System.Threading.Tasks;
using Solrelio.Data.Collections;

namespace Solrelio.Data.Services
{
    public interface IDataService : IDisposable
    {
        IDbConnection Connection { get; }

        OptionsCollection Options { get; }

        Task InitializeAsync(CancellationToken cancellationToken);

        Task FinalizeAsync(CancellationToken cancellationToken);
    }
}
