/*
 * Outcome of UserClient.DeleteUser, mapped from the HTTP status.
 */
namespace Velveno.Identity.Api.Client
{
    public enum DeleteUserResultCode
    {
        Ok,
        Unauthorized,
        Error
    }
}
