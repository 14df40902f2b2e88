using System;
using System.Linq;
using System.Threading;

namespace PhotoApp.Tool
{
    public static partial class ServerVersionHelper
    {
        /// <summary>
        /// The receiver thread that do_ext_aigc_server_success starts once: it takes the queued AI
        /// results of every group (oldest first) and handles them one at a time with
        /// when_aigc_result_come (download, then the page and group events). It runs in the
        /// background for the life of the program.
        /// </summary>
        private static void loop_receive_aigc_result()
        {
            Thread.CurrentThread.IsBackground = true;
            while (true)
            {
                try
                {
                    var ginfos = GlobalInfo.mergename_global_dict.Values.ToList();
                    ginfos.Add(GlobalInfo.Instance);
                    bool any = false;
                    foreach (var g in ginfos.Where(a => a != null).Distinct())
                    {
                        do_event_info ev = null;
                        lock (thead_loop_receive_aigc_reuslt_locker)
                        {
                            if (g.thead_loop_receive_aigc_reuslt_tasklst.Count > 0)
                            {
                                ev = g.thead_loop_receive_aigc_reuslt_tasklst[0];
                                g.thead_loop_receive_aigc_reuslt_tasklst.RemoveAt(0);
                            }
                        }
                        if (ev == null) continue;
                        any = true;
                        when_aigc_result_come(ev).Wait();
                    }
                    if (!any) Thread.Sleep(200);
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                    Thread.Sleep(1000);
                }
            }
        }
    }
}
