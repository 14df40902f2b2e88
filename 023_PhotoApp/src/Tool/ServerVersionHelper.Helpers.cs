using System;
using System.Linq;
using System.Text;
using System.Windows;
using PhotoApp.Enums;
using PhotoApp.ModelsServer;
using PhotoApp.V3_X64_Uwp.ModelsServer.ApiModels;

namespace PhotoApp.Tool
{
    public static partial class ServerVersionHelper
    {
        /// <summary>
        /// Ends a failed step: the step log and the diagnostics go to the group's API log, the
        /// error is reported (Report_Error_InGroup), the user sees userMsg as a message and, with
        /// showMessageBox, in a message box titled title. logToWebView also writes the log to the
        /// general log, which the web log page reads.
        /// </summary>
        private static void LogErrorWithDetails(StringBuilder detailedLog, string group_code, string group_uid, ApiErrorDiagnostics diag, string userMsg, string title, bool showMessageBox = false, bool logToWebView = false)
        {
            try
            {
                detailedLog?.AppendLine($"[错误] {diag?.ErrorType}: {diag?.ErrorMessage}");
                Loger.info_detail_group_api($"API-{group_code}-{group_uid}", detailedLog?.ToString());
                if (logToWebView) Loger.error(detailedLog?.ToString());
                if (diag != null)
                {
                    diag.InnerExceptionMessage = diag.InnerExceptionMessage ?? detailedLog?.ToString();
                    Step_Watch.Report_Error_InGroup(group_code, diag);
                }
                MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Error, userMsg);
                if (showMessageBox)
                {
                    StaticTool.begin_do_ui(Application.Current.MainWindow, () =>
                    {
                        MessageBoxExt.Show(userMsg, title, MessageBoxButton.OK, MessageBoxImage.Error);
                    });
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// With exactly one valid style on the platform and none selected yet, that style is the
        /// current style ("curr-ai-style-param-name"), as the single-style start page sets it.
        /// </summary>
        private static void correct_single_style(GlobalInfoInst glbinfo)
        {
            if (glbinfo == null) glbinfo = GlobalInfo.Instance;
            if (get_all_validstyle_count() != 1) return;
            if (!string.IsNullOrWhiteSpace(StaticTool.Get(glbinfo.key_val_dict, "curr-ai-style-param-name"))) return;
            if (GlobalInfo.curr_print_style_lst == null || !GlobalInfo.curr_print_style_lst.ContainsKey("")) return;
            var first = GlobalInfo.curr_print_style_lst[""].FirstOrDefault();
            if (first != null) glbinfo.key_val_dict["curr-ai-style-param-name"] = first.aistyle_id;
        }

        /// <summary>
        /// 刷新拍照页上的后台任务信息（任务列表与预览图按当前任务状态刷新）。
        /// </summary>
        private static void GetPhotoPage_BackgroupdTaskInfo(string mergename)
        {
            MsgManager.PublishMsgToSubscriber_NoWait("refresh_taskstatus", mergename);
        }
    }
}
