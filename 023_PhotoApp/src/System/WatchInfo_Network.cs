/*
 * Turns each finished upload or download into a bytes-per-second sample, keeps the samples in two
 * static lists, and analyzes the whole history after every new sample. The writers store the
 * analysis as strings in GlobalInfo.key_val_dict under "network-speed-upload-*" or
 * "network-speed-download-*" keys. They then publish "refresh_network_upload" or
 * "refresh_network_download". OnRefreshNetworkSpeed reads those keys back, builds one display line
 * for both directions, and shows a warning when the matching has-warning key is "true". The
 * dictionary is the only link between recording and display, so key names must match exactly on
 * both sides.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace System 
{
    /// <summary>
    /// Holds only static state. Nothing in this class removes entries, so both lists grow with
    /// every transfer, and each analysis copies the full history.
    /// </summary>
    internal class Step_Watch_Network
    {
        /// <summary>
        /// Samples are appended in arrival order, so the newest is last. AnalyzeNetworkSpeed
        /// depends on that order when it takes the trailing windows. The download list reuses the
        /// same struct type.
        /// </summary>
        internal static List<WatchInfo_Network_Upload> lst_upload = new List<WatchInfo_Network_Upload>();
        internal static List<WatchInfo_Network_Upload> lst_download = new List<WatchInfo_Network_Upload>();
        /// <summary>
        /// Each list has its own lock, so recording an upload never waits on a download that is
        /// being recorded.
        /// </summary>
        private static object Add_One_Upload_Locker = new object();
        private static object Add_One_Download_Locker = new object();
        
        /// <summary>
        /// 网络速度基准统计窗口大小（最近N次数据，不含当前一次）
        /// </summary>
        private const int REFERENCE_WINDOW_COUNT = 15;
        
        /// <summary>
        /// 网络速度基准统计窗口时间（分钟，作为参考，但优先按次数统计）
        /// </summary>
        private const int REFERENCE_WINDOW_MINUTES = 10;
        
        /// <summary>
        /// 连续异常检测次数（连续N次速度低于阈值才预警）
        /// </summary>
        private const int TREND_CHECK_COUNT = 10;
        
        /// <summary>
        /// 速度下降阈值（相对于基准速度的下降百分比，0.5表示下降50%）
        /// </summary>
        private const double SPEED_DEVIATION_THRESHOLD = 0.5;
        
        /// <summary>
        /// 最低可接受的上传速度（字节/秒，大约50KB/s，低于此速度视为严重异常）
        /// </summary>
        private const double MIN_ACCEPTABLE_SPEED_UPLOAD = 50 * 1024; // 50KB/s
        
        /// <summary>
        /// 最低正常上传速度（字节/秒，大约500KB/s）
        /// </summary>
        private const double MIN_NORMAL_SPEED_UPLOAD = 500 * 1024; // 500KB/s
        
        /// <summary>
        /// 最低可接受的下载速度（字节/秒，大约100KB/s，低于此速度视为严重异常）
        /// </summary>
        private const double MIN_ACCEPTABLE_SPEED_DOWNLOAD = 100 * 1024; // 100KB/s
        
        /// <summary>
        /// 最低正常下载速度（字节/秒，大约1MB/s）
        /// </summary>
        private const double MIN_NORMAL_SPEED_DOWNLOAD = 1024 * 1024; // 1MB/s

        //添加上传部分的统计
        internal static void Add_One_Upload(string path_local, string path_url, long use_millsec)
        {
            // A missing local file makes FileInfo.Length throw, and a failure while publishing
            // also throws. Either is only logged, and the transfer code that called this
            // continues.
            try
            {
                // The byte count comes from the local source file on disk, so the file must still
                // exist when this is called.
                long file_len = new System.IO.FileInfo(path_local).Length;
                // Speed is bytes divided by seconds. For example, 2,097,152 bytes in 4000 ms gives
                // 2,097,152 / 4.0 = 524,288 B/s, shown as 512.00 KB/s. A zero duration gives
                // double infinity, or NaN for an empty file.
                WatchInfo_Network_Upload one = new WatchInfo_Network_Upload()
                {
                    add_time = System.DateTime.Now, 
                    path_local = path_local, 
                    path_url = path_url, 
                    use_millsec = use_millsec, 
                    bs_len = file_len, 
                    speed = (double)file_len / ((double)use_millsec * 0.001)
                };
                // The sample is added under the same lock that guards the snapshot below, so a
                // concurrent upload never sees the list in the middle of a change.
                lock (Add_One_Upload_Locker)
                {
                    lst_upload.Add(one);
                }
                
                // 获取当前速度
                double currentSpeed = one.speed;
                
                // 计算总平均值（所有数据的平均，用于显示）
                List<double> speeds;
                // The analysis gets a copied list of speeds taken under the lock, so later appends
                // by other threads cannot change it while it is being read.
                lock (Add_One_Upload_Locker)
                {
                    speeds = lst_upload.Select(item => item.speed).ToList();
                }
                // Passing true selects the upload floor of 50 KB/s for the warning checks.
                NetworkSpeedAnalysisResult analysisResult = AnalyzeNetworkSpeed(speeds, currentSpeed, true);
                
                // The snapshot contains at least the sample just added, so the keys are normally
                // written and the refresh is published.
                if (speeds.Count > 0)
                {
                    // Values are stored with double.ToString() in the current culture.
                    // FormatSpeedStr parses them back with double.TryParse, so both sides rely on
                    // the same culture settings.
                    GlobalInfo.key_val_dict["network-speed-upload-max"] = analysisResult.MaxSpeed.ToString();
                    GlobalInfo.key_val_dict["network-speed-upload-min"] = analysisResult.MinSpeed.ToString();
                    GlobalInfo.key_val_dict["network-speed-upload-avg"] = analysisResult.AbsoluteAvgSpeed.ToString();
                    GlobalInfo.key_val_dict["network-speed-upload-avg-valid"] = analysisResult.ValidAvgSpeed.ToString();
                    // This "reference-avg" key receives the filtered reference average
                    // (ValidReferenceAvgSpeed), not ReferenceAvgSpeed. It stays 0 while fewer than
                    // three earlier positive samples exist.
                    GlobalInfo.key_val_dict["network-speed-upload-reference-avg"] = analysisResult.ValidReferenceAvgSpeed.ToString();
                    GlobalInfo.key_val_dict["network-speed-upload-current"] = analysisResult.CurrentSpeed.ToString();
                    // This is either the run length that triggered the warning or the broader
                    // deviation run computed at the end of AnalyzeNetworkSpeed.
                    GlobalInfo.key_val_dict["network-speed-upload-trend-abnormal-count"] = analysisResult.ConsecutiveAbnormalCount.ToString();
                    
                    // 预警信息
                    if (analysisResult.ShouldWarn && !string.IsNullOrEmpty(analysisResult.WarningMessage))
                    {
                        // 预警消息中包含文件路径信息，方便排查
                        string warningMsgWithFile = analysisResult.WarningMessage + $"\n• 文件路径：{path_url}";
                        // The warning keys are filled only when ShouldWarn is set and a message
                        // exists. The stored message gets the remote path appended.
                        GlobalInfo.key_val_dict["network-speed-upload-warning-type"] = analysisResult.WarningType;
                        GlobalInfo.key_val_dict["network-speed-upload-warning-message"] = warningMsgWithFile;
                        GlobalInfo.key_val_dict["network-speed-upload-warning-title"] = analysisResult.WarningTitle ?? "";
                        GlobalInfo.key_val_dict["network-speed-upload-has-warning"] = "true";
                    }
                    else
                    {
                        // Clearing every warning key when there is no warning stops
                        // CheckAndShowWarning from showing a stale warning on the next refresh.
                        GlobalInfo.key_val_dict["network-speed-upload-has-warning"] = "false";
                        GlobalInfo.key_val_dict["network-speed-upload-warning-type"] = "";
                        GlobalInfo.key_val_dict["network-speed-upload-warning-message"] = "";
                        GlobalInfo.key_val_dict["network-speed-upload-warning-title"] = "";
                    }

                    // The refresh is published only after every key is written, so a subscriber
                    // that calls OnRefreshNetworkSpeed reads a complete set for this sample.
                    MsgManager.PublishMsgToSubscriber_NoWait("refresh_network_upload");
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the recording silently after logging, and the keys may then
                // be only partly updated.
                Loger.error(ex);
            }
        }

        //添加下载部分的统计
        internal static void Add_One_Download(string path_url, string path_local, long use_millsec)
        {
            // This is the download counterpart of Add_One_Upload. Note that the remote path comes
            // first and the local path second.
            try
            {
                // The length is read from the file already written locally, so the download must
                // be complete on disk before this call.
                long file_len = new System.IO.FileInfo(path_local).Length;
                // The formula is the same as for uploads. For example, 1,048,576 bytes in 500 ms
                // gives 2,097,152 B/s, shown as 2.00 MB/s.
                WatchInfo_Network_Upload one = new WatchInfo_Network_Upload()
                {
                    add_time = System.DateTime.Now, 
                    path_local = path_local, 
                    path_url = path_url, 
                    use_millsec = use_millsec, 
                    bs_len = file_len, 
                    speed = (double)file_len / ((double)use_millsec * 0.001)
                };
                // The download lock is separate from the upload lock, so the two directions never
                // block each other.
                lock (Add_One_Download_Locker)
                {
                    lst_download.Add(one);
                }
                
                // 获取当前速度
                double currentSpeed = one.speed;
                
                // 计算总平均值（所有数据的平均，用于显示）
                List<double> speeds;
                // The snapshot is copied under the lock for the same reason as in the upload path.
                lock (Add_One_Download_Locker)
                {
                    speeds = lst_download.Select(item => item.speed).ToList();
                }
                // Passing false selects the download floor of 100 KB/s instead of the upload
                // floor.
                NetworkSpeedAnalysisResult analysisResult = AnalyzeNetworkSpeed(speeds, currentSpeed, false);
                
                if (speeds.Count > 0)
                {
                    // These use the same key layout as the upload path, with "download" in each
                    // name, and are read by UpdateNetworkSpeedDisplay.
                    GlobalInfo.key_val_dict["network-speed-download-max"] = analysisResult.MaxSpeed.ToString();
                    GlobalInfo.key_val_dict["network-speed-download-min"] = analysisResult.MinSpeed.ToString();
                    GlobalInfo.key_val_dict["network-speed-download-avg"] = analysisResult.AbsoluteAvgSpeed.ToString();
                    GlobalInfo.key_val_dict["network-speed-download-avg-valid"] = analysisResult.ValidAvgSpeed.ToString();
                    GlobalInfo.key_val_dict["network-speed-download-reference-avg"] = analysisResult.ValidReferenceAvgSpeed.ToString();
                    GlobalInfo.key_val_dict["network-speed-download-current"] = analysisResult.CurrentSpeed.ToString();
                    GlobalInfo.key_val_dict["network-speed-download-trend-abnormal-count"] = analysisResult.ConsecutiveAbnormalCount.ToString();
                    
                    // 预警信息
                    if (analysisResult.ShouldWarn && !string.IsNullOrEmpty(analysisResult.WarningMessage))
                    {
                        // 预警消息中包含文件路径信息，方便排查
                        string warningMsgWithFile = analysisResult.WarningMessage + $"\n• 文件路径：{path_url}";
                        // A download warning is stored only when ShouldWarn is set and a message
                        // exists. The remote path is appended to the message.
                        GlobalInfo.key_val_dict["network-speed-download-warning-type"] = analysisResult.WarningType;
                        GlobalInfo.key_val_dict["network-speed-download-warning-message"] = warningMsgWithFile;
                        GlobalInfo.key_val_dict["network-speed-download-warning-title"] = analysisResult.WarningTitle ?? "";
                        GlobalInfo.key_val_dict["network-speed-download-has-warning"] = "true";
                    }
                    else
                    {
                        // The download warning keys are reset so an old download warning is not
                        // shown again.
                        GlobalInfo.key_val_dict["network-speed-download-has-warning"] = "false";
                        GlobalInfo.key_val_dict["network-speed-download-warning-type"] = "";
                        GlobalInfo.key_val_dict["network-speed-download-warning-message"] = "";
                        GlobalInfo.key_val_dict["network-speed-download-warning-title"] = "";
                    }

                    // The download refresh is published after all download keys are written.
                    MsgManager.PublishMsgToSubscriber_NoWait("refresh_network_download");
                }
            }
            catch (Exception ex)
            {
                // Errors are logged here, so the caller's download flow is not interrupted.
                Loger.error(ex);
            }
        }
        
        /// <summary>
        /// 处理网速刷新消息，更新显示和预警
        /// </summary>
        /// <param name="type">类型："upload" 或 "download"</param>
        /// <param name="updateAction">更新网速显示的委托</param>
        /// <param name="showWarningAction">显示预警的委托（标题, 消息）</param>
        internal static void OnRefreshNetworkSpeed(string type, Action<string> updateAction, Action<string, string> showWarningAction)
        {
            // Both steps always run. The display shows upload and download together, whichever
            // type triggered the refresh, while the warning check looks only at the given type.
            try
            {
                // 更新网速显示
                UpdateNetworkSpeedDisplay(updateAction);
                
                // 检查并显示预警
                CheckAndShowWarning(type, showWarningAction);
            }
            catch (Exception ex)
            {
                Loger.error($"处理网速刷新消息失败: {ex}");
            }
        }
        
        /// <summary>
        /// 格式化网速显示字符串（上传和下载）
        /// </summary>
        /// <param name="updateAction">更新显示的委托</param>
        private static void UpdateNetworkSpeedDisplay(Action<string> updateAction)
        {
            // A missing key falls back to "0", which FormatSpeedStr renders as "0.00 B/s". Before
            // the first transfer, the line therefore shows zero speeds rather than failing.
            try
            {
                // 上传速度
                string currentUploadSpeed = GlobalInfo.key_val_dict.ContainsKey("network-speed-upload-current") 
                    ? GlobalInfo.key_val_dict["network-speed-upload-current"] : "0";
                string avgUploadSpeed = GlobalInfo.key_val_dict.ContainsKey("network-speed-upload-avg") 
                    ? GlobalInfo.key_val_dict["network-speed-upload-avg"] : "0";
                string maxUploadSpeed = GlobalInfo.key_val_dict.ContainsKey("network-speed-upload-max") 
                    ? GlobalInfo.key_val_dict["network-speed-upload-max"] : "0";
                string minUploadSpeed = GlobalInfo.key_val_dict.ContainsKey("network-speed-upload-min") 
                    ? GlobalInfo.key_val_dict["network-speed-upload-min"] : "0";
                
                // 下载速度
                string currentDownloadSpeed = GlobalInfo.key_val_dict.ContainsKey("network-speed-download-current") 
                    ? GlobalInfo.key_val_dict["network-speed-download-current"] : "0";
                string avgDownloadSpeed = GlobalInfo.key_val_dict.ContainsKey("network-speed-download-avg") 
                    ? GlobalInfo.key_val_dict["network-speed-download-avg"] : "0";
                string maxDownloadSpeed = GlobalInfo.key_val_dict.ContainsKey("network-speed-download-max") 
                    ? GlobalInfo.key_val_dict["network-speed-download-max"] : "0";
                string minDownloadSpeed = GlobalInfo.key_val_dict.ContainsKey("network-speed-download-min") 
                    ? GlobalInfo.key_val_dict["network-speed-download-min"] : "0";
                
                // 格式化为可读格式（上传和下载在同一行显示）
                string speedInfo = $"📤 上传: {FormatSpeedStr(currentUploadSpeed)} (平均: {FormatSpeedStr(avgUploadSpeed)}, 最高: {FormatSpeedStr(maxUploadSpeed)}, 最低: {FormatSpeedStr(minUploadSpeed)}) | " +
                                 $"📥 下载: {FormatSpeedStr(currentDownloadSpeed)} (平均: {FormatSpeedStr(avgDownloadSpeed)}, 最高: {FormatSpeedStr(maxDownloadSpeed)}, 最低: {FormatSpeedStr(minDownloadSpeed)})";
                
                // With a null delegate, the string is built and then dropped.
                updateAction?.Invoke(speedInfo);
            }
            catch (Exception ex)
            {
                Loger.error($"更新网速显示失败: {ex}");
            }
        }
        
        /// <summary>
        /// 检查并显示预警
        /// </summary>
        /// <param name="type">类型："upload" 或 "download"</param>
        /// <param name="showWarningAction">显示预警的委托（标题, 消息）</param>
        private static void CheckAndShowWarning(string type, Action<string, string> showWarningAction)
        {
            try
            {
                // Only the exact string "upload" selects the upload keys. Any other value,
                // including null, reads the download keys.
                string hasWarningKey = type == "upload" ? "network-speed-upload-has-warning" : "network-speed-download-has-warning";
                string warningTypeKey = type == "upload" ? "network-speed-upload-warning-type" : "network-speed-download-warning-type";
                string warningMessageKey = type == "upload" ? "network-speed-upload-warning-message" : "network-speed-download-warning-message";
                string warningTitleKey = type == "upload" ? "network-speed-upload-warning-title" : "network-speed-download-warning-title";
                
                string hasWarning = GlobalInfo.key_val_dict.ContainsKey(hasWarningKey) 
                    ? GlobalInfo.key_val_dict[hasWarningKey] : "false";
                
                // The flag comparison ignores case through ToLower. A missing key counts as
                // "false".
                if (StaticTool.ValStr(hasWarning).ToLower() == "true")
                {
                    string warningType = GlobalInfo.key_val_dict.ContainsKey(warningTypeKey) 
                        ? GlobalInfo.key_val_dict[warningTypeKey] : "";
                    
                    string warningMessage = GlobalInfo.key_val_dict.ContainsKey(warningMessageKey) 
                        ? GlobalInfo.key_val_dict[warningMessageKey] : "";
                    
                    string warningTitle = GlobalInfo.key_val_dict.ContainsKey(warningTitleKey) 
                        ? GlobalInfo.key_val_dict[warningTitleKey] : "";
                    
                    // If the flag is "true" but the message is empty, nothing is shown.
                    if (!string.IsNullOrEmpty(warningMessage))
                    {
                        string defaultTitle = type == "upload" ? "网络上传速度预警" : "网络下载速度预警";
                        // An empty stored title falls back to a fixed title for the direction.
                        string title = string.IsNullOrEmpty(warningTitle) ? defaultTitle : warningTitle;
                        showWarningAction?.Invoke(title, warningMessage);
                    }
                }
            }
            catch (Exception ex)
            {
                Loger.error($"检查预警失败: {ex}");
            }
        }
        
        /// <summary>
        /// 获取格式化的网速显示字符串（上传和下载在同一行）
        /// </summary>
        public static string GetFormattedNetworkSpeedInfo()
        {
            // The lambda captures result, and UpdateNetworkSpeedDisplay calls it synchronously, so
            // result is set before the return. If the display step fails, the empty string is
            // returned.
            string result = "";
            UpdateNetworkSpeedDisplay((info) => { result = info; });
            return result;
        }
        
        /// <summary>
        /// 格式化速度字符串（从字符串转换）
        /// </summary>
        internal static string FormatSpeedStr(string speedStr)
        {
            // Unparsable or empty input returns "0 B/s", without decimals. Otherwise binary units
            // apply. For example, "1572864" becomes 1,572,864 / 1,048,576 = "1.50 MB/s".
            if (string.IsNullOrEmpty(speedStr) || !double.TryParse(speedStr, out double speedValue))
                return "0 B/s";
            
            // 速度转换
            if (speedValue < 1024)
                return $"{speedValue:F2} B/s";
            else if (speedValue < 1024 * 1024)
                return $"{speedValue / 1024:F2} KB/s";
            else
                return $"{speedValue / (1024 * 1024):F2} MB/s";
        }

        /// <summary>
        /// 网速分析结果类
        /// </summary>
        public class NetworkSpeedAnalysisResult
        {
            /// <summary>是否需要预警</summary>
            public bool ShouldWarn { get; set; } = false;
            
            /// <summary>预警类型，如 "绝对阈值预警"</summary>
            public string WarningType { get; set; }
            
            /// <summary>预警消息</summary>
            public string WarningMessage { get; set; }
            
            /// <summary>预警标题（用于UI显示）</summary>
            public string WarningTitle { get; set; }
            
            /// <summary>参考基准速度（绝对平均值，用于展示）</summary>
            public double ReferenceAvgSpeed { get; set; } = 0;
            
            /// <summary>有效参考基准速度（用于预警判断）</summary>
            public double ValidReferenceAvgSpeed { get; set; } = 0;
            
            /// <summary>当前速度</summary>
            public double CurrentSpeed { get; set; } = 0;
            
            /// <summary>连续异常次数</summary>
            public int ConsecutiveAbnormalCount { get; set; } = 0;
            
            /// <summary>绝对平均速度（所有数据的平均值，用于展示）</summary>
            public double AbsoluteAvgSpeed { get; set; } = 0;
            
            /// <summary>有效平均速度（过滤后的平均值，用于预警判断）</summary>
            public double ValidAvgSpeed { get; set; } = 0;
            
            /// <summary>最大速度（所有数据的最大值）</summary>
            public double MaxSpeed { get; set; } = 0;
            
            /// <summary>最小速度（所有数据的最小值）</summary>
            public double MinSpeed { get; set; } = 0;
        }
        
        /// <summary>
        /// 分析网络速度的波动和预警
        /// 使用绝对阈值预警策略
        /// </summary>
        /// <param name="speeds">速度列表（按时间顺序，最新的在最后）</param>
        /// <param name="currentSpeed">当前速度（最新一次的速度）</param>
        /// <param name="isUpload">true=上传速度，false=下载速度</param>
        /// <returns>分析结果</returns>
        public static NetworkSpeedAnalysisResult AnalyzeNetworkSpeed(List<double> speeds, double currentSpeed, bool isUpload = true)
        {
            // The result starts with no warning and empty strings. Every early return below keeps
            // these defaults and leaves ValidReferenceAvgSpeed at 0.
            var result = new NetworkSpeedAnalysisResult
            {
                CurrentSpeed = currentSpeed,
                ShouldWarn = false,
                WarningType = "",
                WarningMessage = ""
            };
            
            // With a non-positive current speed, a null list or fewer than two samples, only the
            // absolute average, maximum and minimum are filled, using positive samples only.
            // ValidAvgSpeed stays 0, and no warning is possible.
            if (currentSpeed <= 0 || speeds == null || speeds.Count < 2)
            {
                // 数据不足，只计算基本统计
                if (speeds != null && speeds.Count > 0)
                {
                    // Zero and negative speeds are excluded from every statistic in this method.
                    var basicSpeeds = speeds.Where(s => s > 0).ToList();
                    if (basicSpeeds.Count > 0)
                    {
                        result.AbsoluteAvgSpeed = basicSpeeds.Average();
                        result.MaxSpeed = basicSpeeds.Max();
                        result.MinSpeed = basicSpeeds.Min();
                    }
                }
                return result;
            }
            
            // 1. 计算基准统计窗口（最近N次数据，不含当前一次）
            int refCount = Math.Min(REFERENCE_WINDOW_COUNT, speeds.Count - 1);
            // The reference window drops the newest sample, keeps the last refCount of the rest,
            // then drops non-positive values. For example, with 20 samples, refCount = min(15, 19)
            // = 15. Take(19) keeps indices 0 to 18, and Skip(4) leaves indices 4 to 18.
            List<double> referenceSpeeds = speeds
                .Take(speeds.Count - 1) // 排除最新一次（当前数据）
                .Skip(Math.Max(0, speeds.Count - 1 - refCount)) // 取最近N次用于统计
                .Where(s => s > 0)
                .ToList();
            
            // Reversing puts the newest first. The list is only averaged and filtered afterwards,
            // so the order does not change any result.
            referenceSpeeds.Reverse();
            
            // Fewer than three positive reference samples means there is no baseline. Display
            // statistics are still computed, but the warning logic is skipped.
            if (referenceSpeeds.Count < 3)
            {
                // 数据不足，但仍然计算统计值用于展示
                var basicSpeeds = speeds.Where(s => s > 0).ToList();
                if (basicSpeeds.Count > 0)
                {
                    result.AbsoluteAvgSpeed = basicSpeeds.Average();
                    // The average is recomputed for each element. Samples below 10% of the mean
                    // are dropped. For example, with [1000, 1000, 10] the mean is 670 and the
                    // cutoff is 67, so 10 is dropped and ValidAvgSpeed becomes 1000.
                    var validSpeeds = basicSpeeds.Where(s => s >= basicSpeeds.Average() * 0.1).ToList();
                    result.ValidAvgSpeed = validSpeeds.Count > 0 ? validSpeeds.Average() : basicSpeeds.Average();
                    result.MaxSpeed = basicSpeeds.Max();
                    result.MinSpeed = basicSpeeds.Min();
                }
                return result;
            }
            
            // 2. 计算基准速度（最近N次数据的平均值）
            double referenceAvgSpeed = referenceSpeeds.Average();
            
            // 3. 过滤掉异常低的数据点（但保留用于展示）
            //    只有速度 >= 基准值 * 0.5 的数据才算有效数据（用于预警判断）
            var validSpeeds_ForWarning = referenceSpeeds.Where(s => s >= referenceAvgSpeed * 0.5).ToList();
            
            // 计算有效平均速度（用于预警判断）
            double validAvgSpeed = validSpeeds_ForWarning.Count > 0 
                ? validSpeeds_ForWarning.Average() 
                : referenceAvgSpeed;
            
            // ReferenceAvgSpeed is stored in the result, but the two writers publish only
            // ValidReferenceAvgSpeed. That is the mean of reference samples at or above half the
            // raw reference mean.
            result.ReferenceAvgSpeed = referenceAvgSpeed;
            result.ValidReferenceAvgSpeed = validAvgSpeed;
            
            // 4. 根据上传/下载选择最低速度标准
            double minAcceptableSpeed = isUpload ? MIN_ACCEPTABLE_SPEED_UPLOAD : MIN_ACCEPTABLE_SPEED_DOWNLOAD;
            // This label is inserted into the warning texts.
            string speedType = isUpload ? "上传" : "下载";
            
            // 5. 检查最近N次是否连续低于最低速度标准
            List<double> recentSpeeds = speeds
                .Skip(Math.Max(0, speeds.Count - Math.Max(TREND_CHECK_COUNT, 10)))
                .Where(s => s > 0)
                .ToList();
            // Both runs count backwards from the newest sample and stop at the first normal one,
            // so newest-first order is required. The window covers the last 10 samples, including
            // the current one, minus non-positive ones, so it never holds more than 10.
            recentSpeeds.Reverse();
            
            // 检查连续N次是否全部低于最低速度标准
            int consecutiveAbnormalCount = 0;
            // Counts the run of samples below the fixed floor, starting from the newest. The first
            // sample at or above the floor ends the count.
            foreach (double speed in recentSpeeds)
            {
                if (speed < minAcceptableSpeed)
                {
                    consecutiveAbnormalCount++;
                }
                else
                {
                    break; // 遇到正常速度就停止计数
                }
            }
            
            // 10次，才触发绝对阈值预警
            bool isConsecutivelyLow = consecutiveAbnormalCount >= 10;
            
            // A warning needs a run of 10, which is the whole window. For uploads, all of the last
            // ten positive samples must be under 51,200 B/s. If a zero-speed sample falls in those
            // ten, the window holds only nine and cannot reach 10.
            if (isConsecutivelyLow)
            {
                // 最近N次连续都低于标准，无论有没有基准数据，都要预警
                var recentLowSpeeds = recentSpeeds.Take(consecutiveAbnormalCount).ToList();
                // The average covers only the low run, and it appears in both the message and the
                // title.
                double recentAvgSpeed = recentLowSpeeds.Average();
                
                // 场景1：从未正常过（基准数据已经很低或没有有效基准）
                // 场景2：连续低速（基准数据有但也很低，或当前数据明显低于基准）
                result.ShouldWarn = true;
                // This type string is copied into the "warning-type" key.
                result.WarningType = "绝对阈值预警";
                result.WarningMessage = $"⚠️ 网络{speedType}速度严重异常！\n" +
                                      $"• 连续 {consecutiveAbnormalCount} 次{speedType}速度都低于最低标准 {FormatSpeed(minAcceptableSpeed)}\n" +
                                      $"• 当前平均速度：{FormatSpeed(recentAvgSpeed)}\n" +
                                      $"• 问题：网络环境存在严重问题，{speedType}速度过慢，可能影响正常使用\n" +
                                      $"• 建议：请检查网络连接、路由器状态或联系网络服务商";
                // The count is set only here when warning. The block at the end fills it in
                // otherwise.
                result.ConsecutiveAbnormalCount = consecutiveAbnormalCount;
                result.WarningTitle = $"当前{speedType}速度仅 {FormatSpeed(recentAvgSpeed)}";
            }
            
            // 计算总平均值（所有数据，用于界面展示）
            List<double> allSpeeds = speeds.Where(s => s > 0).ToList();
            // The display statistics always cover every positive sample, including the current
            // one, whether or not a warning was raised.
            if (allSpeeds.Count > 0)
            {
                result.AbsoluteAvgSpeed = allSpeeds.Average(); // 绝对平均值（包含异常值）
                
                // 为了更准确地展示，也可以过滤掉极低值后再计算
                var validSpeedsForAvg = allSpeeds.Where(s => s >= allSpeeds.Average() * 0.1).ToList(); // 过滤掉小于平均值10%的数据
                // This uses the same 10%-of-mean filter as the short-history branch. It overwrites
                // ValidAvgSpeed for display, separate from the local validAvgSpeed used for
                // warnings.
                result.ValidAvgSpeed = validSpeedsForAvg.Count > 0 
                    ? validSpeedsForAvg.Average()
                    : allSpeeds.Average();
                
                result.MaxSpeed = allSpeeds.Max();
                result.MinSpeed = allSpeeds.Min();
            }
            
            // 更新连续异常计数
            int globalConsecutiveAbnormalCount = 0;
            // This second run also counts samples below half the filtered baseline. For example,
            // with a baseline of 2,000,000 B/s, a newest sample of 800,000 counts because it is
            // under 1,000,000, even though it is above the floor.
            foreach (double speed in recentSpeeds)
            {
                if (speed < validAvgSpeed * SPEED_DEVIATION_THRESHOLD || speed < minAcceptableSpeed)
                {
                    globalConsecutiveAbnormalCount++;
                }
                else
                {
                    break;
                }
            }
            // The deviation run is used only when no warning was raised. During a warning, the
            // reported count stays the floor-only run of 10.
            if (result.ConsecutiveAbnormalCount == 0)
            {
                result.ConsecutiveAbnormalCount = globalConsecutiveAbnormalCount;
            }
            
            return result;
        }
        
        /// <summary>
        /// 格式化速度显示
        /// </summary>
        public static string FormatSpeed(double speedBytesPerSecond)
        {
            // The thresholds match FormatSpeedStr: 1023 gives "1023.00 B/s", and 1024 gives "1.00
            // KB/s".
            if (speedBytesPerSecond < 1024)
                return $"{speedBytesPerSecond:F2} B/s";
            else if (speedBytesPerSecond < 1024 * 1024)
                return $"{speedBytesPerSecond / 1024:F2} KB/s";
            else
                return $"{speedBytesPerSecond / (1024 * 1024):F2} MB/s";
        }
    }

    /// <summary>
    /// One sample record is used for both uploads and downloads. As a struct, it is copied into the
    /// list and again when read back.
    /// </summary>
    public struct WatchInfo_Network_Upload
    {
        public System.DateTime add_time
        {
            get;set;
        }
        public string path_local
        {
            get;set;
        }
        public string path_url
        {
            get;set;
        }
        /// <summary>
        /// The duration in milliseconds that the writers divide into bs_len to get speed.
        /// </summary>
        public long use_millsec
        {
            get;set;
        }
        /// <summary>
        /// The byte count taken from the local file's length at recording time.
        /// </summary>
        public long bs_len
        {
            get;set;
        }
        /// <summary>
        /// 速度
        /// </summary>
        public double speed
        {
            // The setter is internal, so only this assembly assigns speed, and the writers set it
            // once when the sample is created.
            get;internal set;
        }
    }
}
