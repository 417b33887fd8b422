/*
 * Turns MAUI ImageSource values, byte arrays, files and embedded resources into
 * Microsoft.Maui.Graphics IImage objects by decoding a stream with PlatformImage.FromStream.
 * ConvertToIImageAsync passes the source to ConvertViaStreamAsync, which picks a helper by source
 * type. File sources are read from disk or from several candidate resource names, stream sources
 * are copied into memory, and URI sources are downloaded with HttpClient. Font sources instead get
 * a white 64×64 BMP built by Bmp. Failures are written to the console and returned as null, so
 * null means unsupported, missing or failed.
 */
using Microsoft.Maui.Graphics.Platform;
using IImage = Microsoft.Maui.Graphics.IImage;

namespace AppUi.Utils;

public static class ImageUtils
{
    /// <summary>
    /// 将Maui ImageSource转换为IImage
    /// </summary>
    /// <param name="imageSource">Maui图像源</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>转换后的IImage</returns>
    public static async Task<IImage> ConvertToIImageAsync(ImageSource imageSource,
CancellationToken cancellationToken = default)
    {
        // A null source returns null without trying any conversion.
        if (imageSource == null) return null;

        // Exceptions from any path are logged and become null, so callers never see an exception
        // here. This includes cancellation that reaches this level.
        try
        {
            // 根据不同类型的ImageSource进行转换
            // 常规转换（推荐）
            return await ConvertViaStreamAsync(imageSource, cancellationToken);
        }
        catch (Exception ex)
        {
            // 记录日志
            Console.WriteLine($"图像转换失败: {ex.Message}");
            return null;
        }
     }

    /// <summary>
    /// 通过流进行转换
    /// </summary>
    private static async Task<IImage> ConvertViaStreamAsync(ImageSource imageSource, CancellationToken cancellationToken)
    {
        // Declared outside the try so the finally block can dispose whichever helper's stream was
        // obtained.
        Stream stream = null;

        try
        {
            // 根据ImageSource类型获取流
            var fileImageSource = imageSource as FileImageSource;
            // Sources are tested as file, stream, URI and then font. Any other type, or a URI
            // source with a null Uri, leaves stream null and ends in the final null return.
            if (fileImageSource != null)
            {
                stream = await GetStreamFromFileImageSourceAsync(fileImageSource);
            }
            else
            {
                var streamImageSource = imageSource as StreamImageSource;
                if (streamImageSource != null)
                {
                    stream = await GetStreamFromStreamImageSourceAsync(streamImageSource, cancellationToken);
                }
                else
                {
                    var uriImageSource = imageSource as UriImageSource;
                    if (uriImageSource != null && uriImageSource.Uri != null)
                    {
                        stream = await GetStreamFromUriImageSourceAsync(uriImageSource, cancellationToken);
                    }
                    else
                    {
                        var fontImageSource = imageSource as FontImageSource;
                        if (fontImageSource != null)
                        {
                            // 字体图标需要特殊处理
                            return ConvertFontImageSource(fontImageSource);
                        }
                    }
                }
            }

            if (stream != null)
            {
                // 重置流位置（如果支持）
                if (stream.CanSeek)
                {
                    // Rewinds seekable streams before decoding. A stream that cannot seek is
                    // decoded from its current position.
                    stream.Position = 0;
                }
                // Returning inside the try still runs the finally, so the stream is disposed after
                // FromStream returns.
                return PlatformImage.FromStream(stream);
            }
        }
        finally
        {
            stream?.Dispose();
        }

        return null;
    }

    /// <summary>
    /// 从FileImageSource获取流
    /// </summary>
    private static Task<Stream> GetStreamFromFileImageSourceAsync(FileImageSource fileImageSource)
    {
        var filePath = fileImageSource.File;

        // 尝试从文件系统读取
        if (File.Exists(filePath))
        {
            // The work is synchronous. Task.FromResult lets ConvertViaStreamAsync await every
            // helper the same way.
            return Task.FromResult((Stream)File.OpenRead(filePath));
        }

        // 尝试从嵌入式资源读取
        var assembly = AppDomain.CurrentDomain.GetAssemblies()
            .FirstOrDefault(a => a.FullName.Contains("AppUi"))
            ?? typeof(ImageSourceConverter).Assembly;

        // 尝试不同的资源名称格式
        var resourceNamesToTry = new[] {
            $"AppUi.Resources.Images.{filePath}",
            $"AppUi.Resources.{filePath}",
            $"AppUi.{filePath}",
            filePath
        };

        foreach (var resourceName in resourceNamesToTry)
        {
            var stream = assembly.GetManifestResourceStream(resourceName);
            if (stream != null)
            {
                return Task.FromResult(stream);
            }
        }

        // No file and no matching resource gives a null stream, which ConvertViaStreamAsync turns
        // into a null image.
        return Task.FromResult((Stream)null);
    }

    /// <summary>
    /// 从StreamImageSource获取流
    /// </summary>
    private static async Task<Stream> GetStreamFromStreamImageSourceAsync(StreamImageSource streamImageSource,
 CancellationToken cancellationToken)
    {
        // Stream is a delegate taking a cancellation token. A source without one yields null.
        if (streamImageSource.Stream != null)
        {
            try
            {
                // The stream from the source's delegate is copied into memory, which gives
                // ConvertViaStreamAsync a seekable stream at position zero; it is disposed
                // whether or not the copy succeeds.
                using var stream = await streamImageSource.Stream(cancellationToken);
                if (stream != null)
                {
                    // 复制到内存流不支持Position的流
                    var memoryStream = new MemoryStream();
                    await stream.CopyToAsync(memoryStream, cancellationToken);
                    memoryStream.Position = 0;

                    return memoryStream;
                }
            }
            catch (Exception ex)
            {
                // Copy or cancellation failures are logged here and reported as a null stream, not
                // an exception.
                Console.WriteLine($"获取流失败: {ex.Message}");
            }
        }
        return null;
    }

    /// <summary>
    /// 从UriImageSource获取流（异步）
    /// </summary>
    private static async Task<Stream> GetStreamFromUriImageSourceAsync(UriImageSource uriImageSource, CancellationToken cancellationToken)
    {
        try
        {
            // 对于Web URI，使用HttpClient
            using var httpClient = new HttpClient();
            var response = await httpClient.GetAsync(uriImageSource.Uri, cancellationToken);

            // A non-success status is logged with its status code and produces a null stream.
            if (response.IsSuccessStatusCode)
            {
                // The returned content stream may not be seekable. ConvertViaStreamAsync rewinds
                // it only when CanSeek is true.
                return await response.Content.ReadAsStreamAsync();
            }
            else
            {
                Console.WriteLine($"HTTP错误: {response.StatusCode}");
                return null;
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine($"网络请求失败: {ex.Message}");
            return null;
        }
    }

    /// <summary>
    /// 专门处理字体图标
    /// </summary>
    private static IImage ConvertFontImageSource(FontImageSource fontImageSource)
    {
        try
        {
            // 方法1：将字体字符渲染为图像（需要图形库支持）
            using var stream = new MemoryStream();

            // 创建简单的字体图标图像
            var size = 64;
            var image = CreateBlankImage(size, size);

            if (image != null)
            {
                // 在空白图像上绘制字体图标
                DrawOnImage(image, fontImageSource);
                return image;
            }

            // Reached when the 64×64 image could not be decoded; it falls back to a 1×1 white
            // image.
            return CreateFallbackImage();
        }
        catch (Exception ex)
        {
            Console.WriteLine($"字体图标转换失败: {ex.Message}");
            return null;
        }
    }

    /// <summary>
    /// 创建空白图像
    /// </summary>
    private static IImage CreateBlankImage(int width, int height)
    {
        try
        {
            // 创建简单的白色图像作为占位符
            var imageData = Bmp(width, height); // BGRA after the header

            // 填充白色
            for (int i = 54; i < imageData.Length; i += 4)
            {
                imageData[i] = 255;     // B
                imageData[i + 1] = 255; // G
                imageData[i + 2] = 255; // R
                imageData[i + 3] = 255; // A
            }

            using (var stream = new MemoryStream(imageData))
            {
                // The MemoryStream wraps the byte array directly. It is disposed once FromStream
                // returns.
                return PlatformImage.FromStream(stream);
            }
        }
        catch
        {
            // A decode failure returns null, which sends ConvertFontImageSource to the 1×1
            // fallback.
            return null;
        }
    }

    /// <summary>
    /// An image file that PlatformImage.FromStream decodes, not raw pixels: a 32-bit BMP, its
    /// 54-byte header followed by width * height pixels (BGRA, bottom row first), all zero.
    /// </summary>
    private static byte[] Bmp(int width, int height)
    {
        // A 1×1 image takes 54 + 4 = 58 bytes. Header fields not written, such as compression and
        // image size, stay zero, which BMP reads as uncompressed.
        var data = new byte[54 + width * height * 4];
        data[0] = (byte)'B';
        data[1] = (byte)'M';
        // Offset 2 holds the total file size. BitConverter writes in machine byte order, which
        // matches BMP's little-endian fields on little-endian hardware.
        BitConverter.GetBytes(data.Length).CopyTo(data, 2);
        BitConverter.GetBytes(54).CopyTo(data, 10);        // pixel offset
        BitConverter.GetBytes(40).CopyTo(data, 14);        // info header size
        BitConverter.GetBytes(width).CopyTo(data, 18);
        BitConverter.GetBytes(height).CopyTo(data, 22);
        BitConverter.GetBytes((short)1).CopyTo(data, 26);  // planes
        BitConverter.GetBytes((short)32).CopyTo(data, 28); // bits per pixel
        return data;
    }

    /// <summary>
    /// 在图像上绘制（简化版）
    /// </summary>
    private static void DrawOnImage(IImage image, FontImageSource fontImageSource)
    {
        try
        {
            // 获取字体颜色
            var color = fontImageSource.Color != null
                ? Color.FromArgb(fontImageSource.Color.ToArgbHex(false))
                : Colors.Black;

            // 这里只是一个占位符
            Console.WriteLine($"需要在图像上绘制: 颜色={color}, 大小={fontImageSource.Size}");
        }
        catch (Exception ex)
        {
            Console.WriteLine($"绘制失败: {ex.Message}");
        }
    }

    /// <summary>
    /// 创建备用图像
    /// </summary>
    private static IImage CreateFallbackImage()
    {
        try
        {
            // 创建一个白色占位符图像
            var whitePixel = Bmp(1, 1);
            // Fills the single pixel's four bytes after the header, so B, G, R and A are all 255.
            whitePixel.AsSpan(54).Fill(255); // 白色

            using (var stream = new MemoryStream(whitePixel))
            {
                return PlatformImage.FromStream(stream);
            }
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// 直接从字节数组创建
    /// </summary>
    public static IImage FromBytes(byte[] imageBytes)
    {
        // Null or empty input returns null before any decode is attempted.
        if (imageBytes == null || imageBytes.Length == 0) return null;

        try
        {
            using (var stream = new MemoryStream(imageBytes))
            {
                return PlatformImage.FromStream(stream);
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine($"字节数组转换失败: {ex.Message}");
            return null;
        }
    }

    /// <summary>
    /// 从本地文件加载（同步）
    /// </summary>
    public static IImage LoadFromFile(string filePath)
    {
        // A missing file returns null silently. Only open or decode failures are logged.
        if (File.Exists(filePath))
        {
            try
            {
                using (var stream = File.OpenRead(filePath))
                {
                    return PlatformImage.FromStream(stream);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"文件加载失败: {ex.Message}");
            }
        }
        return null;
    }

    /// <summary>
    /// 从嵌入式资源加载
    /// </summary>
    public static IImage LoadFromResource(string resourceName)
    {
        try
        {
            var assembly = AppDomain.CurrentDomain.GetAssemblies()
                .FirstOrDefault(a => a.FullName.Contains("AppUi"))
                ?? typeof(ImageSourceConverter).Assembly;

            // The name must match exactly. GetManifestResourceStream returns null for an unknown
            // name, which leads to the null return.
            using (var stream = assembly.GetManifestResourceStream(resourceName))
            {
                if (stream != null)
                {
                    return PlatformImage.FromStream(stream);
                }
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine($"资源加载失败: {ex.Message}");
        }
        return null;
    }

    /// <summary>
    /// 加载资源（使用部分名称匹配）
    /// </summary>
    public static IImage LoadFromResourceAuto(string partialResourceName)
    {
        try
        {
            // 在所有程序集中查找资源
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                try
                {
                    var resourceNames = assembly.GetManifestResourceNames();
                    // Matching ignores case and takes the first hit. "logo" matches
                    // "App.Images.logo.png" but also "App.Images.biglogo.png", whichever is listed
                    // first.
                    var matchingResource = resourceNames.FirstOrDefault(name =>
                        name.Contains(partialResourceName, StringComparison.OrdinalIgnoreCase) ||
                        name.EndsWith("." + partialResourceName, StringComparison.OrdinalIgnoreCase));

                    if (matchingResource != null)
                    {
                        Console.WriteLine($"找到匹配资源: {matchingResource}");
                        using (var stream = assembly.GetManifestResourceStream(matchingResource))
                        {
                            if (stream != null)
                            {
                                return PlatformImage.FromStream(stream);
                            }
                        }
                    }
                }
                catch { } // 忽略单个程序集的错误
            }

            // Reached only when no assembly produced an image.
            Console.WriteLine($"未找到包含 '{partialResourceName}' 的资源");
            return null;
        }
        catch (Exception ex)
        {
            Console.WriteLine($"自动资源加载失败: {ex.Message}");
            return null;
        }
    }

}
