/*
 * Outcome code inside SendSmsCodeResult, read by name or number.
 */
namespace Velveno.Identity.Api.Client
{
    public enum AuthenticationResultType
    {
        UnknownUser,
        ExpiredLicense,
        Success,
        InvalidGrant
    }
}
