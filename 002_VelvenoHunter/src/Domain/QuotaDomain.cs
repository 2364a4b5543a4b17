/*
 * Resets per-period hunting totals and refreshes quota limits for each Grouping stored in SQLite,
 * with IDateTimeService as the clock. ClearQuota compares today with the "last_reset" preference
 * and zeroes each total whose period has changed. UpdateLimit copies the maxima of the next
 * running Quota onto each Grouping whose NextQuotaDate has passed. GetQuota finds that Quota again
 * by matching its EndDate to NextQuotaDate. Seasons run from July to June.
 */
using Velveno.Hunter.Api.Client;
using Velveno.Hunter.Infrastructure;
using SQLite;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Velveno.Hunter.Domain;

public class QuotaDomain
{
    private readonly IDateTimeService dateTimeService;
    private readonly SQLiteAsyncConnection sqLiteAsyncConnection;

    public QuotaDomain(IDateTimeService dateTimeService, SQLiteAsyncConnection sqLiteAsyncConnection)
    {
        this.dateTimeService = dateTimeService;
        this.sqLiteAsyncConnection = sqLiteAsyncConnection;
    }

    /// <summary>
    /// Réinitialiser le total individuel à chaque nouvelle période.
    /// </summary>
    public async Task ClearQuota()
    {
        // Only the date part is compared, so later calls on the same day return early. With no
        // stored preference, the default year 1 differs from the current year, so every total is
        // reset. A stored value not in yyyy-MM-dd makes ParseExact throw.
        DateTime currentDatetime = dateTimeService.GetDateTime().Date;
        DateTime lastDatetime = DateTime.ParseExact(Microsoft.Maui.Storage.Preferences.Get("last_reset", "0001-01-01"), "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);

        if (currentDatetime == lastDatetime)
        {
            return;
        }

        var groupings = await sqLiteAsyncConnection.Table<Grouping>().ToListAsync();

        foreach (var grouping in groupings)
        {
            // The branches cascade: a new year clears the daily, weekly and monthly totals, a new
            // month clears daily and monthly, and a new day clears only daily. For example, last
            // 2024-03-31 and now 2024-04-01 clears daily and monthly.
            if (lastDatetime.Year != currentDatetime.Year)
            {
                grouping.TotalDailyIndividual = 0;
                grouping.TotalMonthlyIndividual = 0;
                grouping.TotalWeeklyIndividual = 0;
            }
            else if (lastDatetime.Month != currentDatetime.Month)
            {
                grouping.TotalDailyIndividual = 0;
                grouping.TotalMonthlyIndividual = 0;
            }
            else if (lastDatetime.Day != currentDatetime.Day)
            {
                grouping.TotalDailyIndividual = 0;
            }

            // Week numbers are checked separately because a week can change without a month or
            // year change.
            var lastWeek = lastDatetime.GetWeekOfYear();
            var currentWeek = currentDatetime.GetWeekOfYear();

            if (lastWeek != currentWeek)
            {
                grouping.TotalWeeklyIndividual = 0;
            }

            if (IsSeasonDifferent(currentDatetime, lastDatetime))
            {
                grouping.TotalSeasonalIndividual = 0;
            }

            await sqLiteAsyncConnection.InsertOrReplaceAsync(grouping);
        }

        // The date is saved only after every grouping has been written, so an exception in the
        // loop keeps the old date and the next call repeats the reset.
        Microsoft.Maui.Storage.Preferences.Set("last_reset", currentDatetime.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Maps each date to the year its season began and returns true only when the current season is
    /// later. For example, 2024-08-10 maps to 2024 and 2024-06-30 maps to 2023, so the result is
    /// true.
    /// </summary>
    public bool IsSeasonDifferent(DateTime currentDatetime, DateTime dateTime)
    {
        if ((currentDatetime.Month >= 7 ? currentDatetime.Year : currentDatetime.Year - 1)
            > (dateTime.Month >= 7 ? dateTime.Year : dateTime.Year - 1))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Met a jour le quota de chaque territoire pour l'annee en cours.
    /// </summary>
    public async Task UpdateLimit()
    {
        DateTime currentDateTime = dateTimeService.GetDateTime();

        var groupings = await sqLiteAsyncConnection.Table<Grouping>().Where(s => s.NextQuotaDate < currentDateTime).ToListAsync().ConfigureAwait(false);

        foreach (var grouping in groupings)
        {
            // Takes the earliest quota still running for this grouping. Setting NextQuotaDate to
            // its EndDate keeps the grouping out of the query until that date passes. With no such
            // quota, the grouping is unchanged and is picked again on the next call.
            Quota? quota = await sqLiteAsyncConnection.Table<Quota>().Where(s => s.EndDate > currentDateTime && s.GroupingId == grouping.Id).OrderBy(s => s.EndDate).FirstOrDefaultAsync().ConfigureAwait(false);
            if (quota is not null)
            {
                grouping.MaxCollective = quota.MaxCollective;
                grouping.MaxDailyIndividual = quota.MaxDailyIndividual;
                grouping.MaxMonthlyIndividual = quota.MaxMonthlyIndividual;
                grouping.MaxWeeklyIndividual = quota.MaxWeeklyIndividual;
                grouping.MaxSeasonalIndividual = quota.MaxSeasonalIndividual;
                grouping.CanHunting = quota.CanHunting;
                grouping.NextQuotaDate = quota.EndDate;

                await sqLiteAsyncConnection.InsertOrReplaceAsync(grouping).ConfigureAwait(false);
            }
        }
    }

    public async Task<bool> TryGetCurrentSeasonLastQuota(DateTime seasonStart, DateTime seasonEnd, Grouping grouping)
    {
        // The result is true when any quota for the grouping ended inside the season bounds
        // (inclusive) and has already ended. Open-ended quotas whose EndDate is DateTime.MaxValue
        // are ignored.
        var quotas = await sqLiteAsyncConnection.Table<Quota>().Where(s => s.EndDate <= seasonEnd && s.EndDate >= seasonStart
                                                                        && s.EndDate != DateTime.MaxValue && s.EndDate <= DateTime.Now && s.GroupingId == grouping.Id)
                                                                .OrderByDescending(s => s.EndDate).ToListAsync();

        return quotas.Any();
    }

    public async Task<Quota?> GetQuota(Grouping grouping)
    {
        // Matches the non-deleted quota whose EndDate equals the NextQuotaDate that UpdateLimit
        // set. Returns null when there is none.
        var quotas = await sqLiteAsyncConnection.Table<Quota>().Where(q => q.GroupingId == grouping.Id && q.EndDate == grouping.NextQuotaDate && !q.IsDeleted).OrderBy(c => c.EndDate).ToListAsync();

        return quotas.FirstOrDefault();
    }
}
