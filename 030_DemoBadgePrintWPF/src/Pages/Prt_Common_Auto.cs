/*
 * Builds badge print images and sends print jobs to a connected printer service. MakePrintFile
 * cuts each hole's region out of a template image and crops the user's picture to the same aspect
 * ratio. It then writes an image that takes its colour from the user picture and its transparency
 * from the template. MakePrintFile_FromSavedConfig feeds it a single hole from the saved settings.
 * Both send methods check the printer connection, the enabled holes and the template path, convert
 * the hole's pixel rectangle to millimetres with the configured MM_Wd value, and hand a PrintInfo
 * to PrintHelper_Auto on a pool thread. The static orderid_last is shared with GetNewOrderId so
 * that ids from consecutive calls differ.
 */
using RecChip;
using System;
using System.Threading.Tasks;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace Demo.BadgePrint.WPF.Pages
{
    public class Prt_Common_Auto
    {
        /// <summary>
        /// Last id returned by GetNewOrderId, kept for the whole process and read or written only
        /// there.
        /// </summary>
        private static string orderid_last = string.Empty;
        /// <summary>
        /// Returns true once the loop finishes, and false when the template fails to load or any
        /// step throws; msg then holds the reason. Entry i of locsizeimgs_sum is written to
        /// img_save_lst[i], so the save list must be at least as long; a shorter list throws inside
        /// the try and the call yields false. An entry whose file is blank or missing is skipped
        /// and no file is written for it, yet the result is still true, even when every entry is
        /// skipped or the list is empty.
        /// </summary>
        public static bool MakePrintFile(string img_tmplt, List<Print_BadgeLocInfo> locsizeimgs_sum, List<string> img_save_lst, out string msg, out Dictionary<Print_BadgeLocInfo, Rectangle> out_img_locsize_dict)
        {
            LogerUv.info($"[MakePrintFile-auto] 开始合成自动模版 - 模版图: {img_tmplt}, 孔位数量: {locsizeimgs_sum?.Count ?? 0}, 保存文件数量: {img_save_lst?.Count ?? 0}");

            msg = string.Empty;
            out_img_locsize_dict = new Dictionary<Print_BadgeLocInfo, Rectangle>();
            try
            {

                // 自动模板 加载模板图并校验

                Bitmap img_templt = ImgHelperExtUv.ToImgFromFile(img_tmplt) as Bitmap;
                // The as cast gives null when the loaded image is not a Bitmap, so that case is
                // reported the same way as a failed load.
                if (img_templt == null)
                {
                    LogerUv.info($"[MakePrintFile-auto] 模版图加载失败: {img_tmplt}");
                    msg = $"模版图加载失败";
                    return false;
                }

                // 处理，同时匹配多个保存文件(起多少任务，得到多少个结果图)，并按顺序一一对应
                for (int i_save = 0; i_save < locsizeimgs_sum.Count; i_save++)
                {
                    //图片载入
                    List<Print_BadgeLocInfo> locsizeimgs = locsizeimgs_sum.Skip(i_save).Take(1).ToList();
                    string img_save = img_save_lst[i_save];
                    Dictionary<Print_BadgeLocInfo, Rectangle> ImgLocationSizeDict = new Dictionary<Print_BadgeLocInfo, Rectangle>();
                    // locsizeimgs holds only the item at index i_save, so this loop runs once per
                    // save path.
                    foreach (var item_imgfile in locsizeimgs)
                    {
                        //准备图片数据结构
                        ImgLocationSizeDict[item_imgfile] = new Rectangle(item_imgfile.curr_x, item_imgfile.curr_y, item_imgfile.curr_w, item_imgfile.curr_h);

                        //获取打印位置信息
                        Rectangle rect = new Rectangle(item_imgfile.init_x, item_imgfile.init_y, item_imgfile.init_w, item_imgfile.init_h);

                        // rect, built from the init_* values, is the region cut from the template;
                        // the curr_* values only go into ImgLocationSizeDict.
                        string curr_file = item_imgfile.file;

                        if (string.IsNullOrWhiteSpace(curr_file) || !File.Exists(curr_file))
                        {
                            LogerUv.info($"[MakePrintFile-auto] 跳过无效的用户图片: {curr_file}");
                            continue;
                        }
                        // A loaded image that is not a Bitmap leaves null here, and the Size read
                        // below then throws, ending the whole call with false.
                        Bitmap img_file_user = ImgHelperExtUv.ToImgFromFile(curr_file) as Bitmap;
                        Size user_img_size = img_file_user.Size;


                        //说明：任意大小的图片，均可以保证铺满 指定大小的区域

                        //说明，按铺满矩形区域
                        {
                            // Scaling rect by 10000 keeps its aspect ratio while making it far
                            // larger than ordinary image sizes; a 300x200 hole becomes
                            // 3,000,000x2,000,000 (still 3:2). The rectangle GetScaledRectangle
                            // returns is used as the crop, and Bitmap.Clone throws unless that
                            // crop lies inside the user image.
                            Rectangle newRect = new Rectangle(0, 0, rect.Width * 10000, rect.Height * 10000);
                            Rectangle newRect2 = ImgHelperB.GetScaledRectangle(new Rectangle(0, 0, user_img_size.Width, user_img_size.Height), newRect);
                            //抠图片
                            Bitmap img = img_file_user.Clone(newRect2, PixelFormat.Format32bppArgb);

                            //复制模板
                            Bitmap img_templt_new = img_templt.Clone(rect, PixelFormat.Format32bppArgb);

                            //缩放模板
                            Bitmap img_templt_new2 = ImgHelperB.ResizeImg(img_templt_new, img.Width, System.Drawing.Drawing2D.InterpolationMode.Default);

                            //复制模板图
                            LockBitmap img_templt_new2_lock = new LockBitmap(img_templt_new2);
                            // The pixel loop runs over the resized template's width and height and
                            // reads the same coordinates from the user crop, so the crop must be
                            // at least as large as the template after it is resized to the crop's
                            // width.
                            img_templt_new2_lock.LockBits(ImageLockMode.ReadWrite);

                            //复制用户图
                            LockBitmap img_new_lock = new LockBitmap(img);
                            img_new_lock.LockBits(ImageLockMode.ReadWrite);

                            //合成
                            for (int y = 0; y < img_templt_new2_lock.Height; ++y)
                            {
                                for (int x = 0; x < img_templt_new2_lock.Width; ++x)
                                {

                                    Byte cA = img_templt_new2_lock.GetPixel(x, y).A;//透明度
                                    Color cPixel = img_new_lock.GetPixel(x, y);

                                    // Each output pixel keeps the user crop's RGB and takes its
                                    // alpha from the template. A template alpha of 0 makes the
                                    // pixel fully transparent, 255 leaves it opaque and 128 gives
                                    // half coverage, so the template's shape masks the user
                                    // picture.
                                    Color mypixelcolor3 = Color.FromArgb(cA, cPixel.R, cPixel.G, cPixel.B);
                                    img_new_lock.SetPixel(x, y, mypixelcolor3);
                                }
                            }

                            // Both locks are released before img is saved.
                            img_new_lock.UnlockBits();
                            img_templt_new2_lock.UnlockBits();

                            //保存
                            img.Save(img_save);
                            LogerUv.info($"[MakePrintFile-auto] 图片保存成功: {img_save}");

                            // The template crop, its resized copy, the composed image and the
                            // loaded user image are disposed for each hole; the full template
                            // stays open until the loop ends.
                            img_templt_new.Dispose();
                            img.Dispose();
                            img_templt_new2.Dispose();
                            img_file_user.Dispose();

                        }

                    }
                }


                // Disposed only after every hole has been cut from it.
                img_templt.Dispose();

                return true;
            }
            catch (Exception ex)
            {
                // Any exception in loading, cropping, composing or saving ends here; the message
                // goes to both the log and msg.
                LogerUv.error($"[MakePrintFile-auto] 合成打印图发生异常: {ex.Message}");
                msg = "合成打印图发生了异常：" + ex.Message;
            }

            return false;
        }


        /// <summary>
        /// Uploads a finished print image and sends it as one job for the given hole. It returns
        /// null when a check fails (invalid image, no printer connection, no enabled hole, missing
        /// template, failed upload) or when an exception escapes. Otherwise it returns the
        /// PrintInfo, with SendCommandOk telling whether PrintHelper_Auto reported success. Each
        /// failure reason is also passed to msgCallback, translated through UiTransExt.
        /// </summary>
        public static async Task<PrintInfo> SendPrintFileToDeviceAsync(string imgfilerst, Print_BadgeLocInfo locinfo, Action<string> msgCallback)
        {
            LogerUv.info($"[SendPrintFileToDeviceAsync-auto] 开始发送打印任务 - 图片文件: {imgfilerst}, 孔位信息: curr({locinfo.curr_x}, {locinfo.curr_y}, {locinfo.curr_w}, {locinfo.curr_h})");

            try
            {
                // The file is checked before the connection, so an invalid image is reported even
                // when the printer is offline.
                ImgErrorType filecheckrst = ImgHelperB.IsFileValidImg(imgfilerst);
                if (filecheckrst != ImgErrorType.Valid)
                {
                    LogerUv.info($"[SendPrintFileToDeviceAsync-auto] 图片文件无效: {filecheckrst.GetEnumDescriptionUv()}");
                    msgCallback?.Invoke(UiTransExt.trans_fmt("打印图无效：{0}", filecheckrst.GetEnumDescriptionUv()));
                    return null;
                }

                // 自动模板 客户端连接问题和空位
                {
                    //增加检查功能
                    var settingsManager = AppSettingsManager.Instance;
                    var mainWindowSettings = settingsManager.GetMainWindowSettings();


                    var manager2 = PrinterClientManager.Instance;
                    if (!manager2.IsConnected)
                    {
                        LogerUv.info($"[SendPrintFileToDeviceAsync-auto] 打印机未连接");
                        msgCallback?.Invoke(UiTransExt.trans_fmt("未连接到打印机服务：{0}:{1}", manager2.ServerIp, manager2.ServerPort));
                        return null;
                    }

                    // A null settings object also fails this check, so the later property reads
                    // only run when settings are present. A configuration with holes but none
                    // enabled stops here too.
                    bool locvalid = mainWindowSettings != null && mainWindowSettings.BadgeLocations != null && mainWindowSettings.BadgeLocations.Any(a => a.IsEnabled);
                    if (!locvalid)
                    {
                        LogerUv.info($"[SendPrintFileToDeviceAsync-auto] 未发现启用的孔位");
                        msgCallback?.Invoke(UiTransExt.trans("未发现启用中的孔位。请最少启用一个孔！"));
                        return null;
                    }

                    if (string.IsNullOrWhiteSpace(mainWindowSettings.TemplateImagePath) || !System.IO.File.Exists(mainWindowSettings.TemplateImagePath))
                    {
                        LogerUv.info($"[SendPrintFileToDeviceAsync-auto] 模版图无效: {mainWindowSettings.TemplateImagePath}");
                        msgCallback?.Invoke(UiTransExt.trans_fmt("模版图无效：{0}", mainWindowSettings.TemplateImagePath));
                        return null;
                    }


                    msgCallback?.Invoke($"\r\n*********************");
                    msgCallback?.Invoke("\r\n" + UiTransExt.trans("开始打印任务...") + "\r\n");

                    // 上传文件
                    LogerUv.info($"[SendPrintFileToDeviceAsync-auto] 开始上传文件到七牛云: {imgfilerst}");
                    string apimsg = "";
                    // The returned URL, not the local path, becomes ImgFile in the job; an empty
                    // URL means failure, and apimsg carries the reason.
                    string imgfilerst_url = FileUploadBadge.QiniuUpload(imgfilerst, out apimsg);
                    if (string.IsNullOrWhiteSpace(imgfilerst_url))
                    {
                        LogerUv.info($"[SendPrintFileToDeviceAsync-auto] 文件上传失败: {apimsg}");
                        msgCallback?.Invoke(UiTransExt.trans_fmt("文件上传失败！{0}", apimsg));
                        return null;
                    }

                    LogerUv.info($"[SendPrintFileToDeviceAsync-auto] 文件上传成功，URL: {imgfilerst_url}");
                    msgCallback?.Invoke("\r\n" + UiTransExt.trans_fmt("文件上传成功：{0}", imgfilerst_url) + "\r\n");


                    string file_templt =mainWindowSettings.TemplateImagePath;

                    // Only the template's pixel width is needed, so the image is disposed right
                    // after its size is read.
                    var tmpltimg = ImgHelperExtUv.ToImgFromFile(file_templt);
                    var tmpltimgsize = tmpltimg.Size;
                    tmpltimg.Dispose();
                    // scltmp is the MM_Wd value per template pixel, parsed with the current
                    // culture. For example, "200" over a 2000-px-wide template gives 0.1, so
                    // curr_x 350 becomes MM_Left "35.0". A non-numeric MM_Wd throws, and the outer
                    // catch then returns null.
                    var scltmp = double.Parse(mainWindowSettings.MM_Wd)/tmpltimgsize.Width;

                    // 创建打印信息
                    var loc_first = locinfo;
                    string loc_mm_x = (scltmp * loc_first.curr_x).ToString("0.0");
                    string loc_mm_y = (scltmp * loc_first.curr_y).ToString("0.0");
                    string loc_mm_w = (scltmp * loc_first.curr_w).ToString("0.0");
                    string loc_mm_h = (scltmp * loc_first.curr_h).ToString("0.0");

                    // The hole's curr_hd value is sent as the channel, which lets each saved image
                    // go to its own hole.
                    string loc_channel = loc_first.curr_hd;

                    // The id is taken straight from the clock, to the second, rather than from
                    // GetNewOrderId, so two calls within the same second get the same OrderId.
                    string orderId = DateTime.Now.ToString("TyyyyMMddHHmmss");
                    PrintInfo pinfo = new PrintInfo()
                    {
                        OrderId = orderId,
                        OrderName = "测试银币",

                        ImgFile = imgfilerst_url,
                        TemplateFile = mainWindowSettings.TemplateImagePath,

                        IP = "",
                        Port = "",
                        PrintWhite = mainWindowSettings.PrintWhite,
                        ChannelType = mainWindowSettings.ChannelType,

                        //支持多保存文件模式
                        Channel = loc_channel,

                        MM_Left = loc_mm_x,
                        MM_Top = loc_mm_y,
                        MM_Wd = loc_mm_w,
                        MM_Ht = loc_mm_h,
                    };

                    LogerUv.info($"[SendPrintFileToDeviceAsync-auto] PrintInfo创建完成 - OrderId: {pinfo.OrderId}, ImgFile: {pinfo.ImgFile}, Channel: {pinfo.Channel}, PrintWhite: {pinfo.PrintWhite}");

                    PrintHelper_Auto.PrintResultInfo resultinfo = null;
                    // print runs on a thread-pool thread. Its exceptions are caught and reported
                    // inside the lambda and leave resultinfo null, which the check below turns
                    // into SendCommandOk false rather than a null return.
                    await Task.Run(async () =>
                    {
                        try
                        {
                            PrintHelper_Auto printHelper = new PrintHelper_Auto();
                            // Each progress message from the helper is prefixed with the clock
                            // time to the millisecond and ended with CRLF before it reaches
                            // msgCallback.
                            resultinfo = await printHelper.print(pinfo, msg => msgCallback?.Invoke($"{DateTime.Now.ToString("HH:mm:ss.fff")} {msg}\r\n"));
                        }
                        catch (Exception ex)
                        {
                            LogerUv.error($"[SendPrintFileToDeviceAsync-auto] 打印任务执行异常: {ex.Message}");
                            msgCallback?.Invoke("\r\n" + UiTransExt.trans_fmt("=== 打印任务异常: {0} ===", ex.Message) + "\r\n");
                        }
                    });



                    if (resultinfo == null || !resultinfo.ok)
                    {
                        LogerUv.info($"[SendPrintFileToDeviceAsync-auto] 打印任务失败 - resultinfo: {(resultinfo == null ? "null" : $"ok={resultinfo.ok}")}");
                        pinfo.SendCommandOk = false;
                        return pinfo;
                    }

                    LogerUv.info($"[SendPrintFileToDeviceAsync-auto] 打印任务成功完成");
                    pinfo.SendCommandOk = true;

                    return pinfo;
                }
            }
            catch (Exception ex)
            {
                LogerUv.error($"[SendPrintFileToDeviceAsync-auto] 方法执行异常: {ex.Message}");
                msgCallback?.Invoke("\r\n" + UiTransExt.trans_fmt("=== 按钮点击异常: {0} ===", ex.Message) + "\r\n");
            }

            return null;
        }        

        /// <summary>
        /// Returns "T" followed by the local time to the second; the T is not a date format
        /// specifier and is copied literally. If that equals the id returned last time, the thread
        /// sleeps one second and reads the clock again, so ids from sequential calls differ, at the
        /// cost of blocking the caller for that second.
        /// </summary>
        public static string GetNewOrderId()
        {
            //保证不重复生成订单号
            string orderId = DateTime.Now.ToString("TyyyyMMddHHmmss");// 使用时间作为订单号: T20250908113010
            if (orderId != orderid_last)
            {
                orderid_last = orderId;
                LogerUv.info($"[GetNewOrderId] 生成新订单ID: {orderId}");
            }
            else
            {
                if (orderId == orderid_last)
                {
                    LogerUv.info($"[GetNewOrderId] 订单ID重复，等待1秒后重新生成");
                    System.Threading.Thread.Sleep(1000);
                }

                orderId = DateTime.Now.ToString("TyyyyMMddHHmmss");// 使用时间作为订单号: T20250908113010
                orderid_last = orderId;
                LogerUv.info($"[GetNewOrderId] 重新生成订单ID: {orderId}");
            }

            return orderId;
        }

        //合成打印图空位&发送打印图(直接通过图片url)
        public static async Task<PrintInfo> SendPrintFileToDeviceAsync_ByUrl(string imgfilerst_url, string holeid, Action<string> msgCallback,string newOrderId = "")
        {
            // Sends a job for an image that is already at imgfilerst_url, so unlike
            // SendPrintFileToDeviceAsync there is no local file check and no upload. The hole
            // comes from settings rather than from a passed-in location. The null and
            // SendCommandOk results mean the same as in that method.
            LogerUv.info($"[SendPrintFileToDeviceAsync_ByUrl-auto] 开始发送打印任务(通过URL) - 图片URL: {imgfilerst_url}, 订单ID: {newOrderId}");

            try
            {
                // Only blankness is checked; the URL's form is not checked here.
                if (string.IsNullOrWhiteSpace(imgfilerst_url))
                {
                    LogerUv.info($"[SendPrintFileToDeviceAsync_ByUrl-auto] 图片URL无效");
                    msgCallback?.Invoke(UiTransExt.trans("文件url路径无效!"));
                    return null;
                }

                // 自动模板 客户端连接问题和空位
                {
                    //增加检查功能
                    var settingsManager = AppSettingsManager.Instance;
                    var mainWindowSettings = settingsManager.GetMainWindowSettings();


                    var manager2 = PrinterClientManager.Instance;
                    if (!manager2.IsConnected)
                    {
                        LogerUv.info($"[SendPrintFileToDeviceAsync_ByUrl-auto] 打印机未连接");
                        msgCallback?.Invoke(UiTransExt.trans_fmt("未连接到打印机服务：{0}:{1}", manager2.ServerIp, manager2.ServerPort));
                        return null;
                    }

                    bool locvalid = mainWindowSettings != null && mainWindowSettings.BadgeLocations != null && mainWindowSettings.BadgeLocations.Any(a => a.IsEnabled);
                    if (!locvalid)
                    {
                        LogerUv.info($"[SendPrintFileToDeviceAsync_ByUrl-auto] 未发现启用的孔位");
                        msgCallback?.Invoke(UiTransExt.trans("未发现启用中的孔位。请最少启用一个孔！"));
                        return null;
                    }

                    //确保当前 访问的模版是有效的
                    if (string.IsNullOrWhiteSpace(mainWindowSettings.TemplateImagePath) || !System.IO.File.Exists(mainWindowSettings.TemplateImagePath))
                    {
                        LogerUv.info($"[SendPrintFileToDeviceAsync_ByUrl-auto] 模版图无效: {mainWindowSettings.TemplateImagePath}");
                        msgCallback?.Invoke(UiTransExt.trans_fmt("模版图无效：{0}", mainWindowSettings.TemplateImagePath));
                        return null;
                    }


                    msgCallback?.Invoke($"\r\n*********************");
                    msgCallback?.Invoke("\r\n" + UiTransExt.trans("开始打印任务...") + "\r\n");

                    // 使用传入的订单ID或生成新的订单ID
                    if (string.IsNullOrWhiteSpace(newOrderId))
                    {
                        LogerUv.info($"[SendPrintFileToDeviceAsync_ByUrl-auto] 订单ID为空，生成新订单ID");
                        // A blank newOrderId is replaced through GetNewOrderId, which may block
                        // for a second; an id the caller supplies is used as is.
                        newOrderId = GetNewOrderId();
                    }
                    LogerUv.info($"[SendPrintFileToDeviceAsync_ByUrl-auto] 使用订单ID: {newOrderId}");

                    // 创建打印信息
                    string file_templt = mainWindowSettings.TemplateImagePath;

                    var tmpltimg = ImgHelperExtUv.ToImgFromFile(file_templt);
                    var tmpltimgsize = tmpltimg.Size;
                    tmpltimg.Dispose();
                    var scltmp = double.Parse(mainWindowSettings.MM_Wd) / tmpltimgsize.Width;

                    // By default the first enabled hole is used, and the earlier check ensures one
                    // exists. A non-blank holeid instead selects the first hole with that id,
                    // enabled or not; if none matches, First throws and the outer catch returns
                    // null.
                    var loc_first = mainWindowSettings.BadgeLocations.First(a => a.IsEnabled);
                    if(!string.IsNullOrWhiteSpace(holeid)) loc_first = mainWindowSettings.BadgeLocations.First(a => a.id == holeid);
                    // The settings' Current* rectangle is scaled to millimetres the same way as
                    // curr_* in SendPrintFileToDeviceAsync.
                    string loc_mm_x = (scltmp * loc_first.CurrentX).ToString("0.0");
                    string loc_mm_y = (scltmp * loc_first.CurrentY).ToString("0.0");
                    string loc_mm_w = (scltmp * loc_first.CurrentWidth).ToString("0.0");
                    string loc_mm_h = (scltmp * loc_first.CurrentHeight).ToString("0.0");

                    string loc_channel = loc_first.CurrentHD;

                    PrintInfo pinfo = new PrintInfo()
                    {
                        OrderId = newOrderId,
                        OrderName = "测试银币",

                        ImgFile = imgfilerst_url,
                        TemplateFile = mainWindowSettings.TemplateImagePath,

                        IP = "",
                        Port = "",
                        PrintWhite = mainWindowSettings.PrintWhite,
                        ChannelType = mainWindowSettings.ChannelType,

                        //支持多保存文件模式
                        Channel = loc_channel,

                        MM_Left = loc_mm_x,
                        MM_Top = loc_mm_y,
                        MM_Wd = loc_mm_w,
                        MM_Ht = loc_mm_h,
                    };

                    LogerUv.info($"[SendPrintFileToDeviceAsync_ByUrl-auto] PrintInfo创建完成 - OrderId: {pinfo.OrderId}, ImgFile: {pinfo.ImgFile}, Channel: {pinfo.Channel}, PrintWhite: {pinfo.PrintWhite}");

                    PrintHelper_Auto.PrintResultInfo resultinfo = null;
                    await Task.Run(async () =>
                    {
                        try
                        {
                            PrintHelper_Auto printHelper = new PrintHelper_Auto();
                            LogerUv.info($"[SendPrintFileToDeviceAsync_ByUrl-auto] 调用PrintHelper.print方法");
                            resultinfo = await printHelper.print(pinfo, msg => msgCallback?.Invoke($"{DateTime.Now.ToString("HH:mm:ss.fff")} {msg}\r\n"));

                            // resultinfo?.ok ?? false counts a null result as failure in this log
                            // line.
                            LogerUv.info($"[SendPrintFileToDeviceAsync_ByUrl-auto] 打印任务执行完成 - 结果: {(resultinfo?.ok ?? false ? "成功" : "失败")}");
                        }
                        catch (Exception ex)
                        {
                            LogerUv.error($"[SendPrintFileToDeviceAsync_ByUrl-auto] 打印任务执行异常: {ex.Message}");
                            msgCallback?.Invoke("\r\n" + UiTransExt.trans_fmt("=== 打印任务异常: {0} ===", ex.Message) + "\r\n");
                        }
                    });

                    if (resultinfo == null || !resultinfo.ok)
                    {
                        LogerUv.info($"[SendPrintFileToDeviceAsync_ByUrl-auto] 打印任务失败 - resultinfo: {(resultinfo == null ? "null" : $"ok={resultinfo.ok}")}");
                        pinfo.SendCommandOk = false;
                        return pinfo;
                    }

                    LogerUv.info($"[SendPrintFileToDeviceAsync_ByUrl-auto] 打印任务成功完成");
                    pinfo.SendCommandOk = true;

                    return pinfo;
                }
            }
            catch (Exception ex)
            {
                LogerUv.error($"[SendPrintFileToDeviceAsync_ByUrl-auto] 方法执行异常: {ex.Message}");
                msgCallback?.Invoke("\r\n" + UiTransExt.trans_fmt("=== 按钮点击异常: {0} ===", ex.Message) + "\r\n");
            }

            return null;
        }



        //合成打印文件 user是用户图片，locinfo是要打印到的位置，file_prt_save是保存的文件名，msg是输出的消息
        public static bool MakePrintFile_FromSavedConfig(string file_user, BadgeLocationSettings locinfo, string file_prt_save, out string msg)
        {
            // Composes one print image for a single saved hole by delegating to MakePrintFile and
            // returns that method's result and message.
            LogerUv.info($"[MakePrintFile_FromSavedConfig-auto] 开始从保存配置合成打印文件 - 用户图片: {file_user}, 保存路径: {file_prt_save}, 孔位: ({locinfo.CurrentX}, {locinfo.CurrentY}, {locinfo.CurrentWidth}, {locinfo.CurrentHeight})");

            msg = string.Empty;

            // 获取设置
            var settingsManager = AppSettingsManager.Instance;
            var mainWindowSettings = settingsManager.GetMainWindowSettings();

            LogerUv.info($"[MakePrintFile_FromSavedConfig-auto] 获取配置 - 模版图: {mainWindowSettings?.TemplateImagePath}");

            // 获取模板图
            string img_templt = mainWindowSettings.TemplateImagePath;
            // A path without ":" has no drive part and is treated as relative to the application's
            // base directory; for example, tmpl\a.png becomes BaseDirectory\tmpl\a.png.
            if (!img_templt.Contains(":")) img_templt = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, img_templt);

            // 检查模板图是否存在
            ImgErrorType checktempltresult = ImgHelperB.IsFileValidImg(img_templt);
            // The template is checked here, before the delegation, so that a bad template gives a
            // specific reason in msg.
            if (checktempltresult != ImgErrorType.Valid)
            {
                LogerUv.info($"[MakePrintFile_FromSavedConfig-auto] 模版图无效: {checktempltresult.GetEnumDescriptionUv()}");
                msg = $"模版图无效：{checktempltresult.GetEnumDescriptionUv()}";
                return false;
            }

            // 调用原始MakePrintFile方法
            return MakePrintFile(img_templt, new List<Print_BadgeLocInfo>()
            {
                new Print_BadgeLocInfo()
                {
                    // init_* and curr_* both take the hole's current rectangle, so the region cut
                    // from the template is exactly where the hole sits now. The dictionary output
                    // of MakePrintFile is discarded.
                    curr_enable = locinfo.IsEnabled,
                    curr_h = locinfo.CurrentHeight,
                    curr_hd = locinfo.CurrentHD,
                    curr_w = locinfo.CurrentWidth,
                    curr_y = locinfo.CurrentY,
                    curr_x = locinfo.CurrentX,
                    file = file_user,     //这里是目标图片
                    init_h = locinfo.CurrentHeight,
                    init_w = locinfo.CurrentWidth,
                    init_x = locinfo.CurrentX,
                    init_y = locinfo.CurrentY,
                    holeid = locinfo.id,
                }
            }, new List<string>()      //这里是要保存到哪里去
            {
                file_prt_save
            }, out msg, out _);
        }

    }
}
