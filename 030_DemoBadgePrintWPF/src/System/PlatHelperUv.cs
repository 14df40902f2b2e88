/*
 * Fetches an upload token for the Qiniu storage service from the platform and caches it, and
 * builds platform URLs from two app settings. Both base URLs are read from configuration on first
 * use and kept in static fields. The static URL fields below call them during type initialization.
 * Get_QiniuToken returns the cached token while it is under 30 minutes old; otherwise it performs
 * a GET and parses the JSON reply.
 */
using Newtonsoft.Json;
using System;
using System.Timers;

namespace System
{
    /// <summary>
    /// 平台服务工具类
    /// </summary>
    internal class PlatHelperUv
    {
        /// <summary>
        /// The value comes from the plat-url setting with spaces and trailing slashes trimmed, so
        /// paths starting with a slash can be appended. A missing setting makes the Trim call
        /// throw.
        /// </summary>
        internal static string url_base
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_url_base))
                {
                    _url_base = System.Configuration.ConfigurationManager.AppSettings["plat-url"].Trim().TrimEnd('/');
                }
                return _url_base;
            }
        }
        private static string _url_base = null;

        internal static string url_base2
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_url_base2))
                {
                    _url_base2 = "https://" + System.Configuration.ConfigurationManager.AppSettings["plat-domain"].Trim().TrimEnd('/');
                }
                return _url_base2;
            }
        }
        private static string _url_base2 = null;

        #region 图片
        /// <summary>
        /// This is computed once at type initialization; {0} is the placeholder for the r query
        /// value.
        /// </summary>
        internal static string url_mobile_uploadimg = url_base2 + "/m/h5u?r={0}";
        #endregion

        #region 七牛Token
        private static string url_qiniu_token = url_base + "/cam/QiniuUploadToken"; 


        /// <summary>
        /// 当前七牛tk
        /// </summary>
        private static string qiniu_token = "";
        private static DateTime qiniu_token_time = DateTime.MinValue;
        /// <summary>
        /// 从平台获取七牛上传tok，30分钟内使用缓存
        /// </summary>
        /// <param name="rstToken"></param>
        /// <param name="errorMsg"></param> 
        /// <returns>成功返回true</returns>
        internal static bool Get_QiniuToken(out string rstToken, out string errorMsg)
        {
            rstToken = "";
            errorMsg = "";
            string retInfo = "";
            try
            {
                // The cached token is reused only when it is non-blank and was stored less than 30
                // minutes ago. The MinValue start time forces the first call to fetch.
                if ((DateTime.Now - qiniu_token_time).TotalMinutes < 30 && !string.IsNullOrWhiteSpace(qiniu_token))
                {
                    rstToken = qiniu_token;
                    return true;
                }

                PhotoApp.Tool.SecHelperUv.GetCommon(url_qiniu_token, "", out retInfo);

                if (string.IsNullOrEmpty(retInfo))
                {
                    LogerUv.error("get qiniu token error - empty:" + retInfo);
                    return false;
                }
                dynamic _jArray = JsonConvert.DeserializeObject(retInfo);
                errorMsg = (string)_jArray["msg"];
                // Both msg and token are copied out before success is checked, so a false return
                // may still carry what the reply contained.
                rstToken = (string)_jArray["token"];

                // A missing or false success field counts as failure and leaves the cache
                // unchanged.
                if (_jArray["success"] == null || (bool)_jArray["success"] == false)
                {
                    LogerUv.error("get qiniu token error:" + retInfo);
                    return false;
                }
                qiniu_token = rstToken;
                qiniu_token_time = DateTime.Now;
                return true;
            }
            catch (Exception ex)
            {
                LogerUv.error("向平台请求qntk发生了异常：" + ex?.ToString());
                if (!string.IsNullOrWhiteSpace(retInfo))
                {
                    LogerUv.error("接收到平台数据为：" + retInfo);
                }

                // Any exception, including a reply that is not JSON, ends here with the exception
                // message as errorMsg.
                errorMsg = ex.Message;
                return false;
            }
        } 
        #endregion
    }
}
