using System;
using System.IO;
using Xunit;
using static Tests.ProgramRunner;

namespace Tests.CloseProcess
{
    public class CloseProcessTests
    {
        [Fact]
        public void Runs_cleanly_with_none_of_the_named_processes_present()
        {
            string re = AppDomain.CurrentDomain.BaseDirectory + "re.txt";
            File.Delete(re);

            var lines = RunMain("CloseProcess", "CloseProcess.Program");

            Assert.Empty(lines);
            Assert.False(File.Exists(re));
        }

        [Fact]
        public void Ends_a_running_helper_process()
        {
            // A copy of sleep named like one of the helpers it closes.
            string exe = Path.Combine(Path.GetTempPath(), "img2vd");
            File.Copy("/bin/sleep", exe, true);
            var p = System.Diagnostics.Process.Start(exe, "60");
            try
            {
                RunMain("CloseProcess", "CloseProcess.Program");

                Assert.True(p.WaitForExit(5000));
            }
            finally
            {
                if (!p.HasExited) p.Kill();
                File.Delete(exe);
            }
        }
    }
}
