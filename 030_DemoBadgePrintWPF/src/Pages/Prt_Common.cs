/*
 * Composes a print sheet from user photos and sends a finished sheet to a printer service.
 * MakePrintFile_FromSavedConfig reads the template path and slot rectangles from
 * AppSettingsManager and keeps only the enabled slots. It pairs those slots with image files by
 * position and hands them to MakePrintFile, which crops each photo, gives it the template's alpha
 * at that slot and draws it onto a transparent canvas before saving. SendPrintFileToDeviceAsync
 * checks the saved image, requires PrinterClientManager to be connected, uploads the file and runs
 * PrintHelper.print on the returned URL; the _ByUrl variant skips the check and the upload.
 * Failures come back through the out message or the callback rather than as exceptions.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace Demo.BadgePrint.WPF.Pages
{
    /// <summary>
    /// Has no fields; the settings-based methods read AppSettingsManager.Instance again on every
    /// call, so a change to the saved settings applies to the next composition.
    /// </summary>
    public class Prt_Common
    {
        /// <summary>
        /// 把多张图片制作为打印张
        /// </summary>
        /// <param name="img_tmplt">背景模版图，也是最终拼接后的打印张大小，支持png、bmp格式</param>
        /// <param name="locsizeimgs">每张图片的位置、尺寸、路径</param>
        /// <param name="msg">异常信息</param>
        /// <returns></returns>
        public static bool MakePrintFile(string img_tmplt, 
           List<Print_BadgeLocInfo> locsizeimgs, 
           string img_save,
            out string msg)
        {
            // Only the catch below fills msg, so a true return always comes with an empty message.
            msg = string.Empty;
            try
            {
                //创建2寸空白画布
                var bitmap_target = new Bitmap(1850, 1400);
                // Every slot is drawn onto this 1850 x 1400 canvas, which is cleared to
                // transparent; the template itself is never drawn here, so areas outside the slots
                // stay transparent in the saved file.
                Graphics graphics_holder = Graphics.FromImage(bitmap_target);
                graphics_holder.Clear(Color.Transparent);
                //用户图
                foreach (var x in locsizeimgs)
                {
                    // rt is the slot in template pixels (init_*) and is used to cut the matching
                    // piece of the template; the curr_* values decide where the masked photo lands
                    // on the canvas, so the two rectangles can differ.
                    Rectangle rt = new Rectangle(x.init_x, x.init_y, x.init_w, x.init_h);
                    var file_user = x.file;
                    // A slot with no file or a missing file is left empty rather than failing the
                    // whole sheet; an empty list therefore saves a fully transparent sheet.
                    if (string.IsNullOrWhiteSpace(file_user) || !File.Exists(file_user)) continue;//图片未指定，则跳过
                    Bitmap img_src_ori = Image.FromFile(file_user) as Bitmap;
                    var imgori_size = img_src_ori.Size;
                    // The second rectangle is the slot size multiplied by 10000, which keeps the
                    // slot's width-to-height ratio; GetScaledRectangle gets that and the photo's
                    // full bounds, and Clone cuts the returned area out as 32-bit ARGB so its
                    // alpha can be rewritten below.
                    var rt_src = ImgHelperB.GetScaledRectangle(new Rectangle(0, 0, imgori_size.Width, imgori_size.Height),
                        new Rectangle(0, 0, rt.Width * 10000, rt.Height * 10000));
                    Bitmap img_src = img_src_ori.Clone(rt_src, System.Drawing.Imaging.PixelFormat.Format32bppArgb);//截取
         
                    // The template is loaded from disk again for every slot and disposed at the
                    // end of the same iteration.
                    Bitmap bitmap_tmplt = Image.FromFile(img_tmplt) as Bitmap;
                    Bitmap img_tmplt_orin1 = bitmap_tmplt.Clone(rt, System.Drawing.Imaging.PixelFormat.Format32bppArgb);//截取出模板图的底图
                    // The template piece is resized to the cropped photo's width; the loop below
                    // walks the resized piece's width and height and reads img_src at the same
                    // coordinates, so the piece must not end up larger than img_src in either
                    // direction.
                    Bitmap img_tmplt_orin = ImgHelperB.ResizeImg(img_tmplt_orin1, img_src.Width, InterpolationMode.Default);//按另一个图的尺寸，调整模板图
                    LockBitmap lkmsk = new LockBitmap(img_tmplt_orin);
                    lkmsk.LockBits(ImageLockMode.ReadWrite);
                    LockBitmap lksrc = new LockBitmap(img_src);
                    lksrc.LockBits(ImageLockMode.ReadWrite);
                    // Each photo pixel keeps its RGB but takes the alpha of the template pixel at
                    // the same spot: template alpha 255 shows the photo fully, 0 cuts it away, and
                    // 128 leaves it half transparent. The template's shape thus becomes a mask for
                    // the photo.
                    for (int y = 0; y < lkmsk.Height; y++)
                    {
                        for (int i = 0; i < lkmsk.Width; i++)
                        {
                            //等比于图像
                            var aaa = lkmsk.GetPixel(i, y).A;
                            var bbb = lksrc.GetPixel(i, y);
                            lksrc.SetPixel(i, y, Color.FromArgb(aaa, bbb.R, bbb.G, bbb.B));
                        }
                    }
                    lksrc.UnlockBits();
                    lkmsk.UnlockBits();
                    //下面是定位人物图和空白图的贴合
                    graphics_holder.DrawImage(img_src, new Rectangle(x.curr_x, x.curr_y, x.curr_w, x.curr_h),
                      new Rectangle(0, 0, img_src.Width, img_src.Height), GraphicsUnit.Pixel);                                          
                    // The slot's bitmaps are disposed after drawing, which releases the files
                    // opened by Image.FromFile before the next slot loads the template again.
                    bitmap_tmplt.Dispose();
                    img_tmplt_orin1.Dispose();
                    img_src.Dispose();
                    img_tmplt_orin.Dispose();
                    img_src_ori.Dispose();
                }
                // Scales the canvas from 1850 x 1400 to 2185 x 1654, about 1.181 times in both
                // directions, so the aspect ratio is kept; this resize uses High interpolation
                // while the per-slot template resize uses Default.
                var img_target1 = ImgHelperB.ResizeImg(bitmap_target, 2185, 1654, 
                    InterpolationMode.High);
                // UC_PrtFast_SelectImg passes a new cache path ending in .png.
                img_target1.Save(img_save);
                img_target1.Dispose();
                graphics_holder.Dispose();
                bitmap_target.Dispose();
                return true;
            }
            catch (Exception ex)
            {
                // Any failure, such as an unreadable template or a slot rectangle that Clone
                // cannot cut from it, ends here with false, the exception text in msg and a log
                // entry.
                msg = "合成打印图发生了异常：" + ex.Message;
                LogerUv.error(ex);
                return false;
            }
        }

        //打印图片-传文件
        public static async Task<PrintInfo> SendPrintFileToDeviceAsync(string imgfilerst, Action<string> msgCallback)
        {
            // Return contract: null when the file check, connection check or upload fails or an
            // exception escapes; otherwise the PrintInfo that was sent, with SendCommandOk telling
            // whether print reported ok.
            PrintInfo pinfo;
            try
            {
                // The local image is checked first so that no upload is tried for a missing or
                // unreadable file; the enum's description is passed to the callback.
                ImgErrorType filecheckrst = ImgHelperB.IsFileValidImg(imgfilerst);
                if (filecheckrst != ImgErrorType.Valid)
                {
                    msgCallback?.Invoke("打印图无效：" + StaticHelper1.GetEnumDescriptionUv(filecheckrst));
                    return null;
                }
                //判断设备是否启动
                var settingsManager = AppSettingsManager.Instance;
                var mainWindowSettings = settingsManager.GetMainWindowSettings();
                var manager = PrinterClientManager.Instance;
                // Connection state comes from the shared PrinterClientManager singleton, the same
                // object whose OnTaskStatusChanged event the pages use to learn that a job was
                // created.
                if (!manager.IsConnected)
                {
                    msgCallback?.Invoke("未连接到打印机服务：" + manager.ServerIp + ":" + manager.ServerPort);
                    return null;
                }
                msgCallback?.Invoke("\r\n*********************");
                msgCallback?.Invoke("\r\n开始打印任务...\r\n");

                string apimsg = "";
                // The printer is given a URL, not the local file, so the image is uploaded first;
                // an empty URL counts as failure and apimsg carries the reason.
                var imgfilerst_url = FileUploadBadge.QiniuUpload(imgfilerst, out apimsg);
                if (string.IsNullOrWhiteSpace(imgfilerst_url))
                {
                    msgCallback?.Invoke("文件上传失败！" + apimsg);
                    return null;
                }
                msgCallback?.Invoke("\r\n文件上传成功：" + imgfilerst_url + "\r\n");

                // OrderId is a literal T followed by year through seconds, the same format as
                // GetNewOrderId, and the pages match it against order_id in status events. IP and
                // Port stay empty, and the other print options come from the saved main window
                // settings.
                pinfo = new PrintInfo
                {
                    OrderId = DateTime.Now.ToString("TyyyyMMddHHmmss"),
                    OrderName = "测试银币",
                    ImgFile = imgfilerst_url,
                    IP = "",
                    Port = "",
                    PrintWhite = mainWindowSettings.PrintWhite,
                    ChannelType = mainWindowSettings.ChannelType,
                    Channel = mainWindowSettings.Channel
                };
                PrintHelper.PrintResultInfo resultinfo = null;
                // print runs on a pool thread, and its progress lines reach msgCallback with a
                // millisecond timestamp, so the callback can be invoked off the UI thread and must
                // marshal by itself, as the pages' LogToUI does.
                await Task.Run(async () =>
                  {
                      try
                      {
                          var printHelper = new PrintHelper();
                          resultinfo = await printHelper.print(pinfo, (msg) =>
                          {
                              msgCallback?.Invoke(DateTime.Now.ToString("HH:mm:ss.fff") + " " + msg + "\r\n");
                          });
                      }
                      catch (Exception ex)
                      {
                          // An exception inside print is reported and swallowed here; resultinfo
                          // then stays null, so the method returns pinfo with SendCommandOk false
                          // rather than null.
                          msgCallback?.Invoke($"\r\n=== 打印任务异常: {ex.Message} ===\r\n");
                      }
                  });
                if (resultinfo == null || !resultinfo.ok)
                {
                    pinfo.SendCommandOk = false;
                    return pinfo;
                }
                else
                {
                    pinfo.SendCommandOk = true;
                    return pinfo;
                }
            }
            catch (Exception ex)
            {
                // Only failures outside the print task reach this handler, and they make the
                // method return null.
                msgCallback?.Invoke($"\r\n=== 按钮点击异常: {ex.Message} ===\r\n");
            }
            return null;
        }

        public static string GetNewOrderId()
        {
            // The format has no unit finer than seconds, so two calls within the same second
            // return the same id.
            return DateTime.Now.ToString("TyyyyMMddHHmmss");
        }
        //打印图片-传地址url
        public static async Task<PrintInfo> SendPrintFileToDeviceAsync_ByUrl(string imgfilerst_url, 
            Action<string> msgCallback, string newOrderId="")
        {
            PrintInfo pinfo;
            try
            {
                // Unlike the file-based method, nothing is validated or uploaded; only an empty or
                // blank URL is rejected.
                if (string.IsNullOrWhiteSpace(imgfilerst_url))
                {
                    msgCallback?.Invoke("文件url路径无效!");
                    return null;
                }
                //判断设备是否启动
                var settingsManager = AppSettingsManager.Instance;
                var mainWindowSettings = settingsManager.GetMainWindowSettings();
                var manager = PrinterClientManager.Instance;
                if (!manager.IsConnected)
                {
                    msgCallback?.Invoke("未连接到打印机服务：" + manager.ServerIp + ":" + manager.ServerPort);
                    return null;
                }
                msgCallback?.Invoke("\r\n*********************");
                msgCallback?.Invoke("\r\n开始打印任务...\r\n");

                // A caller can supply the order id so it knows the id before sending; otherwise
                // one is made in the same format as the file-based path.
                if (string.IsNullOrWhiteSpace(newOrderId)) newOrderId = Prt_Common.GetNewOrderId();
                pinfo = new PrintInfo
                {
                    OrderId = newOrderId,
                    OrderName = "测试银币",
                    ImgFile = imgfilerst_url,
                    IP = "",
                    Port = "",
                    PrintWhite = mainWindowSettings.PrintWhite,
                    ChannelType = mainWindowSettings.ChannelType,
                    Channel = mainWindowSettings.Channel
                };
                PrintHelper.PrintResultInfo resultinfo = null;
                await Task.Run(async () =>
                {
                    try
                    {
                        var printHelper = new PrintHelper();
                        resultinfo = await printHelper.print(pinfo, (msg) =>
                        {
                            msgCallback?.Invoke(DateTime.Now.ToString("HH:mm:ss.fff") + " " + msg + "\r\n");
                        });
                    }
                    catch (Exception ex)
                    {
                        msgCallback?.Invoke($"\r\n=== 打印任务异常: {ex.Message} ===\r\n");
                    }
                });
                // Same result mapping as the file-based method: a print that throws or is not ok
                // gives SendCommandOk false, not null.
                if (resultinfo == null || !resultinfo.ok)
                {
                    pinfo.SendCommandOk = false;
                    return pinfo;
                }
                else
                {
                    pinfo.SendCommandOk = true;
                    return pinfo;
                }
            }
            catch (Exception ex)
            {
                msgCallback?.Invoke($"\r\n=== 按钮点击异常: {ex.Message} ===\r\n");
            }
            return null;
        }

        /// <summary>
        /// 按照已保存的孔位设置，合成一个打印图
        /// </summary>
        /// <param name="file_user"></param>
        /// <param name="file_prt_save"></param>
        /// <returns></returns>
        public static bool MakePrintFile_FromSavedConfig(string file_user, string file_prt_save, out string msg)
        {
            msg = string.Empty;
            var settingsManager = AppSettingsManager.Instance;
            MainWindowSettings settings = settingsManager.GetMainWindowSettings();

            string mdoule_file = settings.TemplateImagePath;
            // A stored path without a colon is taken as relative to the application folder; any
            // path containing a colon is used unchanged.
            if (!mdoule_file.Contains(":")) mdoule_file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, mdoule_file);
            // The template is validated here and again in the list overload.
            ImgErrorType rst2 = ImgHelperB.IsFileValidImg(mdoule_file);
            if (rst2 != ImgErrorType.Valid)
            {
                msg = "模版图无效：" + StaticHelper1.GetEnumDescriptionUv(rst2);
                return false;
            }
            List<string> fileusers = new List<string>();
            // The photo is repeated once per configured slot, enabled or not, so the list is never
            // shorter than the enabled slots picked later. With no slots configured the list is
            // empty and the overload reports that no slot is enabled.
            for (int i = 0; settings.BadgeLocations != null && i < settings.BadgeLocations.Length; i++)
            {
                fileusers.Add(file_user);//不区分左右右边的孔位
            }
            return MakePrintFile_FromSavedConfig(fileusers, file_prt_save, out msg);
        }

        public static bool MakePrintFile_FromSavedConfig(List<string> file_users, string file_prt_save, out string msg)
        {
            msg = string.Empty;
            var settingsManager = AppSettingsManager.Instance;
            MainWindowSettings settings = settingsManager.GetMainWindowSettings();

            string img_module = settings.TemplateImagePath;
            if (!img_module.Contains(":")) img_module = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, img_module);
            ImgErrorType rst2 = ImgHelperB.IsFileValidImg(img_module);
            if (rst2 != ImgErrorType.Valid)
            {
                msg = "模版图无效：" + StaticHelper1.GetEnumDescriptionUv(rst2);
                return false;
            }

            List<Print_BadgeLocInfo> positions = new List<Print_BadgeLocInfo>();
            if (settings.BadgeLocations != null && settings.BadgeLocations.Length > 0)
            {
                // Each saved location is copied with both its init and current rectangles; file is
                // filled in only after the disabled slots are dropped.
                positions = settings.BadgeLocations.Select(a => new Print_BadgeLocInfo
                {
                    curr_enable = a.IsEnabled,
                    init_x = a.InitX,
                    init_y = a.InitY,
                    init_w = a.InitWidth,
                    init_h = a.InitHeight,
                    curr_x = a.CurrentX,
                    curr_y = a.CurrentY,
                    curr_w = a.CurrentWidth,
                    curr_h = a.CurrentHeight,
                }).ToList();
            }
            // Disabled slots are removed before files are assigned, so the indexes below count
            // only enabled slots.
            positions = positions.Where(a => a.curr_enable).ToList();
            if (positions.Count == 0)
            {
                msg = "请启用最少一个孔位！请检查设置";
                return false;
            }
            // Files pair with enabled slots by position: with slots A, B, C where B is disabled
            // and file_users [p, q], A gets p and C gets q. Extra files are ignored, and slots
            // past the end of the list keep a null file, which MakePrintFile skips.
            for (int i = 0; i < positions.Count; i++)
            {
                if (i < file_users.Count) positions[i].file = file_users[i];
            }
            return MakePrintFile(img_module, positions, file_prt_save, out msg);
        }
    }
}
