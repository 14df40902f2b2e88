/*
 * Builds the printable composite image for the manual badge page and sends it to the printer
 * service. The MakePrintFile_FromSavedConfig overloads read the current main-window settings,
 * resolve and validate the template image, and turn the enabled badge locations into
 * Print_BadgeLocInfo entries with user files attached. They pass these entries to MakePrintFile,
 * which hands the actual merge to Prt_Common_Manual_7. The finished file then goes to the printer
 * in one of two ways: SendPrintFileToDeviceAsync validates and uploads a local file first, while
 * SendPrintFileToDeviceAsync_ByUrl takes an already uploaded URL. Both sending methods require
 * PrinterClientManager to report a connection and report progress as text through a callback.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Collections.Concurrent;

namespace Demo.BadgePrint.WPF.Pages
{
    public class Prt_Common_Manual
    {
        /// <summary>
        /// Size of the canvas the editor renders on. Badge coordinates stored in settings are in
        /// this space, and its ratio to the output canvas gives the default scale.
        /// </summary>
        private const int DesignCanvasW = 1850, DesignCanvasH = 1400; // 编辑器渲染的画布
        /// <summary>
        /// Size of the merged output image. The default scale is 2185 / 1850 ≈ 1.1811.
        /// </summary>
        private const int OutputCanvasW = 2185, OutputCanvasH = 1654; // 输出合并图的画布
        public static int OutImgQualityType = 0;
        /// <summary>
        /// Always returns ".tif", whatever the settings say.
        /// </summary>
        public static string GetMergeOutputExtension()
        {
            return ".tif";
        }
        /// <summary>
        /// 1. 制作好打印文件，返回 是否成功、信息、打印文件路径
        /// </summary>
        /// <param name="img_tmplt"></param>
        /// <param name="locsizeimgs"></param>
        /// <param name="img_save"></param>
        /// <param name="msg"></param>
        /// <param name="rstScale"></param>
        /// <returns></returns>
        public static bool MakePrintFile(string img_tmplt, List<Print_BadgeLocInfo> locsizeimgs, string img_save, out string msg,out double rstScale)
        {
            // Set before the try block so the out parameter is assigned even if the merge throws.
            // The inner call receives the same out variable, so whatever it assigns replaces this
            // preset value.
            rstScale = (double)OutputCanvasW / DesignCanvasW;

            LogerUv.info("将要合成手动模版，模版图为：" + img_tmplt);
            msg = String.Empty;
            bool p_rst = false;
            try
            {
                // These three values are fixed here and passed to the merge unchanged. No caller
                // of this method can change them.
                int printType = 1;
                int printImgDpi = 30;
                bool forceTrans = true;

                p_rst = Prt_Common_Manual_7.MakePrintFile(forceTrans, img_tmplt, locsizeimgs, img_save, out msg, out rstScale, printType, printImgDpi);
            }
            catch (System.Exception ex)
            {
                // Any exception from the merge is logged and swallowed, and the method returns
                // false. In that case msg holds whatever the inner call wrote before failing, or
                // stays empty.
                LogerUv.error(ex);
            }
            return p_rst;
        }


        //2. 发送打印文件到打印机，执行打印
        /// <summary>
        /// （推荐使用，通过异步方式提供打印机状态信息到界面）
        /// </summary>
        /// <param name="imgfilerst"></param>
        public static async Task<PrintInfo> SendPrintFileToDeviceAsync(string imgfilerst, Action<string> msgCallback)
        {
            // Returns null when any check fails before the print command is built, or when an
            // exception escapes. Once a PrintInfo exists, it is returned with SendCommandOk giving
            // the outcome.
            try
            {
                ImgErrorType filecheckrst = ImgHelperB.IsFileValidImg(imgfilerst);
                // The enum's default value means the file is a readable image. Any other value
                // names the problem and aborts the method before anything is uploaded.
                if (filecheckrst != default(ImgErrorType)) // 形参path错误||照片读不到或不存在
                {
                    msgCallback?.Invoke(UiTransExt.trans_fmt("打印图无效：{0}", filecheckrst.GetEnumDescriptionUv()));
                    return null;
                }

                // check: 1.settings
                var settingsManager = AppSettingsManager.Instance;
                // Settings are read before the connection check. Their PrintWhite, ChannelType and
                // Channel values are copied into the print command below.
                var mainWindowSettings = settingsManager.GetMainWindowSettings();

                // check: 2.printer connection
                var manager = PrinterClientManager.Instance;
                if (!manager.IsConnected)
                {
                    msgCallback?.Invoke(UiTransExt.trans_fmt("未连接到打印机服务：{0}:{1}", manager.ServerIp, manager.ServerPort));
                    return null;
                }
                msgCallback?.Invoke("\r\n*********************");
                msgCallback?.Invoke("\r\n" + UiTransExt.trans("开始打印任务...") + "\r\n");

                // upload file
                string apimsg = "";
                // An empty or whitespace URL counts as an upload failure, and apimsg carries the
                // reason shown to the user.
                string imgfilerst_url = FileUploadBadge.QiniuUpload(imgfilerst, out apimsg);
                if (string.IsNullOrWhiteSpace(imgfilerst_url))
                {
                    msgCallback?.Invoke(UiTransExt.trans_fmt("文件上传失败！{0}", apimsg));
                    return null;
                }
                msgCallback?.Invoke("\r\n" + UiTransExt.trans_fmt("文件上传成功：{0}", imgfilerst_url) + "\r\n");

                // print cmd
                PrintInfo pinfo = new PrintInfo
                {
                    OrderId = DateTime.Now.ToString("TyyyyMMddHHmmss"),
                    OrderName = "测试银币",
                    ImgFile = imgfilerst_url,
                    IP = "", // 弃用
                    Port = "", // 弃用
                    PrintWhite = mainWindowSettings.PrintWhite,
                    ChannelType = mainWindowSettings.ChannelType,
                    Channel = mainWindowSettings.Channel,
                };


                // Captured by the lambda below. It stays null if the print call throws, because
                // the inner catch swallows the exception.
                PrintHelper_Manual.PrintResultInfo resultinfo = null;

                // Task.Run with an async lambda returns the inner task, so this await waits until
                // printing finishes. Because the work runs on the thread pool, msgCallback may be
                // called off the caller's thread.
                await Task.Run(async () =>
                {
                    try
                    {
                        var printHelper = new PrintHelper_Manual();
                        // Each message from the print helper is prefixed with the time as
                        // HH:mm:ss.fff and followed by a line break.
                        resultinfo = await printHelper.print(pinfo, msg => {
                            msgCallback?.Invoke(DateTime.Now.ToString("HH:mm:ss.fff") + " " + msg + "\r\n");
                        });
                    }
                    catch (Exception ex)
                    {
                        LogerUv.error(ex);
                        msgCallback?.Invoke("\r\n" + UiTransExt.trans_fmt("=== 打印任务异常: {0} ===", ex.Message) + "\r\n");
                    }
                });

                // Both an exception (null result) and a failed result mark SendCommandOk false but
                // still return pinfo. A null return therefore means no command was attempted,
                // while false means it was attempted and failed.
                if (resultinfo == null || !resultinfo.ok)
                {
                    pinfo.SendCommandOk = false;
                    return pinfo;
                }

                pinfo.SendCommandOk = true;
                return pinfo;
            }
            catch (Exception ex)
            {
                // Catches failures outside the print task, such as settings, upload or message
                // formatting. These are logged and reported, and the method returns null.
                LogerUv.error(ex);
                msgCallback?.Invoke("\r\n" + UiTransExt.trans_fmt("=== 按钮点击异常: {0} ===", ex.Message) + "\r\n");
            }
            return null;
        }

        //2. 发送打印文件到打印机，执行打印（按已上传的url）
        #region 按已上传的url打印
        public static string GetNewOrderId()
        {
            // "T" is not a date specifier, so it is copied literally, giving "T" followed by 14
            // digits. The resolution is one second, so two calls within the same second return
            // equal ids.
            return DateTime.Now.ToString("TyyyyMMddHHmmss");
        }
        /// <summary>
        /// Follows the same flow as SendPrintFileToDeviceAsync, but there is no image check and no
        /// upload. The URL is only checked for being blank.
        /// </summary>
        public static async Task<PrintInfo>  SendPrintFileToDeviceAsync_ByUrl(string imgfilerst_url, Action<string> msgCallback,string newOrderId="")
        {
            try
            {
                if (string.IsNullOrWhiteSpace(imgfilerst_url))
                {
                    msgCallback?.Invoke(UiTransExt.trans("文件url路径无效!"));
                    return null;
                }

                // check: 1.settings
                var settingsManager = AppSettingsManager.Instance;
                var mainWindowSettings = settingsManager.GetMainWindowSettings();

                // check: 2.printer connection
                var manager = PrinterClientManager.Instance;
                if (!manager.IsConnected)
                {
                    msgCallback?.Invoke(UiTransExt.trans_fmt("未连接到打印机服务：{0}:{1}", manager.ServerIp, manager.ServerPort));
                    return null;
                }
                msgCallback?.Invoke("\r\n*********************");
                msgCallback?.Invoke("\r\n" + UiTransExt.trans("开始打印任务...") + "\r\n");


                // print cmd
                if (string.IsNullOrWhiteSpace(newOrderId)) newOrderId = GetNewOrderId();
                // When the caller passes no order id, one has already been generated on the line
                // above, so OrderId is never blank.
                PrintInfo pinfo = new PrintInfo
                {
                    OrderId = newOrderId,
                    OrderName = "测试银币",
                    ImgFile = imgfilerst_url,
                    IP = "", // 弃用
                    Port = "", // 弃用
                    PrintWhite = mainWindowSettings.PrintWhite,
                    ChannelType = mainWindowSettings.ChannelType,
                    Channel = mainWindowSettings.Channel,
                };


                PrintHelper_Manual.PrintResultInfo resultinfo = null;

                // Same await-until-printed pattern as above. Exceptions are logged and leave
                // resultinfo null.
                await Task.Run(async () =>
                {
                    try
                    {
                        var printHelper = new PrintHelper_Manual();
                        resultinfo = await printHelper.print(pinfo, msg => {
                            msgCallback?.Invoke(DateTime.Now.ToString("HH:mm:ss.fff") + " " + msg + "\r\n");
                        });
                    }
                    catch (Exception ex)
                    {
                        LogerUv.error(ex);
                        msgCallback?.Invoke("\r\n" + UiTransExt.trans_fmt("=== 打印任务异常: {0} ===", ex.Message) + "\r\n");
                    }
                });

                // Same result rule as the local-file variant: a failed or missing result still
                // returns pinfo, with SendCommandOk false.
                if (resultinfo == null || !resultinfo.ok)
                {
                    pinfo.SendCommandOk = false;
                    return pinfo;
                }

                pinfo.SendCommandOk = true;
                return pinfo;
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
                msgCallback?.Invoke("\r\n" + UiTransExt.trans_fmt("=== 按钮点击异常: {0} ===", ex.Message) + "\r\n");
            }
            return null;
        }
        #endregion




        /// <summary>
        /// （从设置 合成打印图片，此方法主要处理用户文件路径、启用的孔位信息。制作之前需要检查路径是否存在）
        /// </summary>
        /// <param name="file_user"></param>
        /// <param name="file_prt_save"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static bool MakePrintFile_FromSavedConfig(string file_user, string file_prt_save, out string msg)
        {
            // Validates the template here, then builds one file entry per configured location and
            // delegates to the list overload, which repeats the validation.
            msg = String.Empty;

            // check: 1.settings
            var settingsManager = AppSettingsManager.Instance;
            var mainWindowSettings = settingsManager.GetMainWindowSettings();

            // check: 3.template image path
            string tmplt_image_path = mainWindowSettings.TemplateImagePath;
            // A path without ':' is treated as relative to the application folder. For example,
            // "tmpl\\bg.png" becomes BaseDirectory plus "tmpl\\bg.png", while "D:\\bg.png" is used
            // as is.
            if (!tmplt_image_path.Contains(":")) //相对路径时和AppDomain.CurrentDomain.BaseDirectory拼接
                tmplt_image_path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, tmplt_image_path);
            ImgErrorType checkrst = ImgHelperB.IsFileValidImg(tmplt_image_path);
            if (checkrst != default(ImgErrorType))  //模版图无效
            {
                msg = "模版图无效：" + checkrst.GetEnumDescriptionUv();
                return false;
            }

            // Adds one copy of file_user per configured location, enabled or not. That count is at
            // least the number of enabled holes, so in batch mode every enabled hole gets this
            // same file.
            List<string> files = new List<string>();
            for (int i = 0; i < mainWindowSettings.BadgeLocations.Length; i++)
            {
                files.Add(file_user); // 手动目前只支持1个文件
            }
            // The empty target_holeid selects batch mode in the overload.
            return MakePrintFile_FromSavedConfig(files, file_prt_save, "", out msg);
        }

        /// <summary>
        /// Places the user files into the enabled holes, filling all of them in batch mode or only
        /// the hole whose id equals target_holeid. It then merges them onto the template and writes
        /// the result to file_prt_save.
        /// </summary>
        public static bool MakePrintFile_FromSavedConfig(List<string> file_users, string file_prt_save,string target_holeid, out string msg)
        {
            msg = String.Empty;

            // check: 1.settings
            var settingsManager = AppSettingsManager.Instance;
            var mainWindowSettings = settingsManager.GetMainWindowSettings();

            // check: 3.template image path
            string tmplt_image_path = mainWindowSettings.TemplateImagePath;
            if (!tmplt_image_path.Contains(":")) //相对路径时和AppDomain.CurrentDomain.BaseDirectory拼接
                tmplt_image_path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, tmplt_image_path);
            ImgErrorType checkrst = ImgHelperB.IsFileValidImg(tmplt_image_path);
            if (checkrst != default(ImgErrorType))  //模版图无效
            {
                msg = "模版图无效：" + checkrst.GetEnumDescriptionUv();
                return false;
            }

            // check: 4.badge info, 查找输出合成图中的内层关键信息：启用的孔位数量
            List<Print_BadgeLocInfo> locsizeimgs = new List<Print_BadgeLocInfo>();

            // Missing or empty BadgeLocations leave the list empty, which then fails the
            // enabled-hole check below.
            if (mainWindowSettings.BadgeLocations != null && mainWindowSettings.BadgeLocations.Length != 0)
            {
                locsizeimgs = mainWindowSettings.BadgeLocations.Select(a => new Print_BadgeLocInfo()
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
                    holeid = a.id
                }).ToList();
            }

            // check: 4.badge info, c. 启用的孔位数量
            locsizeimgs = locsizeimgs.Where(a => a.curr_enable).ToList();
            // Filtering keeps the configured order of the enabled locations, and files are matched
            // to them in that order.
            if (locsizeimgs.Count == 0)
            {
                msg = "请启用最少一个孔位！请检查设置";
                return false;
            }

            //填充打印文件
            if (string.IsNullOrWhiteSpace(target_holeid))
            {
                //批量打印所有孔位
                for (int i = 0; i < locsizeimgs.Count; i++)
                {
                    // The index runs over enabled holes only. For example, with locations A
                    // (disabled), B and C and files [f0, f1], B gets f0 and C gets f1. Holes
                    // beyond the file count keep no file.
                    if (i < file_users.Count)
                    {
                        locsizeimgs[i].file = file_users[i];
                    }
                }
            }
            else
            { 
                //仅打印单孔位
                for (int i = 0; i < locsizeimgs.Count; i++)
                {
                    // Matching is exact string equality. Every hole with a matching id gets
                    // file_users[0], and if none matches the merge still runs with no file
                    // assigned.
                    if (locsizeimgs[i].holeid == target_holeid)
                    {
                        locsizeimgs[i].file = file_users[0]; // 手动目前只支持1个文件
                    }
                }
            }

            // 构造合成底图所需参数信息 + 制作打印文件
            double rstScale=0;
            // The scale returned here is not used by this overload.
            bool pstrst = MakePrintFile(tmplt_image_path, locsizeimgs, file_prt_save, out msg, out rstScale);
            return pstrst;
        }

        //带合成详情
        public static bool MakePrintFile_FromSavedConfig(List<string> file_users, List<string> file_users_uid, string file_prt_save, string target_holeid, out string msg, out List<Print_BadgeLocInfo> mergeDetailLst)
        {
            // Same as the previous overload, but it also copies each location's NfcUsb value and
            // assigns uids. It returns a copy of the placement list with coordinates converted to
            // output-canvas pixels.
            msg = String.Empty;
            // Starts as an empty list so callers get a non-null value on every early return.
            mergeDetailLst = new List<Print_BadgeLocInfo>();

            // check: 1.settings
            var settingsManager = AppSettingsManager.Instance;
            var mainWindowSettings = settingsManager.GetMainWindowSettings();

            // check: 3.template image path
            string tmplt_image_path = mainWindowSettings.TemplateImagePath;
            if (!tmplt_image_path.Contains(":")) //相对路径时和AppDomain.CurrentDomain.BaseDirectory拼接
                tmplt_image_path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, tmplt_image_path);
            ImgErrorType checkrst = ImgHelperB.IsFileValidImg(tmplt_image_path);
            if (checkrst != default(ImgErrorType))  //模版图无效
            {
                msg = "模版图无效：" + checkrst.GetEnumDescriptionUv();
                return false;
            }

            // check: 4.badge info, 查找输出合成图中的内层关键信息：启用的孔位数量
            List<Print_BadgeLocInfo> locsizeimgs = new List<Print_BadgeLocInfo>();

            if (mainWindowSettings.BadgeLocations != null && mainWindowSettings.BadgeLocations.Length != 0)
            {
                locsizeimgs = mainWindowSettings.BadgeLocations.Select(a => new Print_BadgeLocInfo()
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
                    holeid = a.id,
                    usb=a.NfcUsb
                }).ToList();
            }

            // check: 4.badge info, c. 启用的孔位数量
            locsizeimgs = locsizeimgs.Where(a => a.curr_enable).ToList();
            if (locsizeimgs.Count == 0)
            {
                msg = "请启用最少一个孔位！请检查设置";
                return false;
            }

            //填充打印文件
            if (string.IsNullOrWhiteSpace(target_holeid))
            {
                //批量打印所有孔位
                for (int i = 0; i < locsizeimgs.Count; i++)
                {
                    if (i < file_users.Count)
                    {
                        locsizeimgs[i].file = file_users[i];

                        // The uid is checked separately, so the uid list may be shorter than the
                        // file list. Holes beyond it keep no uid.
                        if (file_users_uid.Count > i )
                            locsizeimgs[i].uid = file_users_uid[i];
                    }
                }
            }
            else
            {
                //仅打印单孔位
                for (int i = 0; i < locsizeimgs.Count; i++)
                {
                    if (locsizeimgs[i].holeid == target_holeid)
                    {
                        locsizeimgs[i].file = file_users[0]; // 手动目前只支持1个文件

                        if (file_users_uid.Count > 0)
                            locsizeimgs[i].uid = file_users_uid[0];
                    }
                }
            }

            // 构造合成底图所需参数信息 + 制作打印文件
            double rstScale = 0;
            // rstScale receives the value produced by the merge, or the output/design preset if
            // the merge assigned nothing.
            bool pstrst = MakePrintFile(tmplt_image_path, locsizeimgs, file_prt_save, out msg, out rstScale);

            // The JSON round trip gives an independent copy, so the scaling below leaves
            // locsizeimgs untouched. It runs even when the merge failed.
            var serializedCopy_async = JsonConvert.SerializeObject(locsizeimgs);
            mergeDetailLst = JsonConvert.DeserializeObject<List<Print_BadgeLocInfo>>(serializedCopy_async);

            foreach (var a in mergeDetailLst)
            {
                // Only the curr_ fields are scaled, not the init_ fields. For example, with scale
                // ≈ 1.1811, curr_x 100 becomes 118.11, which rounds to 118. Math.Round rounds
                // exact midpoints to the even integer.
                a.curr_x = (int)Math.Round(a.curr_x * rstScale);
                a.curr_y = (int)Math.Round(a.curr_y * rstScale);
                a.curr_w = (int)Math.Round(a.curr_w * rstScale);
                a.curr_h = (int)Math.Round(a.curr_h* rstScale);
            }
            // Returns the merge result. mergeDetailLst is filled in both the success and failure
            // cases.
            return pstrst;
        }
    }
}
