using Velveno.Hunter.Api.Client;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Velveno.Hunter.Infrastructure;
public class SQLiteFactory
{

    /// <summary>
    /// Blocks until every table exists so the connection is ready as soon as it is returned.
    /// </summary>
    public object Create()
    {
        //https://learn.microsoft.com/fr-fr/dotnet/maui/data-cloud/database-sqlite?view=net-maui-7.0

        var dbPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Data.db");
        var sqlLine = new SQLiteAsyncConnection(dbPath);

        Task.WaitAll(new List<Task> { CreateTables(sqlLine) }.ToArray());
        return sqlLine;
    }
    

    /// <summary>
    /// CreateTableAsync also adds new columns to existing tables, so running it on every start
    /// keeps the schema current.
    /// </summary>
    public async Task CreateTables(SQLiteAsyncConnection sqlLine)
    {
        await sqlLine.CreateTableAsync<AppVersion>().ConfigureAwait(false);
        await sqlLine.CreateTableAsync<Declaration>().ConfigureAwait(false);
        await sqlLine.CreateTableAsync<Department>().ConfigureAwait(false);
        await sqlLine.CreateTableAsync<DeviceInformation>().ConfigureAwait(false);
        await sqlLine.CreateTableAsync<Grouping>().ConfigureAwait(false);
        await sqlLine.CreateTableAsync<HuntingMode>().ConfigureAwait(false);
        await sqlLine.CreateTableAsync<HuntingModeGrouping>().ConfigureAwait(false);
        await sqlLine.CreateTableAsync<Quota>().ConfigureAwait(false);
        await sqlLine.CreateTableAsync<Species>().ConfigureAwait(false);
        await sqlLine.CreateTableAsync<SpeciesCategory>().ConfigureAwait(false);
        await sqlLine.CreateTableAsync<SpeciesGrouping>().ConfigureAwait(false);
        await sqlLine.CreateTableAsync<DeclarationPicture>().ConfigureAwait(false);
        await sqlLine.CreateTableAsync<DeclarationDetails>().ConfigureAwait(false);
        await sqlLine.CreateTableAsync<Calque>().ConfigureAwait(false);
    }
}
