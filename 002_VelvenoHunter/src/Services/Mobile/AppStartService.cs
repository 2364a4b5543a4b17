/*
 * Enters the app: it navigates to the requested page right away and runs startup synchronization
 * on a background task. That task syncs, then updates limits, clears quotas, and can start the
 * sync service.
 */
using DordeVan.Mobile.Maui.Services;
using Velveno.Hunter.Infrastructure;
using Velveno.Hunter.Services.Business;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using System;
using System.Threading.Tasks;

namespace Velveno.Hunter.Services.Mobile;

public class AppStartService
{
    private readonly ISynchronizationService synchronizationService;
    private readonly QuotaService quotaService;
    private readonly INavigationService navigationService;

    public AppStartService(ISynchronizationService synchronizationService, QuotaService quotaService, INavigationService navigationService)
    {
        this.synchronizationService = synchronizationService;
        this.quotaService = quotaService;
        this.navigationService = navigationService;
    }

    public async Task EnterIntoTheApp<TPage>(bool startSyncService = true) where TPage : Page
    {
        // Defaults to true, so a fresh install runs its first sync as a first login.
        var firstlogin = Preferences.Get("firstLogin", true);

        // Not awaited, so navigation below proceeds without waiting for synchronization, and
        // failures here do not reach the caller.
        _ = Task.Run(async () =>
        {
            var resultSynchro = await synchronizationService.SynchroAsync(firstlogin);

            // The flag is cleared only after a successful first sync, so a failed one is retried
            // as a first login on the next entry.
            if (firstlogin && resultSynchro)
                Preferences.Set("firstLogin", false);

            // UpdateLimit runs before ClearQuota, and the sync service starts only after both
            // finish.
            await quotaService.UpdateLimit();
            await quotaService.ClearQuota();

            if (startSyncService)
                synchronizationService?.StartService();
        });

        await navigationService.NavigateToAsync<TPage>(true);
    }
}
