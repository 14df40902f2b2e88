/*
 * Repairs broken AI-generated images referenced by a view tree before a result photo is composed.
 * It gathers the view's uiitem_base items, keeps those whose path contains "/ai/ai_", and treats a
 * file as broken if it is missing, empty, unreadable or fails ValidateImageFile. A broken file is
 * re-downloaded only if its name matches AI_n_n_n_n, its first number equals mergename, and
 * GlobalInfo.key_val_dict holds an http URL for it. The method returns nothing and never throws;
 * every outcome is logged or silently skipped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using PhotoApp.Tool;

namespace PhotoApp
{
    internal class ErrorHelper
    {


        /// <summary>
        /// 在合成成片前检查 uiitem_base 中 AI 图（ai_* 路径）：
        /// 1. 若文件存在、非空且通过校验 ValidateImageFile：直接跳过。
        /// 2. 若文件损坏、为空或不存在：若文件名符合 AI 槽位规则（AI_数字_数字_数字_数字）
        ///    且第一段等于当前合成名，则尝试使用 GlobalInfo.key_val_dict 中的缓存 URL 重新下载；
        ///    结果写入日志。
        /// </summary>
        internal static void CheckWhiteAIMap_BeforeMakePhoResult(string mergename, uiitem_base view, GlobalInfoInst glbinfo)
        {
            try
            {
                // A null view or a blank merge name ends the check with nothing repaired.
                if (view == null || string.IsNullOrWhiteSpace(mergename)) return;

                List<uiitem_base> list;
                try
                {
                    // A null result becomes an empty list; an exception while searching ends the
                    // whole check silently.
                    list = view.SearchObjectsWithAttribute<uiitem_base>()?.ToList() ?? new List<uiitem_base>();
                }
                catch
                {
                    return;
                }

                // Of the four number groups, only the first, third and fourth are used later; the
                // second must match but is otherwise ignored.
                var regex = new Regex(@"^AI_(\d+)_(\d+)_(\d+)_(\d+)$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

                foreach (var ui in list)
                {
                    string p = ui?.file_path?.ValStr();
                    if (string.IsNullOrWhiteSpace(p)) continue;

                    // Backslashes become slashes so Windows-style paths match too, e.g.
                    // "Res\AI\ai_1.png" becomes "res/ai/ai_1.png".
                    string norm = p.Replace("\\", "/").ToLowerInvariant();
                    if (norm.IndexOf("/ai/ai_", StringComparison.OrdinalIgnoreCase) < 0)
                    {
                        continue; // 非 AI 图
                    }

                    string abs = FileNameHelper.absolutePath(FileNameHelper.GetFmtName(p, "", glbinfo));
                    // Exceptions from CheckDir are ignored so they cannot stop the check for this
                    // item.
                    try
                    {
                        FileNameHelper.CheckDir(abs);
                    }
                    catch
                    {
                        /* ignore */
                    }

                    bool needRepair = false;
                    // The checks run in order: existence, then length, then image validation,
                    // which runs only on an existing, non-empty file.
                    if (!File.Exists(abs))
                    {
                        needRepair = true;
                    }
                    else
                    {
                        try
                        {
                            if (new FileInfo(abs).Length == 0) needRepair = true;
                        }
                        catch
                        {
                            needRepair = true;
                        }
                    }

                    if (!needRepair && !ImgHelper.ValidateImageFile(abs)) needRepair = true;

                    if (!needRepair)
                    {
                        continue;
                    }

                    // 仅对符合 AI 槽位命名规则的图发起补救
                    string name = Path.GetFileNameWithoutExtension(Path.GetFileName(abs));
                    // IgnoreCase lets lower-case names match; e.g. "AI_12_0_3_1" yields merge name
                    // "12", picindex 3 and comindex 1.
                    var m = regex.Match(name);
                    if (!m.Success)
                    {
                        Loger.info("CheckWhiteAIMap_BeforeMakePhoResult: 无法从文件名解析 AI 槽位: " + name);
                        continue;
                    }

                    string cacheKeyMergename = m.Groups[1].Value;
                    // Ordinal string comparison, so "012" does not equal "12".
                    if (cacheKeyMergename != mergename)
                    {
                        // 非当前合成名的图不处理
                        continue;
                    }

                    int picindex = StaticTool.ValInt(m.Groups[3].Value);
                    int comindex = StaticTool.ValInt(m.Groups[4].Value);
                    // For the example above the key is "aigcrst-12-3-1".
                    string cacheKey = "aigcrst-" + cacheKeyMergename + "-" + picindex + "-" + comindex;
                    if (!GlobalInfo.key_val_dict.ContainsKey(cacheKey))
                    {
                        Loger.info("CheckWhiteAIMap_BeforeMakePhoResult: 无 URL 缓存，跳过补救 key=" + cacheKey);
                        continue;
                    }

                    string cacheUrl = StaticTool.ValStr(GlobalInfo.key_val_dict[cacheKey]);
                    // The "http" prefix test ignores case, so https URLs also pass.
                    if (string.IsNullOrWhiteSpace(cacheUrl) || !cacheUrl.ToLower().StartsWith("http"))
                    {
                        Loger.info("CheckWhiteAIMap_BeforeMakePhoResult: 缓存 URL 无效 key=" + cacheKey);
                        continue;
                    }

                    // 文件已损坏：使用缓存 URL 重新下载
                    lock (GlobalInfo.FileOperateCommonLock)
                    {
                        try
                        {
                            // The broken file is deleted before downloading; delete errors are
                            // ignored.
                            if (File.Exists(abs)) StaticTool.Try_Delete(abs);
                        }
                        catch { }

                        // Holding FileOperateCommonLock keeps the delete and download together
                        // against other code that takes the same lock.
                        bool dlok = ServerVersionHelper.download_from_url(cacheUrl, abs, false, true);
                        // Success needs a true download result plus a file that exists and
                        // validates again.
                        if (dlok && File.Exists(abs) && ImgHelper.ValidateImageFile(abs))
                        {
                            Loger.info("CheckWhiteAIMap_BeforeMakePhoResult: 已按缓存 URL 重新下载 AI 图: " + abs);
                        }
                        else
                        {
                            Loger.info("CheckWhiteAIMap_BeforeMakePhoResult: 重新下载后仍无效 key=" + cacheKey + " path=" + abs + "");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any unexpected exception is only logged, so the caller continues composing.
                Loger.error(ex);
            }
        }
    }
}
