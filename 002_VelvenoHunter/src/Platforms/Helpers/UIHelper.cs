/*
 * Pads a view by the navigation-side system bar insets on API 30 and above, leaving the status bar
 * area unpadded so content can still draw under it.
 */
using Android.Graphics;
using Android.OS;
using Android.Views;

namespace Velveno.Hunter.Platforms.Helpers;

public static class UIHelper
{
    public static void ApplySystemWindowInsets(Android.Views.View view)
    {
        if (Build.VERSION.SdkInt >= BuildVersionCodes.R)
        {
            view.SetOnApplyWindowInsetsListener(new CustomWindowInsetsListener());
        }
    }
}

public class CustomWindowInsetsListener : Java.Lang.Object, Android.Views.View.IOnApplyWindowInsetsListener
{
    public WindowInsets OnApplyWindowInsets(Android.Views.View view, WindowInsets windowInsets)
    {
        // System bars with the status bar bit cleared; for example, a 48-pixel bottom navigation
        // bar gives bottom padding 48 while a status bar gives no top padding.
        int insetTypes = WindowInsets.Type.SystemBars() & ~WindowInsets.Type.StatusBars();
        Android.Graphics.Insets insets = windowInsets.GetInsets(insetTypes);
        view.SetPadding(insets.Left, insets.Top, insets.Right, insets.Bottom);
        // The padded amounts are removed from the insets before they are passed on, so the same
        // space is not padded twice.
        windowInsets = windowInsets.Inset(insets);
        return view.OnApplyWindowInsets(windowInsets);
    }
}
