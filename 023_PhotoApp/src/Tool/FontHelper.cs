/*
 * Turns a font setting, either an installed family name or a path to a .ttf, .ttc or .otf file,
 * into a XAML FontFamily, and measures text width with that font. For file paths,
 * GetFontNameFromTTF reads the file and walks its sfnt table directory and name table by hand to
 * pick a family name. GetFontFamilyByName then joins a lowercased, forward-slash path and that
 * name as "path#Name". Resolved families are kept in two static dictionaries keyed by the raw
 * input, one for each entry point. One static TextBlock is reused for every width measurement, and
 * only the invalid-font log set is guarded by a lock.
 */
using System.IO;
using System.Windows.Markup;
using Windows.Graphics;
using Windows.UI.Text;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;
using System;
using System.Collections.Generic;
using static System.StaticTool;
using System.Text;
using Windows.UI.Xaml.Documents;
using Windows.Foundation.Collections;
using Windows.Foundation;
using Windows.UI.Xaml.Controls;

namespace PhotoApp.Tool
{
    class FontHelper
    {
        /// <summary>
        /// Holds the paths already reported by LogInvalidFontOnce. The case-insensitive comparer
        /// treats paths that differ only in letter case as one entry.
        /// </summary>
        static readonly HashSet<string> _invalidFontLogOnce = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Cache for GetFontFamilyByName, keyed by the ValStr result before trimming. Inputs that
        /// differ only in surrounding spaces therefore get separate entries. Nothing in this class
        /// removes an entry.
        /// </summary>
        static Dictionary<string, FontFamily> font_cache_dict = new Dictionary<string, FontFamily>();
        /// <summary>
        /// Created lazily by either get_text_width overload and then reused. Each measurement
        /// overwrites its family (when one is given), size, wrapping and text.
        /// </summary>
        static Windows.UI.Xaml.Controls.TextBlock textBlockMeasure = null;
        /// <summary>
        /// Cache for the string overload of get_text_width, keyed by the untrimmed font string. It
        /// is separate from font_cache_dict and builds file-based families with its own path
        /// formatting.
        /// </summary>
        static Dictionary<string, FontFamily> name_font_dict = new Dictionary<string, FontFamily>();

        /// <summary>
        /// 检查是否为已知字体容器格式
        /// </summary>
        private static bool IsKnownFontContainer(byte[] fontData)
        {
            // Fewer than four bytes cannot hold a signature, so the method returns false before
            // any indexing.
            if (fontData == null || fontData.Length < 4) return false;

            // TTF 格式: 0x00010000 (4 字节)
            if (fontData[0] == 0x00 && fontData[1] == 0x01 && fontData[2] == 0x00 && fontData[3] == 0x00) return true;

            // OTF 格式: OTTO (4 字节, ASCII)
            if (fontData[0] == 'O' && fontData[1] == 'T' && fontData[2] == 'T' && fontData[3] == 'O') return true;

            // true 格式: true (4 字节, ASCII) - Apple AAT fonts
            if (fontData[0] == 't' && fontData[1] == 'r' && fontData[2] == 'u' && fontData[3] == 'e') return true;

            // typ1 格式: typ1 (4 字节, ASCII) - PostScript Type 1 fonts
            if (fontData[0] == 't' && fontData[1] == 'y' && fontData[2] == 'p' && fontData[3] == '1') return true;

            // ttcf 格式: ttcf (4 字节, ASCII) - TrueType 字体集合
            if (fontData[0] == 't' && fontData[1] == 't' && fontData[2] == 'c' && fontData[3] == 'f') return true;

            // Any other leading four bytes are rejected, which makes GetFontNameFromTTF log once
            // for that path and return an empty name.
            return false;
        }

        /// <summary>
        /// 同一无效字体路径仅记错误日志一次，避免每帧相同错误刷屏/堆栈
        /// </summary>
        private static void LogInvalidFontOnce(string ttfFile, string message)
        {
            lock (_invalidFontLogOnce)
            {
                // HashSet.Add returns false when the path is already present, so only the first
                // call for a path gets past this point. The log write itself runs outside the
                // lock.
                if (!_invalidFontLogOnce.Add(ttfFile)) return;
            }
            Loger.error(message);
        }

        /// <summary>
        /// 从大端字节数组读取无符号16位整数
        /// </summary>
        private static ushort ReadUInt16BE(byte[] data, int offset)
        {
            // Performs no bounds check, so offset + 1 must lie inside the array. Example: bytes
            // 0x01 0x02 give 0x0102 = 258.
            return (ushort)((data[offset] << 8) | data[offset + 1]);
        }

        /// <summary>
        /// 从大端字节数组读取无符号32位整数
        /// </summary>
        private static uint ReadUInt32BE(byte[] data, int offset)
        {
            // The shifts happen in int arithmetic and the cast keeps all 32 bits, so a top byte of
            // 0x80 or more gives a large uint. Example: 00 00 01 0C reads as 268.
            return (uint)(data[offset] << 24 | data[offset + 1] << 16 | data[offset + 2] << 8 | data[offset + 3]);
        }

        /// <summary>
        /// 判断是否为自定义字体文件路径（TTF / TTC / OTF）
        /// </summary>
        private static bool IsCustomFontFile(string path)
        {
            // Decides by extension only, ignoring case. The file is not opened and need not exist.
            if (string.IsNullOrWhiteSpace(path)) return false;
            return path.EndsWith(".ttf", StringComparison.OrdinalIgnoreCase)
                || path.EndsWith(".ttc", StringComparison.OrdinalIgnoreCase)
                || path.EndsWith(".otf", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 从 TTF/OTF 字体文件中读取字体名称（纯 .NET 实现）
        /// 优先级策略：族名(nameID 16，非中文/Mac) > 族名(nameID 16，中文) > 字体族名(nameID 1，中文) > 字体族名(nameID 1，英文)
        ///             > 全名(nameID 4，中文) > 全名(nameID 4，英文) > Mac 平台名称
        /// 同时兼容宋体等古老字体没有 nameID=16 的情况
        /// </summary>
        internal static string GetFontNameFromTTF(string ttfFile)
        {
            // Every failure, including exceptions from reading the file or from offsets past the
            // array, ends in an empty string instead of a throw. Callers treat that empty string
            // as the signal to fall back.
            try
            {
                if (!File.Exists(ttfFile))
                {
                    Loger.error("字体文件不存在: " + ttfFile);
                    return "";
                }

                // The whole file is loaded because the directory, the name table and its strings
                // are all located through absolute byte offsets.
                byte[] fontData = File.ReadAllBytes(ttfFile);

                // 验证字体文件格式（至少需要 12 字节的字体头）
                if (fontData.Length < 12)
                {
                    Loger.error("字体文件格式错误: " + ttfFile);
                    return "";
                }

                // 检查是否为已知的字体容器格式
                if (!IsKnownFontContainer(fontData))
                {
                    // Unknown signatures go through the once-per-path logger, while the other
                    // failures in this method log on every call.
                    LogInvalidFontOnce(ttfFile, "不是有效的 TTF/OTF 文件: " + ttfFile);
                    return "";
                }

                // 字体文件头（偏移 0..11）
                // offset 0: sfntVersion (4 bytes)
                // offset 4: numTables (2 bytes)
                // offset 6: searchRange (2 bytes)
                // offset 8: entrySelector (2 bytes)
                // offset 10: rangeShift (2 bytes)
                // 字体集合 (ttcf) 时，偏移 12 处为第一个字体的表目录位置
                int dirOffset = (fontData[0] == 't' && fontData[1] == 't' && fontData[2] == 'c' && fontData[3] == 'f') ? (int)ReadUInt32BE(fontData, 12) : 0;
                // dirOffset is 0 for a single font, so numTables is read at byte 4. For a
                // collection only the first font is examined. Example: a first-font offset of 0x20
                // puts numTables at byte 0x24 and the first table entry at 0x2C.
                int numTables = ReadUInt16BE(fontData, dirOffset + 4);

                // 字体表目录：每个表记录 16 字节（Tag[4] + CheckSum[4] + Offset[4] + Length[4]）
                // 从偏移 12 开始
                if (numTables <= 0 || numTables > 100)
                {
                    // The cap of 100 rejects implausible counts before the loop walks that many
                    // 16-byte entries.
                    Loger.error(string.Format("字体文件表数量异常: {0}, 表数量: {1}", ttfFile, numTables));
                    return "";
                }

                // 查找 'name' 表
                int nameTableOffset = -1;
                // Scans entries linearly, and the first entry whose tag is exactly "name" wins.
                // Example: with dirOffset 0, entry 3 starts at 12 + 3*16 = 60, its tag is bytes
                // 60..63 and its table offset is read at 68.
                for (int i = 0; i < numTables; i++)
                {
                    int entryOffset = dirOffset + 12 + i * 16;
                    // 边界检查
                    if (entryOffset + 16 > fontData.Length)
                    {
                        // A truncated directory ends the scan, leaving nameTableOffset at -1 if no
                        // name entry was reached.
                        break;
                    }

                    string tag = Encoding.ASCII.GetString(fontData, entryOffset, 4);
                    if (tag == "name")
                    {
                        // Table offsets in an sfnt directory count from the start of the file,
                        // even inside a collection, so the value is used as is and dirOffset is
                        // not added.
                        nameTableOffset = (int)ReadUInt32BE(fontData, entryOffset + 8);
                        break;
                    }
                }

                if (nameTableOffset == -1)
                {
                    Loger.error("未找到 name 表: " + ttfFile);
                    return "";
                }

                // 读取 name 表头
                int recordCount = ReadUInt16BE(fontData, nameTableOffset + 2);
                // The name table header holds the format at +0, the record count at +2 and the
                // storage offset at +4, all relative to the table start. Records begin at +6.
                // These header reads are not bounds checked, so an offset past the data ends in
                // the outer catch and an empty result.
                int storageOffset = ReadUInt16BE(fontData, nameTableOffset + 4);

                // 每个名称记录 12 字节
                // offset 0: platformID (2 bytes)
                // offset 2: encodingID (2 bytes)
                // offset 4: languageID (2 bytes)
                // offset 6: nameID (2 bytes)
                // offset 8: length (2 bytes)
                // offset 10: stringOffset (2 bytes)
                // 名称可读列表，便于调试日志输出
                List<string> nameColl = new List<string>();

                // 用于优先级筛选的记录
                string familyNameChinese = null;   // nameID=16 且中文
                string familyNameOther = null;     // nameID=16 非中文，或 Mac 平台
                string fontFamilyChinese = null;   // nameID=1 且中文
                string fontFamilyEnglish = null;   // nameID=1 非中文
                string fullNameChinese = null;     // nameID=4 且中文（去除样式后缀）
                string fullNameEnglish = null;     // nameID=4 非中文（去除样式后缀）
                string macName = null;             // Mac 平台 nameID=1 / 4 的降级选择

                // Each candidate slot keeps only the first matching record in file order, and
                // later records for a filled slot are ignored.
                for (int i = 0; i < recordCount; i++)
                {
                    // 记录起始位置
                    int recordOffset = nameTableOffset + 6 + i * 12;
                    // 边界检查
                    if (recordOffset + 12 > fontData.Length)
                    {
                        // Records past the end of the data stop the loop, but the candidates
                        // gathered so far are still used.
                        break;
                    }

                    int platformID = ReadUInt16BE(fontData, recordOffset + 0);
                    int encodingID = ReadUInt16BE(fontData, recordOffset + 2);
                    int languageID = ReadUInt16BE(fontData, recordOffset + 4);
                    int nameID = ReadUInt16BE(fontData, recordOffset + 6);
                    int nameLength = ReadUInt16BE(fontData, recordOffset + 8);
                    int stringOffset = ReadUInt16BE(fontData, recordOffset + 10);

                    // 实际字符串在名称存储区中的位置
                    int actualOffset = nameTableOffset + storageOffset + stringOffset;
                    // 边界检查
                    if (actualOffset + nameLength > fontData.Length)
                    {
                        // A string that would run past the file skips only that record. Example: a
                        // name table at 1000, storage offset 200 and string offset 40 put the
                        // string at byte 1240.
                        continue;
                    }

                    string name = null;
                    string platformTag = "";

                    // Windows records with encoding 1 and all Unicode-platform records are decoded
                    // as UTF-16BE. Macintosh records are decoded as ASCII, which turns non-ASCII
                    // bytes into '?'.
                    if (platformID == 3 && encodingID == 1)
                    {
                        platformTag = "Windows";
                        name = Encoding.BigEndianUnicode.GetString(fontData, actualOffset, nameLength);
                    }
                    else if (platformID == 0)
                    {
                        platformTag = "Unicode";
                        name = Encoding.BigEndianUnicode.GetString(fontData, actualOffset, nameLength);
                    }
                    else if (platformID == 1)
                    {
                        platformTag = "Macintosh";
                        name = Encoding.ASCII.GetString(fontData, actualOffset, nameLength);
                    }
                    else
                    {
                        // Other platforms, and Windows records with any encoding other than 1, are
                        // dropped without a log entry.
                        continue;
                    }

                    if (string.IsNullOrEmpty(name))
                    {
                        continue;
                    }

                    // 日志输出
                    string logStr = string.Format("  [nameID={0}, platform={1}({2}), encoding={3}, language={4}] = \"{5}\"",
                        nameID, platformTag, platformID, encodingID, languageID, name);
                    // Every decoded record goes into the debug list, including name IDs that take
                    // no part in the selection.
                    nameColl.Add(logStr);

                    // 只关心 nameID 1 / 4 / 16
                    if (nameID != 1 && nameID != 4 && nameID != 16)
                    {
                        continue;
                    }

                    // Whether a name counts as Chinese is judged from its characters, not from
                    // languageID. One CJK ideograph is enough.
                    bool isChinese = ContainsChinese(name);

                    // nameID=16 (Typographic Family Name, 排印族名) — 现代字体的族名
                    if (nameID == 16)
                    {
                        // Windows and Unicode names go to the Chinese slot or the other slot by
                        // their content. A Macintosh nameID 16 fills the other slot only if
                        // nothing has filled it yet.
                        if (platformID == 3 || platformID == 0)
                        {
                            if (isChinese && familyNameChinese == null)
                            {
                                familyNameChinese = name;
                            }
                            else if (!isChinese && familyNameOther == null)
                            {
                                familyNameOther = name;
                            }
                        }
                        else if (platformID == 1 && familyNameOther == null)
                        {
                            familyNameOther = name;
                        }
                    }
                    // nameID=1 (Font Family Name, 字体族名) — 宋体等古老字体只有这个
                    else if (nameID == 1)
                    {
                        if (platformID == 3 || platformID == 0)
                        {
                            if (isChinese && fontFamilyChinese == null)
                            {
                                fontFamilyChinese = name;
                            }
                            else if (!isChinese && fontFamilyEnglish == null && fontFamilyChinese == null)
                            {
                                // An English family is stored only while no Chinese one has been
                                // seen. If English comes first, both slots end up set, and the
                                // Chinese one still wins in the final choice.
                                fontFamilyEnglish = name;
                            }
                        }
                        else if (platformID == 1 && macName == null)
                        {
                            // Macintosh nameID 1 and nameID 4 share one slot, so whichever Mac
                            // record comes first in the table is kept.
                            macName = name;
                        }
                    }
                    // nameID=4 (Full Font Name, 全字体名称) — 去除样式后缀后使用
                    else if (nameID == 4)
                    {
                        // The suffix is trimmed before the Chinese test, and the test is applied
                        // to the trimmed text. Example: "Foo Bold" is stored as "Foo".
                        string baseName = TrimStyleSuffix(name);
                        if (platformID == 3 || platformID == 0)
                        {
                            bool isChineseBase = ContainsChinese(baseName);
                            if (isChineseBase && fullNameChinese == null)
                            {
                                fullNameChinese = baseName;
                            }
                            else if (!isChineseBase && fullNameEnglish == null && fullNameChinese == null)
                            {
                                fullNameEnglish = baseName;
                            }
                        }
                        else if (platformID == 1 && macName == null)
                        {
                            macName = baseName;
                        }
                    }
                }

                // 输出找到的所有字段用于调试
                foreach (var item in nameColl)
                {
                    // Every collected record is logged at debug level before any return, whichever
                    // name ends up chosen.
                    Loger.debug(item);
                }

                // 优先级选择：现代字体优先，古老字体降级兼容
                if (!string.IsNullOrEmpty(familyNameOther)) {
                    // For nameID 16 a non-Chinese name, including a Mac one, beats a Chinese one,
                    // while for nameID 1 and nameID 4 the Chinese form wins. Example: a
                    // typographic family "Foo" plus a Chinese nameID 1 returns "Foo".
                    return familyNameOther;
                }
                if (!string.IsNullOrEmpty(familyNameChinese)) {
                    return familyNameChinese;
                }

                if (!string.IsNullOrEmpty(fontFamilyChinese)) {
                    return fontFamilyChinese;
                }
                if (!string.IsNullOrEmpty(fontFamilyEnglish)) {
                    return fontFamilyEnglish;
                }

                if (!string.IsNullOrEmpty(fullNameChinese)) {
                    return fullNameChinese;
                }
                if (!string.IsNullOrEmpty(fullNameEnglish)) {
                    return fullNameEnglish;
                }

                if (!string.IsNullOrEmpty(macName)) {
                    return macName;
                }

                // Reached only when no usable record with nameID 1, 4 or 16 was decoded.
                Loger.error("未找到有效的字体名称: " + ttfFile);
                return "";
            }
            catch (Exception ex)
            {
                Loger.error(string.Format("获取字体名称时发生错误: {0}", ex));
                return "";
            }
        }

        /// <summary>
        /// 判断字符串是否包含中文字符（CJK 统一汉字）
        /// </summary>
        internal static bool ContainsChinese(string str)
        {
            // Only the presence of at least one character in the listed ranges matters, and null
            // or empty input gives false.
            if (string.IsNullOrEmpty(str)) return false;
            foreach (char c in str)
            {
                // CJK 统一汉字基本块
                if (c >= 0x4E00 && c <= 0x9FFF) return true;
                // CJK 扩展 A
                if (c >= 0x3400 && c <= 0x4DBF) return true;
                // CJK 扩展 B
                if (c >= 0x20000 && c <= 0x2A6DF) return true;
            }
            return false;
        }

        /// <summary>
        /// 去除字体名称末尾的样式后缀（如 " Regular"、" Bold"、" Italic" 等），
        /// 确保字体名称以基础 Family Name 形式使用，避免样式后缀导致 FontFamily 创建异常
        /// </summary>
        /// <param name="name">原始字体名称</param>
        /// <returns>去除后缀后的基础字体名称</returns>
        internal static string TrimStyleSuffix(string name)
        {
            if (string.IsNullOrEmpty(name)) return name;
            // At most one suffix is removed: the first one in array order that the name ends with.
            // The remainder is then trimmed. Example: "Foo Medium" gives "Foo".
            string[] suffixes = new[] {
                " Regular", " Bold", " Italic", " Bold Italic",
                " Light", " Medium", " Heavy", " Black",
            };
            foreach (var suffix in suffixes)
            {
                if (name.EndsWith(suffix, StringComparison.OrdinalIgnoreCase))
                {
                    return name.Substring(0, name.Length - suffix.Length).Trim();
                }
            }
            return name;
        }        /// <summary>
        /// 将字体名称转为可用的 FontFamily 对象
        /// 支持系统字体名称和自定义 TTF/OTF/TTC 文件路径
        /// </summary>
        internal static FontFamily GetFontFamilyByName(string text_font)
        {
            // Fallback family used for empty names, missing files and unreadable name tables
            // alike.
            string defualtfonts = "微软雅黑";
            // The ValStr result is the cache key for every branch below. It is not trimmed,
            // although the lookups that follow use the trimmed text.
            text_font = StaticTool.ValStr(text_font);
            try
            {
                // A hit returns the cached family, including a cached fallback. A font file that
                // appears later is not picked up for the same key.
                if (font_cache_dict.ContainsKey(text_font)) return font_cache_dict[text_font];
                if (string.IsNullOrWhiteSpace(text_font))
                {
                    font_cache_dict[text_font] = new Windows.UI.Xaml.Media.FontFamily(defualtfonts);
                    return font_cache_dict[text_font];
                }

                string fontPath = text_font.Trim();

                // 检测是否为字体文件路径
                if (IsCustomFontFile(fontPath))
                {
                    string ttfFile = text_font.Trim();
                    if (!File.Exists(ttfFile))
                    {
						font_cache_dict[text_font] = new Windows.UI.Xaml.Media.FontFamily(defualtfonts);
						return font_cache_dict[text_font];
					}

                    // 从字体文件的 name 表中动态获取实际字体名称
                    string actualFontName = GetFontNameFromTTF(ttfFile);
                    // An empty name means GetFontNameFromTTF has already logged the reason. The
                    // fallback is cached so the file is not parsed again for this key.
                    if (string.IsNullOrEmpty(actualFontName))
                    {
						font_cache_dict[text_font] = new Windows.UI.Xaml.Media.FontFamily(defualtfonts);
						return font_cache_dict[text_font];
					}

                    // 计算相对路径（相对于应用程序目录）
                    string baseDir = AppDomain.CurrentDomain.BaseDirectory;
                    // Inside the application directory the path becomes relative and lowercased;
                    // otherwise the full path is used with forward slashes, also lowercased. The
                    // name after '#' keeps its case. Example: base "C:\App\" and file
                    // "C:\App\Fonts\A.ttf" give "fonts/a.ttf#Name".
                    string relativePath = "";

                    // 规范化路径分隔符
                    if (ttfFile.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
                    {
                        // 提取相对路径部分
                        relativePath = ttfFile.Substring(baseDir.Length);
                        // 将 Windows 路径分隔符替换为正斜杠
                        relativePath = relativePath.Replace('\\', '/');
                        // 去掉开头的 "/"
                        if (relativePath.StartsWith("/"))
                        {
                            // Covers a base directory without a trailing separator, which would
                            // otherwise leave a leading slash after the separators are replaced.
                            relativePath = relativePath.Substring(1);
                        }
                        relativePath = relativePath.ToLower();
                    }
                    else
                    {
                        // 如果文件不在应用程序目录内，使用完整路径，并将所有路径分隔符替换为正斜杠
                        relativePath = ttfFile.Replace('\\', '/').ToLower();
                    }

                    // 构建自定义字体引用格式：path/to/font.ttf#InternalFontName
                    string fontUri = relativePath + "#" + actualFontName;

                    try
                    {
                        // This construction has its own try, so a rejected URI string still
                        // produces a cached fallback and a log line naming the path and the font
                        // name.
                        font_cache_dict[text_font] = new Windows.UI.Xaml.Media.FontFamily(fontUri);
                        return font_cache_dict[text_font];
                    }
                    catch (Exception ex)
                    {
                        Loger.error("无法设置字体: " + ttfFile + ", 相对路径: " + relativePath + ", 字体名称: " + actualFontName + ", 错误: " + ex.Message);
						font_cache_dict[text_font] = new Windows.UI.Xaml.Media.FontFamily(defualtfonts);
						return font_cache_dict[text_font];
					}
                }
                else
                {
					// Any input that is not a font file path, including installed font names, is
					// used directly as the family name.
					font_cache_dict[text_font] = new Windows.UI.Xaml.Media.FontFamily(fontPath);
					return font_cache_dict[text_font];
				}
            }
            catch (Exception ex)
            {
                // Unexpected errors return a new fallback that is not cached, so the same input is
                // tried again on the next call.
                Loger.error(ex);
                return new Windows.UI.Xaml.Media.FontFamily(defualtfonts);
            }
        }


        /// <summary>
        /// Measures single-line text width in a font given by family name or file path, rounded
        /// through StaticTool.RoundInt. When fontfamily is null or empty, the family set by the
        /// previous measurement stays on the shared TextBlock. File paths become the lowercased,
        /// otherwise unchanged path plus "#" and the name read by GetFontNameFromTTF. This method
        /// caches in name_font_dict, not in GetFontFamilyByName's cache.
        /// </summary>
        public static double get_text_width(string textnew, string fontfamily, double fontsize)
        {
            if (textBlockMeasure == null)
            {
                textBlockMeasure = new Windows.UI.Xaml.Controls.TextBlock();
            }
            if (!string.IsNullOrEmpty(fontfamily))
            {
                if (!name_font_dict.ContainsKey(fontfamily))
                {
                    string ttfFile = fontfamily.Trim();
                    string ttfFilelow = ttfFile.ToLower();
                    if (IsCustomFontFile(ttfFilelow))
                    {
                        string fontName = GetFontNameFromTTF(ttfFile);
                        if (string.IsNullOrEmpty(fontName))
                            name_font_dict[fontfamily] = new FontFamily("微软雅黑");
                        else
                            name_font_dict[fontfamily] = new FontFamily(ttfFile.ToLower() + "#" + fontName);
                    }
                    else
                    {
                        // Plain family names are lowercased before use as well.
                        name_font_dict[fontfamily] = new FontFamily(ttfFilelow);
                    }
                }
                textBlockMeasure.FontFamily = name_font_dict[fontfamily];
            }
            textBlockMeasure.FontSize = fontsize;
            textBlockMeasure.TextWrapping = TextWrapping.NoWrap;
            return StaticTool.RoundInt(get_text_width_common(textBlockMeasure, textnew));
        }


        /// <summary>
        /// Does the same measurement with a ready FontFamily, but returns the width without
        /// rounding.
        /// </summary>
        public static double get_text_width(string textnew, FontFamily fontfamily, double fontsize)
        {
            if (textBlockMeasure == null)
            {
                textBlockMeasure = new Windows.UI.Xaml.Controls.TextBlock();
            }

            textBlockMeasure.FontFamily = fontfamily;
            textBlockMeasure.FontSize = fontsize;
            textBlockMeasure.TextWrapping = TextWrapping.NoWrap;
            return get_text_width_common(textBlockMeasure, textnew);
        }



        /// <summary>
        /// Finds the width by difference. The text is measured between two "a" characters, and the
        /// width of "aa" is then subtracted, so spaces at either end of textnew sit between visible
        /// glyphs. Infinite available size gives the natural single-line width. Example: if "a Hi
        /// a" measures 40 and "aa" measures 14, the result is 26, and empty text gives 0.
        /// </summary>
        private static double get_text_width_common(Windows.UI.Xaml.Controls.TextBlock textBlockMeasure, string textnew)
        {
            string textnewxx = "a" + textnew + "a";
            textBlockMeasure.Text = textnewxx;
            textBlockMeasure.Measure(new Windows.Foundation.Size(double.PositiveInfinity, double.PositiveInfinity));
            double calibrationWidth = textBlockMeasure.DesiredSize.Width;

            textBlockMeasure.Text = "aa";
            textBlockMeasure.Measure(new Windows.Foundation.Size(double.PositiveInfinity, double.PositiveInfinity));
            double diff = textBlockMeasure.DesiredSize.Width;

            double resultWidth = calibrationWidth - diff;
            return resultWidth;
        }
    }
}
