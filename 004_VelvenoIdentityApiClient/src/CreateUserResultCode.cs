/*
 * Outcome of Create, where failure bodies are parsed straight into it.
 */
namespace Velveno.Identity.Api.Client
{
    public enum CreateUserResultCode
    {
        Success,
        NoHuntingTitleFound,
        AlreadyDeletedInCurrentHuntingSeason,
        CreatedUserIsNull
    }
}
