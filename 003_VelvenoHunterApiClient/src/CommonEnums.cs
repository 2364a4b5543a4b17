/*
 * Two enumerations used by the client: CollectivePin sets its values 0 to 4 explicitly, and
 * GeolocationResult numbers its members in order.
 */
namespace Velveno.Hunter.Api.Client
{
    public enum CollectivePin
    {
        None = 0,
        Blocked = 1,
        Warn = 2,
        WarnCheck = 3,
        Check = 4
    }

    public enum GeolocationResult
    {
        /// <summary>
        /// These members have no explicit values, so they count up from MissingInformation = 0 to
        /// TooSlow = 5, and reordering them changes those numbers.
        /// </summary>
        MissingInformation, NotNeeded, NotSupported, NotFound, Valid, TooSlow
    }
}
