/*
 * Wraps two printer SDK controls behind one facade so callers need not know which one fits the
 * connected printer. InitSDK must run first: it tries the DS_620 control, falls back to the DS_RX1
 * control, and records the one that accepted the printer in printmodel. Every other method
 * switches on printmodel and forwards the call to the chosen control. Before a successful InitSDK,
 * or after a failed one, those methods call nothing and return a fixed default instead.
 */
using System;

namespace JL_StickerPrint.Command
{
    /// <summary>
    /// 一个控制类，供统一调用
    /// </summary>
    public class PrintCotroller_ds
    {
        public PrintCut.DS_620Control ds620 { get; set; }
        public PrintCut_DSRX.DS_RX1Control dsrx1 { get; set; }
        /// <summary>
        /// Holds 1 when ds620 accepted the printer, 2 when dsrx1 did, and -1 when neither returned
        /// 1. The getters below return their own default for any value other than 1 or 2.
        /// </summary>
        public int printmodel { get; set; } = -1;
        /// <summary>
        /// 初始化打印机
        /// </summary>
        /// <returns></returns>
        public bool InitSDK(string PrintName)
        {
            try
            {
                // ds620 is tried first, and only a return of exactly 1 counts as success. On any
                // other value dsrx1 is created and tried, while ds620 stays assigned but unused.
                ds620 = new PrintCut.DS_620Control();
                int resopt = ds620.InitSDK(PrintName);
                if (resopt != 1)
                {
                    dsrx1 = new PrintCut_DSRX.DS_RX1Control();
                    resopt = dsrx1.InitSDK(PrintName);
                    if (resopt != 1)
                    {
                        printmodel = -1;
                        return false;
                    }
                    printmodel = 2;
                }
                else
                {
                    printmodel = 1;
                    return true;
                }
                return true;
            }
            catch (Exception)
            {

                // An exception from either constructor or InitSDK ends up here. printmodel then
                // keeps the value it held before this call, which is -1 on a fresh instance.
                return false;
            }
            
        }
        /// <summary>
        /// 获取打印机状态
        /// </summary>
        /// <returns></returns>
        public string GetPrintStatus()
        {
            string PrintStatus = string.Empty;
            // Before a successful InitSDK printmodel is -1, so no case matches. The empty string
            // is returned without touching either control, both of which may still be null.
            switch (printmodel)
            {
                case 1:
                    PrintStatus = ds620.GetPrintStatus();
                    break;
                case 2:
                    PrintStatus = dsrx1.GetPrintStatus();
                    break;
            }
            return PrintStatus;
        }
        /// <summary>
        ///  获取序列号
        /// </summary>
        /// <returns></returns>
        public string GetSerialNmuber()
        {
            string SerialNmuber=string.Empty;
            switch (printmodel)
            {
                case 1:
                    SerialNmuber = ds620.GetSerialNmuber();
                    break;
                case 2:
                    SerialNmuber = dsrx1.GetSerialNmuber();
                    break;
            }
            return SerialNmuber;
        }
        /// <summary>
        /// 获取光标数量
        /// </summary>
        /// <returns></returns>
        public int GetPICNmuber()
        {
            // -1 is also what callers get when no model is selected. do_query_620 later clamps
            // negative counts to 0.
            int picCount = -1;
            switch (printmodel)
            {
                case 1:
                    picCount = ds620.GetPICNmuber();
                    break;
                case 2:
                    picCount = dsrx1.GetPICNmuber();
                    break;
            }
            return picCount;
        }
        /// <summary>
        /// 已查询纸质类型
        /// </summary>
        /// <returns></returns>
        public string GetMediaStr()
        {
            string MediaStr = string.Empty;
            switch (printmodel)
            {
                case 1:
                    MediaStr = ds620.GetMediaStr();
                    break;
                case 2:
                    MediaStr =dsrx1.GetMediaStr();
                    break;
            }
            return MediaStr;
        }
        /// <summary>
        /// 返回打印纸张和色带的使用久
        /// </summary>
        /// <returns></returns>
        public int GetMediaCounterH_C()
        {
            int MediaCounterH_C = 0;
            switch (printmodel)
            {
                case 1:
                    MediaCounterH_C = ds620.GetMediaCounterH_C();
                    break;
                case 2:
                    MediaCounterH_C = dsrx1.GetMediaCounterH_C();
                    break;
            }
            return MediaCounterH_C;
        }
        /// <summary>
        /// 切割或者水印
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        public int SetCut2ND(int command)
        {
            // With no model selected this returns 0, which do_cut treats as a failed send, the
            // same as a real SDK failure.
            int Set = 0;
            switch (printmodel)
            {
                case 1:
                    Set = ds620.SetCut2ND(command);
                    break;
                case 2:
                    Set = dsrx1.SetCut2ND(command);
                    break;
            }
            return Set;
        }
    }
}
