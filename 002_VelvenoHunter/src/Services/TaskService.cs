/*
 * Schedules the synchronization job service under fixed job id 1. Scheduling again with the same
 * id replaces the pending job. The job needs any network, keeps its schedule across reboots, and
 * on API 26 and above waits until the battery is not low. MainActivity must have been created
 * first.
 */
using Android.App.Job;
using Android.Content;
using Android.OS;
using Velveno.Hunter.Api.Client;
using Velveno.Hunter.Droid.Helpers;
using Velveno.Hunter.Droid.Services;
using Velveno.Hunter.Infrastructure;
using Velveno.Hunter.Platforms.Droid;

namespace Velveno.Hunter.Services;

public class TaskService : ITaskService
{
    public void CreateUploadTask(Declaration declaration)
    {
        // The fixed id 1 ties every upload to the same single job entry.
        var builder = MainActivity.Instance.CreateJobBuilderUsingJobId<SynchroJobService>(1);
        builder.SetRequiredNetworkType(NetworkType.Any);
        if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
        {
            builder.SetRequiresBatteryNotLow(true);
        }
        builder.SetPersisted(true);
        var jobInfo = builder.Build();

        var jobScheduler = (JobScheduler)MainActivity.Instance.GetSystemService(Context.JobSchedulerService);
        jobScheduler.Schedule(jobInfo);
    }
}
