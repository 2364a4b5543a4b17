/*
 * Reads species, their categories and their groupings from a local SQLite database through the
 * connection held by the base class. Species link to groupings through the SpeciesGrouping table,
 * and groupings link to hunting modes through HuntingModeGrouping. Queries filter groupings by
 * declaration visibility, hunting permission, quota limits and department code. The methods share
 * only that connection and can be called in any order.
 */
using Velveno.Hunter.Api.Client;
using Velveno.Hunter.Models;
using SQLite;

namespace Velveno.Hunter.Repositories;

public class SpeciesRepository : RepositoryBase
{
    public SpeciesRepository(SQLiteAsyncConnection sqLiteconnection) : base(sqLiteconnection)
    {
    }

    public Task<Species> GetSpeciesAsync(Guid speciesId)
        => sqLiteconnection.Table<Species>().FirstOrDefaultAsync(s => s.Id == speciesId);
    
    public Task<List<Species>> GetSpeciesAsync() => sqLiteconnection.Table<Species>().ToListAsync();

    /// <summary>
    /// DISTINCT is needed because a species linked to several matching groupings would otherwise
    /// come back once per grouping.
    /// </summary>
    public async Task<List<Species>> GetSpeciesAsync(bool showInDeclaration, bool canHunting)
    {
        var query = "SELECT DISTINCT Species.* FROM Species";
        query += " INNER JOIN SpeciesGrouping ON SpeciesGrouping.SpeciesId = Species.Id";
        query += " INNER JOIN Grouping ON SpeciesGrouping.GroupingId = Grouping.Id";
        query += " WHERE Grouping.ShowInDeclaration = ?";
        query += " AND Grouping.CanHunting = ?";
        return await sqLiteconnection.QueryAsync<Species>(query, showInDeclaration, canHunting);
    }

    /// <summary>
    /// Joins every stored category against the given species by CategoryId, yielding the category
    /// once per matching species. The selector returns the same category instance each time, so
    /// Distinct collapses repeats: three species in one category give that category once.
    /// Categories without any listed species are dropped, and an empty input gives an empty result.
    /// </summary>
    public async Task<IEnumerable<SpeciesCategory>> GetSpeciesCategoriesAsync(IEnumerable<Species> species)
    {
        var categories = await sqLiteconnection.Table<SpeciesCategory>().ToListAsync();
        return categories.Join(
            species,
            c => c.Id,
            s => s.CategoryId,
            (c, s) => c)
            .Distinct();
    }
    
    /// <summary>
    /// Returns one row per species and grouping pair, ordered by species name, where the grouping
    /// is shown in the declaration and has at least one individual maximum or a collective pin
    /// other than the argument. When the argument is null, `&lt;&gt; NULL` is never true in SQL, so
    /// only groupings with a maximum remain.
    /// </summary>
    public Task<List<SpeciesQuotasData>> GetSpeciesQuotasAsync(CollectivePin? excludedCollectivePin)
        => sqLiteconnection.QueryAsync<SpeciesQuotasData>(@"SELECT 
                        Species.Id as SpeciesId,
                        Species.Name as Name,
                        Grouping.Id as Id,
                        Grouping.CanHunting as CanHunting,
                        Grouping.NextQuotaDate as NextQuotaDate,
                        Grouping.DepartmentCode as DepartmentCode,
                        Grouping.CollectivePin as CollectivePin,
                        Grouping.MaxDailyIndividual as MaxDailyIndividual,
                        Grouping.MaxMonthlyIndividual as MaxMonthlyIndividual,
                        Grouping.MaxWeeklyIndividual as MaxWeeklyIndividual,
                        Grouping.MaxSeasonalIndividual as MaxSeasonalIndividual,
                        Grouping.MaxPmaSeasonal as MaxPmaSeasonal,
                        Grouping.TotalDailyIndividual as TotalDailyIndividual,
                        Grouping.TotalWeeklyIndividual as TotalWeeklyIndividual,
                        Grouping.TotalMonthlyIndividual as TotalMonthlyIndividual,
                        Grouping.TotalSeasonalIndividual as TotalSeasonalIndividual,
                        Grouping.IsTerritoryAvailable as IsTerritoryAvailable
                    FROM SpeciesGrouping
                    JOIN Species ON Species.Id = SpeciesGrouping.SpeciesId
                    JOIN Grouping ON Grouping.Id = SpeciesGrouping.GroupingId
                    WHERE 
                        (Grouping.MaxSeasonalIndividual IS NOT NULL OR 
                        Grouping.MaxMonthlyIndividual IS NOT NULL OR
                        Grouping.MaxWeeklyIndividual IS NOT NULL OR
                        Grouping.MaxDailyIndividual IS NOT NULL OR 
                        Grouping.CollectivePin <> ?) AND
                        Grouping.ShowInDeclaration IS 1
                    ORDER BY Species.Name", excludedCollectivePin);

    /// <summary>
    /// Keeps groupings linked to both the species and the hunting mode whose department is the
    /// given one or null.
    /// </summary>
    public async Task<List<Grouping>> GetRelatedGroupingOrderedByDepartmentThenByNational(Guid speciesId, Guid huntingModeId, string departementCode)
    {
        var groupingBySpecies = await sqLiteconnection.Table<SpeciesGrouping>().Where(sg => sg.SpeciesId == speciesId).ToListAsync().ConfigureAwait(false);
        var groupingsIdRelatedToSelectedSpecies = groupingBySpecies.Select(sg => sg.GroupingId).ToList();

        var groupingByHuntingMode = await sqLiteconnection.Table<HuntingModeGrouping>().Where(hmg => hmg.HuntingModeId == huntingModeId).ToListAsync().ConfigureAwait(false);
        var groupingsIdRelatedToSelectedHuntingMode = groupingByHuntingMode.Select(hmg => hmg.GroupingId).ToList();

        // The two id lists are built first so this single grouping query can test membership in
        // both at once.
        var groupingsRelatedToSelectedSpeciesAndHuntingMode = await sqLiteconnection.Table<Grouping>()
            .Where(g => groupingsIdRelatedToSelectedSpecies.Contains(g.Id) && groupingsIdRelatedToSelectedHuntingMode.Contains(g.Id) && (g.DepartmentCode == departementCode || g.DepartmentCode == null))
            .ToListAsync().ConfigureAwait(false);

        // OrderBy is stable, so groupings for the given department come first and null-department
        // groupings follow, each keeping database order. For example, groupings with codes null,
        // the given code and null come back as the given code, null, null.
        return groupingsRelatedToSelectedSpeciesAndHuntingMode.OrderBy(g => g.DepartmentCode == null ? 1 : 0).ToList();
    }
}
