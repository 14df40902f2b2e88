// Moved unchanged from PipeInterProcess.cs into a file of its own, so tool.load (027) can link it.
namespace msg.tool
{
    public class TipMsgDetail
    {
        public int MsgType { get; set; }
        public int MsgResultType { get; set; }
        public string Msg { get; set; }
        public string DownloadUrl { get; set; }
        public int DownloadAllErrorCount { get; set; }
        public int DownloadCountDone { get; set; }
        public int DownloadCountAll { get; set; }
        public int DownloadSecAll { get; set; }
    }
}
