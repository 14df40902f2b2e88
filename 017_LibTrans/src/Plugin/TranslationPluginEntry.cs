/*
 * A thin instance wrapper that forwards every call to the static TranslationCore, so all instances
 * share one set of loaded language data.
 */
using System.Collections.Generic;

namespace Lib.Trans.Plugin
{
    /// <summary>
    /// 翻译核心插件对外暴露的唯一强类型稳定入口。
    /// 语言目录与默认语言配置路径由宿主应用在调用时指定。
    /// </summary>
    public class TranslationPluginEntry
    {
        /// <summary>
        /// Configure runs before Initialize so the host's paths are in place when loading starts.
        /// Once the core is initialized, a repeat call still replaces the paths but loads nothing
        /// again.
        /// </summary>
        public void Initialize(string languageDirectoryPath, string defaultLanguageConfigPath)
        {
            TranslationCore.Configure(languageDirectoryPath, defaultLanguageConfigPath);
            TranslationCore.Initialize();
        }

        public bool ChangeLanguage(string cultureName)
            => TranslationCore.ChangeLanguage(cultureName);

        public string Translate(string text)
            => TranslationCore.Translate(text);

        public string TranslateFormat(string text, object[] args)
            => TranslationCore.TranslateFormat(text, args);

        public string GetDefaultLanguageCode()
            => TranslationCore.DefaultLanguageCode;

        /// <summary>
        /// Returns a fresh copy, so callers can change the list without touching the core's.
        /// </summary>
        public List<string> GetAvailableLanguages()
            => new List<string>(TranslationCore.AvailableLanguages ?? new List<string>());

        public Dictionary<string, string> GetLanguageNameMap()
            => TranslationCore.GetLanguageNameMap();
    }
}
