/*
 * Creates a print job for one badge image through the shared printer connection, reporting
 * progress as text through an optional callback. print checks the image path, takes the client
 * from the PrinterClientManager singleton and stops unless that manager reports a connection, then
 * awaits task creation. Every early exit returns a PrintResultInfo with ok false and a message.
 * Dispose only clears the stored client reference.
 */
using System;
using System.Threading.Tasks;

namespace Demo.BadgePrint.WPF
{
    class PrintHelper
    {
        PrinterClient _printerClient;

     
        /// <summary>
        /// ok stays false unless task creation returns true; msg is left null on that success path,
        /// so a false result from the printer carries no text.
        /// </summary>
        public class PrintResultInfo
        {
            public bool ok { get; set; }

            public string msg { get; set; }

        }



        public async Task<PrintResultInfo> print(PrintInfo pinfo, System.Action<string> callback)
        {
            PrintResultInfo rstinfo = new PrintResultInfo();
            try
            {
                // A null pinfo throws here and is reported by the catch below as an initialization
                // error.
                if (string.IsNullOrWhiteSpace(pinfo.ImgFile))
                {
                    rstinfo.msg = "文件无效：" + pinfo.ImgFile;
                    callback?.Invoke("文件无效：" + pinfo.ImgFile);
                    return rstinfo;
                }
            }
            catch (Exception ex)
            {
                callback?.Invoke("初始化异常: " + ex.Message);
                rstinfo.msg = "初始化异常: " + ex.Message; 
                return rstinfo;
            }

            var manager = PrinterClientManager.Instance;
            // The client is stored in the field before the connection check, so it is kept even
            // when print returns early.
            _printerClient = manager.GetPrinterClient();
            if (!manager.IsConnected)
            {
                rstinfo.msg = "未连接到打印机服务，请先在管理控制台建立连接";
                callback?.Invoke("❌ 未连接到打印机服务，请先在管理控制台建立连接");
                return rstinfo;
            }
            
            // 使用已建立的连接
            callback?.Invoke("✓ 使用已建立的连接");

            try
            {
                {
                    callback?.Invoke("开始创建打印任务...");

                    string imgFile = pinfo.ImgFile;

                    // 使用参数化方法创建打印任务
                    var createRst = await _printerClient.CreatePrintTaskAsync(pinfo.OrderId, pinfo.OrderName, imgFile, 
                        "185", "140", "0", "0",
                        pinfo.PrintWhite ? "1" : "0",
                        pinfo.ChannelType,
                        pinfo.Channel);

                    rstinfo.ok = createRst;
                    return rstinfo;
                }

            }
            catch (Exception ex)
            {
                callback?.Invoke("任务创建异常: " + ex.Message);
                rstinfo.msg = "任务创建异常: " + ex.Message;
                return rstinfo;
            }
            finally
            {
            }
        }


        public void Dispose()
        {
            try
            {
                _printerClient = null;
            }
            catch (Exception)
            {
            }
        }
    }
    

}
