/*
 * Runs a console helper that prints one image through DS_620Control and reports the outcome on
 * standard output as Base64-encoded UTF-8 lines. When a debugger is attached, it prints a fixed
 * image from the base directory. Otherwise it decodes a data file name and a copy count from the
 * arguments, reads a JSON PrintParamInfo from that file, starts the SDK with its printer name, and
 * calls SetPrint with the same three CSV table paths. The caller reads "true" on success, or
 * "false" followed by a message line.
 */
using Microsoft.VisualBasic;
using Newtonsoft.Json;
using QuaviNor;
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

namespace Tool.PanoramaPrint
{
    internal class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            try
            {
                if (Debugger.IsAttached)
                {
                    var di = new DS_620Control();
                    var r = di.InitSDK("DP-DS620");
                    Loger.error("init" + r.ToString());
                    Loger.error(AppDomain.CurrentDomain.BaseDirectory + @"ParameterFiles\ICCTblData_0010.csv");
                    if (r >= 0)
                    {
                        Loger.error(AppDomain.CurrentDomain.BaseDirectory + "18004200.png");
                        di.SetPrint(1, AppDomain.CurrentDomain.BaseDirectory + "18004200.png", AppDomain.CurrentDomain.BaseDirectory + @"ParameterFiles\ICCTblData_0010.csv", AppDomain.CurrentDomain.BaseDirectory + @"ParameterFiles\LUTData_0010.csv", AppDomain.CurrentDomain.BaseDirectory + @"ParameterFiles\CorrectTableData.csv");
                        Console.WriteLine(Program.StringToBase64("true"));
                    }
                }
                else
                {
                    // With no arguments the process exits without writing anything, so the caller
                    // gets neither "true" nor "false".
                    if (args == null || args.Length == 0)
                    {
                        return;
                    }

                    try
                    {
                        var filename = Base64ToString(args[0]);
                        // A missing second argument or a count outside the Int16 range throws
                        // here, and the catch below turns that into "false" plus the exception
                        // message.
                        var count = Convert.ToInt16(Base64ToString(args[1]));
                        var path = System.AppDomain.CurrentDomain.BaseDirectory + filename;
                        if (!File.Exists(path))
                        {
                            Loger.error("数据文件不存在，无法打印");
                            Console.WriteLine(Program.StringToBase64("false"));
                            Console.WriteLine(Program.StringToBase64("数据文件不存在，无法打印"));
                            return;
                        }

                        var content = File.ReadAllText(path);
                        // The data file is deleted after it is read unless a prt.test file exists
                        // in the base directory. Because deletion comes before deserialization, a
                        // file with bad JSON is still removed.
                        if (!File.Exists(AppDomain.CurrentDomain.BaseDirectory + "prt.test"))
                            File.Delete(path);
                        var printinfo = JsonConvert.DeserializeObject<PrintParamInfo>(content);
                        var di = new DS_620Control();
                        var r = di.InitSDK(printinfo.printer_name);
                        // Only a negative InitSDK result is treated as failure, so zero counts as
                        // success.
                        if (r >= 0)
                        {
                            di.SetPrint(count, printinfo.img_file_path, AppDomain.CurrentDomain.BaseDirectory + @"ParameterFiles\ICCTblData_0010.csv", AppDomain.CurrentDomain.BaseDirectory + @"ParameterFiles\LUTData_0010.csv", AppDomain.CurrentDomain.BaseDirectory + @"ParameterFiles\CorrectTableData.csv");
                            Console.WriteLine(Program.StringToBase64("true"));
                        }
                        else
                        {
                            Loger.error("打印机初始化失败");
                            Console.WriteLine(Program.StringToBase64("false"));
                            Console.WriteLine(StringToBase64("打印机初始化失败"));
                        }
                    }
                    catch (Exception ex)
                    {
                        Loger.error(ex);
                        Console.WriteLine(Program.StringToBase64("false"));
                        Console.WriteLine(Program.StringToBase64(ex.Message));
                    }
                }

            }
            catch (Exception ex)
            {
                // This outer catch only logs the error, so the caller gets no result line.
                Loger.error(ex.Message);
            }
        }


        /// <summary>
        /// For example, "true" becomes the UTF-8 bytes 74 72 75 65, which encode to "dHJ1ZQ==".
        /// </summary>
        public static string StringToBase64(string input)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(input);
            return System.Convert.ToBase64String(bytes);
        }

        public static string Base64ToString(string input)
        {
            // Input that is not valid Base64 throws FormatException, which Main's inner catch
            // reports as "false".
            byte[] bytes = System.Convert.FromBase64String(input);
            return Encoding.UTF8.GetString(bytes);
        }
    }

}
