/*
 * Wraps Lib.Trans.TranslationCore for translating strings and switching languages, and tracks WPF
 * and UWP objects so their text can be translated again later. ChangeLanguage, the two load
 * methods and the string trans methods first run a lazy setup. The setup points the core at the
 * Languages folder and at cache-cfg/lan.default under the application base directory, then copies
 * the language list and code-to-name map into static fields. Walking UI trees is left to
 * WpfTranslationApplier and UwpTranslationApplier. They get get_text_before_trans to fetch each
 * object's untranslated text and a setter for the flag that pauses text-change tracking.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using PhotoApp.Enums;

namespace System
{
    public static class PepeLang
    {
        /// <summary>
        /// Set only after setup succeeds, so a failed setup is tried again on the next call.
        /// </summary>
        private static bool init_done = false;
        public static List<string> AvailableLanguages { get; private set; } = new List<string>();
        internal static Dictionary<string, string> lan_code_name_dict = new Dictionary<string, string>();
        /// <summary>
        /// Overwritten with the core's default code after setup, after LoadDefaultLan and after
        /// each successful change.
        /// </summary>
        public static string defaultLangCode = "zh-CN";
        /// <summary>
        /// Holds each tracked object by its hash code, keeping it referenced, so
        /// trans_all_force_again can reach every object ever translated.
        /// </summary>
        private static Dictionary<int, object> hash_obj_transdone_dict = new Dictionary<int, object>();
        /// <summary>
        /// Untranslated text per tracked object, keyed by the same hash code as
        /// hash_obj_transdone_dict.
        /// </summary>
        private static Dictionary<int, string> hash_obj_transbefore_dict = new Dictionary<int, string>();
        /// <summary>
        /// While false, the change listeners skip recording, so text written during that time is
        /// not taken as the new original.
        /// </summary>
        private static bool textchange_go = true;

        public static void ChangeLanguage(string cultureName)
        {
            EnsureTranslationInitialized();
            bool changed = false;
            try
            {
                if (Lib.Trans.TranslationCore.ChangeLanguage(cultureName))
                {
                    defaultLangCode = Lib.Trans.TranslationCore.DefaultLanguageCode;
                    SyncLanguageInfo();
                    changed = true;
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
            // The publish comes after the try, so a false result or an exception publishes
            // nothing. On success subscribers are told only once the static language info has been
            // synced, and they run on pool threads.
            if (changed)
            {
                MsgManager.PublishMsgAsyn(PubMsgType.DoEventCommon, new object[] { "LanguagesChanged" });
            }
        }

        public static void LoadLanguageTypeAll()
        {
            EnsureTranslationInitialized();
            SyncLanguageInfo();
        }

        internal static void LoadDefaultLan()
        {
            EnsureTranslationInitialized();
            defaultLangCode = Lib.Trans.TranslationCore.DefaultLanguageCode;
            SyncLanguageInfo();
        }

        private static void EnsureTranslationInitialized()
        {
            if (init_done) return;
            try
            {
                string landir = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Languages");
                string defaultfile = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cache-cfg", "lan.default");
                Lib.Trans.TranslationCore.Configure(landir, defaultfile);
                Lib.Trans.TranslationCore.Initialize();
                defaultLangCode = Lib.Trans.TranslationCore.DefaultLanguageCode;
                SyncLanguageInfo();
                init_done = true;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        private static void SyncLanguageInfo()
        {
            // Takes a copy of the core's list; a null list from the core becomes empty.
            AvailableLanguages = new List<string>(Lib.Trans.TranslationCore.AvailableLanguages ?? new List<string>());
            // Cleared and refilled, so codes the core no longer reports disappear from the map.
            lan_code_name_dict.Clear();
            foreach (var kv in Lib.Trans.TranslationCore.GetLanguageNameMap())
            {
                lan_code_name_dict[kv.Key] = kv.Value;
            }
        }

        public static string trans_fmt(this string str, params object[] ps)
        {
            EnsureTranslationInitialized();
            return Lib.Trans.TranslationCore.TranslateFormat(str, ps);
        }

        public static string trans(this string str)
        {
            EnsureTranslationInitialized();
            return Lib.Trans.TranslationCore.Translate(str);
        }

        public static void trans_all_force_again()
        {
            // Re-applies translation to every object seen so far, whichever tree it came from;
            // objects of neither framework are skipped.
            foreach (object obj in hash_obj_transdone_dict.Values)
            {
                if (obj is System.Windows.DependencyObject)
                {
                    trans_single(obj as System.Windows.DependencyObject);
                }
                if (obj is global::Windows.UI.Xaml.DependencyObject)
                {
                    trans_single(obj as global::Windows.UI.Xaml.DependencyObject);
                }
            }
        }

        /// <summary>
        /// 取得翻译前的原文，首次遇到时记录并监听文本变化
        /// </summary>
        private static string get_text_before_trans(object it, string it_str_current)
        {
            // The first sighting stores the current text as the original; later calls return the
            // stored text, not what the control now shows. For example, code setting a tracked
            // TextBlock to "Save" while tracking is on makes "Save" the original for the next
            // translation.
            if (!hash_obj_transbefore_dict.ContainsKey(it.GetHashCode()))
            {
                hash_obj_transbefore_dict[it.GetHashCode()] = it_str_current;
                hash_obj_transdone_dict[it.GetHashCode()] = it;
                if (it is System.Windows.Controls.TextBlock)
                {
                    var tb = it as System.Windows.Controls.TextBlock;
                    var dpd = DependencyPropertyDescriptor.FromProperty(System.Windows.Controls.TextBlock.TextProperty, typeof(System.Windows.Controls.TextBlock));
                    dpd.AddValueChanged(tb, (s, e) =>
                    {
                        if (!textchange_go) return;
                        hash_obj_transbefore_dict[it.GetHashCode()] = tb.Text;
                    });
                }
                else if (it is System.Windows.Controls.TextBox)
                {
                    var tb = it as System.Windows.Controls.TextBox;
                    var dpd = DependencyPropertyDescriptor.FromProperty(System.Windows.Controls.TextBox.TextProperty, typeof(System.Windows.Controls.TextBox));
                    dpd.AddValueChanged(tb, (s, e) =>
                    {
                        if (!textchange_go) return;
                        hash_obj_transbefore_dict[it.GetHashCode()] = tb.Text;
                    });
                }
                else if (it is System.Windows.Controls.ContentControl && !(it is System.Windows.Controls.HeaderedContentControl))
                {
                    // HeaderedContentControl derives from ContentControl, so it is kept out of
                    // this branch and tracked by its Header below instead of its Content.
                    var tb = it as System.Windows.Controls.ContentControl;
                    var dpd = DependencyPropertyDescriptor.FromProperty(System.Windows.Controls.ContentControl.ContentProperty, typeof(System.Windows.Controls.ContentControl));
                    dpd.AddValueChanged(tb, (s, e) =>
                    {
                        if (!textchange_go) return;
                        hash_obj_transbefore_dict[it.GetHashCode()] = StaticTool.ValStr(tb.Content);
                    });
                }
                else if (it is System.Windows.Controls.HeaderedContentControl)
                {
                    var tb = it as System.Windows.Controls.HeaderedContentControl;
                    var dpd = DependencyPropertyDescriptor.FromProperty(System.Windows.Controls.HeaderedContentControl.HeaderProperty, typeof(System.Windows.Controls.HeaderedContentControl));
                    dpd.AddValueChanged(tb, (s, e) =>
                    {
                        if (!textchange_go) return;
                        hash_obj_transbefore_dict[it.GetHashCode()] = StaticTool.ValStr(tb.Header);
                    });
                }
            }
            // Objects of other types get no listener, so their first stored text stays the
            // original.
            return hash_obj_transbefore_dict[it.GetHashCode()];
        }

        public static void trans(this System.Windows.DependencyObject gridroot, List<System.Windows.DependencyObject> exceptItems = null)
        {
            // Does not run the lazy setup itself; translation of each element goes through the
            // applier.
            WpfTranslationApplier.Apply(gridroot, exceptItems, get_text_before_trans, v => textchange_go = v);
        }

        public static void trans(this global::Windows.UI.Xaml.DependencyObject gridroot, List<global::Windows.UI.Xaml.DependencyObject> exceptItems = null)
        {
            UwpTranslationApplier.Apply(gridroot, exceptItems, get_text_before_trans, v => textchange_go = v);
        }

        private static void trans_single(this System.Windows.DependencyObject gridroot)
        {
            WpfTranslationApplier.ApplySingle(gridroot, get_text_before_trans, v => textchange_go = v);
        }

        private static void trans_single(this global::Windows.UI.Xaml.DependencyObject gridroot)
        {
            UwpTranslationApplier.ApplySingle(gridroot, get_text_before_trans, v => textchange_go = v);
        }

        /// <summary>
        /// 中日韩文字按单字拆分，其他按空格拆分
        /// </summary>
        public static string[] SplitTextByLanguage(this string text)
        {
            // One CJK character anywhere splits the whole text per character, spaces included: "ab
            // 你好" gives "a","b"," ","你","好". Otherwise "hello  world" gives "hello","world", with
            // empty pieces dropped.
            if (string.IsNullOrEmpty(text)) return new string[0];
            else if (text.Any(c => c >= 0x4E00 && c <= 0x9FA5))
            {
                return text.Select(c => c.ToString()).ToArray();
            }
            else if (text.Any(c => (c >= 0x3040 && c <= 0x309F) || (c >= 0x30A0 && c <= 0x30FF)))
            {
                return text.Select(c => c.ToString()).ToArray();
            }
            else if (text.Any(c => c >= 0xAC00 && c <= 0xD7A3))
            {
                return text.Select(c => c.ToString()).ToArray();
            }
            else return text.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
