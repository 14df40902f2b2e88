/*
 * Blocks a worker for up to 15 minutes until a pushed JSON message carrying its task uid arrives,
 * then reports the URL it contains. do_work adds a WaitAiVideoTaskInfo to the shared DataCache
 * list, polls it every 2 seconds under the shared lock, and removes it when it finishes.
 * IsMatchWaitedVideo handles an incoming message by writing it into each waiting entry whose
 * taskuid matches, which ends that poll.
 */
using Newtonsoft.Json;
using PhotoApp.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PhotoApp.ModelsServer
{
    class Step_WaitAiResult
    {
        public static bool do_work(string taskuid, Models.EphonumInfo epho_info, out string wait_video_url_rst)
        {
            wait_video_url_rst = string.Empty;
            // The entry starts with empty rstjson, and a whitespace-only value still counts as no
            // result.
            WaitAiVideoTaskInfo waitaitask = new WaitAiVideoTaskInfo() { done = false, rstjson = string.Empty, taskuid = taskuid };
            try
            {

                // Registering before the loop starts lets IsMatchWaitedVideo find this entry as
                // soon as it polls.
                lock (DataCache.wait_aivideo_taskuid_locker)
                {
                    DataCache.wait_aivideo_taskuid.Add(waitaitask);
                }

                DateTime starttime = DateTime.Now;
                WaitAiVideoTaskInfo rst = null;
                // With a 2-second sleep per pass, this gives roughly 450 checks before it times
                // out.
                while (DateTime.Now - starttime < TimeSpan.FromMinutes(15))
                {
                    System.Threading.Thread.Sleep(2000);
                    // Reads rstjson under the same lock that IsMatchWaitedVideo writes under.
                    lock (DataCache.wait_aivideo_taskuid_locker)
                    {
                        if (!string.IsNullOrWhiteSpace(waitaitask.rstjson))
                            rst = waitaitask;
                    }

                    if (rst != null)
                    {
                        break;
                    }
                }

                if (rst != null)
                {
                    // Missing fields or failed casts in arguments[0].data throw and end in the
                    // catch block, which reports failure.
                    dynamic obj = JsonConvert.DeserializeObject<dynamic>(rst.rstjson);
                    //拿到相关数据
                    dynamic rst_data = obj.arguments[0].data;
                    int rst_lst_idx = (int)rst_data["LstIdx"];
                    int rst_groupele_idx = (int)rst_data["EleIdx"];
                    string url_rst = (string)rst_data["ImgUrl"];
                    //暂时先只考虑生成1条任务的情况
                    wait_video_url_rst = url_rst;

                    // A return value of 2 means cancelled, and the method returns false even
                    // though wait_video_url_rst is already set.
                    if (Step_Watch.Success_WaitVideoAfterEphoLast(epho_info.mergename, url_rst, "", "成功等到了ai视频结果：" + url_rst) == 2)
                    {
                        Loger.info(epho_info.mergename + " 任务被取消了，不再继续执行");
                        return false;
                        //取消操作后跳出处理
                    }

                    return true;
                }
                else
                {
                    Step_Watch.Failed_WaitVideoAfterEphoLast(epho_info.mergename, "", "", "等待ai视频结果超时");
                    return false;
                }
            }
            catch (Exception ex)
            {
                Step_Watch.Failed_WaitVideoAfterEphoLast(epho_info.mergename, "", "", "等待ai视频结果异常：" + ex.Message);
                Loger.error(ex);
                return false;
            }
            finally
            {
                // Runs after success, timeout, cancel or exception, so no waiter stays in the
                // shared list.
                lock (DataCache.wait_aivideo_taskuid_locker)
                {
                    DataCache.wait_aivideo_taskuid.Remove(waitaitask);
                }
            }
        }

        internal static bool IsMatchWaitedVideo(string jsonmsg, dynamic rstinfo)
        {
            var taskid = "";
            var groupuid = "";
            try
            {
                // If either read fails, the error is swallowed and the value stays empty; an empty
                // groupuid makes the method return false.
                taskid = rstinfo.arguments[0]["vtaskUid"];

                groupuid = rstinfo.arguments[0]["taskUid"];
            }
            catch (Exception)
            {

            }

            if (!string.IsNullOrWhiteSpace(groupuid))
            {
                Loger.info("socket", $"收到合成成功推送的视频-taskuid，准备继续视频相关的流程处理:{taskid},groupid:{groupuid}");
                //找到并控制相关的轮循结束。
                lock (DataCache.wait_aivideo_taskuid_locker)
                {
                    // Matching uses taskUid, not vtaskUid, and every entry with that uid gets the
                    // message.
                    var finds = DataCache.wait_aivideo_taskuid.Where(a => a.taskuid == groupuid).ToList();
                    foreach (var item in finds)
                    {
                        item.rstjson = jsonmsg;
                    }

                    if (finds.Count > 0)
                        return true;
                }
            }
            return false;
        }
    }
}
