/*
 * Builds a JobInfo.Builder for job service type T by turning the type into a Java class and
 * component name under the given job id.
 */
using Android.App.Job;
using Android.Content;
using Java.Lang;

namespace Velveno.Hunter.Droid.Helpers;

public static class JobSchedulerHelpers
{
    public static JobInfo.Builder CreateJobBuilderUsingJobId<T>(this Context context, int jobId) where T : JobService
    {
        var jobClass = Class.FromType(typeof(T));
        var componentName = new ComponentName(context, jobClass);
        return new JobInfo.Builder(jobId, componentName);
    }
}
