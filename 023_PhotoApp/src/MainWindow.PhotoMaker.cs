using System;
using System.ComponentModel;
using System.IO;
using System.Text;

namespace PhotoApp
{
    public partial class MainWindow : System.Windows.Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Runs the composer (phomaker.exe) on one job: the job file written under cache\makedata
        /// (a serialized PhotoMakerInfo) and the output type or event ("jpg", "png"). True when the
        /// composer exits with 0; output holds what it wrote to stdout and stderr.
        /// </summary>
        private bool TryRunPhotoMaker(string exe_file, string job_file, string evs, string label, out string output)
        {
            output = "";
            if (!File.Exists(exe_file))
            {
                output = "合成程序不存在：" + exe_file;
                Loger.error(label + "：" + output);
                return false;
            }
            var sb = new StringBuilder();
            bool ok = ProcessHelper.CallExe_Hide_LogInfoError(exe_file, "\"" + job_file + "\" " + evs,
                a => { lock (sb) sb.AppendLine(a); },
                a => { lock (sb) sb.AppendLine(a); });
            lock (sb) output = sb.ToString();
            Loger.info(label + "：合成程序" + (ok ? "成功" : "失败") + "：" + job_file + "，" + output);
            return ok;
        }
    }
}
