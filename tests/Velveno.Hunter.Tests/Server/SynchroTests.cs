// The hunter API side of the Velveno.Server stand-in, through 003's admin clients and SynchroClient
// (with LocalDb on a temporary SQLite file).
using Velveno.Hunter.Api.Client;
using Xunit;

namespace Velveno.Hunter.Tests.Server;

public class SynchroTests : ServerTestBase
{
    private static readonly Guid Duck = Velveno.Server.Store.SpeciesId(1), Drive = Velveno.Server.Store.HuntingModeId(1);

    [Fact]
    public async Task PushedDeclaration_ComesBackWithTheGroupingTotals()
    {
        var currentEnd = DateTime.Today.AddDays(30).AddHours(23);
        await ReferenceData(currentEnd);
        var (phoneA, dbA) = await Phone();
        var (phoneB, dbB) = await Phone();
        await dbA.InsertAsync(Declaration(quantity: 3));
        await dbB.InsertAsync(Declaration(quantity: 2));

        await phoneB.Run(await SignIn(HunterB, BirthB), DateTime.Now, true);
        await phoneA.Run(await SignIn(HunterA, BirthA), DateTime.Now, true);

        var grouping = await dbA.Table<Grouping>().FirstAsync();
        Assert.Equal(5, grouping.TotalCollective);
        Assert.Equal((3, 3, 3, 3), (grouping.TotalDailyIndividual, grouping.TotalWeeklyIndividual, grouping.TotalMonthlyIndividual, grouping.TotalSeasonalIndividual));
        Assert.Equal(CollectivePin.Warn, grouping.CollectivePin);
        Assert.True(grouping.CanHunting);
        Assert.Equal(currentEnd, grouping.NextQuotaDate);
        Assert.Equal(10, grouping.MaxDailyIndividual);
        Assert.Single(await dbA.Table<Quota>().Where(q => q.EndDate == grouping.NextQuotaDate).ToListAsync());
        Assert.Equal(1, await dbA.Table<Declaration>().CountAsync());
        Assert.Equal("Canard", (await dbA.Table<Calque>().FirstAsync(c => c.SpeciesId == Duck)).CalqueName);
    }

    [Fact]
    public async Task Pictures_MoveTheWaitingTakeToPicturesReceived()
    {
        var (phone, db) = await Phone(new TwoPictures());
        var declaration = Declaration(quantity: 2);
        await db.InsertAsync(declaration);
        foreach (var take in new[] { 1, 2 })
        {
            await db.InsertAsync(new DeclarationDetails
            {
                Id = Guid.NewGuid(), DeclarationId = declaration.Id, IdTake = take, State = "WaitingPicturesCapturation",
                CreatedDate = declaration.DeclarationDate, UpdatedDate = declaration.LastUpdate,
            });
        }

        await db.InsertAsync(new DeclarationPicture { Id = Guid.NewGuid(), DeclarationId = declaration.Id, FirstFileName = "a-1.png", SecondFileName = "a-2.png" });

        await phone.Run(await SignIn(HunterA, BirthA), DateTime.Now, true);

        Assert.True((await db.Table<DeclarationPicture>().FirstAsync()).HasBeenSynchronized);
        var states = (await db.Table<DeclarationDetails>().OrderBy(d => d.IdTake).ToListAsync()).Select(d => d.State);
        Assert.Equal(new[] { "PicturesReceived", "WaitingPicturesCapturation" }, states);
        Assert.Equal(new[] { "firstFile", "secondFile" }, Store.Pictures.Select(p => p.Part));
    }

    private static Declaration Declaration(int quantity) => new()
    {
        Id = Guid.NewGuid(), SpeciesId = Duck, HuntingModeId = Drive, DepartmentCode = "33", Quantity = quantity,
        DeclarationDate = DateTime.Now, LastUpdate = DateTime.Now,
    };

    /// <summary>A duck in a national grouping hunted in drives; the current quota warns from 4 birds.</summary>
    private async Task ReferenceData(DateTime currentEnd)
    {
        await new SpeciesCategoryClient(Admin).InsertOrUpdate(new SpeciesCategoryDto { IdReferenceSource = 1, Name = "Gibier d'eau" });
        await new SpeciesClient(Admin).InsertOrUpdate(new SpeciesDto { IdReferenceSource = 1, IdCategoryReferenceSource = 1, Name = "Canard colvert" });
        await new GroupingClient(Admin).InsertOrUpdate(new GroupingDto { ReferenceId = 10, Name = "Canards" });
        await new HuntingModeGroupingClient(Admin).InsertOrUpdate(new HuntingModeGroupingDto
        {
            ReferenceId = 10, HuntingModes = new() { new HuntingModeDto { ReferenceId = 1, Name = "Battue" } },
        });
        await new SpeciesGroupingClient(Admin).InsertOrUpdate(new SpeciesGroupingDto { ReferenceSpeciesId = 1, ReferenceGroupingId = 10 });
        await new QuotaClient(Admin).InsertOrUpdate(10, new List<QuotaDto>
        {
            new() { EndDate = DateTime.Today.AddDays(-1), CanHunting = true },
            new() { EndDate = currentEnd, CanHunting = true, Level1Collective = 4, MaxCollective = 100, MaxDailyIndividual = 10 },
        }, null);
    }

    private class TwoPictures : IFileManager
    {
        public void SaveFile(Stream file, string name) { }
        public void SaveFile(string fileAsB64, string name) { }
        public (MemoryStream FirstFile, MemoryStream SecondFile) GetFiles(DeclarationPicture declaration) =>
            (new MemoryStream(new byte[] { 1, 2, 3 }), new MemoryStream(new byte[] { 4, 5 }));
    }
}
