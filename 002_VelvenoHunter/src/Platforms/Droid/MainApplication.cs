/*
 * Android application class; MAUI builds the app through MauiProgram.CreateMauiApp, and the handle
 * constructor lets the runtime create it.
 */
using Android.App;
using Android.Runtime;
namespace Velveno.Hunter.Platforms.Droid;

[Application]
public class MainApplication : MauiApplication
{
    public MainApplication(IntPtr handle, JniHandleOwnership ownership)
        : base(handle, ownership)
    {
    }

    protected override Microsoft.Maui.Hosting.MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
}
