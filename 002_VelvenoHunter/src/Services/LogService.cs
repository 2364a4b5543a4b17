/*
 * Firebase-backed logging: errors go to Crashlytics as recorded exceptions and events go to
 * Analytics. Both read Platform.CurrentActivity for the Analytics instance. Start does nothing
 * here.
 */
using Android.OS;
using Firebase.Analytics;
using Velveno.Hunter.Services;
using Firebase.Crashlytics;
using Java.Lang;
using Exception = System.Exception;
using System;

using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;
using System.Collections.Generic;

namespace Velveno.Hunter.Services;

public class LogService : BaseLogService
{
    public override void Start(string crashReportKey)
    {
    }

    public override void SetUserId(string login)
    {
        FirebaseAnalytics.GetInstance(Platform.CurrentActivity).SetUserId(login);
    }

    public override void TrackError(Exception exception, IDictionary<string, string> properties = null)
    {

        if (properties != null)
        {
            foreach (var property in properties)
            {
                // Keys already present in exception.Data are kept; skipping them avoids the
                // exception Add throws on a duplicate key.
                if (!exception.Data.Contains(property.Key))
                    exception.Data.Add(property.Key, property.Value);
            }
        }

        // The .NET exception is wrapped as a Java Throwable, since Crashlytics records only
        // Throwables.
        FirebaseCrashlytics.Instance.RecordException(Throwable.FromException(exception));
    }

    public override void TrackEvent(string name, IDictionary<string, string> properties = null)
    {
        var analytics = FirebaseAnalytics.GetInstance(Platform.CurrentActivity);

        if (properties == null)
        {
            analytics.LogEvent(name, null);
        }
        else
        {
            var parameters = new Bundle();
            // Every property becomes a string parameter in the bundle under its own key.
            foreach (var (key, value) in properties)
            {
                parameters.PutString(key, value);
            }
            analytics.LogEvent(name, parameters);
        }
    }
}
