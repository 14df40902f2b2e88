/*
 * Applies a chain of photo adjustments to a WPF bitmap, one effect per pass, driven by a settings
 * object whose values sit on a ×100 scale. The bitmap overload runs seven category stages in a
 * fixed order. Each stage skips values within 0.01 of zero. For each remaining value it builds a
 * fresh ImageAdjustments holding only that value divided by 100, hands it to the wrapped
 * ImageProcessor, and feeds the output into the next call. The byte-array overloads decode the
 * input bytes, run that chain and re-encode, returning the input array on failure. EffectSettings
 * and its JSON helpers carry the settings between callers and storage.
 */
using System;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Newtonsoft.Json;
using System.IO;

namespace WPF调色
{
    public class ImageEffectProcessor
    {
        /// <summary>
        /// Created once in the constructor and shared by every single-effect method, so all passes
        /// of a run go through this one instance.
        /// </summary>
        private readonly ImageProcessor legacyProcessor;

        public ImageEffectProcessor()
        {
            legacyProcessor = new ImageProcessor();
        }

        /// <summary>
        /// 处理图像并应用所有效果
        /// </summary>
        /// <param name="source">源图像</param>
        /// <param name="settings">效果设置</param>
        /// <returns>处理后的图像</returns>
        public BitmapSource ProcessImage(BitmapSource source, EffectSettings settings)
        {
            // A null image or null settings returns the input unchanged, including a null image,
            // and no stage runs.
            if (source == null || settings == null)
                return source;

            // 按类别顺序处理
            var result = source;

            // 曝光类
            result = ApplyExposureAdjustments(result, settings);

            // 色调类
            result = ApplyToneMapping(result, settings);

            // 颜色类
            result = ApplyColorGrading(result, settings);

            // 高级颜色
            result = ApplyAdvancedColor(result, settings);

            // 细节类
            result = ApplyDetailEnhancement(result, settings);

            // 效果类
            result = ApplyStyleEffects(result, settings);

            // 特殊效果
            result = ApplySpecialEffects(result, settings);

            // Each stage works on the previous stage's output, so reordering the calls changes the
            // result; as written, sharpening runs before grain is added and never acts on it.
            return result;
        }

        // 新增方法：直接处理byte数组格式的图片数据，用于消除临时文件产生
        public byte[] ProcessImage(byte[] imageData, EffectSettings settings)
        {
            // Two-argument overload: a call with only bytes and settings binds here rather than to
            // the overload with optional format parameters, and the output is always PNG whatever
            // the input format.
            if (imageData == null || imageData.Length == 0 || settings == null)
                return imageData;

            // Any failure in decoding, processing or encoding is logged and the original array is
            // returned. The caller gets the same instance back both on failure and when the guard
            // above rejects the input.
            try
            {
                // 将byte数组转换为BitmapSource
                var sourceBitmap = ConvertBytesToBitmapSource(imageData);
                
                // 处理图像
                var processedBitmap = ProcessImage(sourceBitmap, settings);
                
                // 将处理后的BitmapSource转换回byte数组
                return ConvertBitmapSourceToBytes(processedBitmap);
            }
            catch (Exception ex)
            {
                System.LogerImg.error($"Failed to process image from byte array: {ex.Message}");
                return imageData; // 返回原始数据
            }
        }

        // 将byte数组转换为BitmapSource的辅助方法
        private BitmapSource ConvertBytesToBitmapSource(byte[] imageData)
        {
            // With OnLoad, EndInit reads the whole stream into the image, so the stream can be
            // disposed when this using block ends. Freeze makes the result read-only, so other
            // threads can use it. Bytes that cannot be decoded throw here, and the callers catch
            // that.
            using (var memoryStream = new MemoryStream(imageData))
            {
                BitmapImage bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.StreamSource = memoryStream;
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.EndInit();
                bitmapImage.Freeze();
                return bitmapImage;
            }
        }

        // 将BitmapSource转换为byte数组的辅助方法
        private byte[] ConvertBitmapSourceToBytes(BitmapSource bitmapSource)
        {
            // A null bitmap gives null instead of an exception.
            if (bitmapSource == null)
                return null;

            // 使用PNG编码器
            var encoder = new PngBitmapEncoder();
            // BitmapFrame.Create wraps the processed bitmap as the single frame to encode; PNG
            // keeps the alpha channel.
            encoder.Frames.Add(BitmapFrame.Create(bitmapSource));

            using (var memoryStream = new MemoryStream())
            {
                encoder.Save(memoryStream);
                return memoryStream.ToArray();
            }
        }

        /// <summary>
        /// 处理byte数组格式的图像数据，支持保留透明通道
        /// </summary>
        /// <param name="imageData">图像数据</param>
        /// <param name="settings">效果设置</param>
        /// <param name="outputFormat">输出格式 (png, jpg, jpeg, bmp)</param>
        /// <param name="jpegQuality">JPEG质量 (0-100)</param>
        /// <returns>处理后的图像数据</returns>
        public byte[] ProcessImage(byte[] imageData, EffectSettings settings, string outputFormat = "png", int jpegQuality = 100)
        {
            // Same flow as the two-argument overload but with a chosen encoder; null or empty
            // data, or null settings, return the input as is.
            if (imageData == null || imageData.Length == 0 || settings == null)
                return imageData;

            try
            {
                // 将byte数组转换为BitmapSource
                var sourceBitmap = ConvertBytesToBitmapSource(imageData);
                
                // 处理图像
                var processedBitmap = ProcessImage(sourceBitmap, settings);
                
                // 将处理后的BitmapSource转换回byte数组并按指定格式编码
                return ConvertBitmapSourceToBytes(processedBitmap, outputFormat, jpegQuality);
            }
            catch (Exception ex)
            {
                System.LogerImg.error($"Failed to process image from byte array: {ex.Message}");
                return imageData; // 返回原始数据
            }
        }

        // 将BitmapSource转换为byte数组的辅助方法，支持不同格式
        private byte[] ConvertBitmapSourceToBytes(BitmapSource bitmapSource, string format, int jpegQuality)
        {
            if (bitmapSource == null)
                return null;

            BitmapEncoder encoder;
            // The null-conditional lower-casing leaves a null format null, so it falls to the PNG
            // default, and "JPG" or "Jpeg" match the JPEG case.
            string lowerFormat = format?.ToLower();

            // 根据指定的格式选择编码器
            switch (lowerFormat)
            {
                case "jpg":
                case "jpeg":
                    // Quality is clamped to 1..100: 0 or a negative value becomes 1, and 150
                    // becomes 100.
                    encoder = new JpegBitmapEncoder { QualityLevel = Math.Max(1, Math.Min(100, jpegQuality)) };
                    break;
                case "bmp":
                    encoder = new BmpBitmapEncoder();
                    break;
                case "png":
                // Any unlisted format, such as "tiff" or "gif", is encoded as PNG.
                default:
                    encoder = new PngBitmapEncoder();
                    break;
            }

            encoder.Frames.Add(BitmapFrame.Create(bitmapSource));

            using (var memoryStream = new MemoryStream())
            {
                encoder.Save(memoryStream);
                return memoryStream.ToArray();
            }
        }



        #region 曝光类调整
        /// <summary>
        /// Stage one runs brightness, then highlights, then shadows. The 0.01 cutoff treats a tiny
        /// value like 0.005 as zero and skips that pass entirely.
        /// </summary>
        private BitmapSource ApplyExposureAdjustments(BitmapSource source, EffectSettings settings)
        {
            var result = source;

            // 曝光 (Exposure)
            if (Math.Abs(settings.Brightness) > 0.01)
                result = ApplyBrightness(result, settings.Brightness);

            // 高光 (Highlights)
            if (Math.Abs(settings.Highlights) > 0.01)
                result = ApplyHighlights(result, settings.Highlights);

            // 阴影 (Shadows)
            if (Math.Abs(settings.Shadows) > 0.01)
                result = ApplyShadows(result, settings.Shadows);

            return result;
        }
        #endregion

        #region 色调类调整
        /// <summary>
        /// Contrast, then fade; each value that passes the cutoff costs a separate processor pass.
        /// </summary>
        private BitmapSource ApplyToneMapping(BitmapSource source, EffectSettings settings)
        {
            var result = source;

            // 对比度 (Contrast)
            if (Math.Abs(settings.Contrast) > 0.01)
                result = ApplyContrast(result, settings.Contrast);

            // 褪色 (Fade)
            if (Math.Abs(settings.Fade) > 0.01)
                result = ApplyFade(result, settings.Fade);

            return result;
        }
        #endregion

        #region 颜色类调整
        /// <summary>
        /// Temperature, tint, then saturation, each gated by the same 0.01 cutoff.
        /// </summary>
        private BitmapSource ApplyColorGrading(BitmapSource source, EffectSettings settings)
        {
            var result = source;

            // 色温 (Temperature)
            if (Math.Abs(settings.Temperature) > 0.01)
                result = ApplyTemperature(result, settings.Temperature);

            // 色调 (Tint)
            if (Math.Abs(settings.Tint) > 0.01)
                result = ApplyTint(result, settings.Tint);

            // 饱和度 (Saturation)
            if (Math.Abs(settings.Saturation) > 0.01)
                result = ApplySaturation(result, settings.Saturation);

            return result;
        }

        /// <summary>
        /// Unlike the other stages, intensity is tested as a plain value, not by its magnitude:
        /// intensity -5 with zero saturation skips highlight grading, while any saturation beyond
        /// ±0.01 runs it. Highlight grading runs before shadow grading.
        /// </summary>
        private BitmapSource ApplyAdvancedColor(BitmapSource source, EffectSettings settings)
        {
            var result = source;

            // 高光颜色分级
            if (settings.HighlightColorIntensity > 0.01 || Math.Abs(settings.HighlightSaturation) > 0.01)
                result = ApplyHighlightColorGrading(result, settings);

            // 阴影颜色分级
            if (settings.ShadowColorIntensity > 0.01 || Math.Abs(settings.ShadowSaturation) > 0.01)
                result = ApplyShadowColorGrading(result, settings);

            return result;
        }
        #endregion

        #region 细节类调整
        /// <summary>
        /// Clarity before sharpness.
        /// </summary>
        private BitmapSource ApplyDetailEnhancement(BitmapSource source, EffectSettings settings)
        {
            var result = source;

            // 清晰度 (Clarity)
            if (Math.Abs(settings.Clarity) > 0.01)
                result = ApplyClarity(result, settings.Clarity);

            // 锐化 (Sharpness)
            if (Math.Abs(settings.Sharpness) > 0.01)
                result = ApplySharpness(result, settings.Sharpness);

            return result;
        }
        #endregion

        #region 效果类调整
        /// <summary>
        /// Vignette, then grain.
        /// </summary>
        private BitmapSource ApplyStyleEffects(BitmapSource source, EffectSettings settings)
        {
            var result = source;

            // 晕影 (Vignette)
            if (Math.Abs(settings.Vignette) > 0.01)
                result = ApplyVignette(result, settings.Vignette);

            // 颗粒 (Grain)
            if (Math.Abs(settings.Grain) > 0.01)
                result = ApplyGrain(result, settings.Grain);

            return result;
        }
        #endregion

        #region 特殊效果调整
        /// <summary>
        /// Colour reduction is gated only on its intensity; the target colour and tolerance are
        /// passed along whatever their values.
        /// </summary>
        private BitmapSource ApplySpecialEffects(BitmapSource source, EffectSettings settings)
        {
            var result = source;

            // 色差 (Chromatic Aberration)
            if (Math.Abs(settings.ChromaticAberration) > 0.01)
                result = ApplyChromaticAberration(result, settings.ChromaticAberration);

            // 颜色减淡
            if (Math.Abs(settings.ColorReductionIntensity) > 0.01)
                result = ApplyColorReduction(result, settings);

            return result;
        }
        #endregion

        #region 单个效果应用方法
        private BitmapSource ApplyBrightness(BitmapSource source, double value)
        {
            // Only one field is set, so every other adjustment in this object stays 0 for this
            // pass; a value of 25 arrives as 0.25.
            var adjustments = new ImageAdjustments { Brightness = value / 100.0 };
            return legacyProcessor.ProcessImage(source, adjustments);
        }

        private BitmapSource ApplyHighlights(BitmapSource source, double value)
        {
            var adjustments = new ImageAdjustments { Highlights = value / 100.0 };
            return legacyProcessor.ProcessImage(source, adjustments);
        }

        private BitmapSource ApplyShadows(BitmapSource source, double value)
        {
            var adjustments = new ImageAdjustments { Shadows = value / 100.0 };
            return legacyProcessor.ProcessImage(source, adjustments);
        }

        private BitmapSource ApplyContrast(BitmapSource source, double value)
        {
            var adjustments = new ImageAdjustments { Contrast = value / 100.0 };
            return legacyProcessor.ProcessImage(source, adjustments);
        }

        private BitmapSource ApplyFade(BitmapSource source, double value)
        {
            var adjustments = new ImageAdjustments { Fade = value / 100.0 };
            return legacyProcessor.ProcessImage(source, adjustments);
        }

        private BitmapSource ApplyTemperature(BitmapSource source, double value)
        {
            var adjustments = new ImageAdjustments { Temperature = value / 100.0 };
            return legacyProcessor.ProcessImage(source, adjustments);
        }

        private BitmapSource ApplyTint(BitmapSource source, double value)
        {
            var adjustments = new ImageAdjustments { Tint = value / 100.0 };
            return legacyProcessor.ProcessImage(source, adjustments);
        }

        private BitmapSource ApplySaturation(BitmapSource source, double value)
        {
            var adjustments = new ImageAdjustments { Saturation = value / 100.0 };
            return legacyProcessor.ProcessImage(source, adjustments);
        }

        private BitmapSource ApplyHighlightColorGrading(BitmapSource source, EffectSettings settings)
        {
            // The colour passes through unchanged; only the two numeric fields are scaled, e.g.
            // intensity 40 becomes 0.4.
            var adjustments = new ImageAdjustments
            {
                HighlightColor = settings.HighlightColor,
                HighlightColorIntensity = settings.HighlightColorIntensity / 100.0,
                HighlightSaturation = settings.HighlightSaturation / 100.0
            };
            return legacyProcessor.ProcessImage(source, adjustments);
        }

        private BitmapSource ApplyShadowColorGrading(BitmapSource source, EffectSettings settings)
        {
            var adjustments = new ImageAdjustments
            {
                ShadowColor = settings.ShadowColor,
                ShadowColorIntensity = settings.ShadowColorIntensity / 100.0,
                ShadowSaturation = settings.ShadowSaturation / 100.0
            };
            return legacyProcessor.ProcessImage(source, adjustments);
        }

        private BitmapSource ApplyClarity(BitmapSource source, double value)
        {
            var adjustments = new ImageAdjustments { Clarity = value / 100.0 };
            return legacyProcessor.ProcessImage(source, adjustments);
        }

        private BitmapSource ApplySharpness(BitmapSource source, double value)
        {
            var adjustments = new ImageAdjustments { Sharpness = value / 100.0 };
            return legacyProcessor.ProcessImage(source, adjustments);
        }

        private BitmapSource ApplyVignette(BitmapSource source, double value)
        {
            var adjustments = new ImageAdjustments { Vignette = value / 100.0 };
            return legacyProcessor.ProcessImage(source, adjustments);
        }

        private BitmapSource ApplyGrain(BitmapSource source, double value)
        {
            var adjustments = new ImageAdjustments { Grain = value / 100.0 };
            return legacyProcessor.ProcessImage(source, adjustments);
        }

        private BitmapSource ApplyChromaticAberration(BitmapSource source, double value)
        {
            var adjustments = new ImageAdjustments { ChromaticAberration = value / 100.0 };
            return legacyProcessor.ProcessImage(source, adjustments);
        }

        private BitmapSource ApplyColorReduction(BitmapSource source, EffectSettings settings)
        {
            // Tolerance is scaled like the others, so tolerance 30 becomes 0.3. The initializer
            // overwrites the 0.3 default of ImageAdjustments, so an EffectSettings tolerance of 0
            // arrives as 0.
            var adjustments = new ImageAdjustments
            {
                ColorToReduce = settings.ColorToReduce,
                ColorReductionIntensity = settings.ColorReductionIntensity / 100.0,
                ColorReductionTolerance = settings.ColorReductionTolerance / 100.0
            };
            return legacyProcessor.ProcessImage(source, adjustments);
        }
        #endregion

        #region 设置管理
        /// <summary>
        /// Settings on a ×100 scale, stored as JSON by the helpers below; the Apply methods divide
        /// each number by 100. Colours default to white for highlights, black for shadows and red
        /// for the colour to reduce.
        /// </summary>
        public class EffectSettings
        {
            public double Brightness { get; set; } = 0.0;
            public double Highlights { get; set; } = 0.0;
            public double Shadows { get; set; } = 0.0;
            public double Contrast { get; set; } = 0.0;
            public double Fade { get; set; } = 0.0;
            public double Temperature { get; set; } = 0.0;
            public double Tint { get; set; } = 0.0;
            public double Saturation { get; set; } = 0.0;
            public System.Windows.Media.Color HighlightColor { get; set; } = Colors.White;
            public double HighlightColorIntensity { get; set; } = 0.0;
            public double HighlightSaturation { get; set; } = 0.0;
            public System.Windows.Media.Color ShadowColor { get; set; } = Colors.Black;
            public double ShadowColorIntensity { get; set; } = 0.0;
            public double ShadowSaturation { get; set; } = 0.0;
            public double Clarity { get; set; } = 0.0;
            public double Sharpness { get; set; } = 0.0;
            public double Vignette { get; set; } = 0.0;
            public double Grain { get; set; } = 0.0;
            public double ChromaticAberration { get; set; } = 0.0;
            public System.Windows.Media.Color ColorToReduce { get; set; } = Colors.Red;
            public double ColorReductionIntensity { get; set; } = 0.0;
            /// <summary>
            /// Defaults to 0, while ImageAdjustments defaults to 0.3, so a fresh EffectSettings and
            /// a fresh ImageAdjustments give different tolerances.
            /// </summary>
            public double ColorReductionTolerance { get; set; } = 0.0;

            /// <summary>
            /// Inverse of the Apply methods' division by 100: Brightness 0.25 becomes 25, which
            /// ApplyBrightness turns back into 0.25. Colours are copied as is, and a null argument
            /// throws NullReferenceException.
            /// </summary>
            public static EffectSettings FromImageAdjustments(ImageAdjustments adj)
            {
                return new EffectSettings
                {
                    Brightness = adj.Brightness * 100,
                    Highlights = adj.Highlights * 100,
                    Shadows = adj.Shadows * 100,
                    Contrast = adj.Contrast * 100,
                    Fade = adj.Fade * 100,
                    Temperature = adj.Temperature * 100,
                    Tint = adj.Tint * 100,
                    Saturation = adj.Saturation * 100,
                    HighlightColor = adj.HighlightColor,
                    HighlightColorIntensity = adj.HighlightColorIntensity * 100,
                    HighlightSaturation = adj.HighlightSaturation * 100,
                    ShadowColor = adj.ShadowColor,
                    ShadowColorIntensity = adj.ShadowColorIntensity * 100,
                    ShadowSaturation = adj.ShadowSaturation * 100,
                    Clarity = adj.Clarity * 100,
                    Sharpness = adj.Sharpness * 100,
                    Vignette = adj.Vignette * 100,
                    Grain = adj.Grain * 100,
                    ChromaticAberration = adj.ChromaticAberration * 100,
                    ColorToReduce = adj.ColorToReduce,
                    ColorReductionIntensity = adj.ColorReductionIntensity * 100,
                    ColorReductionTolerance = adj.ColorReductionTolerance * 100
                };
            }
        }

        public static string SaveSettingsToJson(EffectSettings settings)
        {
            // Writes indented JSON of every public settings property, including the three colours.
            return JsonConvert.SerializeObject(settings, Formatting.Indented);
        }

        public static EffectSettings LoadSettingsFromJson(string json)
        {
            // Properties missing from the JSON keep their initializer defaults. The JSON literal
            // null yields null, which ProcessImage treats as no settings, returning its input
            // unchanged. Malformed JSON throws a Newtonsoft exception to the caller.
            return JsonConvert.DeserializeObject<EffectSettings>(json);
        }
        #endregion
    }
}
