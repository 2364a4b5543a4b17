/*
 * Reads and writes the local SQLite store through one injected SQLiteAsyncConnection. Writes are
 * untyped: sqlite-net picks the table from the runtime type of the object. Reads mostly serve
 * synchronization, picking rows changed since a cutoff or not yet sent.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SQLite;

namespace Velveno.Hunter.Api.Client
{
    /// <inheritdoc />
    public class LocalDb : ILocalDb
    {
        private readonly SQLiteAsyncConnection db;

        /// <summary>
        /// Control the main local DB
        /// </summary>
        public LocalDb(SQLiteAsyncConnection db)
        {
            this.db = db;
        }
        
        /// <summary>
        /// FirstOrDefaultAsync gives null when no row has this Id.
        /// </summary>
        public async Task<DeviceInformation> GetDeviceInformationAsync(Guid deviceId)
        {
            return await db.Table<DeviceInformation>().Where(d => d.Id == deviceId).FirstOrDefaultAsync();
        }

        /// <summary>
        /// Replaces any existing row with the same primary key, otherwise inserts.
        /// </summary>
        public async Task InsertOrReplaceAsync(object item)
        {
            await db.InsertOrReplaceAsync(item);
        }

        public async Task DeleteAsync(object item)
        {
            await db.DeleteAsync(item);
        }

        public async Task<Declaration> GetDeclaration(Guid id)
        {
            return await db.Table<Declaration>().FirstOrDefaultAsync(d => d.Id == id);
        }

        /// <summary>
        /// Inclusive cutoff: a row with LastUpdate equal to lastClientSynchro is returned.
        /// </summary>
        public async Task<IList<Declaration>> GetDeclarations(DateTime lastClientSynchro)
        {
            return await db.Table<Declaration>().Where(d => d.LastUpdate >= lastClientSynchro).ToListAsync();
        }

        public async Task<IList<DeclarationPicture>> GetDeclarationPictures()
        {
            return await db.Table<DeclarationPicture>().Where(a => !a.HasBeenSynchronized).ToListAsync();
        }

        public async Task<IList<DeclarationDetails>> GetDeclarationDetails(DateTime lastClientSynchro)
        {
            return await db.Table<DeclarationDetails>().Where(d => d.UpdatedDate >= lastClientSynchro).ToListAsync();
        }

        /// <summary>
        /// Returns null when no row matches.
        /// </summary>
        public async Task<DeclarationDetails> GetDeclarationDetails(Guid id)
        {
            return await db.Table<DeclarationDetails>().FirstOrDefaultAsync(d => d.Id == id);
        }

        public async Task<IList<DeclarationDetails>> GetDeclarationDetails()
        {
            return await db.Table<DeclarationDetails>().ToListAsync();
        }

        /// <summary>
        /// Keeps only strictly newer builds, ordered by PublishingDate, not Build. Example:
        /// currentBuild 12 with rows 11, 12, 13 and 14 returns 13 and 14, latest published first.
        /// </summary>
        public async Task<IList<AppVersion>> GetAppVersions(int currentBuild)
        {
            return await db.Table<AppVersion>().Where(av => av.Build > currentBuild).OrderByDescending(av => av.PublishingDate).ToListAsync();
        }
    }
}
