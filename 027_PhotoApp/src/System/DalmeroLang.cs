/*
 * Static helper that localises UI text from XML language files and translates WPF element trees.
 * The first call to trans(string) runs the whole load sequence: it lists the files in the
 * Languages folder, reads the code-to-name table from the first of them, reads the saved default
 * code from cache-cfg/lan.default, and then loads that language's translations through
 * ChangeLanguage. After that, each string lookup is a dictionary hit on a key that has its line
 * breaks escaped. The tree-walking trans records each element's source text by hash code, so
 * repeated passes always translate from that source and not from an already translated value.
 * Value-change listeners update that source when the application sets new text, and the shared
 * textchange_go flag silences them during the helper's own writes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Newtonsoft.Json;
using System.Xml;

namespace System
{
    public static class DalmeroLang
    {
        /// <summary>
        /// Maps a key, the chinit attribute with line breaks written as the two characters \r or
        /// \n, to the translated text with real line breaks. It is never cleared, so a key missing
        /// from a newly chosen file keeps the text from the file loaded earlier.
        /// </summary>
        static Dictionary<string, string> resource_key_trans_dict = new Dictionary<string, string>();

        /// <summary>
        /// Stays false until trans(string) has run the load sequence. reset_lan sets it back to
        /// false, so the next lookup reloads everything.
        /// </summary>
        static bool init_done = false;
        /// <summary>
        /// Set by LoadDefaultLan. ChangeLanguage writes the chosen code to this path, so
        /// LoadDefaultLan must have run first.
        /// </summary>
        static string lanDefaultPath = "";
        /// <summary>
        /// Language code to display name, built from entries whose cat attribute is "lan". It is
        /// rebuilt from whichever file was loaded last.
        /// </summary>
        internal static Dictionary<string, string> lan_code_name_dict = new Dictionary<string, string>();
        static string str_signs = @"~!@#$%^&*()_\-+=<>?:""{}|,.\/;'\\[\]·~！@#￥%……&*（）——\-+={}|《》？：“”【】、；‘'，。、";
        /// <summary>
        /// Holds the file name, without extension, of each *.xml file in Languages. The list is
        /// empty when the folder is missing.
        /// </summary>
        public static List<string> AvailableLanguages { get; private set; }
        private static void LoadAvailableLanguages()
        {
            AvailableLanguages = new List<string>();

            // 使用基目录（适用于.NET Framework和.NET Core）
            string languagesDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Languages");

            if (Directory.Exists(languagesDir))
            {
                // The order comes from Directory.GetFiles, which does not promise any order, so
                // the "first" file used by LoadLanguageTypeAll follows the file system's order.
                AvailableLanguages = Directory.GetFiles(languagesDir, "*.xml")
                                             .Select(f => Path.GetFileNameWithoutExtension(f))
                                             .ToList();
            }
        }
        /// <summary>
        /// 切换语言
        /// </summary>
        /// <param name="cultureName"></param>
        public static void ChangeLanguage(string cultureName)
        {
            // Only the calling thread's cultures change. A name the runtime does not recognise
            // throws here, before the file check.
            Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(cultureName);
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(cultureName);

            string lanFile = AppDomain.CurrentDomain.BaseDirectory + @"Languages\" + cultureName + ".xml";

            // If the file is missing, the thread culture set above stays, but the tables and the
            // saved default are left unchanged.
            if (File.Exists(lanFile) == false)
                return;

            defaultLangCode = cultureName;
            // Saves the choice so that LoadDefaultLan picks it up on the next start.
            // File.WriteAllText does not create the cache-cfg folder, and this call sits outside
            // the try block.
            File.WriteAllText(lanDefaultPath, cultureName);

            // The table is rebuilt from the chosen file, so language names are shown in the newly
            // chosen language.
            lan_code_name_dict.Clear();

            // Any failure in parsing is swallowed. Entries read before the failure stay in both
            // tables, and the remaining entries are skipped.
            try
            {
                XmlDocument xd = new XmlDocument();
                xd.Load(lanFile);

                // Only the first resources element is read. If there is none, the indexer returns
                // null and the following call throws, which the catch absorbs.
                XmlNodeList items_list = xd.GetElementsByTagName("resources")[0].SelectNodes("string");

                foreach (XmlNode node in items_list)
                {
                    // A string element without chinit or cat throws, which ends the loop for all
                    // remaining entries.
                    var key = node.Attributes["chinit"].Value;

                    // The escapes are turned into real line breaks. For example, file text "A\nB",
                    // written with a backslash, is stored as A, a newline, then B. A repeated key
                    // keeps its last value.
                    resource_key_trans_dict[key] = node.InnerText.Replace("\\r", "\r").Replace("\\n", "\n");

                    if (node.Attributes["cat"].Value == "lan")
                    {
                        lan_code_name_dict[key] = resource_key_trans_dict[key];
                    }

                }

            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Fills only the code-to-name table, from the first available file, and leaves the
        /// translations alone. This gives LoadDefaultLan a list to check the saved code against
        /// before any language is loaded.
        /// </summary>
        public static void LoadLanguageTypeAll()
        {
            try
            {
                if (AvailableLanguages == null || AvailableLanguages.Count == 0)
                    return;

                string cultureName = AvailableLanguages.FirstOrDefault();
                string lanFile = AppDomain.CurrentDomain.BaseDirectory + @"Languages\" + cultureName + ".xml";

                if (File.Exists(lanFile) == false)
                    return;

                lan_code_name_dict.Clear();

                XmlDocument xd = new XmlDocument();
                xd.Load(lanFile);

                XmlNodeList items_list = xd.GetElementsByTagName("resources")[0].SelectNodes("string");

                foreach (XmlNode node in items_list)
                {
                    var key = node.Attributes["chinit"].Value;

                    if (node.Attributes["cat"].Value == "lan")
                    {
                        // Unlike ChangeLanguage, this stores the raw inner text without turning
                        // the escapes into line breaks.
                        lan_code_name_dict[key] = node.InnerText;
                    }
                }
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// The saved code is kept only if it is a key of lan_code_name_dict. Otherwise the first
        /// key is used, or the saved code when the table is empty. With no saved file, defaultLangCode
        /// keeps its current value.
        /// </summary>
        internal static string LoadDefaultLan()
        {
            // Besides the lookup, this sets the path that ChangeLanguage later writes to.
            lanDefaultPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cache-cfg", "lan.default");
            try
            {
                if (File.Exists(lanDefaultPath))
                {
                    // Trim drops a trailing newline or spaces left in the saved file.
                    defaultLangCode = File.ReadAllText(lanDefaultPath).Trim();
                    if (!lan_code_name_dict.ContainsKey(defaultLangCode))
                    {
                        // For example, a saved "fr-FR" with table keys en-US and zh-CN becomes
                        // whichever key the dictionary enumerates first.
                        defaultLangCode = lan_code_name_dict.Keys.FirstOrDefault() ?? defaultLangCode;
                    }
                }
            }
            catch (Exception ex)
            {
            }

            return defaultLangCode;
        }
        /// <summary>
        /// The format string is translated first and then formatted. The translation must therefore
        /// keep the same {0}-style placeholders, because string.Format throws FormatException when
        /// a placeholder index goes past ps.
        /// </summary>
        public static string trans_fmt(this string str, params object[] ps)
        {
            return string.Format(str.trans(), ps);
        }
        /// <summary>
        /// Only clears the flag. The next trans(string) call rereads the language list, the saved
        /// default and the translations.
        /// </summary>
        public static void reset_lan()
        {
            init_done = false;
        }

        /// <summary>
        /// Null or empty input returns at once, before any loading takes place.
        /// </summary>
        public static string trans(this string str)
        {
            if (string.IsNullOrEmpty(str))
                return str;

            if (init_done == false)
            {

                // The order matters: the code table must exist before LoadDefaultLan checks the
                // saved code against it, and ChangeLanguage needs the resolved defaultLangCode.
                LoadAvailableLanguages();

                LoadLanguageTypeAll();
                LoadDefaultLan();
                ChangeLanguage(defaultLangCode);

                init_done = true;
            }

            // Text with no CJK ideograph, ASCII letter or digit, such as "..." or "-", is returned
            // without a lookup.
            if (System.Text.RegularExpressions.Regex.IsMatch(str, @"[\u4e00-\u9fffA-Za-z0-9]+") == false)
                return str;

            // Turns the input into the key form used in the file. For example, A, a newline, then
            // B becomes the key "A\nB" with a literal backslash.
            var target = str.Replace("\r", "\\r").Replace("\n", "\\n");

            if (resource_key_trans_dict.ContainsKey(target))
            {
                return resource_key_trans_dict[target];
            }
            else
            {
                // When no key matches, the original string comes back unchanged, with its real
                // line breaks.
                return str;
            }
        }

        /// <summary>
        /// Holds each recorded element by its hash code, which keeps a reference to it for as long
        /// as the helper lives.
        /// </summary>
        private static Dictionary<int, object> hash_obj_transdone_dict = new Dictionary<int, object>();
        /// <summary>
        /// Source text per element hash code. It is recorded on first sight and afterwards updated
        /// only by the change listeners.
        /// </summary>
        private static Dictionary<int, string> hash_obj_transbefore_dict = new Dictionary<int, string>();
        /// <summary>
        /// Source tooltip text per element. It is recorded once, and no listener ever updates it.
        /// </summary>
        private static Dictionary<int, string> hash_obj_transbefore_dict_tooltip = new Dictionary<int, string>();

        /// <summary>
        /// On the first call for an element, this stores it_str_current as the source. Later calls
        /// ignore it_str_current and return the stored source. For a TextBlock, TextBox,
        /// ContentControl or HeaderedContentControl, it also attaches a listener that records text
        /// the application sets later. A Run gets no listener, so its first text stays its source.
        /// For example, a button whose content is "OK" keeps "OK" as its source after translation,
        /// so each pass translates "OK" again.
        /// </summary>
        static string get_text_before_trans(object it, string it_str_current)
        {
            if (hash_obj_transbefore_dict.ContainsKey(it.GetHashCode()) == false)
            {
                hash_obj_transbefore_dict[it.GetHashCode()] = it_str_current;
                hash_obj_transdone_dict[it.GetHashCode()] = it;
                if (it is System.Windows.Controls.TextBlock)
                {
                    var tb = it as System.Windows.Controls.TextBlock;
                    System.ComponentModel.DependencyPropertyDescriptor
       .FromProperty(TextBlock.TextProperty, typeof(TextBlock))
       .AddValueChanged(tb, (s, e) =>
       {
           // The flag is false while the helper writes a translation, so the translated text does
           // not replace the stored source.
           if (textchange_go == false)
               return;
           hash_obj_transbefore_dict[it.GetHashCode()] = tb.Text;
       });
                }
                else if (it is System.Windows.Controls.TextBox)
                {
                    var tb = it as System.Windows.Controls.TextBox;
                    System.ComponentModel.DependencyPropertyDescriptor
         .FromProperty(TextBox.TextProperty, typeof(TextBox))
         .AddValueChanged(tb, (s, e) =>
         {
             if (textchange_go == false)
                 return;
             hash_obj_transbefore_dict[it.GetHashCode()] = tb.Text;
         });
                }
                else if (it is System.Windows.Controls.ContentControl && !(it is System.Windows.Controls.HeaderedContentControl))
                {
                    var tb = it as System.Windows.Controls.ContentControl;
                    System.ComponentModel.DependencyPropertyDescriptor
         .FromProperty(ContentControl.ContentProperty, typeof(ContentControl))
         .AddValueChanged(tb, (s, e) =>
         {
             if (textchange_go == false)
                 return;
             // A ComboBoxItem takes this branch, since it is a ContentControl but not a
             // HeaderedContentControl. Content that is not a string is stored through ToString.
             hash_obj_transbefore_dict[it.GetHashCode()] = tb.Content == null ? string.Empty : tb.Content.ToString();
         });
                }
                else if (it is System.Windows.Controls.HeaderedContentControl)
                {
                    var tb = it as System.Windows.Controls.HeaderedContentControl;
                    System.ComponentModel.DependencyPropertyDescriptor
         .FromProperty(HeaderedContentControl.HeaderProperty, typeof(HeaderedContentControl))
         .AddValueChanged(tb, (s, e) =>
         {
             if (textchange_go == false)
                 return;
             hash_obj_transbefore_dict[it.GetHashCode()] = tb.Header == null ? string.Empty : tb.Header.ToString();
         });
                }
            }

            return hash_obj_transbefore_dict[it.GetHashCode()];
        }
        /// <summary>
        /// Records the first tooltip text seen for the element. Because there is no listener,
        /// tooltips that the application changes later are translated from the old text.
        /// </summary>
        static string get_tooltip_before_trans(object it, string it_str_current)
        {
            if (hash_obj_transbefore_dict_tooltip.ContainsKey(it.GetHashCode()) == false)
            {
                hash_obj_transbefore_dict_tooltip[it.GetHashCode()] = it_str_current;
            }
            return hash_obj_transbefore_dict_tooltip[it.GetHashCode()];
        }

        /// <summary>
        /// A single flag shared by every listener. It is false only between the paired assignments
        /// around each translated write.
        /// </summary>
        static bool textchange_go = true;
        /// <summary>
        /// Controls tagged "trans-not" or listed in exceptItems are skipped. For a ComboBox, only
        /// its items that are ComboBoxItem are translated.
        /// </summary>
        public static void trans(this DependencyObject gridroot, List<DependencyObject> exceptItems = null)
        {
            if (gridroot is ComboBox)
            {
                // ValStr turns a null Tag into an empty string, so untagged combo boxes are not
                // skipped.
                if ((gridroot as FrameworkElement).Tag.ValStr() == "trans-not")
                    return;

                foreach (ComboBoxItem it in (gridroot as ComboBox).Items.OfType<ComboBoxItem>())
                {
                    // Items whose content is not a string, such as a panel, are left as they are.
                    if (it != null && it.Content != null && it.Content.GetType().Name.ToLower() == "string")
                    {
                        string it_str = get_text_before_trans(it, it.Content.ValStr());
                        textchange_go = false;
                        it.Content = it_str.trans();
                        textchange_go = true;

                        // A null tooltip reads as an empty string, which sends it into the branch
                        // that sets the tooltip to null.
                        var it_str_tooltip = get_tooltip_before_trans(it, it.ToolTip.ValStr());
                        // A tooltip element is left as it is. Otherwise an empty or whitespace-only
                        // source tooltip makes the tooltip null.
                        if (!(it.ToolTip is DependencyObject) && !string.IsNullOrWhiteSpace(it_str_tooltip))
                        {
                            it.ToolTip = it_str_tooltip.trans();
                        }
                        else if (!(it.ToolTip is DependencyObject))
                        {
                            it.ToolTip = null;
                        }

                    }
                }
                // A ComboBox never gets the tree pass, and exceptItems is not consulted for it.
                return;

            }

            if (exceptItems == null)
                exceptItems = new List<DependencyObject>();

            foreach (TextBlock obj in gridroot.FindAllChildrenOfType<TextBlock>())
            {
                if (exceptItems.Contains(obj) || obj.Tag.ValStr() == "trans-not")
                    continue;

                // When a TextBlock has inlines, each Run is translated on its own and the
                // TextBlock's Text is never assigned, because setting Text replaces all inlines
                // with one run.
                if (obj.Inlines.Count > 0)
                {
                    // The loop iterates over a copy of the inline collection.
                    foreach (var inline in obj.Inlines.ToList())
                    {
                        if (inline is Run run)
                        {
                            string it_str = get_text_before_trans(run, run.Text.ValStr());
                            textchange_go = false;
                            run.Text = it_str.trans();
                            textchange_go = true;

                            var it_str_tooltip = get_tooltip_before_trans(run, run.ToolTip.ValStr());
                            if (!(run.ToolTip is DependencyObject) && !string.IsNullOrWhiteSpace(it_str_tooltip))
                            {
                                run.ToolTip = it_str_tooltip.trans();
                            }
                            else if (!(run.ToolTip is DependencyObject))
                            {
                                run.ToolTip = null;
                            }

                        }
                    }

                    // The TextBlock's own tooltip is handled separately from the tooltips of its
                    // runs.
                    var obj_str_tooltip = get_tooltip_before_trans(obj, obj.ToolTip.ValStr());
                    if (!(obj.ToolTip is DependencyObject) && !string.IsNullOrWhiteSpace(obj_str_tooltip))
                    {
                        obj.ToolTip = obj_str_tooltip.trans();
                    }
                    else if (!(obj.ToolTip is DependencyObject))
                    {
                        obj.ToolTip = null;
                    }
                }
                else
                {
                    string it_str = get_text_before_trans(obj, obj.Text.ValStr());
                    textchange_go = false;
                    obj.Text = it_str.trans();
                    textchange_go = true;

                    var it_str_tooltip = get_tooltip_before_trans(obj, obj.ToolTip.ValStr());
                    if (!(obj.ToolTip is DependencyObject) && !string.IsNullOrWhiteSpace(it_str_tooltip))
                    {
                        obj.ToolTip = it_str_tooltip.trans();
                    }
                    else if (!(obj.ToolTip is DependencyObject))
                    {
                        obj.ToolTip = null;
                    }
                }
            }
            // Text boxes are translated as well. Text typed by the user becomes the new source
            // through the listener and is looked up on the next pass.
            foreach (TextBox obj in gridroot.FindAllChildrenOfType<TextBox>())
            {
                if (exceptItems.Contains(obj) || obj.Tag.ValStr() == "trans-not")
                    continue;

                string it_str = get_text_before_trans(obj, obj.Text.ValStr());
                textchange_go = false;
                obj.Text = it_str.trans();
                textchange_go = true;

                var it_str_tooltip = get_tooltip_before_trans(obj, obj.ToolTip.ValStr());
                if (!(obj.ToolTip is DependencyObject) && !string.IsNullOrWhiteSpace(it_str_tooltip))
                {
                    obj.ToolTip = it_str_tooltip.trans();
                }
                else if (!(obj.ToolTip is DependencyObject))
                {
                    obj.ToolTip = null;
                }
            }
            foreach (GroupBox obj in gridroot.FindAllChildrenOfType<GroupBox>())
            {
                if (exceptItems.Contains(obj) || obj.Tag.ValStr() == "trans-not")
                    continue;

                // A GroupBox whose header is not a string, such as a panel, is skipped along with
                // its tooltip.
                if (obj.Header == null || obj.Header.GetType().Name.ToLower() != "string")
                    continue;

                string it_str = get_text_before_trans(obj, obj.Header.ValStr());
                textchange_go = false;
                obj.Header = it_str.trans();
                textchange_go = true;

                var it_str_tooltip = get_tooltip_before_trans(obj, obj.ToolTip.ValStr());
                if (!(obj.ToolTip is DependencyObject) && !string.IsNullOrWhiteSpace(it_str_tooltip))
                {
                    obj.ToolTip = it_str_tooltip.trans();
                }
                else if (!(obj.ToolTip is DependencyObject))
                {
                    obj.ToolTip = null;
                }
            }
            // Among content controls, only these five kinds are touched. Others, such as
            // ToggleButton itself, are skipped.
            foreach (ContentControl obj in gridroot.FindAllChildrenOfType<ContentControl>())
            {
                if (exceptItems.Contains(obj) || obj.Tag.ValStr() == "trans-not")
                    continue;

                if (obj is Button || obj is CheckBox || obj is RadioButton || obj is ComboBoxItem || obj is System.Windows.Controls.Label)
                {
                    if (obj.Content != null)
                    {
                        // Content that is a DependencyObject is translated through a recursive
                        // call that starts with an empty except list, so items listed by the
                        // caller inside it are not excluded.
                        if (obj.Content.GetType().Name.ToLower() == "string")
                        {
                            string it_str = get_text_before_trans(obj, obj.Content.ValStr());
                            textchange_go = false;
                            obj.Content = it_str.trans();
                            textchange_go = true;

                            var it_str_tooltip = get_tooltip_before_trans(obj, obj.ToolTip.ValStr());
                            if (!(obj.ToolTip is DependencyObject) && !string.IsNullOrWhiteSpace(it_str_tooltip))
                            {
                                obj.ToolTip = it_str_tooltip.trans();
                            }
                            else if (!(obj.ToolTip is DependencyObject))
                            {
                                obj.ToolTip = null;
                            }
                        }
                        else if (obj.Content is DependencyObject)
                        {
                            (obj.Content as DependencyObject).trans();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Translates a single element by its type. The first branch excludes
        /// HeaderedContentControl, so those elements reach the Header branch instead. Content and
        /// Header are read through ValStr whatever their type and written back as a translated
        /// string. A type that matches no branch is left unchanged.
        /// </summary>
        static void trans_single(this DependencyObject gridroot)
        {
            if (gridroot is ContentControl && !(gridroot is HeaderedContentControl))
            {
                ContentControl content_control = gridroot as ContentControl;


                string it_str = get_text_before_trans(content_control, content_control.Content.ValStr());
                textchange_go = false;
                content_control.Content = it_str.trans();
                textchange_go = true;

                var it_str_tooltip = get_tooltip_before_trans(content_control, content_control.ToolTip.ValStr());
                if (!(content_control.ToolTip is DependencyObject) && !string.IsNullOrWhiteSpace(it_str_tooltip))
                {
                    content_control.ToolTip = it_str_tooltip.trans();
                }
                else if (!(content_control.ToolTip is DependencyObject))
                {
                    content_control.ToolTip = null;
                }
            }
            else if (gridroot is TextBlock)
            {
                TextBlock text_block = gridroot as TextBlock;

                string it_str = get_text_before_trans(text_block, text_block.Text.ValStr());
                textchange_go = false;
                text_block.Text = it_str.trans();
                textchange_go = true;

                var it_str_tooltip = get_tooltip_before_trans(text_block, text_block.ToolTip.ValStr());
                if (!(text_block.ToolTip is DependencyObject) && !string.IsNullOrWhiteSpace(it_str_tooltip))
                {
                    text_block.ToolTip = it_str_tooltip.trans();
                }
                else if (!(text_block.ToolTip is DependencyObject))
                {
                    text_block.ToolTip = null;
                }
            }
            else if (gridroot is Run)
            {
                Run run = gridroot as Run;

                string it_str = get_text_before_trans(run, run.Text.ValStr());
                textchange_go = false;
                run.Text = it_str.trans();
                textchange_go = true;

                var it_str_tooltip = get_tooltip_before_trans(run, run.ToolTip.ValStr());
                if (!(run.ToolTip is DependencyObject) && !string.IsNullOrWhiteSpace(it_str_tooltip))
                {
                    run.ToolTip = it_str_tooltip.trans();
                }
                else if (!(run.ToolTip is DependencyObject))
                {
                    run.ToolTip = null;
                }
            }
            else if (gridroot is System.Windows.Controls.TextBox)
            {
                TextBox text_box = gridroot as TextBox;

                string it_str = get_text_before_trans(text_box, text_box.Text.ValStr());
                textchange_go = false;
                text_box.Text = it_str.trans();
                textchange_go = true;

                var it_str_tooltip = get_tooltip_before_trans(text_box, text_box.ToolTip.ValStr());
                if (!(text_box.ToolTip is DependencyObject) && !string.IsNullOrWhiteSpace(it_str_tooltip))
                {
                    text_box.ToolTip = it_str_tooltip.trans();
                }
                else if (!(text_box.ToolTip is DependencyObject))
                {
                    text_box.ToolTip = null;
                }
            }
            else if (gridroot is HeaderedContentControl)
            {
                HeaderedContentControl headered_content_control = gridroot as HeaderedContentControl;


                string it_str = get_text_before_trans(headered_content_control, headered_content_control.Header.ValStr());
                textchange_go = false;
                headered_content_control.Header = it_str.trans();
                textchange_go = true;

                var it_str_tooltip = get_tooltip_before_trans(headered_content_control, headered_content_control.ToolTip.ValStr());
                if (!(headered_content_control.ToolTip is DependencyObject) && !string.IsNullOrWhiteSpace(it_str_tooltip))
                {
                    headered_content_control.ToolTip = it_str_tooltip.trans();
                }
                else if (!(headered_content_control.ToolTip is DependencyObject))
                {
                    headered_content_control.ToolTip = null;
                }
            }
        }


        /// <summary>
        /// Splits text into units: single characters when any character falls in the CJK, kana or
        /// Hangul ranges, and space-separated words otherwise. For example, "Hi 你" becomes "H",
        /// "i", " ", "你", with the space kept as its own element. "a  b" becomes "a" and "b".
        /// </summary>
        public static string[] SplitTextByLanguage(this string text)
        {
            if (string.IsNullOrEmpty(text))
                return new string[0];

            // 检测是否包含中文字符（Unicode范围：4E00-9FA5）
            if (text.Any(c => c >= '\u4E00' && c <= '\u9FA5'))
            {
                // The split is per UTF-16 char, so spaces and punctuation become elements too.
                return text.Select(c => c.ToString()).ToArray();
            }

            // 检测是否包含日文字符
            // 平假名：3040-309F
            // 片假名：30A0-30FF
            if (text.Any(c =>
                (c >= '\u3040' && c <= '\u309F') || // 平假名
                (c >= '\u30A0' && c <= '\u30FF')))  // 片假名
            {
                return text.Select(c => c.ToString()).ToArray();
            }

            // 检测是否包含韩文字符（Unicode范围：AC00-D7A3）
            if (text.Any(c => c >= '\uAC00' && c <= '\uD7A3'))
            {
                return text.Select(c => c.ToString()).ToArray();
            }

            // 默认处理：按英文习惯以空格分割
            return text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        }
        /// <summary>
        /// Null becomes an empty string, which lets Tag and ToolTip checks run without null tests.
        /// </summary>
        public static string ValStr(this object text)
        {
            if (text == null)
                return string.Empty;
            return text.ToString();
        }

        /// <summary>
        /// The starting value stays in effect when no saved file exists. LoadDefaultLan and
        /// ChangeLanguage overwrite it.
        /// </summary>
        public static string defaultLangCode = "zh-CN";
    }
}
