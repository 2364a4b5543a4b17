using DordeVan.Mobile.Maui.Helpers;
using DordeVan.Mobile.Maui.Infrastructure;
using Velveno.Hunter.Api.Client;
using Velveno.Hunter.Infrastructure;

namespace Velveno.Hunter.Services;

/// <summary>
/// The net10.0 counterpart of the Android TaskService and its SynchroJobService: once a network
/// is there, the synchronization is run again, and retried after a back-off until it succeeds.
/// One pending retry at a time, as the Android job with its fixed id.
/// </summary>
public class TaskService : ITaskService
{
    static readonly TimeSpan BackOff = TimeSpan.FromSeconds(30);
    readonly object gate = new();
    Task pending;

    public void CreateUploadTask(Declaration declaration)
    {
        lock (gate)
        {
            if (pending is { IsCompleted: false })
                return;
            pending = Task.Run(RunUntilSynchronizedAsync);
        }
    }

    static async Task RunUntilSynchronizedAsync()
    {
        while (true)
        {
            while (!Connectivity.Current.HasInternetAccess())
                await Task.Delay(TimeSpan.FromSeconds(1));
            try
            {
                if (await Resolver.Resolve<ISynchronizationService>().SynchroAsync(false))
                    return;
            }
            catch (Exception ex)
            {
                BaseLogService.Instance?.TrackError(ex);
            }
            await Task.Delay(BackOff);
        }
    }
}
