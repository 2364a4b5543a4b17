/*
 * Extends Grouping with a species id and a flag that is set when any maximum limit exists. The
 * two-argument constructor copies the species name and the grouping's department, collective pin,
 * maximum and total counts, then computes the flag. SpeciesId is not set by that constructor.
 */
using Velveno.Hunter.Api.Client;

namespace Velveno.Hunter.Models;
public class SpeciesQuotasData : Grouping
{
    public SpeciesQuotasData()
    {
    }

    public SpeciesQuotasData(Species species, Grouping grouping)
    {
        Name = species.Name;
        DepartmentCode = grouping.DepartmentCode;
        CollectivePin = grouping.CollectivePin;
        MaxDailyIndividual = grouping.MaxDailyIndividual;
        MaxWeeklyIndividual = grouping.MaxWeeklyIndividual;
        MaxMonthlyIndividual = grouping.MaxMonthlyIndividual;
        MaxSeasonalIndividual = grouping.MaxSeasonalIndividual;
        TotalDailyIndividual = grouping.TotalDailyIndividual;
        TotalWeeklyIndividual = grouping.TotalWeeklyIndividual;
        TotalMonthlyIndividual = grouping.TotalMonthlyIndividual;
        TotalSeasonalIndividual = grouping.TotalSeasonalIndividual;
        SetIsMaxDetailsVisibleProperty();
    }

    public Guid SpeciesId { get; set; }
    public bool IsMaxDetailsVisible { get; set; }

    /// <summary>
    /// The flag is true when any of the four Max values is non-null. For example, a
    /// MaxWeeklyIndividual of 2 alone gives true, while all four null gives false. Call this again
    /// after changing a Max value, because the flag is not updated on its own.
    /// </summary>
    public void SetIsMaxDetailsVisibleProperty()
    {
        if(MaxSeasonalIndividual is not null 
            || MaxMonthlyIndividual is not null
            || MaxWeeklyIndividual is not null
            || MaxDailyIndividual is not null)
        {
            IsMaxDetailsVisible = true;
            return;
        }
        IsMaxDetailsVisible = false;
    }
}
