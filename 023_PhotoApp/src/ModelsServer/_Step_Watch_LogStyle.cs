/*
 * Builds a self-contained HTML page from titled text blocks, coloured by one of five role themes.
 * GetTheme picks the colour set and GetRoleNoticeText picks the banner text for the role;
 * GenerateHtmlLog writes a style sheet from those colours, a banner, then one titled section per
 * dictionary entry. The list overload reads each file into that dictionary, keyed by its path
 * relative to the application base directory, after a fixed description entry. EscapeHtml is
 * applied to every title, body and banner, but not to theme colours, which are written into the
 * CSS as they are.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Web;

namespace PhotoApp.ModelsServer
{
    internal class _Step_Watch_LogStyle
    {

        /// <summary>
        /// 角色类型枚举
        /// </summary>
        public enum LogStyleType
        {
            /// <summary>
            /// 默认灰色风格
            /// </summary>
            Default,
            /// <summary>
            /// 该给执行人员看
            /// </summary>
            Executor,
            /// <summary>
            /// 该给客户端开发者看
            /// </summary>
            DeveloperClient,
            /// <summary>
            /// 该给平台开发人员看
            /// </summary>
            DeveloperPlatform,
            /// <summary>
            /// 该给管理员看
            /// </summary>
            Administrator
        }

        /// <summary>
        /// 风格主题数据类
        /// </summary>
        private class StyleTheme
        {
            /// <summary>
            /// Every colour is a CSS hex string copied straight into the style sheet by
            /// GenerateHtmlLog.
            /// </summary>
            public string BackgroundColor { get; set; }
            public string TextColor { get; set; }
            public string HeaderBackgroundColor { get; set; }
            public string HeaderTextColor { get; set; }
            public string FileHeaderBackgroundColor { get; set; }
            public string FileHeaderTextColor { get; set; }
            public string BorderColor { get; set; }
        }

        /// <summary>
        /// 获取角色提示文本
        /// </summary>
        private static string GetRoleNoticeText(LogStyleType styleType)
        {
            // The default branch covers LogStyleType.Default and any integer cast to the enum that
            // has no named member.
            switch (styleType)
            {
                case LogStyleType.Executor:
                    return "请 执行人员 注意！！！";
                case LogStyleType.DeveloperClient:
                    return "请 客户端开发者 注意！！！";
                case LogStyleType.DeveloperPlatform:
                    return "请 平台开发者 注意！！！";
                case LogStyleType.Administrator:
                    return "请 管理员 注意！！！";
                default:
                    return "请注意！！！";
            }
        }

        /// <summary>
        /// 获取风格主题
        /// </summary>
        private static StyleTheme GetTheme(LogStyleType styleType)
        {
            // Each call returns a new StyleTheme, so callers never share or change a cached
            // instance; TextColor is "#1a1a1a" in all five themes.
            switch (styleType)
            {
                case LogStyleType.Executor:
                    // 适合执行的风格：沉稳的蓝色系
                    return new StyleTheme
                    {
                        BackgroundColor = "#f0f8ff",
                        TextColor = "#1a1a1a",
                        HeaderBackgroundColor = "#4169e1",
                        HeaderTextColor = "#ffffff",
                        FileHeaderBackgroundColor = "#6495ed",
                        FileHeaderTextColor = "#ffffff",
                        BorderColor = "#4169e1"
                    };
                case LogStyleType.DeveloperClient:
                    // 适合客户端开发者的风格：清新的绿色系
                    return new StyleTheme
                    {
                        BackgroundColor = "#f0fff0",
                        TextColor = "#1a1a1a",
                        HeaderBackgroundColor = "#228b22",
                        HeaderTextColor = "#ffffff",
                        FileHeaderBackgroundColor = "#32cd32",
                        FileHeaderTextColor = "#ffffff",
                        BorderColor = "#228b22"
                    };
                case LogStyleType.DeveloperPlatform:
                    // 适合平台开发的风格：专业的橙色系
                    return new StyleTheme
                    {
                        BackgroundColor = "#fff8f0",
                        TextColor = "#1a1a1a",
                        HeaderBackgroundColor = "#ff8c00",
                        HeaderTextColor = "#ffffff",
                        FileHeaderBackgroundColor = "#ffa500",
                        FileHeaderTextColor = "#ffffff",
                        BorderColor = "#ff8c00"
                    };
                case LogStyleType.Administrator:
                    // 适合管理员的风格：庄重的紫色系
                    return new StyleTheme
                    {
                        BackgroundColor = "#f8f0ff",
                        TextColor = "#1a1a1a",
                        HeaderBackgroundColor = "#8b008b",
                        HeaderTextColor = "#ffffff",
                        FileHeaderBackgroundColor = "#9370db",
                        FileHeaderTextColor = "#ffffff",
                        BorderColor = "#8b008b"
                    };
                // Reached for Default and for any unnamed enum value, matching the fallback in
                // GetRoleNoticeText.
                default:
                    // 默认风格：中性的灰色系
                    return new StyleTheme
                    {
                        BackgroundColor = "#f5f5f5",
                        TextColor = "#1a1a1a",
                        HeaderBackgroundColor = "#696969",
                        HeaderTextColor = "#ffffff",
                        FileHeaderBackgroundColor = "#808080",
                        FileHeaderTextColor = "#ffffff",
                        BorderColor = "#696969"
                    };
            }
        }


        /// <summary>
        /// A null dictionary throws at the foreach below, after the head has already been built; an
        /// empty one still returns a full page with only the banner. Sections follow the
        /// dictionary's enumeration order.
        /// </summary>
        public static string GenerateHtmlLog(Dictionary<string, string> titleDetailLst, LogStyleType styleType)
        {
            StyleTheme theme = GetTheme(styleType);
            StringBuilder html = new StringBuilder();
            html.AppendLine("<!DOCTYPE html>");
            html.AppendLine("<html lang=\"zh-CN\">");
            html.AppendLine("<head>");
            html.AppendLine("<meta charset=\"UTF-8\">");
            html.AppendLine("<meta name=\"viewport\" content=\"width=device-width, initial-scale=1.0\">");
            html.AppendLine("<title>日志详情</title>");
            // Theme colours are concatenated without escaping, which works here because GetTheme
            // supplies only fixed hex literals.
            html.AppendLine("<style>");
            html.AppendLine("body {");
            html.AppendLine("  background-color: " + theme.BackgroundColor + ";");
            html.AppendLine("  color: " + theme.TextColor + ";");
            html.AppendLine("  font-family: 'Consolas', 'Monaco', 'Courier New', monospace;");
            html.AppendLine("  font-size: 13px;");
            html.AppendLine("  line-height: 1.6;");
            html.AppendLine("  margin: 0;");
            html.AppendLine("  padding: 20px;");
            html.AppendLine("}");
            html.AppendLine(".header {");
            html.AppendLine("  background-color: " + theme.HeaderBackgroundColor + ";");
            html.AppendLine("  color: " + theme.HeaderTextColor + ";");
            html.AppendLine("  padding: 15px 20px;");
            // The negative margins cancel the body's 20px padding so the header bar runs to the
            // window edges.
            html.AppendLine("  margin: -20px -20px 20px -20px;");
            html.AppendLine("  font-weight: bold;");
            html.AppendLine("  font-size: 16px;");
            html.AppendLine("}");
            html.AppendLine(".error-report {");
            html.AppendLine("  background-color: #fff;");
            html.AppendLine("  border: 1px solid " + theme.BorderColor + ";");
            html.AppendLine("  border-radius: 4px;");
            html.AppendLine("  padding: 15px;");
            html.AppendLine("  margin-bottom: 20px;");
            // pre-wrap keeps the line breaks and runs of spaces of the escaped text while still
            // wrapping long lines.
            html.AppendLine("  white-space: pre-wrap;");
            html.AppendLine("  word-wrap: break-word;");
            html.AppendLine("}");
            html.AppendLine(".file-section {");
            html.AppendLine("  margin-bottom: 30px;");
            html.AppendLine("}");
            html.AppendLine(".file-header {");
            html.AppendLine("  background-color: " + theme.FileHeaderBackgroundColor + ";");
            html.AppendLine("  color: " + theme.FileHeaderTextColor + ";");
            html.AppendLine("  padding: 10px 15px;");
            html.AppendLine("  font-weight: bold;");
            html.AppendLine("  border-radius: 4px 4px 0 0;");
            html.AppendLine("}");
            html.AppendLine(".file-content {");
            html.AppendLine("  background-color: #fff;");
            html.AppendLine("  border: 1px solid " + theme.BorderColor + ";");
            html.AppendLine("  border-top: none;");
            html.AppendLine("  border-radius: 0 0 4px 4px;");
            html.AppendLine("  padding: 15px;");
            html.AppendLine("  white-space: pre-wrap;");
            html.AppendLine("  word-wrap: break-word;");
            html.AppendLine("  overflow-x: auto;");
            html.AppendLine("}");
            html.AppendLine(".role-notice {");
            html.AppendLine("  background-color: " + theme.HeaderBackgroundColor + ";");
            html.AppendLine("  color: " + theme.HeaderTextColor + ";");
            html.AppendLine("  text-align: center;");
            html.AppendLine("  padding: 25px 20px;");
            // Like .header, the banner uses -20px margins to offset the body padding and reach
            // full width.
            html.AppendLine("  margin: -20px -20px 25px -20px;");
            html.AppendLine("  font-weight: bold;");
            html.AppendLine("  font-size: 36px;");
            html.AppendLine("  letter-spacing: 2px;");
            html.AppendLine("  box-shadow: 0 2px 8px rgba(0,0,0,0.15);");
            html.AppendLine("}");
            html.AppendLine(".summary-header {");
            html.AppendLine("  background-color: " + theme.FileHeaderBackgroundColor + ";");
            html.AppendLine("  color: " + theme.FileHeaderTextColor + ";");
            html.AppendLine("  padding: 10px 15px;");
            html.AppendLine("  font-weight: bold;");
            html.AppendLine("  border-radius: 4px 4px 0 0;");
            html.AppendLine("}");
            html.AppendLine("</style>");
            html.AppendLine("</head>");
            html.AppendLine("<body>");

            // 添加角色提示
            string roleNoticeText = GetRoleNoticeText(styleType);
            // GetRoleNoticeText only returns fixed strings, but it is escaped the same way as user
            // content.
            html.AppendLine("<div class=\"role-notice\">" + EscapeHtml(roleNoticeText) + "</div>");


            // 添加各个文件内容
            foreach (KeyValuePair<string, string> titleDetail in titleDetailLst)
            {
                // A failure inside one section is passed to Loger.error and the loop moves on;
                // lines already appended for that entry stay in the output.
                try
                {
                    string fileContent = titleDetail.Value;

                    html.AppendLine("<div class=\"file-section\">");
                    html.AppendLine("<div class=\"file-header\">" + EscapeHtml(titleDetail.Key) + "</div>");
                    html.AppendLine("<div class=\"file-content\">");
                    // A null or empty value gives an empty file-content box, since EscapeHtml
                    // returns string.Empty for both.
                    html.AppendLine(EscapeHtml(fileContent));
                    html.AppendLine("</div>");
                    html.AppendLine("</div>");
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
            }

            html.AppendLine("</body>");
            html.AppendLine("</html>");

            return html.ToString();
        }


        /// <summary>
        /// The description is stored first under a fixed key, then one entry per file. A null file
        /// list throws at the loop, and File.ReadAllText errors such as a missing file are not
        /// caught here, so they reach the caller.
        /// </summary>
        internal static string GenerateHtmlLog(string logdetail, List<string> files_to_upload, LogStyleType logStyleType)
        {
            Dictionary<string, string> titleDetailLst = new Dictionary<string, string>();
            titleDetailLst["问题说明"] = logdetail;
            foreach (var a in files_to_upload)
            {
                // Removes every occurrence of the base directory, case-sensitively: with base
                // "C:\app\" the path "C:\app\logs\a.txt" becomes "logs\a.txt". Two paths that
                // reduce to the same text share one key, and the later file's content replaces the
                // earlier one.
                var newpath = a.Replace(AppDomain.CurrentDomain.BaseDirectory, String.Empty);
                titleDetailLst[newpath] = File.ReadAllText(a);
            }
            return GenerateHtmlLog(titleDetailLst, logStyleType);
        }

        /// <summary>
        /// Each fallback runs only when the previous read throws, including when the GBK encoding
        /// cannot be obtained; a read that succeeds returns its text even if some bytes could not
        /// be decoded.
        /// </summary>
        private static string ReadFileWithEncoding(string filePath)
        {
            try
            {
                // 尝试UTF-8
                return File.ReadAllText(filePath, Encoding.UTF8);
            }
            catch
            {
                try
                {
                    // 尝试GBK
                    return File.ReadAllText(filePath, Encoding.GetEncoding("GBK"));
                }
                catch
                {
                    // 默认编码
                    return File.ReadAllText(filePath, Encoding.Default);
                }
            }
        }

        /// <summary>
        /// The ampersand is replaced first so the entities added by later replacements are not
        /// escaped again: "a&lt;b &amp; 'c'" becomes "a&amp;lt;b &amp;amp; &amp;#39;c&amp;#39;".
        /// </summary>
        private static string EscapeHtml(string text)
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;

            return text
                .Replace("&", "&amp;")
                .Replace("<", "&lt;")
                .Replace(">", "&gt;")
                .Replace("\"", "&quot;")
                .Replace("'", "&#39;");
        }
    }
}
