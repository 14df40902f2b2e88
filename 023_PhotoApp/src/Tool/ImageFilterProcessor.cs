/*
 * Applies one of many colour effects to an image held as bytes. The input is either raw BGR/BGRA
 * pixels whose length is exactly width×height×3 or ×4, or an encoded image that is decoded to BGRA
 * and re-encoded as JPEG afterwards. ApplyFilter works out which kind it has and picks the bytes
 * per pixel. It then runs the chosen effect from a source array into a fresh result array of equal
 * length, and returns that result, or the input unchanged on any failure. Most effects are
 * per-pixel parallel loops, while neighbourhood effects work row by row with width and height; the
 * Ext_1 path maps colours through a palette image that is loaded from a segmented data file and
 * cached in static fields shared by every call.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace PhotoApp.Tool
{

    /// <summary>
    /// Holds no state apart from the Ext_1 palette cache and the segment index, both kept in static
    /// fields. Effects read from source and write to result; watercolour is the one effect that
    /// also edits its own result in place, after its oil-paint pass.
    /// </summary>
    public static class ImageFilterProcessor
    {
        /// <summary>
        /// Name of the palette currently held. It is compared with the requested name so the
        /// segment file is read and decoded only when the name changes. It starts empty; blank
        /// names return before the comparison, so they never reach it.
        /// </summary>
        private static string last_effect_name = string.Empty;
        /// <summary>
        /// Palette decoded for last_effect_name, or null when that name had no segment or the files
        /// were absent. ApplyFilterByName_Ext1 tests this field for null, while the pixel loop
        /// itself reads the parallel uint copy paleteArgb.
        /// </summary>
        private static Color[] last_effect_palete = null;

        /// <summary>
        /// Opaque black as a signed ARGB int, 0xFF000000 or -16777216. Subtracting it from an
        /// opaque pixel's ARGB value strips the alpha byte and leaves the 24-bit colour
        /// 0..16777215. That value is then split into a palette index (value / 16) and an
        /// interpolation weight (value % 16).
        /// </summary>
        private static int crBase = Color.FromArgb(255, 0, 0, 0).ToArgb();
        private const int step = 16;        // 每级色值跨度
        /// <summary>
        /// Divisor that get_effect_color uses to find the last entry of each run of 16 palette
        /// entries (indices 15, 31, 47, ...). ProcessPixelRange makes the same test with stepMask,
        /// since x % 16 equals x &amp; 0x0F for non-negative x.
        /// </summary>
        private const int stepGroup = 16;   // 分组数量
        private const int stepMask = 0x0F;  // 用于取低4位插值权重

        /// <summary>
        /// Apply a filter to the byte array
        /// </summary>
        /// <param name="sourceBytes">Source image data</param>
        /// <param name="width">Image width</param>
        /// <param name="height">Image height</param>
        /// <param name="filterType">Filter type</param>
        /// <param name="filterExtName">extended filter name, only applied when filterType is Ext_1</param>
        /// <param name="parameter">Filter parameter, used to adjust the intensity of the filter</param>
        /// <returns>Processed image data</returns>
        public static byte[] ApplyFilter(byte[] sourceBytes, int width, int height, FilterType filterType, string filterExtName, float parameter = 1.0f)
        {
            // Any exception thrown below, including one from palette loading or from an effect, is
            // logged and ends in the caller's bytes being returned untouched.
            try
            {
                // Null or empty input is handed back as the same reference.
                if (sourceBytes == null || sourceBytes.Length == 0)
                    return sourceBytes;
                // Check if it's compressed format (JPEG, PNG, etc.) - need to convert to raw RGB first
                byte[] rgbBytes = null;
                bool needsRgbConversion = false;
                // Expected pixel count from the caller's dimensions; for compressed input it is
                // replaced after decoding. Example: 640×480 gives 307200 pixels, so raw input must
                // be exactly 921600 bytes (BGR) or 1228800 bytes (BGRA).
                int originalPixelCount = width * height;
                int originalBytesPerPixel = 3; // Default to 3

                // Only these two exact lengths count as raw pixels. Any other length goes through
                // the decoder, including a raw buffer with row padding. A compressed stream that
                // happens to have one of these lengths is treated as raw pixels.
                int expectedRawSize3 = originalPixelCount * 3; // RGB
                int expectedRawSize4 = originalPixelCount * 4; // RGBA

                // If byte array length doesn't match expected raw RGB/RGBA, it's likey compressed format
                if (sourceBytes.Length != expectedRawSize3 && sourceBytes.Length != expectedRawSize4)
                {
                    // Compressed format detected (JPEG, PNG, etc.), need to convert
                    needsRgbConversion = true;
                    // Decoding yields 4 bytes per pixel in B, G, R, A order at the decoded image's
                    // own size. A null result means the bytes could not be decoded, and the input
                    // is returned unchanged.
                    rgbBytes = ConvertCompressedToRgb(sourceBytes, width, height);
                    if (rgbBytes == null)
                        return sourceBytes;
                }
                else
                {
                    // Already in raw RGB or RGBA format
                    rgbBytes = sourceBytes;
                }

                // Determine actual bytes per pixel and pixel count from data
                int actualBytesPerPixel = 0;

                // If this was automatically converted to RGB format, recalculate based on the converted data
                if (needsRgbConversion && rgbBytes != null)
                {
                    // Extract actual dimensions from the converted data
                    actualBytesPerPixel = 4; // ConvertCompressedToRgb always returns RGBA data (4 bytes per pixel)
                    // The pixel count now comes from the decoded buffer, so the effect loops cover
                    // the whole decoded image even when the caller's width and height do not match
                    // it.
                    originalPixelCount = rgbBytes.Length / actualBytesPerPixel;

                    // Ensure dimensions match our calculated values
                    // If they don't match, we might need to recalculate dimensions
                    if (width * height != originalPixelCount)
                    {
                        // Try to deduce the actual width/height from the RGB data
                        // This is a simplified approach - in a real implementation, you might need
                        // to pass actual dimensions from the image loading process
                        try
                        {
                            // The source is decoded a second time only to read its real width and
                            // height, which the neighbourhood effects and the final JPEG encode
                            // need. After this, width × height equals originalPixelCount.
                            using (var ms = new MemoryStream(sourceBytes))
                            {
                                using (var image = System.Drawing.Image.FromStream(ms))
                                {
                                    width = image.Width;
                                    height = image.Height;
                                    originalPixelCount = width * height;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // A decode failure here ends the call with the original bytes, before
                            // any effect runs.
                            Loger.error(ex);
                            // If we can't determine dimensions, return original data
                            return sourceBytes;
                        }
                    }
                }
                else
                {
                    // Original data handling
                    actualBytesPerPixel = rgbBytes.Length / originalPixelCount;
                    // On this path the length is exactly 3 or 4 times the pixel count, so the
                    // division yields 3 or 4; the check guards that invariant.
                    if (actualBytesPerPixel != 3 && actualBytesPerPixel != 4)
                        return sourceBytes; // Unsupported format
                }

                // Create result array for the new processed pixel data
                byte[] resultBytes = new byte[rgbBytes.Length];

                // resultBytes starts zero-filled, so any pixel an effect skips stays zero; edge
                // detection, for example, leaves the outer border. Effects that take width and
                // height index by row and column, and the rest loop over originalPixelCount
                // pixels. Bytes 0..2 of a pixel are read as B, G, R, and byte 3 is carried through
                // when there are four bytes per pixel.
                switch (filterType)
                {
                    case FilterType.None:
                        Buffer.BlockCopy(rgbBytes, 0, resultBytes, 0, rgbBytes.Length);
                        break;

                    case FilterType.Grayscale:
                        ApplyGrayscaleFilter(rgbBytes, resultBytes, originalPixelCount, actualBytesPerPixel);
                        break;

                    case FilterType.Sepia:
                        ApplySepiaFilter(rgbBytes, resultBytes, originalPixelCount, actualBytesPerPixel);
                        break;

                    case FilterType.Negative:
                        ApplyNegativeFilter(rgbBytes, resultBytes, originalPixelCount, actualBytesPerPixel);
                        break;

                    case FilterType.Brightness:
                        ApplyBrightnessFilter(rgbBytes, resultBytes, originalPixelCount, actualBytesPerPixel, parameter);
                        break;

                    case FilterType.EdgeDetection:
                        // Neighbourhood effects such as this one receive width and height because
                        // they read other pixels. A width or height smaller than 3 leaves the
                        // whole edge-detection result at zero.
                        ApplyEdgeDetectionFilter(rgbBytes, resultBytes, width, height, actualBytesPerPixel);
                        break;
                    // Effects requiring additional parameters can be added here
                    case FilterType.BlackWhite:
                        ApplyBlackWhiteEffect(rgbBytes, resultBytes, originalPixelCount, actualBytesPerPixel);
                        break;

                    case FilterType.WarmTone:
                        ApplyWarmToneEffect(rgbBytes, resultBytes, originalPixelCount, actualBytesPerPixel);
                        break;

                    case FilterType.CoolTone:
                        ApplyCoolToneEffect(rgbBytes, resultBytes, originalPixelCount, actualBytesPerPixel);
                        break;

                    case FilterType.Film:
                        ApplyFilmEffect(rgbBytes, resultBytes, originalPixelCount, actualBytesPerPixel);
                        break;

                    case FilterType.Lomo:
                        ApplyLomoEffect(rgbBytes, resultBytes, width, height, actualBytesPerPixel);
                        break;

                    case FilterType.Vintage:
                        ApplyVintageEffect(rgbBytes, resultBytes, width, height, actualBytesPerPixel);
                        break;

                    case FilterType.Glitch:
                        ApplyGlitchEffect(rgbBytes, resultBytes, width, height, actualBytesPerPixel);
                        break;

                    case FilterType.Thermal:
                        ApplyThermalEffect(rgbBytes, resultBytes, originalPixelCount, actualBytesPerPixel);
                        break;

                    case FilterType.Watercolor:
                        ApplyWatercolorEffect(rgbBytes, resultBytes, width, height, actualBytesPerPixel);
                        break;

                    case FilterType.OilPaint:
                        ApplyOilPaintEffect(rgbBytes, resultBytes, width, height, actualBytesPerPixel);
                        break;

                    case FilterType.Sketch:
                        ApplySketchEffect(rgbBytes, resultBytes, width, height, actualBytesPerPixel);
                        break;

                    case FilterType.Spring:
                        ApplySpringEffect(rgbBytes, resultBytes, originalPixelCount, actualBytesPerPixel);
                        break;

                    case FilterType.Summer:
                        ApplySummerEffect(rgbBytes, resultBytes, originalPixelCount, actualBytesPerPixel);
                        break;

                    case FilterType.Autumn:
                        ApplyAutumnEffect(rgbBytes, resultBytes, originalPixelCount, actualBytesPerPixel);
                        break;

                    case FilterType.Winter:
                        ApplyWinterEffect(rgbBytes, resultBytes, originalPixelCount, actualBytesPerPixel);
                        break;

                    case FilterType.Sunset:
                        ApplySunsetEffect(rgbBytes, resultBytes, width, height, actualBytesPerPixel);
                        break;

                    case FilterType.CrossProcessing:
                        ApplyCrossProcessingEffect(rgbBytes, resultBytes, originalPixelCount, actualBytesPerPixel);
                        break;

                    case FilterType.Valencia:
                        ApplyValenciaEffect(rgbBytes, resultBytes, originalPixelCount, actualBytesPerPixel);
                        break;

                    case FilterType.Nashville:
                        ApplyNashvilleEffect(rgbBytes, resultBytes, originalPixelCount, actualBytesPerPixel);
                        break;

                    case FilterType.VSCO:
                        ApplyVSCOEffect(rgbBytes, resultBytes, originalPixelCount, actualBytesPerPixel);
                        break;

                    case FilterType.Minimalist:
                        ApplyMinimalistEffect(rgbBytes, resultBytes, originalPixelCount, actualBytesPerPixel);
                        break;

                    case FilterType.Architecture:
                        ApplyArchitectureEffect(rgbBytes, resultBytes, originalPixelCount, actualBytesPerPixel);
                        break;

                    case FilterType.Matte:
                        ApplyMatteEffect(rgbBytes, resultBytes, originalPixelCount, actualBytesPerPixel);
                        break;
                    case FilterType.SoftFocus:
                        ApplySoftFocusEffect(rgbBytes, resultBytes, width, height, actualBytesPerPixel);
                        break;
                    case FilterType.Ext_1:
                        // filterExtName is used only here. Other filter types ignore it, and a
                        // blank or unknown name passes the pixels through unchanged.
                        ApplyFilterByName_Ext1(filterExtName, rgbBytes, resultBytes, originalPixelCount, actualBytesPerPixel);
                        break;
                    default:
                        Buffer.BlockCopy(rgbBytes, 0, resultBytes, 0, rgbBytes.Length);
                        break;
                }

                // If originally compressed format, convert back to compressed format
                if (needsRgbConversion)
                {
                    // Compressed input is re-encoded as JPEG at the decoded size, whatever format
                    // it arrived in. If encoding fails, the raw BGRA result is returned instead.
                    return ConvertRgbToCompressed(resultBytes, width, height);
                }
                else
                {
                    // Raw input returns a new array with the same length and layout as the input.
                    return resultBytes;
                }
            }
            catch (Exception ex)
            {
                // The caller's array is returned rather than a partial result, so a failed effect
                // never exposes half-processed pixels.
                Loger.error(ex);
                return sourceBytes;
            }
        }

        /// <summary>
        /// Apply filter highly optimized version
        /// </summary>
        /// <param name="source">Source pixel data</param>
        /// <param name="result">Result pixel data</param>
        /// <param name="pixelCount">Pixel count</param>
        /// <param name="bytesPerPixel">Bytes per pixel</param>
        private static void ApplyFilterByName_Ext1(string filterName, byte[] source, byte[] result, int pixelCount, int bytesPerPixel)
        {
            // A null, empty or whitespace name copies the pixels straight through and leaves the
            // cached palette and name as they were.
            if (string.IsNullOrWhiteSpace(filterName)) { Buffer.BlockCopy(source, 0, result, 0, source.Length); return; }
            // The palette is reloaded only when the name differs from the cached one; repeated
            // calls with the same name reuse last_effect_palete and paleteArgb. A name that loaded
            // as null is remembered too, so later calls with it pass pixels through without
            // touching the files. If loading throws, last_effect_name is not updated, so the next
            // call retries the load.
            if (filterName != last_effect_name)
            {
                last_effect_palete = get_effect_dict_byname_ext1(filterName);
                last_effect_name = filterName;
            }
            // If the name has no segment, or the cache files are missing, the load returns null.
            // The source pixels are then copied through unchanged.
            if (last_effect_palete == null) { Buffer.BlockCopy(source, 0, result, 0, source.Length); return; }

            // 根据 CPU 核心数动态分块，减少线程竞争
            int partitions = Environment.ProcessorCount * 4;
            // Ranges are contiguous half-open pixel spans of pixelCount / (cores × 4) + 1 pixels;
            // the +1 keeps the range size at least 1. Example: 8 cores and 1,000,000 pixels give
            // 32 ranges of 31251 pixels, the last one 31219.
            var rangePartitioner = Partitioner.Create(0, pixelCount, pixelCount / partitions + 1);

            // Each range writes only its own pixels of result, so ranges can run concurrently
            // without overlapping writes. All ranges read the shared static paleteArgb.
            Parallel.ForEach(rangePartitioner, range =>
            {
                // paleteArgb is the uint copy that get_effect_dict_byname_ext1 fills during the
                // same load that produced last_effect_palete, so both describe the same palette.
                ProcessPixelRange(source, result, paleteArgb, range.Item1, range.Item2, bytesPerPixel);
            });

        }


        /// <summary>
        /// 优化方法：区间范围内色差计算高效处理逻辑
        /// </summary>
        /// <param name="source"></param>
        /// <param name="result"></param>
        /// <param name="paleteArgb"></param>
        /// <param name="startIndex"></param>
        /// <param name="endIndex"></param>
        /// <param name="bytesPerPixel"></param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static unsafe void ProcessPixelRange(
            byte[] source, byte[] result,
            uint[] paleteArgb,
            int startIndex, int endIndex,
            int bytesPerPixel)
        {
            // len bounds the palette index: colours whose value / 16 reaches len are copied
            // unchanged. A palette of 1,048,576 entries (for instance a 1024×1024 image) therefore
            // covers every 24-bit colour, and a smaller one covers only the lower packed values.
            int len = paleteArgb.Length;
            fixed (byte* pSource = source)
            fixed (byte* pResult = result)
            fixed (uint* pPalete = paleteArgb)
            {
                for (int i = startIndex; i < endIndex; i++)
                {
                    int idx = i * bytesPerPixel;
                    byte* sPtr = pSource + idx;
                    // Source and result share one pixel layout, so the same byte offset addresses
                    // the pixel in both arrays.
                    byte* rPtr = pResult + idx;

                    // Convert BGR -> ARGB
                    uint argb = (uint)(sPtr[0] | (sPtr[1] << 8) | (sPtr[2] << 16) | (0xFF << 24));

                    // argb always carries alpha 0xFF, so diff is exactly the 24-bit colour and
                    // never negative; only the upper bound on idx1 can fail. Example: bytes B=35,
                    // G=2, R=1 give 0x010223 = 66083, so idx1 = 4130 and mod = 3.
                    int diff = (int)argb - crBase; // argb等效color已经减去基数crBase导致低位多一次计算
                    int idx1 = diff >> 4;          // diff / 16
                    int mod = diff & stepMask;     // diff % 16

                    if (idx1 >= 0 && idx1 < len)
                    {
                        uint color;
                        // A weight of 0 means the colour falls exactly on a palette entry, which
                        // is used as it is, even when that entry ends a group of 16.
                        if (mod == 0)
                        {
                            color = pPalete[idx1];
                        }
                        else
                        {
                            uint col0 = pPalete[idx1];
                            uint col1;
                            // True for entries 15, 31, 47, .... These last entries of a group of
                            // 16 interpolate back toward the previous entry; all other entries
                            // interpolate forward toward the next one.
                            bool isModGroup = ((idx1 + 1) & stepMask) == 0;
                            // Every group-ending entry has a predecessor, so idx1 > 0 holds
                            // whenever isModGroup does. The fallback to col0 is reached only at
                            // the last palette entry, when that entry does not end a group.
                            if (isModGroup && idx1 > 0)
                            {
                                col1 = pPalete[idx1 - 1];
                            }
                            else if (!isModGroup && idx1 + 1 < len)
                            {
                                col1 = pPalete[idx1 + 1];
                            }
                            else
                            {
                                col1 = col0;
                            }

                            // unpack ARGB to components
                            int a0 = (int)((col0 >> 16) & 0xFF);
                            // Channels are read from bits 16–23, 8–15 and 0–7 of the palette value
                            // and written back to the same bit positions at the end. Each output
                            // byte therefore comes from the same-position byte of the palette
                            // entry, and the palette's alpha is dropped.
                            int g0 = (int)((col0 >> 8) & 0xFF);
                            int b0 = (int)(col0 & 0xFF);

                            int a1 = (int)((col1 >> 16) & 0xFF);
                            int g1 = (int)((col1 >> 8) & 0xFF);
                            int b1 = (int)(col1 & 0xFF);

                            int gInt, rInt, bInt;
                            if (isModGroup)
                            {
                                int da = a0 - a1;
                                int dg = g0 - g1;
                                int db = b0 - b1;

                                // Backward case: start from the previous entry and move mod/16 of
                                // the way toward the current one, rounding to nearest through the
                                // +8 before the shift. Example: previous 132, current 100, mod 3:
                                // 132 + ((-32×3 + 8) >> 4) = 132 + (-88 >> 4) = 132 − 6 = 126.
                                gInt = a1 + ((da * mod + 8) >> 4);
                                rInt = g1 + ((dg * mod + 8) >> 4);
                                bInt = b1 + ((db * mod + 8) >> 4);
                            }
                            else
                            {
                                int da = a1 - a0;
                                int dg = g1 - g0;
                                int db = b1 - b0;

                                // Forward case: start at the current entry and move mod/16 of the
                                // way toward the next. Example: current 100, next 132, mod 3: 100
                                // + ((32×3 + 8) >> 4) = 100 + (104 >> 4) = 106.
                                gInt = a0 + ((da * mod + 8) >> 4);
                                rInt = g0 + ((dg * mod + 8) >> 4);
                                bInt = b0 + ((db * mod + 8) >> 4);
                            }

                            // Saturate between [0,255]
                            gInt = gInt > 255 ? 255 : (gInt < 0 ? 0 : gInt);
                            rInt = rInt > 255 ? 255 : (rInt < 0 ? 0 : rInt);
                            bInt = bInt > 255 ? 255 : (bInt < 0 ? 0 : bInt);
                            // Packed with alpha 0xFF; only the low three bytes are written out
                            // below.
                            color = (uint)(unchecked((int)0xFF000000) | (gInt << 16) | (rInt << 8) | bInt);
                        }
                        // write as BGR
                        rPtr[0] = (byte)(color & 0xFF);
                        rPtr[1] = (byte)((color >> 8) & 0xFF);
                        rPtr[2] = (byte)((color >> 16) & 0xFF);
                        // In BGRA buffers the pixel keeps its own alpha, so the palette never
                        // changes transparency.
                        if (bytesPerPixel == 4)
                            rPtr[3] = sPtr[3];
                    }
                    else
                    {
                        // Colours beyond the end of the palette are copied unchanged.
                        rPtr[0] = sPtr[0];
                        rPtr[1] = sPtr[1];
                        rPtr[2] = sPtr[2];
                        if (bytesPerPixel == 4)
                            rPtr[3] = sPtr[3];
                    }
                }
            }
        }

        /// <summary>
        /// Apply grayscale filter highly optimized version
        /// </summary>
        /// <param name="source">Source pixel data</param>
        /// <param name="result">Result pixel data</param>
        /// <param name="pixelCount">Pixel count</param>
        /// <param name="bytesPerPixel">Bytes per pixel</param>
        private static void ApplyGrayscaleFilter(byte[] source, byte[] result, int pixelCount, int bytesPerPixel)
        {
            // Use parallel processing to improve performance
            Parallel.For(0, pixelCount, (i) =>
            {
                // Each pixel reads and writes only its own bytes, so iterations are independent.
                // The Rec. 601 weights sum to 1, so gray stays within 0..255 and the cast
                // truncates. Example: R=200, G=100, B=50 gives 59.8 + 58.7 + 5.7 = 124.2, written
                // as 124 to all three channels.
                int pixelOffset = i * bytesPerPixel;

                // BGR order
                byte r = source[pixelOffset + 2];
                byte g = source[pixelOffset + 1];
                byte b = source[pixelOffset + 0];

                // Standard grayscale formula
                byte gray = (byte)(r * 0.299f + g * 0.587f + b * 0.114f);

                // Set pixel values to grayscale (BGR order)
                result[pixelOffset + 0] = gray; // B
                result[pixelOffset + 1] = gray; // G
                result[pixelOffset + 2] = gray; // R

                // ApplySketchEffect relies on this copy so that its grey buffer keeps the original
                // alpha.
                if (bytesPerPixel == 4)
                    result[pixelOffset + 3] = source[pixelOffset + 3]; // Alpha
            });
        }

        /// <summary>
        /// Apply sepia filter highly optimized version
        /// </summary>
        private static void ApplySepiaFilter(byte[] source, byte[] result, int pixelCount, int bytesPerPixel)
        {
            Parallel.For(0, pixelCount, (i) =>
            {
                // Mind the local names: b holds byte 2 and r holds byte 0, and tb is written back
                // to byte 2. The 0.393/0.769/0.189 row therefore builds byte 2 from byte 2, byte 1
                // and byte 0 in that order.
                int pixelOffset = i * bytesPerPixel;

                byte b = source[pixelOffset + 2];
                byte g = source[pixelOffset + 1];
                byte r = source[pixelOffset + 0];

                // Sepia conversion matrix (BGR order)
                int tb = (int)(b * 0.393f + g * 0.769f + r * 0.189f);
                int tg = (int)(b * 0.349f + g * 0.686f + r * 0.168f);
                int tr = (int)(b * 0.272f + g * 0.534f + r * 0.131f);

                // The first two rows sum to more than 1, so bright pixels saturate. White gives
                // 344, 306 and 238, written as byte 2 = 255, byte 1 = 255 and byte 0 = 238. Only
                // the upper bound needs clamping because all weights are positive.
                result[pixelOffset + 0] = (byte)Math.Min(255, tr); // B (sepia blue component)
                result[pixelOffset + 1] = (byte)Math.Min(255, tg); // G (sepia green component)
                result[pixelOffset + 2] = (byte)Math.Min(255, tb); // R (sepia red component)

                if (bytesPerPixel == 4)
                    result[pixelOffset + 3] = source[pixelOffset + 3]; // Alpha
            });
        }

        /// <summary>
        /// Apply negative filter highly optimized version
        /// </summary>
        private static void ApplyNegativeFilter(byte[] source, byte[] result, int pixelCount, int bytesPerPixel)
        {
            Parallel.For(0, pixelCount, (i) =>
            {
                // Inversion is its own inverse: 200 becomes 55, and 55 becomes 200 again. Alpha is
                // not inverted.
                int pixelOffset = i * bytesPerPixel;

                // Negative is 255 minus original value
                result[pixelOffset + 0] = (byte)(255 - source[pixelOffset + 0]); // B
                result[pixelOffset + 1] = (byte)(255 - source[pixelOffset + 1]); // G
                result[pixelOffset + 2] = (byte)(255 - source[pixelOffset + 2]); // R

                if (bytesPerPixel == 4)
                    result[pixelOffset + 3] = source[pixelOffset + 3]; // Alpha
            });
        }

        /// <summary>
        /// Apply brightness filter highly optimized version
        /// </summary>
        private static void ApplyBrightnessFilter(byte[] source, byte[] result, int pixelCount, int bytesPerPixel, float brightness)
        {
            // Convert brightness to integer adjustment value, avoid floating point operations in loop
            int brightnessInt = (int)(brightness * 50);

            // brightnessInt is the parameter × 50, truncated toward zero. The default 1.0 adds 50
            // and 0.5 adds 25; negative values darken, and any magnitude below 0.02 adds nothing.
            Parallel.For(0, pixelCount, (i) =>
            {
                int pixelOffset = i * bytesPerPixel;

                // Adjust BGR components directly, avoiding functions call
                for (int j = 0; j < 3; j++)
                {
                    // The sum is computed as an int before clamping, so 230 + 50 = 280 saturates
                    // to 255 instead of wrapping, and 20 − 50 becomes 0.
                    int value = source[pixelOffset + j] + brightnessInt;
                    result[pixelOffset + j] = (byte)Math.Max(0, Math.Min(255, value));
                }

                if (bytesPerPixel == 4)
                    result[pixelOffset + 3] = source[pixelOffset + 3]; // Alpha
            });
        }

        /// <summary>
        /// Apply contrast filter highly optimized version
        /// </summary>
        private static void ApplyContrastFilter(byte[] source, byte[] result, int pixelCount, int bytesPerPixel, float contrast)
        {
            // Precompute contrast adjustment factor
            float factor = (259.0f * (contrast + 255.0f)) / (255.0f * (259.0f - contrast));

            // The factor is computed once outside the loop. It is 1 when contrast is 0, grows as
            // contrast rises and drops below 1 for negative values; contrast 128 gives about 2.97.
            Parallel.For(0, pixelCount, (i) =>
            {
                int pixelOffset = i * bytesPerPixel;

                for (int j = 0; j < 3; j++)
                {
                    // Each channel is stretched about mid-grey 128. With factor 2.97, 100 becomes
                    // 2.97 × (−28) + 128 ≈ 44.8, stored as 44; values are truncated to int and
                    // then clamped to 0..255.
                    float newValue = factor * (source[pixelOffset + j] - 128) + 128;
                    result[pixelOffset + j] = (byte)Math.Max(0, Math.Min(255, (int)newValue));
                }

                if (bytesPerPixel == 4)
                    result[pixelOffset + 3] = source[pixelOffset + 3]; // Alpha
            });
        }

        /// <summary>
        /// Apply Gaussian blur filter highly optimized version
        /// </summary>
        private static void ApplyGaussianBlurFilter(byte[] source, byte[] result, int width, int height, int bytesPerPixel)
        {
            // Simple 3x3 Gaussian kernel
            float[,] kernel = new float[,]
            {
                { 0.0625f, 0.125f, 0.0625f },
                { 0.125f,  0.25f,  0.125f },
                { 0.0625f, 0.125f, 0.0625f }
            };

            // The kernel weights sum to 1 (four corners at 0.0625, four edges at 0.125, centre at
            // 0.25), so a flat area keeps its value and the result stays within 0..255.
            int kerneSize = 3;
            int kernelOffset = kerneSize / 2;

            // Rows run in parallel. Each row writes only its own part of result and reads
            // neighbours from source, which is never written.
            Parallel.For(0, height, (y) =>
            {
                for (int x = 0; x < width; x++)
                {
                    // A fresh accumulator for the three channels is allocated for every pixel.
                    float[] sums = new float[3]; // BGR three components

                    for (int ky = -kernelOffset; ky <= kernelOffset; ky++)
                    {
                        for (int kx = -kernelOffset; kx <= kernelOffset; kx++)
                        {
                            // Neighbour coordinates are clamped to the image, so border pixels
                            // reuse the nearest edge pixel instead of reading outside the buffer;
                            // a 1×1 image reproduces itself.
                            int nx = Math.Max(0, Math.Min(width - 1, x + kx));
                            int ny = Math.Max(0, Math.Min(height - 1, y + ky));

                            int sourceOffset = (ny * width + nx) * bytesPerPixel;

                            float weight = kernel[ky + kernelOffset, kx + kernelOffset];

                            sums[0] += source[sourceOffset] * weight;     // B
                            sums[1] += source[sourceOffset + 1] * weight; // G
                            sums[2] += source[sourceOffset + 2] * weight; // R
                        }
                    }

                    int resultOffset = (y * width + x) * bytesPerPixel;
                    result[resultOffset] = (byte)Math.Min(255, Math.Max(0, sums[0]));     // B
                    result[resultOffset + 1] = (byte)Math.Min(255, Math.Max(0, sums[1])); // G
                    result[resultOffset + 2] = (byte)Math.Min(255, Math.Max(0, sums[2])); // R

                    // Alpha is taken from the centre pixel and is not blurred.
                    if (bytesPerPixel == 4)
                        result[resultOffset + 3] = source[resultOffset + 3]; // Alpha
                }
            });
        }
        #region 
        /// <summary>
        /// 普通色调
        /// </summary>
        private static unsafe void ApplyNormalEffect(byte[] source, byte[] result, int pixelCount, int bytesPerPixel)
        {
            // Each iteration pins both arrays for its single pixel. The sRGB decode, the 1.02
            // scale with −0.01 offset, the clamp and the re-encode leave every byte in its own
            // position: newB comes from byte 0 and goes back to byte 0. For example, 128 comes out
            // near 126, so mid-tones drop slightly.
            Parallel.For(0, pixelCount, i =>
            {
                fixed (byte* src = source)
                fixed (byte* dst = result)
                {
                    int idx = i * bytesPerPixel;
                    byte* s = src + idx;
                    byte* d = dst + idx;

                    // 将sRGB颜色转换为线性空间
                    float rLinear = SRGBToLinear(s[0] / 255.0f);
                    float gLinear = SRGBToLinear(s[1] / 255.0f);
                    float bLinear = SRGBToLinear(s[2] / 255.0f);

                    // 应用色调映射（类似于Reinhard色调映射）
                    // 这会让图像稍微变亮一些
                    float newR = bLinear * 1.02f - 0.01f;
                    float newG = gLinear * 1.02f - 0.01f;
                    float newB = rLinear * 1.02f - 0.01f;

                    // 钳制到0-1范围
                    newR = LinearToSRGB(Math.Min(1.0f, Math.Max(0.0f, newR)));
                    newG = LinearToSRGB(Math.Min(1.0f, Math.Max(0.0f, newG)));
                    newB = LinearToSRGB(Math.Min(1.0f, Math.Max(0.0f, newB)));

                    d[0] = (byte)(newB * 255.0f);
                    d[1] = (byte)(newG * 255.0f);
                    d[2] = (byte)(newR * 255.0f);

                    if (bytesPerPixel == 4)
                        d[3] = s[3]; // Alpha
                }
            });
        }

        /// <summary>
        /// 黑白效果 - 高对比度的黑白图像
        /// </summary>
        private static unsafe void ApplyBlackWhiteEffect(byte[] source, byte[] result, int pixelCount, int bytesPerPixel)
        {
            // Rec. 709 weights with byte 0 as blue; they sum to 1, so gray lies in 0..255 before
            // the contrast step.
            Parallel.For(0, pixelCount, i =>
            {
                fixed (byte* src = source)
                fixed (byte* dst = result)
                {
                    int idx = i * bytesPerPixel;
                    byte* s = src + idx;
                    byte* d = dst + idx;

                    // 使用加权灰度公式
                    float gray = s[0] * 0.0722f + s[1] * 0.7152f + s[2] * 0.2126f;

                    // 增加对比度
                    gray = ((gray / 255.0f - 0.5f) * 1.3f + 0.5f) * 255.0f;

                    // The 1.3 contrast about mid-grey sends grey below about 29 to 0 and above
                    // about 226 to 255. For example, 200 becomes 221 and 50 becomes 26.
                    byte v = (byte)Math.Min(255, Math.Max(0, gray));
                    d[0] = v;
                    d[1] = v;
                    d[2] = v;

                    if (bytesPerPixel == 4)
                        d[3] = s[3]; // Alpha
                }
            });
        }

        /// <summary>
        /// 温暖色调 - 偏暖的颜色效果
        /// </summary>
        private static unsafe void ApplyWarmToneEffect(byte[] source, byte[] result, int pixelCount, int bytesPerPixel)
        {
            // Temperature 0.6 shifts red by +0.18, green by +0.03 and blue by −0.12 on a 0..1
            // scale, about +46, +8 and −31 in byte terms. Example: a red byte of 100 becomes 145,
            // and blue bytes up to 31 become 0.
            float temperature = 0.6f; // 偏暖程度

            Parallel.For(0, pixelCount, i =>
            {
                fixed (byte* src = source)
                fixed (byte* dst = result)
                {
                    int idx = i * bytesPerPixel;
                    byte* s = src + idx;
                    byte* d = dst + idx;

                    // 将颜色值规范化到0-1范围
                    float b = s[0] / 255.0f;
                    float g = s[1] / 255.0f;
                    float r = s[2] / 255.0f;

                    // 调整颜色平衡 - 增加红色和黄色，减少蓝色
                    r += temperature * 0.3f;
                    g += temperature * 0.05f;
                    b -= temperature * 0.2f;

                    // 确保值在允许范围内
                    d[0] = (byte)Math.Min(255, Math.Max(0, b * 255));
                    d[1] = (byte)Math.Min(255, Math.Max(0, g * 255));
                    d[2] = (byte)Math.Min(255, Math.Max(0, r * 255));

                    if (bytesPerPixel == 4)
                        d[3] = s[3]; // Alpha
                }
            });
        }

        /// <summary>
        /// 冷色调 - 偏冷的颜色效果
        /// </summary>
        private static unsafe void ApplyCoolToneEffect(byte[] source, byte[] result, int pixelCount, int bytesPerPixel)
        {
            // With temperature −0.6, red drops by 0.18 while green and blue rise by 0.03 and 0.12;
            // green subtracts a negative term, so it rises by the same 0.03 as in the warm tone.
            float temperature = -0.6f; // 偏冷程度

            Parallel.For(0, pixelCount, i =>
            {
                fixed (byte* src = source)
                fixed (byte* dst = result)
                {
                    int idx = i * bytesPerPixel;
                    byte* s = src + idx;
                    byte* d = dst + idx;

                    // 将颜色值规范化到0-1范围
                    float b = s[0] / 255.0f;
                    float g = s[1] / 255.0f;
                    float r = s[2] / 255.0f;

                    // 调整颜色平衡 - 增加蓝色和青色，减少红色
                    r += temperature * 0.3f;
                    g -= temperature * 0.05f;
                    b -= temperature * 0.2f;

                    // 确保值在允许范围内
                    d[0] = (byte)Math.Min(255, Math.Max(0, b * 255));
                    d[1] = (byte)Math.Min(255, Math.Max(0, g * 255));
                    d[2] = (byte)Math.Min(255, Math.Max(0, r * 255));

                    if (bytesPerPixel == 4)
                        d[3] = s[3]; // Alpha
                }
            });
        }

        /// <summary>
        /// HDR效果 - 高动态范围增强
        /// </summary>
        private static unsafe void ApplyHDREffect(byte[] source, byte[] result, int pixelCount, int bytesPerPixel)
        {
            Parallel.For(0, pixelCount, i =>
            {
                fixed (byte* src = source)
                fixed (byte* dst = result)
                {
                    int idx = i * bytesPerPixel;
                    byte* s = src + idx;
                    byte* d = dst + idx;

                    // 将颜色值规范化到0-1范围
                    float rLinear = SRGBToLinear(s[0] / 255.0f);
                    // The local names differ from the positions: rLinear holds byte 0 and bLinear
                    // holds byte 2. Each is written back to the byte it came from, so the 0.2126
                    // weight applies to byte 2.
                    float gLinear = SRGBToLinear(s[1] / 255.0f);
                    float bLinear = SRGBToLinear(s[2] / 255.0f);

                    // 计算亮度
                    float luminance = 0.2126f * bLinear + 0.7152f * gLinear + 0.0722f * rLinear;

                    // 应用简化的色调映射（类似于ACES电影色调映射）
                    float newLuminance = luminance;
                    // Luminance below 0.5 is scaled by 1.5. From 0.5 up, the excess over 0.5 is
                    // scaled by 0.7, so 1.0 maps to 0.85.
                    if (luminance < 0.5f)
                    {
                        newLuminance = luminance * 1.5f;
                    }
                    else
                    {
                        newLuminance = 0.5f + (luminance - 0.5f) * 0.7f;
                    }

                    // 根据调整后的亮度缩放颜色
                    float ratio = luminance > 0 ? newLuminance / luminance : 1.0f;
                    // Scaling all channels by the luminance ratio keeps their proportions. A black
                    // pixel keeps ratio 1 instead of dividing by zero.
                    bLinear *= ratio;
                    gLinear *= ratio;
                    rLinear *= ratio;

                    // 应用局部对比度增强
                    float contrastAmount = 0.3f;
                    // Each channel is then pushed 30% further from 0.5 before clamping; for
                    // example, 0.8 becomes 0.89 and 0.2 becomes 0.11.
                    bLinear += (bLinear - 0.5f) * contrastAmount;
                    gLinear += (gLinear - 0.5f) * contrastAmount;
                    rLinear += (rLinear - 0.5f) * contrastAmount;

                    // 确保值在0-1范围内，然后转换回sRGB
                    bLinear = LinearToSRGB(Math.Min(1.0f, Math.Max(0.0f, bLinear)));
                    gLinear = LinearToSRGB(Math.Min(1.0f, Math.Max(0.0f, gLinear)));
                    rLinear = LinearToSRGB(Math.Min(1.0f, Math.Max(0.0f, rLinear)));

                    // 转换回0-255范围
                    d[0] = (byte)(rLinear * 255.0f);
                    d[1] = (byte)(gLinear * 255.0f);
                    d[2] = (byte)(bLinear * 255.0f);

                    if (bytesPerPixel == 4)
                        d[3] = s[3]; // Alpha
                }
            });
        }

        /// <summary>
        /// 胶片效果 - 模拟胶片风格
        /// </summary>
        private static unsafe void ApplyFilmEffect(byte[] source, byte[] result, int pixelCount, int bytesPerPixel)
        {
            Parallel.For(0, pixelCount, i =>
            {
                fixed (byte* src = source)
                fixed (byte* dst = result)
                {
                    int idx = i * bytesPerPixel;
                    byte* s = src + idx;
                    byte* d = dst + idx;

                    // 将颜色值规范化到0-1范围
                    float rLinear = SRGBToLinear(s[0] / 255.0f);
                    // Same name-to-position mapping as elsewhere here: rLinear is byte 0 and
                    // bLinear is byte 2. newR is written to byte 2 and newB to byte 0.
                    float gLinear = SRGBToLinear(s[1] / 255.0f);
                    float bLinear = SRGBToLinear(s[2] / 255.0f);

                    // 应用胶片曲线（S型曲线）
                    bLinear = (bLinear - 0.5f) * 0.8f + 0.5f;
                    // Contrast is cut to 80% about 0.5 in linear light, which lifts black to 0.1
                    // and limits white to 0.9 before the channel mix.
                    gLinear = (gLinear - 0.5f) * 0.8f + 0.5f;
                    rLinear = (rLinear - 0.5f) * 0.8f + 0.5f;

                    // 添加颜色偏移（胶片通常有特定的色彩倾向）
                    float newR = bLinear * 1.1f + gLinear * 0.05f + rLinear * 0.0f + 0.02f;
                    // Each output channel mostly keeps its own input, with small crossovers and
                    // offsets. The newR row reaches 1.15 in total, so bright pixels can exceed 1
                    // and are clamped below.
                    float newG = bLinear * 0.05f + gLinear * 1.05f + rLinear * 0.05f + 0.01f;
                    float newB = bLinear * 0.0f + gLinear * 0.05f + rLinear * 0.95f - 0.02f;

                    // 添加轻微的噪声（模拟胶片颗粒）
                    Random rand = new Random(i);
                    // Random is seeded with the pixel index, so the grain is the same at each
                    // position on every run and does not depend on thread scheduling. The noise
                    // lies in −0.01..0.0098 and is added equally to all three channels.
                    float noise = (rand.Next(100) - 50) / 5000.0f;
                    newR += noise;
                    newG += noise;
                    newB += noise;

                    // 确保值在0-1范围内，然后转换回sRGB
                    newR = LinearToSRGB(Math.Min(1.0f, Math.Max(0.0f, newR)));
                    newG = LinearToSRGB(Math.Min(1.0f, Math.Max(0.0f, newG)));
                    newB = LinearToSRGB(Math.Min(1.0f, Math.Max(0.0f, newB)));

                    // 转换回0-255范围
                    d[0] = (byte)(newB * 255.0f);
                    d[1] = (byte)(newG * 255.0f);
                    d[2] = (byte)(newR * 255.0f);

                    if (bytesPerPixel == 4)
                        d[3] = s[3]; // Alpha
                }
            });
        }

        /// <summary>
        /// LOMO效果 - 高饱和度、暗角效果
        /// </summary>
        private static unsafe void ApplyLomoEffect(byte[] source, byte[] result, int width, int height, int bytesPerPixel)
        {
            Parallel.For(0, height, y =>
            {
                fixed (byte* src = source)
                fixed (byte* dst = result)
                {
                    for (int x = 0; x < width; x++)
                    {
                        int idx = (y * width + x) * bytesPerPixel;
                        byte* s = src + idx;
                        byte* d = dst + idx;

                        // 将颜色值规范化到0-1范围
                        float b = s[0] / 255.0f;
                        // Bytes 0, 1 and 2 are read as blue, green and red in 0..1.
                        float g = s[1] / 255.0f;
                        float r = s[2] / 255.0f;

                        // 增加饱和度
                        float gray = 0.299f * r + 0.587f * g + 0.114f * b;
                        // Each channel moves 1.8 times its distance from the Rec. 601 grey, so
                        // values can leave 0..1 here; they are clamped only at the end.
                        r = gray + 1.8f * (r - gray);
                        g = gray + 1.8f * (g - gray);
                        b = gray + 1.8f * (b - gray);

                        // 增加对比度
                        r = (r - 0.5f) * 1.5f + 0.5f;
                        // Contrast ×1.5 about 0.5: 0.2 becomes 0.05 and 0.8 becomes 0.95.
                        g = (g - 0.5f) * 1.5f + 0.5f;
                        b = (b - 0.5f) * 1.5f + 0.5f;

                        // 添加暗角效果
                        float centerX = width / 2.0f;
                        float centerY = height / 2.0f;
                        // Distance is measured in units of half the larger dimension, so the
                        // vignette stays circular on non-square images.
                        float maxDist = Math.Max(width, height) / 2.0f;
                        float distX = (x - centerX) / maxDist;
                        float distY = (y - centerY) / maxDist;
                        float dist = (float)Math.Sqrt(distX * distX + distY * distY);
                        // The falloff is 1 − 0.8·d², floored at 0.2. The centre keeps full
                        // brightness, d = 0.5 keeps 0.8, and d = 1 (the middle of the longer edge)
                        // or beyond sits at the floor. Example: in a 1000×500 image, pixel (500,
                        // 0) has d = 0.5 and factor 0.8.
                        float vignette = 1.0f - dist * dist * 0.8f;
                        vignette = Math.Max(0.2f, vignette);

                        // 应用暗角
                        r *= vignette;
                        g *= vignette;
                        b *= vignette;

                        // 确保值在0-1范围内并转换回0-255
                        d[0] = (byte)Math.Min(255, Math.Max(0, b * 255));
                        d[1] = (byte)Math.Min(255, Math.Max(0, g * 255));
                        d[2] = (byte)Math.Min(255, Math.Max(0, r * 255));

                        if (bytesPerPixel == 4)
                            d[3] = s[3]; // Alpha
                    }
                }
            });
        }

        /// <summary>
        /// 复古效果 - 模拟老照片风格
        /// </summary>
        private static unsafe void ApplyVintageEffect(byte[] source, byte[] result, int width, int height, int bytesPerPixel)
        {
            Parallel.For(0, height, y =>
            {
                fixed (byte* src = source)
                fixed (byte* dst = result)
                {
                    for (int x = 0; x < width; x++)
                    {
                        int idx = (y * width + x) * bytesPerPixel;
                        byte* s = src + idx;
                        byte* d = dst + idx;

                        // 将颜色值规范化到0-1范围
                        float b = s[0] / 255.0f;
                        float g = s[1] / 255.0f;
                        float r = s[2] / 255.0f;

                        // 降低饱和度并添加棕色调
                        float strength = 0.8f; // 效果强度
                        // Sepia mix at 80% strength plus 20% of the original channel. Here r, g
                        // and b are bytes 2, 1 and 0, and newR goes back to byte 2.
                        float newR = (r * 0.393f + g * 0.769f + b * 0.189f) * strength + r * (1 - strength);
                        float newG = (r * 0.349f + g * 0.686f + b * 0.168f) * strength + g * (1 - strength);
                        float newB = (r * 0.272f + g * 0.534f + b * 0.131f) * strength + b * (1 - strength);

                        // 调整对比度
                        newR = (newR - 0.5f) * 0.7f + 0.5f;
                        // Contrast is cut to 70% about 0.5, which lifts black to 0.15 before the
                        // vignette.
                        newG = (newG - 0.5f) * 0.7f + 0.5f;
                        newB = (newB - 0.5f) * 0.7f + 0.5f;

                        // 添加暗角
                        float centerX = width / 2.0f;
                        float centerY = height / 2.0f;
                        float maxDist = Math.Max(width, height) / 2.0f;
                        float distX = (x - centerX) / maxDist;
                        float distY = (y - centerY) / maxDist;
                        float dist = (float)Math.Sqrt(distX * distX + distY * distY);
                        // Linear falloff 1 − 0.8·d, kept within 0.3..1: d = 0.5 gives 0.6, and any
                        // d of 0.875 or more gives 0.3.
                        float vignette = 1.0f - dist * 0.8f;
                        vignette = Math.Max(0.3f, Math.Min(1.0f, vignette));

                        newR *= vignette;
                        newG *= vignette;
                        newB *= vignette;

                        // 确保值在0-1范围内并转换回0-255
                        d[0] = (byte)Math.Min(255, Math.Max(0, newB * 255));
                        d[1] = (byte)Math.Min(255, Math.Max(0, newG * 255));
                        d[2] = (byte)Math.Min(255, Math.Max(0, newR * 255));

                        if (bytesPerPixel == 4)
                            d[3] = s[3]; // Alpha
                    }
                }
            });
        }

        /// <summary>
        /// 故障艺术效果 - 随机像素错位和RGB分离
        /// </summary>
        private static unsafe void ApplyGlitchEffect(byte[] source, byte[] result, int width, int height, int bytesPerPixel)
        {
            // 创建随机数生成器
            Random rand = new Random();

            // 设置随机偏移量 (5-14像素)
            int offset = rand.Next(5, 15);

            // The offset is drawn once per call from an unseeded Random. All rows shift by the
            // same amount, but two calls on the same image can differ.
            Parallel.For(0, height, y =>
            {
                fixed (byte* src = source)
                fixed (byte* dst = result)
                {
                    for (int x = 0; x < width; x++)
                    {
                        // Byte 2 comes from the pixel offset to the right and byte 0 from the
                        // pixel offset to the left. Where that pixel would fall outside the row,
                        // the pixel's own byte is used. Example: with offset 8, x = 3 takes byte 0
                        // from itself and byte 2 from x = 11.
                        int idx = (y * width + x) * bytesPerPixel;

                        // 获取RGB通道的偏移位置
                        int rIdx = idx;
                        int gIdx = idx;
                        int bIdx = idx;

                        // R通道向右偏移
                        if (x + offset < width)
                        {
                            rIdx = (y * width + (x + offset)) * bytesPerPixel;
                        }

                        // B通道向左偏移
                        if (x - offset >= 0)
                        {
                            bIdx = (y * width + (x - offset)) * bytesPerPixel;
                        }

                        // 为每隔几行添加暗色效果
                        float brightness = (y % 4 == 0) ? 0.9f : 1.0f;

                        // Only this pixel's own position in result is written, and all reads come
                        // from source, so no iteration sees another's shifted output.
                        byte* d = dst + idx;

                        // 应用故障效果
                        d[0] = (byte)(src[bIdx] * brightness); // B通道从偏移位置获取
                        // Every fourth row, starting with row 0, is darkened to 90%. The product
                        // is truncated, so 255 becomes 229.
                        d[1] = (byte)(src[gIdx + 1] * brightness); // G通道从原位置获取
                        d[2] = (byte)(src[rIdx + 2] * brightness); // R通道从偏移位置获取

                        if (bytesPerPixel == 4)
                            d[3] = src[idx + 3]; // Alpha
                    }
                }
            });
        }

        /// <summary>
        /// 热成像效果 - 温度色彩映射
        /// </summary>
        private static unsafe void ApplyThermalEffect(byte[] source, byte[] result, int pixelCount, int bytesPerPixel)
        {
            // Luminance uses Rec. 601 weights with byte 0 as blue. It then falls into one of four
            // equal bands, ramping black → blue → cyan → yellow → red.
            Parallel.For(0, pixelCount, i =>
            {
                fixed (byte* src = source)
                fixed (byte* dst = result)
                {
                    int idx = i * bytesPerPixel;
                    byte* s = src + idx;
                    byte* d = dst + idx;

                    // 计算亮度值
                    float luminance = (s[0] * 0.114f + s[1] * 0.587f + s[2] * 0.299f) / 255.0f;

                    // 根据亮度映射到热成像彩色表
                    float r, g, b;
                    if (luminance < 0.25f)
                    {
                        r = 0;
                        g = 0;
                        b = luminance * 4;
                    }
                    else if (luminance < 0.5f)
                    {
                        r = 0;
                        g = (luminance - 0.25f) * 4;
                        b = 1;
                    }
                    else if (luminance < 0.75f)
                    {
                        // Example: luminance 0.6 gives r = 0.4, g = 1 and b = 0.6, written as byte
                        // 0 = 153, byte 1 = 255 and byte 2 = 102.
                        r = (luminance - 0.5f) * 4;
                        g = 1;
                        b = 1 - (luminance - 0.5f) * 4;
                    }
                    else
                    {
                        r = 1;
                        g = 1 - (luminance - 0.75f) * 4;
                        b = 0;
                    }

                    // 应用热成像色彩
                    d[0] = (byte)(b * 255);
                    d[1] = (byte)(g * 255);
                    d[2] = (byte)(r * 255);

                    if (bytesPerPixel == 4)
                        d[3] = s[3]; // Alpha
                }
            });
        }

        /// <summary>
        /// 像素化效果 - 复古游戏机风格
        /// </summary>
        private static unsafe void ApplyPixelateEffect(byte[] source, byte[] result, int width, int height, int bytesPerPixel, int pixelSize = 10)
        {
            // A block size below 1 falls back to 10, so the block step is never 0.
            if (pixelSize < 1) pixelSize = 10;

            // Runs in parallel over rows of blocks, rounding up so a partial last row of blocks is
            // included; height 25 with size 10 gives 3 block rows. Each task writes only its own
            // rows.
            Parallel.For(0, (height + pixelSize - 1) / pixelSize, blockY =>
            {
                fixed (byte* src = source)
                fixed (byte* dst = result)
                {
                    int startY = blockY * pixelSize;

                    for (int blockX = 0; blockX * pixelSize < width; blockX++)
                    {
                        int startX = blockX * pixelSize;

                        // 计算块内平均颜色
                        int sumB = 0, sumG = 0, sumR = 0;
                        int count = 0;

                        // Edge blocks are clipped to the image, so they average fewer pixels.
                        // count is at least 1 because every block starts inside the image.
                        for (int y = startY; y < Math.Min(startY + pixelSize, height); y++)
                        {
                            for (int x = startX; x < Math.Min(startX + pixelSize, width); x++)
                            {
                                int idx = (y * width + x) * bytesPerPixel;
                                // The sums are named R, G and B but take bytes 0, 1 and 2, and are
                                // written back to those same positions, so channel order is
                                // preserved.
                                sumR += src[idx];
                                sumG += src[idx + 1];
                                sumB += src[idx + 2];
                                count++;
                            }
                        }

                        // 计算平均颜色
                        byte avgR = (byte)(sumR / count);
                        byte avgG = (byte)(sumG / count);
                        byte avgB = (byte)(sumB / count);

                        // 将平均颜色应用到整个块
                        for (int y = startY; y < Math.Min(startY + pixelSize, height); y++)
                        {
                            for (int x = startX; x < Math.Min(startX + pixelSize, width); x++)
                            {
                                int idx = (y * width + x) * bytesPerPixel;
                                dst[idx] = avgR;
                                dst[idx + 1] = avgG;
                                dst[idx + 2] = avgB;

                                if (bytesPerPixel == 4)
                                    dst[idx + 3] = src[idx + 3]; // Alpha
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// 水彩画效果 - 软化边缘与颜色扩散
        /// </summary>
        private static unsafe void ApplyWatercolorEffect(byte[] source, byte[] result, int width, int height, int bytesPerPixel)
        {
            // 首先应用中位数滤镜
            ApplyOilPaintEffect(source, result, width, height, bytesPerPixel);

            // 然后进行亮度和色彩增强
            Parallel.For(0, width * height, i =>
            {
                // Runs on result in place, after the oil-paint pass has filled every pixel
                // including alpha. Each pixel reads and writes only its own bytes, so the parallel
                // update is independent.
                fixed (byte* dst = result)
                {
                    int idx = i * bytesPerPixel;
                    byte* d = dst + idx;

                    // 规范化颜色到0-1范围
                    float b = d[0] / 255.0f;
                    float g = d[1] / 255.0f;
                    float r = d[2] / 255.0f;

                    // 降低饱和度
                    float gray = 0.299f * r + 0.587f * g + 0.114f * b;
                    // Saturation is halved toward the Rec. 601 grey, then each channel is raised
                    // by 20% and capped at 1; a grey 200 stays grey and becomes about 240.
                    r = gray + 0.5f * (r - gray);
                    g = gray + 0.5f * (g - gray);
                    b = gray + 0.5f * (b - gray);

                    // 适当提亮
                    r = Math.Min(1.0f, r * 1.2f);
                    g = Math.Min(1.0f, g * 1.2f);
                    b = Math.Min(1.0f, b * 1.2f);

                    d[0] = (byte)(b * 255);
                    d[1] = (byte)(g * 255);
                    d[2] = (byte)(r * 255);
                }
            });
        }

        /// <summary>
        /// 油画效果 - 基于中位数均值滤镜实现
        /// </summary>
        private static unsafe void ApplyOilPaintEffect(byte[] source, byte[] result, int width, int height, int bytesPerPixel)
        {
            // A 7×7 window (radius 3, 49 samples) is sorted into 8 intensity levels. The output is
            // the average colour of the most populated level.
            int radius = 3; // 采样半径
            int levels = 8; // 颜色分级数量

            Parallel.For(0, height, y =>
            {
                fixed (byte* src = source)
                fixed (byte* dst = result)
                {
                    for (int x = 0; x < width; x++)
                    {
                        // 统计周围颜色出现频率
                        int[] intensityArrCount = new int[levels];
                        // The bin arrays are allocated per output pixel, so each parallel row has
                        // its own storage.
                        int[] sumR = new int[levels];
                        int[] sumG = new int[levels];
                        int[] sumB = new int[levels];

                        for (int iy = -radius; iy <= radius; iy++)
                        {
                            for (int ix = -radius; ix <= radius; ix++)
                            {
                                // Coordinates are clamped, so near the border the edge pixels are
                                // counted several times.
                                int nx = Math.Min(Math.Max(x + ix, 0), width - 1);
                                int ny = Math.Min(Math.Max(y + iy, 0), height - 1);

                                int idx = (ny * width + nx) * bytesPerPixel;
                                int r = src[idx + 2];
                                int g = src[idx + 1];
                                int b = src[idx];

                                // 计算强度并量化
                                int intensity = (r + g + b) / 3;
                                // The average intensity 0..255, times 8 and shifted right by 8,
                                // gives level 0..7; for example, intensity 100 gives 800 >> 8 = 3,
                                // and 255 gives 7.
                                int level = (intensity * levels) >> 8; // (intensity * levels) / 256
                                level = Math.Min(level, levels - 1);

                                // 计算颜色值
                                intensityArrCount[level]++;
                                sumR[level] += r;
                                sumG[level] += g;
                                sumB[level] += b;
                            }
                        }

                        // 找出数量最多的颜色级别
                        int maxCountLevel = 0;
                        int maxCount = intensityArrCount[0];

                        for (int i = 1; i < levels; i++)
                        {
                            // The strict comparison means a tie keeps the lower level. With 49
                            // samples over 8 levels, the winning level holds at least 7, so the
                            // division below never sees zero.
                            if (intensityArrCount[i] > maxCount)
                            {
                                maxCount = intensityArrCount[i];
                                maxCountLevel = i;
                            }
                        }

                        // 输出均值颜色（该颜色类型出现的次数最多）
                        int resultIdx = (y * width + x) * bytesPerPixel;
                        // Averages are taken per channel within the winning level, so the output
                        // mixes neighbouring colours from that brightness band.
                        result[resultIdx] = (byte)(sumB[maxCountLevel] / maxCount);
                        result[resultIdx + 1] = (byte)(sumG[maxCountLevel] / maxCount);
                        result[resultIdx + 2] = (byte)(sumR[maxCountLevel] / maxCount);

                        if (bytesPerPixel == 4)
                            result[resultIdx + 3] = src[resultIdx + 3]; // Alpha
                    }
                }
            });
        }

        /// <summary>
        /// 素描效果 - 通过边缘检测和反色实现
        /// </summary>
        private static unsafe void ApplySketchEffect(byte[] source, byte[] result, int width, int height, int bytesPerPixel)
        {
            // Pipeline: a grey copy, an inverted grey, a blurred inverse, and then a colour-dodge
            // blend of the grey with that blur into result. Three temporary buffers the size of
            // the source are allocated.
            byte[] grayBytes = new byte[source.Length];
            // 首先转换为灰度
            ApplyGrayscaleFilter(source, grayBytes, width * height, bytesPerPixel);

            byte[] invertedBytes = new byte[grayBytes.Length];

            // 反转灰度图像
            fixed (byte* src = grayBytes)
            fixed (byte* dst = invertedBytes)
            {
                // The inversion runs on one thread, unlike the parallel steps around it.
                int pixelCount = width * height;
                for (int i = 0; i < pixelCount; i++)
                {
                    int idx = i * bytesPerPixel;
                    dst[idx] = (byte)(255 - src[idx]);
                    dst[idx + 1] = (byte)(255 - src[idx + 1]);
                    dst[idx + 2] = (byte)(255 - src[idx + 2]);

                    if (bytesPerPixel == 4)
                        dst[idx + 3] = src[idx + 3]; // Alpha
                }
            }

            // 对反色图像应用高斯模糊
            byte[] smoothedBytes = new byte[invertedBytes.Length];
            // Blurring the inverse lets the blend below pick out edges: in flat areas the blur
            // equals 255 minus the grey.
            ApplyGaussianBlurFilter(invertedBytes, smoothedBytes, width, height, bytesPerPixel);

            // 将原图像与平滑后的图像进行特殊融合
            fixed (byte* origSrc = grayBytes)
            fixed (byte* smoothSrc = smoothedBytes)
            fixed (byte* dst = result)
            {
                int pixelCount = width * height;
                for (int i = 0; i < pixelCount; i++)
                {
                    int idx = i * bytesPerPixel;

                    for (int c = 0; c < 3; c++)
                    {
                        // Colour dodge: grey × 256 / (256 − blur), capped at 255, with a blur of
                        // 255 forced to white. Example: grey 100 in a flat area gives blur 155,
                        // and 25600 / 101 = 253, near white. Beside brighter pixels the blurred
                        // inverse is lower, say 120, and 25600 / 136 = 188 draws a line.
                        int orig = origSrc[idx + c];
                        int smooth = smoothSrc[idx + c];

                        // 素描特效融合算法：
                        // 颜色减淡，平滑图像越亮结果越亮
                        int blended = (smooth == 255) ? 255 : Math.Min(255, (orig << 8) / (256 - smooth));
                        dst[idx + c] = (byte)blended;
                    }

                    if (bytesPerPixel == 4)
                        dst[idx + 3] = origSrc[idx + 3]; // Alpha
                }
            }
        }

        /// <summary>
        /// SRGB到线性空间的转换
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static float SRGBToLinear(float value)
        {
            // Standard sRGB decoding: a linear segment up to 0.04045 and a 2.4 power curve above
            // it; 0.5 decodes to about 0.214.
            if (value <= 0.04045f)
                return value / 12.92f;
            else
                return (float)Math.Pow((value + 0.055f) / 1.055f, 2.4f);
        }

        /// <summary>
        /// 线性空间到SRGB的转换
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static float LinearToSRGB(float value)
        {
            // Inverse of SRGBToLinear. Callers clamp to 0..1 first, so the power never gets a
            // negative base; 0.214 encodes back to about 0.5.
            if (value <= 0.0031308f)
                return value * 12.92f;
            else
                return 1.055f * (float)Math.Pow(value, 1.0f / 2.4f) - 0.055f;
        }

        /// <summary>
        /// 春天色调 - 清新柔和的粉彩色调
        /// </summary>
        private static unsafe void ApplySpringEffect(byte[] source, byte[] result, int pixelCount, int bytesPerPixel)
        {
            Parallel.For(0, pixelCount, i =>
            {
                fixed (byte* src = source)
                fixed (byte* dst = result)
                {
                    int idx = i * bytesPerPixel;
                    byte* s = src + idx;
                    byte* d = dst + idx;

                    // 规范化颜色到0-1范围
                    float normalB = s[0] / 255.0f;
                    float normalG = s[1] / 255.0f;
                    float normalR = s[2] / 255.0f;

                    // 春天效果的特点：增加绿色和粉色调，提高亮度
                    float newR = Math.Min(1.0f, normalR * 1.05f + 0.05f);
                    // Gains before saturation: red ×1.05 + 0.05, green ×1.15 + 0.02, blue ×0.95,
                    // each capped at 1. A mid-grey 128 (0.502) becomes 0.577, 0.597 and 0.477.
                    float newG = Math.Min(1.0f, normalG * 1.15f + 0.02f);
                    float newB = Math.Min(1.0f, normalB * 0.95f); // 略微减少蓝色，以便更温暖

                    // 增加饱和度
                    float gray = 0.299f * newR + 0.587f * newG + 0.114f * newB;
                    // Saturation ×1.2 about the Rec. 601 grey of the adjusted colour. The result
                    // can fall outside 0..1 and is clamped when written.
                    newR = gray + 1.2f * (newR - gray);
                    newG = gray + 1.2f * (newG - gray);
                    newB = gray + 1.2f * (newB - gray);

                    // 应用到输出
                    d[0] = (byte)(Math.Min(255, Math.Max(0, newB * 255)));
                    d[1] = (byte)(Math.Min(255, Math.Max(0, newG * 255)));
                    d[2] = (byte)(Math.Min(255, Math.Max(0, newR * 255)));

                    if (bytesPerPixel == 4)
                        d[3] = s[3]; // Alpha
                }
            });
        }

        /// <summary>
        /// 夏天色调 - 明亮鲜艳的高饱和度色调
        /// </summary>
        private static unsafe void ApplySummerEffect(byte[] source, byte[] result, int pixelCount, int bytesPerPixel)
        {
            Parallel.For(0, pixelCount, i =>
            {
                fixed (byte* src = source)
                fixed (byte* dst = result)
                {
                    int idx = i * bytesPerPixel;
                    byte* s = src + idx;
                    byte* d = dst + idx;

                    // 规范化颜色到0-1范围
                    float normalB = s[0] / 255.0f;
                    float normalG = s[1] / 255.0f;
                    float normalR = s[2] / 255.0f;

                    // 夏天效果的特点：明亮、高饱和度、暖色调
                    float newR = Math.Min(1.0f, normalR * 1.1f + 0.08f);
                    // Two capped stages: a warm gain, then contrast ×1.1 about 0.5 with a lift of
                    // 0.05 on red and green and 0.02 on blue. Example: red byte 200 → 0.943 →
                    // 1.037, capped to 1 and written as 255.
                    float newG = Math.Min(1.0f, normalG * 1.05f + 0.05f);
                    float newB = Math.Min(1.0f, normalB * 0.9f); // 减少蓝色

                    // 亮度增强和对比度增强
                    newR = Math.Min(1.0f, (newR - 0.5f) * 1.1f + 0.5f + 0.05f);
                    newG = Math.Min(1.0f, (newG - 0.5f) * 1.1f + 0.5f + 0.05f);
                    newB = Math.Min(1.0f, (newB - 0.5f) * 1.1f + 0.5f + 0.02f);

                    // 应用到输出
                    d[0] = (byte)(Math.Min(255, Math.Max(0, newB * 255)));
                    d[1] = (byte)(Math.Min(255, Math.Max(0, newG * 255)));
                    d[2] = (byte)(Math.Min(255, Math.Max(0, newR * 255)));

                    if (bytesPerPixel == 4)
                        d[3] = s[3]; // Alpha
                }
            });
        }

        /// <summary>
        /// 秋天色调 - 温暖怀旧的橙红色调
        /// </summary>
        private static unsafe void ApplyAutumnEffect(byte[] source, byte[] result, int pixelCount, int bytesPerPixel)
        {
            Parallel.For(0, pixelCount, i =>
            {
                fixed (byte* src = source)
                fixed (byte* dst = result)
                {
                    int idx = i * bytesPerPixel;
                    byte* s = src + idx;
                    byte* d = dst + idx;

                    // 规范化颜色到0-1范围
                    float normalB = s[0] / 255.0f;
                    float normalG = s[1] / 255.0f;
                    float normalR = s[2] / 255.0f;

                    // 秋天效果的特点：增加橙色，减少绿色和蓝色，降低整体亮度
                    float newR = Math.Min(1.0f, normalR * 1.2f + 0.05f);
                    // Red gain plus green and blue cuts, each capped at 1. The tint added next can
                    // push red past 1 again, which the output clamp catches.
                    float newG = Math.Min(1.0f, normalG * 0.9f);
                    float newB = Math.Min(1.0f, normalB * 0.7f); // 大幅减少蓝色

                    // 添加暖黄色调
                    float intensity = 0.3f; // 色调强度
                    // Adds 0.06 to red and 0.03 to green and removes 0.03 from blue, about +15, +8
                    // and −8 in byte terms. Example: blue byte 20 → 0.055 − 0.03 = 0.025 → 6.
                    newR += intensity * 0.2f;
                    newG += intensity * 0.1f;
                    newB -= intensity * 0.1f;

                    // 应用到输出
                    d[0] = (byte)Math.Min(255, Math.Max(0, newB * 255));
                    d[1] = (byte)Math.Min(255, Math.Max(0, newG * 255));
                    d[2] = (byte)Math.Min(255, Math.Max(0, newR * 255));

                    if (bytesPerPixel == 4)
                        d[3] = s[3]; // Alpha
                }
            });
        }

        /// <summary>
        /// 冬天色调 - 冰冷的蓝色系色调
        /// </summary>
        private static unsafe void ApplyWinterEffect(byte[] source, byte[] result, int pixelCount, int bytesPerPixel)
        {
            Parallel.For(0, pixelCount, i =>
            {
                fixed (byte* src = source)
                fixed (byte* dst = result)
                {
                    int idx = i * bytesPerPixel;
                    byte* s = src + idx;
                    byte* d = dst + idx;

                    // 规范化颜色到0-1范围
                    float normalB = s[0] / 255.0f;
                    float normalG = s[1] / 255.0f;
                    float normalR = s[2] / 255.0f;

                    // 冬天效果的特点：增加蓝色，减少红色和绿色
                    float newR = Math.Min(1.0f, normalR * 0.9f);
                    // Red ×0.9, green ×0.95 and blue ×1.15 + 0.05. Next, blue keeps more of its
                    // saturation (0.8) than red and green (0.7) around the Rec. 601 grey.
                    float newG = Math.Min(1.0f, normalG * 0.95f);
                    float newB = Math.Min(1.0f, normalB * 1.15f + 0.05f);

                    // 降低饱和度以获得冷调效果
                    float gray = 0.299f * newR + 0.587f * newG + 0.114f * newB;
                    newR = gray + 0.7f * (newR - gray);  // 稍微降低饱和度
                    newG = gray + 0.7f * (newG - gray);  // 稍微降低饱和度
                    newB = gray + 0.8f * (newB - gray);  // 保持蓝色饱和度

                    // 整体提亮
                    newB = Math.Min(1.0f, newB + 0.05f);
                    // A final 0.05 lift on all channels, capped at 1; pure black ends at about 13,
                    // 13 and 23 in red, green and blue.
                    newG = Math.Min(1.0f, newG + 0.05f);
                    newR = Math.Min(1.0f, newR + 0.05f);

                    // 应用到输出
                    d[0] = (byte)(Math.Min(255, Math.Max(0, newB * 255)));
                    d[1] = (byte)(Math.Min(255, Math.Max(0, newG * 255)));
                    d[2] = (byte)(Math.Min(255, Math.Max(0, newR * 255)));

                    if (bytesPerPixel == 4)
                        d[3] = s[3]; // Alpha
                }
            });
        }

        /// <summary>
        /// 霓虹效果 - 明亮的霓虹灯效果
        /// </summary>
        private static unsafe void ApplyNeonEffect(byte[] source, byte[] result, int width, int height, int bytesPerPixel)
        {
            // Edge magnitudes go into a separate buffer first. Its one-pixel outer border stays
            // zero, so border pixels get no glow.
            byte[] edges = new byte[source.Length];
            ApplyEdgeDetectionFilter(source, edges, width, height, bytesPerPixel);

            // Reads source and edges and writes result, each pixel independently.
            Parallel.For(0, width * height, i =>
            {
                fixed (byte* src = source)
                fixed (byte* edgeSrc = edges)
                fixed (byte* dst = result)
                {
                    int idx = i * bytesPerPixel;
                    byte* s = src + idx;
                    byte* e = edgeSrc + idx;
                    byte* d = dst + idx;

                    // 计算边缘强度
                    float edgeStrength = (e[0] + e[1] + e[2]) / 765.0f; // 0-1范围的边缘强度

                    // 规范化原始图像颜色
                    float normalB = s[0] / 255.0f;
                    // The edge buffer holds the same magnitude in all three bytes, so edgeStrength
                    // is that magnitude / 255.
                    float normalG = s[1] / 255.0f;
                    float normalR = s[2] / 255.0f;

                    // 增加饱和度
                    float gray = 0.299f * normalR + 0.587f * normalG + 0.114f * normalB;
                    // Saturation ×2.5 about grey, then up to +2 added per channel at edges; a
                    // magnitude of 64 adds about 0.5 to every channel.
                    normalR = gray + 2.5f * (normalR - gray);
                    normalG = gray + 2.5f * (normalG - gray);
                    normalB = gray + 2.5f * (normalB - gray);

                    // 在边缘区域添加更明显的霓虹效果
                    normalR = Math.Min(1.0f, normalR + edgeStrength * 2.0f);
                    normalG = Math.Min(1.0f, normalG + edgeStrength * 2.0f);
                    normalB = Math.Min(1.0f, normalB + edgeStrength * 2.0f);

                    // 应用到输出
                    d[0] = (byte)(Math.Min(255, Math.Max(0, normalB * 255)));
                    d[1] = (byte)(Math.Min(255, Math.Max(0, normalG * 255)));
                    d[2] = (byte)(Math.Min(255, Math.Max(0, normalR * 255)));

                    if (bytesPerPixel == 4)
                        d[3] = s[3]; // Alpha
                }
            });
        }

        /// <summary>
        /// 日落效果 - 模拟落日余晖
        /// </summary>
        private static unsafe void ApplySunsetEffect(byte[] source, byte[] result, int width, int height, int bytesPerPixel)
        {
            Parallel.For(0, height, y =>
            {
                fixed (byte* src = source)
                fixed (byte* dst = result)
                {
                    for (int x = 0; x < width; x++)
                    {
                        int idx = (y * width + x) * bytesPerPixel;
                        byte* s = src + idx;
                        byte* d = dst + idx;

                        // 规范化颜色到0-1范围
                        float normalB = s[0] / 255.0f;
                        float normalG = s[1] / 255.0f;
                        float normalR = s[2] / 255.0f;

                        // 根据垂直位置调整色调（上方偏红橙，下方偏紫蓝）
                        float sunsetFade = (float)y / height;

                        // 日落色调效果
                        float newR = normalR * 1.2f + normalG * 0.1f + normalB * 0.0f;
                        // Warm channel mix in 0..1, with bytes 0, 1 and 2 as blue, green and red.
                        // Red reaches 1.3 for white and is clamped at the end.
                        float newG = normalR * 0.2f + normalG * 0.8f + normalB * 0.0f;
                        float newB = normalR * 0.1f + normalG * 0.1f + normalB * 0.6f;

                        // 随垂直位置调整色调
                        newR = newR * (1.0f - sunsetFade * 0.3f) + sunsetFade * 0.2f;
                        // sunsetFade runs from 0 at the top row toward 1 at the bottom. Near the
                        // bottom, red becomes about 0.7·r + 0.2, green 0.7·g + 0.1 and blue 0.5·b;
                        // the top row keeps the plain mix.
                        newG = newG * (1.0f - sunsetFade * 0.3f) + sunsetFade * 0.1f;
                        newB = newB * (1.0f - sunsetFade * 0.5f);

                        // 应用到输出
                        d[0] = (byte)Math.Min(255, Math.Max(0, newB * 255));
                        d[1] = (byte)Math.Min(255, Math.Max(0, newG * 255));
                        d[2] = (byte)Math.Min(255, Math.Max(0, newR * 255));

                        if (bytesPerPixel == 4)
                            d[3] = s[3]; // Alpha
                    }
                }
            });
        }
        #endregion 

        #region -----------------------------ins---------------------------

        /// <summary>
        /// 交叉冲洗 - 模拟底片冲洗技术
        /// </summary>
        private static unsafe void ApplyCrossProcessingEffect(byte[] source, byte[] result, int pixelCount, int bytesPerPixel)
        {
            Parallel.For(0, pixelCount, i =>
            {
                fixed (byte* src = source)
                fixed (byte* dst = result)
                {
                    int idx = i * bytesPerPixel;
                    byte* s = src + idx;
                    byte* d = dst + idx;

                    // 规范化颜色到0-1范围
                    float normalB = s[0] / 255.0f;
                    // Red and blue use an S-curve that is continuous at 0.5: 0.25 → 0.125 and 0.75
                    // → 0.875. Green is only raised by 20% and may exceed 1 until the output
                    // clamp.
                    float normalG = s[1] / 255.0f;
                    float normalR = s[2] / 255.0f;

                    // 交叉冲洗效果：特定通道使用不同曲线处理
                    // Red通道使用类似S型曲线
                    float newR = normalR < 0.5f
                        ? 2.0f * normalR * normalR
                        : 1.0f - 2.0f * (1.0f - normalR) * (1.0f - normalR);

                    // Green通道增强
                    float newG = normalG * 1.2f;

                    // Blue通道同样使用S型曲线
                    float newB = normalB < 0.5f
                        ? normalB * normalB * 2.0f
                        : 1.0f - 2.0f * (1.0f - normalB) * (1.0f - normalB);

                    // 颜色交叉混合
                    float r2 = newR * 0.9f + newG * 0.1f;
                    // g2 mixes the curved blue into green, while b2 mixes in the already-mixed r2,
                    // so reordering these lines changes the result.
                    float g2 = newG * 0.8f + newB * 0.2f;
                    float b2 = newB * 0.9f + r2 * 0.1f;

                    // 应用到输出
                    d[0] = (byte)Math.Min(255, Math.Max(0, b2 * 255));
                    d[1] = (byte)Math.Min(255, Math.Max(0, g2 * 255));
                    d[2] = (byte)Math.Min(255, Math.Max(0, r2 * 255));

                    if (bytesPerPixel == 4)
                        d[3] = s[3]; // Alpha
                }
            });
        }

        /// <summary>
        /// Valencia滤镜效果 - 暖色、高亮度、褪色效果
        /// </summary>
        private static unsafe void ApplyValenciaEffect(byte[] source, byte[] result, int pixelCount, int bytesPerPixel)
        {
            // A warm gain, then every channel is scaled to 90% and lifted by 0.08, which fades the
            // shadows: black becomes byte 0 = 20, byte 1 = 31 and byte 2 = 38.
            Parallel.For(0, pixelCount, i =>
            {
                fixed (byte* src = source)
                fixed (byte* dst = result)
                {
                    int idx = i * bytesPerPixel;
                    byte* s = src + idx;
                    byte* d = dst + idx;

                    // 规范化颜色到0-1范围
                    float normalB = s[0] / 255.0f;
                    float normalG = s[1] / 255.0f;
                    float normalR = s[2] / 255.0f;

                    // Valencia效果特点：增亮、添加暖色调、降低对比度
                    float newR = Math.Min(1.0f, normalR * 1.08f + 0.08f);
                    float newG = Math.Min(1.0f, normalG * 1.01f + 0.05f);
                    float newB = Math.Min(1.0f, normalB * 0.88f);

                    // 应用粉色淡化效果
                    newR = newR * 0.9f + 0.08f;
                    newG = newG * 0.9f + 0.08f;
                    newB = newB * 0.9f + 0.08f;

                    // 应用到输出
                    d[0] = (byte)(Math.Min(255, Math.Max(0, newB * 255)));
                    d[1] = (byte)(Math.Min(255, Math.Max(0, newG * 255)));
                    d[2] = (byte)(Math.Min(255, Math.Max(0, newR * 255)));

                    if (bytesPerPixel == 4)
                        d[3] = s[3]; // Alpha
                }
            });
        }

        /// <summary>
        /// Nashville滤镜效果 - 暖色褪色效果
        /// </summary>
        private static unsafe void ApplyNashvilleEffect(byte[] source, byte[] result, int pixelCount, int bytesPerPixel)
        {
            Parallel.For(0, pixelCount, i =>
            {
                fixed (byte* src = source)
                fixed (byte* dst = result)
                {
                    int idx = i * bytesPerPixel;
                    byte* s = src + idx;
                    byte* d = dst + idx;

                    // 规范化颜色到0-1范围
                    float normalB = s[0] / 255.0f;
                    float normalG = s[1] / 255.0f;
                    float normalR = s[2] / 255.0f;

                    // 降低对比度
                    normalB = (normalB - 0.5f) * 0.8f + 0.5f;
                    // Contrast is reduced first, lifting black to 0.1, then the warm gains and
                    // offsets apply; black ends as byte 0 = 43, byte 1 = 44 and byte 2 = 58.
                    normalG = (normalG - 0.5f) * 0.8f + 0.5f;
                    normalR = (normalR - 0.5f) * 0.8f + 0.5f;

                    // Nashville：添加暖色调（橙红）
                    float newR = Math.Min(1.0f, normalR * 1.1f + 0.12f);
                    float newG = Math.Min(1.0f, normalG * 0.95f + 0.08f);
                    float newB = Math.Min(1.0f, normalB * 0.9f + 0.08f);

                    // 应用到输出
                    d[0] = (byte)(Math.Min(255, Math.Max(0, newB * 255)));
                    d[1] = (byte)(Math.Min(255, Math.Max(0, newG * 255)));
                    d[2] = (byte)(Math.Min(255, Math.Max(0, newR * 255)));

                    if (bytesPerPixel == 4)
                        d[3] = s[3]; // Alpha
                }
            });
        }

        /// <summary>
        /// VSCO滤镜效果 - 模拟高品质胶片效果
        /// </summary>
        private static unsafe void ApplyVSCOEffect(byte[] source, byte[] result, int pixelCount, int bytesPerPixel)
        {
            Parallel.For(0, pixelCount, i =>
            {
                fixed (byte* src = source)
                fixed (byte* dst = result)
                {
                    int idx = i * bytesPerPixel;
                    byte* s = src + idx;
                    byte* d = dst + idx;

                    // SRGB转线性空间进行处理
                    float linearR = SRGBToLinear(s[2] / 255.0f);
                    // Here the names match the positions: byte 2 is read as red and written back
                    // as red.
                    float linearG = SRGBToLinear(s[1] / 255.0f);
                    float linearB = SRGBToLinear(s[0] / 255.0f);

                    // 1. 应用S型对比度曲线
                    linearR = (linearR - 0.5f) * 0.85f + 0.5f;
                    // All adjustments run in linear light: contrast 0.85 about 0.5, a +0.05 lift
                    // capped at 1, then a scale that trims blue slightly more (0.93) than red and
                    // green (0.95). The result is clamped and re-encoded afterwards.
                    linearG = (linearG - 0.5f) * 0.85f + 0.5f;
                    linearB = (linearB - 0.5f) * 0.85f + 0.5f;

                    // 2. 提高亮部
                    linearR = Math.Min(1.0f, linearR + 0.05f);
                    linearG = Math.Min(1.0f, linearG + 0.05f);
                    linearB = Math.Min(1.0f, linearB + 0.05f);

                    // 3. 微调色彩
                    linearR = linearR * 0.95f + 0.02f;
                    linearG = linearG * 0.95f + 0.02f;
                    linearB = linearB * 0.93f + 0.02f;

                    // 转回sRGB空间
                    float srgbR = LinearToSRGB(Math.Min(1.0f, Math.Max(0.0f, linearR)));
                    float srgbG = LinearToSRGB(Math.Min(1.0f, Math.Max(0.0f, linearG)));
                    float srgbB = LinearToSRGB(Math.Min(1.0f, Math.Max(0.0f, linearB)));

                    // 应用到输出
                    d[0] = (byte)(srgbB * 255.0f);
                    d[1] = (byte)(srgbG * 255.0f);
                    d[2] = (byte)(srgbR * 255.0f);

                    if (bytesPerPixel == 4)
                        d[3] = s[3]; // Alpha
                }
            });
        }

        /// <summary>
        /// 极简滤镜效果 - 去饱和, 轻微对比提升
        /// </summary>
        private static unsafe void ApplyMinimalistEffect(byte[] source, byte[] result, int pixelCount, int bytesPerPixel)
        {
            Parallel.For(0, pixelCount, i =>
            {
                fixed (byte* src = source)
                fixed (byte* dst = result)
                {
                    int idx = i * bytesPerPixel;
                    byte* s = src + idx;
                    byte* d = dst + idx;

                    // 规范化颜色到0-1范围
                    float normalB = s[0] / 255.0f;
                    float normalG = s[1] / 255.0f;
                    float normalR = s[2] / 255.0f;

                    // 减少饱和度 (Minimalist)
                    float gray = 0.299f * normalR + 0.587f * normalG + 0.114f * normalB;
                    // Keeps only 30% of each channel's distance from grey, then stretches contrast
                    // ×1.3 about 0.5. Grey pixels pass the first step unchanged and only get the
                    // contrast stretch.
                    normalR = gray + 0.3f * (normalR - gray);
                    normalG = gray + 0.3f * (normalG - gray);
                    normalB = gray + 0.3f * (normalB - gray);

                    // 应用简约色调 (提升对比度和白平衡)
                    normalR = (normalR - 0.5f) * 1.3f + 0.5f;
                    normalG = (normalG - 0.5f) * 1.3f + 0.5f;
                    normalB = (normalB - 0.5f) * 1.3f + 0.5f;

                    // 应用到输出
                    d[0] = (byte)(Math.Min(255, Math.Max(0, normalB * 255)));
                    d[1] = (byte)(Math.Min(255, Math.Max(0, normalG * 255)));
                    d[2] = (byte)(Math.Min(255, Math.Max(0, normalR * 255)));

                    if (bytesPerPixel == 4)
                        d[3] = s[3]; // Alpha
                }
            });
        }

        /// <summary>
        /// 波普艺术效果 - 增强色彩和对比度
        /// </summary>
        private static unsafe void ApplyPopArtEffect(byte[] source, byte[] result, int pixelCount, int bytesPerPixel)
        {
            Parallel.For(0, pixelCount, i =>
            {
                fixed (byte* src = source)
                fixed (byte* dst = result)
                {
                    int idx = i * bytesPerPixel;
                    byte* s = src + idx;
                    byte* d = dst + idx;

                    // 规范化颜色到0-1范围
                    float normalB = s[0] / 255.0f;
                    float normalG = s[1] / 255.0f;
                    float normalR = s[2] / 255.0f;

                    // 增强饱和度到极高
                    float gray = 0.299f * normalR + 0.587f * normalG + 0.114f * normalB;
                    // Saturation ×2.5 can drive channels well outside 0..1. Quantising then snaps
                    // them to steps of 0.25, and the output clamp handles the overshoot.
                    normalR = gray + 2.5f * (normalR - gray);
                    normalG = gray + 2.5f * (normalG - gray);
                    normalB = gray + 2.5f * (normalB - gray);

                    // 创建颜色分层效果
                    int levels = 4; // 颜色层级数量
                    // Example: 0.6 × 4 = 2.4 rounds to 2, giving 0.5 and byte 127, while 1.2 gives
                    // 1.25 and is clamped to 255. Math.Round rounds halves to even by default, so
                    // 0.625 × 4 = 2.5 becomes 2.
                    normalR = (float)Math.Round(normalR * levels) / levels;
                    normalG = (float)Math.Round(normalG * levels) / levels;
                    normalB = (float)Math.Round(normalB * levels) / levels;

                    // 应用到输出
                    d[0] = (byte)(Math.Min(255, Math.Max(0, normalB * 255)));
                    d[1] = (byte)(Math.Min(255, Math.Max(0, normalG * 255)));
                    d[2] = (byte)(Math.Min(255, Math.Max(0, normalR * 255)));

                    if (bytesPerPixel == 4)
                        d[3] = s[3]; // Alpha
                }
            });
        }

        /// <summary>
        /// 人像美颜效果 - 皮肤平滑与提亮
        /// </summary>
        private static unsafe void ApplyPortraitBeautyEffect(byte[] source, byte[] result, int width, int height, int bytesPerPixel)
        {
            // 创建图像副本并进行模糊处理
            byte[] softened = new byte[source.Length];
            // Blurs the whole source into a separate buffer. Each pixel then mixes 70% source with
            // 30% blur before warming and a +0.03 lift, each capped at 1.
            ApplyGaussianBlurFilter(source, softened, width, height, bytesPerPixel);

            // 混合原图和模糊图
            Parallel.For(0, width * height, i =>
            {
                fixed (byte* src = source)
                fixed (byte* blur = softened)
                fixed (byte* dst = result)
                {
                    int idx = i * bytesPerPixel;
                    byte* s = src + idx;
                    byte* b = blur + idx;
                    byte* d = dst + idx;

                    // 混合系数 (0.7为原始影像, 0.3为模糊影像)
                    float blendFactor = 0.3f;
                    // *s is byte 0, the same as s[0].
                    float blendedB = *s * (1.0f - blendFactor) + *b * blendFactor;
                    float blendedG = s[1] * (1.0f - blendFactor) + b[1] * blendFactor;
                    float blendedR = s[2] * (1.0f - blendFactor) + b[2] * blendFactor;

                    // 转换到0-1范围
                    blendedB /= 255.0f;
                    blendedG /= 255.0f;
                    blendedR /= 255.0f;

                    // 添加轻微的暖色调
                    blendedR = Math.Min(1.0f, blendedR * 1.05f + 0.02f);
                    // Red gains most (×1.05 + 0.02) and blue is trimmed to 98%; a red of 0.5
                    // becomes 0.545, then 0.575 after the lift.
                    blendedG = Math.Min(1.0f, blendedG * 1.02f);
                    blendedB = Math.Min(1.0f, blendedB * 0.98f);

                    // 轻微提亮
                    blendedR = Math.Min(1.0f, blendedR + 0.03f);
                    blendedG = Math.Min(1.0f, blendedG + 0.03f);
                    blendedB = Math.Min(1.0f, blendedB + 0.03f);

                    // 转换回0-255范围
                    d[0] = (byte)(blendedB * 255);
                    d[1] = (byte)(blendedG * 255);
                    d[2] = (byte)(blendedR * 255);

                    if (bytesPerPixel == 4)
                        d[3] = s[3]; // Alpha
                }
            });
        }

        /// <summary>
        /// 风景增强效果 - 色彩饱满与对比度增强
        /// </summary>
        private static unsafe void ApplyLandscapeEnhanceEffect(byte[] source, byte[] result, int pixelCount, int bytesPerPixel)
        {
            Parallel.For(0, pixelCount, i =>
            {
                fixed (byte* src = source)
                fixed (byte* dst = result)
                {
                    int idx = i * bytesPerPixel;
                    byte* s = src + idx;
                    byte* d = dst + idx;

                    // 转换到0-1范围
                    float normalB = *s / 255.0f;
                    float normalG = s[1] / 255.0f;
                    float normalR = s[2] / 255.0f;

                    // 增强天空蓝
                    if (normalB > 0.5f && normalB > normalR && normalB > normalG)
                    {
                        // Sky test: byte 0 (blue) is above 0.5 and larger than both others. The
                        // pixel then gets blue ×1.15 and red ×0.95.
                        normalB = Math.Min(1.0f, normalB * 1.15f);
                        normalR *= 0.95f;
                    }

                    // 增强植物绿
                    if (normalG > 0.4f && normalG > normalR * 1.2f && normalG > normalB * 1.2f)
                    {
                        // The foliage test needs green to be 20% above both others, which cannot
                        // hold for a pixel that passed the sky test (blue above green), so at most
                        // one of the two boosts applies.
                        normalG = Math.Min(1.0f, normalG * 1.12f);
                    }

                    // 增加整体饱和度和对比度
                    float gray = 0.299f * normalR + 0.587f * normalG + 0.114f * normalB;
                    // Global saturation ×1.3 and contrast ×1.1 follow for every pixel.
                    normalR = gray + 1.3f * (normalR - gray);
                    normalG = gray + 1.3f * (normalG - gray);
                    normalB = gray + 1.3f * (normalB - gray);

                    // 应用对比度曲线
                    normalR = (normalR - 0.5f) * 1.1f + 0.5f;
                    normalG = (normalG - 0.5f) * 1.1f + 0.5f;
                    normalB = (normalB - 0.5f) * 1.1f + 0.5f;

                    // 转换回0-255范围
                    d[0] = (byte)(Math.Min(255, Math.Max(0, normalB * 255)));
                    d[1] = (byte)(Math.Min(255, Math.Max(0, normalG * 255)));
                    d[2] = (byte)(Math.Min(255, Math.Max(0, normalR * 255)));

                    if (bytesPerPixel == 4)
                        d[3] = s[3]; // Alpha
                }
            });
        }

        /// <summary>
        /// 建筑摄影效果 - 线条清晰、对比度高
        /// </summary>
        private static unsafe void ApplyArchitectureEffect(byte[] source, byte[] result, int pixelCount, int bytesPerPixel)
        {
            Parallel.For(0, pixelCount, i =>
            {
                fixed (byte* src = source)
                fixed (byte* dst = result)
                {
                    int idx = i * bytesPerPixel;
                    byte* s = src + idx;
                    byte* d = dst + idx;

                    // 规范化颜色到0-1范围
                    float normalB = s[0] / 255.0f;
                    float normalG = s[1] / 255.0f;
                    float normalR = s[2] / 255.0f;

                    // 降低饱和度以突出线条
                    float gray = 0.299f * normalR + 0.587f * normalG + 0.114f * normalB;
                    // Halves saturation, then applies contrast ×1.4 about 0.5, then trims red by
                    // 2% and raises blue by 2% with a cap at 1. Other values are clamped only when
                    // written.
                    normalR = gray + 0.5f * (normalR - gray);
                    normalG = gray + 0.5f * (normalG - gray);
                    normalB = gray + 0.5f * (normalB - gray);

                    // 增加对比度
                    normalR = (normalR - 0.5f) * 1.4f + 0.5f;
                    normalG = (normalG - 0.5f) * 1.4f + 0.5f;
                    normalB = (normalB - 0.5f) * 1.4f + 0.5f;

                    // 调整色调偏移 - 让色彩更中性
                    normalR *= 0.98f;  // 略微降低红色
                    normalB = Math.Min(1.0f, normalB * 1.02f); // 略微增加蓝色

                    // 转换回0-255范围
                    d[0] = (byte)(Math.Min(255, Math.Max(0, normalB * 255)));
                    d[1] = (byte)(Math.Min(255, Math.Max(0, normalG * 255)));
                    d[2] = (byte)(Math.Min(255, Math.Max(0, normalR * 255)));

                    if (bytesPerPixel == 4)
                        d[3] = s[3]; // Alpha
                }
            });
        }

        /// <summary>
        /// 斜移摄影效果 - 人物清晰，周围虚化
        /// </summary>
        private static unsafe void ApplyTiltShiftEffect(byte[] source, byte[] result, int width, int height, int bytesPerPixel)
        {
            System.Buffer.BlockCopy(source, 0, result, 0, source.Length);
            // Blurred copy of the source, used as the out-of-focus layer.
            byte[] blurredData = new byte[source.Length];
            ApplyGaussianBlurFilter(source, blurredData, width, height, bytesPerPixel);

            // 焦点中心区域
            int focusY = height / 2;
            // The sharp band is centred on the middle row, and blur reaches full strength a
            // quarter of the height away. Example: height 400 gives centre 200 and span 100; row
            // 250 mixes half and half, and rows up to 100 or from 300 on are fully blurred.
            int focusHeight = height / 4;

            Parallel.For(0, height, y =>
            {
                fixed (byte* src = source)
                fixed (byte* blur = blurredData)
                fixed (byte* dst = result)
                {
                    for (int x = 0; x < width; x++)
                    {
                        int idx = (y * width + x) * bytesPerPixel;

                        // 计算与焦点的距离
                        float disty = Math.Abs(y - focusY) / (float)focusHeight;
                        disty = Math.Min(1.0f, disty);

                        // 混合原图和模糊图
                        for (int c = 0; c < 3; c++)
                        {
                            // Linear mix per channel with weights summing to 1, so the value stays
                            // within 0..255 before the cast.
                            dst[idx + c] = (byte)(src[idx + c] * (1.0f - disty) + blur[idx + c] * disty);
                        }

                        if (bytesPerPixel == 4)
                            dst[idx + 3] = src[idx + 3]; // Alpha
                    }
                }
            });
        }

        /// <summary>
        /// 鱼眼效果 - 广角镜头扭曲效果
        /// </summary>
        private static unsafe void ApplyFisheyeEffect(byte[] source, byte[] result, int width, int height, int bytesPerPixel)
        {
            float centerX = width / 2.0f;
            float centerY = height / 2.0f;
            // The effect circle is the largest one centred in the image. Everything outside it
            // becomes zero in every byte, alpha included.
            float radius = Math.Min(centerX, centerY);

            Parallel.For(0, height, y =>
            {
                fixed (byte* src = source)
                fixed (byte* dst = result)
                {
                    for (int x = 0; x < width; x++)
                    {
                        float dx = x - centerX;
                        float dy = y - centerY;

                        float distance = (float)Math.Sqrt(dx * dx + dy * dy);

                        // Inside the circle, each output pixel samples a point pulled toward the
                        // centre by 1 − 0.5·(d/r)², which enlarges the middle. Example: r = 100
                        // and d = 50 give factor 0.875, so the pixel samples 43.75 pixels from the
                        // centre, truncated to whole coordinates.
                        if (distance < radius)
                        {
                            // 计算畸变系数
                            float factor = 1.0f - (distance / radius) * (distance / radius) * 0.5f;

                            // 计算源图像中的映射位置
                            int srcX = (int)(centerX + dx * factor);
                            int srcY = (int)(centerY + dy * factor);

                            // 确保在图像范围内
                            srcX = Math.Max(0, Math.Min(width - 1, srcX));
                            srcY = Math.Max(0, Math.Min(height - 1, srcY));

                            // 源像素和目标像素索引
                            int srcIdx = (srcY * width + srcX) * bytesPerPixel;
                            int dstIdx = (y * width + x) * bytesPerPixel;

                            // 复制像素
                            for (int i = 0; i < bytesPerPixel; i++)
                            {
                                // All bytes of the pixel are copied, so alpha moves with the
                                // colour.
                                dst[dstIdx + i] = src[srcIdx + i];
                            }
                        }
                        else
                        {
                            // 如果超出半径，设为黑色
                            int dstIdx = (y * width + x) * bytesPerPixel;
                            for (int i = 0; i < bytesPerPixel; i++)
                            {
                                dst[dstIdx + i] = 0;
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// 磨砂效果 - 去除高光细节，创造磨砂质感
        /// </summary>
        private static unsafe void ApplyMatteEffect(byte[] source, byte[] result, int pixelCount, int bytesPerPixel)
        {
            Parallel.For(0, pixelCount, i =>
            {
                fixed (byte* src = source)
                fixed (byte* dst = result)
                {
                    int idx = i * bytesPerPixel;
                    byte* s = src + idx;
                    byte* d = dst + idx;

                    // 规范化颜色到0-1范围
                    float normalB = s[0] / 255.0f;
                    float normalG = s[1] / 255.0f;
                    float normalR = s[2] / 255.0f;

                    // 压缩高光
                    normalB = normalB > 0.7f ? 0.7f + ((normalB - 0.7f) * 0.3f) : normalB;
                    // Channels above 0.7 keep only 30% of the excess, so 1.0 becomes 0.79; lower
                    // values pass unchanged.
                    normalG = normalG > 0.7f ? 0.7f + ((normalG - 0.7f) * 0.3f) : normalG;
                    normalR = normalR > 0.7f ? 0.7f + ((normalR - 0.7f) * 0.3f) : normalR;

                    // 降低对比度，添加灰度感
                    normalR = (normalR - 0.5f) * 0.8f + 0.5f;
                    // Contrast 0.8 followed by ×0.95 + 0.03 lifts black to 0.125 (byte 31) and
                    // brings white down to about 0.725 (byte 184).
                    normalG = (normalG - 0.5f) * 0.8f + 0.5f;
                    normalB = (normalB - 0.5f) * 0.8f + 0.5f;

                    // 添加磨砂质感
                    normalR = normalR * 0.95f + 0.03f;
                    normalG = normalG * 0.95f + 0.03f;
                    normalB = normalB * 0.95f + 0.03f;

                    // 转换回0-255范围
                    d[0] = (byte)(Math.Min(255, Math.Max(0, normalB * 255)));
                    d[1] = (byte)(Math.Min(255, Math.Max(0, normalG * 255)));
                    d[2] = (byte)(Math.Min(255, Math.Max(0, normalR * 255)));

                    if (bytesPerPixel == 4)
                        d[3] = s[3]; // Alpha
                }
            });
        }

        /// <summary>
        /// 美颜模糊效果 - 特定数据处理获得柔和视觉感受
        /// </summary>
        private static unsafe void ApplySoftFocusEffect(byte[] source, byte[] result, int width, int height, int bytesPerPixel)
        {
            // 创建模糊图像
            byte[] blurred = new byte[source.Length];
            ApplyGaussianBlurFilter(source, blurred, width, height, bytesPerPixel);

            // 混合原图和模糊图
            Parallel.For(0, width * height, i =>
            {
                // Each pixel mixes its own bytes with the same pixel of the blurred copy.
                // Luminance uses Rec. 601 weights with byte 0 as blue.
                fixed (byte* src = source)
                fixed (byte* blur = blurred)
                fixed (byte* dst = result)
                {
                    int idx = i * bytesPerPixel;
                    byte* s = src + idx;
                    byte* b = blur + idx;
                    byte* d = dst + idx;

                    // 计算亮度 (类似于光晕)
                    float luminance = (*s * 0.114f + s[1] * 0.587f + s[2] * 0.299f) / 255.0f;

                    // 混合图像（亮的地方更多模糊，暗的地方保留细节）
                    for (int c = 0; c < 3; c++)
                    {
                        float normalOrig = s[c] / 255.0f;
                        float normalBlur = b[c] / 255.0f;

                        // 实现类似光晕的效果
                        float blendedValue = 1.0f - (1.0f - normalOrig) * (1.0f - normalBlur); // 屏幕混合模式
                        // The screen blend 1 − (1 − a)(1 − b) is never darker than either input;
                        // 0.5 with 0.5 gives 0.75.
                        float lightBlend = 0.0f;

                        // lightBlend is 0 up to luminance 0.5. Above that it is the square of the
                        // excess over 0.5 scaled to 0..1: luminance 0.75 gives 0.25, and 1.0 gives
                        // 1.
                        if (luminance > 0.5f)
                        {
                            // 亮区使用更多模糊
                            lightBlend = (luminance - 0.5f) * 2.0f;
                            lightBlend = lightBlend * lightBlend; // 平方曲线更柔和
                        }

                        // The base mix is 50% original, 20% blur and 30% screen, and bright pixels
                        // move up to 40% further toward the screen value. Example: a flat 0.5
                        // everywhere gives 0.575, then ×1.08 + 0.015 = 0.636, written as 162.
                        float finalValue = normalOrig * 0.5f + normalBlur * 0.2f + blendedValue * 0.3f;
                        float adjustedValue = finalValue * (1.0f - lightBlend * 0.4f) + blendedValue * lightBlend * 0.4f;

                        // 轻微提亮
                        adjustedValue = adjustedValue * 1.08f + 0.015f;

                        // 添加轻微的粉色调和白色光晕
                        if (luminance > 0.75f)
                        {
                            // Above luminance 0.75, a glow factor of 0..1 adds up to 0.02 to byte
                            // 2 and up to 0.015 to byte 0.
                            float glowFactor = (luminance - 0.75f) * 4.0f;
                            if (c == 2) // 红色通道
                                adjustedValue += glowFactor * 0.02f;
                            if (c == 0) // 蓝色通道
                                adjustedValue += glowFactor * 0.015f;
                        }

                        d[c] = (byte)(Math.Min(255, Math.Max(0, adjustedValue * 255)));
                    }

                    if (bytesPerPixel == 4)
                        d[3] = s[3]; // Alpha
                }
            });
        }




        /// <summary>
        /// Apply edge detection filter highly optimized version
        /// </summary>
        private static unsafe void ApplyEdgeDetectionFilter(byte[] source, byte[] result, int width, int height, int bytesPerPixel)
        {
            // Sobel operators - horizontal and vertical
            int[,] sobelX = new int[,]
            {
                { -1, 0, 1 },
                { -2, 0, 2 },
                { -1, 0, 1 }
            };

            int[,] sobelY = new int[,]
            {
                { -1, -2, -1 },
                { 0, 0, 0 },
                { 1, 2, 1 }
            };

            // Only rows and columns 1 to size−2 are processed, so every 3×3 read stays inside the
            // image. The outer border of result keeps whatever it held, which is zero for the
            // arrays from ApplyFilter and ApplyNeonEffect.
            Parallel.For(1, height - 1, y =>
            {
                for (int x = 1; x < width - 1; x++)
                {
                    int gx = 0;
                    int gy = 0;

                    // Apply convolution
                    for (int ky = -1; ky <= 1; ky++)
                    {
                        for (int kx = -1; kx <= 1; kx++)
                        {
                            int pos = ((y + ky) * width + (x + kx)) * bytesPerPixel;
                            // Sobel runs on the plain average of the three bytes, not on a
                            // weighted luma.
                            int gray = (source[pos] + source[pos + 1] + source[pos + 2]) / 3;

                            gx += gray * sobelX[ky + 1, kx + 1];
                            gy += gray * sobelY[ky + 1, kx + 1];
                        }
                    }

                    // Calculate magnitude of gradient
                    int magnitude = (int)Math.Sqrt(gx * gx + gy * gy);
                    // The gradient magnitude is capped at 255. A sharp vertical step from 0 to 255
                    // gives gx = 1020 and is written as 255; a flat region gives 0.
                    magnitude = Math.Min(255, magnitude);

                    // Alpha at the same position is copied from source.
                    int resultPos = (y * width + x) * bytesPerPixel;
                    result[resultPos] = (byte)magnitude;     // B
                    result[resultPos + 1] = (byte)magnitude; // G
                    result[resultPos + 2] = (byte)magnitude; // R

                    if (bytesPerPixel == 4)
                        result[resultPos + 3] = source[resultPos + 3]; // Alpha
                }
            });
        }

        /// <summary>
        /// Convert compressed format to RGB format
        /// </summary>
        private static byte[] ConvertCompressedToRgb(byte[] compressedBytes, int width, int height)
        {
            // Any decoding or locking exception is swallowed and reported as null, which
            // ApplyFilter turns into returning the input unchanged.
            try
            {
                using (MemoryStream ms = new MemoryStream(compressedBytes))
                {
                    // An image that is not a Bitmap, such as a metafile, casts to null and is
                    // reported the same way.
                    using (Bitmap bitmap = System.Drawing.Image.FromStream(ms) as Bitmap)
                    {
                        if (bitmap == null)
                            return null;

                        // Lock as 32bpp ARGB so every source format yields 4 bytes per pixel
                        BitmapData bitmapData = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height),
                            ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

                        // Handle stride properly (could be negative for bottom-up DIB)
                        int stride = Math.Abs(bitmapData.Stride);
                        // In memory the locked 32bpp copy is B, G, R, A. The buffer takes stride ×
                        // height bytes, using the absolute value of the stride.
                        int dataSize = stride * bitmap.Height;
                        byte[] originalRgbBytes = new byte[dataSize];

                        System.Runtime.InteropServices.Marshal.Copy(bitmapData.Scan0, originalRgbBytes, 0, dataSize);
                        // Pixel data is copied out before unlocking, so the loops below work only
                        // on the managed copy.
                        bitmap.UnlockBits(bitmapData);

                        // Convert to RGBA format
                        byte[] rgbaBytes = new byte[bitmap.Width * bitmap.Height * 4];

                        // Repacks rows into a tightly packed buffer of width × 4 bytes per row.
                        // Both branches copy the four bytes unchanged, so the output keeps the B,
                        // G, R, A order the effects expect.
                        for (int y = 0; y < bitmap.Height; y++)
                        {
                            for (int x = 0; x < bitmap.Width; x++)
                            {
                                // Get source pixel (handling potential bottom-up DIB ordering)
                                int srcPos = y * stride + x * 4;

                                // Calculate destination pixel
                                int dstPos = ((y * bitmap.Width) + x) * 4;

                                // Handle different pixel formats
                                if (bitmap.PixelFormat == PixelFormat.Format32bppArgb)
                                {
                                    rgbaBytes[dstPos] = originalRgbBytes[srcPos];
                                    rgbaBytes[dstPos + 1] = originalRgbBytes[srcPos + 1];
                                    rgbaBytes[dstPos + 2] = originalRgbBytes[srcPos + 2];
                                    rgbaBytes[dstPos + 3] = originalRgbBytes[srcPos + 3];
                                }
                                else
                                {
                                    rgbaBytes[dstPos] = originalRgbBytes[srcPos];     // B
                                    rgbaBytes[dstPos + 1] = originalRgbBytes[srcPos + 1]; // G
                                    rgbaBytes[dstPos + 2] = originalRgbBytes[srcPos + 2]; // R
                                    rgbaBytes[dstPos + 3] = originalRgbBytes[srcPos + 3]; // A
                                }
                            }
                        }

                        return rgbaBytes;
                    }
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Convert RGB format to compressed format (as JPEG)
        /// </summary>
        private static byte[] ConvertRgbToCompressed(byte[] rgbBytes, int width, int height)
        {
            try
            {
                // Null data or non-positive dimensions return the input as it is.
                if (rgbBytes == null || width <= 0 || height <= 0)
                    return rgbBytes;

                // Detect the byte format based on array length
                int pixelCount = width * height;
                // Bytes per pixel are inferred from the length. On the decode path the buffer
                // holds exactly 4 per pixel, so the 4-byte branch is the one taken there.
                int bytesPerPixel = rgbBytes.Length / pixelCount;

                if (bytesPerPixel != 3 && bytesPerPixel != 4)
                    return rgbBytes; // Unsupported format

                // Create a proper Bitmap from the RGB(A) bytes
                using (Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb))
                {
                    Rectangle rect = new Rectangle(0, 0, width, height);
                    // Locking write-only exposes the bitmap's 32bpp buffer. The finally block
                    // releases it even if the copy throws.
                    BitmapData bitmapData = bitmap.LockBits(rect, ImageLockMode.WriteOnly, bitmap.PixelFormat);

                    try
                    {
                        // Properly handle the stride
                        int stride = Math.Abs(bitmapData.Stride);
                        // dataArray is sized from the stride, so each row starts at the bitmap's
                        // own row pitch.
                        byte[] dataArray = new byte[stride * height];

                        // Copy RGB(A) data properly handling stride and format
                        for (int y = 0; y < height; y++)
                        {
                            for (int x = 0; x < width; x++)
                            {
                                int srcIndex = (y * width + x) * bytesPerPixel;
                                int dstIndex = y * stride + x * 4; // 32-bit RGBA format

                                if (bytesPerPixel == 4)
                                {
                                    // Already RGBA format, copy directly
                                    dataArray[dstIndex] = rgbBytes[srcIndex];
                                    // Bytes are copied in order, so B, G, R, A data lands in the
                                    // bitmap's B, G, R, A layout.
                                    dataArray[dstIndex + 1] = rgbBytes[srcIndex + 1];
                                    dataArray[dstIndex + 2] = rgbBytes[srcIndex + 2];
                                    dataArray[dstIndex + 3] = rgbBytes[srcIndex + 3];
                                }
                                else // bytesPerPixel == 3
                                {
                                    // RGB format, add alpha channel
                                    dataArray[dstIndex] = rgbBytes[srcIndex];           // R
                                    // Three-byte pixels get an opaque alpha of 255.
                                    dataArray[dstIndex + 1] = rgbBytes[srcIndex + 1];   // G
                                    dataArray[dstIndex + 2] = rgbBytes[srcIndex + 2];   // B
                                    dataArray[dstIndex + 3] = 255;                      // Alpha (fully opaque)
                                }
                            }
                        }

                        // Copy the data to the bitmap
                        System.Runtime.InteropServices.Marshal.Copy(dataArray, 0, bitmapData.Scan0, dataArray.Length);
                    }
                    finally
                    {
                        bitmap.UnlockBits(bitmapData);
                    }

                    // Save as JPEG in memory stream
                    using (MemoryStream ms = new MemoryStream())
                    {
                        // Encoded with GDI+'s JPEG encoder and no encoder parameters. JPEG stores
                        // no alpha, so transparency is lost in the returned bytes.
                        bitmap.Save(ms, ImageFormat.Jpeg);
                        return ms.ToArray();
                    }
                }
            }
            catch (Exception ex)
            {
                try
                {

                    // A failure while logging is itself caught and logged again with both
                    // messages, so the method still falls back to returning its input.
                    Loger.error($"ConvertRgbToCompressed error: {ex}");
                }
                catch (Exception ex1)
                {

                    Loger.error($"[紧急] Loger失败: {ex1.Message}, 原始错误: {ex}");
                }

                return rgbBytes; // Return original RGB bytes if conversion fails
            }
        }

        /// <summary>
        /// Apply filter to camera bitmap (in-place operation)
        /// </summary>
        public static void ApplyFilterInPlace(byte[] bytes, int width, int height, FilterType filterType, string filterName, float parameter = 1.0f)
        {
            // Runs the normal pipeline, then copies bytes.Length bytes of the result back into the
            // caller's array. For raw input the result has exactly that length, so every pixel is
            // replaced. When ApplyFilter returns the input array itself, the copy goes onto itself
            // and changes nothing.
            var result = ApplyFilter(bytes, width, height, filterType, filterName, parameter);
            Buffer.BlockCopy(result, 0, bytes, 0, bytes.Length);
        }

        /// <summary>
        /// 获取自定义滤镜效果
        /// </summary>
        /// <param name="cr_palete">自定义调色板</param>
        /// <param name="cr_task">查询颜色</param>
        /// <returns></returns>
        private static unsafe Color get_effect_color(Color[] cr_palete, Color cr_task)
        {
            // Same palette lookup as ProcessPixelRange, on Color values. For an opaque colour,
            // diff is the 24-bit RGB value, idx is its palette entry and mod is the 0..15 weight
            // toward a neighbour.
            int crArgb = cr_task.ToArgb();
            int diff = crArgb - crBase;
            int idx = diff >> 4;               // diff / 16
            int mod = diff & stepMask;         // diff % 16

            // 超出调色板范围，直接返回原色
            if (idx >= cr_palete.Length)
                return cr_task;

            // Pinning the array lets col0 and col1 address neighbouring entries by pointer
            // arithmetic.
            fixed (Color* palPtr = cr_palete)
            {
                Color* col0 = palPtr + idx;

                // 无需插值：整组颜色，直接返回
                if (mod == 0)
                {
                    return *col0;
                }

                // 需要插值：判断相邻颜色
                Color* col1;
                // Entries 15, 31, 47, ... blend back toward the previous entry, which always
                // exists for them. Other entries blend forward, or with themselves at the last
                // entry.
                bool isModGroup = (idx + 1) % stepGroup == 0;
                if (isModGroup)
                {
                    // 当前组是一个变化过渡组，应该和前一个组比较
                    col1 = col0 - 1;
                }
                else
                {
                    // 当前组是等色渐变组
                    col1 = (idx + 1 < cr_palete.Length) ? col0 + 1 : col0;
                }

                int argb0 = col0->ToArgb(), argb1 = col1->ToArgb();

                // Only R, G and B are used. Color.FromArgb with three arguments sets alpha to 255,
                // so the result is opaque whatever the palette entry's alpha.
                int r0 = (argb0 >> 16) & 0xFF;
                int g0 = (argb0 >> 8) & 0xFF;
                int b0 = argb0 & 0xFF;

                int r1 = (argb1 >> 16) & 0xFF;
                int g1 = (argb1 >> 8) & 0xFF;
                int b1 = argb1 & 0xFF;

                // 计算插值
                int dr, dg, db, br, bg, bb;
                if (isModGroup)
                {
                    dr = r0 - r1;
                    dg = g0 - g1;
                    db = b0 - b1;
                    br = r1;
                    bg = g1;
                    bb = b1;
                }
                else
                {
                    dr = r1 - r0;
                    dg = g1 - g0;
                    db = b1 - b0;
                    br = r0;
                    bg = g0;
                    bb = b0;
                }

                // Rounded linear blend, as in ProcessPixelRange: base 100, target 132 and mod 8
                // give 100 + ((32 × 8 + 8) >> 4) = 100 + 16 = 116.
                int nr = br + ((dr * mod + 8) >> 4);
                int ng = bg + ((dg * mod + 8) >> 4);
                int nb = bb + ((db * mod + 8) >> 4);

                nr = nr > 255 ? 255 : (nr < 0 ? 0 : nr);
                ng = ng > 255 ? 255 : (ng < 0 ? 0 : ng);
                nb = nb > 255 ? 255 : (nb < 0 ? 0 : nb);

                return Color.FromArgb(nr, ng, nb);
            }
        }

        /// <summary>
        /// 自定义滤镜效果
        /// </summary>
        /// <param name="fname"></param>
        /// <returns></returns>
        private static unsafe Color[] get_effect_dict_byname_ext1(string fname)
        {
            // The data file and its text index both sit in a fixed subfolder of the application
            // base directory. Without the index the name cannot be resolved, and null is returned.
            string filePath = AppDomain.CurrentDomain.BaseDirectory + @"cache-cfg\m01.eff";
            string infoFn = AppDomain.CurrentDomain.BaseDirectory + @"cache-cfg\m01.inf";
            // 读取索引文件
            if (!File.Exists(infoFn))
                return null;
            // 提取单个文件
            if (File.Exists(infoFn))
            {
                // 加载索引文件
                if (fileSegments == null || fileSegments.Count == 0)
                {
                    // The index is read once and kept in fileSegments. It is read again only while
                    // that list is null or empty, so later edits to the index file are not picked
                    // up. A parse exception here propagates to ApplyFilter's catch.
                    fileSegments = LoadSegmentInfo(infoFn);
                }
            }

            // Names match exactly and case-sensitively; with duplicate names, the first segment in
            // the index wins.
            var seg = fileSegments.FirstOrDefault(a => a.FileName == fname);
            if (seg == null) return null;

            // The segment's bytes are an encoded image, decoded by GDI+ on the next line.
            byte[] fileBytes = ExtractFile(filePath, seg);
            if (fileBytes == null) return null;
            var rgbaBmp = Image.FromStream(new MemoryStream(fileBytes)) as Bitmap;

            // 锁定图像数据
            LockBitmap lockBitmap = new LockBitmap(rgbaBmp);
            // The loop below reads 4 bytes per pixel from LockBitmap.Pixels, in B, G, R, A order.
            lockBitmap.LockBits(ImageLockMode.ReadWrite);

            // The palette length is the decoded image's width × height. ProcessPixelRange treats
            // entry n as the colour for packed RGB values 16n to 16n + 15.
            int total = lockBitmap.Width * lockBitmap.Height;
            Color[] palette = new Color[total];
            byte[] src_bytes = lockBitmap.Pixels;
            fixed (byte* srcBase = src_bytes)
            fixed (Color* pal = palette)
            {
                byte* sPtr = srcBase;
                for (int i = 0; i < total; i++)
                {
                    // BGRA -> ARGB
                    byte b = *sPtr++;
                    byte g = *sPtr++;
                    byte r = *sPtr++;
                    byte a = *sPtr++;
                    // Stored as Color for get_effect_color. The image's alpha is kept here, but
                    // neither lookup uses it.
                    pal[i] = Color.FromArgb(a, r, g, b);
                }
            }
            // The bits are unlocked and the bitmap disposed once the colours are in managed
            // arrays.
            lockBitmap.UnlockBits();
            rgbaBmp.Dispose();

            int len = palette.Length;
            // The shared paleteArgb is replaced here, before ApplyFilterByName_Ext1 stores the
            // returned array, so on a successful load the two caches change together.
            paleteArgb = new uint[len];
            for (int j = 0; j < len; j++)
            {
                // ToArgb puts A in bits 24–31, R in 16–23, G in 8–15 and B in 0–7, which is the
                // layout ProcessPixelRange unpacks.
                paleteArgb[j] = (uint)palette[j].ToArgb();
            }
            return palette;
        }



        /// <summary>
        /// Output dictionary
        /// </summary>
        private static Dictionary<Color, Color> palete_color_dict = new Dictionary<Color, Color>();

        // 文件配置索引
        private static List<FileSegmentInfo> fileSegments = new List<FileSegmentInfo>();

        /// <summary>
        /// 加载索引文件
        /// </summary>
        /// <param name="infoFilePath"></param>
        /// <returns></returns>
        public static List<FileSegmentInfo> LoadSegmentInfo(string infoFilePath)
        {
            // Each index line has the form name|start|length, and lines with any other number of
            // fields are skipped. Example: "sky|0|4096" yields a segment named sky covering bytes
            // 0..4095 of the data file.
            List<FileSegmentInfo> segments = new List<FileSegmentInfo>();

            // A missing file yields null rather than an empty list; get_effect_dict_byname_ext1
            // checks that the file exists first.
            if (!File.Exists(infoFilePath))
                return null;

            using (StreamReader reader = new StreamReader(infoFilePath))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    // 按照|分隔符拆分每行
                    string[] parts = line.Split('|');
                    if (parts.Length == 3)
                    {
                        // long.Parse throws on a malformed number, which aborts the whole load. On
                        // the Ext_1 path that exception reaches ApplyFilter's catch, and the input
                        // is returned.
                        segments.Add(new FileSegmentInfo(
                            parts[0],
                            long.Parse(parts[1]),
                            long.Parse(parts[2])
                        ));
                    }
                }
            }

            return segments;
        }

        /// <summary>
        /// 提取单个文件
        /// </summary>
        /// <param name="mergedFilePath">内存文件流</param>
        /// <param name="segmentInfo">段落文件起始和长度</param>
        /// <returns></returns>
        public static byte[] ExtractFile(
            string mergedFilePath,
            FileSegmentInfo segmentInfo)
        {
            // Opens the merged file read-only on each call, seeks to the segment start, and reads
            // ByteLength bytes with one Read call into a new buffer.
            using (FileStream fs = new FileStream(
                mergedFilePath,
                FileMode.Open,
                FileAccess.Read))
            {
                // 定位到文件开始位置 
                fs.Seek(segmentInfo.StartPosition, SeekOrigin.Begin);

                // 读取文件内容
                byte[] fileBytes = new byte[segmentInfo.ByteLength];
                fs.Read(fileBytes, 0, (int)segmentInfo.ByteLength);

                return fileBytes;
            }
        }

        /// <summary>
        /// The uint form of the current Ext_1 palette, read by every ProcessPixelRange range. It
        /// starts empty, and get_effect_dict_byname_ext1 replaces it on each load that finds a
        /// segment.
        /// </summary>
        private static uint[] paleteArgb = new uint[0];
        #endregion
    }
}
