/*
 * Command-line tool that reads Base64-encoded UTF-8 arguments and answers with exactly two
 * Base64-encoded UTF-8 lines on standard output. The first argument names the printer and the
 * second picks the action: cut waits for an idle printer and sends a cut command, water prints an
 * image with an overcoat setting, and anything else queries the paper count and status. Cut and
 * query go through PrintCotroller_ds, which initialises its SDK again on every call. The watermark
 * path uses DS_620Control directly together with a Windows PrintDocument. Do_WaterPrint and its
 * PrintPage handler share the static img field. Failures are logged through Loger and returned as
 * the second output line.
 */
using JL_StickerPrint.Command;
using PrintCut;
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace 切割
{
    class Program
    {
        /// <summary>
        /// When true, the status is forced to "空闲", the media code to "00310" and the paper count
        /// to 44. Exceptions from those SDK calls are then not logged.
        /// </summary>
        static bool is_simulate = false;//是否模拟打印机
        /// <summary>
        /// Contains compares whole strings, so a status counts as free only if it equals one of
        /// these entries exactly.
        /// </summary>
        static string[] free_sta = new string[] { "空闲", "待机模式" };//当处于这些状态时，才发送切刀命令
        [STAThread]
        static void Main(string[] args)
        {
            // With no arguments nothing is printed at all. The exception path below, by contrast,
            // always prints two encoded "false" lines.
            if (args == null || args.Length == 0) return;
            try
            {
                // Each argument must be valid Base64 of UTF-8 text. A malformed one makes
                // FromBase64String throw, which is handled by the catch at the end of Main.
                string printerName = Base64ToString(args[0]);
                string cmdstr = Base64ToString(args[1]);//储存命令类型cut:切割命令，query:查询命令
                // Both comparisons use the lower-cased command, so "CUT" also selects cutting. Any
                // text other than cut or water falls through to the query branch.
                if (cmdstr.ToLower() == "cut")
                {
                    int cut_type = 0;
                    // Without a third argument cut_type stays 0, which do_cut maps to the no-cut
                    // command.
                    if(args.Length > 2) cut_type = int.Parse(Base64ToString(args[2]));
                    string msg = "";
                    // The first line is "true" or "false" in lower case. The second line is the
                    // last log line do_cut recorded.
                    Console.WriteLine(StringToBase64(do_cut(printerName,cut_type,out msg).ToString().ToLower()));
                    Console.WriteLine(StringToBase64(msg));
                }
                else if(cmdstr.ToLower() == "water")
                {
                    string ImgUrl = string.Empty;
                    if (args.Length > 2) ImgUrl = Base64ToString(args[2]);
                    int WaterOvcoat = 0x65;
                    // Without a fourth argument 0x65 is passed unchanged to SetOvercoatFinish_C.
                    if (args.Length > 3) WaterOvcoat = int.Parse(Base64ToString(args[3]));
                    string msg = "";
                    Console.WriteLine(StringToBase64(Do_WaterPrint(printerName, ImgUrl, WaterOvcoat, out msg).ToString().ToLower()));
                    Console.WriteLine(StringToBase64(msg));
                }
                else
                {
                    string msg = "";
                    int out_paper_count = 0;
                    string out_device_status = "";
                    bool? is68 = null;
                    int printmodel = 0;
                    bool queryResult = do_query_620(printerName, out out_paper_count, out out_device_status, out msg,out is68,out printmodel);
                    Console.WriteLine(StringToBase64(queryResult.ToString().ToLower()));
                    if (queryResult){
                        // Joins the values with commas. For example, 44 sheets, status 空闲, is68
                        // true and printmodel 1 give "44,空闲,True,1". A null is68 leaves its field
                        // empty, as in "44,空闲,,1". This bool is not lower-cased, unlike the first
                        // line.
                        Console.WriteLine(StringToBase64(out_paper_count.ToString() + "," + out_device_status + "," + (is68==null?"":is68.Value.ToString())+","+printmodel.ToString()));
                    } else Console.WriteLine(StringToBase64(msg));
                }
            }
            catch (Exception ex)
            {
                // Any exception escaping the branches above is logged here, including one from
                // decoding or int.Parse. The caller still receives two lines, both "false".
                Loger.info(ex);
                Console.WriteLine(StringToBase64("false"));
                Console.WriteLine(StringToBase64("false"));
            }
        }
        /// <summary>
        /// Inverse of Base64ToString. Every output line passes through here so the caller can
        /// decode it with UTF-8.
        /// </summary>
        public static string StringToBase64(string input)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(input);
            return Convert.ToBase64String(bytes);
        }
        /// <summary>
        /// 用于控制进行切割命令
        /// </summary>
        /// <param name="printerName"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        internal static bool do_cut(string printerName, int cut_type, out string msg)
        {
            // msg is reloaded from Loger.log_last_all before each return, so the caller sees the
            // last step that was logged.
            msg = "";
            if (string.IsNullOrWhiteSpace(printerName))
            {
                Loger.info("打印机名称无效，无法执行切割:" + printerName);
                msg = Loger.log_last_all;
                return false;
            }
            try
            {
                int cutCommand = 0;//要切割的命令
                // cut_type 0, 1 and 2 map to 0x00, 0x78 and 0x3E8. Any other cut_type leaves
                // cutCommand at 0, the same value as no cut.
                if (cut_type == 0) cutCommand = 0x00;//不切割
                else if (cut_type == 1) cutCommand = 0x78;//标准切割
                else if (cut_type == 2) cutCommand = 0x3E8;//精准切割

                PrintCotroller_ds printController = null;
                string inited_printer_str = null;
                bool inited = false;//是否已经完成初始化
                #region 初始化
                // inited_printer_str is a local set to null just above, and printerName is
                // non-blank here. So this branch runs on every call and initialises the SDK anew.
                if (printerName != inited_printer_str)
                {
                    Loger.info("开始进行切割初始化:" + printerName);
                    msg = Loger.log_last_all;
                    try
                    {
                        printController = new PrintCotroller_ds();
                        // InitSDK reports failure as false. If anything here throws, inited stays
                        // false and the method skips to the final return false.
                        inited = printController.InitSDK(printerName);
                    }
                    catch (Exception ex)
                    {
                        Loger.info(ex);
                    }
                    if (inited)
                    {
                        inited_printer_str = printerName;//记录已经完成初始化的打印机名
                        Loger.info("切割机SDK初始化成功：" + printerName);
                    }
                    else
                    {
                        Loger.info("切割机SDK初始化失败（失败）：" + printerName);
                    }
                    msg = Loger.log_last_all;
                }
                else
                {
                    inited = true;//已经完成过初始化，不用再次操作
                } 
                #endregion




                if (inited)
                {
                    #region 在发命令前，等待打印机饱满状态
                    // The file is checked once per call, so creating or deleting qlog takes effect
                    // on the next run of the tool.
                    bool isLog = File.Exists(AppDomain.CurrentDomain.BaseDirectory + "qlog");//如果qlog文件存在，就进行查询日志记录
                    DateTime start_Time = DateTime.Now;
                    bool isSta = false;//是否已经处于饱满状态或查询超时了
                    // The loop compares this bound against elapsed milliseconds, so the wait can last
                    // up to 6500 milliseconds (2000 * 3 + 500).
                    int maxQuerySec = 2000 * 3 + 500;
                    DateTime sta_time = DateTime.Now;
                    bool slStaOK = false;
                    while ((DateTime.Now - start_Time).TotalMilliseconds < maxQuerySec)
                    {
                        string status = "";
                        try
                        {
                            status = printController.GetPrintStatus();
                        }
                        catch (Exception ex)
                        {
                            // In simulation the exception is replaced by a free status. Otherwise
                            // it is logged and status stays empty, which counts as not free.
                            if (is_simulate) status = "空闲"; else Loger.info(ex);
                        }
                        if (is_simulate) status = "空闲";
                        if (isLog) Loger.info("发送切割命令前，正在等待打印机的空闲/待机状态。当前为：" + status);
                        isSta = !string.IsNullOrWhiteSpace(status) && free_sta.Contains(status);//当处于这些状态时，才发送切刀命令
                        // sta_time moves forward on every poll that is not free. slStaOK therefore
                        // needs free readings lasting 2000 ms since the last non-free poll. For
                        // example, if the last busy poll happens at 900 ms, the first poll at or
                        // after about 2900 ms succeeds. A poll that is busy again restarts the
                        // count, and the last busy poll must come before roughly 4500 ms for
                        // success within the bound.
                        if (!isSta)  sta_time = DateTime.Now;
                        slStaOK = (DateTime.Now - sta_time).TotalMilliseconds >= 2000;
                        if (slStaOK)
                        {
                            Loger.info("发送切割命令前，打印机状态持续2s有效，当前为：" + status);
                            break;
                        }
                        Thread.Sleep(300);
                    }
                    // Reached when the time bound ran out without 2000 ms of continuous free
                    // status. In that case no cut command is sent.
                    if (!slStaOK)
                    {
                        Loger.info("发送切割命令前，等待打印机状态空闲时超时未就绪，不再等待，将不再继续发送切割指令，请检查硬件");
                        msg = Loger.log_last_all;
                        return false;
                    }
                    #endregion
                    Loger.info("预发送切割指令:" + cutCommand.ToString());
                    msg = Loger.log_last_all;
                    var inst = DateTime.Now;
                    int cutResult = 0;
                    try
                    {
                        // The SDK signals success with 1. If the call throws, cutResult stays 0 and is
                        // reported as a failure.
                        cutResult = printController.SetCut2ND(cutCommand);//尝试发送切割命令
                    }
                    catch (Exception ex)
                    {
                        Loger.info(ex);
                    }
                    // The elapsed time is truncated to whole milliseconds and appears only in the
                    // success log line.
                    var sub = ((int)(DateTime.Now - inst).TotalMilliseconds).ToString();
                    // A result of 0 covers both an SDK failure and an exception above. Any other
                    // value is logged as unknown together with inited, which is true inside this
                    // block.
                    if (cutResult == 1) Loger.info("预发送切割指令成功,用时" + sub + "ms：" + cutCommand.ToString());
                    else if (cutResult == 0) Loger.info("预发送切割指令失败：" + cutCommand.ToString());//发送切刀命令
                    else Loger.info("预发送切割指令失败（未知：" + inited.ToString() + "）：" + cutCommand.ToString());
                    msg = Loger.log_last_all;
                    return cutResult == 1;
                }
                return false;
            }
            catch (Exception ex)
            {
                // Catches anything not handled by the inner try blocks and reports it as a failed
                // cut.
                Loger.info("准确切割时发生了异常：" + ex);
                msg = Loger.log_last_all;
                return false;
            }
        }
        /// <summary>
        /// 打印水印图片
        /// </summary>
        /// <param name="printerName"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        internal static bool Do_WaterPrint(string printerName, string ImgURL, int WaterOvcoat, out string msg)
        {
            // This method does not use PrintCotroller_ds and has no DS_RX1 fallback. A printer
            // that DS_620Control's InitSDK does not accept with 1 stops at the check below.
            msg = "";
            if (string.IsNullOrWhiteSpace(printerName))
            {
                Loger.info("打印机名称无效，无法执行切割:" + printerName);
                msg = Loger.log_last_all;
                return false;
            }
            // File.Exists requires a readable local or network file path. Anything else is
            // rejected before the SDK is touched.
            if (string.IsNullOrWhiteSpace(ImgURL) || !File.Exists(ImgURL))
            {
                Loger.info("水印图片路径无效"+ImgURL);
                msg = Loger.log_last_all;
                return false;
            }
            try
            {
                //开始水印打印
                PrintCut.DS_620Control D_ProDs = new PrintCut.DS_620Control();
                int inited = D_ProDs.InitSDK(printerName);
                if (inited != 1){
                    Loger.info("打印机SDK初始化失败：" + printerName);
                    msg = Loger.log_last_all;
                    return false;
                }
                // The overcoat setting must be accepted with 1 before printing. It is set through
                // the SDK, while the image itself goes through the Windows print system via
                // PrintDocument.
                int inits = D_ProDs.SetOvercoatFinish_C(WaterOvcoat);
                if (inits != 1)
                {
                    Loger.info("打印机SDK开启水印打印失败：" + WaterOvcoat.ToString());
                    msg = Loger.log_last_all;
                    return false;
                }
                PrintDocument PicturePrintDocument= new PrintDocument();
                PicturePrintDocument.PrintPage += new PrintPageEventHandler(PicturePrintDocument_PrintPage);
                PicturePrintDocument.PrinterSettings.PrinterName = printerName;
                // img must be set before Print, because Print raises PrintPage on this thread and
                // the handler reads the static field.
                img = new Bitmap(ImgURL);
                // Portrait or square images get a landscape page. For example, a 400×600 image
                // sets Landscape to true and a 600×400 image sets it to false.
                PicturePrintDocument.DefaultPageSettings.Landscape = img.Width <= img.Height;
                // PaperSize uses hundredths of an inch. The 618 by 413 size matches the figures
                // PrintPage centres against.
                PicturePrintDocument.DefaultPageSettings.PaperSize = new PaperSize("Default", 618, 413);   //设置光标的宽高和绘制图片的宽高一样
                PicturePrintDocument.DefaultPageSettings.Margins = new System.Drawing.Printing.Margins(0, 0, 0, 0);
                PicturePrintDocument.Print();
                // True means only that Print returned without throwing. Whether the printer
                // finished the job is not checked.
                return true;

            }
            catch (Exception ex)
            {
                Loger.info("发送水印图片到打印机时错误" + ex);
                msg = Loger.log_last_all;
                return false;
            }
        }

        /// <summary>
        /// Shared between Do_WaterPrint, which loads the bitmap, and
        /// PicturePrintDocument_PrintPage, which draws and disposes it.
        /// </summary>
        static Bitmap img = null;
        static void PicturePrintDocument_PrintPage(object sender, PrintPageEventArgs e)
        {
            
            if (img != null)
            {
                float x = 0;//绘制的起点为左上方
                float y = 0;//绘制的起点为左上方
                if(img.Width> img.Height)
                {
                    // The image is stretched into a fixed box whatever its own proportions. Here x
                    // = (618 − 597.33) / 2 = 10.335 and y = (413 − 399.11) / 2 = 6.945.
                    float height = 399.11f;  //设置水印图片的实际高
                    float width = 597.33f;  //设置水印图片的实际宽
                    x = (618 - width) / 2;  //设置 x轴 使绘制的图片居中
                    y = (413 - height) / 2;  //设置 y轴 使绘制的图片居中
                    e.Graphics.DrawImage(img, x, y, width, height);  //绘制水印图片
                }
                else
                {
                    float width = 399.11f;   //设置水印图片的实际宽
                    float height = 597.33f;  //设置水印图片的实际高
                    // The box is swapped for tall images, giving x = (413 − 399.11) / 2 = 6.945
                    // and y = (618 − 597.33) / 2 = 10.335.
                    x = (413 - width) / 2;
                    y = (618 - height) / 2;
                    e.Graphics.DrawImage(img, x, y, width, height);  //绘制水印图片
                }
                // Exactly one page is printed per job.
                e.HasMorePages = false;
            }
            // img is disposed here but not reset to null, so each Do_WaterPrint call loads a new
            // Bitmap before printing.
            img.Dispose();
        }

        /// <summary>
        /// 用于控制进行查询命令
        /// </summary>
        /// <param name="printerName"></param>
        /// <param name="out_paper_count"></param>
        /// <param name="out_device_status"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        internal static bool do_query_620(string printerName, out int out_paper_count, out string out_device_status, out string msg,out bool? is68,out int printmodel)
        {
            // Every out value gets a default first, so each return leaves them defined. Main
            // prints the data only when the result is true and prints msg otherwise.
            is68 = null;
            out_paper_count = 0;
            out_device_status = "";
            msg = "";
            printmodel = 0;
            if (string.IsNullOrWhiteSpace(printerName))
            {
                Loger.info("打印机名称无效，无法执行查询:" + printerName);
                msg = Loger.log_last_all;
                return false;
            }
            // print_log is a local false, so the step logging in this method is off. msg mostly
            // carries whatever Loger last wrote, which may be an exception.
            bool print_log = false;
            try
            {
                string inited_printer_str = null;
                PrintCotroller_ds printController = null;
                bool inited = false;//是否已经完成初始化
                #region 初始化
                {
                    if (printerName != inited_printer_str)
                    {
                        if (print_log) Loger.info("开始进行查询初始化:" + printerName);
                        msg = Loger.log_last_all;
                        try
                        {
                            printController = new PrintCotroller_ds();
                            inited = printController.InitSDK(printerName);
                            // This copies 1 or 2 after a successful init, and -1 when InitSDK
                            // returned false.
                            printmodel = printController.printmodel;
                        }
                        catch (Exception ex)
                        {
                            Loger.info(ex);
                        }
                        if (inited)
                        {
                            inited_printer_str = printerName;//记录已经完成初始化的打印机名
                            if (print_log) Loger.info("查询机SDK初始化成功：" + printerName);
                        }
                        msg = Loger.log_last_all;
                    }
                    else
                    {
                        inited = true;//已经完成过初始化，不用再次操作
                    }
                }
                #endregion


                if (inited)
                {
                    #region 纸张数量
                    if (print_log) Loger.info("准备查询纸张数量");
                    msg = Loger.log_last_all;
                    string MediaStr = "";
                    try
                    {
                        MediaStr = printController.GetMediaStr();
                        // Keeps the first run of non-whitespace characters; for example "00310
                        // \r\n" becomes "00310". A blank string gives "".
                        if (MediaStr != null) MediaStr = Regex.Match(MediaStr, @"[\S]+").Value;
                        if (is_simulate) MediaStr = "00310";
                        if (print_log) Loger.info("准备查询纸张类型：" + MediaStr);
                        string[] allowedStrings = new string[] { "00210", "00310", "00400" };
                        // is68 becomes true only for these three exact codes. It chooses
                        // GetMediaCounterH_C as the count source; any other code, including "",
                        // uses GetPICNmuber.
                        is68 = allowedStrings.Contains(MediaStr);
                        if (is68 == true)
                        {
                            out_paper_count = printController.GetMediaCounterH_C();//6.8纸张数量
                        }
                        else
                            out_paper_count = printController.GetPICNmuber();//5.4纸张数量
                    }
                    catch (Exception ex)
                    {
                        // If GetMediaStr itself threw, is68 stays null. Main then prints an empty
                        // field for it.
                        if (is_simulate)
                        {
                            is68 = true;
                            out_paper_count = 44;
                        }
                        else Loger.info(ex);
                    }
                    if (is_simulate) out_paper_count = 44;
                    // Negative counts become 0. This includes the -1 that GetPICNmuber returns
                    // when no model is selected.
                    out_paper_count = Math.Max(0, out_paper_count);//修复M612打印机会返回-1的问题
                    if (print_log)
                    {
                        if (is68 == true) Loger.info("查询到纸张(Half)数量为：" + out_paper_count.ToString());
                        else if (is68 == false) Loger.info("查询到纸张(Full)数量为：" + out_paper_count.ToString());
                        else Loger.info("查询到纸张数量为空，因为纸张类型不符合：" + MediaStr);
                    }
                    #endregion


                    #region 打印机状态
                    if (print_log) Loger.info("准备查询打印机状态");
                    try
                    {
                        // The status is returned as the SDK gives it. Unlike do_cut, a query does
                        // not wait for a free state.
                        out_device_status = printController.GetPrintStatus();
                    }
                    catch (Exception ex)
                    {
                        if (is_simulate) out_device_status = "空闲";
                        else Loger.info(ex);
                    }
                    if (is_simulate) out_device_status = "空闲";
                    if (print_log) Loger.info("查询到打印机状态为：" + out_device_status);
                    msg = Loger.log_last_all;
                    #endregion

                    // True reflects only successful initialisation. A failed count or status call
                    // is just logged and leaves 0, "" or null in the outputs.
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                if (print_log) Loger.info("状态查询时发生了异常：" + ex);
                msg = Loger.log_last_all;
                return false;
            }
        }

        /// <summary>
        /// Base 64编码转换成UTF-8文本=UFT8字符串编码
        /// </summary>
        /// <param name="input">需要转码的传入值</param>
        /// <returns></returns>
        public static string Base64ToString(string input)
        {
            //使用UTF8编码和base64格式将输入文本转为字节数组
            byte[] b = Convert.FromBase64String(input);
            //将字节数组转为UTF8编码格式输出
            return Encoding.UTF8.GetString(b);
        }
    }
}
