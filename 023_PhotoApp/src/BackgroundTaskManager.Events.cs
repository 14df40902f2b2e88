using PhotoApp.ModelsServer;
using System;

namespace PhotoApp
{
    /// <summary>
    /// The two handlers AddTaskToQueue_Aigc picks between: the AI pass of the current group is
    /// moved to the background (BackgroundTaskManager_Ai_1 / _Ai_2), which snapshot the session,
    /// wait for the results and go on to compose, print and upload.
    /// </summary>
    public partial class BackgroundTaskManager
    {
        /// <summary>
        /// AI 生成图全部完成（不在等待页）：二次AI的组交给第二段后台任务，其它交给第一段。
        /// </summary>
        internal static void EVENT_aigenimg_alls_done()
        {
            try
            {
                if (BackgroundTaskManager_Ai_2.IsSecondAi(GlobalInfo.Instance))
                    BackgroundTaskManager_Ai_2.AddTaskToQueue_Aigc();
                else
                    BackgroundTaskManager_Ai_1.AddTaskToQueue_Aigc();
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// 仍在等待页（AI 生成中）：本组的AI任务转入后台（二次AI的组交给第二段，其它交给第一段），打印页先预览第一组。
        /// </summary>
        internal static void EVENT_preview_ai_group_one()
        {
            EVENT_aigenimg_alls_done();
        }
    }
}
