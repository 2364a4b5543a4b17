// Part of the phone host (stands in for the phone): the app the phone starts.
using Microsoft.Maui.Hosting;

namespace PhoneHost;

public static class AppEntry
{
    /// <summary>What the phone calls first: the app's MauiProgram.CreateMauiApp().</summary>
    public static MauiApp CreateMauiApp() => Velveno.Hunter.MauiProgram.CreateMauiApp();
}
