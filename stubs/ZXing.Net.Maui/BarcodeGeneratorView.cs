// Stand-in for ZXing.Net.Maui (not served here): the barcode reader registration and the view
// that shows a barcode. A renderer: the view only holds its value and format (the encoding
// itself is ZXing.Net's, where the app draws one).
[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/zxing", "ZXing.Net.Maui.Controls")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/zxing", "ZXing.Net.Maui")]

namespace ZXing.Net.Maui
{
    public enum BarcodeFormat { QrCode }
}

namespace ZXing.Net.Maui.Controls
{
    public static class AppHostBuilderExtensions
    {
        public static MauiAppBuilder UseBarcodeReader(this MauiAppBuilder builder) => builder;
    }

    public class BarcodeGeneratorView : View
    {
        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(string), typeof(BarcodeGeneratorView));

        public static readonly BindableProperty FormatProperty =
            BindableProperty.Create(nameof(Format), typeof(BarcodeFormat), typeof(BarcodeGeneratorView), BarcodeFormat.QrCode);

        public string Value { get => (string)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }

        public BarcodeFormat Format { get => (BarcodeFormat)GetValue(FormatProperty); set => SetValue(FormatProperty, value); }
    }
}
