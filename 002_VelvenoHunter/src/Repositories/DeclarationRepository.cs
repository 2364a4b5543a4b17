/*
 * Reads and writes declarations and their per-take detail rows in the local SQLite database,
 * through the connection held by RepositoryBase. Detail rows point to their declaration by
 * DeclarationId and are told apart by IdTake. GetDeclarationsDetail builds the history view by
 * joining each declaration to its species and, when there is one, its hunting mode.
 */
using Velveno.Hunter.Api.Client;
using Velveno.Hunter.Viewmodels;
using SQLite;

namespace Velveno.Hunter.Repositories
{
	public class DeclarationRepository : RepositoryBase
    {
		public DeclarationRepository(SQLiteAsyncConnection sqLiteconnection) : base(sqLiteconnection)
		{
		}

		public Task<Declaration> Get(Guid declarationId)
            => sqLiteconnection.Table<Declaration>()
                .FirstOrDefaultAsync(a => a.Id == declarationId);

        public async Task<List<DeclarationDetails>> GetDetails(Guid declarationId)
            => await sqLiteconnection.Table<DeclarationDetails>()
                .Where(a => a.DeclarationId == declarationId)
                .ToListAsync();

        /// <summary>
        /// Returns null when no detail row matches this declaration and take pair.
        /// </summary>
        public async Task<DeclarationDetails?> GetDetails(Guid declarationId, int idTake)
            => await sqLiteconnection.Table<DeclarationDetails>()
                .FirstOrDefaultAsync(a => a.DeclarationId == declarationId && a.IdTake == idTake);

        public async Task Create(Declaration declaration)
            => await sqLiteconnection.InsertAsync(declaration);

        public async Task Create(DeclarationDetails declarationDetails)
            => await sqLiteconnection.InsertAsync(declarationDetails);

        public Task Update(Declaration declaration)
            => sqLiteconnection.UpdateAsync(declaration);

        public async Task Update(DeclarationDetails declarationDetails)
            => await sqLiteconnection.UpdateAsync(declarationDetails);

        /// <summary>
        /// Unlike Create and Update, this inserts the row or replaces an existing one with the same
        /// primary key, so it works whether or not the row is already stored.
        /// </summary>
        public Task InsertOrReplace(Declaration declaration)
            => sqLiteconnection.InsertOrReplaceAsync(declaration);

		/// <summary>
		/// optionalQuery is appended right after the join text, so it must start with a space, and
		/// its ? placeholders take optionalParams in order; a null optionalQuery leaves the base
		/// query as is.
		/// </summary>
		public Task<List<HistoryDeclarationViewModel>> GetDeclarationsDetail(string optionalQuery = null, params object[] optionalParams)
		{
			var sqlQuery =
						@"select
                    D.Id as DeclarationId,
                    DeclarationDate,
                    SpeciesId,
                    DepartmentCode,
                    Quantity,
                    D.CollectivePin,
                    DPM,
                    Gift,
                    GiftItems,
                    SampleCount,
                    SynchronizedSampleCount,
                    D.TotalSeasonalIndividual,
                    S.Name as SpeciesName,
                    HM.Name as HuntingModeName,
                    HM.ShouldHideHuntingModeIfOnlyAvailable as ShouldHideHuntingMode
                    from Declaration D
                    inner join Species S on S.Id = D.SpeciesId
                    left join HuntingMode HM on HM.Id = D.HuntingModeId" + optionalQuery;

			return sqLiteconnection.QueryAsync<HistoryDeclarationViewModel>(sqlQuery, optionalParams);
		}
	}
}
