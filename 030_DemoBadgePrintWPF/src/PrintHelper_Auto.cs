/*
 * Sends print jobs to a printer service through the connection held by the shared
 * PrinterClientManager. print checks the image path, the manager's connection and the template
 * file in that order. It then passes the job's size, offsets, white flag and channel to
 * CreatePrintTaskAsync. print_cmd skips the file checks and forwards a raw command string. Both
 * report progress through an optional callback and return a PrintResultInfo whose ok is true only
 * when the client call returned true. Neither connects, so a connection must already exist in the
 * manager.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace Demo.BadgePrint.WPF
{
    class PrintHelper_Auto
    {
        /// <summary>
        /// Borrowed from the singleton manager on each call; this class does not own or dispose it.
        /// </summary>
        private PrinterClient _printerClient;

        /// <summary>
        /// Divides a pixel value by the template width over 185. For a 370-pixel-wide template the
        /// factor is 2, so "74" gives 37. Blank or non-numeric input gives 0.
        /// </summary>
        static double pix_to_mm(System.Drawing.Size templatePixSize, string pix_val)
        {
            double factor = templatePixSize.Width / 185.0;
            if (string.IsNullOrWhiteSpace(pix_val))
            {
                return 0;
            }
            else
            {
                double pix;
                if (double.TryParse(pix_val, out pix))
                {
                    return pix / factor;
                }
                else return 0;
            }
        }

        #region 打印图片
        public async Task<PrintResultInfo> print(PrintInfo pinfo, Action<string> callback)
        {
            // ok starts false, so each early return below reports failure.
            PrintResultInfo rstinfo = new PrintResultInfo();

            try
            {
                // 1. 验证图片文件
                if (string.IsNullOrWhiteSpace(pinfo.ImgFile))
                {
                    // Only emptiness is checked here; whether the image file exists is not tested
                    // by this method.
                    rstinfo.msg = UiTransExt.trans_fmt("文件无效：{0}", new object[] { pinfo.ImgFile });
                    callback?.Invoke(UiTransExt.trans_fmt("文件无效：{0}", new object[] { pinfo.ImgFile }));
                    return rstinfo;
                }
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
                callback?.Invoke(UiTransExt.trans_fmt("初始化异常: {0}", new object[] { ex.Message }));

                rstinfo.msg = UiTransExt.trans_fmt("初始化异常: {0}", new object[] { ex.Message });
                return rstinfo;
            }

            // 使用全局单例管理器，避免重复连接
            var manager = PrinterClientManager.Instance;
            // Only the reference is taken here; when the manager is not connected the method
            // returns before using it.
            _printerClient = manager.GetPrinterClient();

            // 2. 检查是否已连接
            if (!manager.IsConnected)
            {
                rstinfo.msg = UiTransExt.trans("未连接到打印机服务，请先在管理控制台建立连接");
                callback?.Invoke("❌ " + UiTransExt.trans("未连接到打印机服务，请先在管理控制台建立连接"));
                return rstinfo;
            }

            // 3. 检查模版图
            if(string.IsNullOrEmpty(pinfo.TemplateFile) || !File.Exists(pinfo.TemplateFile))
            {
                // Unlike the image, the template must exist on disk, because its pixel size is
                // read below.
                rstinfo.msg = UiTransExt.trans_fmt("模版图无效：{0}", new object[] { pinfo.TemplateFile });
                callback?.Invoke(rstinfo.msg);
                return rstinfo;
            }

            callback?.Invoke("✓ " + UiTransExt.trans("使用已建立的连接"));

            try
            {
                // 4. 创建打印任务
                callback?.Invoke(UiTransExt.trans("开始创建打印任务..."));

                // 获取模版图尺寸
                var imgtmp = RecChip.ImgHelperExtUv.ToImgFromFile(pinfo.TemplateFile);
                // The image is opened only to read its pixel size, and is disposed before the
                // awaited call.
                var imgtmpsize = imgtmp.Size;
                imgtmp.Dispose();

                // Size and offset values go through as the strings held in PrintInfo, unparsed;
                // PrintWhite becomes "1" or "0".
                bool response = await _printerClient.CreatePrintTaskAsync(
                    pinfo.OrderId,
                    pinfo.OrderName,
                    pinfo.ImgFile,
                    pinfo.MM_Wd,
                    pinfo.MM_Ht,
                    pinfo.MM_Left, //左边距
                    pinfo.MM_Top, //上边距
                    pinfo.PrintWhite?"1":"0",
                    pinfo.ChannelType,
                    pinfo.Channel
                );

                // A false response is returned with msg left null, since no message is set for it.
                rstinfo.ok = response;
                return rstinfo;
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
                callback?.Invoke(UiTransExt.trans_fmt("任务创建异常: {0}", new object[] { ex.Message }));

                rstinfo.msg = UiTransExt.trans_fmt("任务创建异常: {0}", new object[] { ex.Message });
                return rstinfo;
            }
        } 
        #endregion

        public async Task<PrintResultInfo> print_cmd(string cmd, Action<string> callback)
        {
            PrintResultInfo rstinfo = new PrintResultInfo();

            // 使用全局单例管理器，避免重复连接
            var manager = PrinterClientManager.Instance;
            _printerClient = manager.GetPrinterClient();

            // 2. 检查是否已连接
            if (!manager.IsConnected)
            {
                rstinfo.msg = UiTransExt.trans("未连接到打印机服务，请先在管理控制台建立连接");
                callback?.Invoke("❌ " + UiTransExt.trans("未连接到打印机服务，请先在管理控制台建立连接"));
                return rstinfo;
            }

            callback?.Invoke("✓ " + UiTransExt.trans("使用已建立的连接"));

            try
            {
                // 4. 创建打印任务
                callback?.Invoke(UiTransExt.trans("开始创建打印任务..."));
                // The command string is forwarded as is; no image or template checks apply on this
                // path.
                bool response = await _printerClient.CreatePrintTaskAsync(cmd);

                rstinfo.ok = response;
                return rstinfo;
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
                callback?.Invoke(UiTransExt.trans_fmt("任务创建异常: {0}", new object[] { ex.Message }));

                rstinfo.msg = UiTransExt.trans_fmt("任务创建异常: {0}", new object[] { ex.Message });
                return rstinfo;
            }
        }

        // 释放资源
        public void Dispose()
        {
            try
            {
                // Drops the shared client reference only; the client itself stays with the manager
                // for other users.
                _printerClient = null;
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
            }
        }

        /// <summary>
        /// ok defaults to false and msg to null until a step sets them.
        /// </summary>
        public class PrintResultInfo
        {
            public bool ok { get; set; }
            public string msg { get; set; }
        }
    }
    /// <summary>
    /// Job description for print: ImgFile must be non-empty and TemplateFile must name an existing
    /// file. The MM_* values, ChannelType and Channel reach the printer client unchanged.
    /// </summary>
    public class PrintInfo
    {
        /// <summary>
        /// 打印图路径
        /// </summary>
        public string ImgFile { get; set; }
        public string IP { get; set; }
        public string Port { get; set; }
        /// <summary>
        /// 0 wifi
        /// 1 eth
        /// </summary>
        public string ChannelType { get; set; }
        /// <summary>
        /// 打印宽度
        /// </summary>
        public string MM_Wd { get; set; }
        /// <summary>
        /// 打印高度
        /// </summary>
        public string MM_Ht { get; set; }
        /// <summary>
        /// 打印左偏移
        /// </summary>
        public string MM_Left { get; set; }
        /// <summary>
        /// 打印上偏移
        /// </summary>
        public string MM_Top { get; set; }

        public string Channel { get; set; }

        public bool PrintWhite { get; set; }

        public string OrderId { get; set; }
        public string OrderName { get; set; }

        /// <summary>
        /// 模版文件图
        /// </summary>
        public string TemplateFile { get; set; }


        /// <summary>
        /// 指令是否发送成功
        /// </summary>
        public bool SendCommandOk { get; internal set; }
    }
}
