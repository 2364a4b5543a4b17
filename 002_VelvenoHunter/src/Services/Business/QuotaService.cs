/*
 * Quota queries that work on hunting seasons running from July 1 to June 30. One method filters
 * species quotas to the current season. A second method randomly picks how many units to sample
 * for a grouping. A third compares two dates by season, and two others pass clears and limit
 * updates to the repository.
 */
using Velveno.Hunter.Api.Client;
using Velveno.Hunter.Helpers;
using Velveno.Hunter.Models;
using Velveno.Hunter.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Velveno.Hunter.Services.Business;

public class QuotaService
{
    readonly SpeciesRepository speciesRepository;
    readonly QuotaRepository quotaRepository;
    readonly Random randomGenerator = new Random();

    public QuotaService(QuotaRepository quotaRepository, SpeciesRepository speciesRepository)
    {
        this.quotaRepository = quotaRepository;
        this.speciesRepository = speciesRepository;
    }

    public async Task<List<SpeciesQuotasData>> GetSpeciesQuotaForCurrentSeason(CollectivePin? excludedCollectivePin)
    {
        // A null result is returned unchanged, without filtering.
        var speciesQuotas = await speciesRepository.GetSpeciesQuotasAsync(excludedCollectivePin);
        if (speciesQuotas != null)
        {
            List<SpeciesQuotasData> quotasSpeciasToRemove = new List<SpeciesQuotasData>();
            // Season end is the June 30 that comes next, at 23:59:59; for example, in March 2024
            // the end is 2024-06-30 and in September 2024 it is 2025-06-30.
            DateTime currentSeasonEnd = DateTime.Now.Month >= 7 ? new DateTime(DateTime.Now.Year + 1, 6, 30, 23, 59, 59) : new DateTime(DateTime.Now.Year, 6, 30, 23, 59, 59);
            // One year back plus one second gives July 1 at 00:00:00, for example 2023-07-01 for a
            // season ending 2024-06-30.
            DateTime currentSeasonStart = currentSeasonEnd.AddYears(-1).AddSeconds(1);

            foreach (var quotaSpecies in speciesQuotas)
            {
                // The season end is always after now, so this is true exactly when NextQuotaDate
                // is in the future; only such species are checked and dropped if they have no
                // quota this season.
                if (quotaSpecies.NextQuotaDate > currentSeasonEnd || quotaSpecies.NextQuotaDate > DateTime.Now) //next quota suppose current quota
                {
                    var quotasForSeason = await quotaRepository.GetSpeciesQuotaForSeason(currentSeasonStart, currentSeasonEnd, quotaSpecies);
                    if (!quotasForSeason.Any())
                        quotasSpeciasToRemove.Add(quotaSpecies);
                }
            }

            // Removal happens after the loop so the list is not changed while it is being
            // enumerated.
            speciesQuotas.RemoveAll(a => quotasSpeciasToRemove.Contains(a));

            speciesQuotas.ForEach(sg => sg.SetIsMaxDetailsVisibleProperty());
        }

        return speciesQuotas;
    }

    public async Task<QuotaSampleRequest> GetSamplingRequest(Grouping? grouping, int quantity)
    {
        QuotaSampleRequest request = new();
        var quota = await quotaRepository.GetQuota(grouping);
        if (quota != null)
        {
            // SampleRate acts as a percentage; with rate 30 and quantity 10, each unit has a 30
            // percent chance, so about 3 are sampled, while rate 100 samples all units.
            if (quota.SampleRate != 0)
            {
                for (int i = 0; i < quantity; i++)
                {
                    if (randomGenerator.Next(0, 100) < quota.SampleRate)
                    {
                        request.SampleCount++;
                    }
                }
            }

            // QuotaId and SamplingRequested are set whenever a quota exists, even if SampleRate is
            // 0 and SampleCount stays 0.
            request.QuotaId = quota.Id;
            request.SamplingRequested = true;
        }



        return request;
    }

    public Task ClearQuota()
    {
        return quotaRepository.ClearQuota();
    }

    public Task UpdateLimit()
    {
        return quotaRepository.UpdateLimit();
    }

    public static bool IsSeasonDifferent(DateTime currentDatetime, DateTime dateTime)
    {
        // Examples: current 2024-09 with date 2024-05 matches the first clause, while current
        // 2025-03 with date 2024-08 matches none, since both fall in the 2024-25 season. Current
        // 2025-03 with date 2024-05 matches the third clause.
        return currentDatetime.Month >= 7 && dateTime.Month <= 6 && dateTime.Year == currentDatetime.Year
            || currentDatetime.Year > dateTime.Year && currentDatetime.Month >= 7
            || currentDatetime.Year > dateTime.Year && dateTime.Month <= 6;
    }
}
