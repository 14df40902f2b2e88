/*
 * Sends one manual badge print job to a printer service and reports progress through an optional
 * text callback. print checks the image path, borrows the shared client from PrinterClientManager
 * and stops unless that manager reports a live connection. It then creates the print task and
 * copies the service's boolean answer into the result. Every failure path logs the error, pushes a
 * message to the callback and returns a result whose ok is still false.
 */
using System;
using System.Threading.Tasks;
using System.Timers;

namespace Demo.BadgePrint.WPF
{
    internal class PrintHelper_Manual
    {
        /// <summary>
        /// Each print call overwrites this with the manager's client, and Dispose only drops the
        /// reference.
        /// </summary>
        private PrinterClient _printerClient;

        /// <summary>
        /// Outcome of one print call: ok is set only from the task-creation answer, and msg holds
        /// error text, staying null on success.
        /// </summary>
        public class PrintResultInfo
        {
            public bool ok { get; set; }
            public string msg { get; set; }
        }

        public async Task<PrintResultInfo> print(PrintInfo pinfo, Action<string> callback)
        {
            var rstinfo = new PrintResultInfo();

            try
            {
                // A null or whitespace path returns here with ok false; a null pinfo throws here
                // instead and is reported as an initialization error by the catch below.
                if (string.IsNullOrWhiteSpace(pinfo.ImgFile))
                {
                    rstinfo.msg = "文件无效：{0}".trans_fmt(pinfo.ImgFile);
                    callback?.Invoke("文件无效：{0}".trans_fmt(pinfo.ImgFile));
                    return rstinfo;
                }

            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
                callback?.Invoke("初始化异常: {0}".trans_fmt(ex.Message));
                rstinfo.msg = "初始化异常: {0}".trans_fmt(ex.Message);
                return rstinfo;
            }

            // 使用PrinterClientManager获取客户端
            var manager = PrinterClientManager.Instance;
            _printerClient = manager.GetPrinterClient();

            // 检查是否已连接
            if (!manager.IsConnected)
            {
                // This method never opens a connection, so one must already exist.
                rstinfo.msg = "未连接到打印机服务，请先在管理控制台建立连接".trans();
                callback?.Invoke("❌ " + "未连接到打印机服务，请先在管理控制台建立连接".trans());
                return rstinfo;
            }

            callback?.Invoke("✓ " + "使用已建立的连接".trans());

            // 2. 创建打印任务
            try
            {
                callback?.Invoke("开始创建打印任务...".trans());
                // Size and margins are fixed for every job. Only order, image, white flag and
                // channel vary. PrintWhite is sent as whiteInk "1" or "0".
                var createResponse = await _printerClient.CreatePrintTaskAsync(
                        orderId: pinfo.OrderId,
                        name: pinfo.OrderName,
                        file: pinfo.ImgFile,
                        width: "185",
                        height: "140",
                        top: "0",
                        left: "0",
                        whiteInk: pinfo.PrintWhite ? "1" : "0",
                        channelType: pinfo.ChannelType,
                        channel: pinfo.Channel
                    );
                // ok mirrors the service reply, so a false reply returns with msg null and no
                // final callback message.
                rstinfo.ok = createResponse;
                return rstinfo;
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
                callback?.Invoke("任务创建异常: {0}".trans_fmt(ex.Message));
                rstinfo.msg = "任务创建异常: {0}".trans_fmt(ex.Message);
                return rstinfo;
            }
            finally
            {
            }
        }

        /// <summary>
        /// 清理资源（供主窗口在需要时调用）
        /// </summary>
        public void Dispose()
        {
            // Only the local reference is cleared, and the connection held by PrinterClientManager
            // is not closed.
            try
            {
                // 不再直接清理HTTP连接，只清理引用
                _printerClient = null;
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
            }
        }
    }
}
