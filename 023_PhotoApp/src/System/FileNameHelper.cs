/*
 * Expands user-defined placeholders in file-name and path templates into concrete strings, and
 * provides the path, thumbnail and hashing helpers around that work. GetFmtName does the core
 * work: it reads a culture and a letter-case option from text_fmt, then runs a fixed sequence of
 * regex replacements. Those replacements pull values from the clock, a new GUID and a
 * GlobalInfoInst (group number, photo index, counters, the key/value dictionary and saved path
 * formats), and it calls itself again for placeholders whose value is another template. The mname
 * overload and the JSON walker only pick an instance or a set of strings and then delegate to it.
 * CheckDir, GetAllFmtHistFiles and absolutePath work on backslash-separated paths, while the
 * thumbnail and fast-MD5 helpers resize or sample image files, and saveThumb combines both to
 * write a cache file named after the sampled hash.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;

using System.Globalization;

using System.IO.Compression;
using System.Media;
using System.Collections.Concurrent;
using Newtonsoft.Json;
using System.Runtime.Serialization.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using System.Data;
using Microsoft.Win32;
using Path = System.IO.Path;

using static System.Decimal;


namespace System
{
    /// <summary>
    /// Static extension methods, most taking the template or path as `this string`, so callers
    /// write fmt.GetFmtName(...) or path.CheckDir().
    /// </summary>
    public static class FileNameHelper
    {
        //自动取对应的编号的全局设置，如果没有或为空则使用默认设置
        public static string GetFmtName(this string str,string text_fmt,string mname)
        {
            // Falls back to the global instance unless mname is non-blank and has its own entry in
            // mergename_global_dict, so a merge name without its own settings uses the defaults.
            GlobalInfoInst use_inst = GlobalInfo.Instance;
            if (!string.IsNullOrWhiteSpace(mname) && GlobalInfo.mergename_global_dict.ContainsKey(mname))
            {
                use_inst = GlobalInfo.mergename_global_dict[mname];
            }
            return GetFmtName(str, text_fmt,use_inst);
        }

        /// <summary>
        /// 将已加载为字符串的 JSON 中所有「值为 JSON 字符串」的项，按用户自定义文件名占位符（如 {yyyyMMdd}）解析；
        /// 数组与嵌套对象内同样处理。输入为整段 JSON 文本，输出仍为 JSON 字符串。
        /// </summary>
        public static string GetFmtNameForJsonStringValues(this string json, GlobalInfoInst inst = null)
        {
            // Blank input is returned unchanged, with null turned into an empty string, so the
            // parser never sees it.
            if (string.IsNullOrWhiteSpace(json))
                return json ?? string.Empty;

            // One instance serves the whole walk, so every string in the document sees the same
            // group number, photo index and counters.
            var fmtInst = inst ?? GlobalInfo.Instance;
            try
            {
                // Invalid JSON throws here and lands in the catch below, which logs the error and
                // returns the original text untouched; on success the result is re-serialized
                // without indentation.
                var root = JToken.Parse(json);
                ApplyGetFmtNameToJsonStringValues(root, fmtInst);
                return root.ToString(Formatting.None);
            }
            catch (Exception ex)
            {
                Loger.error($"GetFmtNameForJsonStringValues parse/walk failed: {ex}");
                return json;
            }
        }

        /// <summary>
        /// Walks the tree recursively: objects and arrays are descended, each string value is
        /// replaced in place by GetFmtName with an empty text_fmt (current culture, no case
        /// change), and numbers, booleans and nulls stay as they are. Because GetFmtName returns an
        /// empty string for blank input, a whitespace-only JSON string comes back as "".
        /// </summary>
        private static void ApplyGetFmtNameToJsonStringValues(JToken token, GlobalInfoInst fmtInst)
        {
            switch (token)
            {
                case JObject obj:
                    // Iterates over a list copy of the properties while assigning to their values.
                    foreach (var prop in obj.Properties().ToList())
                    {
                        if (prop.Value == null || prop.Value.Type == JTokenType.Null)
                            continue;
                        if (prop.Value.Type == JTokenType.String)
                            prop.Value = GetFmtName(prop.Value.ToString(), "", fmtInst);
                        else
                            ApplyGetFmtNameToJsonStringValues(prop.Value, fmtInst);
                    }

                    break;
                case JArray arr:
                    // Uses an indexed loop so the array slot itself can be reassigned; a nested
                    // container in that slot is walked recursively instead.
                    for (var i = 0; i < arr.Count; i++)
                    {
                        var el = arr[i];
                        if (el == null || el.Type == JTokenType.Null)
                            continue;
                        if (el.Type == JTokenType.String)
                            arr[i] = GetFmtName(el.ToString(), "", fmtInst);
                        else
                            ApplyGetFmtNameToJsonStringValues(el, fmtInst);
                    }

                    break;
            }
        }

        //根据输入的字符串返回按用户自定义的文件存储路径格式转换之后的字符串
        public static string GetFmtName(this string str, string text_fmt = "",GlobalInfoInst inst=null)
        {
            // A null inst means the global instance; every placeholder below reads from this one
            // object.
            if (inst == null) 
                inst = GlobalInfo.Instance;
            // Blank templates yield an empty string before any placeholder work, which also ends
            // the recursive calls made for empty saved formats.
            if (string.IsNullOrWhiteSpace(str)) return string.Empty;

            // text_fmt has the form "culture;case", e.g. "InvariantCulture;U"; a missing or
            // unrecognised culture name leaves CurrentCulture in place.
            var arrtmp = text_fmt.ValStr().Split(';');
            var cul_name = "";
            if (arrtmp.Length > 0) cul_name = arrtmp[0];

            var ci = System.Globalization.CultureInfo.CurrentCulture;
            if (cul_name == "InvariantCulture")
                ci = System.Globalization.CultureInfo.InvariantCulture;
            else if (cul_name == "DefaultThreadCurrentCulture")
                ci = System.Globalization.CultureInfo.DefaultThreadCurrentCulture;
            else if (cul_name == "InstalledUICulture")
                ci = System.Globalization.CultureInfo.InstalledUICulture;
            else if (cul_name == "CurrentUICulture")
                ci = System.Globalization.CultureInfo.CurrentUICulture;
            else if (cul_name == "CurrentCulture")
                ci = System.Globalization.CultureInfo.CurrentCulture;
            else if (cul_name == "DefaultThreadCurrentUICulture")
                ci = System.Globalization.CultureInfo.DefaultThreadCurrentUICulture;

            // The second part selects the case: "L" or "U", in either letter case, sets is_lower
            // or is_upper, and anything else leaves both false; the flags go to UpperLower on the
            // replacements that call it.
            var is_upper = false;
            var is_lower = false;
            if (arrtmp.Length > 1)
            {
                is_lower = arrtmp[1].ToUpper() == "L";
                is_upper = arrtmp[1].ToUpper() == "U";
            }

            //v1.5.6  filename增量计数器  --------把{hash}改为{GUID}，并修复hash重名的情况
            str = (str ?? "").Replace("{GUID}", Guid.NewGuid().ToString());
            
            //日期和时间占位符
            string signs = "dDfFMORstTuUYhHKmMyz";
            // Each letter is a .NET custom date/time specifier, and a placeholder is a
            // brace-wrapped run of one repeated letter, matched case-sensitively, such as {yyyy},
            // {MM} or {HH}; mixed runs like {yyyyMM} are not matched by this loop.
            for (int i = 0; i < signs.Length; i++)
            {
                var s = signs[i];
                // The format gets a leading "-" so a one-letter run such as {d} is read as a
                // custom specifier rather than a standard format, and every hyphen is then removed
                // from the output; with the invariant culture, {MM} on 5 March gives "03".
                str = Regex.Replace(str, "\\{[" + s + "]+\\}", a => DateTime.Now.ToString("-" + a.Value.Trim('{').Trim('}'), ci).Replace("-", "").UpperLower(is_lower, is_upper));
            }

            //组编号，如果编号位数不够，自动在左边补0，使其补齐位数
            str = Regex.Replace(str, @"\{[g]+\}", a => inst.pho_group_set_filename.curr_pho_group_no.ToString().PadLeft(a.ToString().Length - 2, '0').UpperLower(is_lower, is_upper), RegexOptions.IgnoreCase);
            // The {g...} replacement above pads the group number to the count of g letters, so
            // {ggg} with group 7 gives "007". {a} becomes the upload sp_dir, or empty when
            // pho_group_set_upload is null.
            str = Regex.Replace(str, @"{a}", a => (inst.pho_group_set_upload?.sp_dir ?? "").UpperLower(is_lower, is_upper), RegexOptions.IgnoreCase);
            // {mergename} inserts the raw group number, without padding or case conversion.
            str = Regex.Replace(str, @"{mergename}", a => inst.pho_group_set_filename.curr_pho_group_no, RegexOptions.IgnoreCase);
            //合并图片路径
            str = Regex.Replace(str, @"{mergepath}", a => (inst.pho_group_set_filename.file_fullname_merge_fmt??"").GetFmtName( text_fmt,inst), RegexOptions.IgnoreCase);
            //自动对应缓存（拍摄+上传+QR）保存文件夹路径
            str = Regex.Replace(str, @"{cache-dir-path}", a => { 
                // A value already stored under "{cache-dir-path}" in key_val_dict wins; otherwise
                // help_savedir is expanded with the same options and made absolute through
                // absolutePath.
                if (inst.key_val_dict !=null && inst.key_val_dict.ContainsKey("{cache-dir-path}")) 
                    return inst.key_val_dict["{cache-dir-path}"];
                return (inst.pho_group_set_filename.help_savedir??"").GetFmtName(text_fmt, inst).absolutePath(); 
            }, RegexOptions.IgnoreCase);
            //缓存文件夹的名称
            str = Regex.Replace(str, @"{cache-dir-name}", a => { 
                // Same lookup as the path placeholder, but the expanded help_savedir is returned
                // without being made absolute.
                if(inst.key_val_dict!=null && inst.key_val_dict.ContainsKey("{cache-dir-name}"))
                    return inst.key_val_dict["{cache-dir-name}"]; 
                return (inst.pho_group_set_filename.help_savedir??"").GetFmtName(text_fmt, inst);
            }, RegexOptions.IgnoreCase);
            //最后新创建的图片
            str = Regex.Replace(str, @"{last-new-uicode}", a => { return inst.last_new_create_uicode??""; }, RegexOptions.IgnoreCase);

            //{mergepath_small}-自动合成对应的缩略图路径
            str = Regex.Replace(str, @"{mergepath_small}", a => {
                // The thumbnail name comes from the last backslash segment of the expanded merge
                // path: "x.jpg" (in any case) becomes "x.thumb.jpg", any other name just gets
                // ".thumb.jpg" appended, and the file goes in a merge-thumb folder under the cache
                // directory name.
                var path = "";
                var mergefile = ((inst.pho_group_set_filename.file_fullname_merge_fmt ?? "").GetFmtName(text_fmt, inst)).Split('\\').LastOrDefault();
                if (mergefile.ToLower().EndsWith(".jpg"))
                    path = "{cache-dir-name}\\merge-thumb\\".GetFmtName(text_fmt, inst) + (mergefile.Substring(0, mergefile.Length - 4) + ".thumb.jpg");
                else
                    path = "{cache-dir-name}\\merge-thumb\\".GetFmtName(text_fmt, inst) + mergefile + ".thumb.jpg";
                path.CheckDir();//检查相应文件夹是否存在，如果不存在则创建新的
                // Case conversion is applied after CheckDir, so the folders are created with the
                // unconverted spelling.
                return path.UpperLower(is_lower, is_upper);
            }, RegexOptions.IgnoreCase);
           
            //QR路径
            str = Regex.Replace(str, @"{qrpath}", a => (inst.pho_group_set_filename.file_fullname_qr_fmt??"").GetFmtName(text_fmt, inst), RegexOptions.IgnoreCase);
            //QR本地保存路径
            str = Regex.Replace(str, @"{qrpath}", a => (inst.pho_group_set_filename.file_fullname_qr_fmt??"").GetFmtName(text_fmt, inst), RegexOptions.IgnoreCase);
            

            //获取当前照片类型photype
            str = Regex.Replace(str, @"{photype}", a => (inst.curr_photype.GetHashCode().ToString()), RegexOptions.IgnoreCase);

            //自动合成对应的原图缩略图路径
            str = Regex.Replace(str, @"{initpath_small}", a => (inst.pho_group_set_filename.file_fullname_single_small_fmt ?? "").GetFmtName(text_fmt, inst), RegexOptions.IgnoreCase);

            //从属性字段中读取特定属性值，替换到目标字符串中-格式：{from_item_property:<item_code>:Content}
            str = Regex.Replace(str,
                @"\{from_item_property\:[^\}]+\}", (Match a) =>
                {
                    // Splits the token on ':'; fewer than three parts, or a blank code or property
                    // name, yield an empty string, so {from_item_property:btn1:Content} needs both
                    // parts filled.
                    var arr = a.Value.TrimStart('{').TrimEnd('}').Trim().Split(':');
                    if (arr.Length < 3)
                        return string.Empty;
                    var item_code = arr[1];//控件代码
                    var item_property = arr[2];//控件属性

                    if (string.IsNullOrWhiteSpace(item_code))
                        return string.Empty;
                    if (string.IsNullOrWhiteSpace(item_property))
                        return string.Empty;

                    // Looks up the elements registered under the code in UI_INST_Uwp and reads the
                    // property from the first one; an unknown code, an empty list or a failing
                    // read all produce an empty string, and a failing read is also logged.
                    if (!PhotoApp.UI_INST_Uwp.uielement_uiitem_uicode_item.ContainsKey(item_code))
                    {
                        return string.Empty;
                    }

                    var uiitem = PhotoApp.UI_INST_Uwp.uielement_uiitem_uicode_item[item_code].FirstOrDefault();
                    if (uiitem == null)
                    {
                        return string.Empty;
                    }

                    var str_ret = "";
                    try
                    {
                        str_ret = StaticTool.GetPropertyValue<string>(uiitem, item_property);
                        return str_ret;
                    }
                    catch (Exception ex)
                    {
                        Loger.error(ex);
                    }

                    return string.Empty;
                }, RegexOptions.IgnoreCase);

            //从设备key_val_dict字典中读取Key值，替换到目标字符串中-格式：{key:<keyname>}
            str = Regex.Replace(str,
                @"\{key\:[^\}]+\}", (Match a) =>
                {
                    // The key is the text after the last ':', so {key:shop} reads
                    // key_val_dict["shop"]; an absent key gives an empty string.
                    var key = a.Value.TrimStart('{').TrimEnd('}').Trim().Split(':').LastOrDefault().ValStr();
                    if (!inst.key_val_dict.ContainsKey(key))
                        return string.Empty;
                    return inst.key_val_dict[key].ValStr().UpperLower(is_lower, is_upper);
                }, RegexOptions.IgnoreCase);

            //从设备key_val_dict字典中读取Key值，替换到目标字符串中-格式：{change:key:<keyname>}
            str = Regex.Replace(str,
                @"\{change:key\:[^\}]+\}", (Match a) =>
                {
                    // Produces the same value as {key:...}; each pattern needs the brace directly
                    // before its first word, so the two forms never match each other's tokens.
                    var key = a.Value.TrimStart('{').TrimEnd('}').Trim().Split(':').LastOrDefault().ValStr();
                    if (!inst.key_val_dict.ContainsKey(key))
                        return string.Empty;
                    return inst.key_val_dict[key].ValStr().UpperLower(is_lower, is_upper);
                }, RegexOptions.IgnoreCase);

            //计数器-格式：{counter:<countername>}、{counter:<countername>:<position_num>} -增量计数器，输出增量+基值的值
            str = Regex.Replace(str,
                @"\{counter\:[^\}]+\}", (Match a) =>
                {
                    // arrtmp is reused as scratch here; the culture and case options were already
                    // taken from it, so overwriting it does not change them.
                    arrtmp = a.Value.TrimStart('{').TrimEnd('}').Trim().Split(':');
                    var key = arrtmp[1];
                    // A counter with no increment entry yields "0" even when a base value exists;
                    // otherwise the base is added when present. Example: increment 5 and base 100
                    // give "105", and {counter:n:6} gives "000105".
                    if (!inst.counter_add_val_dict.ContainsKey(key))
                    {
                        return "0";
                    }

                    var counter_val = inst.counter_add_val_dict[key]; //如果找不到base增量值，则不用加上base_val

                    if (inst.counter_base_val_dict.ContainsKey(key)) //找到key对应的base增量值
                        counter_val += inst.counter_base_val_dict[key]; //v1.5.6  filename增量计数器  -------在这里把增量与基值相加后输出

                    if (arrtmp.Length <= 2)
                    {
                        return counter_val.ToString();
                    }
                    else
                    {
                        // A width not larger than the digit count leaves the number as it is,
                        // since PadLeft never truncates.
                        var width = arrtmp[2].ValInt();
                        return counter_val.ToString().PadLeft(width, '0');
                    }
                }, RegexOptions.IgnoreCase);

            //只输出增量的计数器-格式：{change:counter:<countername>}、{change:counter:<countername>:<position_num>}
            str = Regex.Replace(str,
                @"\{change:counter\:[^\}]+\}", (Match a) =>
                {
                    arrtmp = a.Value.TrimStart('{').TrimEnd('}').Trim().Split(':');
                    // The name is the third part because the token starts with "change:counter";
                    // only the increment is written, so an increment of 5 with
                    // {change:counter:n:3} gives "005".
                    var key = arrtmp[2];
                    if (!inst.counter_add_val_dict.ContainsKey(key))
                    {
                        return "0";
                    }

                    var counter_val = inst.counter_add_val_dict[key];
                    if (arrtmp.Length <= 3)
                        return counter_val.ToString();
                    else
                    {
                        var width = arrtmp[3].ValInt();
                        return counter_val.ToString().PadLeft(width, '0');
                    }
                }, RegexOptions.IgnoreCase);

            //文件的编号（集合顺序号+1），会在形成一连串文件名中随之变化
            str = Regex.Replace(str, @"{phonum}", a => (inst.curr_pho_idx + 1).ToString(), RegexOptions.IgnoreCase);
            // {phoidx} is the zero-based index and {phonum} the one-based number; the {p...} form
            // below pads the one-based number to the count of p letters, so {pppp} at index 4
            // gives "0005".
            str = Regex.Replace(str, @"{phoidx}", a => inst.curr_pho_idx.ToString(), RegexOptions.IgnoreCase);
            //文件的编号（集合顺序号+1），如果编号位数不够，自动在左边补0，使其补齐位数
            str = Regex.Replace(str, @"\{[p]+\}", a => (inst.curr_pho_idx + 1).ToString().PadLeft(a.ToString().Length - 2, '0'), RegexOptions.IgnoreCase);

            //预期计算 {calc:1+2+3}
            str = Regex.Replace(str,
                @"\{calc\:[^\}]+\}", (Match a) =>
                {
                    // Only the text between the first and second ':' is evaluated by CalcStr, so
                    // the expression itself cannot contain a colon.
                    var arr = a.Value.TrimStart('{').TrimEnd('}').Trim().Split(':');
                    return arr[1].CalcStr();
                }, RegexOptions.IgnoreCase);

            // Placeholders are expanded in the fixed order above; a value inserted by an earlier
            // step is still scanned by the later patterns, while text inserted by a later step is
            // not revisited.
            return str;
        }

        /// <summary>
        /// Creates every ancestor directory of a backslash path and treats the last segment as a
        /// file name: C:\a\b\f.jpg creates C:\a and C:\a\b, while a trailing backslash makes the
        /// last folder count too. Blank input and single-segment paths do nothing, and the result
        /// is always true.
        /// </summary>
        public static bool CheckDir(this string str)
        {
            if (string.IsNullOrWhiteSpace(str)) return true;
            var arr = str.Trim().Split('\\');
            if (arr.Length < 2) return true;
            // Starts at index 1 so the drive segment alone is never passed to Directory.Exists or
            // CreateDirectory.
            for (int i = 1; i < arr.Length - 1; i++)
            {
                var tmpdir = string.Join("\\", arr.Take(i + 1));
                if (!Directory.Exists(tmpdir))
                    Directory.CreateDirectory(tmpdir);
            }

            return true;
        }

        /// <summary>
        /// Creates directories the same way as the other overload and also reports through outDir
        /// the deepest folder it reached, which stays empty for paths with fewer than three
        /// segments.
        /// </summary>
        public static bool CheckDir(this string str, out string outDir)
        {
            outDir = "";
            if (string.IsNullOrWhiteSpace(str)) return true;
            var arr = str.Trim().Split('\\');
            if (arr.Length < 2) return true;
            for (int i = 1; i < arr.Length - 1; i++)
            {
                var tmpdir = string.Join("\\", arr.Take(i + 1));
                if (!Directory.Exists(tmpdir))
                    Directory.CreateDirectory(tmpdir);
                outDir = tmpdir;
            }

            return true;
        }

        //根据格式字符串得到所有历史文件列表
        public static List<string> GetAllFmtHistFiles(this string file_fmt)
        {
            // Finds existing .png files whose full path has the same shape as the template.
            List<string> tmplist = new List<string>();
            if (string.IsNullOrWhiteSpace(file_fmt)) return tmplist;
            var arr = file_fmt.Trim().Split('\\');
            if (arr.Length < 1) return tmplist;
            var strDir = "";
            //如果路径中包含需要替换的部分，则取替换前端目录
            if (arr.Any(a => a.Contains("{")))
            {
                // The search root is everything before the first segment containing '{', so
                // D:\photos\{yyyy}\img_{ppp}.png searches D:\photos recursively; a template
                // without placeholders searches its own folder, and a missing root gives an empty
                // list.
                var idx = arr.ToList().IndexOf(arr.First(a => a.Contains("{")));
                strDir = string.Join("\\", arr.Take(idx));
            }
            else
            {
                strDir = string.Join("\\", arr.Take(arr.Length - 1)); //取文件所在目录
            }

            if (!Directory.Exists(strDir)) return new List<string>();
            //将参数替换
            string specialSign = "?";
            // Each {...} becomes one '?' per character between the braces, giving
            // D:\photos\????\img_???.png for the example, so a file only matches when every
            // expanded value is exactly as long as its placeholder name.
            var str_common = Regex.Replace(file_fmt, @"\{[^\}]+\}", a => string.Join("", Enumerable.Repeat(specialSign, a.Value.Length - 2)));

            //获取路径根目录下的所有png文件
            var files = Directory.GetFiles(strDir, "*.png", SearchOption.AllDirectories);

            //得到所有同一种目录和类型的文件
            tmplist = files.Where(a => isSameStr(str_common, a, specialSign)).ToList();

            return tmplist;
        }

        /// <summary>
        /// Compares character by character and case-sensitively; the first character of specialSign
        /// in the pattern matches any single character, and the lengths must be equal.
        /// </summary>
        static bool isSameStr(string str1Sign, string str2, string specialSign)
        {
            if (str1Sign == str2) return true;
            if (str1Sign.Length != str2.Length) return false;
            for (int i = 0; i < str1Sign.Length; i++)
            {
                if (str1Sign[i] == specialSign[0]) continue;
                if (str1Sign[i] != str2[i]) return false;
            }

            return true;
        }

        //将相对路径修正为绝对路径
        public static string absolutePath(this string filename)
        {
            // Blank input gives an empty string; any path containing ':' is treated as already
            // rooted at a drive, and paths starting with two slashes of either kind are kept as
            // network paths.
            if (string.IsNullOrWhiteSpace(filename)) return "";
            if (filename.Contains(":")) return filename;
            if (filename.StartsWith(@"\\") || filename.StartsWith(@"//"))
                return filename;
            // Leading slashes are removed first because Path.Combine would otherwise return the
            // rooted second argument and drop the base directory; \cache\x becomes the base
            // directory plus cache\x.
            filename = filename.TrimStart('\\', '/');
            var file_ret = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, filename);
            return file_ret;
        }

        /// <summary>
        /// Reads the image, scales its height by wd divided by the original width (4000x3000 with
        /// wd 400 gives 300), resizes through ImgHelper.ResizeImg and returns the encoded bytes in
        /// the source file's RawFormat; blank or missing paths return an empty array.
        /// </summary>
        public static byte[] getThumbByWidth(this string file_bg, int wd)
        {
            //获取文件的缩略图数据
            if (string.IsNullOrWhiteSpace(file_bg)) return new byte[0];
            if (!File.Exists(file_bg)) return new byte[0];
            var bmp = Image.FromFile(file_bg) as Bitmap;
            int height = StaticTool.RoundInt(((double)wd / (double)bmp.Width) * bmp.Height);
            var tmpbmp = ImgHelper.ResizeImg(bmp, height, InterpolationMode.HighQualityBicubic);
            MemoryStream stream = new MemoryStream();
            tmpbmp.Save(stream, bmp.RawFormat);
            tmpbmp.Dispose();
            bmp.Dispose();
            byte[] arr = stream.ToArray();
            stream.Dispose();
            return arr;
        }

        /// <summary>
        /// Same as getThumbByWidth, but the target height is a tenth of the original by integer
        /// division, so a 3000-pixel-high image gives 300.
        /// </summary>
        public static byte[] getThumbByAuto(this string file_bg)
        {
            //获取文件的缩略图数据
            if (string.IsNullOrWhiteSpace(file_bg)) return new byte[0];
            if (!File.Exists(file_bg)) return new byte[0];
            var bmp = Image.FromFile(file_bg) as Bitmap;
            int height = bmp.Height / 10;
            var tmpbmp = ImgHelper.ResizeImg(bmp, height, InterpolationMode.HighQualityBicubic);
            MemoryStream stream = new MemoryStream();
            tmpbmp.Save(stream, bmp.RawFormat);
            tmpbmp.Dispose();
            bmp.Dispose();
            byte[] arr = stream.ToArray();
            stream.Dispose();
            return arr;
        }

        //缓存缩略图到md5目录，返回值为是否存储成功
        public static bool saveThumb(this string file_bg, int width = -1)
        {
            // Returns false only for a blank or missing path; past these checks it writes the
            // thumbnail and returns true.
            if (string.IsNullOrWhiteSpace(file_bg)) return false;
            if (!File.Exists(file_bg)) return false;

            // The cache name comes from the sampled hash, so two files that agree on every sampled
            // byte share one cache entry.
            var md5 = file_bg.getFastMd5();

            // BaseDirectory is concatenated directly, and the cache-md5 folder is created on first
            // use.
            var sp_dir = AppDomain.CurrentDomain.BaseDirectory + "cache-md5";
            if (!Directory.Exists(sp_dir))
            {
                Directory.CreateDirectory(sp_dir);
            }

            sp_dir = AppDomain.CurrentDomain.BaseDirectory + "cache-md5\\" + md5 + ".png";
            // A width of -1, the default, picks the tenth-height thumbnail, and any other value is
            // passed as the target width; an existing cache file is overwritten.
            var arr = width == -1 ? file_bg.getThumbByAuto() : file_bg.getThumbByWidth(width);

            File.WriteAllBytes(sp_dir, arr);

            return true;
        }


        //采样前、中、后的100个字节，计算md5
        public static string getFastMd5(this string filePath)
        {

            // Missing files give an empty string. Files under 51200 bytes are hashed whole, read
            // under FileOperateCommonLock; larger ones hash a sample, so the result is a
            // fingerprint rather than the MD5 of the full file.
            if (!File.Exists(filePath)) return string.Empty;

            byte[] fileBytes = new byte[0];
            if (new FileInfo(filePath).Length < 51200)
            {
                lock (GlobalInfo.FileOperateCommonLock)
                {
                    fileBytes = File.ReadAllBytes(filePath);
                }
            }
            else
            {
                // 读取文件的前100字节、中间100字节和最后100字节
                byte[] firstBytes = ReadBytesFromFile(filePath, 0, 100);
                byte[] lastBytes = ReadBytesFromFile(filePath, -100, 100);
                // 将文件内容等分为100份，每份提取1个字节
                byte[] middleBytes = DivideFileIntoEqualParts(filePath, 100);

                // 合并结果
                fileBytes = new byte[firstBytes.Length + lastBytes.Length + middleBytes.Length];
                // Lays the sample out as the first 100 bytes, then the middle samples, then the
                // last 100 bytes; changing this order changes every stored hash.
                Array.Copy(firstBytes, 0, fileBytes, 0, firstBytes.Length);
                Array.Copy(middleBytes, 0, fileBytes, firstBytes.Length, middleBytes.Length);
                Array.Copy(lastBytes, 0, fileBytes, firstBytes.Length + middleBytes.Length, lastBytes.Length);

            }

            // 计算MD5值
            var md5 = ComputeMD5(fileBytes);

            return md5;
        }


        //采样前、中、后的1000个字节，计算md5
        public static string getFastMd5(this byte[] filePath)
        {

            // Samples 1000 bytes at each end plus 1000 evenly spaced bytes, so for content above
            // 51200 bytes this hash differs from the file-path variant; smaller arrays are hashed
            // whole.
            if (filePath == default(byte[]) || filePath.Length == 0) return string.Empty;

            byte[] fileBytes = new byte[0];
            if (filePath.Length < 51200)
            {
                fileBytes = filePath;
            }
            else
            {
                // 读取文件的前1000字节、中间1000字节和最后1000字节
                byte[] firstBytes = ReadBytesFromByteArray(filePath, 0, 1000);
                byte[] lastBytes = ReadBytesFromByteArray(filePath, -1000, 1000);
                // 将文件内容等分为1000份，每份提取1个字节
                byte[] middleBytes = DivideByteArrayIntoEqualParts(filePath, 1000);

                // 合并结果
                fileBytes = new byte[firstBytes.Length + middleBytes.Length + lastBytes.Length];
                Array.Copy(firstBytes, 0, fileBytes, 0, firstBytes.Length);
                Array.Copy(middleBytes, 0, fileBytes, firstBytes.Length, middleBytes.Length);
                Array.Copy(lastBytes, 0, fileBytes, firstBytes.Length + middleBytes.Length, lastBytes.Length);

            }

            // 计算MD5值
            var md5 = ComputeMD5(fileBytes);

            return md5;
        }


        private static byte[] ReadBytesFromByteArray(byte[] fileBytes, int offset, int count)
        {
            byte[] result = new byte[count];
            // A negative offset counts from the end, so offset -1000 on a 60000-byte array copies
            // bytes 59000 to 59999.
            Array.Copy(fileBytes, offset < 0 ? fileBytes.Length + offset : offset, result, 0, count);
            return result;
        }
        private static byte[] DivideByteArrayIntoEqualParts(byte[] fileBytes, int numberOfParts)
        {
            // Samples one byte every Length/1000 bytes from the start, so 100000 bytes give a
            // stride of 100 and positions 0, 100, ..., 99900; inputs here are at least 51200
            // bytes, so the stride is never zero.
            int partSize = fileBytes.Length / numberOfParts;
            byte[] result = new byte[numberOfParts];

            for (int i = 0; i < numberOfParts; i++)
            {
                int offset = i * partSize;
                if (offset >= fileBytes.Length)
                {
                    break;
                }
                result[i] = fileBytes[offset];
            }

            return result;
        }

        /// <summary>
        /// Returns the MD5 digest as 32 lowercase hex characters.
        /// </summary>
        public static string ComputeMD5(byte[] bytes)
        {
            using (MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                byte[] hashBytes = md5.ComputeHash(bytes);
                StringBuilder result = new StringBuilder();

                for (int i = 0; i < hashBytes.Length; i++)
                {
                    result.Append(hashBytes[i].ToString("x2"));
                }

                return result.ToString();
            }
        }


        //字符串 str 转 MD5
        public static string ToMd5(this string str)
        {
            //将字符串转换成字节数组  
            if (string.IsNullOrWhiteSpace(str)) return "";
            // Hashes the UTF-8 bytes, so equal text always gives the same value; blank text gives
            // an empty string.
            return ComputeMD5(Encoding.UTF8.GetBytes(str));
        }
        private static byte[] ReadBytesFromFile(string filePath, int offset, int count)
        {
            using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                byte[] result = new byte[count];
                // Negative offsets seek relative to the end, so -100 lands on the last 100 bytes;
                // callers use this only for files of at least 51200 bytes.
                fs.Seek(offset, offset < 0 ? SeekOrigin.End : SeekOrigin.Begin);
                fs.Read(result, 0, count);
                return result;
            }
        }

        private static byte[] DivideFileIntoEqualParts(string filePath, int numberOfParts)
        {
            using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                // partSize, the rounded-up share per part, decides where each byte lands in the
                // buffer, while the read position steps by the rounded-down share. One byte is
                // read at each of the 100 positions into slot i*partSize, the other slots stay
                // zero, and the whole buffer goes into the hash.
                int partSize = (int)Math.Ceiling((double)fs.Length / numberOfParts);
                byte[] buffer = new byte[partSize * numberOfParts];
                long offset = fs.Length / numberOfParts;
                for (int i = 0; i < numberOfParts; i++)
                {
                    fs.Position = i * offset;
                    int bytesRead = fs.Read(buffer, i * partSize, 1);
                    if (bytesRead == 0)
                    {
                        break;
                    }
                }
                return buffer;
            }
        }
    }
    /// <summary>
    /// Wraps a raw window handle so it can be passed where Windows Forms expects an IWin32Window,
    /// such as the owner of a dialog.
    /// </summary>
    public class WindowWrapper : System.Windows.Forms.IWin32Window
    {
        private IntPtr _hwnd;

        public WindowWrapper(IntPtr handle)
        {
            _hwnd = handle;
        }
        public IntPtr Handle => _hwnd;

    }
}
