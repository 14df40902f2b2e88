/*
 * Static entry points that apply a saved color settings file to an image given as a file path, a
 * byte array or a BitmapSource. Each call loads the settings through ColorSettingsManager and
 * divides the slider values by 100 into ImageAdjustments. useEffectProcessor then decides whether
 * these go straight to the shared ImageProcessor or are turned into EffectSettings for the shared
 * ImageEffectProcessor. Errors are logged and turned into a fallback: the original image for
 * processing calls, default settings for the loaders, and false or 0 for the file, copy and batch
 * helpers.
 */
using System;
using System.Windows.Media.Imaging;

namespace WPF调色
{
    public static class ImageProcessingHelper
    {
        // 图像处理器实例
        private static ImageProcessor imageProcessor = new ImageProcessor();
        /// <summary>
        /// Both processor instances are created once when the class is first used and reused by
        /// every call, so any state they hold is shared between calls.
        /// </summary>
        private static ImageEffectProcessor effectProcessor = new ImageEffectProcessor();

        /// <summary>
        /// 使用指定路径的配置文件处理图像（文件路径版本）
        /// </summary>
        /// <param name="imageFilePath">图像文件路径</param>
        /// <param name="configFilePath">配置文件路径</param>
        /// <param name="outputFilePath">输出文件路径</param>
        /// <param name="useEffectProcessor">是否使用增强效果处理器（默认true）</param>
        /// <param name="outputFormat">输出格式：png, jpg, bmp（默认jpg）</param>
        /// <param name="jpegQuality">JPEG质量 1-100（默认100）</param>
        /// <returns>处理成功返回true</returns>
        public static bool ProcessImageWithConfig(string imageFilePath, string configFilePath, string outputFilePath, bool useEffectProcessor = true, string outputFormat = "jpg", int jpegQuality = 100)
        {
            // Reads the whole file into memory and delegates to the byte overload, defaulting to
            // jpg at quality 100 rather than the png and 95 defaults there. That overload returns
            // the input bytes when processing fails, so the output file then receives an
            // unprocessed copy and this method still returns true; false comes only from reading
            // or writing the files.
            try
            {
                LogerImg.info("将要对图像进行调色处理：" + imageFilePath);
                // 使用带格式选项的方法处理图像数据
                byte[] processedImageData = ProcessImageWithConfig(System.IO.File.ReadAllBytes(imageFilePath), configFilePath, useEffectProcessor, outputFormat, jpegQuality);

                // 直接写入文件
                System.IO.File.WriteAllBytes(outputFilePath, processedImageData);

                return true;
            }
            catch (Exception ex)
            {
                LogerImg.error("Failed to process image with config: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 使用指定路径的配置文件处理图像
        /// 此方法用于处理图像字节数组
        /// </summary>
        /// <param name="imageData">图像字节数组数据</param>
        /// <param name="configFilePath">配置文件路径</param>
        /// <param name="useEffectProcessor">是否使用增强效果处理器（默认true）</param>
        /// <param name="outputFormat">输出格式：png, jpg, bmp（默认png）</param>
        /// <param name="jpegQuality">JPEG质量 1-100（默认95）</param>
        /// <returns>处理后的图像字节数组</returns>
        public static byte[] ProcessImageWithConfig(byte[] imageData, string configFilePath, bool useEffectProcessor = true, string outputFormat = "png", int jpegQuality = 95)
        {
            try
            {
                // Both branches read the same file with the same divide-by-100 scaling;
                // EffectSettings are derived from those ImageAdjustments, so only the processor
                // differs.
                if (useEffectProcessor)
                {
                    // 获取增强效果设置
                    ImageEffectProcessor.EffectSettings settings = GetEffectSettingsFromFile(configFilePath);
                    // 应用效果并返回字节数组（指定输出格式）
                    return effectProcessor.ProcessImage(imageData, settings, outputFormat, jpegQuality);
                }
                else
                {
                    // 获取基础调整
                    ImageAdjustments adjustments = GetAdjustmentsFromFile(configFilePath);
                    // 应用调整并返回字节数组（指定输出格式）
                    return imageProcessor.ProcessImage(imageData, adjustments, outputFormat, jpegQuality);
                }
            }
            catch (Exception ex)
            {
                LogerImg.error("Failed to process image data with config: " + ex.Message);
                // On failure the caller gets the input bytes back in their original encoding,
                // whatever outputFormat asked for.
                return imageData; // 返回原始图像
            }
        }

        /// <summary>
        /// 使用指定路径的配置文件处理BitmapSource图像
        /// </summary>
        /// <param name="source">原始BitmapSource</param>
        /// <param name="configFilePath">配置文件路径</param>
        /// <param name="useEffectProcessor">是否使用增强效果处理器（默认true）</param>
        /// <returns>处理后的BitmapSource</returns>
        public static BitmapSource ProcessImageWithConfig(BitmapSource source, string configFilePath, bool useEffectProcessor = true)
        {
            try
            {
                if (useEffectProcessor)
                {
                    // 获取增强效果设置
                    ImageEffectProcessor.EffectSettings settings = GetEffectSettingsFromFile(configFilePath);
                    // 应用效果
                    return effectProcessor.ProcessImage(source, settings);
                }
                else
                {
                    // 获取基础调整
                    ImageAdjustments adjustments = GetAdjustmentsFromFile(configFilePath);
                    // 应用调整
                    return imageProcessor.ProcessImage(source, adjustments);
                }
            }
            catch (Exception ex)
            {
                LogerImg.error("Failed to process BitmapSource with config: " + ex.Message);
                // The same source object comes back, so the caller sees no change.
                return source; // 返回原始图像
            }
        }

        /// <summary>
        /// 从配置文件获取图像调整参数
        /// </summary>
        /// <param name="configFilePath">配置文件路径</param>
        /// <returns>图像调整参数</returns>
        public static ImageAdjustments GetAdjustmentsFromFile(string configFilePath)
        {
            try
            {
                // A missing or unreadable file already comes back from LoadSettings as defaults,
                // so this catch covers failures such as the constructor being unable to create its
                // app data folder.
                ColorSettingsManager manager = new ColorSettingsManager(configFilePath);
                ColorSettingsManager.UserSettings settings = manager.LoadSettings();
                return ConvertUserSettingsToAdjustments(settings);
            }
            catch (Exception ex)
            {
                LogerImg.error("Failed to load adjustments from file: " + ex.Message);
                return new ImageAdjustments(); // 返回默认值
            }
        }

        /// <summary>
        /// 从配置文件获取增强效果设置
        /// </summary>
        /// <param name="configFilePath">配置文件路径</param>
        /// <returns>效果设置</returns>
        public static ImageEffectProcessor.EffectSettings GetEffectSettingsFromFile(string configFilePath)
        {
            try
            {
                ColorSettingsManager manager = new ColorSettingsManager(configFilePath);
                ColorSettingsManager.UserSettings settings = manager.LoadSettings();
                ImageAdjustments adjustments = ConvertUserSettingsToAdjustments(settings);
                // FromImageAdjustments receives the already scaled values, so a slider stored as
                // 50 reaches it as 0.5.
                return ImageEffectProcessor.EffectSettings.FromImageAdjustments(adjustments);
            }
            catch (Exception ex)
            {
                LogerImg.error("Failed to load effect settings from file: " + ex.Message);
                return new ImageEffectProcessor.EffectSettings(); // 返回默认值
            }
        }

        /// <summary>
        /// 将UserSettings转换为ImageAdjustments
        /// </summary>
        private static ImageAdjustments ConvertUserSettingsToAdjustments(ColorSettingsManager.UserSettings settings)
        {
            // Null, which LoadSettings returns for a file holding the JSON literal null, yields a
            // plain ImageAdjustments with its own initial values.
            if (settings == null)
            {
                return new ImageAdjustments();
            }

            ImageAdjustments adjustments = new ImageAdjustments();

            // UI滑块范围-100到100，需要转换为-1.0到1.0（除了部分特殊参数）
            adjustments.Brightness = settings.Brightness / 100.0;
            adjustments.Contrast = settings.Contrast / 100.0;
            adjustments.Highlights = settings.Highlights / 100.0;
            adjustments.Shadows = settings.Shadows / 100.0;
            adjustments.Fade = settings.Fade / 100.0;
            adjustments.Saturation = settings.Saturation / 100.0;
            adjustments.Temperature = settings.Temperature / 100.0;
            adjustments.Tint = settings.Tint / 100.0;
            adjustments.Clarity = settings.Clarity / 100.0;
            adjustments.Sharpness = settings.Sharpness / 100.0;
            adjustments.Vignette = settings.Vignette / 100.0;
            adjustments.Grain = settings.Grain / 100.0;
            adjustments.ChromaticAberration = settings.ChromaticAberration / 100.0;

            // 颜色调整
            adjustments.HighlightColor = ConvertStringToColor(settings.HighlightColor, System.Windows.Media.Colors.White);
            adjustments.HighlightColorIntensity = settings.HighlightColorIntensity / 100.0;
            adjustments.HighlightSaturation = settings.HighlightSaturation / 100.0;

            adjustments.ShadowColor = ConvertStringToColor(settings.ShadowColor, System.Windows.Media.Colors.Black);
            adjustments.ShadowColorIntensity = settings.ShadowColorIntensity / 100.0;
            adjustments.ShadowSaturation = settings.ShadowSaturation / 100.0;

            // 颜色减法
            adjustments.ColorToReduce = ConvertStringToColor(settings.ColorToReduce, System.Windows.Media.Colors.Red);
            adjustments.ColorReductionIntensity = settings.ColorReductionIntensity / 100.0;
            // Tolerance gets the same division, so the default 30 becomes 0.3, which
            // ImageProcessor halves to a hue window of 0.15, that is 54 degrees.
            adjustments.ColorReductionTolerance = settings.ColorReductionTolerance / 100.0;

            return adjustments;
        }

        /// <summary>
        /// 将颜色字符串转换为System.Windows.Media.Color
        /// </summary>
        private static System.Windows.Media.Color ConvertStringToColor(string colorString, System.Windows.Media.Color defaultColor)
        {
            // ColorConverter accepts named colors such as Red and hex text such as #FFFF0000.
            // Null, empty or unparseable text, and a result that is not a Color, all end in
            // defaultColor, because the bare catch also covers the cast.
            try
            {
                if (!string.IsNullOrEmpty(colorString))
                {
                    return (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(colorString);
                }
            }
            catch
            {
                // 转换失败时返回默认颜色
            }
            return defaultColor;
        }

        /// <summary>
        /// 快速处理示例：仅调整亮度、对比度和饱和度
        /// </summary>
        /// <param name="imageData">图像字节数组</param>
        /// <param name="brightness">亮度值（-100到100）</param>
        /// <param name="contrast">对比度值（-100到100）</param>
        /// <param name="saturation">饱和度值（-100到100）</param>
        /// <param name="outputFormat">输出格式：png, jpg, bmp（默认png）</param>
        /// <returns>处理后的图像字节数组</returns>
        public static byte[] ProcessImageQuick(byte[] imageData, double brightness = 0.0, double contrast = 0.0, double saturation = 0.0, string outputFormat = "png")
        {
            try
            {
                // Only these three fields are set, so every other adjustment keeps the value
                // ImageAdjustments starts with. Inputs use the -100 to 100 slider scale, for
                // example 20 becomes 0.2, and the basic processor is always used.
                ImageAdjustments adjustments = new ImageAdjustments
                {
                    Brightness = brightness / 100.0,
                    Contrast = contrast / 100.0,
                    Saturation = saturation / 100.0
                };

                return imageProcessor.ProcessImage(imageData, adjustments, outputFormat, 95);
            }
            catch (Exception ex)
            {
                LogerImg.error("Failed to quick process image: " + ex.Message);
                return imageData;
            }
        }

        /// <summary>
        /// 批量处理文件夹中的图像文件
        /// </summary>
        /// <param name="inputFolder">输入文件夹路径</param>
        /// <param name="outputFolder">输出文件夹路径</param>
        /// <param name="configFilePath">配置文件路径</param>
        /// <param name="searchPattern">文件搜索模式（默认*.jpg）</param>
        /// <param name="useEffectProcessor">是否使用增强效果处理器</param>
        /// <returns>处理的文件数量</returns>
        public static int BatchProcessImages(string inputFolder, string outputFolder, string configFilePath, string searchPattern = "*.jpg", bool useEffectProcessor = true)
        {
            int processedCount = 0;

            try
            {
                // 确保输出文件夹存在
                if (!System.IO.Directory.Exists(outputFolder))
                {
                    System.IO.Directory.CreateDirectory(outputFolder);
                }

                // 处理所有匹配的文件
                string[] files = System.IO.Directory.GetFiles(inputFolder, searchPattern);
                // GetFiles does not search subfolders here, and each output keeps the input file
                // name, overwriting a same-named file in outputFolder. The file overload is called
                // without format options, so every result is encoded as JPEG at quality 100
                // whatever the name's extension.
                foreach (string inputFile in files)
                {
                    try
                    {
                        string fileName = System.IO.Path.GetFileName(inputFile);
                        string outputFile = System.IO.Path.Combine(outputFolder, fileName);

                        // The count follows the file overload's return value, which is true
                        // whenever both files could be read and written.
                        if (ProcessImageWithConfig(inputFile, configFilePath, outputFile, useEffectProcessor))
                        {
                            processedCount++;
                            LogerImg.info("Successfully processed: " + fileName);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogerImg.error("Failed to process " + inputFile + ": " + ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                // A missing input folder or an output folder that cannot be created ends the batch
                // here, and the count so far is returned.
                LogerImg.error("Batch processing failed: " + ex.Message);
            }

            return processedCount;
        }

        /// <summary>
        /// 获取配置文件路径的辅助方法
        /// </summary>
        /// <param name="soluId">方案ID</param>
        /// <returns>配置文件路径</returns>
        public static string GetConfigFilePath(string soluId)
        {
            // Goes through CfgFileByPrtSoluId, so the folders of the returned path are created as
            // a side effect.
            return ColorSettingsManager.CfgFileByPrtSoluId(soluId);
        }

        /// <summary>
        /// 检查配置文件是否存在
        /// </summary>
        /// <param name="configFilePath">配置文件路径</param>
        /// <returns>文件是否存在</returns>
        public static bool ConfigFileExists(string configFilePath)
        {
            return System.IO.File.Exists(configFilePath);
        }

        /// <summary>
        /// 复制配置文件到新位置
        /// </summary>
        /// <param name="sourceConfigPath">源配置文件路径</param>
        /// <param name="targetConfigPath">目标配置文件路径</param>
        /// <returns>复制是否成功</returns>
        public static bool CopyConfig(string sourceConfigPath, string targetConfigPath)
        {
            try
            {
                // An existing target is overwritten; the target's folder must already exist.
                System.IO.File.Copy(sourceConfigPath, targetConfigPath, true);
                return true;
            }
            catch (Exception ex)
            {
                LogerImg.error("Failed to copy config: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 创建默认配置文件
        /// </summary>
        /// <param name="configFilePath">配置文件路径</param>
        /// <returns>是否创建成功</returns>
        public static bool CreateDefaultConfig(string configFilePath)
        {
            try
            {
                // The defaults are written with SavedAt set to now. SaveSettings does not create
                // the file's folder, and its own write failures come back as false rather than
                // reaching this catch.
                ColorSettingsManager manager = new ColorSettingsManager(configFilePath);
                ColorSettingsManager.UserSettings defaultSettings = ColorSettingsManager.GetDefaultSettings();
                return manager.SaveSettings(defaultSettings);
            }
            catch (Exception ex)
            {
                LogerImg.error("Failed to create default config: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Expects adjustments already on the fraction scale, for example 0.2 rather than 20;
        /// nothing is divided here.
        /// </summary>
        public static byte[] ProcessImageWithAdjustments(byte[] imageData, ImageAdjustments adjustments, string outputFormat = "png", int jpegQuality = 95)
        {
            try
            {
                return imageProcessor.ProcessImage(imageData, adjustments, outputFormat, jpegQuality);
            }
            catch (Exception ex)
            {
                LogerImg.error("Failed to process image with adjustments: " + ex.Message);
                return imageData;
            }
        }

        /// <summary>
        /// 直接使用EffectSettings处理图像字节数组
        /// </summary>
        /// <param name="imageData">图像字节数组</param>
        /// <param name="settings">增强效果设置</param>
        /// <param name="outputFormat">输出格式：png, jpg, bmp（默认png）</param>
        /// <param name="jpegQuality">JPEG质量 1-100（默认95）</param>
        /// <returns>处理后的图像字节数组</returns>
        public static byte[] ProcessImageWithEffectSettings(byte[] imageData, ImageEffectProcessor.EffectSettings settings, string outputFormat = "png", int jpegQuality = 95)
        {
            try
            {
                return effectProcessor.ProcessImage(imageData, settings, outputFormat, jpegQuality);
            }
            catch (Exception ex)
            {
                LogerImg.error("Failed to process image with effect settings: " + ex.Message);
                return imageData;
            }
        }
    }
}
