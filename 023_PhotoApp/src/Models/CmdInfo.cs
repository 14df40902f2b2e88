/*
 * Value type carrying a command type, a target page code, and a window rectangle given as left,
 * top, width and height.
 */
namespace PhotoApp.Models
{
    /// <summary>
    /// 命令信息
    /// </summary>
    public struct CmdInfo
    {
        public string CmdType { get; set; }
        public string PageToCode { get; set; }
        public double WinLeft { get; set; }

        public double WinTop { get; set; }

        public double WinWidth { get; set; }

        public double WinHeight { get; set; }
    }
}
