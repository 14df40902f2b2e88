/*
 * Command-line entry point that runs one print job. The first argument is a Base64 UTF-8 file name
 * relative to the executable folder, and that file's JSON becomes the PrintParamInfo passed to
 * PrintHelper.Print. The result goes to standard output as two Base64 lines: a status, then a
 * message.
 */
using System;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using NdefLibrary.Ndef;

namespace 切割
{
    class Program
    {

        static void Main(string[] args)
        {
            // With no argument, nothing is printed and nothing is written to output.
            if (args == null || args.Length == 0)
                return;
            try
            {
                var item = args[0];
                item = Base64ToString(item);
                var spath = AppDomain.CurrentDomain.BaseDirectory + item;
                if (!File.Exists(spath))
                {
                    Loger.error("数据文件不存在，无法打印");
                    Console.WriteLine(StringToBase64("false"));
                    Console.WriteLine(StringToBase64("数据文件不存在，无法打印"));
                    return;
                }
                var content = File.ReadAllText(spath);
                // The job file is deleted after reading; with a debugger attached it is kept.
                if(!System.Diagnostics.Debugger.IsAttached)
                {
                    File.Delete(spath);
                }
                PrintParamInfo pInfo = JsonConvert.DeserializeObject<PrintParamInfo>(content);
                var isok = PrintHelper.Print(pInfo);
                // bool.ToString gives "True" or "False", while the error paths print lowercase
                // "false", so the status line differs in case between these paths.
                Console.WriteLine(StringToBase64(isok.ToString()));
                if (isok) Console.WriteLine(StringToBase64("成功"));
                else Console.WriteLine(StringToBase64("失败"));
            }
            catch (Exception ex)
            {
                // Any exception, including bad Base64 in the argument or malformed JSON, is logged
                // and reported as a false status followed by the exception message.
                Loger.error(ex);
                Console.WriteLine(StringToBase64("false"));
                Console.WriteLine(StringToBase64(ex.Message));
            }
        }
        public static string StringToBase64(string input)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(input);
            return Convert.ToBase64String(bytes);
        }

        public static string Base64ToString(string input)
        {
            byte[] bytes = Convert.FromBase64String(input);
            return Encoding.UTF8.GetString(bytes);
        }

    }
}
