// Rules of the app's quota layer on a real SQLite file: the collective pin and totals a take
// adds to a grouping, and which groupings apply to a declaration.
using SQLite;
using Velveno.Hunter.Api.Client;
using Velveno.Hunter.Domain;
using Velveno.Hunter.Repositories;
using Velveno.Hunter.Services.Business;
using Xunit;

namespace Velveno.Hunter.Tests.Core;

public class QuotaRulesTests : IAsyncLifetime
{
    /// <summary>
    /// The file name carries a new GUID for each test instance, so no two tests share a database.
    /// </summary>
    private readonly string path = Path.Combine(Path.GetTempPath(), $"quota-{Guid.NewGuid():N}.db3");
    private SQLiteAsyncConnection db;

    public async Task InitializeAsync()
    {
        db = new SQLiteAsyncConnection(path);
        await db.CreateTablesAsync<Grouping, Quota, Declaration, SpeciesGrouping, HuntingModeGrouping>();
    }

    public async Task DisposeAsync()
    {
        // The connection is closed first, since File.Delete can fail while SQLite still holds the
        // file open.
        await db.CloseAsync();
        File.Delete(path);
    }

    [Fact]
    public async Task TakesRaiseTheCollectivePinUpToBlocked()
    {
        // With thresholds 2, 4 and 6 and takes of 2, the collective total steps 2, 4, 6 and meets
        // level 1, level 2 and then the maximum exactly, so each pin changes on equality.
        // TotalSeasonalIndividual starts at 1.
        var grouping = new Grouping { Id = Guid.NewGuid(), CanHunting = true, Level1Collective = 2, Level2Collective = 4, MaxCollective = 6, TotalSeasonalIndividual = 1 };
        await db.InsertAsync(grouping);
        // Only the database, the quota service and the declaration repository are given; the other
        // dependencies are null, so the path tested must not reach them.
        var service = new DeclarationService(null, db, null, null, new QuotaService(new QuotaRepository(db), new SpeciesRepository(db)), new DeclarationRepository(db), null);
        var declaration = new Declaration { Id = Guid.NewGuid(), Quantity = 2 };

        await service.UpdateQuotaOnSpeciesAsync(grouping, declaration, 2);
        // The grouping is read back from SQLite, so each assertion sees what was stored rather
        // than the object passed in.
        Assert.Equal(CollectivePin.WarnCheck, (await db.GetAsync<Grouping>(grouping.Id)).CollectivePin);

        await service.UpdateQuotaOnSpeciesAsync(grouping, declaration, 2);
        Assert.Equal(CollectivePin.Warn, (await db.GetAsync<Grouping>(grouping.Id)).CollectivePin);

        await service.UpdateQuotaOnSpeciesAsync(grouping, declaration, 2);
        var stored = await db.GetAsync<Grouping>(grouping.Id);
        Assert.Equal(CollectivePin.Blocked, stored.CollectivePin);
        // Reaching the maximum also turns hunting off.
        Assert.False(stored.CanHunting);
        Assert.Equal(6, stored.TotalCollective);
        // After three takes of 2, the seasonal total is 1 + 6 = 7, while the collective and daily
        // totals, which started at 0, are 6.
        Assert.Equal(7, stored.TotalSeasonalIndividual);
        Assert.Equal(6, stored.TotalDailyIndividual);
    }

    [Fact]
    public async Task DepartmentGroupingComesBeforeTheNationalOne()
    {
        Guid species = Guid.NewGuid(), mode = Guid.NewGuid();
        var national = new Grouping { Id = Guid.NewGuid(), Name = "National" };
        var local = new Grouping { Id = Guid.NewGuid(), Name = "Somme", DepartmentCode = "80" };
        var other = new Grouping { Id = Guid.NewGuid(), Name = "Oise", DepartmentCode = "60" };
        // Each of the three groupings is linked to the same species and hunting mode, so only the
        // department code tells them apart.
        foreach (var g in new[] { national, local, other })
        {
            await db.InsertAsync(g);
            await db.InsertAsync(new SpeciesGrouping { Id = Guid.NewGuid(), SpeciesId = species, GroupingId = g.Id });
            await db.InsertAsync(new HuntingModeGrouping { Id = Guid.NewGuid(), HuntingModeId = mode, GroupingId = g.Id });
        }

        var related = await new SpeciesRepository(db).GetRelatedGroupingOrderedByDepartmentThenByNational(species, mode, "80");

        // The Oise grouping (department 60) is left out; the Somme grouping comes before the one
        // with no department code.
        Assert.Equal(new[] { "Somme", "National" }, related.Select(g => g.Name));
    }
}
