/*
 * Looks up device information rows in the local SQLite database: one by Id, giving null when
 * absent, or every stored row with no ordering.
 */
using Velveno.Hunter.Api.Client;
using Velveno.Hunter.Repositories;
using SQLite;

namespace Velveno.Hunter.Repositories
{
	public class DeviceRepository : RepositoryBase
    {
		public DeviceRepository(SQLiteAsyncConnection sqLiteconnection) : base(sqLiteconnection)
		{
		}

		public async Task<DeviceInformation> GetDeviceInformation(Guid deviceId)
			=> await sqLiteconnection.Table<DeviceInformation>()
                .FirstOrDefaultAsync(d => d.Id == deviceId);

        public async Task<List<DeviceInformation>> GetDevicesInformation()
            => await sqLiteconnection.Table<DeviceInformation>()
                .ToListAsync();
    }
}
