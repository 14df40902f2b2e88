/*
 * Decides whether an AI result with several images goes to a pick-one selection step. Both methods
 * test the same conditions: a non-blank ImgUrl, more than one AiimgList entry, the common setting
 * "enable-ai-rst-mul-slt-one" equal to "1", a true "page_slt_printtmplat" flag, and equal
 * "{mergename}" results for ginfo and GlobalInfo.Instance. NeedMultiSltOne also publishes an
 * asynchronous event when the answer is true, while NeedMultiSltOne_OnlyGet only reports it.
 */
using PhotoApp.Enums;
using PhotoApp.Tool;
using System;
namespace PhotoApp.ModelsServer
{
    internal class AiMultiResultHelper
    {
        #region 服装 AI 背景+人像：大模型返回多图时进入「二选一」清单（与 UI 布局选单页并行展示）
        /// <summary>
        /// 与通知 UI 中的 <c>page_slt_printtmplat</c>（选 1 人 2 背景）是同一套展示目标：
        /// AI 返回多图且当前任务主模板方案（可能为「正式+美颜预览」合并）且开启配置时，走二选一并不写入排版合并。
        /// </summary>
        public static bool NeedMultiSltOne(GcResult rst, bool rst_success, GlobalInfoInst ginfo)
        {
            try
            {
                // The && chain short-circuits, so ContainsKey runs before the indexer and a
                // missing key gives false instead of throwing.
                bool need = !string.IsNullOrWhiteSpace(rst.ImgUrl)
                    && rst.AiimgList != null
                    && rst.AiimgList.Length > 1
                    && CfgHelper.GetCommonSetVal("enable-ai-rst-mul-slt-one", "") == "1"
                    && UI_INST_Uwp.code_visible_dict.ContainsKey("page_slt_printtmplat")
                    && UI_INST_Uwp.code_visible_dict["page_slt_printtmplat"]
                    && FileNameHelper.GetFmtName("{mergename}", "", ginfo)
                       == FileNameHelper.GetFmtName("{mergename}", "", GlobalInfo.Instance);
                if (need)
                {
                    // The event is published asynchronously, so true is returned without waiting
                    // for any subscriber.
                    MsgManager.PublishMsgAsyn(PubMsgType.DoEventCommon, new do_event_info
                    {
                        do_event = eventtype.event_ext,
                        event_ext_name = "aigc-server-success-mul-to-slt",
                        subscriber_data = new object[] { rst, rst_success, ginfo }
                    });
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                // Any exception, such as a null rst throwing on rst.ImgUrl, is logged and reported
                // as no selection needed.
                Loger.error(ex);
                return false;
            }
        }


        public static bool NeedMultiSltOne_OnlyGet(PhotoApp.Tool.GcResult rst, bool rst_success, GlobalInfoInst ginfo)
        {
            try
            {
                bool need = !string.IsNullOrWhiteSpace(rst.ImgUrl)
                    && rst.AiimgList != null
                    && rst.AiimgList.Length > 1
                    && CfgHelper.GetCommonSetVal("enable-ai-rst-mul-slt-one", "") == "1"
                    && UI_INST_Uwp.code_visible_dict.ContainsKey("page_slt_printtmplat")
                    && UI_INST_Uwp.code_visible_dict["page_slt_printtmplat"]
                    && FileNameHelper.GetFmtName("{mergename}", "", ginfo)
                       == FileNameHelper.GetFmtName("{mergename}", "", GlobalInfo.Instance);
                if (need)
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return false;
            }
        }
        #endregion
    }
}
