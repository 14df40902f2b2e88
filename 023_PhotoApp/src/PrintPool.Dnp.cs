using System;

namespace PhotoApp
{
    partial class PrintPool
    {
        /// <summary>
        /// Queries a DNP photo printer as JL_StickerPrint does (019 切割.Program.do_query_620, linked): the prints
        /// left (the 6x8 counter for half-print media, else the print counter), the status text, the last log line,
        /// whether the media is 6x8 printed as halves (is68; false when the media type could not be read) and the
        /// SDK model (1 = DS620, 2 = DS-RX1).
        /// </summary>
        internal static bool do_query_printer_sta(string printer_name, out int pcount, out string printer_sta, out string msg, out bool is68_half_count, out int printmodel)
        {
            bool ret = 切割.Program.do_query_620(printer_name, out pcount, out printer_sta, out msg, out bool? is68, out printmodel);
            is68_half_count = is68 == true;
            return ret;
        }

        /// <summary>
        /// Sends the cut for the next print as JL_StickerPrint does (019, linked): cut_type 0/1/2 maps to no cut,
        /// standard and precise cut, sent once the printer has been idle for 2 s.
        /// </summary>
        private static bool do_cut(string printer_name, int cut_type, out string res_code)
        {
            return 切割.Program.do_cut(printer_name, cut_type, out res_code);
        }

        /// <summary>
        /// Prints the watermark image with the overcoat finish as JL_StickerPrint does (019, linked).
        /// </summary>
        private static bool do_Water(string printer_name, string img_url, int ovcoat, out string res_code)
        {
            return 切割.Program.Do_WaterPrint(printer_name, img_url, ovcoat, out res_code);
        }
    }
}
