using System;
using System.Threading.Tasks;
using Demo.BadgePrint.WPF.Tool;

namespace PhotoApp.Tool
{
    /// <summary>
    /// Starts the UV printer service of the badge print part (Demo.BadgePrint.WPF) and passes its
    /// connection, heartbeat, printer and ink states to the device status bar: each state goes into
    /// GlobalInfo.key_val_dict ("uv-state-conn", "uv-state-heatbeat", "uv-state-printer",
    /// "uv-state-printerink") and its "...-changed" message is published.
    /// </summary>
    internal class UVHelper
    {
        internal async Task InitUVAsync()
        {
            try
            {
                QueuePrintHelper_Manual.ActionServiceCheck_Conn += (code, msg) => set_state("uv-state-conn", code, msg);
                QueuePrintHelper_Manual.ActionServiceCheck_Heartbeat += (code, msg) => set_state("uv-state-heatbeat", code, msg);
                QueuePrintHelper_Manual.ActionServiceCheck_Printer += (code, msg) => set_state("uv-state-printer", code, msg);
                QueuePrintHelper_Manual.ActionServiceCheck_Ink += (code, msg) => set_state("uv-state-printerink", code, msg);
                QueuePrintHelper_Auto.ActionServiceCheck_Conn += (code, msg) => set_state("uv-state-conn", code, msg);
                QueuePrintHelper_Auto.ActionServiceCheck_Heartbeat += (code, msg) => set_state("uv-state-heatbeat", code, msg);
                QueuePrintHelper_Auto.ActionServiceCheck_Printer += (code, msg) => set_state("uv-state-printer", code, msg);
                QueuePrintHelper_Auto.ActionServiceCheck_Ink += (code, msg) => set_state("uv-state-printerink", code, msg);
                await QueuePrintHelper.CheckService();
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        static void set_state(string key, int code, string msg)
        {
            GlobalInfo.key_val_dict[key] = code.ToString();
            Loger.info("uv", key + "=" + code + "：" + msg);
            MsgManager.PublishMsgToSubscriber_NoWait(key + "-changed");
        }
    }
}
