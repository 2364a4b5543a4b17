/*
 * Opens Android settings screens from the application context. One opens this app's details page,
 * the other the system location settings. The check for opening system settings always returns
 * true on this platform.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Velveno.Hunter.Helpers;
using System;

namespace Velveno.Hunter.Services;

public class LocationSettingsHelper : ILocationSettingsHelper
{
    public void OpenApplicationSettings()
    {
        var intent = new Intent(Android.Provider.Settings.ActionApplicationDetailsSettings);
        // NewTask is required because the activity is started from the application context, not
        // from an activity.
        intent.AddFlags(ActivityFlags.NewTask);
        // The package is named directly, so it must match the app's real package id.
        intent.SetData(Android.Net.Uri.FromParts("package", "com.velveno.hunter", null));
        Android.App.Application.Context.StartActivity(intent);
    }

    public void OpenSystemSettings()
    {
        var intent = new Intent(Android.Provider.Settings.ActionLocationSourceSettings);
        intent.AddFlags(ActivityFlags.NewTask);

        Android.App.Application.Context.StartActivity(intent);
    }

    public bool CanOpenSystemSettings()
    {
        return true;
    }
}
