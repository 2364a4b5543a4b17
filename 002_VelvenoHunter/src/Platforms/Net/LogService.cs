namespace Velveno.Hunter.Services;

/// <summary>
/// The net10.0 counterpart of the Android LogService (Firebase Crashlytics and Analytics):
/// errors, with their properties, and events are written to the console.
/// </summary>
public class LogService : BaseLogService
{
    public override void Start(string crashReportKey)
    {
    }

    public override void SetUserId(string login)
    {
        Console.WriteLine($"[log] user {login}");
    }

    public override void TrackError(Exception exception, IDictionary<string, string> properties = null)
    {
        Console.WriteLine($"[log] error {exception.GetType().Name}: {exception.Message}{Format(properties)}");
    }

    public override void TrackEvent(string name, IDictionary<string, string> properties = null)
    {
        Console.WriteLine($"[log] event {name}{Format(properties)}");
    }

    static string Format(IDictionary<string, string> properties) =>
        properties == null ? string.Empty : " " + string.Join(", ", properties.Select(p => $"{p.Key}={p.Value}"));
}
