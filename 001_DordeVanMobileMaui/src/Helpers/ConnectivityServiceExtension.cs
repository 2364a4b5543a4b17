/*
 * Extends IConnectivity with an internet check that treats a null instance as having no access.
 */
using Microsoft.Maui.Networking;

namespace DordeVan.Mobile.Maui.Helpers
{
    public static class ConnectivityServiceExtension
    {
        /// <summary>
        ///     Check if device has internet access
        /// </summary>
        /// <returns></returns>
        public static bool HasInternetAccess(this IConnectivity connectivity)
        {
            if (connectivity == null) return false;

            // Limited (constrained) internet counts as access; None, Local and Unknown all fall
            // through to false.
            if (connectivity.NetworkAccess is NetworkAccess.Internet or NetworkAccess.ConstrainedInternet)
                return true;

            return false;
        }
    }
}
