/*
 * Runs one image-generation job against a remote HTTP API for a given parameter set. DrawImg
 * submits the request body with retries, then polls a task-detail endpoint on a background task
 * until the job reports a final state or the wait limit passes, and finally downloads the
 * resulting image to a local file. The private helpers each do one step and report failure as a
 * false return plus a message rather than throwing. The token from the parameters goes in an
 * Auth-Token header on both API calls, and the sign returned by the submit call ties the polling
 * to that job.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace AI
{
    public class DrawHelper
    {

        /// <summary>
        /// Set once by the constructor; DrawImg rejects a null value before any network work.
        /// </summary>
        DrawParamInfo curr_param_info = null;
        string url_draw = Program.ApiUrl("https://ai.bravavex.com/aiapi/v1/draw");
        string url_draw_result = Program.ApiUrl("https://ai.bravavex.com/aiapi/v1/task/detail");

        /// <summary>
        /// One client per helper, shared by the submit call and every poll call.
        /// </summary>
        HttpClient httpClient = new HttpClient();

        public DrawHelper(DrawParamInfo pinfo)
        {
            curr_param_info = pinfo;
        }

        /// <summary>
        /// Returns true only if submission, polling and download all succeed; on failure msg holds
        /// the server or exception text, or a fallback text when that is blank.
        /// </summary>
        public bool DrawImg(out string msg)
        {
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
            string sendJsonBody = curr_param_info.jsonstr;
            string localFileName = curr_param_info.outLocalFile;

            // ----------1. 向服务器发起绘画请求

            string paintingSign = "";
            bool ok = false;

            Loger.info($"开始请求绘画任务");
            // Each failed attempt, including the third, is followed by a random pause of 300 to
            // 1199 ms, since the upper bound of Next is exclusive.
            for(int i = 0; i < 3; i++) //最多尝试3次
            {
                ok = _StartMakeDraw(curr_param_info.key, sendJsonBody, out msg, out paintingSign);
                if (ok)
                {
                    break;
                }
                int msec = new Random(DateTime.Now.Millisecond).Next(300, 1200);
                Loger.info($"请求绘画任务失败,{msec}毫秒后重新尝试");
                Thread.Sleep(msec);
            }


            if (!ok)
            {
                Loger.info($"请求绘画任务失败，{msg}");
                if (string.IsNullOrWhiteSpace(msg))
                {
                    msg = "请求绘画任务失败";
                }
                return false;
            }

            Loger.info("开始请求绘画成功");

            // -----2. 向服务器查询绘画任务的结果
            string outRstImgUrl = "";
            string outMsg = "";
            bool drawSuccess = false;
            var cts = new System.Threading.CancellationTokenSource();
            // Sleeps before each query, so the first query runs about two seconds after
            // submission. Errors caught inside _GetDrawResult make it return false, which only
            // leads to another poll; the loop ends on a final state, on an exception reaching this
            // catch, or on cancellation.
            var task = Task.Run(() =>
            {
                for (; ; )
                {
                    Thread.Sleep(2000);
                    if (cts.Token.IsCancellationRequested)
                    {
                        return;
                    }
                    try
                    {
                        bool resultDone = _GetDrawResult(curr_param_info.key, paintingSign,out drawSuccess, out outRstImgUrl, out outMsg);
                        if (resultDone)
                        {
                            return;
                        }
                    }
                    catch(Exception e)
                    {
                        outMsg = e.Message;
                        return;
                    }
                }

            }, cts.Token);


            // sec_maxwait is in seconds, so 120 waits 120000 ms; on timeout msg is the last poll's
            // message followed by the timeout text.
            if (!task.Wait(curr_param_info.sec_maxwait * 1000))
            {
                Loger.info($"等的绘画结果超时，不再等待：{paintingSign}");
                msg = $"{Volatile.Read(ref outMsg)} 绘画超时，不再等待";
                // Cancelling the token makes the polling loop stop before its next query.
                cts.Cancel();
                return false;
            }

            msg = outMsg;
            // A finished job counts as usable only with the success flag and a non-blank image
            // URL.
            ok = (drawSuccess && !string.IsNullOrWhiteSpace(outRstImgUrl));
            if (!ok)
            {
                Loger.info($" 查询绘画结果完成。查询结果为失败：{paintingSign},{msg}");
                if (string.IsNullOrWhiteSpace(msg))
                {
                    msg = "查询绘画结果，服务器返回处理失败";
                }
                return false;
            }

            Loger.info($"查询绘画结果完成。查询结果为成功，准备下载结果图片{paintingSign},{localFileName}");
            ok = _DownloadDrawing(outRstImgUrl, localFileName, out msg);
            Loger.info($"下载图片结束，下载结果为：{ok},{msg},{paintingSign},{localFileName}");
            return ok;
        }

        /// <summary>
        /// Loads the whole image into memory and then writes it, replacing any existing file at
        /// that path; any exception becomes msg and false.
        /// </summary>
        bool _DownloadDrawing(string imageUrl, string localFileName, out string msg)
        {
            msg = "";
            try
            {
                using (WebClient wc = new WebClient())
                {
                    byte[] imageBytes = wc.DownloadData(imageUrl);
                    File.WriteAllBytes(localFileName, imageBytes);
                }
                return true;
            }
            catch (Exception e)
            {
                msg = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Posts the caller's JSON unchanged and succeeds only when success is true, code is 0 and
        /// data.paintingSign is non-empty; the server's msg is returned either way.
        /// </summary>
        bool _StartMakeDraw(string key, string jsonBody, out string resultMsg, out string resultPaintingSign)
        {
            resultMsg = "";
            resultPaintingSign = "";

            try
            {
                var jsonRequest = new StringContent(jsonBody, Encoding.UTF8, "application/json");
                // 添加 http 头 
                var headers = jsonRequest.Headers;
                // The header is set on the request content, so each request carries the token
                // passed to this call.
                headers.Add("Auth-Token", key);

                Loger.info($"发送绘画请求..");
                var response = httpClient.PostAsync(url_draw, jsonRequest).Result;
                // A non-success HTTP status throws here and ends in the catch as a failed attempt.
                response.EnsureSuccessStatusCode();
                string jsonstrResp = response.Content.ReadAsStringAsync().Result;
                response.Dispose();

                Loger.info($"成功发送绘画请求，从服务器接收到数据："+ jsonstrResp);

                dynamic resultObj = JsonConvert.DeserializeObject(jsonstrResp);

                // 整体调用结果状态
                int status = (int)resultObj["code"];

                resultMsg += (string)(resultObj["msg"]);

                // 调用是否正确执行
                bool next_success = (bool)resultObj["success"];
                if (resultObj["data"] != null)
                {
                    resultPaintingSign = (string)(resultObj["data"]["paintingSign"]);
                }
                bool r = (next_success && status == 0 && !string.IsNullOrEmpty(resultPaintingSign));
                return r;
            }
            catch (Exception e)
            {
                Loger.error(e);
                resultMsg = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Returns true once the job is finished either way: code 0 (a missing code counts as 0),
        /// success true, progress 1, and state "success" or "fail".
        /// </summary>
        bool _GetDrawResult(string key, string taskid, out bool drawSuccess, out string imgUrl, out string msg)
        {
            msg = "";
            imgUrl = "";
            drawSuccess = false;

            try
            {
                var body = new { paintingSign = taskid , resolImg = false };
                string jsonbody = JsonConvert.SerializeObject(body);
                var jsonRequest = new StringContent(jsonbody, Encoding.UTF8, "application/json");
                // 添加 http 头 
                var headers = jsonRequest.Headers;
                headers.Add("Auth-Token", key);

                var response = httpClient.PostAsync(url_draw_result, jsonRequest).Result;
                response.EnsureSuccessStatusCode();
                string jsonstr = response.Content.ReadAsStringAsync().Result;
                response.Dispose();

                Loger.info($"查询绘画结果，从服务器收到数据：" + jsonstr);

                dynamic resultObj = JsonConvert.DeserializeObject(jsonstr);


                // 整体调用结果状态
                int status = (resultObj["code"] != null) ? ((int)resultObj["code"]) : 0;
                msg += (string)(resultObj["msg"]);

                // 调用是否正确执行
                bool next_success = (bool)resultObj["success"];

                // 绘画任务的实际处理结果
                string state = (resultObj["data"] != null) ? ((string)resultObj["data"]["state"]) : "";
                int progress = (resultObj["data"] != null)? ((int)resultObj["data"]["progress"]) : 0;

                // An audit value of 0 appends a text about a violating image to msg; a missing
                // data or audit field gives -1 and adds nothing.
                int audit = (resultObj["data"] == null || resultObj["data"]["audit"] == null) ? -1 : ((int)resultObj["data"]["audit"]);
                if(audit == 0)
                {
                    msg += "违规的图片";
                }


                imgUrl = (resultObj["data"] != null)? ((string)resultObj["data"]["imgUrl"] ):"";
                // "fail" is matched ignoring case but "success" only exactly; for example progress
                // 1 with state "FAIL" returns true, so polling stops, while drawSuccess stays
                // false.
                bool r = (status == 0 && next_success && progress == 1 && ((state ?? "") == "success" || (state ?? "").ToLower() == "fail"));

                // 是否已经绘画完成
                drawSuccess = (r && (state ?? "") == "success") ? !string.IsNullOrWhiteSpace(imgUrl) : false;

                return r;
            }
            catch (Exception e)
            {
                Loger.error(e);
                msg = e.Message;
                return false;
            }
        }
    }
}
