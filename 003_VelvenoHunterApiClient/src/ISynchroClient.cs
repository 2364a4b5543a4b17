/*
 * Contract for one sync run authenticated by a token; the device id, FCM token and platform set
 * before the run shape its requests.
 */
using System;
using System.Threading.Tasks;

namespace Velveno.Hunter.Api.Client
{
    public interface ISynchroClient
    {
        Task Run(string token, DateTime mobileDateTime, bool forcePull = false);

        Guid DeviceId { get; set; }

        string FCMToken { get; set; }
        string Platform { get; set; }
    }
}
