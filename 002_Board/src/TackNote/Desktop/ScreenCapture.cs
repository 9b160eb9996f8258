using System.Diagnostics;
using System.Runtime.InteropServices;
using Board;
using Windows.ApplicationModel.DataTransfer;
using Windows.Graphics.Imaging;

namespace TackNote.Desktop;

/// <summary>
/// Text from an area of the screen: Windows' snipping overlay lets the user drag out the area, the
/// snip lands on the clipboard as a picture, and the OCR engine reads it as images in notes are read.
/// </summary>
internal static class ScreenCapture
{
    [DllImport("user32.dll")]
    private static extern uint GetClipboardSequenceNumber();

    /// <summary>
    /// The recognised text, or "" when the snip was cancelled (the clipboard stays as it was for a
    /// minute) or nothing could be read.
    /// </summary>
    public static async Task<string> RecognizeSelection()
    {
        try
        {
            uint before = GetClipboardSequenceNumber();
            Process.Start(new ProcessStartInfo("ms-screenclip:") { UseShellExecute = true });
            for (int i = 0; i < 240 && GetClipboardSequenceNumber() == before; i++) await Task.Delay(250);
            if (GetClipboardSequenceNumber() == before) return "";
            // The overlay may still be writing the other formats of the snip.
            await Task.Delay(200);
            DataPackageView content = Clipboard.GetContent();
            if (!content.Contains(StandardDataFormats.Bitmap)) return "";
            using var stream = await (await content.GetBitmapAsync()).OpenReadAsync();
            var decoder = await BitmapDecoder.CreateAsync(stream);
            using SoftwareBitmap bitmap = await decoder.GetSoftwareBitmapAsync(BitmapPixelFormat.Bgra8, BitmapAlphaMode.Premultiplied);
            return await ImageHelper.RecognizeTextAsync(bitmap) ?? "";
        }
        catch (Exception ex)
        {
            Logger.WriteLine("ScreenCapture: " + ex.Message);
            return "";
        }
    }
}
