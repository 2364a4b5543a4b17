using SkiaSharp;
using Velveno.Hunter.Infrastructure;
using ZXing.Common;

namespace Velveno.Hunter.Services;

/// <summary>
/// The net10.0 counterpart of the Android ShareService: the QR code is drawn as a PNG in the
/// cache folder and handed to the platform's share sheet.
/// </summary>
public class ShareService : IShareService
{
    public async Task Share(string title, string message, BitMatrix bitMatrix)
    {
        using var bitmap = new SKBitmap(bitMatrix.Width, bitMatrix.Height);
        for (int y = 0; y < bitMatrix.Height; y++)
            for (int x = 0; x < bitMatrix.Width; x++)
                bitmap.SetPixel(x, y, bitMatrix[x, y] ? SKColors.Black : SKColors.White);

        var directory = Path.Combine(FileSystem.Current.CacheDirectory, "images");
        Directory.CreateDirectory(directory);
        var path = Path.Combine(directory, "shared_image.png");
        using (var data = bitmap.Encode(SKEncodedImageFormat.Png, 100))
        using (var file = File.Create(path))
            data.SaveTo(file);

        await Microsoft.Maui.ApplicationModel.DataTransfer.Share.Default.RequestAsync(new ShareFileRequest(title, new ShareFile(path, "image/png"))
        {
            Title = string.IsNullOrEmpty(message) ? title : $"{title} - {message}"
        });
    }
}
