using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace Demo.BadgePrint.WPF.Pages
{
    /// <summary>
    /// The manual merge that Prt_Common_Manual.MakePrintFile hands to: every enabled slot's photo is
    /// cut to the shape of the template hole (init_ rectangle, the template's alpha) and drawn at its
    /// curr_ rectangle on the editor's 1850 x 1400 canvas, which is then scaled to the 2185 x 1654
    /// print sheet and saved in the format of img_save's extension (.tif or .png).
    /// </summary>
    public static class Prt_Common_Manual_7
    {
        private const int DesignCanvasW = 1850, DesignCanvasH = 1400;
        private const int OutputCanvasW = 2185, OutputCanvasH = 1654;

        /// <param name="forceTrans">true: the sheet outside the photos stays transparent; false: white.</param>
        /// <param name="rstScale">output / editor scale, to map curr_ rectangles onto the sheet.</param>
        /// <param name="printType">the print kind the caller asks for (1); this merge has one kind.</param>
        /// <param name="printImgDpi">the caller's print image setting; the sheet size is fixed here.</param>
        public static bool MakePrintFile(bool forceTrans, string img_tmplt, List<Print_BadgeLocInfo> locsizeimgs, string img_save,
            out string msg, out double rstScale, int printType, int printImgDpi)
        {
            msg = string.Empty;
            rstScale = (double)OutputCanvasW / DesignCanvasW;
            try
            {
                using (var canvas = new Bitmap(DesignCanvasW, DesignCanvasH, PixelFormat.Format32bppArgb))
                using (var tmplt = (Bitmap)RecChip.ImgHelperExtUv.ToImgFromFile(img_tmplt))
                {
                    using (var g = Graphics.FromImage(canvas))
                    {
                        g.Clear(forceTrans ? Color.Transparent : Color.White);
                        foreach (var x in locsizeimgs.Where(a => a.curr_enable))
                        {
                            if (string.IsNullOrWhiteSpace(x.file) || !File.Exists(x.file)) continue;
                            var rt = new Rectangle(x.init_x, x.init_y, x.init_w, x.init_h);
                            using (var photo = (Bitmap)RecChip.ImgHelperExtUv.ToImgFromFile(x.file))
                            using (var crop = photo.Clone(ImgHelperB.GetScaledRectangle(new Rectangle(0, 0, photo.Width, photo.Height),
                                new Rectangle(0, 0, rt.Width * 10000, rt.Height * 10000)), PixelFormat.Format32bppArgb))
                            using (var hole = tmplt.Clone(rt, PixelFormat.Format32bppArgb))
                            using (var mask = ImgHelperB.ResizeImg(hole, crop.Width))
                            {
                                var lkmsk = new LockBitmap(mask);
                                lkmsk.LockBits();
                                var lksrc = new LockBitmap(crop);
                                lksrc.LockBits();
                                for (int y = 0; y < lkmsk.Height; y++)
                                {
                                    for (int i = 0; i < lkmsk.Width; i++)
                                    {
                                        var p = lksrc.GetPixel(i, y);
                                        lksrc.SetPixel(i, y, Color.FromArgb(lkmsk.GetPixel(i, y).A, p.R, p.G, p.B));
                                    }
                                }
                                lksrc.UnlockBits();
                                lkmsk.UnlockBits();
                                g.DrawImage(crop, new Rectangle(x.curr_x, x.curr_y, x.curr_w, x.curr_h),
                                    new Rectangle(0, 0, crop.Width, mask.Height), GraphicsUnit.Pixel);
                            }
                        }
                    }
                    using (var sheet = ImgHelperB.ResizeImg(canvas, OutputCanvasW, OutputCanvasH, InterpolationMode.High))
                    {
                        string ext = Path.GetExtension(img_save).ToLowerInvariant();
                        sheet.Save(img_save, ext == ".tif" || ext == ".tiff" ? ImageFormat.Tiff : ImageFormat.Png);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                msg = "合成打印图发生了异常：" + ex.Message;
                LogerUv.error(ex);
                return false;
            }
        }
    }
}
