/*
 * Prints one image file on a named Windows printer through System.Drawing.Printing, and lists the
 * installed printers and their resolutions. Print builds a PrintDocument from a PrintParamInfo and
 * loads the image. Its PrintPage handler then either scales the image to fit the margin area or
 * places it at physical size, using a DPI taken from the image or picked from the printer's custom
 * resolutions via GetPrinterDpis. Progress goes to Loger and to the optional action_pageprint
 * callback. SizeHelper converts SizeItem lengths to inches, which Print turns into hundredths of
 * an inch for the margins.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;

namespace PhotoApp
{
    public class PrintHelper
    {

        private static int printDone;

        /// <summary>
        /// Optional progress callback; when set, the page handler passes it the same status text it
        /// logs at the start and end of drawing.
        /// </summary>
        internal static Action<string> action_pageprint;
        internal static Action action_send_cmd;

        /// <summary>
        ///     获取电脑已安装的打印机列表
        /// </summary>
        /// <returns></returns>
        public static List<string> GetPrinters()
        {
            var obj = new List<string>();
            foreach (string i in PrinterSettings.InstalledPrinters)
            {
                obj.Add(i);
            }
            return obj;
        }

        /// <summary>
        ///     获取打印机的Dpi
        /// </summary>
        /// <param name="printername"></param>
        /// <returns></returns>
        public static List<PrinterResolution> GetPrinterDpis(string printername)
        {
            // A null or whitespace name matches the first installed printer, so that printer's
            // resolutions are returned; a name matching no printer gives an empty list.
            foreach (string printer in PrinterSettings.InstalledPrinters)
            {
                if (string.IsNullOrWhiteSpace(printername) || printername == printer)
                {
                    var ps = new PrinterSettings { PrinterName = printer };
                    PrinterSettings.PrinterResolutionCollection dpis = ps.PrinterResolutions;
                    var entity = new List<PrinterResolution>();
                    foreach (PrinterResolution i in dpis)
                    {
                        entity.Add(i);
                    }
                    return entity;
                }
            }
            return new List<PrinterResolution>();
        }

        /// <summary>
        ///     获取打印机的Dpi
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, List<PrinterResolution>> GetPrinterDpis()
        {
            // Maps every installed printer name to its full resolution list, building a new
            // PrinterSettings per name because PrinterResolutions reflects the PrinterName set on
            // it.
            var dic = new Dictionary<string, List<PrinterResolution>>();
            foreach (string printer in PrinterSettings.InstalledPrinters)
            {
                var printSetting = new PrinterSettings { PrinterName = printer };
                dic.Add(printer, printSetting.PrinterResolutions.Cast<PrinterResolution>().ToList());
            }
            return dic;
        }

        public static void Print(PrintParamInfo pInfo)
        {
            Loger.info("进入打印.");
            var pdoc = new PrintDocument();
            pdoc.PrinterSettings.PrinterName = pInfo.printer_name;
            Loger.info("打印机：" + pInfo.printer_name);

            // Set the sheet.
            pdoc.DefaultPageSettings.Landscape = pInfo.isLandscape.GetValueOrDefault();

            //边距，百分之一英寸
            var margins = new Margins((int)(pInfo.paper_margin_left.val_inch() * 100), (int)(pInfo.paper_margin_right.val_inch() * 100), (int)(pInfo.paper_margin_top.val_inch() * 100),
                (int)(pInfo.paper_margin_bottom.val_inch() * 100));
            Loger.info("页边距：" + margins);

            // Each SizeItem is converted to inches, multiplied by 100 and truncated, since Margins
            // is in hundredths of an inch: a 10 mm margin is 10/25.4 = 0.3937 in, stored as 39.
            pdoc.DefaultPageSettings.Margins = margins;

            Loger.info("开始读取文件:" + pInfo.img_file_path);
            // The image is loaded once and stays open while printing; the finally block below
            // disposes it after Print returns.
            System.Drawing.Image iimg = System.Drawing.Image.FromFile(pInfo.img_file_path);
            Loger.info("成功读取文件");

            var imageWidth = iimg.Width;
            var imageHeight = iimg.Height;

            // These start at the image's pixel size and are shared with the page handler, which
            // reassigns them from their current values when it runs.
            var newWidth = imageWidth;
            var newHeight = imageHeight;

            // Builds bounds as the destination rectangle on the page and graphic as the source
            // rectangle in image pixels, then passes both to DrawImage; any exception is logged
            // and swallowed, so Print still completes.
            pdoc.PrintPage += delegate (object sender, PrintPageEventArgs e)
            {
                try
                {
                    Loger.info("打印绘制开始.");

                    if (action_pageprint != null)
                    {
                        action_pageprint("打印绘制开始.");
                    }

                    //整个存放打印数据的区域。
                    RectangleF bounds = e.MarginBounds;
                    RectangleF graphic = new RectangleF();

                    //应用页边距设置后的范围。
                    if (pInfo.content_fit_to_paper)
                    {
                        // The smaller scale factor keeps the whole image inside the margin area
                        // with its aspect ratio; for a 700x950 area and a 1400x1000 image the
                        // ratios are 0.5 and 0.95, giving 700x500, and vertical centering then
                        // shifts Y by 225.
                        float ratio = Math.Min(bounds.Width / (float)imageWidth, bounds.Height / (float)imageHeight);
                        newWidth = (int)(imageWidth * ratio);
                        newHeight = (int)(imageHeight * ratio);
                        // Near alignment leaves bounds at the top-left of the margin area; center
                        // and far shift it by half or all of the unused space.
                        if (pInfo.content_align_hor == PAlignHor.center)
                        {
                            bounds.X += (bounds.Width - newWidth) / 2;
                        }
                        else if (pInfo.content_align_hor == PAlignHor.far)
                        {
                            bounds.X += bounds.Width - newWidth;
                        }

                        if (pInfo.content_align_ver == PAlignVer.center)
                        {
                            bounds.Y += (bounds.Height - newHeight) / 2;
                        }
                        else if (pInfo.content_align_ver == PAlignVer.far)
                        {
                            bounds.Y += bounds.Height - newHeight;
                        }

                        bounds.Width = newWidth;
                        bounds.Height = newHeight;
                        graphic = new RectangleF(0, 0, iimg.Width, iimg.Height);
                    }
                    else
                    {
                        // Without a printer_dpi the image's own horizontal DPI is used, so the
                        // image prints at the physical size its metadata gives.
                        float horDpi = iimg.HorizontalResolution;
                        List<PrinterResolution> dpis = GetPrinterDpis(pInfo.printer_name);
                        if (pInfo.printer_dpi != null)
                        {
                            // Kinds are compared through GetHashCode, which for these enums yields
                            // their numeric value; a non-Custom kind picks one of the printer's
                            // Custom resolutions, while a Custom kind uses its own X directly.
                            if (pInfo.printer_dpi.Kind.GetHashCode() != PrinterResolutionKind.Custom.GetHashCode())
                            {
                                if (dpis.Any())
                                {
                                    List<PrinterResolution> customDpis =
                                        dpis.Where(a => a.Kind == PrinterResolutionKind.Custom).ToList();
                                    if (customDpis.Any())
                                    {
                                        List<int> horDpis = customDpis.Select(a => a.X).OrderBy(a => a).ToList();
                                        List<int> plevels =
                                            new[]
                                            {
                                                PrinterResolutionKind.Draft, PrinterResolutionKind.Low,
                                                PrinterResolutionKind.Medium, PrinterResolutionKind.High
                                            }.Select(a => a.GetHashCode()).ToList();
                                        // The kind's rank among Draft to High selects a position
                                        // in the sorted custom DPI list. With DPIs 150, 300, 600,
                                        // 1200, Medium gives (2+1)/4 = 0.75 and index 0.75*4-1 =
                                        // 2, so 600; Draft gives 150 and High 1200. A kind not in
                                        // the list gets IndexOf -1, fraction 0, clamped to index
                                        // 0.
                                        double idx = (double)(plevels.IndexOf(pInfo.printer_dpi.Kind.GetHashCode()) +
                                                              1) /
                                                     plevels.Count;
                                        var ldx = (int)Math.Min(horDpis.Count - 1,
                                            Math.Max(0, (int)(idx * horDpis.Count - 1)));
                                        horDpi = horDpis[ldx];
                                    }
                                }
                            }
                            else
                            {
                                horDpi = pInfo.printer_dpi.X;
                            }
                        }

                        // Pixels divided by DPI give inches, and times 100 give the hundredths of
                        // an inch that MarginBounds uses: 1200 px at 300 dpi becomes 400, that is
                        // 4 in. Both axes use the horizontal DPI.
                        newWidth = (int)(((float)newWidth / horDpi) * 100);
                        newHeight = (int)(((float)newHeight / horDpi) * 100);

                        if (pInfo.content_align_hor == PAlignHor.center)
                        {
                            bounds.X += (bounds.Width - newWidth) / 2;
                        }
                        else if (pInfo.content_align_hor == PAlignHor.far)
                        {
                            bounds.X += bounds.Width - newWidth;
                        }

                        if (pInfo.content_align_ver == PAlignVer.center)
                        {
                            bounds.Y += (bounds.Height - newHeight) / 2;
                        }
                        else if (pInfo.content_align_ver == PAlignVer.far)
                        {
                            bounds.Y += bounds.Height - newHeight;
                        }

                        bounds.Width = newWidth;
                        bounds.Height = newHeight;
                        // Clipping to the margin area drops the part of the placed image that
                        // would fall outside; with a 300-wide area and a centered 400-wide image,
                        // X moves back by 50 and the width is cut to 300.
                        bounds.Intersect(e.MarginBounds);

                        int gx = 0;
                        if (pInfo.content_align_hor == PAlignHor.near)
                        {
                            gx = 0;
                        }
                        else if (pInfo.content_align_hor == PAlignHor.center)
                        {
                            // The source rectangle is the clipped destination converted back to
                            // pixels (times DPI / 100), offset to keep the same alignment:
                            // continuing the example, 1200/2 - 300*300/200 = 150, so image pixels
                            // 150 to 1050 are printed.
                            gx = (int)(iimg.Width / 2f - bounds.Width * horDpi / 200);
                        }
                        else if (pInfo.content_align_hor == PAlignHor.far)
                        {
                            gx = (int)(iimg.Width - bounds.Width * horDpi / 100);
                        }

                        int gy = 0;
                        if (pInfo.content_align_ver == PAlignVer.near)
                        {
                            gy = 0;
                        }
                        else if (pInfo.content_align_ver == PAlignVer.center)
                        {
                            gy = (int)(iimg.Height / 2f - bounds.Height * horDpi / 200);
                        }
                        else if (pInfo.content_align_ver == PAlignVer.far)
                        {
                            gy = (int)(iimg.Height - bounds.Height * horDpi / 100);
                        }
                        graphic = new RectangleF(gx, gy, bounds.Width * horDpi / 100, bounds.Height * horDpi / 100);
                    }

                    // Both branches draw the same way, and only the construction of bounds and
                    // graphic differs; GraphicsUnit.Pixel tells DrawImage that graphic is measured
                    // in image pixels.
                    if (pInfo.content_fit_to_paper)
                    {
                        e.Graphics.DrawImage(iimg, bounds, graphic, GraphicsUnit.Pixel);
                    }
                    else
                    {
                        // The visible part of the image is drawn into the placed, clipped bounds.
                        e.Graphics.DrawImage(iimg, bounds, graphic, GraphicsUnit.Pixel);
                    }

                    Loger.info("绘制完成一张");

                    if (action_pageprint != null)
                    {
                        action_pageprint("绘制完成一张");
                    }
                }
                catch (Exception ex)
                {
                    Loger.info(ex);
                }
            };
            //禁用打印提示框:设置StandardPrintController
            var psc = new StandardPrintController();
            pdoc.PrintController = psc;
            Loger.info("即将批量打印" + pInfo.print_rst_count + "份");

            // The handler never sets HasMorePages, so the document has one page, and the number of
            // copies is left to the printer settings.
            pdoc.PrinterSettings.Copies = (short)pInfo.print_rst_count;

            try
            {
                // Print is synchronous and raises PrintPage before returning, so the image can be
                // disposed right afterwards.
                pdoc.Print();
            }
            finally
            {
                iimg.Dispose();
            }
        }
    }

    /// <summary>
    /// Extension methods that convert a SizeItem's length according to len_unit; an unrecognized
    /// unit returns len unchanged.
    /// </summary>
    public static class SizeHelper
    {
        /// <summary>
        /// 转到英寸的长度值
        /// </summary>
        /// <param name="size"></param>
        /// <returns></returns>
        public static double val_inch(this SizeItem size)
        {
            switch (size.len_unit)
            {
                case PUnitType.mm:
                    // Dividing by 2.54 and then multiplying by 0.1 is the same as dividing by
                    // 25.4, so 25.4 mm gives 1.0 inch.
                    return (size.len / 2.54) * 0.1;
                case PUnitType.cm:
                    return size.len / 2.54;
                case PUnitType.inch:
                    return size.len;
                default:
                    return size.len;
            }
        }


        /// <summary>
        /// 转到厘米的长度值
        /// </summary>
        /// <param name="size"></param>
        /// <returns></returns>
        public static double val_cm(this SizeItem size)
        {
            switch (size.len_unit)
            {
                case PUnitType.mm:
                    return size.len * 0.1;
                case PUnitType.cm:
                    return size.len;
                case PUnitType.inch:
                    // One inch gives 2.54 cm.
                    return size.len * 2.54;
                default:
                    return size.len;
            }
        }
    }
}
