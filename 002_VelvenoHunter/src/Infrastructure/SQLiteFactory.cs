/*
 * Opens the app's SQLite database, Data.db, in the local application data folder and makes sure
 * each table the app stores exists before handing out the connection. Create blocks until
 * CreateTables finishes, so the returned connection is ready for queries. Create returns object,
 * so callers must cast the result to SQLiteAsyncConnection.
 */
using Velveno.Hunter.Api.Client;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Velveno.Hunter.Infrastructure;
public class SQLiteFactory
{

    public object Create()
    {
        //https://learn.microsoft.com/fr-fr/dotnet/maui/data-cloud/database-sqlite?view=net-maui-7.0

        var dbPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Data.db");
        var connection = new SQLiteAsyncConnection(dbPath);

        // This wait blocks the calling thread. The ConfigureAwait(false) calls in CreateTables
        // keep their continuations from needing that blocked thread to go on.
        Task.WaitAll(CreateTables(connection));
        return connection;
    }
    

    /// <summary>
    /// CreateTableAsync creates a missing table or adds new columns to an existing one. The table
    /// order here has no effect, and running the method on every start keeps existing rows.
    /// </summary>
    public async Task CreateTables(SQLiteAsyncConnection connection)
    {
        await connection.CreateTableAsync<AppVersion>().ConfigureAwait(false);
        await connection.CreateTableAsync<Declaration>().ConfigureAwait(false);
        await connection.CreateTableAsync<Department>().ConfigureAwait(false);
        await connection.CreateTableAsync<DeviceInformation>().ConfigureAwait(false);
        await connection.CreateTableAsync<Grouping>().ConfigureAwait(false);
        await connection.CreateTableAsync<HuntingMode>().ConfigureAwait(false);
        await connection.CreateTableAsync<HuntingModeGrouping>().ConfigureAwait(false);
        await connection.CreateTableAsync<Quota>().ConfigureAwait(false);
        await connection.CreateTableAsync<Species>().ConfigureAwait(false);
        await connection.CreateTableAsync<SpeciesCategory>().ConfigureAwait(false);
        await connection.CreateTableAsync<SpeciesGrouping>().ConfigureAwait(false);
        await connection.CreateTableAsync<DeclarationPicture>().ConfigureAwait(false);
        await connection.CreateTableAsync<DeclarationDetails>().ConfigureAwait(false);
        await connection.CreateTableAsync<Calque>().ConfigureAwait(false);
    }
}
