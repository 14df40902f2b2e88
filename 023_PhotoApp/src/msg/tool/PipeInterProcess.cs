using PhotoApp.Tool;
using System;
using System.IO;
using System.IO.Pipes;
using System.Threading.Tasks;

using Newtonsoft.Json;

namespace msg.tool
{
    public class PipeMessageService : IDisposable
    {
        private NamedPipeServerStream _pipeServer;
        private bool _isRunning;

        public PipeMessageService()
        {
        }

        public static async Task SendMessage_Msg(string message)
        {
            await SendMessage(message, "pipe-pepe-tip-msg");
        }

        public static async Task SendMessage_Loading(string message)
        {
            await SendMessage(message, "pipe-pepe-tip-loading");
        }

        public static async Task SendMessage_Loading_MsgDetail(TipMsgDetail dinfo)
        {
            // The prefix before the colon tells the receiver how to read the rest; here the rest
            // is the detail serialized as single-line JSON.
            await SendMessage("msgdetail:" + ImgHelper.ToJsonStr(dinfo, Newtonsoft.Json.Formatting.None, 3), "pipe-pepe-tip-loading");
        }

        public static async Task SendMessage_Loading_ChangeLan(TipMsgDetail dinfo)
        {
            await SendMessage("changelan:" + ImgHelper.ToJsonStr(dinfo, Newtonsoft.Json.Formatting.None, 3), "pipe-pepe-tip-loading");
        }

        public static async Task SendMessage_Loading_MsgDetail_Common(string str)
        {
            TipMsgDetail dinfo = new TipMsgDetail { Msg = str };
            await SendMessage("msgdetail:" + ImgHelper.ToJsonStr(dinfo, Newtonsoft.Json.Formatting.None, 3), "pipe-pepe-tip-loading");
        }

        public static async Task SendMessage_Loading_MsgDetail_Common_Error(string str)
        {
            // MsgResultType 2 is the value this code uses for an error result.
            TipMsgDetail dinfo = new TipMsgDetail { Msg = str, MsgResultType = 2 };
            await SendMessage("msgdetail:" + ImgHelper.ToJsonStr(dinfo, Newtonsoft.Json.Formatting.None, 3), "pipe-pepe-tip-loading");
        }

        /// <summary>
        /// Opens a new connection for every message; if the helper window is not listening within
        /// 5000 ms, or any other error occurs, the message is dropped silently.
        /// </summary>
        private static async Task SendMessage(string message, string pipeName)
        {
            try
            {
                using (NamedPipeClientStream pipeClient = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut))
                {
                    await pipeClient.ConnectAsync(5000);
                    // Disposing the writer also closes the pipe; flushing first makes sure the
                    // line is sent before that.
                    using (StreamWriter writer = new StreamWriter(pipeClient))
                    {
                        await writer.WriteLineAsync(message);
                        await writer.FlushAsync();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public void Dispose()
        {
            _isRunning = false;
            _pipeServer?.Dispose();
        }

        public event Action<string> MessageReceived;
    }

}
