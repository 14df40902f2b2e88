/*
 * Holds one UV printer's connection, heartbeat, device and ink codes, and turns them into a single
 * overall status and into display text for each field.
 */
using PhotoApp.Enums;

namespace PhotoApp.UC_Uwp
{
    /// <summary>
    /// GetOverallStatus checks its rules in a fixed order, so earlier rules win: a disabled
    /// connection beats everything, then any fault gives Error, then printing, then warnings. For
    /// example, connected with heartbeat 3, printing and ink code 1 gives Printing, not Warning,
    /// and a freshly built instance gives Disabled.
    /// </summary>
    public class UvPrinterStatusInfo
    {
        /// <summary>打印机IP</summary>
        public string Ip { get; set; } = "--";

        /// <summary>打印机端口</summary>
        public string Port { get; set; } = "--";

        /// <summary>连接状态: 0=已连接, 1=连接失败, 2=未启用</summary>
        public int ConnStatus { get; set; } = 2;

        /// <summary>心跳状态: -1=未知, 3=正常, 其他=断开</summary>
        public int HeartbeatStatus { get; set; } = -1;

        /// <summary>打印机状态: 0=离线, 1=正常, 2=打印中, 3=故障, 4=维护中, 5=警告提示</summary>
        public int PrinterStatus { get; set; } = 0;

        /// <summary>墨水状态: 0=充足, 1=不足</summary>
        public int InkStatus { get; set; } = 0;

        /// <summary>获取综合状态</summary>
        public UvOverallStatus GetOverallStatus()
        {
            // 未启用 - 灰色
            if (ConnStatus == 2)
                return UvOverallStatus.Disabled;
            // 断开连接 - 红色
            if (ConnStatus == 1 || HeartbeatStatus != 3 || PrinterStatus == 0 || PrinterStatus == 3)
                return UvOverallStatus.Error;
            // 打印中 - 蓝色
            if (PrinterStatus == 2)
                return UvOverallStatus.Printing;
            // 警告 - 黄色
            if ((PrinterStatus == 4 || PrinterStatus == 5) || InkStatus == 1)
                return UvOverallStatus.Warning;
            // 正常 - 绿色
            return UvOverallStatus.Ok;
        }

        /// <summary>获取连接状态文本</summary>
        public string GetConnStatusText()
        {
            // Codes outside 0 to 2 fall back to the unknown text.
            return ConnStatus switch
            {
                0 => PepeLang.trans("已连接"),
                1 => PepeLang.trans("连接失败"),
                2 => PepeLang.trans("未启用"),
                _ => PepeLang.trans("未知")
            };
        }

        /// <summary>获取心跳状态文本</summary>
        public string GetHeartbeatStatusText()
        {
            // Any value other than 3, including the default -1, reads as disconnected.
            return HeartbeatStatus == 3 ? PepeLang.trans("正常") : PepeLang.trans("断开");
        }

        /// <summary>获取打印机状态文本</summary>
        public string GetPrinterStatusText()
        {
            return PrinterStatus switch
            {
                0 => PepeLang.trans("离线"),
                1 => PepeLang.trans("正常"),
                2 => PepeLang.trans("打印中"),
                3 => PepeLang.trans("故障"),
                4 => PepeLang.trans("维护中"),
                5 => PepeLang.trans("警告提示"),
                _ => PepeLang.trans("未知")
            };
        }

        /// <summary>获取墨水状态文本</summary>
        public string GetInkStatusText()
        {
            // Any nonzero ink code reads as low, while GetOverallStatus raises a warning only for
            // code 1.
            return InkStatus == 0 ? PepeLang.trans("充足") : PepeLang.trans("不足");
        }
    }
}
