/*
 * Firebase Cloud Messaging service that stores refreshed tokens and turns each incoming message
 * into a local notification. The text comes from the notification payload if one is present,
 * otherwise it is built from the data fields. Every data field is copied into the tap intent for
 * MainActivity, which reads "id" and "idTake" from it.
 */
using System;
using Android.App;
using Android.Content;
using AndroidX.Core.App;
using Firebase.Messaging;
using Velveno.Hunter.Platforms.Droid;
using Velveno.Hunter.Presenter;

namespace Velveno.Hunter.Platforms.Services;

[Service(Exported = true), IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
public class FirebaseService : FirebaseMessagingService
{
    public FirebaseService()
    {
    }

    public override void OnNewToken(string token)
    {
        base.OnNewToken(token);

        // The token is saved under "fcmToken", replacing any earlier value.
        if (Preferences.ContainsKey("fcmToken"))
        {
            Preferences.Remove("fcmToken");
        }

        Preferences.Set("fcmToken", token);
    }

    public override void OnMessageReceived(RemoteMessage message)
    {
        base.OnMessageReceived(message);
        var notification = message.GetNotification();

        string notifText = string.Empty;
        string notifTitle = string.Empty;

        // A message with a notification payload uses its title and body as sent.
        if (notification != null)
        {
            notifText = message.GetNotification()?.Body;
            notifTitle = message.GetNotification()?.Title;
        }
        else if (message.Data.ContainsKey("idTake"))
        {
            // A data message carrying idTake gets a fixed French text built from the idTake,
            // species, date and hour fields.
            notifText = $"L'IA a terminé l'analyse de vos images pour la prise numéro {message.Data["idTake"]} de votre déclaration pour l'espèce {message.Data["species"]} le {message.Data["date"]} à {message.Data["hour"]}. Merci d'évaluer les résultats de l'IA";
            notifTitle = "CHASSADAPT - Résultat IA";
        }
        else
        {
            // Other data messages use the localized resource strings filled in with species, date
            // and hour.
            notifText = string.Format(Strings.notification_body, message.Data["species"], message.Data["date"], message.Data["hour"]);
            notifTitle = Strings.notification_title;
        }
        SendNotification(notifText, notifTitle, message.Data);
    }

    void SendNotification(string messageBody, string title, IDictionary<string, string> data)
    {
        var intent = new Intent(this, typeof(MainActivity));
        // With SingleTop, a running MainActivity at the top gets the intent through OnNewIntent,
        // and ClearTop removes activities above it.
        intent.AddFlags(ActivityFlags.ClearTop);
        intent.AddFlags(ActivityFlags.SingleTop);
        foreach (string key in data.Keys)
        {
            string value = data[key];
            intent.PutExtra(key, value);
        }

        // The random value serves as both the PendingIntent request code and the notification id.
        // Notifications therefore do not replace one another, and CancelCurrent does not cancel an
        // earlier notification's intent, unless two draws collide.
        var random = new Random();
        int randomNumber = random.Next();

        // Android 12 and later require an explicit mutability flag on a PendingIntent.
        var pendingIntent = PendingIntent.GetActivity(this, randomNumber, intent, PendingIntentFlags.CancelCurrent | PendingIntentFlags.Immutable);
        var notificationBuilder = new NotificationCompat.Builder(this, MainActivity.Channel_ID)
                .SetContentTitle(title)
                .SetSmallIcon(Resource.Mipmap.appicon)
                .SetContentText(messageBody)
                .SetAutoCancel(true)
                .SetShowWhen(false)
                .SetStyle(new NotificationCompat.BigTextStyle().BigText(messageBody))
                .SetChannelId(MainActivity.Channel_ID)
                .SetContentIntent(pendingIntent)
                .SetPriority((int)NotificationPriority.Max);

        var notificationManager = NotificationManagerCompat.From(this);
        notificationManager.Notify(randomNumber, notificationBuilder.Build());
    }
}
