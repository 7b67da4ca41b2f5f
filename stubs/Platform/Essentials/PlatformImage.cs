// Stand-in for Microsoft.Maui.Graphics.Platform.PlatformImage (not in the net10.0 build of Microsoft.Maui.Graphics): decoding, resizing and encoding with SkiaSharp.
using SkiaSharp;

namespace Microsoft.Maui.Graphics.Platform;

public partial class PlatformImage : IDisposable
{
    private readonly SKBitmap _bitmap;
    private readonly SKEncodedImageFormat _format;

    private PlatformImage(SKBitmap bitmap, SKEncodedImageFormat format)
    {
        _bitmap = bitmap;
        _format = format;
    }

    public float Width => _bitmap.Width;
    public float Height => _bitmap.Height;

    public static PlatformImage FromStream(Stream stream)
    {
        using var codec = SKCodec.Create(stream);
        if (codec == null)
            return null;
        var bitmap = SKBitmap.Decode(codec);
        return bitmap == null ? null : new PlatformImage(bitmap, codec.EncodedFormat);
    }

    public PlatformImage Resize(float width, float height, ResizeMode resizeMode = ResizeMode.Fit, bool disposeOriginal = false)
    {
        var w = Math.Max(1, (int)Math.Round(width));
        var h = Math.Max(1, (int)Math.Round(height));
        float scaleX = w / Width, scaleY = h / Height;
        if (resizeMode == ResizeMode.Fit)
            scaleX = scaleY = Math.Min(scaleX, scaleY);
        else if (resizeMode == ResizeMode.Bleed)
            scaleX = scaleY = Math.Max(scaleX, scaleY);

        if (resizeMode == ResizeMode.Fit)
        {
            w = Math.Max(1, (int)Math.Round(Width * scaleX));
            h = Math.Max(1, (int)Math.Round(Height * scaleY));
        }

        var target = new SKBitmap(w, h);
        using (var canvas = new SKCanvas(target))
        {
            var drawW = Width * scaleX;
            var drawH = Height * scaleY;
            var dest = SKRect.Create((w - drawW) / 2, (h - drawH) / 2, drawW, drawH);
            using var image = SKImage.FromBitmap(_bitmap);
            canvas.DrawImage(image, dest, new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.Linear));
        }

        if (disposeOriginal)
            Dispose();
        return new PlatformImage(target, _format);
    }

    /// <summary>
    /// Takes no format or quality, unlike MAUI's AsBytes, which defaults to PNG. This stub keeps
    /// the decoded format when it is JPEG, PNG or WebP, otherwise uses PNG, and always encodes at
    /// quality 100.
    /// </summary>
    public byte[] AsBytes()
    {
        var format = _format is SKEncodedImageFormat.Jpeg or SKEncodedImageFormat.Png or SKEncodedImageFormat.Webp
            ? _format
            : SKEncodedImageFormat.Png;
        using var data = _bitmap.Encode(format, 100);
        return data.ToArray();
    }

    public void Dispose() => _bitmap.Dispose();
}
