/*
 * Runs one shell command at a time through cmd.exe and streams its output into a text box,
 * starting from a ping of the configured platform host. Starting a new run or unloading the page
 * kills the previous process through StopCurrentProcess. The field _currentProcess is shared
 * between the UI thread and the run's finally block and is guarded by _processLock. Output and
 * error lines arrive on background threads and are marshalled to the UI through Dispatcher.Invoke.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace PhotoApp.Pages
{
    public partial class Page_Test_Net : UserControl, IClose
    {
        /// <summary>
        /// Guards every read and write of _currentProcess, which both the stop path and the end of
        /// a run can clear.
        /// </summary>
        private readonly object _processLock = new object();
        private Process _currentProcess;

        public Page_Test_Net()
        {
            InitializeComponent();
            PepeLang.trans(gridroot);
        }

        public Action action_close { get; set; }

        private void Button_Click(object sender, RoutedEventArgs e)
        {

        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Only the default text is set; the user can replace it before pressing Run.
            tb_cmd.Text = GetDefaultPingCommand();
        }

        /// <summary>
        /// Any earlier process is killed and the box cleared before the new command starts, so
        /// output from two runs does not mix.
        /// </summary>
        private async void Button_Run_Click(object sender, RoutedEventArgs e)
        {
            string command = (tb_cmd.Text ?? string.Empty).Trim();
            if (string.IsNullOrWhiteSpace(command))
            {
                tb_cmd_result.Text = PepeLang.trans("请输入要执行的命令。");
                tb_cmd.Focus();
                return;
            }

            StopCurrentProcess();
            tb_cmd_result.Text = string.Empty;

            await RunCommandAsync(command);
        }

        private async Task RunCommandAsync(string command)
        {
            Process process = new Process();
            process.StartInfo.FileName = "cmd.exe";
            // /c makes cmd.exe exit once the command finishes, which lets WaitForExit below
            // return.
            process.StartInfo.Arguments = "/c " + command;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.RedirectStandardError = true;
            // Both streams are decoded with code page 936 rather than the process default.
            process.StartInfo.StandardOutputEncoding = Encoding.GetEncoding(936);
            process.StartInfo.StandardErrorEncoding = Encoding.GetEncoding(936);
            process.EnableRaisingEvents = true;
            process.OutputDataReceived += Process_OutputDataReceived;
            // Standard error shares the output handler, so both streams are written to the same
            // box in arrival order.
            process.ErrorDataReceived += Process_OutputDataReceived;

            lock (_processLock)
            {
                _currentProcess = process;
            }

            try
            {
                if (!process.Start())
                {
                    AppendResultLine(PepeLang.trans("命令启动失败。"));
                    return;
                }

                process.BeginOutputReadLine();
                process.BeginErrorReadLine();

                // WaitForExit runs on the thread pool so the UI thread stays free while the
                // command runs.
                await Task.Run(() => process.WaitForExit());

                AppendResultLine(string.Format(PepeLang.trans("命令执行结束，退出码: {0}"), process.ExitCode));
            }
            catch (Exception ex)
            {
                AppendResultLine(PepeLang.trans("执行失败: ") + ex.Message);
            }
            finally
            {
                process.OutputDataReceived -= Process_OutputDataReceived;
                process.ErrorDataReceived -= Process_OutputDataReceived;
                process.Dispose();
                lock (_processLock)
                {
                    // The field is cleared only if it still holds this process; a newer run may
                    // already have stored its own.
                    if (ReferenceEquals(_currentProcess, process))
                    {
                        _currentProcess = null;
                    }
                }
            }
        }

        private void Process_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            // Empty lines and the null that marks the end of a stream are dropped, so blank output
            // lines are not shown.
            if (!string.IsNullOrEmpty(e.Data))
            {
                AppendResultLine(e.Data);
            }
        }

        private void AppendResultLine(string line)
        {
            // Invoke is synchronous, so the calling reader thread waits until the line has been
            // added at Background priority.
            Dispatcher.Invoke(() =>
            {
                tb_cmd_result.AppendText(line + Environment.NewLine);
                tb_cmd_result.ScrollToEnd();
            }, System.Windows.Threading.DispatcherPriority.Background);
        }

        private string GetDefaultPingCommand()
        {
            // When "plat-domain" is missing or blank, the fallback host name below is used.
            var configuredDomain = ConfigurationManager.AppSettings["plat-domain"];
            var normalizedHost = (configuredDomain ?? string.Empty).Trim();

            if (string.IsNullOrWhiteSpace(normalizedHost))
            {
                normalizedHost = "platform.example";
            }

            Uri uri;
            if (Uri.TryCreate(normalizedHost, UriKind.Absolute, out uri))
            {
                normalizedHost = uri.Host;
            }
            else
            {
                int slashIndex = normalizedHost.IndexOf('/');
                // A leading slash (index 0) is kept, so only text after a non-empty host is
                // removed.
                if (slashIndex > 0)
                {
                    normalizedHost = normalizedHost.Substring(0, slashIndex);
                }
            }

            return "ping " + normalizedHost;
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            StopCurrentProcess();
        }

        /// <summary>
        /// The process is taken and the field cleared under the lock, then killed outside it;
        /// errors from HasExited or Kill are ignored and the process is always disposed.
        /// </summary>
        private void StopCurrentProcess()
        {
            Process processToStop = null;
            lock (_processLock)
            {
                processToStop = _currentProcess;
                _currentProcess = null;
            }

            if (processToStop != null)
            {
                try
                {
                    if (!processToStop.HasExited)
                    {
                        processToStop.Kill();
                    }
                }
                catch
                {
                }
                finally
                {
                    processToStop.Dispose();
                }
            }
        }
    }
}
