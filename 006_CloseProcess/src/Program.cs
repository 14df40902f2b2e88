/*
 * Ends every running process whose name is in a fixed list, ignoring failures to kill single
 * processes, and writes any other exception to a text file beside the executable.
 */
using System;
using System.IO;

namespace CloseProcess
{
    static class Program
    {
        static void Main()
        {
                try
                {
                    string[] Programname = { "tool.load", "tool.msg", "PhotoApp", "PhotoApp.Page", "img2vd", "AFCApp", "vdcutoutlib", "photo.hist", "PicControl" };
            foreach (string name in Programname)
            {
                var proc = System.Diagnostics.Process.GetProcessesByName(name);// 根据进程名得到进程对象数组。
                    if (proc.Length > 0)
                    {
                        foreach (System.Diagnostics.Process thisproc in proc)
                        {
                            // Each kill has its own try, so a process that has already exited or
                            // refuses access does not stop the others.
                            try
                            {
                                thisproc.Kill();// 关闭进程。
                            }
                            catch (Exception ex)
                            {
;
                            }
                        }
                    }
            }
        }
                catch (Exception e)
                {
                    try {
                        // This overwrites re.txt each time, and a failed write is swallowed so
                        // Main never throws.
                        File.WriteAllText(AppDomain.CurrentDomain.BaseDirectory + "re.txt", e.ToString());
                    }
                    catch (Exception ex) { }
                }
        }
    }
}
