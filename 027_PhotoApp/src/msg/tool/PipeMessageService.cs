/*
 * Passes single text lines between processes over a named pipe. The listening side raises
 * MessageReceived for each line received, and the static sender connects, writes one line and
 * disconnects. StartListening loops on a pool thread: it creates a fresh server, waits for one
 * client, reads one line and disposes the server before the next round. Errors pause the loop for
 * one second. Dispose clears the running flag and disposes the current server so the loop can
 * stop.
 */
using System;
using System.Threading.Tasks;

namespace msg.tool
{
    public class PipeMessageService : IDisposable
    {
        private System.IO.Pipes.NamedPipeServerStream _pipeServer;
        private bool _isRunning;
        private readonly string _pipeName;

        public event Action<string> MessageReceived;

        public PipeMessageService(string pipeName = "pipe-pepe-tip-loading")
        {
            _pipeName = pipeName;
        }

        public void StartListening()
        {
            _isRunning = true;
            Task.Run(async () =>
            {
                while (_isRunning)
                {
                    try
                    {
                        // Only one server instance with this name may exist at a time, so a second
                        // listener on the same name fails to create its server and keeps retrying
                        // every second.
                        using (_pipeServer = new System.IO.Pipes.NamedPipeServerStream(_pipeName,
                            System.IO.Pipes.PipeDirection.InOut, 1,
                            System.IO.Pipes.PipeTransmissionMode.Message))
                        {
                            await _pipeServer.WaitForConnectionAsync();
                            using (var reader = new System.IO.StreamReader(_pipeServer))
                            {
                                var message = await reader.ReadLineAsync();
                                if (!string.IsNullOrEmpty(message))
                                {
                                    // Handlers run on the pool thread, so UI code must marshal
                                    // back to its dispatcher.
                                    MessageReceived?.Invoke(message);
                                }
                            }
                        }
                    }
                    catch (Exception wait)
                    {
                        // 管道被关闭或发生错误，等待后重试
                        await Task.Delay(1000);
                    }
                }
            });
        }

        public static async Task SendMessage(string message, string pipeName = "pipe-pepe-tip-loading")
        {
            try
            {
                using (var pipeClient = new System.IO.Pipes.NamedPipeClientStream(".", pipeName,
                    System.IO.Pipes.PipeDirection.InOut))
                {
                    // Waits at most 5000 ms for a listening server; a timeout or any write error
                    // is swallowed, so callers cannot tell whether the message arrived.
                    await pipeClient.ConnectAsync(5000);
                    using (var writer = new System.IO.StreamWriter(pipeClient))
                    {
                        await writer.WriteLineAsync(message);
                        await writer.FlushAsync();
                    }
                }
            }
            catch (Exception sendEx)
            {
                // 连接超时或其他错误，忽略以不影响主流程
            }
        }

        public void Dispose()
        {
            _isRunning = false;
            _pipeServer?.Dispose();
        }
    }
}
