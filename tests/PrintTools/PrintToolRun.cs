using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;

namespace Tests.PrintTools
{
    /// <summary>
    /// Runs a print tool's Main in this process and reads what it prints. The printer is the CUPS
    /// PDF queue made by stubs/cups/setup.sh; its PDFs land in /var/spool/cups-pdf/&lt;user&gt;.
    /// </summary>
    static class PrintToolRun
    {
        public const string Printer = "PDF";
        static readonly string PdfDir = Path.Combine("/var/spool/cups-pdf", Environment.UserName);

        public static string B64(string s) => Convert.ToBase64String(Encoding.UTF8.GetBytes(s));
        public static string UnB64(string s) => Encoding.UTF8.GetString(Convert.FromBase64String(s));

        /// <summary>Calls the (internal) 切割.Program.Main of the tool's assembly; returns its output lines.</summary>
        public static string[] Main(Assembly tool, params string[] args)
        {
            var main = tool.GetType("切割.Program").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
            var old = Console.Out;
            var sw = new StringWriter();
            Console.SetOut(sw);
            try { main.Invoke(null, new object[] { args }); }
            finally { Console.SetOut(old); }
            var text = sw.ToString().Replace("\r", "");
            return text.Substring(0, text.Length - 1).Split('\n');
        }

        public static string[] Pdfs() => Directory.Exists(PdfDir) ? Directory.GetFiles(PdfDir, "*.pdf") : new string[0];

        /// <summary>The PDF that appeared since <paramref name="before"/>, waiting up to 30 s for cups-pdf.</summary>
        public static string NewPdf(string[] before)
        {
            for (int i = 0; i < 150; i++)
            {
                var added = Pdfs().Except(before).ToList();
                if (added.Count > 0) { Thread.Sleep(300); return added[0]; }
                Thread.Sleep(200);
            }
            return null;
        }

        public static string MakeImage(string name, int w, int h)
        {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
            using (var bmp = new Bitmap(w, h))
            {
                using (var g = Graphics.FromImage(bmp))
                {
                    g.Clear(Color.White);
                    g.FillEllipse(Brushes.Blue, w / 4, h / 4, w / 2, h / 2);
                }
                bmp.Save(path, System.Drawing.Imaging.ImageFormat.Png);
            }
            return path;
        }
    }
}
