/*
 * Reads reference lists from the local SQLite database: departments, sorted by code unless
 * orderByCode is false, and the hunting modes whose Id is in the given list, sorted by name.
 */
using Velveno.Hunter.Api.Client;
using Velveno.Hunter.Repositories;
using SQLite;

namespace Velveno.Hunter.Repositories
{
	public class ReferencialRepository : RepositoryBase
    {
		public ReferencialRepository(SQLiteAsyncConnection sqLiteconnection) : base(sqLiteconnection)
		{
		}

		public Task<List<Department>> GetDepartements(bool orderByCode = true)
		{
			var asyncTableQuery = sqLiteconnection.Table<Department>();

			if (orderByCode)
			{
				return asyncTableQuery.OrderBy(d => d.Code).ToListAsync();
			}

			return asyncTableQuery.ToListAsync();
		}

        public Task<List<HuntingMode>> GetHuntingModes(List<Guid> huntingModesId)
            => sqLiteconnection.Table<HuntingMode>()
				.Where(hm => huntingModesId.Contains(hm.Id))
				.OrderBy(hm => hm.Name)
				.ToListAsync();
	}
}
