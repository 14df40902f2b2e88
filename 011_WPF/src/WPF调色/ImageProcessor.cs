/*
 * Applies a fixed chain of per-pixel color adjustments to an image. Byte input is decoded into a
 * frozen BitmapSource, converted to a 32-bit BGRA buffer, split into horizontal bands that
 * ProcessRows handles in parallel, and rebuilt as a Bgra32 BitmapSource that is encoded back to
 * PNG, JPEG or BMP. ProcessRows runs its steps in one order for every pixel on 0 to 1 channel
 * values, using the RGB and HSL helpers for the saturation, highlight, shadow and color-reduction
 * steps. Errors other than out-of-memory are logged and give back the input image.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace WPF调色
{
    public class ImageProcessor
    {
        private Random random = new Random();

        /// <summary>
        /// Returns null for a null source, and the source itself for zero-size images, copy
        /// failures or other errors; OutOfMemoryException is logged and rethrown. Alpha passes
        /// through untouched and the source DPI is kept.
        /// </summary>
        public BitmapSource ProcessImage(BitmapSource source, ImageAdjustments adjustments)
        {
            try
            {
                if (source == null)
                    return null;

                // 如果参数为空，创建默认参数
                if (adjustments == null)
                    adjustments = new ImageAdjustments();

                int width = source.PixelWidth;
                int height = source.PixelHeight;

                // 验证图像尺寸
                if (width <= 0 || height <= 0)
                {
                    LogerImg.error("Invalid image dimensions");
                    return source;
                }

                // 计算步长 - 32位图像每行像素数 * 4字节
                int stride = width * 4;

                // 分配内存
                byte[] pixels = new byte[height * stride];

                // 复制像素
                try
                {
                    // ProcessRows reads every pixel as four bytes B,G,R,A, and the result is
                    // created as Bgra32. The source is therefore converted to Bgra32 before copying.
                    new FormatConvertedBitmap(source, PixelFormats.Bgra32, null, 0).CopyPixels(pixels, stride, 0);
                }
                catch (Exception ex)
                {
                    LogerImg.error("Failed to copy pixels: " + ex.Message);
                    return source;
                }

                // 多线程处理（限制核心数量避免过度并行导致内存问题）
                int cores = Math.Min(Environment.ProcessorCount, 8);
                // Each band gets height / cores rows and the last band also takes the remainder.
                // For height 10 and 8 cores each band has 1 row and the last covers rows 7 to 9;
                // for height 5 the quotient is 0, so only the last band works and covers all rows.
                // Bands never overlap, so threads write disjoint parts of pixels.
                int rowsPerCore = height / cores;

                try
                {
                    Parallel.For(0, cores, coreIndex =>
                    {
                        int startY = coreIndex * rowsPerCore;
                        int endY = coreIndex == cores - 1 ? height : (coreIndex + 1) * rowsPerCore;

                        ProcessRows(pixels, stride, width, startY, endY, adjustments);
                    });
                }
                catch (AggregateException ae)
                {
                    // 处理并行处理中的异常
                    foreach (var ex in ae.InnerExceptions)
                    {
                        LogerImg.error("Parallel processing error: " + ex.Message);
                    }
                    // 回退到单线程处理
                    ProcessRows(pixels, stride, width, 0, height, adjustments);
                }

                // 创建新的 BitmapSource
                return BitmapSource.Create(width, height, source.DpiX, source.DpiY,
                    PixelFormats.Bgra32, null, pixels, stride);
            }
            catch (OutOfMemoryException)
            {
                LogerImg.error("Out of memory while processing image");
                throw;
            }
            catch (Exception ex)
            {
                LogerImg.error("Image processing failed: " + ex.Message);
                return source; // 返回原始图像
            }
        }

        /// <summary>
        /// With two arguments this overload is chosen over the one with optional parameters, so
        /// two-argument calls always produce PNG.
        /// </summary>
        public byte[] ProcessImage(byte[] imageData, ImageAdjustments adjustments)
        {
            if (imageData == null || imageData.Length == 0)
                return imageData;

            try
            {
                // 将字节数组转换为BitmapSource
                BitmapSource source = ConvertBytesToBitmapSource(imageData);

                // 处理图像
                BitmapSource processedSource = ProcessImage(source, adjustments);

                // 将处理后的图像转换回字节数组
                return ConvertBitmapSourceToBytes(processedSource);
            }
            catch (Exception ex)
            {
                LogerImg.error("Failed to process image from byte array: " + ex.Message);
                return imageData; // 返回原始图像
            }
        }

        /// <summary>
        /// Format and quality only affect encoding; the pixel work is the same as in the PNG-only
        /// overload. Null or empty input comes back as is without decoding.
        /// </summary>
        public byte[] ProcessImage(byte[] imageData, ImageAdjustments adjustments, string outputFormat = "png", int jpegQuality = 95)
        {
            if (imageData == null || imageData.Length == 0)
                return imageData;

            try
            {
                // 将字节数组转换为BitmapSource
                BitmapSource source = ConvertBytesToBitmapSource(imageData);

                // 处理图像
                BitmapSource processedSource = ProcessImage(source, adjustments);

                // 将处理后的图像转换回字节数组（指定格式）
                return ConvertBitmapSourceToBytes(processedSource, outputFormat, jpegQuality);
            }
            catch (Exception ex)
            {
                LogerImg.error("Failed to process image from byte array: " + ex.Message);
                return imageData; // 返回原始图像
            }
        }

        // 将字节数组转换为BitmapSource
        private BitmapSource ConvertBytesToBitmapSource(byte[] imageData)
        {
            // OnLoad makes the decoder read the whole stream during EndInit, so the bitmap stays
            // valid after the using block disposes the stream; Freeze lets other threads read it.
            using (var stream = new System.IO.MemoryStream(imageData))
            {
                BitmapImage bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.StreamSource = stream;
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.EndInit();
                bitmapImage.Freeze();
                return bitmapImage;
            }
        }

        // 将BitmapSource转换回字节数组（默认PNG格式）
        private byte[] ConvertBitmapSourceToBytes(BitmapSource bitmapSource)
        {
            // Null can reach here only from a null source given to ProcessImage, and the result is
            // then null rather than the input bytes.
            if (bitmapSource == null)
                return null;

            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmapSource));

            using (var ms = new System.IO.MemoryStream())
            {
                encoder.Save(ms);
                return ms.ToArray();
            }
        }

        // 将BitmapSource转换回字节数组（指定格式）
        private byte[] ConvertBitmapSourceToBytes(BitmapSource bitmapSource, string format, int jpegQuality)
        {
            if (bitmapSource == null)
                return null;

            BitmapEncoder encoder;

            // 根据格式选择编码器
            switch (format?.ToLower())
            {
                case "jpg":
                case "jpeg":
                    encoder = new JpegBitmapEncoder { QualityLevel = Math.Max(1, Math.Min(100, jpegQuality)) };
                    break;
                case "bmp":
                    encoder = new BmpBitmapEncoder();
                    break;
                case "png":
                default:
                    encoder = new PngBitmapEncoder();
                    break;
            }

            encoder.Frames.Add(BitmapFrame.Create(bitmapSource));

            using (var ms = new System.IO.MemoryStream())
            {
                encoder.Save(ms);
                return ms.ToArray();
            }
        }

        // 处理行的方法
        private void ProcessRows(byte[] pixels, int stride, int width, int startY, int endY, ImageAdjustments adjustments)
        {
            // 预计算参数
            double brightness = adjustments.Brightness; // 使用原始值，不除以255
            // Contrast becomes a slope around mid-gray: 0.5 gives 1.5, 0 gives 1 and -1 gives 0,
            // which flattens every channel to 0.5. Brightness is added directly on the 0 to 1
            // scale, so 0.2 adds a fifth of full range.
            double contrast = adjustments.Contrast + 1.0;

            // 预计算参数是否需要应用
            bool applyBrightness = Math.Abs(brightness) > 0.001;
            // Steps tested with Math.Abs work in both directions; the rest, such as shadows, fade,
            // clarity, sharpness, vignette, grain and aberration, only run for positive values, so
            // negative values there have no effect.
            bool applyContrast = Math.Abs(adjustments.Contrast) > 0.001;
            bool applyHighlights = Math.Abs(adjustments.Highlights) > 0.001;
            bool applyShadows = adjustments.Shadows > 0.001;
            bool applyFade = adjustments.Fade > 0.001;
            bool applySaturation = Math.Abs(adjustments.Saturation) > 0.001;
            bool applyTemperature = Math.Abs(adjustments.Temperature) > 0.001;
            bool applyTint = Math.Abs(adjustments.Tint) > 0.001;
            bool applyClarity = adjustments.Clarity > 0.001;
            bool applySharpness = adjustments.Sharpness > 0.001;
            bool applyVignette = adjustments.Vignette > 0.001;
            bool applyGrain = adjustments.Grain > 0.001;
            bool applyChromaticAberration = adjustments.ChromaticAberration > 0.001;
            bool applyHighlightColor = adjustments.HighlightColorIntensity > 0.001;
            bool applyShadowColor = adjustments.ShadowColorIntensity > 0.001;
            bool applyHighlightSaturation = Math.Abs(adjustments.HighlightSaturation) > 0.001;
            bool applyShadowSaturation = Math.Abs(adjustments.ShadowSaturation) > 0.001;

            // 暗角效果的预计算
            double centerX = width / 2.0;
            // Height comes from the whole buffer, not this band, so vignette and aberration are
            // centered on the image in every band. maxDistance is half the diagonal, which makes a
            // corner's normalized distance 1.
            double centerY = (pixels.Length / stride) / 2.0;
            double maxDistance = Math.Sqrt(centerX * centerX + centerY * centerY);

            // 添加随机数种子 - 使用startY作为种子保证一致性
            var rand = new Random(startY);

            // Each band starting at a different row gets its own grain sequence, so the noise
            // pattern repeats only for the same image height and core count.
            for (int y = startY; y < endY; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    // Each pixel takes four bytes in B, G, R, A order, and stride equals width × 4
                    // here.
                    int index = y * stride + x * 4; // y是行，x是列

                    // BGR格式，Alpha通道最后
                    double b = pixels[index] / 255.0;     // Blue
                    double g = pixels[index + 1] / 255.0; // Green
                    double r = pixels[index + 2] / 255.0; // Red
                    byte a = pixels[index + 3];           // Alpha通道

                    // 1. 基础亮度调整
                    if (applyBrightness)
                    {
                        r = Clamp(r + brightness, 0, 1);
                        g = Clamp(g + brightness, 0, 1);
                        b = Clamp(b + brightness, 0, 1);
                    }

                    // 2. 对比度调整
                    if (applyContrast)
                    {
                        r = Clamp((r - 0.5) * contrast + 0.5, 0, 1);
                        g = Clamp((g - 0.5) * contrast + 0.5, 0, 1);
                        b = Clamp((b - 0.5) * contrast + 0.5, 0, 1);
                    }

                    // 计算亮度，后续按明暗区域处理时统一使用
                    double luminance = 0.299 * r + 0.587 * g + 0.114 * b;

                    // 3. 高光处理（亮部）
                    if (applyHighlights && luminance > 0.5)
                    {
                        // Luminance is taken once, after brightness and contrast, and the
                        // highlight, shadow, clarity and color-tint steps all use that value even
                        // after earlier steps change the pixel. The weight rises from 0 at 0.5 to
                        // 1 at white: luminance 0.75 with Highlights 0.4 adds 0.2 to each channel.
                        double highlightFactor = (luminance - 0.5) * 2.0;
                        double highlightStrength = adjustments.Highlights * highlightFactor;
                        r = Clamp(r + highlightStrength, 0, 1);
                        g = Clamp(g + highlightStrength, 0, 1);
                        b = Clamp(b + highlightStrength, 0, 1);
                    }

                    // 4. 阴影处理（暗部）- 阴影系数越高越亮
                    if (applyShadows && luminance < 0.5)
                    {
                        // The weight rises from 0 at mid-gray to 1 at black and is halved:
                        // luminance 0.25 with Shadows 0.4 adds 0.4 × 0.5 × 0.5 = 0.1.
                        double shadowFactor = 1.0 - luminance * 2.0;
                        double shadowStrength = adjustments.Shadows * shadowFactor * 0.5;
                        r = Clamp(r + shadowStrength, 0, 1);
                        g = Clamp(g + shadowStrength, 0, 1);
                        b = Clamp(b + shadowStrength, 0, 1);
                    }

                    // 5. 褪色效果
                    if (applyFade)
                    {
                        // 褪色实际上是降低对比度并提升黑场
                        double fadeFactor = adjustments.Fade;
                        // Blends toward 0.5 without clamping: Fade 0.2 maps 0 to 0.1 and 1 to 0.9.
                        r = r * (1 - fadeFactor) + (fadeFactor * 0.5);
                        g = g * (1 - fadeFactor) + (fadeFactor * 0.5);
                        b = b * (1 - fadeFactor) + (fadeFactor * 0.5);
                    }

                    // 6. 全局饱和度调整
                    RgbToHsl(r, g, b, out double h, out double s, out double l);
                    // The HSL round trip runs for every pixel even without a saturation change.
                    // Saturation -1 sets s to 0 and turns the pixel gray at its lightness; +1
                    // doubles s up to the cap of 1.
                    if (applySaturation)
                    {
                        s = Clamp(s * (1 + adjustments.Saturation), 0, 1);
                    }
                    HslToRgb(h, s, l, out r, out g, out b);

                    // 7. 色温调整
                    if (applyTemperature)
                    {
                        // Temperature 0.5 raises red and lowers blue by 0.15.
                        r = Clamp(r + adjustments.Temperature * 0.3, 0, 1);
                        b = Clamp(b - adjustments.Temperature * 0.3, 0, 1);
                    }

                    // 8. 色调调整
                    if (applyTint)
                    {
                        // Tint 0.5 adds 0.1 to green and takes 0.05 from red.
                        g = Clamp(g + adjustments.Tint * 0.2, 0, 1);
                        r = Clamp(r - adjustments.Tint * 0.1, 0, 1);
                    }

                    // 9. 清晰度调整（中间调对比度）
                    if (applyClarity)
                    {
                        double clarityStrength = adjustments.Clarity * 0.3;
                        // Only pixels with luminance strictly between 0.25 and 0.75 change, moving
                        // away from mid-gray: luminance 0.7 with Clarity 1 adds 0.2 × 0.3 = 0.06.
                        double midtone = (Math.Abs(luminance - 0.5) < 0.25) ? 1 : 0;
                        double clarityOffset = (luminance - 0.5) * clarityStrength * midtone;
                        r = Clamp(r + clarityOffset, 0, 1);
                        g = Clamp(g + clarityOffset, 0, 1);
                        b = Clamp(b + clarityOffset, 0, 1);
                    }

                    // 10. 锐化
                    if (applySharpness)
                    {
                        // 简单的锐化近似：通过增强对比度来模拟锐化效果
                        double sharpen = adjustments.Sharpness * 0.02;
                        // Works on the pixel alone, without neighbors; Sharpness 1 scales each
                        // channel's offset from 0.5 by 1.02.
                        r = Clamp(r + (r - 0.5) * sharpen, 0, 1);
                        g = Clamp(g + (g - 0.5) * sharpen, 0, 1);
                        b = Clamp(b + (b - 0.5) * sharpen, 0, 1);
                    }

                    // 11. 暗角效果
                    if (applyVignette)
                    {
                        // 计算当前像素到中心的距离（归一化）
                        double dist = Math.Sqrt(Math.Pow(x - centerX, 2) + Math.Pow(y - centerY, 2)) / maxDistance;
                        // 使用更柔和的暗角曲线
                        dist = Math.Pow(dist, 1.5); // 非线性曲线
                        // Raising the distance to 1.5 keeps the center light: halfway out, 0.5
                        // becomes about 0.354, so Vignette 0.8 multiplies channels by about 0.72,
                        // while a corner is multiplied by 0.2.
                        double vigStrength = adjustments.Vignette * dist;
                        r = Clamp(r * (1 - vigStrength), 0, 1);
                        g = Clamp(g * (1 - vigStrength), 0, 1);
                        b = Clamp(b * (1 - vigStrength), 0, 1);
                    }

                    // 12. 颗粒和色散效果
                    if (applyGrain)
                    {
                        // 添加颗粒噪点
                        double grainStrength = adjustments.Grain * 0.1;
                        // One noise value goes to all three channels, so the grain has no color;
                        // Grain 1 gives noise within ±0.05.
                        double noise = (rand.NextDouble() - 0.5) * grainStrength;
                        r = Clamp(r + noise, 0, 1);
                        g = Clamp(g + noise, 0, 1);
                        b = Clamp(b + noise, 0, 1);
                    }

                    if (applyChromaticAberration)
                    {
                        // 简化色散效果
                        double aberrationStrength = adjustments.ChromaticAberration * 0.01;
                        // No pixels are shifted; at a corner with ChromaticAberration 1, red is
                        // scaled by 1.01 and blue by 0.99, and the center is unchanged.
                        double dist = Math.Sqrt(Math.Pow(x - centerX, 2) + Math.Pow(y - centerY, 2)) / maxDistance;
                        r = Clamp(r * (1 + dist * aberrationStrength), 0, 1);
                        b = Clamp(b * (1 - dist * aberrationStrength), 0, 1);
                    }

                    // 13. 高光区域颜色调整
                    if ((applyHighlightColor || applyHighlightSaturation) && luminance > 0.5)
                    {
                        // The blend is intensity times this weight: HighlightColorIntensity 0.5 at
                        // luminance 0.9 moves 0.5 × 0.8 = 0.4 of the way to the target.
                        // HighlightSaturation only reshapes the target color, so it shows only
                        // together with a positive intensity.
                        double highlightWeight = (luminance - 0.5) * 2.0;
                        double targetR = adjustments.HighlightColor.R / 255.0;
                        double targetG = adjustments.HighlightColor.G / 255.0;
                        double targetB = adjustments.HighlightColor.B / 255.0;

                        // 调整目标颜色的饱和度
                        if (applyHighlightSaturation && adjustments.HighlightSaturation != 0)
                        {
                            RgbToHsl(targetR, targetG, targetB, out double targetH, out double targetS, out double targetL);
                            targetS = Clamp(targetS * (1 + adjustments.HighlightSaturation), 0, 1);
                            HslToRgb(targetH, targetS, targetL, out targetR, out targetG, out targetB);
                        }

                        // 混合目标颜色
                        if (applyHighlightColor)
                        {
                            double blendFactor = adjustments.HighlightColorIntensity * highlightWeight;
                            r = Lerp(r, targetR, blendFactor);
                            g = Lerp(g, targetG, blendFactor);
                            b = Lerp(b, targetB, blendFactor);
                        }
                    }

                    // 阴影区域颜色调整
                    if ((applyShadowColor || applyShadowSaturation) && luminance < 0.5)
                    {
                        // Mirrors the highlight branch below luminance 0.5, with weight 1 at
                        // black; ShadowColorIntensity 0.5 at luminance 0.1 blends 0.4 toward the
                        // shadow color.
                        double shadowWeight = 1.0 - luminance * 2.0;
                        double performR = adjustments.ShadowColor.R / 255.0;
                        double performG = adjustments.ShadowColor.G / 255.0;
                        double performB = adjustments.ShadowColor.B / 255.0;

                        // 调整目标颜色的饱和度
                        if (applyShadowSaturation && adjustments.ShadowSaturation != 0)
                        {
                            RgbToHsl(performR, performG, performB, out double targetH, out double targetS, out double targetL);
                            targetS = Clamp(targetS * (1 + adjustments.ShadowSaturation), 0, 1);
                            HslToRgb(targetH, targetS, targetL, out performR, out performG, out performB);
                        }

                        // 混合目标颜色
                        if (applyShadowColor)
                        {
                            double blendFactor = adjustments.ShadowColorIntensity * shadowWeight;
                            r = Lerp(r, performR, blendFactor);
                            g = Lerp(g, performG, blendFactor);
                            b = Lerp(b, performB, blendFactor);
                        }
                    }

                    // 14. 颜色减法功能
                    if (adjustments.ColorReductionIntensity > 0.001)
                    {
                        double colorToReduceR = adjustments.ColorToReduce.R / 255.0;
                        double colorToReduceG = adjustments.ColorToReduce.G / 255.0;
                        double colorToReduceB = adjustments.ColorToReduce.B / 255.0;
                        RgbToHsl(colorToReduceR, colorToReduceG, colorToReduceB,
                                 out double colorToReduceHue, out double colorToReduceSaturation, out double colorToReduceLightness);

                        // 计算当前颜色的HSL值
                        RgbToHsl(r, g, b, out double currentH, out double currentS, out double currentL);

                        // 计算颜色距离（使用色相环距离）
                        double hueDist = Math.Abs(currentH - colorToReduceHue);
                        if (hueDist > 0.5) hueDist = 1.0 - hueDist; // 处理色相环的边界情况

                        // 饱和度越低，对效果影响越小
                        double satFactor = currentS;
                        // Hue runs from 0 to 1 around the wheel, so wrapping keeps the distance at
                        // most 0.5. Similarity falls to 0 at the opposite hue and scales with the
                        // pixel's saturation, so gray pixels are never reduced.
                        double colorSimilarity = (1.0 - hueDist * 2.0) * satFactor;

                        double tolerance = adjustments.ColorReductionTolerance * 0.5;

                        // Tolerance is half the stored fraction, so the default 0.3 becomes 0.15.
                        // With red as the target, a pixel of hue 0.05 and saturation 0.8 has
                        // similarity 0.9 × 0.8 = 0.72 and strength (1 − 0.05 / 0.15) × 0.72 ≈
                        // 0.48, which intensity 0.5 brings to about 0.24.
                        if (hueDist <= tolerance && colorSimilarity > 0)
                        {
                            // 计算减法强度：颜色越相似，减法越强
                            double reductionStrength = (1.0 - hueDist / tolerance) * colorSimilarity;
                            reductionStrength *= adjustments.ColorReductionIntensity;

                            double maxChannel = Math.Max(colorToReduceR, Math.Max(colorToReduceG, colorToReduceB));

                            // The weights are the target color scaled so its largest channel is
                            // about 1; for red they are about 1, 0 and 0, so only red is cut, in
                            // the example by about 24 percent of its value. Adding 0.001 keeps a
                            // black target from dividing by zero.
                            double reductionR = colorToReduceR / (maxChannel + 0.001);
                            double reductionG = colorToReduceG / (maxChannel + 0.001);
                            double reductionB = colorToReduceB / (maxChannel + 0.001);

                            // 应用减法效果
                            r -= (r * reductionR) * reductionStrength;
                            g -= (g * reductionG) * reductionStrength;
                            b -= (b * reductionB) * reductionStrength;

                            // 确保颜色值不会为负
                            r = Math.Max(0, r);
                            g = Math.Max(0, g);
                            b = Math.Max(0, b);
                        }
                    }

                    // 确保值在有效范围内并写回像素
                    pixels[index] = (byte)(Clamp(b, 0, 1) * 255);     // Blue
                    // The cast truncates, so 0.999 becomes 254 and only exactly 1.0 gives 255;
                    // byte index + 3 is never written, which keeps alpha.
                    pixels[index + 1] = (byte)(Clamp(g, 0, 1) * 255); // Green
                    pixels[index + 2] = (byte)(Clamp(r, 0, 1) * 255); // Red
                    // Alpha通道保持不变
                }
            }
        }

        // 辅助方法
        private double Clamp(double value, double min = 0, double max = 1)
        {
            return Math.Max(min, Math.Min(max, value));
        }

        private double Lerp(double a, double b, double t)
        {
            return a + (b - a) * t;
        }

        // 简化的RGB到HSL转换
        private void RgbToHsl(double r, double g, double b, out double h, out double s, out double l)
        {
            // Produces h, s and l all on 0 to 1, with hue as a fraction of the full circle, and
            // gray input gives h and s of 0. For pure red (1, 0, 0): l is 0.5, s is 1, deltaG and
            // deltaB are both 2/3, so h = 0; pure green gives h = 1/3.
            double max = Math.Max(r, Math.Max(g, b));
            double min = Math.Min(r, Math.Min(g, b));
            double delta = max - min;

            l = (max + min) / 2.0;

            if (Math.Abs(delta) < 0.00001)
            {
                s = 0;
                h = 0;
            }
            else
            {
                if (l <= 0.5)
                    s = delta / (max + min);
                else
                    s = delta / (2.0 - max - min);

                double deltaR = ((max - r) / 6.0 + delta / 2.0) / delta;
                double deltaG = ((max - g) / 6.0 + delta / 2.0) / delta;
                double deltaB = ((max - b) / 6.0 + delta / 2.0) / delta;

                // The maximum channel is matched by tolerance rather than equality, and red wins
                // ties, then green.
                if (Math.Abs(r - max) < 0.00001)
                    h = deltaB - deltaG;
                else if (Math.Abs(g - max) < 0.00001)
                    h = (1.0 / 3.0) + deltaR - deltaB;
                else
                    h = (2.0 / 3.0) + deltaG - deltaR;

                if (h < 0) h += 1.0;
                if (h > 1) h -= 1.0;
            }
        }

        // 简化的HSL到RGB转换
        private void HslToRgb(double h, double s, double l, out double r, out double g, out double b)
        {
            if (s == 0)
            {
                r = g = b = l;
            }
            else
            {
                // For h 0, s 1 and l 0.5, q is 1 and p is 0; red samples a third of the circle
                // ahead and returns q = 1, while green samples hue 0 and returns p = 0.
                double tempQ = l < 0.5 ? l * (1.0 + s) : l + s - l * s;
                double tempP = 2.0 * l - tempQ;

                r = HueToRgb(tempP, tempQ, h + (1.0 / 3.0));
                g = HueToRgb(tempP, tempQ, h);
                b = HueToRgb(tempP, tempQ, h - (1.0 / 3.0));
            }
        }

        private double HueToRgb(double p, double q, double t)
        {
            // A single wrap is enough for the ±1/3 offsets HslToRgb adds to a hue in 0 to 1. The
            // four pieces are a rising ramp, a plateau at q, a falling ramp, and p.
            if (t < 0) t++;
            if (t > 1) t--;
            if (t < 1.0 / 6.0) return p + (q - p) * 6.0 * t;
            if (t < 0.5) return q;
            if (t < 2.0 / 3.0) return p + (q - p) * (2.0 / 3.0 - t) * 6.0;
            return p;
        }
    }
}
