/*
 * Writes a string as a square QR image of widthAllOut pixels to outfile. Gma.QrCodeNet renders the
 * code oversized on a transparent background. The result is cropped to its opaque modules by
 * scanning alpha, then drawn scaled into the area inside margin over a colorbg background. The
 * encoder is created once at error-correction level L and reused by later calls.
 */
using System.Drawing;
using System.IO;

namespace System
{
    public static class QR
    {
        private static Gma.QrCodeNet.Encoding.QrEncoder qrEncoder;

        public static bool ToQrImg(this string qrcode, string outfile, int widthAllOut = 540, int margin = 20, string colorbg = "255,255,255,255", string colorFore = "255,0,0,0")
        {
            try
            {
                Color cbg = StaticTool.ToColorGdi(colorbg);
                Color cfo = StaticTool.ToColorGdi(colorFore);
                // With the defaults 540 and 20, ws is 500, wscale is 0.75 and the render size
                // orgin is round(500 / 0.75) = 667 pixels.
                double wscale_regular = 0.125;
                double wscale = 1d - wscale_regular * 2d;
                // Math.Max keeps the drawn area at least 1 pixel when the margins use up the whole
                // width.
                int ws = Math.Max(1, widthAllOut - margin * 2);
                int orgin = (int)Math.Round(ws / wscale);
                if (qrEncoder == null) qrEncoder = new Gma.QrCodeNet.Encoding.QrEncoder(Gma.QrCodeNet.Encoding.ErrorCorrectionLevel.L);
                Gma.QrCodeNet.Encoding.QrCode qrCode = new Gma.QrCodeNet.Encoding.QrCode();
                // If encoding fails nothing is written and true is still returned; only an
                // exception gives false.
                if (qrEncoder.TryEncode(qrcode, out qrCode))
                {
                    var size_orgin = new Gma.QrCodeNet.Encoding.Windows.Render.FixedCodeSize(orgin, Gma.QrCodeNet.Encoding.Windows.Render.QuietZoneModules.Two);
                    // This quiet zone replaces the one passed to the constructor; the crop below
                    // removes it either way.
                    size_orgin.QuietZoneModules = Gma.QrCodeNet.Encoding.Windows.Render.QuietZoneModules.Four;
                    var render = new Gma.QrCodeNet.Encoding.Windows.Render.GraphicsRenderer(size_orgin, new SolidBrush(cfo), Brushes.Transparent);
                    MemoryStream ms = new MemoryStream();
                    render.WriteToStream(qrCode.Matrix, System.Drawing.Imaging.ImageFormat.Png, ms);
                    Image mapqr = Image.FromStream(ms);
                    int top = 0;
                    int seti = 0;
                    int down = 0;
                    int right = 0;
                    LockBitmap lckbmp = new LockBitmap(mapqr as Bitmap);
                    lckbmp.LockBits(System.Drawing.Imaging.ImageLockMode.ReadWrite);//抠图
                    // The background is transparent, so alpha above 127 marks a dark module. The
                    // diagonal walk stops at the top-left corner of the top-left finder pattern,
                    // giving both the left edge (top) and the top edge (seti).
                    for (int i = 0; i < lckbmp.Height; ++i)
                    {
                        bool walpha = lckbmp.GetPixel(i, i).A > 127;
                        if (walpha)
                        {
                            top = seti = i;
                            break;
                        }
                    }
                    // Walks up the left-edge column from the bottom to find the lowest opaque
                    // pixel, the bottom edge.
                    for (int i = lckbmp.Height - 1; i > -1; --i)
                    {
                        bool walpha = lckbmp.GetPixel(top, i).A > 127;
                        if (walpha)
                        {
                            down = i;
                            break;
                        }
                    }
                    // Walks the top-edge row from the right to find the rightmost opaque pixel,
                    // the right edge.
                    for (int i = lckbmp.Width - 1; i > -1; --i)
                    {
                        bool walpha = lckbmp.GetPixel(i, seti).A > 127;
                        if (walpha)
                        {
                            right = i;
                            break;
                        }
                    }
                    // Edges are inclusive, hence +1: a left edge of 40 and a right edge of 626
                    // give a width of 587.
                    Rectangle rectSrc = new Rectangle(top, seti, right - top + 1, down - seti + 1);
                    lckbmp.UnlockBits();
                    Bitmap bmpDst = new Bitmap(widthAllOut, widthAllOut);
                    Graphics gbmpfull = Graphics.FromImage(bmpDst);
                    gbmpfull.Clear(cbg);
                    // Drawing the crop into ws by ws at (margin, margin) scales the modules to
                    // fill that area, so margin is the only border in the output.
                    gbmpfull.DrawImage(mapqr,
                        new Rectangle(margin, margin, ws, ws),
                        rectSrc,
                        GraphicsUnit.Pixel);
                    gbmpfull.Dispose();
                    bmpDst.Save(outfile);
                    mapqr.Dispose();
                    bmpDst.Dispose();
                    ms.Dispose();
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
