/*
 * Reads one value from MAUI secure storage by key, with the lookup running on a thread-pool task.
 */
using System.Threading.Tasks;
using Microsoft.Maui.Storage;

namespace Velveno.Hunter.Helpers;

public static class SecureStorageHelper
{
    public static Task<string> GetSecuredString(string key)
    {
        return Task.Run(async () => await SecureStorage.GetAsync(key));
    }
}
