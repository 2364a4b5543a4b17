/*
 * Single launcher activity for the MAUI app. On creation it forces light mode, publishes itself as
 * a static instance, pads the content view for system bars and creates the notification channel.
 * Notification taps reach it either at launch or through OnNewIntent, and both paths call
 * ProcessIntentWithId. Touch handling clears focus from a focused text field whenever a new touch
 * begins.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using CommunityToolkit.Mvvm.Messaging;
using Velveno.Hunter.Models;
using System;
using Velveno.Hunter.Platforms.Helpers;
using Firebase.Messaging;
using AndroidX.AppCompat.Widget;

namespace Velveno.Hunter.Platforms.Droid;

/// <summary>
/// The listed configuration changes are handled by the running activity instead of recreating it.
/// </summary>
[Activity(Theme = "@style/Maui.SplashTheme", MainLauncher = true, ConfigurationChanges = global::Android.Content.PM.ConfigChanges.ScreenSize | global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.UiMode | global::Android.Content.PM.ConfigChanges.ScreenLayout | global::Android.Content.PM.ConfigChanges.SmallestScreenSize | global::Android.Content.PM.ConfigChanges.Density)]
public class MainActivity : MauiAppCompatActivity
{
    /// <summary>
    /// Shared with FirebaseService, which posts every notification on this channel.
    /// </summary>
    internal static readonly string Channel_ID = "VELVENO_NOTIF_CHANNEL";

    /// <summary>
    /// Read by TaskService to reach a Context and the job scheduler, so it is only usable after
    /// OnCreate has run.
    /// </summary>
    public static MauiAppCompatActivity Instance { get; private set; }

    protected override void OnCreate(Bundle savedInstanceState)
    {
        // Night mode is set before base.OnCreate so the first inflated views already use the light
        // theme.
        AppCompatDelegate.DefaultNightMode = AppCompatDelegate.ModeNightNo;
        Delegate.SetLocalNightMode(AppCompatDelegate.ModeNightNo);

        Instance = this;
        base.OnCreate(savedInstanceState);

        UIHelper.ApplySystemWindowInsets(this.FindViewById(Android.Resource.Id.Content));

        CreateNotificationChannel();
        FirebaseMessaging.Instance.AutoInitEnabled = true;

        // Handles a launch that came from a notification tap; later taps on a running activity
        // arrive through OnNewIntent.
        ProcessIntentWithId(this.Intent);

        // Set intent focusable to handle clicking on EditText views and expect that corresponding keyboard is opened
        this.Window.DecorView.Focusable = true;
        this.Window.DecorView.FocusableInTouchMode = true;
    }

    /// <summary>
    /// FirebaseService launches with ClearTop and SingleTop, so an already running instance
    /// receives the tap here and is not recreated.
    /// </summary>
    protected override void OnNewIntent(Intent intent)
    {
        base.OnNewIntent(intent);
        ProcessIntentWithId(intent);
    }

    void ProcessIntentWithId(Intent intent)
    {
        // Extras are the FCM data keys that FirebaseService copied into the intent; intents
        // without an "id" extra are ignored.
        if (intent.Extras != null)
        {
            if (intent.HasExtra("id"))
            {
                string declarationId = intent.Extras.GetString("id", null);
                string idTake = null;
                if (intent.HasExtra("idTake"))
                {
                    idTake = intent.Extras.GetString("idTake", null);
                }
                // Only the declaration id is saved to preferences; idTake, which may be null,
                // travels in the message sent to subscribers.
                Preferences.Set("declarationId", declarationId);
                WeakReferenceMessenger.Default.Send(new PushNotification(idTake));
            }
        }
    }

    void CreateNotificationChannel()
    {
        // Notification channels exist from API 26; older versions post without one.
        if (OperatingSystem.IsOSPlatformVersionAtLeast("android", 26))
        {
            var channel = new NotificationChannel(Channel_ID, "FCM Notifications", NotificationImportance.High);
            channel.EnableVibration(true);
            // The pattern is wait 200 ms, vibrate 200 ms, wait 200 ms.
            channel.SetVibrationPattern(new long[] { 200, 200, 200 });
            var manager = (NotificationManager)GetSystemService(NotificationService);
            manager.CreateNotificationChannel(channel);
        }
    }

    public override bool DispatchTouchEvent(MotionEvent e)
    {
        // Acts only on the first touch of a gesture, so moves and releases leave focus alone.
        if (e.Action == MotionEventActions.Down)
        {
            // Detect the currently focused view as usual
            var focusedView = this.CurrentFocus;
            if (focusedView is EditText editText)
            {
                // Manually remove the focused status
                editText.ClearFocus();
            }
        }

        // The event is still passed on, so a tap on another field can focus that field after the
        // old one is cleared.
        return base.DispatchTouchEvent(e);
    }
}
