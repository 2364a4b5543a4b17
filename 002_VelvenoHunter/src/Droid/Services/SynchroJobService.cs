/*
 * Background job that runs one synchronization pass and reports to the job scheduler when it ends.
 * OnStartJob starts the work on a pool thread and returns at once. InternalExecute then calls
 * JobFinished: without a reschedule after a successful sync, and with a reschedule after a failed
 * or throwing one.
 */
using Android.App;
using Android.App.Job;
using DordeVan.Mobile.Maui.Infrastructure;
using Velveno.Hunter.Infrastructure;
using Velveno.Hunter.Services;
using System;

namespace Velveno.Hunter.Droid.Services;

[Service(Name = "com.velveno.hunter.SynchroJobService", Permission = "android.permission.BIND_JOB_SERVICE")]
public class SynchroJobService : JobService
{
    private Task ExecuteSynchroJobAsync(JobParameters @params)
    {
        // The task is not awaited, so OnStartJob's Wait returns at once; InternalExecute carries
        // on alone and must call JobFinished itself.
        _ = Task.Run(() => InternalExecute(@params).ConfigureAwait(false));
        return Task.CompletedTask;
    }

    public async Task InternalExecute(JobParameters @params)
    {
        try
        {
            bool synchroResult = false;
            var synchroService = Resolver.Resolve<ISynchronizationService>();
            // With no service resolved, synchroResult stays false and the job is rescheduled.
            if (synchroService != null)
                synchroResult = await synchroService.SynchroAsync(false).ConfigureAwait(false);
            if (synchroResult)
            {
                JobFinished(@params, false);
                return;
            }
        }
        catch (Exception ex)
        {
            var loggingService = BaseLogService.Instance;
            loggingService?.TrackError(ex);
        }
        // Reached after a false result, a missing service or a logged exception; true asks the
        // scheduler to retry the job later.
        JobFinished(@params, true);
    }

    public override bool OnStartJob(JobParameters? @params)
    {
        ExecuteSynchroJobAsync(@params).Wait();
        // True tells the scheduler the work goes on after return, which holds the job open until
        // JobFinished is called.
        return true;
    }

    public override bool OnStopJob(JobParameters? @params)
    {
        // False means a job stopped by the system is not rescheduled.
        return false;
    }
}
