/*
 * Writes a trace of the print flow to the app log so a print button touch can be matched with the
 * print event that should follow it. Log is the single writer: it adds the current group number,
 * group uid, pay task id and AIGC task id, and copies the line to a per-group detail log when a
 * group is known. OnRawPointerPressed and MarkEventPrintStart share an Interlocked counter; a
 * touch inside a print button's bounds starts a 1500 ms watchdog that logs a timeout unless
 * MarkEventPrintStart has run in the meantime. UI snapshots are queued to the UI thread and
 * describe the elements registered under a fixed list of uicodes.
 */
using Newtonsoft.Json;
using PhotoApp.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;

namespace PhotoApp
{
    internal static class PrintFlowDiagnostics
    {
        private const string Prefix = "[PrintFlowDiag]";
        /// <summary>
        /// The uicodes whose elements are described in each snapshot; a code not yet present in the
        /// element map is written as &lt;not-created&gt;.
        /// </summary>
        private static readonly string[] TargetUiCodes = { "page-pay", "page_to_print", "curr_doprint", "img_curr_doprint", "s2-curr_doprint", "loading-when-prt", "loading-when-prt-init",
            "loading-when-aigcdoing", "container_modeback_prt_phoinit", "grid_pop_common" };
        /// <summary>
        /// Counts calls to MarkEventPrintStart; it is written and read through Interlocked because
        /// the watchdog reads it on a thread-pool thread.
        /// </summary>
        private static long eventPrintSequence;
        /// <summary>
        /// Numbers each raw touch that passes the visible-page check, so its pressed line can be
        /// matched with a later watchdog timeout line.
        /// </summary>
        private static long rawPrintTouchSequence;

        /// <summary>
        /// Never throws: any failure while building or writing the message is reduced to one
        /// prefixed error line. A null ginfo falls back to GlobalInfo.Instance.
        /// </summary>
        internal static void Log(string stage, GlobalInfoInst ginfo = null, string detail = null)
        {
            try
            {
                ginfo = ginfo ?? GlobalInfo.Instance;
                // Each id becomes an empty string when ginfo or an object along the chain is null,
                // so the message always carries all four keys.
                var groupNo = ginfo?.pho_group_set_filename?.curr_pho_group_no.ValStr() ?? string.Empty;
                var groupUid = ginfo?.curr_group_uid ?? string.Empty;
                var payTask = ginfo?.curr_pay_taskuid ?? string.Empty;
                var aiTask = ginfo?.curr_aigc_taskuid ?? string.Empty;
                var message = $"{Prefix} stage={stage.ValStr()} groupNo={groupNo} groupUid={groupUid} payTaskUid={payTask} aiTaskUid={aiTask}";
                if (!string.IsNullOrWhiteSpace(detail))
                    message += $" detail={{{detail}}}";

                Loger.info(message);
                // The group copy uses the key API-{groupNo}-{groupUid}; with groupNo "5" and no
                // uid the key is "API-5-", and with both empty nothing is copied.
                if (!string.IsNullOrWhiteSpace(groupNo) || !string.IsNullOrWhiteSpace(groupUid))
                    Loger.info_detail_group_api($"API-{groupNo}-{groupUid}", message);
            }
            catch (Exception ex)
            {
                Loger.info($"{Prefix} diagnostic-log-error={ex.Message}");
            }
        }

        /// <summary>
        /// Logs the request at once, then hands WriteUiSnapshot to the UI queue with the given
        /// delay, since XAML element properties must be read on the UI thread; only scheduling
        /// errors are caught here.
        /// </summary>
        internal static void LogUiSnapshot(string stage, GlobalInfoInst ginfo = null, int delayMilliseconds = 0)
        {
            Log(stage + "-snapshot-request", ginfo);
            try
            {
                StaticTool.begin_do_ui_directly_into_uwpqueue(() => WriteUiSnapshot(stage, ginfo), delayMilliseconds);
            }
            catch (Exception ex)
            {
                Log(stage + "-snapshot-schedule-error", ginfo, ex.ToString());
            }
        }

        private static void WriteUiSnapshot(string stage, GlobalInfoInst ginfo)
        {
            try
            {
                var details = new List<string>();
                foreach (var uicode in TargetUiCodes)
                {
                    // Separates codes that were never registered from codes registered with a null
                    // or empty list.
                    if (!UI_INST_Uwp.uielement_uiitem_uicode_fe.ContainsKey(uicode))
                    {
                        details.Add(uicode + "=<not-created>");
                        continue;
                    }

                    var elements = UI_INST_Uwp.uielement_uiitem_uicode_fe[uicode];
                    if (elements == null || elements.Count == 0)
                    {
                        details.Add(uicode + "=<empty>");
                        continue;
                    }

                    // Every element of a code gets its own entry labelled by position, such as
                    // curr_doprint#0 and curr_doprint#1.
                    for (var index = 0; index < elements.Count; index++)
                        details.Add(DescribeElement(uicode + "#" + index, elements[index]));
                }

                // All entries go into one log line, separated by " || ".
                Log(stage + "-snapshot", ginfo, string.Join(" || ", details));
            }
            catch (Exception ex)
            {
                Log(stage + "-snapshot-error", ginfo, ex.ToString());
            }
        }

        /// <summary>
        /// enabled is n/a for elements that are not Controls, since IsEnabled belongs to Control;
        /// sizes are rounded to one decimal place.
        /// </summary>
        private static string DescribeElement(string label, FrameworkElement fe)
        {
            if (fe == null) return label + "=<null>";
            var control = fe as Control;
            var item = fe.DataContext as uiitem_base;
            return label
                + "[type=" + fe.GetType().Name
                + ",id=" + (item?.id ?? string.Empty)
                + ",visibility=" + fe.Visibility
                + ",hit=" + fe.IsHitTestVisible
                + ",enabled=" + (control == null ? "n/a" : control.IsEnabled.ToString())
                + ",opacity=" + fe.Opacity
                + ",size=" + Math.Round(fe.ActualWidth, 1) + "x" + Math.Round(fe.ActualHeight, 1)
                + ",canvas=" + Canvas.GetLeft(fe) + "," + Canvas.GetTop(fe)
                + ",z=" + Canvas.GetZIndex(fe)
                + "]";
        }

        internal static void OnRawPointerPressed(PointerRoutedEventArgs e, Grid root)
        {
            try
            {
                // Touches are ignored unless some page_to_print element is visible, so ordinary
                // pages add no log lines.
                if (e == null || root == null || !IsPrintPageCreatedAndVisible()) return;
                var point = e.GetCurrentPoint(root).Position;
                // The hit item is the first uiitem_base DataContext found while walking up from
                // the original source.
                var hitItem = FindUiItem(e.OriginalSource as DependencyObject);
                var hitCode = hitItem?.uicode ?? string.Empty;
                var hitId = hitItem?.id ?? string.Empty;
                var insideAnyPrintButton = IsInsideAnyPrintButton(point, root, out string buttonBounds);
                var touchSequence = Interlocked.Increment(ref rawPrintTouchSequence);
                // Captured before the delay, so the watchdog can tell whether EVENT_print started
                // afterwards.
                var printSequenceAtTouch = Interlocked.Read(ref eventPrintSequence);
                Log("raw-pointer-pressed", detail: "touchSeq=" + touchSequence
                    + ",pointerId=" + e.Pointer.PointerId
                    + ",device=" + e.Pointer.PointerDeviceType
                    + ",point=" + Math.Round(point.X, 1) + "," + Math.Round(point.Y, 1)
                    + ",originalSource=" + (e.OriginalSource?.GetType().Name ?? "null")
                    + ",hitCode=" + hitCode
                    + ",hitId=" + hitId
                    + ",insidePrintButtonBounds=" + insideAnyPrintButton
                    + ",buttonBounds=" + buttonBounds);
                if (!insideAnyPrintButton) return;

                LogUiSnapshot("raw-touch-in-print-button-bounds");
                // Watchdog: if the counter still equals the captured value after 1500 ms, no
                // MarkEventPrintStart happened; for example, a captured 4 that is still 4 logs a
                // timeout, while 5 stays silent. Any print start in that window counts, not only
                // one caused by this touch.
                Task.Run(async () =>
                {
                    await Task.Delay(1500);
                    if (Interlocked.Read(ref eventPrintSequence) == printSequenceAtTouch)
                    {
                        Log("print-touch-watchdog-timeout", detail: "touchSeq=" + touchSequence
                            + ",reason=触摸坐标位于打印按钮范围内，但1500ms内未进入EVENT_print");
                        LogUiSnapshot("print-touch-watchdog-timeout");
                    }
                });
            }
            catch (Exception ex)
            {
                Log("raw-pointer-diagnostic-error", detail: ex.ToString());
            }
        }

        internal static void OnPrintButtonClickDispatch(uiitem_base item)
        {
            // Only the three print button codes are logged; eventCount is 0 when
            // events_after_click is null.
            if (item == null || !IsPrintButtonCode(item.uicode)) return;
            Log("print-button-click-dispatch", detail: "uicode=" + item.uicode + ",id=" + item.id + ",eventCount=" + (item.events_after_click?.Count ?? 0));
            LogUiSnapshot("print-button-click-dispatch");
        }

        internal static void MarkEventPrintStart(do_event_info evInfo, GlobalInfoInst ginfo)
        {
            // A watchdog started before this call sees the incremented value and stays silent.
            var printSequence = Interlocked.Increment(ref eventPrintSequence);
            Log("EVENT_print-start", ginfo, "printSeq=" + printSequence + ",eventId=" + (evInfo?.id ?? string.Empty) + ",space=" + (evInfo?.space_name ?? string.Empty));
        }

        internal static void LogPrintFile(string stage, string file, int count, GlobalInfoInst ginfo)
        {
            // length stays -1 when the path is blank, the file is missing or the check throws;
            // exceptions are swallowed so this logging does not interrupt the caller.
            var exists = false;
            var length = -1L;
            try
            {
                exists = !string.IsNullOrWhiteSpace(file) && File.Exists(file);
                if (exists) length = new FileInfo(file).Length;
            }
            catch { }
            Log(stage, ginfo, "file=" + file + ",exists=" + exists + ",length=" + length + ",count=" + count);
        }

        internal static void LogQueue(string stage, PrintQueueItemInfo item, PrintParamInfo pinfo, string extra = null)
        {
            // Printer fields prefer the explicit pinfo and fall back to the item's own pinfo;
            // printerType is -1 when neither has one.
            Log(stage, detail: "queueGuid=" + (item?.guid ?? string.Empty)
                + ",code=" + (item?.code ?? string.Empty)
                + ",groupUid=" + (item?.group_uid ?? string.Empty)
                + ",printRequestId=" + (item?.print_request_id ?? string.Empty)
                + ",historyReprint=" + (item?.is_history_reprint ?? false)
                + ",file=" + (item?.fname ?? string.Empty)
                + ",count=" + (item?.pcount ?? 0)
                + ",printerId=" + (pinfo?.id ?? item?.pinfo?.id ?? string.Empty)
                + ",printerType=" + (pinfo?.printer_type ?? item?.pinfo?.printer_type ?? -1)
                + ",printer=" + (pinfo?.printer_name ?? item?.pinfo?.printer_name ?? string.Empty)
                + (string.IsNullOrWhiteSpace(extra) ? string.Empty : "," + extra));
        }

        private static bool IsPrintPageCreatedAndVisible()
        {
            if (!UI_INST_Uwp.uielement_uiitem_uicode_fe.ContainsKey("page_to_print")) return false;
            var pages = UI_INST_Uwp.uielement_uiitem_uicode_fe["page_to_print"];
            // True if any registered page_to_print element is non-null and Visible.
            return pages != null && pages.Any(a => a != null && a.Visibility == Visibility.Visible);
        }

        /// <summary>
        /// Bounds come from transforming each visible button's origin into root coordinates and
        /// adding ActualWidth and ActualHeight; for example, origin 100,200 with size 80x40
        /// contains the point 150,220. Transform failures are written into boundsText instead of
        /// aborting the check.
        /// </summary>
        private static bool IsInsideAnyPrintButton(Point point, Grid root, out string boundsText)
        {
            var details = new List<string>();
            var inside = false;
            foreach (var uicode in new[] { "curr_doprint", "img_curr_doprint", "s2-curr_doprint" })
            {
                if (!UI_INST_Uwp.uielement_uiitem_uicode_fe.ContainsKey(uicode)) continue;
                foreach (var fe in UI_INST_Uwp.uielement_uiitem_uicode_fe[uicode] ?? new List<FrameworkElement>())
                {
                    try
                    {
                        if (fe == null || fe.Visibility != Visibility.Visible) continue;
                        var point0 = fe.TransformToVisual(root).TransformPoint(new Point(0, 0));
                        var bounds = new Rect(point0.X, point0.Y, fe.ActualWidth, fe.ActualHeight);
                        details.Add(uicode + "=" + Math.Round(bounds.X, 1) + "," + Math.Round(bounds.Y, 1) + "," + Math.Round(bounds.Width, 1) + "," + Math.Round(bounds.Height, 1));
                        if (bounds.Contains(point)) inside = true;
                    }
                    catch (Exception ex)
                    {
                        details.Add(uicode + "=<transform-error:" + ex.Message + ">");
                    }
                }
            }
            boundsText = string.Join(";", details);
            return inside;
        }

        /// <summary>
        /// Because DataContext is inherited in XAML, the nearest element usually already returns
        /// the item set on an ancestor. A failing GetParent ends the walk with null.
        /// </summary>
        private static uiitem_base FindUiItem(DependencyObject source)
        {
            var current = source;
            while (current != null)
            {
                var fe = current as FrameworkElement;
                var item = fe?.DataContext as uiitem_base;
                if (item != null) return item;
                try
                {
                    current = Windows.UI.Xaml.Media.VisualTreeHelper.GetParent(current);
                }
                catch
                {
                    current = null;
                }
            }
            return null;
        }

        private static bool IsPrintButtonCode(string code)
        {
            return code == "curr_doprint" || code == "img_curr_doprint" || code == "s2-curr_doprint";
        }
    }
}
