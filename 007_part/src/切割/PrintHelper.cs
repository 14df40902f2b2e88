/*
 * Writes a URL to an NFC tag through a native reader library, then prints an image with
 * System.Drawing printing. Print is the entry point. When NFC is enabled it sends a mode command,
 * opens the reader, finds a card, writes the URL as an NDEF record in 4-byte blocks and closes the
 * reader. Failures there are logged but do not stop the job. It then sets up a PrintDocument from
 * PrintParamInfo. Its PrintPage handler maps the background image, and optionally an overlay, onto
 * the page by one of three layout modes. SizeHelper supplies the unit conversions and lenient
 * number parsing, and NfcReader declares the native entry points.
 */
using NdefLibrary.Ndef;
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Text;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Drawing.Drawing2D;

namespace 切割
{
    public class PrintHelper
    {
        // 添加RF模式常量定义
        public enum SearchMode : byte
        {
            Idle = 0x00,     // 空闲模式（不搜索任何卡片）
            AllCards = 0x01  // 搜索所有兼容卡片
        }
        /// <summary>
        /// Lists installed printer names as the system reports them.
        /// </summary>
        public static List<string> GetPrinters()
        {
            List<string> printerNames = new List<string>();
            foreach (String printer in PrinterSettings.InstalledPrinters)
            {
                printerNames.Add(printer);
            }
            return printerNames;
        }

        
        /// <summary>
        /// Returns the resolutions of the named printer, or of the first installed printer when the
        /// name is blank; an unknown name or no printers gives an empty list.
        /// </summary>
        public static List<PrinterResolution> GetPrinterDpis(string printername)
        {
            foreach (String printer in PrinterSettings.InstalledPrinters)
            {
                if (!string.IsNullOrWhiteSpace(printername) && printername != printer) continue;
                PrinterSettings.PrinterResolutionCollection prClt = new PrinterSettings() { PrinterName = printer }.PrinterResolutions;
                return prClt.Cast<PrinterResolution>().ToList();
            }
            return new List<PrinterResolution>();
        }
        // 创建NDEF URL记录的字节数组
        private static byte[] CreateNdefUrl(string url)
        {
            // Wraps a one-record NDEF URI message in a tag-length-value frame: marker byte, one
            // length byte, then the message bytes.
            var uriRecord = new NdefUriRecord { Uri = url };
            var ndefMessage = new NdefMessage { uriRecord };
            byte[] ndefBytes = ndefMessage.ToByteArray();

            // 添加NDEF格式的长度前缀
            List<byte> finalBytes = new List<byte>();
            finalBytes.Add(0x03); // NDEF消息标记
            // The length is a single byte, so this prefix matches the message only when it is at
            // most 255 bytes; the cast keeps only the low eight bits of a longer length.
            finalBytes.Add((byte)ndefBytes.Length);
            finalBytes.AddRange(ndefBytes);

            byte[] result = finalBytes.ToArray();

            // 打印字节数组用于调试
            Console.WriteLine("NDEF Bytes (Hex):");
            // The hex dump goes to standard output, ahead of the two Base64 result lines that Main
            // prints there.
            Console.WriteLine(BitConverter.ToString(result).Replace("-", " "));

            return result;
        }
        // 写入长字符串到M1卡的函数
        public static bool WriteLongStringToM1Card(IntPtr hDev, string longString, byte startBlock)
        {
            // Splits the framed NDEF bytes into 4-byte blocks and writes them at consecutive
            // addresses from startBlock. Example: 23 bytes need ceil(23/4) = 6 blocks; from block
            // 4 they fill blocks 4 to 9, and the last holds 3 data bytes plus one zero. A failed
            // write stops at that block and returns false, and the blocks before it stay written.
            try
            {
                // 创建NDEF URL记录
                byte[] ndefData = CreateNdefUrl(longString);

                // 计算需要写入的块数
                int totalBlocks = (int)Math.Ceiling(ndefData.Length / 4.0);

                // 检查块范围是否有效（MIFARE 1K有64个块，0-63）
                if (startBlock < 1 || startBlock + totalBlocks - 1 > 63)
                {
                    Loger.info("错误：块地址超出有效范围(1-63)");
                    return false;
                }

                // 逐个块写入数据
                for (int i = 0; i < totalBlocks; i++)
                {
                    byte[] blockData = new byte[4];
                    // Only the last block can be short; for 23 bytes, i = 5 gives min(4, 23 - 20)
                    // = 3.
                    int bytesInBlock = Math.Min(4, ndefData.Length - i * 4);

                    // 复制数据到当前块
                    Array.Copy(ndefData, i * 4, blockData, 0, bytesInBlock);

                    // 填充剩余字节
                    for (int j = bytesInBlock; j < 4; j++)
                    {
                        blockData[j] = 0;
                    }

                    // 将字节数组转换为ASCII字符串
                    string blockDataString = Encoding.ASCII.GetString(blockData);

                    // The block address is widened to int for the native call, and any non-zero
                    // status counts as failure.
                    short result = NfcReader.SOY_SC_Write(hDev, (byte)(startBlock + i), blockData);

                    if (result != 0)
                    {
                        Loger.info($"写入块 {startBlock + i} 失败，错误代码: {result}");
                        return false;
                    }

                    Loger.info($"成功写入块 {startBlock + i}");
                }

                return true;
            }
            catch (Exception ex)
            {
                Loger.info("写入过程中发生错误: " + ex.Message);
                return false;
            }
        }

        // 完整的操作流程（根据SDK文档）
        public static bool WriteUrlWithFullProcess(IntPtr hDev, string url)
        {

            try
            {
                // 1. 寻卡（根据文档第25页）
                uint snrLen;
                byte[] snr = new byte[100];
                // The card search must succeed before any write. A non-zero status throws through
                // CheckResult, and the catch below turns it into false.
                CheckResult(NfcReader.SOY_SC_Card_n(hDev, (byte)SearchMode.AllCards, out snrLen, snr), "寻卡失败");

                // 2. 调用原始写入函数
                bool isSuccess = WriteLongStringToM1Card(hDev, url, 4);

                // A failed write returns at once, so the RF reset step is not reached.
                if (!isSuccess) return false;

                // 3. 关闭射频
                CheckResult(NfcReader.SOY_SC_Reset(hDev, 0), "关闭射频失败");

                return true;
            }
            catch (Exception ex)
            {
                Loger.info("操作失败: " + ex.Message);
                return false;
            }
        }

        // 统一错误处理函数
        private static void CheckResult(short result, string errorMessage)
        {
            // Turns a non-zero native status into an exception whose message carries the given
            // text and the code; zero returns silently.
            if (result != 0)
            {
                throw new Exception($"{errorMessage}，错误代码: {result}");
            }
        }

        /// <summary>
        /// Runs the optional NFC write, then prints. NFC errors are logged and printing goes on.
        /// Returns true once pd.Print returns; errors inside the page handler are only logged. An
        /// exception thrown by pd.Print itself, such as for an invalid printer, passes up to the
        /// caller.
        /// </summary>
        public static bool Print(PrintParamInfo pInfo)
        {
            Loger.info("NFC URL="+pInfo.NFC_Url+" print_NFC="+pInfo.print_NFC + "devcie" + pInfo.NFC_Device);
            // The NFC device is used only when the flag is set and the URL is non-empty.
            if (pInfo.print_NFC && !string.IsNullOrEmpty(pInfo.NFC_Url))
            {
                try
                {
                    //先切换到NFC
                    var actualHandle = NfcReader.SOY_PR_ExecCommandA(pInfo.NFC_Device, 0x02);

                    // 1. 初始化设备
                    int hDev = NfcReader.SOY_SC_Init(100);

                    // hDev is the int handle from SOY_SC_Init at port 100. It is cast to IntPtr
                    // for the calls that take that type and passed back as an int to SOY_SC_Exit.
                    try
                    {
                        bool isSuccess = WriteUrlWithFullProcess((IntPtr)hDev, pInfo.NFC_Url);

                        // 2. 显示结果
                        if (isSuccess)
                        {
                            Loger.info("URL写入成功！手机靠近此NFC标签时将自动打开该网址");
                        }
                        else
                        {
                            Loger.info("写入失败");
                        }

                        // 关闭设备
                        short result = NfcReader.SOY_SC_Exit(hDev);
                        // Command 1 is sent afterwards only when the NFC device and printer names
                        // differ; when they are the same, the device stays in the mode set by
                        // command 0x02.
                        if (pInfo.NFC_Device != pInfo.printer_name) NfcReader.SOY_PR_ExecCommandA(pInfo.NFC_Device, 1);// 设置为读写器

                    }
                    catch (Exception ex)
                    {
                        Loger.info("错误: " + ex.Message);
                    }
                }
                catch (Exception ex)
                {
                    Loger.info("发生错误：" + ex.Message);
                }
                finally
                {
                    
                }
                
            }
            // Printing runs whether or not the NFC step succeeded.
            Loger.info("进入打印.");
            PrintDocument pd = new PrintDocument();
            pd.PrinterSettings.PrinterName = pInfo.printer_name;
            Loger.info("打印机：" + pInfo.printer_name);
            //设定为批量打印需要先设置一下纸张宽高，否则最后会以当前定义为*1的倍数为高度进行打印
            string simuPaperSizeFile = AppDomain.CurrentDomain.BaseDirectory + "simu_papersize";
            // PaperSize takes hundredths of an inch. Example: 100 mm is 3.937 in, times 100 is
            // 393.7, rounded to 394.
            if (File.Exists(simuPaperSizeFile))
            {
                pd.DefaultPageSettings.PaperSize = new PaperSize("Custom",
                    ("" + pInfo.paper_size_hor.val_inch() * 100).RoundInt()
                    , 
                    ("" + pInfo.paper_size_ver.val_inch() * 100).RoundInt()
                    );
                Loger.info("纸张：" + pd.DefaultPageSettings.PaperSize);
            }
            pd.DefaultPageSettings.Landscape = pInfo.isLandscape == true;
            
            // Margins takes left, right, top and bottom in hundredths of an inch; the cast
            // truncates, so a 5 mm margin, 19.685, becomes 19.
            Margins margins = new Margins((int)(SizeHelper.val_inch(pInfo.paper_margin_left) * 100), (int)(SizeHelper.val_inch(pInfo.paper_margin_right) * 100), (int)(SizeHelper.val_inch(pInfo.paper_margin_top) * 100), (int)(SizeHelper.val_inch(pInfo.paper_margin_bottom) * 100));
            Loger.info("页边距：" + margins + ",对齐方式：" + pInfo.content_fit_to_paper_int);
            pd.DefaultPageSettings.Margins = margins;
            bool print_end = false;
            // The handler reloads both images from disk each time it runs. It never sets
            // HasMorePages, so the document is a single page.
            pd.PrintPage += (sender, e) =>
            {
                try
                {
                    Loger.info("打印绘制开始.");
                    Loger.info("开始读取文件:"+ pInfo.img_file_path);
                    // Image.FromFile keeps the file open until the image is disposed. A missing or
                    // unreadable background throws, the outer catch logs it, and nothing is drawn.
                    Bitmap image = (Image.FromFile(pInfo.img_file_path)) as Bitmap;//背景图
                    Bitmap fgimg = null;
                    if (!string.IsNullOrWhiteSpace(pInfo.print_fore_img)&& File.Exists(pInfo.print_fore_img))
                    {
                        try
                        {
                            fgimg = (Image.FromFile(pInfo.print_fore_img)) as Bitmap;//前景图
                        }
                        catch (Exception ex)
                        {
                            Loger.error("前景图加载异常，将不覆盖前景图，继续处理。 异常信息为："+ex);
                        }
                        
                    }
                    Loger.info("成功读取文件");
                    // 背景图页面原始宽高
                    int imgViewWidth = image.Width;
                    int imgViewHeight = image.Height;
                    //背景图原始精度
                    float printImagePrintDpi = image.HorizontalResolution;

                    int dstW = imgViewWidth;
                    int dstH = imgViewHeight;

                    //区域背景绘图"定位区域PrintableArea"            
                    RectangleF dstRect = e.MarginBounds;
                    RectangleF srcRect;

                    // Mode 0 keeps the whole image and its aspect ratio and places it inside the
                    // margin box by the alignment settings.
                    if (pInfo.content_fit_to_paper_int == 0)
                    {
                        // Example: a 300x200 margin box with a 600x300 image gives scale = min(0.5,
                        // 0.667) = 0.5, so the image is drawn at 300x150; centering adds 25 to Y.
                        var scale = Math.Min(dstRect.Width / dstW, dstRect.Height / dstH);
                        dstW = (int)(dstW * scale);
                        dstH = (int)(dstH * scale);
                        if (pInfo.content_align_hor == PAlignHor.center) dstRect.X += (dstRect.Width - dstW) / 2;
                        else if (pInfo.content_align_hor == PAlignHor.far) dstRect.X += dstRect.Width - dstW;
                        if (pInfo.content_align_ver == PAlignVer.center) dstRect.Y += (dstRect.Height - dstH) / 2;
                        else if (pInfo.content_align_ver == PAlignVer.far) dstRect.Y += dstRect.Height - dstH;
                        dstRect.Width = dstW;
                        dstRect.Height = dstH;
                        srcRect = new RectangleF(0, 0, imgViewWidth, imgViewHeight);
                    }
                    else if (pInfo.content_fit_to_paper_int == 1)
                    {
                        // Mode 1 stretches the whole image to the margin box, so the printed
                        // aspect ratio follows the box rather than the image.
                        dstRect = new RectangleF(e.MarginBounds.X, e.MarginBounds.Y, e.MarginBounds.Width, e.MarginBounds.Height);
                        srcRect = new RectangleF(0, 0, imgViewWidth, imgViewHeight);
                    }
                    else
                    {
                        // Physical-size layout: pixels become hundredths of an inch using a DPI
                        // that defaults to the image's own.
                        float sourceDpi = printImagePrintDpi;
                        var printerDpis = GetPrinterDpis(pInfo.printer_name);
                        // An enum's GetHashCode returns its underlying value, so these comparisons
                        // act as equality of kinds.
                        if (pInfo.printer_dpi != null && pInfo.printer_dpi.Kind.GetHashCode() != PrinterResolutionKind.Custom.GetHashCode())
                        {

                            if (printerDpis.Any())
                            {
                                var CustomRs = printerDpis.Where(a => a.Kind == PrinterResolutionKind.Custom).ToList();
                                if (CustomRs.Any())
                                {
                                    var customDpiValues = CustomRs.Select(a => a.X).OrderBy(a => a).ToList();
                                    var kinds = new List<PrinterResolutionKind> { PrinterResolutionKind.Draft, PrinterResolutionKind.Low, PrinterResolutionKind.Medium, PrinterResolutionKind.High }.Select(a => a.GetHashCode()).ToList();
                                    // A named kind is ranked among Draft, Low, Medium and High and
                                    // scaled onto the sorted custom values. Example with 150, 300
                                    // and 600: High gives perc 1.0 and index round(3 - 1) = 2, so
                                    // 600. Medium gives round(1.25) = 1, so 300. Low gives
                                    // round(0.5), which rounds to even 0, so 150. A kind not in
                                    // the list gives perc 0 and is clamped to 0.
                                    var perc = (kinds.IndexOf(pInfo.printer_dpi.Kind.GetHashCode()) + 1) / (double)kinds.Count();
                                    var index = Math.Min(customDpiValues.Count - 1, Math.Max(0, (perc * customDpiValues.Count() - 1).RoundInt()));
                                    sourceDpi = customDpiValues[index];
                                }
                            }
                        }
                        else if (pInfo.printer_dpi != null) sourceDpi = pInfo.printer_dpi.X;
                        // Example: an image 1200 pixels high at 300 DPI becomes 400 hundredths,
                        // which is 4 inches.
                        dstH = (dstH / sourceDpi * 100).RoundInt();
                        dstW = (dstW / sourceDpi * 100).RoundInt();
                        if (pInfo.content_align_hor == PAlignHor.center) dstRect.X += (dstRect.Width - dstW) / 2;
                        else if (pInfo.content_align_hor == PAlignHor.far) dstRect.X += dstRect.Width - dstW;
                        if (pInfo.content_align_ver == PAlignVer.center) dstRect.Y += (dstRect.Height - dstH) / 2;
                        else if (pInfo.content_align_ver == PAlignVer.far) dstRect.Y += dstRect.Height - dstH;
                        dstRect.Width = dstW;
                        dstRect.Height = dstH;
                        // Clipping to the margin box drops any part that would fall off the page;
                        // the source rectangle below is cut to match.
                        dstRect.Intersect(e.MarginBounds);
                        // The offsets choose which pixels the clipped area shows, keeping the same
                        // alignment inside the image. Example: 3000 px wide at 300 DPI is 1000
                        // hundredths. Centered in an 800-wide box, it is clipped to 800, offsetX =
                        // 1500 - 800*300/200 = 300, and the source is the middle 2400 px.
                        int offsetX = 0; int offsetY = 0;
                        if (pInfo.content_align_hor == PAlignHor.near) offsetX = 0;
                        else if (pInfo.content_align_hor == PAlignHor.center) offsetX = (imgViewWidth / 2f - dstRect.Width * sourceDpi / 200).RoundInt();
                        else if (pInfo.content_align_hor == PAlignHor.far) offsetX = (imgViewWidth - dstRect.Width * sourceDpi / 100).RoundInt();
                        if (pInfo.content_align_ver == PAlignVer.near) offsetY = 0;
                        else if (pInfo.content_align_ver == PAlignVer.center) offsetY = (imgViewHeight / 2f - dstRect.Height * sourceDpi / 200).RoundInt();
                        else if (pInfo.content_align_ver == PAlignVer.far) offsetY = (imgViewHeight - dstRect.Height * sourceDpi / 100).RoundInt();
                        srcRect = new RectangleF(offsetX, offsetY, dstRect.Width * sourceDpi / 100, dstRect.Height * sourceDpi / 100);
                    }


                    Loger.info($"即将绘制：e-margin:{e.MarginBounds.X},{e.MarginBounds.Y},{e.MarginBounds.Width},{e.MarginBounds.Height},source:{srcRect.X},{srcRect.Y},{srcRect.Width},{srcRect.Height},to:{dstRect.X},{dstRect.Y},{dstRect.Width},{dstRect.Height}");
                    // The right and bottom insets ride in Width and Height, so the next line takes
                    // left plus right off the width and top plus bottom off the height. Example: a
                    // 400x300 area with left 10, top 20, right 10, bottom 20 becomes 380x260,
                    // moved by 10 and 20.
                    RectangleF innershrinkArea = new RectangleF(pInfo.print_content_inner_left, pInfo.print_content_inner_top, pInfo.print_content_inner_right, pInfo.print_content_inner_bottom);

                    //收缩打印范围
                    RectangleF oldDst = dstRect;
                    RectangleF newDst = new RectangleF(dstRect.X + innershrinkArea.X, dstRect.Y + innershrinkArea.Y, dstRect.Width - innershrinkArea.X - innershrinkArea.Width, dstRect.Height - innershrinkArea.Y - innershrinkArea.Height);
                    // Insets that would leave no positive area are ignored and reported in both
                    // the info and error logs.
                    if (newDst.Width > 0 && newDst.Height > 0)
                    {
                        Loger.info("将绘制区域从" + dstRect + " 收缩为：" + newDst);
                        dstRect = newDst;
                    }
                    else
                    {
                        Loger.info("指定的收缩距离无效！因此不使用收缩距离设置，跳过，继续使用原目标区域：" + dstRect);
                        Loger.error("指定的收缩距离无效！因此不使用收缩距离设置，跳过，继续使用原目标区域：" + dstRect);
                    }

                    // For layouts 0 and 1, each image is first copied at full pixel size into a
                    // new bitmap with high-quality settings, and that copy is printed. The overlay
                    // uses the same source and destination rectangles, so it lines up with the
                    // background.
                    if (pInfo.content_fit_to_paper_int == 0 || pInfo.content_fit_to_paper_int == 1)
                    {

                        Bitmap newIm = new Bitmap(imgViewWidth, imgViewHeight); //新图   
                        Graphics gNew = Graphics.FromImage(newIm);
                        gNew.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                        gNew.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                        gNew.DrawImage(image, new Rectangle(0, 0, newIm.Width, newIm.Height), new Rectangle(0, 0, imgViewWidth, imgViewHeight), GraphicsUnit.Pixel);
                        image.Dispose();
                        image = newIm;
                        e.Graphics.DrawImage(image, dstRect, srcRect, GraphicsUnit.Pixel);
                        gNew.Dispose();
                        image.Dispose();

                        if (fgimg != null)
                        {

                            newIm = new Bitmap(imgViewWidth, imgViewHeight); //新图   
                            gNew = Graphics.FromImage(newIm);
                            gNew.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                            gNew.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                            gNew.DrawImage(fgimg, new Rectangle(0, 0, newIm.Width, newIm.Height), new Rectangle(0, 0, imgViewWidth, imgViewHeight), GraphicsUnit.Pixel);
                            fgimg.Dispose();
                            fgimg = newIm;
                            e.Graphics.DrawImage(fgimg, dstRect, srcRect, GraphicsUnit.Pixel);
                            gNew.Dispose();
                            fgimg.Dispose();
                        }

                    }
                    else
                    {
                        // The visible part of the image is drawn into the placed, clipped area. The
                        // overlay is not drawn in this mode.
                        e.Graphics.DrawImage(image, dstRect, srcRect, GraphicsUnit.Pixel);
                    }

                    // Disposing here also covers the physical-size branch and releases the file
                    // locks that Image.FromFile took.
                    image.Dispose();
                    fgimg?.Dispose();
                    Loger.info("绘制完成");



                }
                catch (Exception exc)
                {
                    // A drawing failure shows up only in the error log; Print still returns true.
                    Loger.error(exc);
                }
                finally
                {
                    print_end = true;
                }




            };

            var printController = new StandardPrintController();
            //印刷画面を表示しないようにする
            pd.PrintController = printController;
            Loger.info("即将批量打印"+pInfo.print_rst_count+"份");
            // Copies is a short, so the count is cast.
            pd.PrinterSettings.Copies = (short)pInfo.print_rst_count;
            print_end = false;
            // With StandardPrintController the call is synchronous, so the PrintPage handler has
            // finished when it returns.
            pd.Print();
            return true;
        }




    }

    public static class SizeHelper
    {
        /// <summary>
        /// Inches from a SizeItem. mm is divided by 25.4 (len / 2.54 * 0.1), so 25.4 mm gives 1.0;
        /// an unlisted unit returns len unchanged.
        /// </summary>
        public static double val_inch(this SizeItem size)
        {
            switch (size.len_unit)
            {
                case PUnitType.mm: return (double)size.len / 2.54 * 0.1;
                case PUnitType.cm: return (double)size.len / 2.54;
                case PUnitType.inch: return (double)size.len;
                default: return (double)size.len;
            }
        }
        /// <summary>
        /// Centimeters: 10 mm gives 1.0 and 1 inch gives 2.54; an unlisted unit returns len
        /// unchanged.
        /// </summary>
        public static double val_cm(this SizeItem size)
        {
            switch (size.len_unit)
            {
                case PUnitType.mm: return (double)size.len * 0.1;
                case PUnitType.cm: return (double)size.len;
                case PUnitType.inch: return (double)size.len * 2.54;
                default: return (double)size.len;
            }
        }
        /// <summary>
        /// Rounds any value by formatting it with ToString and parsing it back, so numbers and
        /// numeric strings both work and anything unparsable gives 0. Math.Round rounds halves to
        /// even: 2.5 gives 2 and 3.5 gives 4.
        /// </summary>
        public static int RoundInt(this object obj)
        {
            if (obj == null) return 0;
            var db = ValDb(obj);
            return (int)Math.Round(db);
        }
        /// <summary>
        /// A failed parse leaves db at 0, so non-numeric input never throws.
        /// </summary>
        public static double ValDb(this object obj)
        {
            if (obj == null) return 0;
            double db = 0;
            double.TryParse(obj.ToString(), out db);
            return db;
        }
    }
    /// <summary>
    /// P/Invoke declarations for the native reader library, loaded by a relative path. Callers
    /// treat a status of 0 as success. SOY_SC_Init returns an int handle, which the card calls take
    /// as IntPtr.
    /// </summary>
    public class NfcReader
    {
        const string DllName = "./SeaorySDK.dll";

        // 设备初始化（来自文档第41页）
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern int SOY_SC_Init(short port); // port=100表示COM100

        // 关闭设备
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern short SOY_SC_Exit(int handle);

        // 复位射频卡 SOY_SC_Reset
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern short SOY_SC_Reset(IntPtr hDev, ushort nMsec);

        // 协议层
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern short SOY_SC_ConfigCard(IntPtr hDev, byte cardtype);
        // 寻卡函数
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern short SOY_SC_Card_n(
            IntPtr hDev,
            byte _Mode,
            out uint SnrLen,
            [Out] byte[] _Snr);

        // 验证密码2 SOY_SC_AuthenticationPassAddr
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern short SOY_SC_AuthenticationPassAddr(
            IntPtr hDev,
            byte _Mode,
            byte _Addr,
            byte[] passbuff);

        // 写卡数据
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern short SOY_SC_Write(
            IntPtr hDev,
            int _Adr,
            byte[] _Data);


        // 读卡数据
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern short SOY_SC_Read(
            IntPtr hDev,
            byte _Adr,
            [Out] byte[] _Data);

        /// <summary>
        /// No CharSet is given, so the name string is marshaled as ANSI, matching the A entry
        /// point. Print calls it with 0x02 before opening the reader and may call it with 1
        /// afterwards.
        /// </summary>
        [DllImport(DllName, EntryPoint = "SOY_PR_ExecCommandA", CallingConvention = CallingConvention.StdCall)]
        public static extern int SOY_PR_ExecCommandA(string szPrinterNameA, int dwCommand);
    }
}
