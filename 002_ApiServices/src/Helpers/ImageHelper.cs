/*
 * Turns an image reference into a file cached under the documents folder. Local files are read and
 * remote ones downloaded only when the cached file is missing, and the image can be cropped to a
 * square. Cache names are the source file name plus an optional _size suffix, which
 * RemoveLocalFiles relies on to delete every variant of one image.
 */
using SkiaSharp;
using Microsoft.Maui.Graphics.Platform;
using Microsoft.Maui.Graphics;

namespace BrilaTix.Helpers;

public class ImageHelper
{
    private static string BaseUrl => SettingsHelper.BaseUrl;

    /// <summary>
    /// The cache path is returned even when the source is empty or cannot be loaded, and then
    /// nothing is written there. Example: "/img/a.png" with size 200 becomes BaseUrl plus img/a.png
    /// and is cached as a_200.png.
    /// </summary>
    public static async Task<string> GetImage(string imageUrl, int size)
    {
        if (string.IsNullOrEmpty(imageUrl))
        {
            return null;
        }

        var path = imageUrl;
        var isLocal = IsLocal(imageUrl);

        if (!isLocal)
        {
            if (!imageUrl.StartsWith(BaseUrl))
            {
                imageUrl = $"{BaseUrl.TrimEnd('/')}/{imageUrl.TrimStart('/')}";
            }
            var sourceUri = new Uri(imageUrl);
            // Only the URI path feeds the file name, so query strings never reach the cache name.
            path = sourceUri.AbsolutePath;
        }

        var filename = Path.GetFileNameWithoutExtension(path);
        var resized = size > 0? $"_{size}" : string.Empty;
        var extension = Path.GetExtension(path);
        var localImageName = $"{filename}{resized}{extension}";

        var localImagePath = GetLocalPathToImage(localImageName);

        if (!File.Exists(localImagePath))
        {
			byte[] imageData;
			if (isLocal)
			{
				imageData = await LoadLocalImage(path);

			}
			else
			{
				imageData = await DownloadImage(imageUrl);
			}

			if (imageData != null && imageData.Length > 0)
			{
				if (size > 0)
				{
					imageData = ResizeImage(imageData, size);
				}
				await File.WriteAllBytesAsync(localImagePath, imageData);
			}
		}

        return localImagePath;
    }

    /// <summary>
    /// A null path counts as remote.
    /// </summary>
    public static bool IsLocal(string imagePath)
    {
        return imagePath?.StartsWith(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)) ?? false;
    }

    public static string GetLocalPathToImage(string filename)
    {
        return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), filename);
    }

    public static void RemoveLocalFiles(string imageUrl)
    {
        if (string.IsNullOrEmpty(imageUrl))
        {
            return;
        }

        try
        {
            var filename = Path.GetFileNameWithoutExtension(imageUrl);
            // The wildcard also matches longer names, such as ab.png for a. The filter keeps only
            // the exact name or names with the name_ prefix, and any error is ignored.
            var files = Directory.EnumerateFiles(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), $"{filename}*.*")
                .Where(file => Path.GetFileNameWithoutExtension(file) == filename || Path.GetFileName(file).StartsWith($"{filename}_"));
            foreach (var file in files)
            {
                File.Delete(file);
            }
        }
        catch
        {
        }
    }

    private static async Task<byte[]> DownloadImage(string imageUrl)
    {
        // Any download failure, including a malformed URL, returns null instead of throwing.
        using var httpClient = new HttpClient();
        try
        {
            var uri = new Uri(imageUrl);
            return await httpClient.GetByteArrayAsync(uri);
        }
        catch (Exception)
        {
        }
        return null;
    }

	private static async Task<byte[]> LoadLocalImage(string imagePath)
	{
		try
		{
			return await File.ReadAllBytesAsync(imagePath);
		}
		catch (Exception)
		{
		}
		return null;
	}

	/// <summary>
	/// Decodes with SkiaSharp, re-encodes as JPEG at quality 100, then resizes to a square with
	/// Bleed mode; data that cannot be decoded is returned unchanged.
	/// </summary>
	public static byte[] ResizeImage(byte[] imageData, int size)
	{
        using (var skImage = SKImage.FromEncodedData(imageData))
        {
            if (skImage == null)
                return imageData;

            using (var skBitmap = SKBitmap.FromImage(skImage))
            {
                if (skBitmap == null)
                    return imageData;

                using (var skBitmapFinalStream = skBitmap.Encode(SKEncodedImageFormat.Jpeg, 100).AsStream())
                {
                    var photoImage = PlatformImage.FromStream(skBitmapFinalStream);
                    if (photoImage != null)
                    {
                        // The side never exceeds the shorter edge, so images are not enlarged:
                        // 800×600 with size 200 gives 200, and 150×100 gives 100.
                        var s = Math.Min(Math.Min(photoImage.Width, photoImage.Height), size);
                        var newPhotoImage = photoImage.Resize(s, s, ResizeMode.Bleed);
                        return newPhotoImage.AsBytes();
                    }
                    else
                    {
                        return imageData;
                    }
                }
            }
        }
    }
}
