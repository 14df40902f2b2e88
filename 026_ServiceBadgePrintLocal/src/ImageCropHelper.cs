/*
 * Turns a local image file into a base64 string. It clamps the requested crop rectangle to the
 * image and shrinks the crop so neither side exceeds 500 pixels. It then redraws the crop onto a
 * new bitmap and encodes it. HasAlphaChannel chooses both the bitmap's pixel format and whether
 * the output is PNG or JPEG, and GetJpegEncoder supplies the codec used for quality 85. Empty,
 * web, missing or unreadable paths all yield null.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Service.BadgePrint.Local
{
    internal static class ImageCropHelper
    {
        /// <summary>最大輸出邊長(像素),避免 base64 過大</summary>
        private const int MAX_SIZE = 500;
        /// <summary>JPEG 輸出品質</summary>
        private const long JPEG_QUALITY = 85L;

        /// <summary>
        /// 裁切、縮放、壓縮後輸出為 base64。
        /// 有透明通道保留 PNG 格式,無透明通道輸出 JPEG 以縮小體積。
        /// </summary>
        /// <param name="imagePath">本機照片檔案路徑(必須已存在)</param>
        /// <param name="x">裁切起始 X</param>
        /// <param name="y">裁切起始 Y</param>
        /// <param name="w">裁切寬度</param>
        /// <param name="h">裁切高度</param>
        /// <returns>base64 編碼後的圖片字串;無效路徑或讀取失敗時回傳 null</returns>
        public static string CropCompressEncode(string imagePath, int x, int y, int w, int h)
        {
            if (string.IsNullOrWhiteSpace(imagePath)) return null;
            // Web addresses are turned away before File.Exists, so only files on the local file
            // system are ever opened.
            if (imagePath.StartsWith("http://", StringComparison.OrdinalIgnoreCase) ||
                imagePath.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                return null;
            if (!File.Exists(imagePath)) return null;

            try
            {
                using (Image src = Image.FromFile(imagePath))
                {
                    // 裁切範圍限制在圖片內,尺寸無效時使用整張圖片
                    Rectangle srcRect;
                    if (w > 0 && h > 0)
                    {
                        // Example: on a 400x300 image with x=350, y=-10, w=100, h=100, this gives
                        // cx=350, cy=0, cw=min(100,50)=50 and ch=100, so the crop is cut off at
                        // the image edge.
                        int cx = Math.Max(0, Math.Min(x, src.Width - 1));
                        int cy = Math.Max(0, Math.Min(y, src.Height - 1));
                        int cw = Math.Min(w, src.Width - cx);
                        int ch = Math.Min(h, src.Height - cy);
                        // If clamping leaves no area, the whole image is used instead of failing.
                        if (cw <= 0 || ch <= 0)
                            srcRect = new Rectangle(0, 0, src.Width, src.Height);
                        else
                            srcRect = new Rectangle(cx, cy, cw, ch);
                    }
                    else
                    {
                        srcRect = new Rectangle(0, 0, src.Width, src.Height);
                    }

                    int outW = srcRect.Width;
                    int outH = srcRect.Height;

                    // 只在裁切後超過 MAX_SIZE 時縮放
                    if (outW > MAX_SIZE || outH > MAX_SIZE)
                    {
                        // The smaller ratio keeps the aspect ratio. Example: a 1000x600 crop gives
                        // ratios 0.5 and 0.833, so 0.5 wins and the output is 500x300; Max(1)
                        // keeps very thin crops at least one pixel wide after truncation.
                        float ratio = Math.Min((float)MAX_SIZE / outW, (float)MAX_SIZE / outH);
                        outW = Math.Max(1, (int)(outW * ratio));
                        outH = Math.Max(1, (int)(outH * ratio));
                    }

                    bool hasAlpha = HasAlphaChannel(src);

                    using (Bitmap dst = new Bitmap(outW, outH,
                        hasAlpha ? PixelFormat.Format32bppArgb : PixelFormat.Format24bppRgb))
                    {
                        using (Graphics g = Graphics.FromImage(dst))
                        {
                            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                            g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                            g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                            // The white fill sits under the drawn image, so transparent source
                            // areas come out white when the 24bpp bitmap is saved as JPEG.
                            g.Clear(Color.White);
                            // Crop and resize happen in one step: srcRect is mapped onto the full
                            // output rectangle.
                            g.DrawImage(src, new Rectangle(0, 0, outW, outH), srcRect, GraphicsUnit.Pixel);
                        }

                        using (MemoryStream ms = new MemoryStream())
                        {
                            if (hasAlpha)
                            {
                                dst.Save(ms, ImageFormat.Png);
                            }
                            else
                            {
                                // JPEG 壓縮輸出
                                ImageCodecInfo jpgEncoder = GetJpegEncoder();
                                if (jpgEncoder != null)
                                {
                                    EncoderParameters ep = new EncoderParameters(1);
                                    // The quality value must be a long for this EncoderParameter
                                    // overload, which is why JPEG_QUALITY is declared as 85L.
                                    ep.Param[0] = new EncoderParameter(Encoder.Quality, JPEG_QUALITY);
                                    dst.Save(ms, jpgEncoder, ep);
                                }
                                else
                                {
                                    // Without a matched codec, JPEG is written with the default
                                    // encoder settings, so the quality of 85 is not applied.
                                    dst.Save(ms, ImageFormat.Jpeg);
                                }
                            }
                            // ToArray copies every written byte whatever the stream position, so
                            // no rewind is needed.
                            return Convert.ToBase64String(ms.ToArray());
                        }
                    }
                }
            }
            catch
            {
                // Any exception, such as a file that is not a decodable image or a GDI+ failure,
                // gives null, the same as an invalid path.
                return null;
            }
        }

        /// <summary>
        /// 判斷圖片是否帶有 Alpha 透明通道。
        /// 依 PixelFormat 偵測 32bpp/64bpp/16bpp 的 Alpha 格式,
        /// 其餘 PNG 格式一律視為可能含透明。
        /// </summary>
        private static bool HasAlphaChannel(Image image)
        {
            switch (image.PixelFormat)
            {
                case PixelFormat.Format32bppArgb:
                case PixelFormat.Format32bppPArgb:
                case PixelFormat.Format64bppArgb:
                case PixelFormat.Format64bppPArgb:
                case PixelFormat.Format16bppArgb1555:
                    // These formats store alpha per pixel.
                    return true;
                default:
                    break;
            }
            // 進一步檢查是否為 PNG 格式的 indexed 透明圖
            return image.RawFormat.Guid == ImageFormat.Png.Guid;
        }

        private static ImageCodecInfo GetJpegEncoder()
        {
            // Returns the first listed codec whose FormatID is JPEG; null makes the caller fall
            // back to the default JPEG save.
            ImageCodecInfo[] codecs = ImageCodecInfo.GetImageDecoders();
            foreach (ImageCodecInfo c in codecs)
                if (c.FormatID == ImageFormat.Jpeg.Guid) return c;
            return null;
        }
    }
}
