/*
 * Shares a QR-style image with text through Android's share chooser. The bit matrix is drawn into
 * a bitmap and saved as a PNG in the app cache. The file is then exposed through a FileProvider
 * URI and attached to an ACTION_SEND intent along with the message and app name.
 */
using Android.App;
using Android.Net;
using Android.OS;
using Velveno.Hunter.Infrastructure;
using Java.IO;
using Microsoft.Maui.ApplicationModel;
using System;
using System.Threading.Tasks;
using ZXing;
using ZXing.Common;

namespace Velveno.Hunter.Services;

public class ShareService : IShareService
{
    /// <summary>
    /// The application context outlives any activity, so it can be held for the service's lifetime.
    /// </summary>
    readonly Android.Content.Context context;

    public ShareService()
    {
        this.context = Android.App.Application.Context;
    }

    public Task Share(string title, string message, BitMatrix bitMatrix)
    {
        var bitmap = GetImage(bitMatrix);

        var imageUri = GetUri(bitmap, title, message);

        Android.Content.Intent intent = new Android.Content.Intent(Android.Content.Intent.ActionSend);
        intent.SetType("image/*");
        intent.PutExtra(Android.Content.Intent.ExtraStream, imageUri);
        intent.PutExtra(Android.Content.Intent.ExtraText, message);
        intent.PutExtra(Android.Content.Intent.ExtraSubject, AppInfo.Name ?? string.Empty);

        Android.Content.Intent chooserIntent = Android.Content.Intent.CreateChooser(intent, title ?? string.Empty);
        // NewTask is required because the chooser is started from the application context.
        Android.Content.ActivityFlags flags = Android.Content.ActivityFlags.ClearTop | Android.Content.ActivityFlags.NewTask;
        chooserIntent.SetFlags(flags);

        Android.App.Application.Context.StartActivity(chooserIntent);

        // Completes as soon as the chooser is started, not when the user finishes sharing.
        return Task.FromResult(true);
    }

    private Android.Graphics.Bitmap GetImage(BitMatrix bitMatrix)
    {
        int width = bitMatrix.Width;
        int height = bitMatrix.Height;
        // One ARGB int per cell in row-major order, so cell (x, y) sits at index y * width + x; in
        // a 3-by-2 matrix, (2, 1) is at index 5.
        int[] pixels = new int[width * height];
        var pos = 0;

        var black = Android.Graphics.Color.Black.ToArgb();
        var white = Android.Graphics.Color.White.ToArgb();

        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                // Set bits draw black and clear bits draw white.
                pixels[pos] = bitMatrix[x, y] ? black : white;
                pos++;
            }
        }
        var bitmap = Android.Graphics.Bitmap.CreateBitmap(width, height, Android.Graphics.Bitmap.Config.Argb8888);
        // A stride equal to width means each row starts right after the previous one in the array.
        bitmap.SetPixels(pixels, 0, width, 0, 0, width, height);
        return bitmap;
    }

    private Android.Net.Uri GetUri(Android.Graphics.Bitmap bitmap, string title, string message)
    {
        Java.IO.File cachePath = new Java.IO.File(context.CacheDir, "images");
        Android.Net.Uri uri = null;
        try
        {
            cachePath.Mkdirs();
            // Every share writes the same file name, so each call replaces the previous image.
            var imageFile = new Java.IO.File(cachePath, "shared_image.png");
            // Create truncates the file, so a smaller image keeps none of the old one's bytes.
            var imageStream = new System.IO.FileStream(imageFile.Path, System.IO.FileMode.Create, System.IO.FileAccess.Write);
            // PNG is lossless, so the quality value 70 has no effect.
            bitmap.Compress(Android.Graphics.Bitmap.CompressFormat.Png!, 70, imageStream);
            imageStream.Flush();
            imageStream.Close();

            // The authority must match a FileProvider declared for the app, or GetUriForFile
            // throws.
            uri = AndroidX.Core.Content.FileProvider.GetUriForFile(context, "com.mydomain.fileprovider", imageFile);
        }
        catch (Exception ex) when (ex is Java.IO.IOException or System.IO.IOException or UnauthorizedAccessException)
        {
            // On these I/O errors the write is only logged and the method returns null as the URI.
            Android.Util.Log.Debug("TAG", "IOException while trying to write file for sharing: " + ex.Message);
        }
        return uri;
    }
}
