// Stand-in for SkiaSharp.Extended.UI's SKLottieView and SkiaSharp.Views.Maui's UseSkiaSharp
// (not served here). A renderer: nothing is drawn, the view only holds what the XAML sets.
namespace SkiaSharp.Extended.UI.Controls
{
    public class SKLottieView : View
    {
        public int RepeatCount { get; set; }

        public string Source { get; set; }
    }
}

namespace SkiaSharp.Views.Maui.Controls.Hosting
{
    public static class AppHostBuilderExtensions
    {
        public static MauiAppBuilder UseSkiaSharp(this MauiAppBuilder builder) => builder;
    }
}
