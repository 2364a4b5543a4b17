/*
 * Base for the repositories, holding the SQLite connection they query. GetAvailableAppUpdate lists
 * stored app versions with a build number above currentBuild, most recently published first; an
 * empty list means none.
 */
using Velveno.Hunter.Api.Client;

namespace Velveno.Hunter.Repositories
{
	public class RepositoryBase
    {
        protected readonly SQLite.SQLiteAsyncConnection sqLiteconnection;
        public RepositoryBase(SQLite.SQLiteAsyncConnection sqLiteconnection)
        {
            this.sqLiteconnection = sqLiteconnection;
        }

        public async Task<List<AppVersion>> GetAvailableAppUpdate(int currentBuild)
            => await sqLiteconnection.Table<AppVersion>()
                .Where(av => av.Build > currentBuild)
                .OrderByDescending(av => av.PublishingDate)
                .ToListAsync();
	}
}
