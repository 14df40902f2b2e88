using System.Net.Http;
using System.Net.Http.Headers;
using System.Windows;

namespace Tool.Upgrade3
{
    /// <summary>
    /// Plain data holder with no validation, so every field may be null or empty. versionCode is a
    /// string, so comparing versions needs explicit parsing, since ordinal ordering puts "10"
    /// before "9". Only force 1 marks a required update; any other value counts as optional.
    /// </summary>
    public class NewVersionInfo
    {
        /// <summary>
        /// 版本更新内容
        /// </summary>
        public string versionInfo { get; set; }
        /// <summary>
        /// 版本号字符串
        /// </summary>
        public string versionCode { get; set; }
        /// <summary>
        /// 版本名称
        /// </summary>
        public string versionName { get; set; }
        /// <summary>
        /// 新版本下载地址
        /// </summary>
        public string url { get; set; }
        /// <summary>
        /// 是否强制更新：0 非强制；1 强制
        /// </summary>
        public int force { get; set; }
    }

    /// <summary>
    /// 升级提醒的消息结构
    /// </summary>
    public struct UpgradeTipInfo
    {
        /// <summary>
        /// 最新版本版本号
        /// </summary>
        public string versionName { get; internal set; }

        /// <summary>
        /// 当前累计下载次数
        /// </summary>
        public int download_count { get; internal set; }

        /// <summary>
        /// 安装包总体积。单位：MB
        /// </summary>
        public double sizeall { get; internal set; }

        /// <summary>
        /// 最新版本更新说明
        /// </summary>
        public string readme_str { get; internal set; }
    }
}
