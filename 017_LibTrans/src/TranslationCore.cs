/*
 * Holds process-wide translation state loaded from per-language XML files, where each
 * resources/string node maps a chinit key to text and entries with cat="lan" also fill a language
 * name map. Initialize resolves the paths, lists the XML files, reads names from the first file,
 * picks the saved default language and loads it. ChangeLanguage does the same setup when needed
 * but then loads the requested language instead. SyncRoot guards loading and map access, and each
 * successful switch writes the language code back to the config file.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;

namespace Lib.Trans
{
    /// <summary>
    /// 翻译核心。
    /// </summary>
    public static class TranslationCore
    {
        private static readonly object SyncRoot = new object();
        /// <summary>
        /// Text made only of characters outside CJK ideographs, ASCII letters and digits, such as
        /// "--" or " : ", is returned unchanged without a lookup.
        /// </summary>
        private static readonly Regex TextRegex = new Regex(@"[\u4e00-\u9fffA-Za-z0-9]+", RegexOptions.Compiled);
        /// <summary>
        /// Maps a chinit key to the current language's text, with stored backslash escape pairs
        /// already turned into real line breaks.
        /// </summary>
        private static readonly Dictionary<string, string> ResourceMap = new Dictionary<string, string>();
        private static readonly Dictionary<string, string> LanguageNameMap = new Dictionary<string, string>();
        public static bool IsInitialized { get; private set; } = false;

        public static string DefaultLanguageCode { get; private set; } = "zh-CN";
        public static List<string> AvailableLanguages { get; private set; } = new List<string>();
        public static string LanguageDirectoryPath { get; private set; } = string.Empty;
        public static string DefaultLanguageConfigPath { get; private set; } = string.Empty;

        /// <summary>
        /// 逻辑层可选初始化：允许覆盖默认语言目录与默认语言配置路径 / Optional initialization that overrides directories and paths.
        /// </summary>
        public static void Configure(string languageDirectoryPath, string defaultLanguageConfigPath)
        {
            LanguageDirectoryPath = languageDirectoryPath ?? string.Empty;
            DefaultLanguageConfigPath = defaultLanguageConfigPath ?? string.Empty;
        }

        /// <summary>
        /// 逻辑层统一初始化：加载可用语言、读取默认语言配置并应用。
        /// 使用自定义路径之前务必先调用一次 Configure()。
        /// </summary>
        public static void Initialize()
        {
            lock (SyncRoot)
            {
                // Repeat calls return here, so paths changed later by Configure do not trigger a
                // reload.
                if (IsInitialized) { return; }
                EnsureDefaultPaths();
                LoadAvailableLanguagesInternal();
                // This must follow the language listing and come before the default lookup, which
                // checks the saved code against this map's keys.
                LoadLanguageTypeAllInternal();
                LoadDefaultLanguageInternal();
                // This also replaces the name map with the chosen language's own entries and
                // rewrites the config file. If the file is missing, the maps stay as read so far.
                ChangeLanguageInternal(DefaultLanguageCode);
                IsInitialized = true;
            }
        }

        /// <summary>
        /// 切换语言（逻辑层）。
        /// </summary>
        public static bool ChangeLanguage(string cultureName)
        {
            lock (SyncRoot)
            {
                EnsureDefaultPaths();
                // Performs the setup without applying the saved default, since the requested
                // language is loaded right after.
                if (!IsInitialized)
                {
                    LoadAvailableLanguagesInternal();
                    LoadLanguageTypeAllInternal();
                    LoadDefaultLanguageInternal();
                    IsInitialized = true;
                }
                return ChangeLanguageInternal(cultureName);
            }
        }

        /// <summary>
        /// 翻译单个字符串（逻辑层可调用）。
        /// </summary>
        public static string Translate(string text)
        {
            if (string.IsNullOrEmpty(text)) { return text; }
            if (!IsInitialized)
            {
                Initialize();
            }
            if (!TextRegex.IsMatch(text)) { return text; }

            // Real line breaks are escaped to match keys stored with literal backslash sequences:
            // a text with a newline between A and B is looked up as A, backslash, n, B.
            string key = text.Replace("\r", "\\r").Replace("\n", "\\n");
            string translated;
            bool found;
            lock (SyncRoot)
            {
                found = ResourceMap.TryGetValue(key, out translated);
            }
            if (found)
            {
                // An empty or whitespace entry counts as untranslated, so the original text is
                // kept.
                if (string.IsNullOrWhiteSpace(translated))
                {
                    return text;
                }
                return translated;
            }
            return text;
        }

        /// <summary>
        /// 先翻译模板，再格式化参数。
        /// </summary>
        /// <param name="text">模板文本。</param>
        /// <param name="args">格式化参数。</param>
        public static string TranslateFormat(string text, params object[] args)
        {
            string template = Translate(text);
            // For example, a translated "{0} files" with args {3} gives "3 files". Placeholders in
            // the template must fit the args, or string.Format throws.
            if (string.IsNullOrWhiteSpace(template))
            {
                template = text;
            }
            return string.Format(template, args);
        }

        public static Dictionary<string, string> GetLanguageNameMap()
        {
            lock (SyncRoot)
            {
                // The map is copied under the lock, so callers get a snapshot that later language
                // switches do not change.
                return new Dictionary<string, string>(LanguageNameMap);
            }
        }

        private static void EnsureDefaultPaths()
        {
            // Blank paths fall back to "Languages" and "cache-cfg/lan.default" under the
            // application base directory.
            if (string.IsNullOrWhiteSpace(LanguageDirectoryPath))
            {
                LanguageDirectoryPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Languages");
            }
            if (string.IsNullOrWhiteSpace(DefaultLanguageConfigPath))
            {
                DefaultLanguageConfigPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cache-cfg", "lan.default");
            }
        }

        private static void LoadAvailableLanguagesInternal()
        {
            AvailableLanguages = new List<string>();
            if (!Directory.Exists(LanguageDirectoryPath))
            {
                return;
            }
            // Each XML file name without its extension becomes a language code, so "en-US.xml"
            // gives "en-US".
            AvailableLanguages = Directory.GetFiles(LanguageDirectoryPath, "*.xml")
                                         .Select(Path.GetFileNameWithoutExtension)
                                         .ToList();
        }

        private static void LoadLanguageTypeAllInternal()
        {
            LanguageNameMap.Clear();
            if (AvailableLanguages == null || AvailableLanguages.Count == 0)
            {
                return;
            }
            // Only the first listed file is read, so the map holds only that file's cat="lan"
            // entries. Values here are kept raw, without the escape conversion
            // ChangeLanguageInternal applies.
            string firstLanguage = AvailableLanguages.FirstOrDefault();
            if (string.IsNullOrWhiteSpace(firstLanguage))
            {
                return;
            }
            string firstPath = Path.Combine(LanguageDirectoryPath, firstLanguage + ".xml");
            if (!File.Exists(firstPath))
            {
                return;
            }
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.Load(firstPath);
            XmlNode resources = xmlDocument.GetElementsByTagName("resources")[0];
            foreach (XmlNode node in resources.SelectNodes("string"))
            {
                string key = node.Attributes["chinit"].Value;
                if (node.Attributes["cat"].Value == "lan")
                {
                    LanguageNameMap[key] = node.InnerText;
                }
            }
        }

        private static void LoadDefaultLanguageInternal()
        {
            if (!File.Exists(DefaultLanguageConfigPath))
            {
                return;
            }
            try
            {
                string lang = File.ReadAllText(DefaultLanguageConfigPath).Trim();
                // A saved code that is not a name-map key is replaced by the map's first key. A
                // missing file or a read error keeps the current default.
                if (LanguageNameMap.ContainsKey(lang))
                {
                    DefaultLanguageCode = lang;
                }
                else if (LanguageNameMap.Count > 0)
                {
                    DefaultLanguageCode = LanguageNameMap.Keys.FirstOrDefault();
                }
            }
            catch
            {
            }
        }

        private static bool ChangeLanguageInternal(string cultureName)
        {
            if (string.IsNullOrWhiteSpace(cultureName))
            {
                return false;
            }
            // Blank names and missing files return false before anything is cleared, so the loaded
            // language stays in effect.
            string path = Path.Combine(LanguageDirectoryPath, cultureName + ".xml");
            if (!File.Exists(path))
            {
                return false;
            }

            // Only the calling thread's UI and formatting cultures change.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(cultureName);
            Thread.CurrentThread.CurrentCulture = new CultureInfo(cultureName);

            // Both maps are rebuilt from the new file, so the name map now reflects this file's
            // cat="lan" entries rather than the first file's.
            ResourceMap.Clear();
            LanguageNameMap.Clear();

            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.Load(path);
            XmlNode resources = xmlDocument.GetElementsByTagName("resources")[0];
            foreach (XmlNode node in resources.SelectNodes("string"))
            {
                string key = node.Attributes["chinit"].Value;
                string value = node.InnerText.Replace("\\r", "\r").Replace("\\n", "\n");
                ResourceMap[key] = value;
                if (node.Attributes["cat"].Value == "lan")
                {
                    LanguageNameMap[key] = value;
                }
            }

            // The code is recorded and saved so the next Initialize loads it again.
            DefaultLanguageCode = cultureName;
            TryPersistDefaultLanguage();
            return true;
        }

        private static void TryPersistDefaultLanguage()
        {
            if (string.IsNullOrWhiteSpace(DefaultLanguageConfigPath))
            {
                return;
            }
            try
            {
                // The parent folder is created on first save. Any I/O error is swallowed, so a
                // switch still reports success.
                string dir = Path.GetDirectoryName(DefaultLanguageConfigPath);
                if (!string.IsNullOrWhiteSpace(dir) && !Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                File.WriteAllText(DefaultLanguageConfigPath, DefaultLanguageCode);
            }
            catch
            {
            }
        }
    }
}
