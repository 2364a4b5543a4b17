/*
 * On Android, makes an Entry's native field select all its text when it gets focus, and hides its
 * underline by tinting the background transparent.
 */
using Android.Graphics.Drawables;
using Microsoft.Maui.Controls.Compatibility.Platform.Android;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Handlers;

namespace DordeVan.Mobile.Maui.Handler;

internal static class VelvenoCustomHandlers
{
    internal static void HandlesBorderlessEntry(IEntryHandler handler, Microsoft.Maui.IEntry view)
    {
        handler.PlatformView.SetSelectAllOnFocus(true);
        
        handler.PlatformView.BackgroundTintList = Android.Content.Res.ColorStateList.ValueOf(Colors.Transparent.ToAndroid());
    }
}
