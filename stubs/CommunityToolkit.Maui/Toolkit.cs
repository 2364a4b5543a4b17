// Stand-in for CommunityToolkit.Maui (not served by any registry here): only the members the
// app and DordeVan.Mobile.Maui call. Popups are kept in a list so that the phone host can show
// them over the page and close them; the camera is a device, so CameraView is a plain stand-in.
using System.Globalization;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Views")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Behaviors")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Converters")]

namespace CommunityToolkit.Maui
{
    public static class AppBuilderExtensions
    {
        /// <summary>
        /// Returns the builder unchanged and never calls the options callback, unlike the toolkit,
        /// which registers its handlers and services here.
        /// </summary>
        public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder, Action<object> options = null) => builder;

        public static MauiAppBuilder UseMauiCommunityToolkitCore(this MauiAppBuilder builder, Action<object> options = null) => builder;
    }
}

namespace CommunityToolkit.Maui.Camera
{
    public static class AppBuilderExtensions
    {
        /// <summary>
        /// Registers nothing, unlike the toolkit's camera extension, which adds the camera
        /// handlers.
        /// </summary>
        public static MauiAppBuilder UseMauiCommunityToolkitCamera(this MauiAppBuilder builder) => builder;
    }
}

namespace CommunityToolkit.Maui.Core
{
    public enum StatusBarStyle { Default, LightContent, DarkContent }

    public class PopupClosedEventArgs : EventArgs
    {
        public PopupClosedEventArgs(object result, bool wasDismissedByTappingOutsideOfPopup)
        {
            Result = result;
            WasDismissedByTappingOutsideOfPopup = wasDismissedByTappingOutsideOfPopup;
        }

        public object Result { get; }

        public bool WasDismissedByTappingOutsideOfPopup { get; }
    }
}

namespace CommunityToolkit.Maui.Behaviors
{
    /// <summary>
    /// Only stores the color and style as bindable properties; unlike the toolkit, it never changes
    /// the platform status bar.
    /// </summary>
    public class StatusBarBehavior : Behavior<Page>
    {
        public static readonly BindableProperty StatusBarColorProperty =
            BindableProperty.Create(nameof(StatusBarColor), typeof(Color), typeof(StatusBarBehavior), Colors.Transparent);

        public static readonly BindableProperty StatusBarStyleProperty =
            BindableProperty.Create(nameof(StatusBarStyle), typeof(StatusBarStyle), typeof(StatusBarBehavior), StatusBarStyle.Default);

        public Color StatusBarColor { get => (Color)GetValue(StatusBarColorProperty); set => SetValue(StatusBarColorProperty, value); }

        public StatusBarStyle StatusBarStyle { get => (StatusBarStyle)GetValue(StatusBarStyleProperty); set => SetValue(StatusBarStyleProperty, value); }
    }
}

namespace CommunityToolkit.Maui.Views
{
    [ContentProperty(nameof(Content))]
    public class Popup : Element
    {
        public static readonly BindableProperty ContentProperty =
            BindableProperty.Create(nameof(Content), typeof(View), typeof(Popup), propertyChanged: OnContentChanged);

        public static readonly BindableProperty ColorProperty =
            BindableProperty.Create(nameof(Color), typeof(Color), typeof(Popup), Colors.White);

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }

        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }

        public bool CanBeDismissedByTappingOutsideOfPopup { get; set; } = true;

        public event EventHandler<PopupClosedEventArgs> Closed;

        public void Close(object result = null) => Dismiss(result, false);

        /// <summary>What a tap outside the popup does: nothing unless the popup allows it.</summary>
        public async Task TapOutsideAsync()
        {
            if (!CanBeDismissedByTappingOutsideOfPopup)
                return;
            await OnDismissedByTappingOutsideOfPopup();
            Dismiss(null, true);
        }

        protected virtual Task OnDismissedByTappingOutsideOfPopup(CancellationToken token = default) => Task.CompletedTask;

        void Dismiss(object result, bool outside)
        {
            if (!PopupExtensions.Shown.Remove(this))
                return;
            Closed?.Invoke(this, new PopupClosedEventArgs(result, outside));
        }

        static void OnContentChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue is View view)
                view.Parent = (Element)bindable;
        }
    }

    public static class PopupExtensions
    {
        internal static readonly List<Popup> Shown = new();

        /// <summary>The popups on the screen, the last one on top.</summary>
        public static IReadOnlyList<Popup> ShownPopups => Shown;

        /// <summary>
        /// Only sets the parent and appends the popup to Shown, displaying nothing, unlike the
        /// toolkit, which shows the popup on the platform.
        /// </summary>
        public static void ShowPopup<TPopup>(this Page page, TPopup popup) where TPopup : Popup
        {
            popup.Parent = page;
            Shown.Add(popup);
        }
    }

    public class MediaCapturedEventArgs : EventArgs
    {
        public MediaCapturedEventArgs(Stream media) => Media = media;

        public Stream Media { get; }
    }

    /// <summary>A device: this stand-in "captures" a small blank PNG.</summary>
    public class CameraView : View
    {
        // 1x1 white PNG.
        static readonly byte[] BlankPng = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4//8/AAX+Av4N70a4AAAAAElFTkSuQmCC");

        public event EventHandler<MediaCapturedEventArgs> MediaCaptured;

        /// <summary>
        /// Ignores the token and raises MediaCaptured at once with a new stream over the same fixed
        /// bytes, unlike the toolkit, which captures a photo from the device camera.
        /// </summary>
        public Task CaptureImage(CancellationToken token)
        {
            MediaCaptured?.Invoke(this, new MediaCapturedEventArgs(new MemoryStream(BlankPng)));
            return Task.CompletedTask;
        }
    }
}

namespace CommunityToolkit.Maui.Converters
{
    public class BoolToObjectConverter : IValueConverter
    {
        public object TrueObject { get; set; }

        public object FalseObject { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is true ? TrueObject : FalseObject;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            Equals(value, TrueObject);
    }

    public class EnumToBoolConverter : IValueConverter
    {
        public IList<Enum> TrueValues { get; } = new List<Enum>();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is not Enum e)
                return false;
            if (TrueValues.Count > 0)
                return TrueValues.Contains(e);
            return parameter is Enum p && Equals(e, p);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            throw new NotSupportedException();
    }

    public class IsStringNotNullOrEmptyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            !string.IsNullOrEmpty(value as string);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            throw new NotSupportedException();
    }

    public class IsStringNullOrEmptyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            string.IsNullOrEmpty(value as string);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            throw new NotSupportedException();
    }
}
