/*
 * Shows the update log on this settings page. On load it picks a log file by the current language
 * code, reads it, or falls back to a fixed placeholder, and renders the text into the rich text
 * box. For an empty or zh-CN code it uses the root 更新记录.txt. Otherwise it uses the first existing
 * language-specific candidate and still falls back to the root file. A click handler opens the
 * configured download page, and keyboard focus into the rich text box is refused.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Configuration;

namespace PhotoApp.Pages
{
    /// <summary> 系统设置 日志</summary>
    public partial class Page_Set_Log : UserControl, IClose
    {
        public Page_Set_Log()
        {
            InitializeComponent();
            System.PepeLang.trans(gridroot);
            Loaded += Page_Set_Log_Loaded;
        }

        private void Page_Set_Log_Loaded(object sender, RoutedEventArgs e)
        {
            string text_content = "暂无更新日志！";
            // If the resolved path does not exist, for example the root file is missing, the
            // placeholder text is shown instead.
            string logPath = ResolveUpdateLogFilePath();
            if (File.Exists(logPath))
            {
                text_content = File.ReadAllText(logPath);
            }
            set_log(text_content);
        }

        private static string ResolveUpdateLogFilePath()
        {
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            string 中文路径 = Path.Combine(baseDir, "更新记录.txt");
            // A null code counts as zh-CN, and a code that is blank after trimming also selects
            // the root file.
            string lang = (System.PepeLang.defaultLangCode ?? "zh-CN").Trim();
            if (string.IsNullOrWhiteSpace(lang) || string.Equals(lang, "zh-CN", StringComparison.OrdinalIgnoreCase))
            {
                return 中文路径;
            }

            // Candidates are tried in insertion order. For "en-US" the order is
            // Languages\UpdateLog\en-US.txt, then Lib.Trans\Languages\UpdateLog\en-US.txt, then
            // Languages\UpdateLog\en.txt, then the upward search.
            foreach (string candidate in BuildUpdateLogCandidates(baseDir, lang))
            {
                if (File.Exists(candidate))
                {
                    return candidate;
                }
            }
            // 当前语言无翻译稿时，仍显示应用根目录下主文件
            return 中文路径;
        }

        private static IEnumerable<string> BuildUpdateLogCandidates(string baseDir, string langCode)
        {
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var candidates = new List<string>();
            string file = langCode + ".txt";
            // Split always yields at least one element, so "en-US" gives "en". A code without a
            // dash, such as "fr", gives itself, and the resulting duplicate paths are dropped by
            // Track.
            string shortTag = (langCode.Split('-').FirstOrDefault() ?? langCode).Trim();
            // 优先：应用根目录下 Languages\UpdateLog（与 更新记录.txt 同级）
            Track(Path.Combine(baseDir, "Languages", "UpdateLog", file));
            Track(Path.Combine(baseDir, "Lib.Trans", "Languages", "UpdateLog", file));
            if (!string.IsNullOrWhiteSpace(shortTag))
            {
                Track(Path.Combine(baseDir, "Languages", "UpdateLog", shortTag + ".txt"));
            }

            // 从应用根目录起逐级向上（最多 8 级）查找 Lib.Trans\Languages\UpdateLog
            var dir = new DirectoryInfo(baseDir);
            // The first pass (i = 0) is baseDir itself, so its exact-code path repeats the one
            // added above and is discarded. The loop also stops early at the drive root, where
            // Parent is null.
            for (int i = 0; i < 8 && dir != null; i++, dir = dir.Parent)
            {
                Track(Path.Combine(dir.FullName, "Lib.Trans", "Languages", "UpdateLog", file));
                if (!string.IsNullOrWhiteSpace(shortTag))
                {
                    Track(Path.Combine(dir.FullName, "Lib.Trans", "Languages", "UpdateLog", shortTag + ".txt"));
                }
            }

            return candidates;

            void Track(string p)
            {
                // Paths are normalised to full form before the case-insensitive de-duplication, so
                // the same file reached by different spellings is listed once.
                string full = Path.GetFullPath(p);
                if (seen.Add(full))
                {
                    candidates.Add(full);
                }
            }
        }

        //根据每行的文本构建段落
        private void set_log(string textContent) 
        {
            try
            {
                // This splits on literal backslash escape text as well as real line breaks.
                // Combined sequences come before single ones so that CRLF counts as one break.
                // StringSplitOptions.None keeps empty lines as blank rows.
                string[] 文本行 = textContent.Split(new string[] { "\\r\\n", "\\r", "\\n", "\r\n", "\r", "\n" }, StringSplitOptions.None);

                // 获取 RichTextBox 的 Document
                FlowDocument document = rtb.Document;

                // 清空现有内容
                document.Blocks.Clear();

               // All lines share one paragraph separated by LineBreaks. With BlockLineHeight,
               // every line is then forced to exactly 25 units high.
               Paragraph 二级段落 = new Paragraph();
               
                //这里设置行间距
                二级段落.LineHeight = 25; // 可以根据需求调整
                
                二级段落.LineStackingStrategy = LineStackingStrategy.BlockLineHeight;
                for (int i = 0; i < 文本行.Length; i++)
                {
                    string 每行文本 = 文本行[i];
                    Run 行文本 = new Run(每行文本);
                    二级段落.Inlines.Add( 行文本);

                    // 除了最后一行，其他行添加换行符
                    if (i < 文本行.Length - 1)
                    {
                         LineBreak lineBreak = new LineBreak();
                        二级段落.Inlines.Add( lineBreak);
                    }
                }
             
                document.Blocks.Add( 二级段落);
            }
            catch (Exception ex)
            {
                // If an exception occurs after Blocks.Clear, the box stays empty.
                System.Loger.error(ex);
            }

        }

        /// <summary>
        /// This is required by IClose and is not invoked anywhere in this class.
        /// </summary>
        public Action action_close { get; set; }


        private void  RichTextBox_PreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // 阻止 RichTextBox 获得焦点
            if (e.NewFocus is RichTextBox)
            {
                // Marking the event handled cancels the focus change, so no caret or keyboard
                // input reaches the box.
                e.Handled = true;
            }
        }

        



    /// <summary> 用默认程序打开 app.config 中的更新包下载页</summary>
    private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            string url = System.StaticTool.ValStr(ConfigurationManager.AppSettings["plat-version-url"]);
            if (string.IsNullOrWhiteSpace(url))
            {
                // A missing or blank plat-version-url setting shows this message. A failed launch
                // below shows the same message.
                MessageBoxExt.Show(System.PepeLang.trans("未检测到有效的下载链接！"), "", MessageBoxButton.OK);
                return;
            }
            try
            {
                Process.Start(new ProcessStartInfo(url));
            }
            catch (Exception)
            {
                MessageBoxExt.Show(System.PepeLang.trans("未检测到有效的下载链接！"), "", MessageBoxButton.OK);
            }
        }
    }
}
