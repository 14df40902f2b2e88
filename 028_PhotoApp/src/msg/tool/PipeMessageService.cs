/*
 * Passes single-line text messages over a named pipe. StartListening runs a background loop that
 * makes a one-instance server and waits for a client. It reads one line, raises MessageReceived on
 * that pool thread, then drops the pipe and starts over. SendMessage writes one line to the same
 * name on the local machine.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.IO.Pipes;
using System.Threading.Tasks;

namespace msg.tool
{
    public class PipeMessageService : IDisposable
    {
        private NamedPipeServerStream _pipeServer;
        /// <summary>
        /// Read only at the top of the loop; Dispose clears it.
        /// </summary>
        private bool _isRunning;
        private readonly string _pipeName;

        // 收到消息时触发
        public event Action<string> MessageReceived;

        public PipeMessageService(string pipeName = "pipe-pepe-tip-msg")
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
                        // With one instance allowed, a second server under this name fails, and
                        // the catch retries a second later.
                        using (_pipeServer = new NamedPipeServerStream(
                            _pipeName,
                            PipeDirection.InOut,
                            1,
                            PipeTransmissionMode.Message))
                        {
                            await _pipeServer.WaitForConnectionAsync();

                            using (var reader = new StreamReader(_pipeServer))
                            {
                                // Only the first line of each connection is read.
                                var message = await reader.ReadLineAsync();
                                // Handlers run off the UI thread; MainWindow marshals through its
                                // Dispatcher.
                                if (!string.IsNullOrEmpty(message))
                                {
                                    // 通过事件传递消息，而不是直接调用UI
                                    MessageReceived?.Invoke(message);
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                        await Task.Delay(1000);
                    }
                }
            });
        }

        // 静态发送方法
        public static async Task SendMessage(string message, string pipeName = "pipe-pepe-tip-msg")
        {
            try
            {
                using (var pipeClient = new NamedPipeClientStream(
                    ".",
                    pipeName,
                    PipeDirection.InOut))
                {
                    // Waits up to 5000 ms; a timeout is swallowed, so the message is lost.
                    await pipeClient.ConnectAsync(5000);

                    using (var writer = new StreamWriter(pipeClient))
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
            // Disposing ends a pending wait with an exception, and the loop exits after its
            // one-second delay.
            _pipeServer?.Dispose();
        }
    }
}
