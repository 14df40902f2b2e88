using System;

namespace PhotoApp
{
    partial class PrintPool
    {
        /// <summary>
        /// Queries a DNP photo printer through its SDK (PrintCut.DS_620Control): the prints the
        /// loaded media has left, and the status text (err_msg and res_code). A count that is a multiple of 2 with a printer that
        /// is idle means the half-cut prints can go out as a full group.
        /// </summary>
        internal static bool do_query_printer_sta(string printer_name, out int pcount, out string err_msg, out string res_code, out bool state_full, out int err_code)
        {
            pcount = 0; err_msg = ""; res_code = ""; state_full = false; err_code = 0;
            try
            {
                var dnp = new PrintCut.DS_620Control();
                err_code = dnp.InitSDK(printer_name);
                if (err_code != 1)
                {
                    err_msg = "DNP打印机未连接：" + printer_name;
                    return false;
                }
                pcount = dnp.GetMediaCounterH_C();
                res_code = dnp.GetPrintStatus();
                err_msg = res_code;
                state_full = pcount > 0;
                return true;
            }
            catch (Exception ex)
            {
                err_msg = ex.Message;
                Loger.error(ex);
                return false;
            }
        }

        /// <summary>
        /// Sends the cutter mode for the next print to a DNP printer (0, 120 = 2-cut of a 6x4,
        /// 1000 as the SDK takes).
        /// </summary>
        private static bool do_cut(string printer_name, int cut_type, out string res_code)
        {
            res_code = "";
            try
            {
                var dnp = new PrintCut.DS_620Control();
                int r = dnp.InitSDK(printer_name);
                if (r == 1) r = dnp.SetCut2ND(cut_type);
                res_code = r.ToString();
                return r == 1;
            }
            catch (Exception ex)
            {
                res_code = ex.Message;
                Loger.error(ex);
                return false;
            }
        }

        /// <summary>
        /// Sets the overcoat finish that the DNP printer lays as its watermark (WaterMarkOvcoat);
        /// the watermark image itself is on the printer (WaterMakeImgUrl is logged with it).
        /// </summary>
        private static bool do_Water(string printer_name, string img_url, int ovcoat, out string res_code)
        {
            res_code = "";
            try
            {
                var dnp = new PrintCut.DS_620Control();
                int r = dnp.InitSDK(printer_name);
                if (r == 1) r = dnp.SetOvercoatFinish_C(ovcoat);
                res_code = r + "," + img_url;
                return r == 1;
            }
            catch (Exception ex)
            {
                res_code = ex.Message;
                Loger.error(ex);
                return false;
            }
        }
    }
}
