/*
 * Stores per-solution color adjustment settings as indented JSON files and reads them back. The
 * static members derive a settings path from a solution id under the application base folder,
 * creating its folders on the way. They also count how many numeric settings in that file differ
 * from the defaults, so callers can skip processing when the count is 0. An instance is bound to
 * the one file path given to its constructor, and its save, load, existence and delete methods all
 * act on that path. Loading falls back to GetDefaultSettings when the file is missing or
 * unreadable.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using Newtonsoft.Json;

namespace WPF调色
{
    public class ColorSettingsManager
    {
        /// <summary>
        /// Full path of the JSON file that SaveSettings, LoadSettings, HasSavedSettings and
        /// DeleteSettings act on; it is set only in the constructor.
        /// </summary>
        private string settingsPath;

        /// <summary>
        /// Builds the path by plain string concatenation, so BaseDirectory is expected to end with
        /// a backslash; for id A1 the result is that folder followed by
        /// cache-cfg\prt.color\A1.color. CheckDir runs on every call, so merely asking for the path
        /// creates the cache-cfg and prt.color folders if they are absent.
        /// </summary>
        public static string CfgFileByPrtSoluId(string soluid) {

            string settingsPath = AppDomain.CurrentDomain.BaseDirectory + "cache-cfg\\prt.color\\" + soluid + ".color";

            CheckDir(settingsPath);

            return settingsPath;
        }

        // 返回0说明不需再处理了，否则返回与默认设置不同的参数个数
        public static int IsNeedProcessByPrtSoluId(string soluid)
        {
            try
            {
                // Getting the path also creates its folders, so this check has that side effect
                // even when it returns 0.
                string settingsPath = CfgFileByPrtSoluId(soluid);
                if (!File.Exists(settingsPath))
                {
                    return 0;  // 文件不存在，直接使用原图
                }

                string json = File.ReadAllText(settingsPath);
                // Properties absent from the JSON keep the CLR default of 0, so a file written
                // without ColorReductionTolerance counts as one difference, because the default
                // tolerance is 30.
                UserSettings savedSettings = JsonConvert.DeserializeObject<UserSettings>(json);

                if (savedSettings == null)
                {
                    return 0;  // 配置为空，直接使用原图
                }

                // 获取默认设置用于比较
                UserSettings defaultSettings = GetDefaultSettings();

                // 比较所有可调整参数，如果都相同则直接使用原图
                int cnt = 0;
                // Exact double comparison over the 19 numeric fields; the three color strings,
                // SavedAt and PresetName are not compared, so a file that changes only a color
                // still yields 0. Example: Brightness 10 and Contrast -5 with everything else at
                // default gives 2.
                if (savedSettings.Brightness != defaultSettings.Brightness) cnt++;
                if (savedSettings.Contrast != defaultSettings.Contrast) cnt++;
                if (savedSettings.Highlights != defaultSettings.Highlights) cnt++;
                if (savedSettings.Shadows != defaultSettings.Shadows) cnt++;
                if (savedSettings.Fade != defaultSettings.Fade) cnt++;
                if (savedSettings.Saturation != defaultSettings.Saturation) cnt++;
                if (savedSettings.Temperature != defaultSettings.Temperature) cnt++;
                if (savedSettings.Tint != defaultSettings.Tint) cnt++;
                if (savedSettings.Clarity != defaultSettings.Clarity) cnt++;
                if (savedSettings.Sharpness != defaultSettings.Sharpness) cnt++;
                if (savedSettings.Vignette != defaultSettings.Vignette) cnt++;
                if (savedSettings.Grain != defaultSettings.Grain) cnt++;
                if (savedSettings.ChromaticAberration != defaultSettings.ChromaticAberration) cnt++;
                if (savedSettings.HighlightColorIntensity != defaultSettings.HighlightColorIntensity) cnt++;
                if (savedSettings.HighlightSaturation != defaultSettings.HighlightSaturation) cnt++;
                if (savedSettings.ShadowColorIntensity != defaultSettings.ShadowColorIntensity) cnt++;
                if (savedSettings.ShadowSaturation != defaultSettings.ShadowSaturation) cnt++;
                if (savedSettings.ColorReductionIntensity != defaultSettings.ColorReductionIntensity) cnt++;
                if (savedSettings.ColorReductionTolerance != defaultSettings.ColorReductionTolerance) cnt++;
                return cnt;
            }
            catch (Exception)
            {
                return 0;  // 出现异常，直接使用原图
            }
        }


        /// <summary>
        /// Creates each ancestor folder of a backslash-separated file path and leaves the last
        /// segment alone as the file name. For C:\a\b\f.color the parts are C:, a, b and f.color,
        /// and the loop creates C:\a and then C:\a\b when missing. Null, blank or single-segment
        /// input returns at once; every return is true, and errors from CreateDirectory propagate
        /// to the caller.
        /// </summary>
        public static bool CheckDir(String str)
        {
            if (string.IsNullOrWhiteSpace(str))
            {
                return true;
            }

            // 检查配置的目录是否存在，如果不存在则创建
            string[] dirParts = str.Trim().Split('\\');
            if (dirParts.Length < 2)
            {
                return true;
            }

            for (int i = 1; i < dirParts.Length - 1; i++) // 从第二个元素开始（因为第一个是盘符）
            {
                string currentDir = string.Join("\\", dirParts.Take(i + 1));
                if (!System.IO.Directory.Exists(currentDir))
                {
                    System.IO.Directory.CreateDirectory(currentDir);
                }
            }

            return true;
        }

        /// <summary>
        /// Ensures the LocalApplicationData\WPF调色工具 folder exists, then stores psettingsPath
        /// unchanged; the stored path is not combined with that folder, and the folder of
        /// psettingsPath is not created here.
        /// </summary>
        public ColorSettingsManager(string psettingsPath)
        {
            // 获取应用数据目录
            string appDataPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "WPF调色工具");

            // 确保目录存在
            if (!Directory.Exists(appDataPath))
            {
                Directory.CreateDirectory(appDataPath);
            }

            settingsPath = psettingsPath;
        }

        // 保存用户设置
        public bool SaveSettings(UserSettings settings)
        {
            // SavedAt is stamped on the caller's own object before serializing, so the passed
            // instance changes even if the write then fails. Any failure, including a missing
            // folder for settingsPath, is reported only as false.
            try
            {
                // 添加保存时间
                settings.SavedAt = DateTime.Now;

                // 序列化为JSON字符串
                string json = JsonConvert.SerializeObject(settings, Formatting.Indented);

                // 保存到文件
                File.WriteAllText(settingsPath, json);

                return true;  // 保存成功
            }
            catch (Exception)
            {
                return false;  // 保存失败
            }
        }

        // 加载用户设置
        public UserSettings LoadSettings()
        {
            // When the file exists the deserialized object is returned as is, which is null if the
            // file holds the JSON literal null. Properties missing from the JSON stay at 0 or null
            // rather than taking the values from GetDefaultSettings.
            try
            {
                // 检查文件是否存在
                if (File.Exists(settingsPath))
                {
                    // 读取文件内容
                    string json = File.ReadAllText(settingsPath);

                    // 反序列化为对象
                    return JsonConvert.DeserializeObject<UserSettings>(json);
                }
            }
            catch (Exception)
            {
                // 加载失败，返回默认设置
            }

            // 返回默认设置
            return GetDefaultSettings();
        }

        // 获取默认设置
        public static UserSettings GetDefaultSettings()
        {
            // Every slider is 0 except ColorReductionTolerance at 30. Colors are stored through
            // Color.ToString as #AARRGGBB text, which ColorConverter parses back.
            // IsNeedProcessByPrtSoluId compares saved files against these values, so changing a
            // default here changes which files count as needing processing.
            return new UserSettings
            {
                Brightness = 0,
                Contrast = 0,
                Highlights = 0,
                Shadows = 0,
                Fade = 0,
                Saturation = 0,
                Temperature = 0,
                Tint = 0,
                Clarity = 0,
                Sharpness = 0,
                Vignette = 0,
                Grain = 0,
                ChromaticAberration = 0,
                // HSL颜色调整默认值
                HighlightColor = Colors.White.ToString(),
                HighlightColorIntensity = 0,
                HighlightSaturation = 0,
                ShadowColor = Colors.Black.ToString(),
                ShadowColorIntensity = 0,
                ShadowSaturation = 0,
                // 颜色减法默认值
                ColorToReduce = Colors.Red.ToString(),
                ColorReductionIntensity = 0,
                ColorReductionTolerance = 30,
                PresetName = "默认设置"
            };
        }

        // 检查是否有保存的设置
        public bool HasSavedSettings()
        {
            return File.Exists(settingsPath);
        }

        // 删除保存的设置
        public bool DeleteSettings()
        {
            try
            {
                // False covers both a missing file and a failed delete; callers cannot tell them
                // apart.
                if (File.Exists(settingsPath))
                {
                    File.Delete(settingsPath);
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        // 用户设置数据类
        public class UserSettings
        {
            // 基础调整参数
            public double Brightness { get; set; }
            /// <summary>
            /// Slider values stay on the UI scale, for example 50 rather than 0.5;
            /// ImageProcessingHelper divides each numeric field by 100 when building
            /// ImageAdjustments.
            /// </summary>
            public double Contrast { get; set; }
            public double Highlights { get; set; }
            public double Shadows { get; set; }
            public double Fade { get; set; }
            public double Saturation { get; set; }
            public double Temperature { get; set; }
            public double Tint { get; set; }
            public double Clarity { get; set; }
            public double Sharpness { get; set; }
            public double Vignette { get; set; }
            public double Grain { get; set; }
            public double ChromaticAberration { get; set; }

            // HSL颜色调整参数
            public string HighlightColor { get; set; }
            public double HighlightColorIntensity { get; set; }
            public double HighlightSaturation { get; set; }

            /// <summary>
            /// The three color fields hold text for ColorConverter; empty or unparseable text falls
            /// back to white, black and red respectively when ImageProcessingHelper converts it.
            /// </summary>
            public string ShadowColor { get; set; }
            public double ShadowColorIntensity { get; set; }
            public double ShadowSaturation { get; set; }

            // 颜色减法参数
            public string ColorToReduce { get; set; }        // 要减去的颜色
            public double ColorReductionIntensity { get; set; } // 减法强度
            public double ColorReductionTolerance { get; set; } // 颜色容差/敏感度

            // 元数据
            public DateTime SavedAt { get; set; }
            public string PresetName { get; set; }
        }
    }
}
