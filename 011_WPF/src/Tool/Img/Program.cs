/*
 * Command-line entry point that decodes five Base64 arguments, runs one image through a colour
 * configuration and reports the outcome as a process exit code. The arguments are, in order, the
 * source image path, the config file path, the output path, the output format and the JPEG
 * quality. Results and failures are logged through LogerImg.
 */
using System;
using System.Linq;
using System.Text;
using WPF调色;

namespace Tool.Img
{
    class Program
    {
        static void Main(string[] args)
        {
            // With a debugger attached, the real arguments are replaced by a built-in list, so
            // runs started from the debugger ignore the command line.
            if (System.Diagnostics.Debugger.IsAttached)
            {
                args = @"RDpcSklFTElcc3JjXFBFUEVc6K6+5aSH56uvVjE1LTdcUGVwZS1mb3RvLUNsaWVudFxQaG90b0FwcC5WMy1YNjQtVXdwXGJpblxEZWJ1Z1xjYWNoZS1waG9cMjAyNTA5MjZcbWVyZ2UtcHJpbnRcMjAyNTA5MjYxMjU2MTc1ODUuSlBH RDpcSklFTElcc3JjXFBFUEVc6K6+5aSH56uvVjE1LTdcUGVwZS1mb3RvLUNsaWVudFxQaG90b0FwcC5WMy1YNjQtVXdwXGJpblxEZWJ1Z1xjYWNoZS1jZmdccHJ0LmNvbG9yXDlmMGNjNTFiLTQ0NjMtNGFhYi04Mzc3LWJlYjQ0ZTFkNDE4Ni5jb2xvcg== RDpcSklFTElcc3JjXFBFUEVc6K6+5aSH56uvVjE1LTdcUGVwZS1mb3RvLUNsaWVudFxQaG90b0FwcC5WMy1YNjQtVXdwXGJpblxEZWJ1Z1xjYWNoZS1waG9cMjAyNTA5MjZcbWVyZ2UtcHJpbnRcMjAyNTA5MjYxMjU2MTc1ODUuSlBH SlBH MTAw"
                     .Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);
            }
            // Exit codes are 1 for fewer than five arguments, 2 when processing reports failure, 3
            // on any exception and 0 on success. Arguments past the fifth are decoded but not
            // used.
            if (args == null || args.Length < 5) {
                System.LogerImg.error("参数错误，中断img处理");
                Environment.Exit(1);
                return;
            }
            try {
                var processedParams = args.Select(a => Base64ToString(a)).ToArray();
                var sourceImagePath = processedParams[0];
                var configFilePath = processedParams[1];
                var outputImagePath = processedParams[2];
                var format = processedParams[3];
                // int.Parse throws on non-numeric text; that lands in the catch and exits with 3.
                var jpegQuality = int.Parse(processedParams[4]);

                if (!ImageProcessingHelper.ProcessImageWithConfig(sourceImagePath, configFilePath, outputImagePath, true, format, jpegQuality)) {
                    System.LogerImg.error("图像处理失败，中断img处理");
                    Environment.Exit(2);
                    return;
                }
                System.LogerImg.info("图像处理成功:" + outputImagePath);
                // 成功处理后退出
                Environment.Exit(0);
            } catch (Exception e) {
                System.LogerImg.error("图像处理异常，中断img处理");
                System.LogerImg.error(e);
                Environment.Exit(3);
            }
        }

        /// <summary>
        /// Falls back to the raw argument when it is not valid Base64: "100" has three characters,
        /// not a multiple of four, so decoding throws and "100" is returned unchanged. A plain
        /// value that happens to be valid Base64 is decoded instead.
        /// </summary>
        static string Base64ToString(string input) {
            try {
                byte[] data = Convert.FromBase64String(input);
                return Encoding.UTF8.GetString(data);
            }
            catch (Exception) {
                return input;
            }
        }
    }
}
