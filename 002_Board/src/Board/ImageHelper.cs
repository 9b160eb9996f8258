/*
 * Turns an incoming image stream into a stored note image by decoding it to a BGRA bitmap, reading
 * its text with OCR at source resolution, encoding a downscaled JPEG and saving it through
 * ProjectFiles under a new GUID-based name. OCR runs its input through ScaleBitmapAsync when a
 * side exceeds the engine's limit. The remaining helpers read stored bytes back with
 * ProjectFiles.LoadFile, either into an in-memory stream or into a shared temp subfolder that
 * ClearTempFolder removes in one recursive delete.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using App.Resources;
using TackNote;
using Windows.Foundation;
using Windows.Graphics.Imaging;
using Windows.Media.Ocr;
using Windows.Storage;
using Windows.Storage.Streams;

namespace Board;

// Decoding, OCR, downscaling and storage of note images.
internal static class ImageHelper
{
    private const uint MaxSide = 1600;

    /// <summary>
    /// Any failure in decoding, OCR, encoding or saving is caught below and logged, and the method
    /// then returns null, so callers must check the result.
    /// </summary>
    public static async Task<NoteImage> CreateNoteImageAsync(IRandomAccessStream source)
    {
        try
        {
            var decoder = await BitmapDecoder.CreateAsync(source);
            using SoftwareBitmap raw = await decoder.GetSoftwareBitmapAsync(
                BitmapPixelFormat.Bgra8, BitmapAlphaMode.Premultiplied);
            // OCR runs before downscaling, so text is read from the full decoded bitmap.
            string? ocrText = await RecognizeTextAsync(raw);

            // Resize to max 1600px on the long side (JPEG quality 88).
            var k = Math.Min(1.0,
                (double)MaxSide / Math.Max(decoder.PixelWidth, decoder.PixelHeight));
            // Example: 4000x3000 gives k = 1600/4000 = 0.4, so the output is 1600x1200, while
            // 800x600 keeps k = 1 and its size. Max(1, ...) stops a very thin image from rounding
            // a side to zero.
            uint width = (uint)Math.Max(1, Math.Round(decoder.PixelWidth * k));
            uint height = (uint)Math.Max(1, Math.Round(decoder.PixelHeight * k));
            var memory = new InMemoryRandomAccessStream();
            var encoder = await BitmapEncoder.CreateAsync(
                BitmapEncoder.JpegEncoderId, memory,
                [new KeyValuePair<string, BitmapTypedValue>(StringTable.rw(), new BitmapTypedValue(0.88, PropertyType.Single))]);
            // JPEG has no alpha channel, so the premultiplied bitmap is converted to an
            // ignore-alpha copy before encoding.
            using var opaque = SoftwareBitmap.Convert(raw, BitmapPixelFormat.Bgra8, BitmapAlphaMode.Ignore);
            encoder.SetSoftwareBitmap(opaque);
            // The encoder's transform applies the scaling when FlushAsync runs, so no separate
            // resized bitmap is made.
            encoder.BitmapTransform.ScaledWidth = width;
            encoder.BitmapTransform.ScaledHeight = height;
            encoder.BitmapTransform.InterpolationMode = BitmapInterpolationMode.Fant;
            await encoder.FlushAsync();

            // The stream is rewound so the read starts at the first encoded byte.
            byte[] bytes = new byte[memory.Size];
            memory.Seek(0);
            await memory.ReadAsync(bytes.AsBuffer(), (uint)bytes.Length, InputStreamOptions.None);

            // Width and Height record the scaled size that was written, not the source size.
            var image = new NoteImage
            {
                Filename = (Guid.NewGuid().ToString(StringTable.JC()) + StringTable.Ky()).ToUpperInvariant(),
                Width = (int)width, Height = (int)height, OcrText = ocrText,
            };
            // A non-null result means SaveFile returned without throwing.
            ProjectFiles.SaveFile(ProjectFiles.ImagesDir, image.Filename, bytes);
            return image;
        }
        catch (Exception ex)
        {
            Logger.WriteLine($"{StringTable.rX()}{ex}{StringTable.CachedString124()}");
            return null;
        }
    }

    // Opens the file at the given path and processes it as a note image.
    public static async Task<NoteImage> CreateNoteImageFromFileAsync(string path)
    {
        // Opening the file happens outside CreateNoteImageAsync's try block, so a bad path throws
        // to the caller instead of giving null.
        var file = await StorageFile.GetFileFromPathAsync(path);
        using IRandomAccessStreamWithContentType stream = await file.OpenReadAsync();
        return await CreateNoteImageAsync(stream);
    }

    public static async Task<string?> RecognizeTextAsync(SoftwareBitmap bitmap)
    {
        var engine = OcrEngine.TryCreateFromUserProfileLanguages();
        // Returns null, after logging, when no OCR engine can be made for the user profile
        // languages.
        if (engine == null) { Logger.WriteLine(StringTable.rW()); return null; }
        // OcrEngine caps at MaxImageDimension on a side.
        SoftwareBitmap input = bitmap;
        uint max = OcrEngine.MaxImageDimension;
        if (bitmap.PixelWidth > max || bitmap.PixelHeight > max)
        {
            // The smaller ratio makes both sides fit. With a limit M, a 2M x M/2 bitmap gets k =
            // min(0.5, 2) = 0.5.
            var k = Math.Min(max / (double)bitmap.PixelWidth,
                max / (double)bitmap.PixelHeight);
            input = await ScaleBitmapAsync(bitmap, k);
        }
        OcrResult result = await engine.RecognizeAsync(input);
        // Only the scaled copy is this method's own to release.
        if (!ReferenceEquals(input, bitmap)) input.Dispose();
        var text = string.Join(StringTable.EC(), result.Lines.Select(l => l.Text)).Trim();
        // Text that is empty after trimming becomes null, the same result as when no engine is
        // available.
        return text.Length == 0 ? null : text;
    }

    // Scales through a PNG round trip with the alpha channel dropped.
    public static async Task<SoftwareBitmap> ScaleBitmapAsync(SoftwareBitmap source, double k)
    {
        // PNG is lossless, so the round trip loses nothing beyond the cubic scaling itself.
        var memory = new InMemoryRandomAccessStream();
        var encoder = await BitmapEncoder.CreateAsync(BitmapEncoder.PngEncoderId, memory);
        using var raw = SoftwareBitmap.Convert(source, BitmapPixelFormat.Bgra8, BitmapAlphaMode.Ignore);
        encoder.SetSoftwareBitmap(raw);
        encoder.BitmapTransform.InterpolationMode = BitmapInterpolationMode.Cubic;
        // Target sizes are truncated, not rounded.
        encoder.BitmapTransform.ScaledWidth = (uint)(source.PixelWidth * k);
        encoder.BitmapTransform.ScaledHeight = (uint)(source.PixelHeight * k);
        await encoder.FlushAsync();
        memory.Seek(0);
        var decoder = await BitmapDecoder.CreateAsync(memory);
        // The caller owns and must dispose the new bitmap.
        return await decoder.GetSoftwareBitmapAsync(BitmapPixelFormat.Bgra8, BitmapAlphaMode.Premultiplied);
    }

    // Loads a stored image into an in-memory stream positioned at the start.
    public static async Task<IRandomAccessStream> OpenImageStreamAsync(string dir, string name)
    {
        byte[]? data = ProjectFiles.LoadFile(dir, name);
        // A missing stored file gives null rather than an exception.
        if (data == null)
            return null;
        var stream = new InMemoryRandomAccessStream();
        await stream.WriteAsync(data.AsBuffer());
        // Writing leaves the position at the end, so the seek is needed before anyone reads the
        // stream.
        stream.Seek(0);
        return stream;
    }

    // Copies a stored image into the temp folder and returns its path.
    public static string? SaveToTempFile(string dir, string name)
    {
        byte[]? data = ProjectFiles.LoadFile(dir, name);
        if (data == null)
            return null;
        var temp = Path.Combine(Path.GetTempPath(), StringTable.CachedString356());
        Directory.CreateDirectory(temp);
        // The stored name is reused, so copying the same image again overwrites the earlier temp
        // copy.
        var path = Path.Combine(temp, name);
        File.WriteAllBytes(path, data);
        return path;
    }

    // Delete the extracted temp files.
    public static void ClearTempFolder()
    {
        try
        {
            // Deletes the whole subfolder recursively. Any failure, such as the folder not
            // existing or a file still being in use, is swallowed.
            Directory.Delete(Path.Combine(Path.GetTempPath(), StringTable.CachedString356()), true);
        }
        catch { }
    }
}
