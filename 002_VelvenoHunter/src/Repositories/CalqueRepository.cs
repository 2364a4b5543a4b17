/*
 * Reads the calque row stored for a species from the local SQLite database; Get returns null when
 * that species has none.
 */
using Velveno.Hunter.Api.Client;
using Velveno.Hunter.Repositories;
using SQLite;

namespace Velveno.Hunter.Repositories
{
	public class CalqueRepository : RepositoryBase
    {
		public CalqueRepository(SQLiteAsyncConnection sqLiteconnection) : base(sqLiteconnection)
		{
		}

		public async Task<Calque> Get(Guid speciesId)
		{
			return await sqLiteconnection.Table<Calque>()
				.FirstOrDefaultAsync(c => c.SpeciesId == speciesId);
		}
	}
}
