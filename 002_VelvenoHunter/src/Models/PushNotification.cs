/*
 * Wraps a push message string as a toolkit value-changed message.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace Velveno.Hunter.Models;
public class PushNotification : ValueChangedMessage<string>
{
    public PushNotification(string message) : base(message)
    {
    }
}
