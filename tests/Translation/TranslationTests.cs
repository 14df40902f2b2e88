using System;
using System.IO;
using Lib.Trans;
using Xunit;

namespace Tests.Translation
{
    public class TranslationTests
    {
        static void WriteLanguage(string dir, string code, string start, string left)
        {
            File.WriteAllText(Path.Combine(dir, code + ".xml"),
                "<resources>" +
                "<string chinit=\"en-US\" cat=\"lan\">English</string>" +
                "<string chinit=\"fr-FR\" cat=\"lan\">Français</string>" +
                "<string chinit=\"开始\" cat=\"ui\">" + start + "</string>" +
                "<string chinit=\"剩余{0}秒\" cat=\"ui\">" + left + "</string>" +
                "</resources>");
        }

        [Fact]
        public void Loads_the_stored_language_translates_and_saves_a_change()
        {
            string root = Path.Combine(Path.GetTempPath(), "trans-" + Guid.NewGuid().ToString("N"));
            string lan = Path.Combine(root, "Languages"), cfg = Path.Combine(root, "cache-cfg", "lan.default");
            Directory.CreateDirectory(lan);
            Directory.CreateDirectory(Path.GetDirectoryName(cfg));
            WriteLanguage(lan, "en-US", "Start", "{0} s left");
            WriteLanguage(lan, "fr-FR", "Démarrer", "{0} s restantes");
            File.WriteAllText(cfg, "en-US");

            TranslationCore.Configure(lan, cfg);
            TranslationCore.Initialize();

            Assert.Equal("en-US", TranslationCore.DefaultLanguageCode);
            Assert.Equal("Start", TranslationCore.Translate("开始"));
            Assert.Equal("5 s left", TranslationCore.TranslateFormat("剩余{0}秒", 5));
            Assert.Equal("未知", TranslationCore.Translate("未知"));

            Assert.True(TranslationCore.ChangeLanguage("fr-FR"));
            Assert.Equal("Démarrer", TranslationCore.Translate("开始"));
            Assert.Equal("fr-FR", File.ReadAllText(cfg));
            Directory.Delete(root, true);
        }
    }
}
