/*
 * Contract for deleting a hunter account, implemented by UserClient.
 */
using System;
using System.Threading.Tasks;

namespace Velveno.Identity.Api.Client
{
    public interface IUserClient
    {
        Task<DeleteUserResultCode> DeleteUser(string token, string login, DateTime birthday, string password);
    }
}
