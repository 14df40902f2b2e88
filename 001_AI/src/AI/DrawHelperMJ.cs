/*
 * Submits a drawing job described by a JSON body to a remote API, polls for its result and saves
 * the finished image to a local file. DrawImg drives the sequence: it tries _StartMakeDraw up to
 * three times to get a paintingSign, then runs a background loop that passes that sign to
 * _GetDrawResult every two seconds until the server reports a finished state, and finally hands
 * the image URL to _DownloadDrawing. The parameter object supplies the token, request body, output
 * path and wait limit, and one HttpClient serves every request. Each step reports failure through
 * a false return and an out message rather than by throwing.
 */
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace AI
{
    public class DrawHelperMJ
    {
        /// <summary>
        /// Set only by the constructor; DrawImg returns false at once when it is null.
        /// </summary>
        DrawParamInfo curr_param_info = null;
        string url_draw = Program.ApiUrl("https://ai.huashi6.com/aiapi/v1/mj/draw");
        string url_draw_result = Program.ApiUrl("https://ai.huashi6.com/aiapi/v1/mj/task/progress");

        /// <summary>
        /// One client per helper instance, reused for the submit request and every poll.
        /// </summary>
        HttpClient httpClient = new HttpClient();

        public DrawHelperMJ( DrawParamInfo pinfo)
        {
            curr_param_info = pinfo;
        }
        public bool DrawImg(out string msg)
        {
            msg = "";
            if (curr_param_info == null)
            {
                msg = "参数无效";
                return false;
            }

            if(string.IsNullOrWhiteSpace(curr_param_info.key))
            {
                msg = "APIToken无效";
                return false;
            }

            var fullOutputFilePathName = curr_param_info.outLocalFile;

            string paintingSign = "";

            bool bRet = false;
            // Stops at the first attempt that yields a sign; after a failed attempt, including the
            // third, it waits a random 300 to 1199 ms, since the upper bound of Next is exclusive.
            // msg keeps the message from the last attempt.
            for(int i=0;i<3;i++)
            { 
                bRet = _StartMakeDraw(curr_param_info.key, curr_param_info.jsonstr, out msg,out paintingSign);
                if(bRet)
                {
                    break;
                }

                int ms = new Random(DateTime.Now.Millisecond).Next(300, 1200);
                Loger.info("请求绘画任务失败," + ms.ToString() +"毫秒后重新尝试");

                System.Threading.Thread.Sleep(ms);
            }
            if (!bRet)
            {
                if(string.IsNullOrWhiteSpace(msg))
                {
                    msg = "请求绘画任务失败";
                }
                return false;
            }


            string outRstImgUrl = "";
            string outMsg = "";
            bool drawSuccess = false;
            CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
            CancellationToken ct = cancellationTokenSource.Token;

            // The loop sleeps before each query, so the first query comes two seconds after
            // submission. It ends when _GetDrawResult returns true, when a call throws, or when
            // the token is cancelled; a false return, including one from an exception caught
            // inside _GetDrawResult, keeps it polling.
            var task = Task.Run(() =>
            {
                while (true)
                {
                    System.Threading.Thread.Sleep(2000);
                    if (ct.IsCancellationRequested)
                        return;
                    try
                    {
                        var resultDone = _GetDrawResult(curr_param_info.key, paintingSign, out drawSuccess, out outRstImgUrl, out outMsg);
                        if (resultDone == true)
                            return;
                    }
                    catch (System.Exception e)
                    {
                        outMsg = e.Message;
                        return;
                    }
                }
            }, ct);

            // sec_maxwait is in seconds: a value of 120 waits 120000 ms. After a timeout the
            // cancelled token is seen only when the loop wakes from its current sleep.
            bool bTimeout = !task.Wait(curr_param_info.sec_maxwait  * 1000);
            msg = outMsg;
            if (bTimeout)
            {
                msg += " 绘画超时，不再等待";
                cancellationTokenSource.Cancel();
                return false;
            }

            // A finished task whose state is "fail", or one that reports success with a blank URL,
            // ends here.
            bRet = drawSuccess && !string.IsNullOrWhiteSpace(outRstImgUrl);
            if (!bRet)
            {
                if (string.IsNullOrWhiteSpace(msg))
                    msg = "查询绘画结果，服务器返回处理失败";
                return false;
            }

            // msg is replaced by the download result and is empty on success.
            bRet = _DownloadDrawing( outRstImgUrl  , fullOutputFilePathName,out msg);

            return bRet;
        }



        /// <summary>
        /// DownloadData holds the whole image in memory before WriteAllBytes creates or overwrites
        /// the target file.
        /// </summary>
        private bool _DownloadDrawing(string imageUrl, string localFileName, out string msg)
        {
            msg = "";
            try
            {
                using (System.Net.WebClient mywebclient = new System.Net.WebClient())
                {
                    byte[] Bytes = mywebclient.DownloadData(imageUrl);
                    System.IO.File.WriteAllBytes(localFileName, Bytes);
                }

                return true;
            }
            catch (System.Exception e)
            {
                msg = e.Message;
                return false;
            }
        }

        private bool _StartMakeDraw(string key, string jsonBody,out string resultMsg,out string resultPaintingSign)
        {
            resultMsg = "";
            resultPaintingSign = "";
            try
            {
                var httpContent = new StringContent(jsonBody, Encoding.UTF8, "application/json");
                HttpContentHeaders headers = httpContent.Headers;
                // The token travels as an Auth-Token header on the request content.
                headers.Add("Auth-Token", key);

                Loger.info("发送绘画请求..");

                HttpResponseMessage response = httpClient.PostAsync(url_draw, httpContent).Result;
                // A non-success HTTP status throws, and the catch below turns that into false with
                // the exception text, so DrawImg retries.
                response.EnsureSuccessStatusCode();
                var res = response.Content.ReadAsStringAsync().Result;
                response.Dispose();

                Loger.info("成功发送绘画请求，从服务器接收到数据：" + res);

                dynamic obj = JsonConvert.DeserializeObject(res);
                // A missing code field makes this cast throw, which also ends in false.
                int code = (int)obj["code"];

                resultMsg += (string)obj["msg"];

                bool success = (bool)obj["success"];

                if (obj["data"] != null)
                    resultPaintingSign = (string)obj["data"]["paintingSign"];


                // All three conditions must hold: a reply with success true and code 0 but no data
                // leaves the sign empty and returns false.
                bool bRet = success && code == 0 && !string.IsNullOrEmpty(resultPaintingSign);
                return bRet;
            }
            catch (Exception e)
            {
                Loger.error(e);
                resultMsg = e.Message;
                return false;
            }
        }

        private bool _GetDrawResult(string key, string taskid, out bool drawSuccess, out string imgUrl,out string msg)
        {
            msg = "";
            imgUrl = "";
            drawSuccess = false;

            try
            {
                string jsonBody = JsonConvert.SerializeObject(new { paintingSign = taskid, urlOnly = false });
                var httpContent = new StringContent(jsonBody, Encoding.UTF8, "application/json");
                HttpContentHeaders headers = httpContent.Headers;
                headers.Add("Auth-Token", key);

                HttpResponseMessage response = httpClient.PostAsync(url_draw_result, httpContent).Result;
                response.EnsureSuccessStatusCode();
                var res = response.Content.ReadAsStringAsync().Result;
                response.Dispose();

                Loger.info("查询绘画结果，从服务器收到数据：" + res);

                dynamic obj = JsonConvert.DeserializeObject(res);

                var fieldCode = obj["code"];
                // Unlike the submit reply, a missing code here counts as 0.
                int code = fieldCode == null ? 0 : (int)fieldCode;

                msg += (string)obj["msg"];

                bool success = (bool)obj["success"];

                var fieldData = obj["data"];
                //成功状态  默认 fail =失败，success=成功
                string state = fieldData != null ? (string)fieldData["state"] : "";
                int progressComplete = 0;
                // Only the exact string "100%" counts as complete; "99%" leaves progressComplete
                // at 0, so polling continues.
                if (fieldData != null && fieldData["progress"] != null && (string)fieldData["progress"] == "100%" )
                    progressComplete = 1;


                var fieldAudit = fieldData != null ? fieldData["audit"] : null;
                int audit = fieldAudit != null ? (int)fieldAudit : -1;
                //结果图的url
                imgUrl = fieldData != null ? (string)fieldData["imgUrl"] : "";

                // The task counts as finished only when code is 0, success is true, progress is
                // complete and state is "success" or, ignoring case, "fail". For example, progress
                // "100%" with state "running" returns false.
                var bRet = code == 0 && success && progressComplete==1 &&   ((state ?? "") == "success" || (state ?? "").ToLower() == "fail");

                // True only on a finished task whose state is exactly "success" and whose URL is
                // not blank.
                drawSuccess = (state ?? "") == "success" && !string.IsNullOrWhiteSpace(imgUrl);
                if (bRet == false)
                {
                    drawSuccess = false;
                }

                return bRet;
            }
            catch (System.Exception e)
            {
                // Returning false here keeps the polling loop in DrawImg querying until it times
                // out.
                Loger.error(e);
                msg = e.Message;
                return false;
            }

        }

    }
}
