/*
 * Local store that SynchroClient reads and writes during a sync. It holds the device information,
 * which carries the last sync time. It returns declarations and details filtered by that time, the
 * picture records to upload, and the app versions for a build number. The insert-or-replace and
 * delete methods take any entity object.
 */
namespace Velveno.Hunter.Api.Client
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public interface ILocalDb
    {
        Task<DeviceInformation> GetDeviceInformationAsync(Guid deviceId);

        Task<Declaration> GetDeclaration(Guid id);

        Task<IList<Declaration>> GetDeclarations(DateTime lastClientSynchro);

        Task<IList<DeclarationPicture>> GetDeclarationPictures();

        Task InsertOrReplaceAsync(object item);

        Task DeleteAsync(object item);

        Task<DeclarationDetails> GetDeclarationDetails(Guid id);

        Task<IList<DeclarationDetails>> GetDeclarationDetails(DateTime lastClientSynchro);

        Task<IList<DeclarationDetails>> GetDeclarationDetails();

        Task<IList<AppVersion>> GetAppVersions(int currentBuild);
    }
}
