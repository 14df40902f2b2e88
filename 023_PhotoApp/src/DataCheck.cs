/*
 * Extension methods that validate settings objects, each returning true when usable, or false with
 * a translated message in msg. Group settings need a thumbnail size and QR width of at least 1 and
 * four non-blank file-name formats. For each format, the first backslash-separated segment is
 * created as a directory if missing, and a trailing backslash is rejected. Print settings need a
 * printer name, a positive paper type and widths and heights that are positive in inches. A watch
 * directory must exist if one is set, and the lock and upload checks accept anything.
 */
using System;
using System.Linq;
using System.IO;

namespace PhotoApp
{
    public static class DataCheck
    {
        internal static bool IsValid(this PhoGroupInfo info, out string msg)
        {
            msg = "";
            // A null group fails but leaves msg empty, so callers get no reason text.
            if (info == null) return false;
            if (info.width_single_small < 1)
            {
                msg = PepeLang.trans("缩略图高度无效，不能小于1！");
                return false;
            }
            if (info.qr_width< 1)
            {
                msg = PepeLang.trans("二维码宽度，不能小于1！");
                return false;
            }
            // Each pair joins the translated label used in the error message with the property
            // name whose string value is fetched and checked.
            foreach (var item in new[] {
                new LabelAndPropName<string,string>(PepeLang.trans("组内单张 - 原图 - 存储路径及名称 - 格式") ,"file_fullname_single_fmt" )
                ,new LabelAndPropName<string,string>( PepeLang.trans("组内单张 - 缩略图 - 存储路径及名称 - 格式") ,"file_fullname_single_small_fmt" )
                ,new LabelAndPropName<string,string>( PepeLang.trans("合成图 - 存储路径及名称 - 格式") ,"file_fullname_merge_fmt" )
                ,new LabelAndPropName<string,string>( PepeLang.trans("存储路径及名称 - 格式") ,"file_fullname_qr_fmt" )
                })
            {
                var pval = StaticTool.GetPropertyValue<string>(info, item.pname);
                // A missing value becomes empty, so it fails the blank check below instead of
                // throwing on Trim.
                if (pval == null) pval = "";
                pval = pval.Trim();
                if (string.IsNullOrWhiteSpace(pval))
                {
                    msg = PepeLang.trans("设置无效：") + item.tipmsg;
                    return false;
                }
                // All four listed names match here, so every format also gets the path checks.
                if (item.pname == "file_fullname_single_fmt" || item.pname == "file_fullname_single_small_fmt" || item.pname == "file_fullname_merge_fmt" || item.pname == "file_fullname_qr_fmt")
                {
                    // For example, photos\{name}.jpg splits into photos and {name}.jpg, and photos
                    // is created if absent; a value ending in \ leaves an empty last segment and
                    // is rejected below.
                    var arrs = pval.Split('\\');
                    if (!Directory.Exists(arrs[0]))
                    {
                        // Errors while creating the directory are swallowed, so a failed creation
                        // does not by itself fail validation.
                        try
                        {
                            var real_path = FileNameHelper.absolutePath(arrs[0]);
                            Directory.CreateDirectory(real_path);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    if (string.IsNullOrWhiteSpace(arrs.Last()))
                    {
                        msg = PepeLang.trans("设置无效：") + item.tipmsg + PepeLang.trans("，因为路径末尾必须为有效的字符，不能以\\结尾");
                        return false;
                    } 
                }
                 
            }
            return true;
        }

        internal static bool IsValid(this PrintParamInfo info, out string msg)
        {
            msg = "";
            if (info == null) return false;
            if (string.IsNullOrWhiteSpace(info.printer_name))
            {
                msg = PepeLang.trans("打印机无效");
                return false;
            }
            if (info.paper_size_type <= 0)
            {
                msg = PepeLang.trans("打印纸张大小无效");
                return false;
            }
            // Sizes are converted to inches first, and zero or negative results fail.
            if (SizeHelper.val_inch(info.paper_size_hor) <= 0)
            {
                msg = PepeLang.trans("纸张大小-宽度 无效");
                return false;
            }
            if (SizeHelper.val_inch(info.paper_size_ver) <= 0)
            {
                msg = PepeLang.trans("纸张大小-高度 无效");
                return false;
            }

            return true;
        }


        internal static bool IsValid(this AppLockInfo info, out string msg)
        {
            msg = "";
            return true;
        }

        internal static bool IsValid(this WatchDirInfo info, out string msg)
        {
            msg = "";
            // Unlike the group and print checks, null settings pass here, and a blank directory
            // counts as none set.
            if (info == null) return true;
            if (!string.IsNullOrWhiteSpace(info.watch_dir))
            {
                if (!Directory.Exists(info.watch_dir))
                {
                    msg = PepeLang.trans("监控目录无效");
                    return false;

                }
            }
            return true;
        }



        internal static bool IsValid(this CfgUploadInfo info, out string msg)
        {
            msg = "";
            return true;
        }
    }
}
