/*
 * Submits a drawing job to a remote workflow API, polls it until it finishes and saves the
 * resulting image to a local file. DrawImg drives the flow: _StartMakeDraw posts the caller's JSON
 * with an Auth-Token header and returns a task id, with up to three attempts; a background task
 * then calls _GetDrawResult every two seconds until the job is reported finished; DrawImg waits
 * for that task for at most sec_maxwait seconds; finally _DownloadDrawing writes the image bytes
 * to outLocalFile. Each poll overwrites the static dataProgress, which is shared by every
 * instance.
 */
using AI;
using Newtonsoft.Json;
using System;
using System.Text;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace GALNEVIA
{
    /// <summary>
    /// 客户使用的绘画帮助类
    /// </summary>
    public class DrawHelperCustomer
    {
        /// <summary>
        /// 绘画进度
        /// </summary>
        public static double dataProgress = 0;

        /// <summary>
        /// Holds the key, request JSON, output path and wait limit that DrawImg reads; it may be
        /// null, and DrawImg then fails early.
        /// </summary>
        DrawParamInfo curr_param_info = null;

        private string url_draw_run = Program.ApiUrl("https://ai.paintservice.example/aiapi/workflow/run");

        private string url_draw_result = Program.ApiUrl("https://ai.paintservice.example/aiapi/workflow/task/detail");

        /// <summary>
        /// One client per instance, used for both the start request and every status query.
        /// </summary>
        private HttpClient httpClient = new HttpClient();

        public DrawHelperCustomer(DrawParamInfo pinfo)
        {
            curr_param_info = pinfo;
        }

        /// <summary>
        /// 绘图
        /// </summary>
        /// <param name="msg">返回的提示信息</param>
        /// <returns>绘画是否成(服务器调用成功,但是绘图不成功也会返回false)</returns>
        public bool DrawImg(out string msg)
        {
            // Every return path leaves msg non-null, so callers can always show it.
            msg = "";
            if (curr_param_info == null)
            {
                msg = "参数无效";
                return false;
            }

            if (string.IsNullOrWhiteSpace(curr_param_info.key))
            {
                msg = "APIToken无效";
                return false;
            }
            // The body is sent unchanged; this class does not build or validate it.
            var ai_api_body = curr_param_info.jsonstr;
            var path = curr_param_info.outLocalFile;

            var paintingSign = "";
            bool success;
            //请求绘画,失败重试2次
            success = false;
            // Three attempts in total; a pause follows every failed attempt, including the third.
            for (int i = 0; i < 3; i++)
            {
                success = this._StartMakeDraw(curr_param_info.key, ai_api_body, out msg, out paintingSign);
                if (success) break;
                // The pause is a random 300 to 1199 milliseconds.
                var randms = new Random(DateTime.Now.Millisecond).Next(300, 1200);
                Loger.info("请求绘画任务失败," + randms + "毫秒后重新尝试");
                Thread.Sleep(randms);
            }
            // msg keeps the server or exception text from the last attempt and falls back to a
            // generic text only when that is blank.
            if (success == false)
            {
                if (string.IsNullOrWhiteSpace(msg))
                {
                    msg = "请求绘画任务失败";
                }
                return false;
            }
            //查询绘画结果
            string outRstImgUrl = "";
            string outMsg = "";
            bool drawSuccess = false;//是否绘制成功
            // Cancellation is only checked at the top of each loop pass, so a query already
            // running is allowed to finish.
            CancellationTokenSource tokenSource = new CancellationTokenSource();
            var token = tokenSource.Token;
            // The lambda writes the captured locals drawSuccess, outRstImgUrl and outMsg through
            // out parameters; DrawImg reads them after the wait.
            var t = Task.Run(() =>
            {
                // Ends only when a query reports finished, when cancelled, or when an exception
                // escapes the query.
                while (true)
                {
                    //超时后不再查询
                    if (token.IsCancellationRequested)
                    {
                        return;
                    }
                    //等待2秒启动查询
                    Thread.Sleep(2000);

                    try
                    {
                        // A finished result is either success or failure; an unfinished result,
                        // including a query that failed and was caught inside _GetDrawResult,
                        // leads to another pass.
                        bool finished = this._GetDrawResult(curr_param_info.key, paintingSign, out drawSuccess, out outRstImgUrl, out outMsg);
                        if (finished) return; //绘图完成，成功失败都会返回
                    }
                    catch (Exception ex)
                    {
                        // _GetDrawResult catches its own errors, so this handler only stops the
                        // loop for exceptions that escape it.
                        outMsg = ex.Message;
                        return;
                    }
                }
            }, token);

            //启动任务并输出结果

            if (!t.Wait(curr_param_info.sec_maxwait * 1000)) //等待的最大时间
            {
                // The message carries the latest server text read by the polling task. For
                // example, with sec_maxwait of 60 the wait is 60000 ms, which allows about 30
                // two-second polls.
                msg = Volatile.Read(ref outMsg) + " 绘画超时，不再等待";
                // The loop then stops at its next check, after its current sleep and query.
                tokenSource.Cancel();
                return false;
            }

            // Wait returned true, so the task has ended and the captured results are final.
            msg = outMsg;

            //返回结果
            success = (drawSuccess == true) && string.IsNullOrWhiteSpace(outRstImgUrl) == false;
            // A finished job with state fail, or one with no image URL, reaches this branch.
            if (success == false)
            {
                if (string.IsNullOrWhiteSpace(msg))
                    msg = "查询绘画结果，服务器返回处理失败";
                return false;
            }

            //绘画成功
            //到这里，只代表已经成功获取到绘画地址，但是还没有下载图像到本地
            success = this._DownloadDrawing(outRstImgUrl, path, out msg);//下载绘画结果
            // Download errors replace msg with the exception text.
            return success;

        }

        /// <summary>
        /// 下载绘画结果
        /// </summary>
        /// <param name="imageUrl"></param>
        /// <param name="localFileName"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        private bool _DownloadDrawing(string imageUrl, string localFileName, out string msg)
        {
            msg = "";
            try
            {
                // The URL from the result query is used as returned, and any existing file at the
                // path is overwritten.
                using (WebClient wc = new WebClient())
                {
                    byte[] imageBytes = wc.DownloadData(imageUrl);
                    System.IO.File.WriteAllBytes(localFileName, imageBytes);
                }
                return true;
            }
            catch (Exception ex)
            {
                msg = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// 向服务器发起绘画请求
        /// </summary>
        /// <param name="key"></param>
        /// <param name="jsonBody"></param>
        /// <param name="resultMsg"></param>
        /// <param name="resultPaintingSign"></param>
        /// <returns></returns>
        private bool _StartMakeDraw(string key, string jsonBody, out string resultMsg, out string resultPaintingSign)
        {
            resultMsg = "";
            resultPaintingSign = "";

            //发起绘画
            try
            {
                StringContent httpContent = new StringContent(jsonBody, Encoding.UTF8, "application/json");
                // The key is sent as a content header, so each request must build new content.
                httpContent.Headers.Add("Auth-Token", key);
                Loger.info("发送绘画请求..");
                // Blocks on the async call; HTTP errors and a non-2xx status go to the catch
                // below.
                HttpResponseMessage response = httpClient.PostAsync(this.url_draw_run, httpContent).Result;
                response.EnsureSuccessStatusCode(); //如果不是200就抛出异常
                var responseText = response.Content.ReadAsStringAsync().Result;
                response.Dispose();
                Loger.info("成功发送绘画请求，从服务器接收到数据："+responseText);
                // Deserialization gives a JSON token tree, so indexers return null for missing
                // fields.
                dynamic obj = JsonConvert.DeserializeObject(responseText);

                int code = (int)obj["code"];
                resultMsg += (string)obj["msg"];
                // The outcome depends on the success field; a response without data still counts
                // as success, and the task id is then empty.
                if ((bool)obj["success"] == false) return false;

                resultPaintingSign = "";
                if (obj["data"] != null)
                    resultPaintingSign = (string)obj["data"]["taskId"];
                return true;
            }
            catch (Exception ex)
            {
                Loger.error(ex); 
                resultMsg = ex.Message;
                return false;
            }
        }

   /// <summary>
   /// 获取绘画的结果
   /// </summary>
   /// <param name="key"></param>
   /// <param name="taskid"></param>
   /// <param name="drawSuccess"></param>
   /// <param name="imgUrl"></param>
   /// <param name="msg"></param>
   /// <returns>绘画任务是否已完成</returns>
        private bool _GetDrawResult(string key, string taskid,out bool drawSuccess, out string imgUrl, out string msg)
        {
            msg = "";

            imgUrl = "";
            drawSuccess = false;

            //根据任务id查询绘画结果
            try
            {
                // The query body has a single taskId property.
                var json = JsonConvert.SerializeObject(new { taskId = taskid });

                StringContent httpContent = new StringContent(json, Encoding.UTF8, "application/json");
                httpContent.Headers.Add("Auth-Token", key);
                HttpResponseMessage response = httpClient.PostAsync(this.url_draw_result, httpContent).Result;
                response.EnsureSuccessStatusCode(); //如果不是200就抛出异常
                var responseText = response.Content.ReadAsStringAsync().Result;
                response.Dispose();
                Loger.info("查询绘画结果，从服务器收到数据：" + responseText);

                dynamic obj = JsonConvert.DeserializeObject(responseText);

                // A missing code counts as 0, which the completion check treats as acceptable.
                int code = obj["code"] == null ? 0 : (int)obj["code"];

                msg += (string)obj["msg"];

                bool success = (bool)obj["success"];

                // State is null or empty when data is missing, so the later comparisons use ?? "".
                string state = obj["data"] == null ? "" : (string)obj["data"]["state"];

                //绘画进度
                dataProgress = obj["data"] == null || obj["data"]["progress"] == 0 ? 0 : (double)obj["data"]["progress"];

                //图像审核结果
                int audit = obj["data"] == null || obj["data"]["audit"] == null ? -1 : (int)obj["data"]["audit"];

                //绘画完成后图片地址在data.files里面
                if (dataProgress == 1 && obj["data"] != null && obj["data"]["files"] != null && obj["data"]["files"].Count > 0)
                {
                    // Only the first file's url is used, and only when progress is exactly 1.
                    imgUrl = obj["data"]["files"][0]["url"];
                }

                //判断是否绘画完成，要么成功，要么失败
                bool done = code == 0 && success && dataProgress == 1 && ((state ?? "") == "success" || (state ?? "").ToLower() == "fail");
                // Completion needs code 0, success true, progress 1, and a state of success,
                // matched exactly, or fail in any case. For example, state FAIL with progress 1 is
                // finished but unsuccessful, while progress 0.5 leads to another poll.
                drawSuccess = done && (state ?? "") == "success" && string.IsNullOrWhiteSpace(imgUrl) == false;

                //图像是否违规
                if (audit == 0)
                {
                    // An audit value of 0 only adds text to the message; it does not change done
                    // or drawSuccess.
                    msg += "违规的图片";
                }

                // done, not drawSuccess, tells the polling loop whether to stop.
                return done;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                msg = ex.Message;
                return false;
            }
        }
    }
}
