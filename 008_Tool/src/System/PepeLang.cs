/*
 * Translates user-interface text through XML language tables kept in a Languages folder beside the
 * executable. The first string trans call does all the loading in order: it builds the language
 * list, reads the saved language code, and fills the key-to-translation table through
 * ChangeLanguage; later calls are plain dictionary lookups. The DependencyObject trans walks a
 * visual tree and rewrites the text, headers and tooltips of the supported controls. It keeps each
 * element's untranslated text under its hash code, so a later pass can translate from the source
 * again instead of from an earlier translation. Change listeners keep that source text current
 * when other code edits a control, while the textchange_go flag mutes them during the translator's
 * own writes; trans_all_force_again replays translation over every recorded element.
 */
using System.IO;
using System.Windows;
using System.Collections.Generic;
using System.Xml;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Documents;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Globalization;

namespace System
{
    /// <summary>
    /// All state is static, so every window shares one translation table, one source-text cache and
    /// one textchange_go flag.
    /// </summary>
    public static class DalmeroLang
    {
        // 获取可用语言列表
        public static List<string> AvailableLanguages { get; private set; }

        // 扫描 Languages 目录，加载所有可用的语言文件
        private static void LoadAvailableLanguages()
        {
            // The list is reset first, so a missing Languages folder leaves an empty list rather
            // than null; LoadLanguageTypeAll then returns at once.
            AvailableLanguages = new List<string>();
            var langPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Languages");
            if (Directory.Exists(langPath))
            {
                var files = Directory.GetFiles(langPath, "*.xml");
                // Each file name without its extension becomes a language code, e.g.
                // Languages\en-US.xml gives "en-US"; the order is whatever GetFiles returns.
                AvailableLanguages = files.Select(f => Path.GetFileNameWithoutExtension(f)).ToList();
            }
        }

        // 切换语言方法
        public static void ChangeLanguage(string cultureName)
        {
            // Both cultures are set before the file check and outside the try, so an unknown
            // culture name throws to the caller, and a valid name with no XML file still changes
            // the thread culture.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(cultureName);
            Thread.CurrentThread.CurrentCulture = new CultureInfo(cultureName);

            // 重新加载语言资源
            var filename = AppDomain.CurrentDomain.BaseDirectory + @"Languages\" + cultureName + ".xml";
            // Without a matching file, defaultLangCode, lan.default and both tables are left as
            // they were.
            if (!File.Exists(filename)) return;
            defaultLangCode = cultureName;
            // The code is persisted for the next start. lanDefaultPath is set only by
            // LoadDefaultLan, which runs during the first string trans call. This write sits
            // outside the try, so an I/O error here reaches the caller.
            File.WriteAllText(lanDefaultPath, cultureName);
            // Only the language-name table is emptied here; the translation table is updated entry
            // by entry below.
            lan_code_name_dict.Clear();
            try
            {
                var xDoc = new XmlDocument();
                xDoc.Load(filename);
                // Every string child of the first resources element is read. Its chinit attribute
                // is the exact text trans will receive as the key, and its inner text is the
                // translation.
                var xNodeList = xDoc.GetElementsByTagName("resources")[0].SelectNodes("string");
                foreach (XmlNode item in xNodeList)
                {
                    // A string element lacking chinit or cat throws here. The catch then ends the
                    // loop, so only the entries read before that element stay loaded.
                    var key = item.Attributes["chinit"].Value;
                    resource_key_trans_dict[key] = item.InnerText;
                    // Entries in category "lan" also go into the language-name table, under the
                    // same chinit key.
                    if (item.Attributes["cat"].Value == "lan")
                    {
                        lan_code_name_dict[key] = resource_key_trans_dict[key];
                    }
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Builds the language-name table from the first available file only, so the set of known
        /// language codes comes from that one file's "lan" entries.
        /// </summary>
        public static void LoadLanguageTypeAll()
        {
            try
            {
                // 如果没有任何可用语言，直接返回
                if (AvailableLanguages == null || AvailableLanguages.Count == 0)
                    return;

                // 获取第一个可用的语言
                var firstAvailableLang = AvailableLanguages.FirstOrDefault();

                var filename = AppDomain.CurrentDomain.BaseDirectory + @"Languages\" + firstAvailableLang + ".xml";
                if (!File.Exists(filename)) return;
                // The table is cleared only after the file is found, so a missing file leaves any
                // earlier entries in place.
                lan_code_name_dict.Clear();
                var xDoc = new XmlDocument();
                xDoc.Load(filename);
                var xNodeList = xDoc.GetElementsByTagName("resources")[0].SelectNodes("string");
                foreach (XmlNode item in xNodeList)
                {
                    var key = item.Attributes["chinit"].Value;
                    // Unlike ChangeLanguage, this pass writes nothing to resource_key_trans_dict.
                    if (item.Attributes["cat"].Value == "lan")
                    {
                        lan_code_name_dict[key] = item.InnerText;
                    }
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Checks the saved code against the table built by LoadLanguageTypeAll, so it must run
        /// after that method.
        /// </summary>
        private static void LoadDefaultLan()
        {
            // The path is stored even when the file is absent, so ChangeLanguage can create
            // lan.default later.
            lanDefaultPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cache-cfg", "lan.default");
            try
            {
                if (File.Exists(lanDefaultPath))
                {
                    // Trim drops a trailing newline or spaces left in the file. With no file at
                    // all, the initial "zh-CN" stays.
                    defaultLangCode = File.ReadAllText(lanDefaultPath).Trim();
                    // A saved code that is not a known language falls back to the first known one;
                    // with an empty table the saved code is kept.
                    if (lan_code_name_dict.Count > 0 && !lan_code_name_dict.ContainsKey(defaultLangCode))
                        defaultLangCode = lan_code_name_dict.Keys.FirstOrDefault();
                }
            }
            catch (Exception ex){
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Maps the chinit text to the current language's translation; only ChangeLanguage fills
        /// it.
        /// </summary>
        private static Dictionary<string, string> resource_key_trans_dict = new Dictionary<string, string>();
        /// <summary>
        /// Set only after all four loading steps finish; if one of them throws out of trans, the
        /// next call retries the whole sequence.
        /// </summary>
        private static bool init_done = false;

        private static string lanDefaultPath = "";
        /// <summary>
        /// Maps each "lan" key to its text; LoadDefaultLan treats its keys as the valid language
        /// codes.
        /// </summary>
        internal static Dictionary<string, string> lan_code_name_dict = new Dictionary<string, string>();
        // 标点符号
        static string str_signs = "~!@#$%^&*()_\\-+=<>?:\"{}|,.\\/;'\\\\[\\]·~！@#￥%……&*（）——\\-+={}|《》？：“”【】、；‘'，。、";

        // 默认语言代码
        public static string defaultLangCode = "zh-CN";

        /// <summary>
        /// The format string is translated before it is filled in, so the XML key must be the
        /// untranslated format text. For example, key "Count {0}" with translation "{0} items" and
        /// ps {3} gives "3 items"; every placeholder index in the translation must be below
        /// ps.Length, or string.Format throws FormatException.
        /// </summary>
        public static string trans_fmt(this string str, params object[] ps)
        {
            return string.Format(trans(str), ps);
        }

        // 语言转换方法
        public static string trans(this string str)
        {
            // Null and "" come back unchanged without starting the loading.
            if (string.IsNullOrEmpty(str))
                return str;

            // The order matters: the language list feeds LoadLanguageTypeAll, LoadDefaultLan
            // checks the table that method built, and ChangeLanguage fills the translations for
            // the chosen code.
            if (!init_done)
            {
                // 加载可用语言、所有语言包（XML）、默认语言、切换语言
                LoadAvailableLanguages();
                LoadLanguageTypeAll();
                LoadDefaultLan();
                ChangeLanguage(defaultLangCode);

                init_done = true;
            }


            // 检查是否包含字母、数字和中文
            var regex = new Regex(@"[\u4e00-\u9fffA-Za-z0-9]+");
            // A string with no CJK ideograph, Latin letter or digit, such as "..." or "-", is
            // returned as is without a lookup.
            if (!regex.IsMatch(str))
                return str;
            var translatedStr = str;
            // The lookup is an exact, case-sensitive match on the whole string, so "Save " with a
            // trailing space misses a "Save" key and comes back unchanged.
            if (resource_key_trans_dict.ContainsKey(translatedStr))
                return resource_key_trans_dict[translatedStr];
            return str;
        }

        // 对比上次的源文本，进行强制的文本变动
        public static void trans_all_force_again()
        {
            // Each element recorded by get_text_before_trans is translated again from its cached
            // source text, so calling this after ChangeLanguage updates all of them, including
            // elements no longer on screen.
            foreach (var item in hash_obj_transdone_dict.Values)
            {
                if (item is DependencyObject)
                {
                    trans_single(item as DependencyObject);
                }
            }
        }

        /// <summary>
        /// Hash code to element, kept so trans_all_force_again can revisit it.
        /// </summary>
        static Dictionary<int, object> hash_obj_transdone_dict = new Dictionary<int, object>();
        /// <summary>
        /// Hash code to untranslated text: the first value seen, later replaced by the change
        /// listeners.
        /// </summary>
        static Dictionary<int, string> hash_obj_transbefore_dict = new Dictionary<int, string>();
        /// <summary>
        /// Hash code to untranslated tooltip, fixed at the first value seen; no listener updates
        /// it.
        /// </summary>
        static Dictionary<int, string> hash_obj_transbefore_dict_tooltip = new Dictionary<int, string>();
        /// <summary>
        /// Cleared around each write the translator makes, so the listeners ignore that write.
        /// </summary>
        static bool textchange_go = true;
        /// <summary>
        /// Returns an element's source text. For example, a TextBlock first seen as "Open" stores
        /// "Open". After it shows a translation, later calls still return "Open". If other code
        /// then sets its text to "Close", the listener stores "Close".
        /// </summary>
        private static string get_text_before_trans(object it, string it_str_current)
        {
            string it_text_before_translate = "";
            // This branch runs once per hash code, so each element gets a single listener however
            // often it is translated.
            if (!hash_obj_transbefore_dict.ContainsKey(it.GetHashCode()))
            {
                hash_obj_transbefore_dict[it.GetHashCode()] = it_str_current;
                hash_obj_transdone_dict[it.GetHashCode()] = it;
                if (it is TextBlock)
                {
                    var tb = it as TextBlock;
                    DependencyPropertyDescriptor dpd = DependencyPropertyDescriptor.FromProperty(TextBlock.TextProperty, typeof(TextBlock));
                    // The listener fires on any Text change. textchange_go is false while the
                    // translator writes, so only outside edits replace the source text.
                    dpd.AddValueChanged(tb, (s, e) =>
                    {
                        if (!textchange_go)
                            return;
                        hash_obj_transbefore_dict[it.GetHashCode()] = tb.Text;
                    });
                }
                else if (it is TextBox)
                {
                    var tb = it as TextBox;
                    DependencyPropertyDescriptor dpd = DependencyPropertyDescriptor.FromProperty(TextBox.TextProperty, typeof(TextBox));
                    dpd.AddValueChanged(tb, (s, e) =>
                    {
                        if (!textchange_go)
                            return;
                        hash_obj_transbefore_dict[it.GetHashCode()] = tb.Text;
                    });
                }
                else if (it is ContentControl && !(it is HeaderedContentControl))
                {
                    // Headered controls are excluded from this branch so they fall to the Header
                    // branch; ComboBoxItem, Button, Label and similar controls track their
                    // Content.
                    var tb = it as ContentControl;
                    DependencyPropertyDescriptor dpd = DependencyPropertyDescriptor.FromProperty(ContentControl.ContentProperty, typeof(ContentControl));
                    dpd.AddValueChanged(tb, (s, e) =>
                    {
                        if (!textchange_go)
                            return;
                        hash_obj_transbefore_dict[it.GetHashCode()] = tb.Content.ValStr();
                    });
                }
                else if (it is HeaderedContentControl)
                {
                    // For GroupBox and other headered controls, the Header is the tracked source
                    // text.
                    var tb = it as HeaderedContentControl;
                    DependencyPropertyDescriptor dpd = DependencyPropertyDescriptor.FromProperty(HeaderedContentControl.HeaderProperty, typeof(HeaderedContentControl));
                    dpd.AddValueChanged(tb, (s, e) =>
                    {
                        if (!textchange_go)
                            return;
                        hash_obj_transbefore_dict[it.GetHashCode()] = tb.Header.ValStr();
                    });
                }
            }
            // Types that match no branch, such as Run, keep their first text and get no listener.
            it_text_before_translate = hash_obj_transbefore_dict[it.GetHashCode()];
            return it_text_before_translate;
        }
        /// <summary>
        /// Unlike get_text_before_trans, this adds no listener and no registration, so the first
        /// tooltip seen stays the source for that element.
        /// </summary>
        private static string get_tooltip_before_trans(object it, string it_str_current)
        {
            string it_text_before_translate = "";
            if (!hash_obj_transbefore_dict_tooltip.ContainsKey(it.GetHashCode()))
            {
                hash_obj_transbefore_dict_tooltip[it.GetHashCode()] = it_str_current;
            }
            it_text_before_translate = hash_obj_transbefore_dict_tooltip[it.GetHashCode()];
            return it_text_before_translate;
        }
        /// <summary>
        /// Elements listed in exceptItems or tagged "trans-not" are skipped. Only plain string
        /// text, content or headers are translated; non-string Content of the listed button-like
        /// controls is walked recursively instead.
        /// </summary>
        public static void trans(this DependencyObject gridroot, List<DependencyObject> exceptItems = null)
        {
            // A ComboBox root translates only its own ComboBoxItem entries whose Content is a
            // plain string; items of other types are left alone.
            if (gridroot is ComboBox)
            {
                if ((gridroot as FrameworkElement).Tag.ValStr() == "trans-not")
                    return;
                foreach (var item in (gridroot as ComboBox).Items)
                {
                    if (!(item is ComboBoxItem))
                    {
                    }
                    else if (((item as ComboBoxItem).Content != null && (item as ComboBoxItem).Content.GetType().Name.ToLower() == "string"))
                    {
                        var content = get_text_before_trans(item, (item as ComboBoxItem).Content.ValStr());
                        textchange_go = false;
                        (item as ComboBoxItem).Content = trans(content);
                        textchange_go = true;
                        // An empty or whitespace source tooltip is set to null, so no blank
                        // tooltip appears.
                        var tooltip = get_tooltip_before_trans(item, (item as ComboBoxItem).ToolTip.ValStr());
                        if (!string.IsNullOrWhiteSpace(tooltip))
                            (item as ComboBoxItem).ToolTip = trans(tooltip);
                        else
                            (item as ComboBoxItem).ToolTip = null;
                    }
                }
            }
            else
            {
                // A null list becomes empty so the Contains checks need no null test. The
                // recursion into nested content passes no list, so exclusions do not reach inside
                // button content.
                if (exceptItems == null)
                    exceptItems = new List<DependencyObject>();
                var textBlocks = gridroot.FindAllChildrenOfType<TextBlock>();
                foreach (var it in textBlocks)
                {
                    if (exceptItems.Contains(it))
                        continue;
                    if (it.Tag.ValStr() == "trans-not")
                    {
                        continue;
                    }

                    // With inlines, each Run is translated on its own, because setting Text would
                    // replace the inlines with a single run. In this case the TextBlock's own text
                    // is not cached.
                    if (it.Inlines.Count > 0)
                    {
                        foreach (var inline in it.Inlines.ToList())
                        {
                            // Inline types other than Run, such as Bold or Hyperlink, are skipped
                            // along with their children.
                            Run run = inline as Run;
                            if (run != null) // 修改 Run 的文本
                            {
                                var content = get_text_before_trans(run, run.Text.ValStr());
                                textchange_go = false;
                                run.Text = trans(content);
                                textchange_go = true;

                                var tooltip = get_tooltip_before_trans(run, run.ToolTip.ValStr());
                                if (!string.IsNullOrWhiteSpace(tooltip))
                                    run.ToolTip = trans(tooltip);
                                else
                                    run.ToolTip = null;
                            }
                        }

                        var it_tooltip = get_tooltip_before_trans(it, it.ToolTip.ValStr());
                        if (!string.IsNullOrWhiteSpace(it_tooltip))
                            it.ToolTip = trans(it_tooltip);
                        else
                            it.ToolTip = null;
                    }
                    else
                    {
                        var content = get_text_before_trans(it, it.Text.ValStr());
                        textchange_go = false;
                        it.Text = trans(content);
                        textchange_go = true;

                        var tooltip = get_tooltip_before_trans(it, it.ToolTip.ValStr());
                        if (!string.IsNullOrWhiteSpace(tooltip))
                            it.ToolTip = trans(tooltip);
                        else
                            it.ToolTip = null;
                    }
                }

                // TextBox text is translated too, so text matching a key is replaced; the
                // "trans-not" tag opts a box out.
                foreach (var item in gridroot.FindAllChildrenOfType<TextBox>())
                {
                    if (exceptItems.Contains(item))
                        continue;
                    if (item.Tag.ValStr() == "trans-not")
                    {
                        continue;
                    }

                    TextBox it = item;

                    var content = get_text_before_trans(it, it.Text.ValStr());
                    textchange_go = false;
                    it.Text = trans(content);
                    textchange_go = true;

                    var tooltip = get_tooltip_before_trans(it, it.ToolTip.ValStr());
                    if (!string.IsNullOrWhiteSpace(tooltip))
                        it.ToolTip = trans(tooltip);
                    else
                        it.ToolTip = null;
                }

                // GroupBox headers are handled here because the ContentControl pass below does not
                // list GroupBox; only string headers are translated.
                foreach (var item in gridroot.FindAllChildrenOfType<GroupBox>())
                {
                    if (exceptItems.Contains(item))
                        continue;
                    if (item.Tag.ValStr() == "trans-not")
                        continue;
                    GroupBox it = item;
                    if (it.Header != null && it.Header.GetType().Name.ToLower() == "string")
                    {
                        var content = get_text_before_trans(it, it.Header.ValStr());
                        textchange_go = false;
                        it.Header = trans(content);
                        textchange_go = true;

                        var tooltip = get_tooltip_before_trans(it, it.ToolTip.ValStr());
                        if (!string.IsNullOrWhiteSpace(tooltip))
                            it.ToolTip = trans(tooltip);
                        else
                            it.ToolTip = null;
                    }
                }

                var contentControls = gridroot.FindAllChildrenOfType<ContentControl>();

                foreach (var item in contentControls)
                {
                    if (exceptItems.Contains(item))
                        continue;
                    else if (item.Tag.ValStr() == "trans-not")
                    {
                        continue;
                    }
                    else if (item is Button || item is CheckBox || item is RadioButton || item is ComboBoxItem || item is Label)
                    {
                        // Only Button, CheckBox, RadioButton, ComboBoxItem and Label are handled;
                        // other ContentControls, such as Window or ScrollViewer, are skipped.
                        // Non-string DependencyObject content, such as a panel, is translated by
                        // recursion.
                        if (item.Content != null)
                        {
                            if (item.Content.GetType().Name.ToLower() == "string")
                            {
                                var content = get_text_before_trans(item, item.Content.ValStr());
                                textchange_go = false;
                                item.Content = trans(content);
                                textchange_go = true;

                                var tooltip = get_tooltip_before_trans(item, item.ToolTip.ValStr());
                                if (!string.IsNullOrWhiteSpace(tooltip))
                                    item.ToolTip = trans(tooltip);
                                else
                                    item.ToolTip = null;
                            }
                            else if(item.Content is DependencyObject)
                                (item.Content as DependencyObject).trans();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Used for re-translation; a HeaderedContentControl is excluded from the ContentControl
        /// case so its Header, not its Content, is translated.
        /// </summary>
        private static void trans_single(this DependencyObject gridroot)
        {
            // This branch is checked first and excludes headered controls, so GroupBox and similar
            // controls reach the Header branch below.
            if (gridroot is ContentControl && !(gridroot is HeaderedContentControl))
            {
                ContentControl item = gridroot as ContentControl;
                var content = get_text_before_trans(item, item.Content.ValStr());
                textchange_go = false;
                item.Content = trans(content);
                textchange_go = true;

                var tooltip = get_tooltip_before_trans(item, item.ToolTip.ValStr());
                if (!string.IsNullOrWhiteSpace(tooltip))
                    item.ToolTip = trans(tooltip);
                else
                    item.ToolTip = null;
                // Each branch returns, so an element is handled by the first type it matches.
                return;
            }

            if (gridroot is TextBlock)
            {
                var it = gridroot as TextBlock;

                var content = get_text_before_trans(it, it.Text.ValStr());
                textchange_go = false;
                it.Text = trans(content);
                textchange_go = true;

                var tooltip = get_tooltip_before_trans(it, it.ToolTip.ValStr());
                if (!string.IsNullOrWhiteSpace(tooltip))
                    it.ToolTip = trans(tooltip);
                else
                    it.ToolTip = null;
                return;
            }
            if (gridroot is Run)
            {
                var it = gridroot as Run;

                var content = get_text_before_trans(it, it.Text.ValStr());
                textchange_go = false;
                it.Text = trans(content);
                textchange_go = true;

                var tooltip = get_tooltip_before_trans(it, it.ToolTip.ValStr());
                if (!string.IsNullOrWhiteSpace(tooltip))
                    it.ToolTip = trans(tooltip);
                else
                    it.ToolTip = null;
                return;
            }
            if (gridroot is TextBox)
            {
                var it = gridroot as TextBox;

                var content = get_text_before_trans(it, it.Text.ValStr());
                textchange_go = false;
                it.Text = trans(content);
                textchange_go = true;

                var tooltip = get_tooltip_before_trans(it, it.ToolTip.ValStr());
                if (!string.IsNullOrWhiteSpace(tooltip))
                    it.ToolTip = trans(tooltip);
                else
                    it.ToolTip = null;
                return;
            }
            if (gridroot is HeaderedContentControl)
            {
                var it = gridroot as HeaderedContentControl;

                var content = get_text_before_trans(it, it.Header.ValStr());
                textchange_go = false;
                it.Header = trans(content);
                textchange_go = true;

                var tooltip = get_tooltip_before_trans(it, it.ToolTip.ValStr());
                if (!string.IsNullOrWhiteSpace(tooltip))
                    it.ToolTip = trans(tooltip);
                else
                    it.ToolTip = null;
                return;
            }
        }

        // 主方法：将文本分割成适合翻译的部分
        public static string[] SplitTextByLanguage(this string text)
        {
            // Null or "" gives an empty array. The CJK check comes first, so a single ideograph
            // splits the whole string into single characters, spaces and Latin letters included:
            // "OK确定" gives "O","K","确","定". Kana and then Hangul trigger the same per-character
            // split. Any other text splits on spaces with empty parts dropped, so "Hello  world"
            // gives "Hello","world".
            if (string.IsNullOrEmpty(text))
                return new string[0];

            // 检查文本是否包含中文字符
            if (text.Any(c => c >= '\u4E00' && c <= '\u9FA5'))
            {
                // 中文按字分割
                return text.Select(c => c.ToString()).ToArray();
            }
            // 检查文本是否是日语（简单判断：是否包含日语字符）
            if (text.Any(c => (c >= '\u3040' && c <= '\u309F') || // 日语平假名
                             (c >= '\u30A0' && c <= '\u30FF')))  // 日语片假名
            {
                // 日语按字分割
                return text.Select(c => c.ToString()).ToArray();
            }
            // 检查文本是否是韩语（简单判断：是否包含韩语字符）
            if (text.Any(c => c >= '\uAC00' && c <= '\uD7A3'))
            {
                // 韩语按字分割
                return text.Select(c => c.ToString()).ToArray();
            }
            // 默认其他语言按空格分割（如英语等）
            return text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
