/*
 * Keeps each grouping's quota limits and catch totals in step with the calendar, using the local
 * SQLite grouping and quota tables. UpdateLimit moves a grouping onto its next quota once
 * NextQuotaDate has passed, copying that quota's limits into the grouping row. ClearQuota zeroes
 * daily, weekly, monthly and seasonal totals when those periods have rolled over since the last
 * run saved in app preferences. The other methods read quotas for a grouping or season.
 */
using Velveno.Hunter.Api.Client;
using Velveno.Hunter.Infrastructure;
using Velveno.Hunter.Services.Business;

namespace Velveno.Hunter.Repositories
{
    public class QuotaRepository : RepositoryBase
    {
		public QuotaRepository(SQLite.SQLiteAsyncConnection sqLiteconnection) : base(sqLiteconnection)
		{
		}

		public async Task<Quota> GetQuota(Grouping grouping)
		{
			var quotas = await sqLiteconnection.Table<Quota>()
				.Where(q => q.GroupingId == grouping.Id && q.EndDate == grouping.NextQuotaDate && !q.IsDeleted)
				.OrderBy(c => c.EndDate)
				.ToListAsync();

			return quotas.FirstOrDefault();
		}

		/// <summary>
		/// True when the grouping has any quota ending inside the season, already past, and not the
		/// open-ended DateTime.MaxValue.
		/// </summary>
		public async Task<bool> TryGetCurrentSeasonLastQuota(DateTime seasonStart, DateTime seasonEnd, Grouping grouping)
		{
			var quotaList = await this.sqLiteconnection.Table<Quota>()
				.Where(s => s.EndDate <= seasonEnd && s.EndDate >= seasonStart && s.EndDate != DateTime.MaxValue && s.EndDate <= DateTime.Now && s.GroupingId == grouping.Id)
				.OrderByDescending(s => s.EndDate)
				.ToListAsync();

			return quotaList.Any();
		}

		public async Task UpdateLimit()
		{
			var currentDateTime = DateTime.Now;

			var groupings = await sqLiteconnection.Table<Grouping>()
				.Where(s => s.NextQuotaDate < currentDateTime)
				.ToListAsync();

			foreach (var grouping in groupings)
			{
				var quota = await sqLiteconnection.Table<Quota>()
				.Where(s => s.EndDate > currentDateTime && s.GroupingId == grouping.Id)
				.OrderBy(s => s.EndDate)
				.FirstOrDefaultAsync();

				// Without a later quota the grouping is left unchanged and is picked up again on
				// the next call.
				if (quota is not null)
				{
					grouping.MaxCollective = quota.MaxCollective;
					grouping.MaxDailyIndividual = quota.MaxDailyIndividual;
					grouping.MaxMonthlyIndividual = quota.MaxMonthlyIndividual;
					grouping.MaxWeeklyIndividual = quota.MaxWeeklyIndividual;
					grouping.MaxSeasonalIndividual = quota.MaxSeasonalIndividual;
					grouping.CanHunting = quota.CanHunting;
					grouping.NextQuotaDate = quota.EndDate;

					await sqLiteconnection.InsertOrReplaceAsync(grouping);
				}
			}
		}

		public Task<List<Quota>> GetSpeciesQuotaForSeason(DateTime seasonStart, DateTime seasonEnd, Grouping grouping)
		{
			return this.sqLiteconnection.Table<Quota>()
				.Where(s => s.EndDate <= seasonEnd && s.EndDate >= seasonStart && s.EndDate != DateTime.MaxValue && s.EndDate <= DateTime.Now && s.GroupingId == grouping.Id)
				.OrderByDescending(s => s.EndDate)
				.ToListAsync();
		}

		public async Task ClearQuota()
		{
			var currentDatetime = DateTime.Now.Date;
			// With no stored value the default parses as year 1, so the first run resets the
			// daily, weekly and monthly totals.
			var lastDatetime = DateTime.ParseExact(
				Preferences.Get("last_reset", "0001-01-01"),
				"yyyy-MM-dd",
				System.Globalization.CultureInfo.InvariantCulture);

			// Si la dernière exécution est aujourd'hui, on skip.
			if (currentDatetime == lastDatetime)
			{
				return;
			}

			// Sinon, on reçaliule les quotas
			var groupings = await sqLiteconnection.Table<Grouping>().ToListAsync();
			foreach (var grouping in groupings)
			{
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

				// Checked apart from the branches above because weeks cross month ends: a run in
				// the same month but a new week resets the weekly total without the monthly one.
				var lastWeek = lastDatetime.GetWeekOfYear();
				var currentWeek = currentDatetime.GetWeekOfYear();
				if (lastWeek != currentWeek)
				{
					grouping.TotalWeeklyIndividual = 0;
				}

				var isNewSeason = QuotaService.IsSeasonDifferent(currentDatetime, lastDatetime);
				if (isNewSeason)
				{
					grouping.TotalSeasonalIndividual = 0;
				}

				await sqLiteconnection.InsertOrReplaceAsync(grouping);
			}

			// Saved only after every grouping is written, so a failure part way keeps the old date
			// and the reset runs again.
			Preferences.Set("last_reset", currentDatetime.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture));
		}
	}
}
