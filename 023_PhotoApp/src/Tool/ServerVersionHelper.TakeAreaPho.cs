/*
 * Fits the camera crop and template UI items to the size of the selected AI item's photo and
 * layout slot, and optionally adds a configurable white border to output images. set_takearea_pho
 * is guarded by a shared busy flag. In manual take-area mode it first writes a crop rectangle into
 * the local config. It then collects a template size and a photo size and passes them to
 * set_size_to_scale_baseon_sizeinit for every listed code, so each named UI item and its matching
 * cached items are resized around their initial centres and refreshed on the UI thread.
 * check_add_border_or_not_forai works on its own: it reads border settings from a text file and
 * picks one of three border routines.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Media;
using System.Text;
using System.Net.Http;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.Windows;
using Image = System.Drawing.Image;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;
using Rectangle = System.Drawing.Rectangle;
using Buffer = System.Buffer;
using Encoding = System.Text.Encoding;
using Clipboard = System.Windows.Clipboard;
using DataFormats = System.Windows.DataFormats;
using System.Linq.Expressions;
using Newtonsoft.Json;
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text.Json;
using Newtonsoft.Json.Linq;
using System.Xml.Linq;
using System.Windows.Media;
using OpenCvSharp;
using System.IO.Compression;
using System.Net.Http.Headers;

namespace PhotoApp.Tool
{
    public static partial class ServerVersionHelper
    {

        /// <summary>
        /// Resizes crop and UI items for the selected item; codesPho and codesTemplate must be
        /// non-null, because their Length is read for every call.
        /// </summary>
        static async Task set_takearea_pho(uiitem_base curr_slt_aiitem, string[] codesPho, string[] codesTemplate)
        {
            // Returns at once while an earlier call has not finished; the finally block clears the
            // flag even when an exception escapes, so a failure cannot block later calls.
            if (set_takearea_pho_going)
                return;
            try
            {
                set_takearea_pho_going = true;
                //如果是截取--对比照片
                if (GlobalInfo.Curr_TakeArea_Type == TakeArea_Type.Manual)
                {
                    //计算照片截取比例
                    if (curr_slt_aiitem != null && aicode_dynamicImg_dict.ContainsKey(curr_slt_aiitem.aistyle_id) && StaticTool.Get(aicode_dynamicImg_dict, curr_slt_aiitem.aistyle_id).Any())
                    {
                        Loger.info("开始检测模板照片尺寸");

                        // Both values come from the first dynamic image registered for the item's
                        // aistyle_id; later entries for that id are ignored.
                        double item_pho_wd = StaticTool.Get(aicode_dynamicImg_dict, curr_slt_aiitem.aistyle_id).First().width;
                        double item_pho_ht = StaticTool.Get(aicode_dynamicImg_dict, curr_slt_aiitem.aistyle_id).First().height;

                        // The USB size refresh has to run before curr_pho_size_2_after_rotateflip
                        // is read below, otherwise the crop would be fitted to a stale frame size.
                        if (GlobalInfo.Curr_Camera_Type == Camera_Type.USB)
                        {
                            //刷新了一下摄像头的宽高--获取比较正确的宽高，然后进行设置截图比例
                            CameraManager.usb_update_size_manual(false);
                        }



                        // The second rectangle only supplies the item's aspect ratio: multiplying
                        // both sides by 100000 keeps the ratio while making it far larger than any
                        // frame, and the product stays within int only for sizes up to 21474. The
                        // result is stored directly as the camera crop.
                        Rectangle rect_pho_fitmax = UI_INST.GetScaledRectangle(new Rectangle(0, 0, GlobalInfo.curr_pho_size_2_after_rotateflip.Width, GlobalInfo.curr_pho_size_2_after_rotateflip.Height), new Rectangle(0, 0, StaticTool.RoundInt(item_pho_wd) * 100000, StaticTool.RoundInt(item_pho_ht) * 100000));

                        GlobalInfo.curr_localcfg.Camera_Pho_Cut_Left = rect_pho_fitmax.X;
                        GlobalInfo.curr_localcfg.Camera_Pho_Cut_Top = rect_pho_fitmax.Y;
                        GlobalInfo.curr_localcfg.Camera_Pho_Cut_Width = rect_pho_fitmax.Width;
                        GlobalInfo.curr_localcfg.Camera_Pho_Cut_Height = rect_pho_fitmax.Height;


                        Loger.info($"模板照片尺寸：{item_pho_wd},{item_pho_ht},{GlobalInfo.curr_pho_size_2_after_rotateflip.Width},{GlobalInfo.curr_pho_size_2_after_rotateflip.Height},结果：{rect_pho_fitmax}");
                    }
                    else
                    {
                        // The crop config keeps its previous values in this branch; the rest of
                        // the method still runs, using zero photo sizes.
                        Loger.error("无法设置pho比例，curr_slt_aiitem：" + (curr_slt_aiitem == null ? "null" : curr_slt_aiitem.aistyle_id));
                    }
                }


                //作用--照片区域--预留模板区域的尺寸
                double template_wd = 0;
                double template_ht = 0;
                // template_wd and template_ht stay 0 when no item is selected or no layout entry
                // shares its aistyle_id; only the first matching layout entry is used.
                if (curr_slt_aiitem != null)
                {
                    //找到 layout
                    List<uiitem_base> lst_layout = GlobalInfo.curr_print_tmplt_lst[""].Where(a => a.aistyle_id == curr_slt_aiitem.aistyle_id).ToList();
                    if (lst_layout.Any())
                    {
                        template_wd = lst_layout[0].width;
                        template_ht = lst_layout[0].height;
                    }
                }

                //作用--照片区域--照片的尺寸
                {
                    double item_pho_wd = 0;
                    double item_pho_ht = 0;
                    if (curr_slt_aiitem != null && aicode_dynamicImg_dict.ContainsKey(curr_slt_aiitem.aistyle_id) && StaticTool.Get(aicode_dynamicImg_dict, curr_slt_aiitem.aistyle_id).Any())
                    {
                        item_pho_wd = StaticTool.Get(aicode_dynamicImg_dict, curr_slt_aiitem.aistyle_id).First().width;
                        item_pho_ht = StaticTool.Get(aicode_dynamicImg_dict, curr_slt_aiitem.aistyle_id).First().height;
                    }

                    // Starts from an empty list of the generic pair type, then adds the photo
                    // codes paired with the photo size and the template codes paired with the
                    // template size, so one loop handles both groups.
                    List<CodesWithSize<string[], System.Windows.Size>> lst_tmp = new List<int>().Select(a => new CodesWithSize<string[], System.Windows.Size>(new string[] { }, default(System.Windows.Size))).ToList();
                    lst_tmp.Add(new CodesWithSize<string[], System.Windows.Size>(codesPho, new System.Windows.Size(item_pho_wd, item_pho_ht)));
                    lst_tmp.Add(new CodesWithSize<string[], System.Windows.Size>(codesTemplate, new System.Windows.Size(template_wd, template_ht)));


                    foreach (CodesWithSize<string[], System.Windows.Size> pitem in lst_tmp)
                    {
                        System.Windows.Size size = pitem.size;

                        //对照片计算区域
                        for (int i = 0; i < pitem.codes.Length; i++)
                        {
                            string tcode = pitem.codes[i];

                            // Codes that are not in the UI dictionary make the call return false,
                            // and that result is ignored here.
                            set_size_to_scale_baseon_sizeinit(tcode, StaticTool.RoundInt(size.Width), StaticTool.RoundInt(size.Height));
                        }
                    }

                    //单物料剪裁 照片--的比例设置
                    foreach (KeyValuePair<string, uiitem_base> s in MainWindow.solu_item_cut_by_pho)
                    {
                        // Every single-item cut registered against the photo gets the photo size,
                        // which is 0×0 when no dynamic image was found.
                        set_size_to_scale_baseon_sizeinit(s.Key, StaticTool.RoundInt(item_pho_wd), StaticTool.RoundInt(item_pho_ht));
                    }
                }
                //single cut by template  模板--切割--比例-- 对指定单物料进行剪裁
                foreach (KeyValuePair<string, uiitem_base> s in MainWindow.solu_item_cut_by_template)
                {
                    // Items cut by template get the layout slot size found above, even when it
                    // stayed 0×0.
                    set_size_to_scale_baseon_sizeinit(s.Key, StaticTool.RoundInt(template_wd), StaticTool.RoundInt(template_ht));
                }



                //保存截取的比例给宏采集使用
                string tmpltcode = "content-tmplt-32-ai-1-1";
                // The scale is recorded only when a layout width was found and the fixed template
                // item exists; otherwise both globals keep their previous values.
                if (UI_INST_Uwp.uielement_uiitem_uicode_item.ContainsKey(tmpltcode) && template_wd > 0)
                {
                    uiitem_base tmpltitem = StaticTool.Get(UI_INST_Uwp.uielement_uiitem_uicode_item, tmpltcode).FirstOrDefault();
                    if (tmpltitem != null)
                    {
                        // Example: a layout width of 600 against an item width of 300 gives a
                        // scale of 2. The width read here is the item's current width.
                        GlobalInfo.curr_phoing_tmplt_scale = template_wd / tmpltitem.width;
                        // The casts truncate instead of rounding, so 600.7 becomes 600.
                        GlobalInfo.curr_phoing_tmplt_size = new Size((int)template_wd, (int)template_ht);
                    }
                }
            }
            finally
            {
                set_takearea_pho_going = false;
            }
        }

        /// <summary>
        /// Resizes the item registered under tcode, plus cached items that share its initial size,
        /// so they fit the given width and height. Returns false when the code is unknown or its
        /// first entry is null, and true otherwise, whether or not a refresh was scheduled.
        /// </summary>
        internal static bool set_size_to_scale_baseon_sizeinit(string tcode, int template_wd, int template_ht, bool onlyAdjustParentItem = false)
        {
            if (!UI_INST_Uwp.uielement_uiitem_uicode_item.ContainsKey(tcode))
                return false;

            uiitem_base tmpltitem = StaticTool.Get(UI_INST_Uwp.uielement_uiitem_uicode_item, tcode).FirstOrDefault();
            if (tmpltitem == null)
                return false;



            //保存directfind坐标
            List<uiitem_base> lstCache = StaticTool.SearchObjectsWithAttribute<uiitem_base>(tmpltitem);
            // The root item is added so that the loop below resizes it together with the items
            // found by the search.
            lstCache.Add(tmpltitem);

            //缓存有问题，初始值要使用init，不然会持续变动
            UI_INST.cache_loc_size(tmpltitem);
            double wd_init = tmpltitem.width_init;
            double ht_init = tmpltitem.height_init;
            foreach (uiitem_base item in lstCache)
                UI_INST.cache_loc_size(item);

            // Only items whose initial width and height exactly equal the root's are resized; any
            // other item keeps its size. The root always matches itself.
            List<uiitem_base> lst = lstCache.Where(a => a.width_init == wd_init && a.height_init == ht_init).ToList();


            foreach (uiitem_base item in lst)
            {
                // With onlyAdjustParentItem set, every matching item except the root is skipped.
                if (onlyAdjustParentItem)
                {
                    if (item != tmpltitem)
                        continue;
                }

                UI_INST.cache_loc_size(item);

                // The centre comes from the initial position and size, so repeated calls resize
                // around the same point instead of drifting.
                int center_div_2_x_init = StaticTool.RoundInt(item.left_init + item.width_init / 2);
                int center_div_2_y_init = StaticTool.RoundInt(item.top_init + item.height_init / 2);
                Rectangle rect_center_init = new Rectangle(center_div_2_x_init, center_div_2_y_init, 0, 0);

                // The target rectangle again carries only the template's aspect ratio, enlarged by
                // 100000, so the scaled result is bounded by the item's initial box.
                Rectangle rect_scaled = UI_INST.GetScaledRectangle(new Rectangle(StaticTool.RoundInt(item.left_init), StaticTool.RoundInt(item.top_init), StaticTool.RoundInt(item.width_init), StaticTool.RoundInt(item.height_init)), new Rectangle(0, 0, StaticTool.RoundInt(template_wd) * 100000, StaticTool.RoundInt(template_ht) * 100000));
                // Inflating a zero-size rectangle at the centre moves X back by half the width and
                // sets the width to twice that half. Example: with the centre at 100 and a scaled
                // width of 51, half is 25, so X becomes 75 and the width becomes 50; odd sizes
                // lose one pixel.
                rect_center_init.Inflate(rect_scaled.Width / 2, rect_scaled.Height / 2);
                if (item == tmpltitem)
                {
                    // Only the root moves, and not when its uicode is listed in
                    // itemcode_only_adjust_size; all other items keep their left and top and
                    // change only their size.
                    if (!itemcode_only_adjust_size.Contains(item.uicode))
                    {
                        item.left = rect_center_init.X;
                        item.top = rect_center_init.Y;
                    }
                }
                item.width = rect_center_init.Width;
                item.height = rect_center_init.Height;
                item.enable_back_to_init = false;
            }



            // The current window's grid is preferred, then the history container. If neither
            // exists, no refresh is posted.
            Windows.UI.Xaml.Controls.Grid grid = null;
            if (UI_INST_Uwp.curr_win_uwp != null)
                grid = UI_INST_Uwp.curr_win_uwp.gridContainer;
            else if (UI_INST_Uwp.curr_win_hist_container != null)
                grid = UI_INST_Uwp.curr_win_hist_container;

            if (grid != null)
                StaticTool.begin_do_ui(grid, () =>
                {
                    try
                    {
                        UI_INST_Uwp.Refresh_View(tmpltitem);
                    }
                    catch (Exception exb)
                    {
                        Loger.error(exb);
                    }
                });


            return true;
        }



        
        /// <summary>
        /// Adds a white border to an image when border.white in cache-cfg lists the current photo
        /// type. Without that file, use stays false and nothing is written. Every exception is
        /// logged, not thrown.
        /// </summary>
        private static void check_add_border_or_not_forai(string pathIn, string pathOut)
        {
            try
            {
                // The extension check ignores case, so video files are skipped before any settings
                // are read.
                if (pathIn.ToLower().EndsWith(".mp4"))
                    return;

                pho_type curr_photype = GlobalInfo.Instance.curr_photype;

                bool use = false;
                int mode = 0;
                int border = 0;
                System.Drawing.Color color = StaticTool.ToColorGdi("255,255,255,255");
                int px = 10;
                bool smooth = true;
                int offset = 3;

                string file = AppDomain.CurrentDomain.BaseDirectory + "cache-cfg\\border.white";
                if (File.Exists(file))
                {
                    string[] lines = File.ReadAllLines(file);
                    string line = lines.FirstOrDefault(a => a.StartsWith("适用拍照类型"));
                    if (!string.IsNullOrWhiteSpace(line))
                    {
                        // Each setting is the text after the last colon on the first line that
                        // starts with its key. For example, a type line ending in ":1,3" enables
                        // photo types 1 and 3.
                        int splitIdx = line.LastIndexOf(":");
                        if (splitIdx != -1)
                        {
                            // Each comma-separated entry is cast to pho_type through ValInt, and
                            // use is true only if the current type is among them.
                            List<pho_type> lst = line.Substring(splitIdx + 1).Split(',').Select(a => (pho_type)StaticTool.ValInt(a)).ToList();
                            use = lst.Contains(curr_photype);
                        }
                    }
                    line = lines.FirstOrDefault(a => a.StartsWith("边框处理类型"));
                    if (!string.IsNullOrWhiteSpace(line))
                    {
                        int splitIdx = line.LastIndexOf(":");
                        if (splitIdx != -1)
                        {
                            mode = StaticTool.ValInt(line.Substring(splitIdx + 1));
                        }
                    }
                    line = lines.FirstOrDefault(a => a.StartsWith("整体外扩像素范围"));
                    if (!string.IsNullOrWhiteSpace(line))
                    {
                        int splitIdx = line.LastIndexOf(":");
                        if (splitIdx != -1)
                        {
                            border = StaticTool.ValInt(line.Substring(splitIdx + 1));
                        }
                    }
                    line = lines.FirstOrDefault(a => a.StartsWith("白边颜色"));
                    if (!string.IsNullOrWhiteSpace(line))
                    {
                        int splitIdx = line.LastIndexOf(":");
                        if (splitIdx != -1)
                        {
                            color = StaticTool.ToColorGdi(line.Substring(splitIdx + 1));
                        }
                    }
                    line = lines.FirstOrDefault(a => a.StartsWith("白边像素宽度"));
                    if (!string.IsNullOrWhiteSpace(line))
                    {
                        int splitIdx = line.LastIndexOf(":");
                        if (splitIdx != -1)
                        {
                            px = StaticTool.ValInt(line.Substring(splitIdx + 1));
                        }
                    }
                    line = lines.FirstOrDefault(a => a.StartsWith("最外边使用平滑处理"));
                    if (!string.IsNullOrWhiteSpace(line))
                    {
                        int splitIdx = line.LastIndexOf(":");
                        if (splitIdx != -1)
                        {
                            // Smoothing is on only when the value is exactly 1; any other number
                            // turns it off.
                            smooth = StaticTool.ValInt(line.Substring(splitIdx + 1)) == 1;
                        }
                    }
                    line = lines.FirstOrDefault(a => a.StartsWith("最外边平滑像素度"));
                    if (!string.IsNullOrWhiteSpace(line))
                    {
                        int splitIdx = line.LastIndexOf(":");
                        if (splitIdx != -1)
                        {
                            offset = StaticTool.ValInt(line.Substring(splitIdx + 1));
                        }
                    }
                }

                // A mode other than 0, 1 or 2 still logs both start and finish messages, but
                // writes nothing to pathOut.
                if (use)
                {
                    Loger.info("开始对图像处理白边：" + pathIn);
                    if (mode == 0)
                    {
                        // With a positive border the image is first expanded by that many pixels
                        // on each side, and the bordered routine then works on the resulting Mat
                        // instead of on the file.
                        if (border > 0)
                        {
                            var mat = ImgHelper.ExtBorder4ToMat(pathIn, border);
                            ImgHelper.AddBorderAllToPng_Simple(mat, pathOut, color, px, smooth, offset);
                        }
                        else
                        {
                            ImgHelper.AddBorderAllToPng_Simple(pathIn, pathOut, color, px, smooth, offset);
                        }
                    }
                    else if (mode == 1)
                    {
                        if (border > 0)
                        {
                            var mat = ImgHelper.ExtBorder4ToMat(pathIn, border);
                            ImgHelper.AddBorderAllToPng_Smooth(mat, pathOut, color, px, smooth, offset);
                        }
                        else
                        {
                            ImgHelper.AddBorderAllToPng_Smooth(pathIn, pathOut, color, px, smooth, offset);
                        }
                    }
                    else if (mode == 2)
                    {
                        // Mode 2 always expands through ExtBorder4ToMat, even when border is 0.
                        // The original file is loaded from memory so that it can be drawn back
                        // over the result later.
                        Mat mat = ImgHelper.ExtBorder4ToMat(pathIn, border);
                        var fs = new MemoryStream(File.ReadAllBytes(pathIn));
                        System.Drawing.Image image = Image.FromStream(fs);

                        // This routine gets a fixed 1 in place of offset and takes no smooth flag,
                        // so both of those settings have no effect in mode 2.
                        ImgHelper.AddBorderAllToPng_Smooth_Same3(mat, pathOut, color, px, 1);


                        //重新画出原图像
                        try
                        {
                            Image bmp = Image.FromFile(pathOut);
                            var graph = Graphics.FromImage(bmp);
                            // The untouched original is drawn at (border, border) over the
                            // bordered output. Example: with border 20, an 800×600 original covers
                            // x 20–819 and y 20–619, and only the added margin keeps the border
                            // routine's pixels.
                            graph.DrawImage(image, new Rectangle(border, border, image.Width, image.Height), new Rectangle(0, 0, image.Width, image.Height), GraphicsUnit.Pixel);

                            // The graphics object, the source image and its stream are released
                            // before the bitmap is saved.
                            graph.Dispose();
                            image.Dispose();
                            fs.Dispose();


                            // 使用临时文件+移动替代直接保存，避免文件被占用导致失败
                            string tempOutPath = pathOut + ".tmp.png";
                            bmp.Save(tempOutPath);
                            bmp.Dispose();

                            // 尝试移动临时文件到目标位置
                            if (File.Exists(pathOut))
                                StaticTool.Try_Delete(pathOut);
                            // An existing output file is deleted first, so that the temporary file
                            // can be moved into its place.
                            bool moveSuccess = StaticTool.Try_Move_To(tempOutPath, pathOut);
                            if (!moveSuccess)
                            {
                                Loger.error($"[空白图片优化-3] 白边处理后临时文件移动失败: {tempOutPath} -> {pathOut}");
                                // 清理临时文件，避免残留污染输出目录
                                try { if (File.Exists(tempOutPath)) File.Delete(tempOutPath); } catch (Exception exDel) { Loger.error($"[P4-2修复] 白边处理临时文件删除失败: {tempOutPath}, 错误: {exDel}"); }
                            }
                            else if (!File.Exists(pathOut))
                            {
                                // A reported successful move whose target still does not exist is
                                // only logged, with no retry.
                                Loger.error($"[空白图片优化-3] 白边处理后移动成功但目标文件不存在: {pathOut}");
                            }
                        }
                        catch (Exception err)
                        {
                            // When the redraw fails, pathOut may still hold the bordered image
                            // written by the earlier call, without the original drawn over it.
                            Loger.error(err);
                        }
                    }

                    Loger.info("完成对图像处理白边，输出到：" + pathOut);
                }
            }
            catch (Exception err)
            {
                // Errors while reading settings or running the border routines end here, so the
                // caller gets no signal that pathOut was not produced.
                Loger.error(err);
            }

        }
    }
}
