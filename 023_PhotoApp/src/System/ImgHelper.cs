/*
 * Static helpers for the photo pipeline, grouped around a few jobs. They convert between GDI+
 * images, WPF and UWP bitmaps, byte arrays and OpenCV Mats. They resize and re-encode images to
 * JPEG or PNG, composite overlays and coloured outlines around transparent subjects, blur screen
 * captures and thumbnails, and check image files before use. Most OpenCV helpers load or take a
 * Mat, build intermediate Mats, and end in Cv2.ImWrite, where the output path's extension picks
 * the encoder. The only shared state is two lock-guarded caches, one of encoder parameters and one
 * of codec info, used by the GDI+ compression methods. Many file-producing methods log through
 * Loger and return false, null or nothing instead of throwing, so callers detect failure from the
 * return value or the output file.
 */
using OpenCvSharp;
using OpenCvSharp.Extensions;
using PhotoApp.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Storage.Streams;
using Windows.UI.Xaml.Input;
using windowsColor = System.Windows.Media.Color;
namespace System
{
    /// <summary>
    /// Static and non-nested, so the methods taking this-parameters act as extension methods on
    /// Image, Bitmap, byte[], string and Point.
    /// </summary>
    public static class ImgHelper
    {
        /// <summary>Writes the first frame of a GIF file as a PNG (004's UI_INST shows GIF items as that still).</summary>
        public static void get_gif_frame0(string gif_file, string png_file)
        {
            // The GIF path is resolved through FileNameHelper.absolutePath, while png_file goes to
            // Save exactly as given. The using block releases the GIF file once the PNG has been
            // written.
            using (var img = System.Drawing.Image.FromFile(FileNameHelper.absolutePath(gif_file)))
            {
                // Selects frame 0 along the time dimension, so an animated GIF yields its first
                // animation frame and a single-frame GIF yields its only frame.
                img.SelectActiveFrame(System.Drawing.Imaging.FrameDimension.Time, 0);
                img.Save(png_file, System.Drawing.Imaging.ImageFormat.Png);
            }
        }

        internal static System.Collections.Generic.Dictionary<string, System.Windows.Media.Imaging.BitmapImage> md5_map_dict = new System.Collections.Generic.Dictionary<string, System.Windows.Media.Imaging.BitmapImage>();
        /// <summary>
        /// Returns an image of exactly width by height with no aspect correction, so a 4000x3000
        /// source asked for 200x200 comes back square. The abort callback always answers false. The
        /// source is disposed before returning, so the caller owns only the thumbnail and must
        /// dispose it.
        /// </summary>
        public static System.Drawing.Image GetQuickThumbnail(string imagePath, int width, int height)
        {
            System.Drawing.Image image;
            using (System.Drawing.Image src = System.Drawing.Image.FromFile(imagePath))
            {
                image = src.GetThumbnailImage(width, height, () => false, IntPtr.Zero);
            }
            return image;
        }

        /// <summary>
        /// Decodes encoded image bytes into a frozen WPF BitmapImage. With OnLoad, EndInit reads
        /// the whole stream at once, which is why the MemoryStream can be disposed before
        /// returning. Freeze then lets the image be used from threads other than the one that built
        /// it.
        /// </summary>
        public static System.Windows.Media.Imaging.BitmapImage BytesToBitmapImage(byte[] arr, bool cache = false)
        {
            string hash = "";
            using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream(arr))
            {
                System.Windows.Media.Imaging.BitmapImage bi = new System.Windows.Media.Imaging.BitmapImage();
                bi.BeginInit();
                bi.StreamSource = memoryStream;
                bi.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                bi.EndInit();
                bi.Freeze();
                memoryStream.Dispose();
                return bi;
            }
        }


        /// <summary>
        /// 解析远程服务器传着的具体不压缩的rgb数据，得到640(width)*480(height) 对应的rgb数据
        /// </summary>
        /// <param name="arr"></param>
        /// <param name="cache"></param>
        /// <returns></returns>
        public static System.Windows.Media.Imaging.BitmapSource BytesToBitmapImage_UnCompress(byte[] arr, bool cache = false)
        {
            // Expects raw pixels of a fixed 640x480 frame, three bytes per pixel laid out B, G, R
            // to match Bgr24. arr must therefore hold at least 640*3*480 = 921,600 bytes, and no
            // header is parsed.
            int width = 640;
            int height = 480;

            // python 的 PNP 图片格式为8位rgb
            float dpix;
            float dpiy;
            // A throwaway 1x1 GDI+ bitmap supplies the DPI, so the WPF source carries the same
            // resolution GDI+ reports for a new bitmap.
            using (System.Drawing.Bitmap tmp = new System.Drawing.Bitmap(1, 1))
            {
                dpix = tmp.HorizontalResolution;
                dpiy = tmp.VerticalResolution;
            }
            int bytesPerPixel = 3;
            // Bytes per row with no padding: 640*3 = 1920.
            int stride = width * bytesPerPixel;

            var image = System.Windows.Media.Imaging.BitmapSource.Create(width, height, dpix, dpiy, System.Windows.Media.PixelFormats.Bgr24, null, arr, stride);
            // Freezing lets the returned source be handed across threads.
            image.Freeze();
            return image;
        }

        /// <summary>
        /// Re-encodes img in its own RawFormat into memory, then decodes that with the same OnLoad
        /// and Freeze pattern as BytesToBitmapImage. img itself is left undisposed for the caller.
        /// </summary>
        public static System.Windows.Media.Imaging.BitmapImage ImgToBitmapImage(System.Drawing.Image img)
        {
            using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream())
            {
                img.Save(memoryStream, img.RawFormat);
                System.Windows.Media.Imaging.BitmapImage bi = new System.Windows.Media.Imaging.BitmapImage();
                bi.BeginInit();
                bi.StreamSource = memoryStream;
                bi.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                bi.EndInit();
                bi.Freeze();
                memoryStream.Dispose();
                return bi;
            }
        }

        /// <summary>
        /// Same conversion as the overload above, but encodes with the caller's fmt, for images
        /// whose RawFormat is not the one wanted.
        /// </summary>
        public static System.Windows.Media.Imaging.BitmapImage ImgToBitmapImage(System.Drawing.Image img
            , System.Drawing.Imaging.ImageFormat fmt
            )
        {
            using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream())
            {
                img.Save(memoryStream, fmt);
                System.Windows.Media.Imaging.BitmapImage bi = new System.Windows.Media.Imaging.BitmapImage();
                bi.BeginInit();
                bi.StreamSource = memoryStream;
                bi.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                bi.EndInit();
                bi.Freeze();
                memoryStream.Dispose();
                return bi;
            }
        }

        /// <summary>
        /// Scales to a target width and keeps the aspect ratio; a null bitmap returns null.
        /// </summary>
        public static System.Drawing.Bitmap ResizeImg(System.Drawing.Bitmap m, int width
            , System.Drawing.Drawing2D.InterpolationMode interMode = System.Drawing.Drawing2D.InterpolationMode.Default
            )
        {
            if (m == null) return null;

            // Example: 400x300 to width 200 gives ratio 0.5 and height 150. For 1000x10 to width
            // 1, round(0.01) is 0, which is raised to 1 so the Bitmap constructor gets a positive
            // height.
            double ratio = (double)width / m.Width;
            int heigth = (int)Math.Max(1, Math.Round(m.Height * ratio));

            // The caller owns the returned bitmap; the source m is not disposed here.
            System.Drawing.Bitmap result = new System.Drawing.Bitmap(width, heigth);
            System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(result);
            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            // Only interpolation is configurable, defaulting to InterpolationMode.Default; callers
            // can pass a higher-quality mode for downscaling.
            graphics.InterpolationMode = interMode;

            // The whole source rectangle is drawn into the whole result rectangle in pixel units,
            // stretching the image to exactly width by the computed height.
            graphics.DrawImage(
                m
                , new System.Drawing.Rectangle(0, 0, result.Width, result.Height)
                , new System.Drawing.Rectangle(0, 0, m.Width, m.Height)
                , System.Drawing.GraphicsUnit.Pixel);
            graphics.Dispose();
            return result;
        }

        /// <summary>
        /// One EncoderParameters per quality value, created lazily by get_encoder_params and shared
        /// by every caller that asks for that quality.
        /// </summary>
        static System.Collections.Generic.Dictionary<long, System.Drawing.Imaging.EncoderParameters> quality_encoder_dict
            = new System.Collections.Generic.Dictionary<long, System.Drawing.Imaging.EncoderParameters>();
        /// <summary>
        /// Guards quality_encoder_dict, so concurrent first requests for one quality create and
        /// store a single instance.
        /// </summary>
        static object get_encoder_params_locker = new object();
        /// <summary>
        /// Returns the cached instance, so two calls with quality 80 receive the same object;
        /// callers must not dispose or change it.
        /// </summary>
        private static System.Drawing.Imaging.EncoderParameters get_encoder_params(long quality)
        {
            lock (get_encoder_params_locker)
            {
                if (!quality_encoder_dict.ContainsKey(quality))
                {
                    var par = new System.Drawing.Imaging.EncoderParameters(1);
                    par.Param[0] = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Quality, quality);
                    quality_encoder_dict[quality] = par;
                }
                return quality_encoder_dict[quality];
            }
        }

        /// <summary>
        /// Codec lookup cache keyed by ImageFormat. A format with no match is stored as null, so
        /// later calls return null straight away and the error is logged only once per format.
        /// </summary>
        static System.Collections.Generic.Dictionary<System.Drawing.Imaging.ImageFormat, System.Drawing.Imaging.ImageCodecInfo> imgfmt_codeinfo_dict
            = new System.Collections.Generic.Dictionary<System.Drawing.Imaging.ImageFormat, System.Drawing.Imaging.ImageCodecInfo>();
        static object imgfmt_codeinfo_dict_locker = new object();
        /// <summary>
        /// Matches by comparing each codec's FormatID with format.Guid; the callers below ask for
        /// ImageFormat.Png and ImageFormat.Jpeg.
        /// </summary>
        private static System.Drawing.Imaging.ImageCodecInfo GetEncoder(System.Drawing.Imaging.ImageFormat format)
        {
            lock (imgfmt_codeinfo_dict_locker)
            {
                if (imgfmt_codeinfo_dict.ContainsKey(format)) return imgfmt_codeinfo_dict[format];
                // Scans the list GDI+ returns from GetImageDecoders and caches the first codec
                // that matches.
                System.Drawing.Imaging.ImageCodecInfo[] decoders = System.Drawing.Imaging.ImageCodecInfo.GetImageDecoders();
                foreach (System.Drawing.Imaging.ImageCodecInfo imageCodecInfo in decoders)
                {
                    if (imageCodecInfo.FormatID == format.Guid)
                    {
                        imgfmt_codeinfo_dict[format] = imageCodecInfo;
                        return imageCodecInfo;
                    }
                }
                imgfmt_codeinfo_dict[format] = null;
                Loger.error("未找到的格式编码：" + format?.ToString());
                return null;
            }
        }

        /// <summary>
        /// Encodes to PNG bytes through the cached codec and parameter set, passing quality as the
        /// encoder's Quality value. On any exception the image is dumped to a file under the app
        /// base directory and the error is logged. The exception is then rethrown, so unlike most
        /// helpers here the caller still sees it.
        /// </summary>
        public static byte[] CompressImagePNG(this System.Drawing.Image image, long quality = 100)
        {
            try
            {
                byte[] bytes = new byte[0];
                var par = get_encoder_params(quality);
                var format = System.Drawing.Imaging.ImageFormat.Png;
                var code = GetEncoder(format);
                using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream())
                {
                    image.Save(memoryStream, code, par);
                    bytes = memoryStream.ToArray();
                    memoryStream.Dispose();
                    return bytes;
                }
            }
            catch (Exception ex)
            {
                // The dump name joins the base directory, the name from FileNameHelper.GetFmtName
                // and a new GUID, so repeated failures do not overwrite one another.
                string jpgFile = System.AppDomain.CurrentDomain.BaseDirectory + System.FileNameHelper.GetFmtName(@"{cache-dir-name}\error\压缩图像PNG时异常-")
                    + System.Guid.NewGuid().ToString() + ".jpg";
                System.FileNameHelper.CheckDir(jpgFile);
                image.Save(jpgFile);
                Loger.error("压缩图像PNG时异常：" + ex?.ToString() + "," + jpgFile);
                throw ex;
            }
        }

        /// <summary>
        /// JPEG counterpart of CompressImagePNG. A null image, or one with zero width or height,
        /// returns null rather than an empty array. Otherwise the image is encoded with the cached
        /// JPEG codec at the given quality, where JPEG uses 0-100 and the default is 100.
        /// </summary>
        public static byte[] CompressImageJPG(this System.Drawing.Image image, long quality = 100)
        {
            try
            {
                if (image == null || image.Width == 0 || image.Height == 0) return null;
                System.Drawing.Image old = image;

                byte[] bytes = new byte[0];
                var par = get_encoder_params(quality);
                var format = System.Drawing.Imaging.ImageFormat.Jpeg;
                var code = GetEncoder(format);
                using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream())
                {
                    old.Save(memoryStream, code, par);
                    bytes = memoryStream.ToArray();
                    memoryStream.Dispose();
                    return bytes;
                }
            }
            catch (Exception ex)
            {
                // Same dump, log and rethrow path as the PNG method, saving the image that was
                // passed in.
                string jpgFile = System.AppDomain.CurrentDomain.BaseDirectory + System.FileNameHelper.GetFmtName(@"{cache-dir-name}\error\压缩图像JPG时异常-")
                    + System.Guid.NewGuid().ToString() + ".jpg";
                System.FileNameHelper.CheckDir(jpgFile);
                image.Save(jpgFile);
                Loger.error("压缩图像JPG时异常：" + ex?.ToString() + ":" + jpgFile);
                throw ex;
            }
        }

        /// <summary>
        /// Converts the GDI+ bitmap to a Mat and writes it with OpenCV, letting the file extension
        /// choose the encoder. impress_pct is passed as JPEG quality, a value only the JPEG encoder
        /// reads. Exceptions are not caught here.
        /// </summary>
        public static void ImpressSaveJpg_Opencv(this System.Drawing.Bitmap img_small, string saveFilePath, int impress_pct = 100)
        {
            var src = BitmapConverter.ToMat(img_small);
            Cv2.ImWrite(saveFilePath, src, new int[] { (int)ImwriteFlags.JpegQuality, impress_pct });
            src.Dispose();
        }

        /// <summary>
        /// Same as ImpressSaveJpg_Opencv, except impress_pct is passed through unchanged as
        /// OpenCV's PngCompression value.
        /// </summary>
        public static void ImpressSavePng_Opencv(this System.Drawing.Bitmap img_small, string saveFilePath, int impress_pct = 100)
        {
            var src
                 = BitmapConverter.ToMat(img_small);
            Cv2.ImWrite(saveFilePath, src, new int[] { (int)ImwriteFlags.PngCompression, impress_pct });
            src.Dispose();
        }

        /// <summary>
        /// Stretches to exactly resize_x_to by resize_y_to with bilinear interpolation, with no
        /// aspect preservation, then writes with JPEG quality impress_pct. Both Mats are released
        /// after the write.
        /// </summary>
        public static void ResizeAndImpressSaveJpg_Opencv(this System.Drawing.Bitmap img_small, string saveFilePath, int resize_x_to, int resize_y_to, int impress_pct = 100)
        {
            var src = BitmapConverter.ToMat(img_small);
            var dst = new Mat();
            Cv2.Resize(src, dst, new OpenCvSharp.Size(resize_x_to, resize_y_to), 0, 0, InterpolationFlags.Linear); // INTER_LINEAR
            Cv2.ImWrite(saveFilePath, dst, new int[] { (int)ImwriteFlags.JpegQuality, impress_pct });
            dst.Dispose();
            src.Dispose();
        }

        /// <summary>
        /// Byte-array overload. ImDecode with Color turns the encoded bytes into a three-channel
        /// BGR Mat, so a transparent PNG input loses its alpha.
        /// </summary>
        public static void ResizeAndImpressSaveJpg_Opencv(this byte[] img_small, string saveFilePath, int resize_x_to, int resize_y_to, int impress_pct = 100)
        {
            var src = Cv2.ImDecode(img_small, ImreadModes.Color);
            var dst = new Mat();
            Cv2.Resize(src, dst, new OpenCvSharp.Size(resize_x_to, resize_y_to), 0, 0, InterpolationFlags.Linear); // INTER_LINEAR
            Cv2.ImWrite(saveFilePath, dst, new int[] { (int)ImwriteFlags.JpegQuality, impress_pct });
            dst.Dispose();
            src.Dispose();
        }

        /// <summary>
        /// PNG variant of the bitmap overload: the same stretch, with impress_pct given as the
        /// PngCompression value.
        /// </summary>
        public static void ResizeAndImpressSavePng_Opencv(this System.Drawing.Bitmap img_small, string saveFilePath, int resize_x_to, int resize_y_to, int impress_pct = 100)
        {
            var src = BitmapConverter.ToMat(img_small);
            var dst = new Mat();
            Cv2.Resize(src, dst, new OpenCvSharp.Size(resize_x_to, resize_y_to), 0, 0, InterpolationFlags.Linear); // INTER_LINEAR
            Cv2.ImWrite(saveFilePath, dst, new int[] { (int)ImwriteFlags.PngCompression, impress_pct });
            dst.Dispose();
            src.Dispose();
        }

        /// <summary>
        /// Resizes with GDI+ and saves. Errors are logged and swallowed, so a failed save shows up
        /// only as a missing or unchanged file.
        /// </summary>
        public static void ResizeSavePng(this System.Drawing.Bitmap img, string saveFilePath, int resize_x_to, int resize_y_to)
        {
            try
            {
                // Only the width is compared. A source already resize_x_to wide is saved as it is,
                // even if its height differs from resize_y_to.
                if (img.Width == resize_x_to)
                {
                    // Bitmap.Save with no format argument uses the bitmap's own format when GDI+
                    // has an encoder for it; the path's extension plays no part.
                    img.Save(saveFilePath);
                    return;
                }
                System.Drawing.Bitmap newImage = new System.Drawing.Bitmap(resize_x_to, resize_y_to);
                // Copying the source DPI keeps the saved file's resolution metadata equal to the
                // input's.
                newImage.SetResolution(img.HorizontalResolution, img.VerticalResolution);

                var graphics = System.Drawing.Graphics.FromImage(newImage);
                graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                // The full source is stretched into the full new bitmap, so the aspect ratio is
                // whatever the two target sizes imply.
                graphics.DrawImage(img
                    , new System.Drawing.Rectangle(0, 0, newImage.Width, newImage.Height)
                    , new System.Drawing.Rectangle(0, 0, img.Width, img.Height)
                    , System.Drawing.GraphicsUnit.Pixel);
                graphics.Dispose();

                // newImage is a fresh in-memory bitmap, so GDI+ has no source format to keep and
                // saves it as PNG.
                newImage.Save(saveFilePath);
                newImage.Dispose();
                return;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Byte-array version. It decodes with GDI+ only to learn the width, and when that already
        /// matches it writes imgBs to disk byte for byte with no re-encode.
        /// </summary>
        public static void ResizeSavePng(this byte[] imgBs, string saveFilePath, int resize_x_to, int resize_y_to)
        {
            try
            {
                // GDI+ needs the stream open for as long as the decoded image is used, so both
                // using blocks enclose the whole resize.
                using (System.IO.MemoryStream ms = new System.IO.MemoryStream(imgBs))
                {
                    using (System.Drawing.Image image = System.Drawing.Image.FromStream(ms))
                    {
                        if (image.Width == resize_x_to)
                        {
                            System.IO.File.WriteAllBytes(saveFilePath, imgBs);
                            return;
                        }
                        System.Drawing.Bitmap newImage = new System.Drawing.Bitmap(resize_x_to, resize_y_to);
                        newImage.SetResolution(image.HorizontalResolution, image.VerticalResolution);

                        var graphics = System.Drawing.Graphics.FromImage(newImage);
                        graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                        graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                        graphics.DrawImage(image
                            , new System.Drawing.Rectangle(0, 0, newImage.Width, newImage.Height)
                            , new System.Drawing.Rectangle(0, 0, image.Width, image.Height)
                            , System.Drawing.GraphicsUnit.Pixel);
                        graphics.Dispose();

                        // As in the Bitmap overload, the fresh in-memory bitmap is saved by GDI+
                        // as PNG whatever the path's extension.
                        newImage.Save(saveFilePath);
                        newImage.Dispose();
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Re-encodes in the image's RawFormat, so an image loaded from a JPEG file gives JPEG
        /// bytes. Exceptions from Save are not caught.
        /// </summary>
        public static byte[] ToBytes(this System.Drawing.Image image)
        {
            byte[] bytes = new byte[0];
            using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream())
            {
                image.Save(memoryStream, image.RawFormat);
                bytes = memoryStream.ToArray();
                memoryStream.Dispose();
            }
            return bytes;
        }

        /// <summary>
        /// Like ToBytes, but the caller picks the format, which suits in-memory bitmaps or format
        /// conversion.
        /// </summary>
        public static byte[] ToBytesFmt(this System.Drawing.Image image, System.Drawing.Imaging.ImageFormat fmt)
        {
            byte[] bytes = new byte[0];
            using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream())
            {
                image.Save(memoryStream, fmt);
                bytes = memoryStream.ToArray();
                memoryStream.Dispose();
            }
            return bytes;
        }

        /// <summary>
        /// Returns the four edge-adjacent neighbours of p in the order left, up, right, down.
        /// Diagonals are excluded and no bounds are checked, so coordinates may be negative.
        /// </summary>
        internal static System.Drawing.Point[] RoundPs4(this System.Drawing.Point p)
        {
            return new System.Drawing.Point[] {
                new System.Drawing.Point(p.X-1,p.Y)
                ,new System.Drawing.Point(p.X,p.Y-1)
                ,new System.Drawing.Point(p.X+1,p.Y)
                ,new System.Drawing.Point(p.X,p.Y+1)
            };
        }

        /// <summary>
        /// Returns every point of the square of side 2*halfLen+1 centred on p, column by column
        /// with X in the outer loop and Y in the inner one.
        /// </summary>
        public static System.Drawing.Point[] RoundPsN(this System.Drawing.Point p, int halfLen)
        {
            // The count simplifies to (2*halfLen+1)^2: halfLen 1 gives 9 points and halfLen 0
            // gives only p. For halfLen -1 the product is (-1)*(-1) = 1, but the loops never run,
            // n stays 0, and Take(n) returns an empty array.
            int pCountN = ((p.X + halfLen) - (p.X - halfLen) + 1) * ((p.Y + halfLen) - (p.Y - halfLen) + 1);
            System.Drawing.Point[] ps = new System.Drawing.Point[pCountN];
            int n = 0;
            for (int i = p.X - halfLen; i <= p.X + halfLen; i++)
            {
                for (int j = p.Y - halfLen; j <= p.Y + halfLen; j++)
                {
                    ps[n] = new System.Drawing.Point(i, j);
                    n++;
                }
            }
            return ps.Take(n).ToArray();
        }

        /// <summary>
        /// Euclidean distance, with differences and squares computed in int before Sqrt. Example:
        /// (0,0) to (3,4) gives sqrt(9+16) = 5.
        /// </summary>
        public static double ptDist(System.Drawing.Point p1, System.Drawing.Point p2)
        {
            return Math.Sqrt((p1.X - p2.X) * (p1.X - p2.X) + (p1.Y - p2.Y) * (p1.Y - p2.Y));
        }

        /// <summary>
        /// Signed angle in degrees from ray lnStart-&gt;ln1To to ray lnStart-&gt;ln2To. It is not
        /// normalised, so results lie between -360 and 360. Example: start (0,0), ln1To (1,0) and
        /// ln2To (0,1) give 90 - 0 = 90; swapping the two targets gives -90.
        /// </summary>
        public static double LineAngle(System.Drawing.Point lnStart, System.Drawing.Point ln1To, System.Drawing.Point ln2To)
        {
            double radian1 = Math.Atan2(ln1To.Y - lnStart.Y, ln1To.X - lnStart.X);
            double radian2 = Math.Atan2(ln2To.Y - lnStart.Y, ln2To.X - lnStart.X);
            double angle = radian2 - radian1;
            angle = 180 * angle / Math.PI;
            return angle;
        }

        /// <summary>
        /// Stretches matDraw to rect's size and writes it into matContainer at rect, changing
        /// matContainer in place.
        /// </summary>
        public static void OverlayImage(Mat matContainer, Mat matDraw, Rect rect)
        {
            using (Mat resizedImage = new Mat())
            {
                Cv2.Resize(matDraw, resizedImage, new OpenCvSharp.Size(rect.Width, rect.Height), 0, 0, InterpolationFlags.Linear);

                Mat background = matContainer;

                // The check covers the right and bottom edges: a rect ending past matContainer's
                // width or height throws ArgumentException.
                if (rect.X + rect.Width > matContainer.Width || rect.Y + rect.Height > matContainer.Height)
                {
                    throw new ArgumentException("指定的位置和尺寸超出了目标图像的范围！");
                }

                // roi is a view sharing memory with matContainer, so writes to it change the
                // container, and disposing roi leaves the container's pixels intact.
                using (Mat roi = new Mat(background, rect))
                {
                    // 如果重绘图像有透明通道，则叠加
                    if (resizedImage.Channels() == 4)
                    {
                        // With four channels, the overlay's alpha plane drives a per-pixel blend,
                        // out = a*overlay + (1-a)*background, computed in floats from 0 to 1.
                        // Example: a = 128/255 ≈ 0.502, overlay 200 and background 100 give about
                        // 100.4 + 49.8 = 150.
                        Mat[] channels = Cv2.Split(resizedImage);

                        try
                        {
                            using (Mat rgbImage = new Mat())
                            {
                                using (Mat alphaChannel = channels[3])
                                {
                                    Cv2.Merge(new Mat[] { channels[0], channels[1], channels[2] }, rgbImage);

                                    using (Mat floatAlpha = new Mat())
                                    {
                                        alphaChannel.ConvertTo(floatAlpha, MatType.CV_32FC1, 1.0 / 255.0);

                                        using (Mat floatRoi = new Mat())
                                        {
                                            using (Mat floatRgbImage = new Mat())
                                            {
                                                // The arithmetic below combines three-plane Mats, so
                                                // this branch works on a three-channel BGR
                                                // container.
                                                roi.ConvertTo(floatRoi, MatType.CV_32FC3, 1.0 / 255.0);
                                                rgbImage.ConvertTo(floatRgbImage, MatType.CV_32FC3, 1.0 / 255.0);

                                                using (Mat alphaShaped = new Mat())
                                                {
                                                    // 仿照python,extend alpha to 3 channels
                                                    Cv2.Merge(new Mat[] { floatAlpha, floatAlpha, floatAlpha }, alphaShaped);

                                                    using (Mat mul1 = new Mat())
                                                    {
                                                        Cv2.Multiply(alphaShaped, floatRgbImage, mul1);
                                                        // floatRoi is overwritten with (1-a)*background
                                                        // before being added to a*overlay in mul1.
                                                        Cv2.Multiply(new Scalar(1.0) - alphaShaped, floatRoi, floatRoi);

                                                        Cv2.Add(mul1, floatRoi, mul1, null, -1);
                                                        // Scaling by 255 into CV_8UC3 writes the blended
                                                        // result straight into roi, and therefore into
                                                        // matContainer.
                                                        mul1.ConvertTo(roi, MatType.CV_8UC3, 255.0);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        finally
                        {
                            // The split planes are native Mats; the finally releases them even if
                            // the blend throws.
                            foreach (var channel in channels)
                            {
                                channel?.Dispose();
                            }
                        }
                    }
                    else
                    {
                        // Without alpha the resized overlay replaces the region outright. Overlay
                        // and container must share a type for the copy to land in matContainer's
                        // memory.
                        resizedImage.CopyTo(roi);
                    }
                }
            }
        }

        /// <summary>
        /// 2024-05-20添加 缩放并压缩为JPG，输出文件已存在时先删除
        /// </summary>
        /// <param name="fileInput"></param>
        /// <param name="fileOutput"></param>
        /// <param name="out_width"></param>
        /// <param name="out_height"></param>
        /// <param name="compressPct"></param>
        public static void ResizeAndComppressJPG(string fileInput, string fileOutput, int out_width, int out_height, int compressPct = 100)
        {
            // Does nothing when the input file is missing. An existing output is deleted through
            // StaticTool.Try_Delete before the new one is written.
            if (!System.IO.File.Exists(fileInput)) return;
            if (System.IO.File.Exists(fileOutput)) StaticTool.Try_Delete(fileOutput);
            // ImRead with Color loads three-channel BGR and drops any alpha; the image is then
            // stretched to exactly out_width by out_height.
            var src = Cv2.ImRead(fileInput, ImreadModes.Color);
            var dst = new Mat();
            Cv2.Resize(src, dst, new OpenCvSharp.Size(out_width, out_height), 0, 0, InterpolationFlags.Linear); // INTER_LINEAR
            Cv2.ImWrite(fileOutput, dst, new int[] { (int)ImwriteFlags.JpegQuality, compressPct }); // 0-100
            dst.Dispose();
            src.Dispose();
        }

        /// <summary>
        /// 2024-05-20添加 缩放并压缩为PNG，输出文件已存在时先删除
        /// </summary>
        /// <param name="fileInput"></param>
        /// <param name="fileOutput"></param>
        /// <param name="out_width"></param>
        /// <param name="out_height"></param>
        /// <param name="compressPct"></param>
        public static void ResizeAndComppressPNG(string fileInput, string fileOutput, int out_width, int out_height, int compressPct = 100)
        {
            // PNG counterpart: the same checks and stretch, with compressPct passed as the
            // PngCompression level.
            if (!System.IO.File.Exists(fileInput)) return;
            if (System.IO.File.Exists(fileOutput)) StaticTool.Try_Delete(fileOutput);
            var src = Cv2.ImRead(fileInput, ImreadModes.Color);
            var dst = new Mat();
            Cv2.Resize(src, dst, new OpenCvSharp.Size(out_width, out_height), 0, 0, InterpolationFlags.Linear); // INTER_LINEAR
            Cv2.ImWrite(fileOutput, dst, new int[] { (int)ImwriteFlags.PngCompression, compressPct });
            dst.Dispose();
            src.Dispose();
        }

        /// <summary>
        /// 2024-05-20添加 压缩为JPG，输出文件已存在时先删除
        /// </summary>
        /// <param name="fileInput"></param>
        /// <param name="fileOutput"></param>
        /// <param name="out_width"></param>
        /// <param name="out_height"></param>
        /// <param name="compressPct"></param>
        public static void ComppressJPG(string fileInput, string fileOutput, int out_width, int out_height, int compressPct = 100)
        {
            // Re-encodes the image at its original size with the given JPEG quality; no resizing
            // happens.
            if (!System.IO.File.Exists(fileInput)) return;
            if (System.IO.File.Exists(fileOutput)) StaticTool.Try_Delete(fileOutput);
            var src = Cv2.ImRead(fileInput, ImreadModes.Color);
            Cv2.ImWrite(fileOutput, src, new int[] { (int)ImwriteFlags.JpegQuality, compressPct }); // 0-100
            src.Dispose();
        }

        /// <summary>
        /// 2024-05-20添加 压缩为PNG，输出文件已存在时先删除
        /// </summary>
        /// <param name="fileInput"></param>
        /// <param name="fileOutput"></param>
        /// <param name="out_width"></param>
        /// <param name="out_height"></param>
        /// <param name="compressPct"></param>
        public static void ComppressPNG(string fileInput, string fileOutput, int out_width, int out_height, int compressPct = 100)
        {
            // PNG variant of ComppressJPG, again at the original size and with alpha dropped by
            // the Color read.
            if (!System.IO.File.Exists(fileInput)) return;
            if (System.IO.File.Exists(fileOutput)) StaticTool.Try_Delete(fileOutput);
            var src = Cv2.ImRead(fileInput, ImreadModes.Color);
            Cv2.ImWrite(fileOutput, src, new int[] { (int)ImwriteFlags.PngCompression, compressPct });
            src.Dispose();
        }


        /// <summary>
        /// 指定一个路径扩展image周围的透明边
        /// </summary>
        /// <param name="inputImagePath"></param>
        /// <param name="outputImagePath"></param>
        /// <param name="expansionSize">透明边的大小</param>
        /// <returns></returns>
        private static bool ExtBorder4ToPath(string inputImagePath, string outputImagePath, int expansionSize = 0)
        {
            // Pads the image on all four sides by expansionSize zero-valued pixels and writes the
            // result to outputImagePath. Returns false when the input cannot be read or any OpenCV
            // call throws.
            try
            {
                // Unchanged keeps the alpha plane, so a BGRA input gets fully transparent padding
                // while a BGR input gets black padding.
                var src = Cv2.ImRead(inputImagePath, ImreadModes.Unchanged);
                if (src.Empty())
                {
                    Loger.error("无法读取输入图像，请检查路径是否正确。");
                    return false;
                }
                // Example: a 100x50 image with expansionSize 10 becomes 120x70, with the original
                // copied at (10,10); expansionSize 0 reproduces the image unchanged.
                int newWidth = src.Width + 2 * expansionSize;
                int newHeight = src.Height + 2 * expansionSize;
                var expandedMat = new Mat(newHeight, newWidth, src.Type(), Scalar.All(0)); // 背景颜色，这里使用透明色
                int x = expansionSize;
                int y = expansionSize;
                var targetROI = new Rect(x, y, src.Width, src.Height);
                // The Mat built on targetROI is a view into expandedMat, so CopyTo fills that
                // window of the larger image.
                src.CopyTo(new Mat(expandedMat, targetROI));
                Cv2.ImWrite(outputImagePath, expandedMat);
                return true;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return false;
            }
        }

        /// <summary>
        /// 向指定mat满足含扩展透明边
        /// </summary>
        /// <param name="inputImagePath"></param>
        /// <param name="expansionSize">透明边的大小</param>
        /// <returns></returns>
        public static OpenCvSharp.Mat ExtBorder4ToMat(string inputImagePath, int expansionSize = 0)
        {
            // Same padding as ExtBorder4ToPath, but the Mat is returned instead of written. The
            // caller owns and must dispose it; null signals a read failure or an exception.
            try
            {
                var src = Cv2.ImRead(inputImagePath, ImreadModes.Unchanged);
                if (src.Empty())
                {
                    Loger.error("无法读取输入图像，请检查路径是否正确。");
                    return null;
                }
                int newWidth = src.Width + 2 * expansionSize;
                int newHeight = src.Height + 2 * expansionSize;
                var expandedMat = new Mat(newHeight, newWidth, src.Type(), Scalar.All(0)); // 背景颜色，这里使用透明色
                int x = expansionSize;
                int y = expansionSize;
                var targetROI = new Rect(x, y, src.Width, src.Height);
                src.CopyTo(new Mat(expandedMat, targetROI));
                return expandedMat;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return null;
            }
        }

        /// <summary>
        /// 指定mat 按比例缩放为新的mat
        /// </summary>
        /// <param name="src"></param>
        /// <param name="scaleFactor"></param>
        /// <returns></returns>
        public static OpenCvSharp.Mat ScaleToMat(OpenCvSharp.Mat src, double scaleFactor = 1d)
        {
            // Size(0,0) makes OpenCV derive the output size from the factors, rounding each
            // dimension; 200x100 with scaleFactor 0.5 gives 100x50. The caller owns the returned
            // Mat, and null means Resize threw, for example on an empty src.
            try
            {
                var dst = new Mat();
                Cv2.Resize(src, dst, new OpenCvSharp.Size(0, 0), scaleFactor, scaleFactor, InterpolationFlags.Linear);
                return dst;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return null;
            }
        }

        /// <summary>
        /// 未启用抗锯齿、抗噪点处理
        /// </summary>
        /// <param name="fInput"></param>
        /// <param name="fOutput"></param>
        /// <param name="border_color">必须传入扩边指定颜色 - 经验值</param>
        /// <param name="borderSize"></param>
        /// <returns></returns>
        public static bool AddBorderAllToPng_Simple(string fInput, string fOutput,
            System.Drawing.Color border_color, int borderSize = 10,
            bool enable_border_smooth = false, int blur_pix = 5)
        {
            // 读取图像
            try
            {
                // Loads with Unchanged so the alpha plane survives, then delegates to the Mat
                // overload. A missing file reads as an empty Mat, which that overload rejects.
                var src = Cv2.ImRead(fInput, ImreadModes.Unchanged);
                return AddBorderAllToPng_Simple(src, fOutput, border_color, borderSize,
                    enable_border_smooth, blur_pix);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return false;
            }
        }
        /// <summary>
        /// Paints a solid ring of border_color, borderSize pixels wide, over the fully transparent
        /// pixels around the subject. Every pixel with non-zero alpha is left untouched.
        /// </summary>
        public static bool AddBorderAllToPng_Simple(Mat src, string fOutput,
            System.Drawing.Color border_color, int borderSize = 10,
            bool enable_border_smooth = false, int blur_pix = 5)
        {
            try
            {
                // Only BGRA input is handled; null, empty or non-four-channel Mats return false.
                if (src == null) return false;
                if (src.Empty())
                {
                    Loger.error("图像不存在，无法处理添加外边操作");
                    return false;
                }

                // 检查是否有Alpha通道
                bool hasAlphaChannel = src.Channels() == 4;
                if (!hasAlphaChannel)
                {
                    Loger.error("图像没有Alpha通道，请确保图像具有透明背景。");
                    return false;
                }

                // 分离Alpha通道以检测前景内容（边界条件处理）
                Mat alphaChannel = new Mat();
                if (hasAlphaChannel)
                {
                    var channels = Cv2.Split(src);
                    alphaChannel = channels[3];
                    // Any alpha above 0 becomes 255, so semi-transparent edge pixels count as
                    // foreground.
                    Cv2.Threshold(alphaChannel, alphaChannel, 0, 255, ThresholdTypes.Binary);
                }

                // 创建膨胀后的图像以生成轮廓
                Mat dilatedMask = new Mat();
                // The smooth branch rounds the grown corners with an elliptical kernel and then
                // blurs. blur_pix must be odd and positive, as GaussianBlur requires.
                if (enable_border_smooth)
                {
                    var ekernel = Cv2.GetStructuringElement(MorphShapes.Ellipse, new OpenCvSharp.Size(2 * borderSize + 1, 2 * borderSize + 1));
                    Cv2.Dilate(alphaChannel, dilatedMask, ekernel);
                    Cv2.GaussianBlur(dilatedMask, dilatedMask, new OpenCvSharp.Size(blur_pix, blur_pix), 0);
                }
                else
                {
                    // Kernel side 2*borderSize+1 grows the mask by borderSize pixels in each
                    // direction. For example, borderSize 10 gives a 21x21 square kernel and
                    // square-cornered growth.
                    var ekernel = Cv2.GetStructuringElement(MorphShapes.Rect, new OpenCvSharp.Size(2 * borderSize + 1, 2 * borderSize + 1));
                    Cv2.Dilate(alphaChannel, dilatedMask, ekernel);
                }

                // 差集操作：膨胀后的区域减去原始区域
                Mat outlineMask = new Mat();
                // The subtraction saturates at 0, so only the new ring outside the original
                // foreground remains.
                Cv2.Subtract(dilatedMask, alphaChannel, outlineMask);

                // 创建一个新的RGBA图像，初始化为原图
                Mat updatedImage = src.Clone();

                // 设置描边颜色
                Mat borderColorMat = new Mat(src.Size(), MatType.CV_8UC4, new Scalar(border_color.B, border_color.G, border_color.R, border_color.A));

                // 使用轮廓掩码替换原图中的扩展部分
                Mat maskForCopy = new Mat();
                // The one-plane ring is repeated into four planes so it can mask a four-channel
                // copy. CopyTo treats any non-zero mask value as selected, so even the faint
                // blurred fringe gets full border colour, with border_color.A as its alpha.
                Cv2.Merge(new[] { outlineMask, outlineMask, outlineMask, outlineMask }, maskForCopy);

                // updatedImage is a clone, so src is not modified.
                borderColorMat.CopyTo(updatedImage, maskForCopy);

                // 保存结果图像
                Cv2.ImWrite(fOutput + ".png", updatedImage);
                // OpenCV wrote to fOutput plus ".png", so the data is PNG whatever fOutput's
                // extension is. Any existing fOutput is deleted and the temporary file moved onto
                // it; fOutput "a.jpg" is first written as "a.jpg.png" and ends as "a.jpg" holding
                // PNG data.
                if (System.IO.File.Exists(fOutput)) StaticTool.Try_Delete(fOutput);
                bool moveOk = StaticTool.Try_Move_To(fOutput + ".png", fOutput);
                if (!moveOk)
                {
                    Loger.error($"[空白图片优化-3] 图片处理后临时文件移动失败: {fOutput}.png -> {fOutput}");
                    return false;
                }
                // A reported successful move is confirmed by checking that fOutput now exists.
                if (!System.IO.File.Exists(fOutput))
                {
                    Loger.error($"[空白图片优化-3] 图片处理后移动成功但目标文件不存在: {fOutput}");
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return false;
            }
        }


        /// <summary>
        /// 启用抗锯齿、抗噪点处理，图片边缘多透明渐变，边缘消除启用，噪点消除启用
        /// </summary>
        /// <param name="fInput"></param>
        /// <param name="fOutput"></param>
        /// <param name="border_color">必须传入扩边指定颜色 - 经验值</param>
        /// <param name="borderSize"></param>
        /// <returns></returns>
        public static bool AddBorderAllToPng_Smooth(string fInput, string fOutput,
            System.Drawing.Color border_color, int borderSize = 10,
            bool enable_border_smooth = false, int blur_pix = 5)
        {
            // 读取图像
            try
            {
                // Reads with alpha kept and delegates to the Mat overload, which composites the
                // subject over a soft border layer instead of painting a hard ring.
                var src = Cv2.ImRead(fInput, ImreadModes.Unchanged);
                return AddBorderAllToPng_Smooth(src, fOutput, border_color, borderSize, enable_border_smooth, blur_pix);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return false;
            }
        }
        /// <summary>
        /// Builds a border layer whose alpha is the grown, optionally blurred foreground mask, then
        /// composites the original image over it with the standard over operator. Semi-transparent
        /// edge pixels therefore blend into the border colour.
        /// </summary>
        public static bool AddBorderAllToPng_Smooth(Mat src, string fOutput,
            System.Drawing.Color border_color, int borderSize = 10,
            bool enable_border_smooth = false, int blur_pix = 5)
        {
            try
            {
                if (src == null) return false;
                if (src.Empty())
                {
                    Loger.error("图像不存在，无法处理添加外边操作");
                    return false;
                }

                // 检查是否有Alpha通道
                bool hasAlphaChannel = src.Channels() == 4;
                if (!hasAlphaChannel)
                {
                    Loger.error("图像没有Alpha通道，请确保图像具有透明背景。");
                    return false;
                }

                // 分离通道并获取Alpha通道
                Mat[] bgrChannels = Cv2.Split(src);
                Mat bChannel = bgrChannels[0];
                Mat gChannel = bgrChannels[1];
                Mat rChannel = bgrChannels[2];
                Mat alphaChannel = bgrChannels[3];

                // 二值化Alpha通道，确保前景与背景清晰区分
                Mat alphaBinary = new Mat();
                // Any alpha above 0 becomes 255, so the growth starts from every visible pixel.
                Cv2.Threshold(alphaChannel, alphaBinary, 0, 255, ThresholdTypes.Binary);

                // 创建膨胀后的图像以生成轮廓
                Mat dilatedMask = new Mat();
                // The kernel side is 2*borderSize+1, so 10 gives 21. An ellipse plus blur is used
                // when enable_border_smooth is set, a square otherwise, and blur_pix must be odd
                // and positive.
                if (enable_border_smooth)
                {
                    var ekernel = Cv2.GetStructuringElement(MorphShapes.Ellipse, new OpenCvSharp.Size(2 * borderSize + 1, 2 * borderSize + 1));
                    Cv2.Dilate(alphaBinary, dilatedMask, ekernel);
                    Cv2.GaussianBlur(dilatedMask, dilatedMask, new OpenCvSharp.Size(blur_pix, blur_pix), 0);
                }
                else
                {
                    var ekernel = Cv2.GetStructuringElement(MorphShapes.Rect, new OpenCvSharp.Size(2 * borderSize + 1, 2 * borderSize + 1));
                    Cv2.Dilate(alphaBinary, dilatedMask, ekernel);
                }

                // 膨胀掩码转换为浮点型（0-1范围内）
                Mat outlineMask = new Mat();
                // Scaled to 0..1, the mask becomes the border layer's alpha: 1 across the grown
                // area and falling off through any blurred fringe.
                dilatedMask.ConvertTo(outlineMask, MatType.CV_32FC1, 1.0 / 255.0);

                // 创建一个描边颜色Mat并转换为浮点型
                Scalar border_color_m = new Scalar(border_color.B, border_color.G, border_color.R, border_color.A);
                Mat borderColorMat = new Mat(src.Size(), MatType.CV_8UC4, border_color_m);
                Mat floatBorderColorMat = new Mat();
                borderColorMat.ConvertTo(floatBorderColorMat, MatType.CV_32FC4, 1.0 / 255.0);
                var border_split = Cv2.Split(floatBorderColorMat);
                border_split[3] = outlineMask; // 使用外轮廓掩码作为描边区域的Alpha通道
                // Replacing plane 3 means border_color.A never reaches the output; only its B, G
                // and R values are used.
                Cv2.Merge(border_split, floatBorderColorMat);

                // 将原图转换为浮点型
                Mat floatSrcMat = new Mat();
                // The source is scaled to 0..1 as well, so both layers share one range for the
                // blend.
                src.ConvertTo(floatSrcMat, MatType.CV_32FC4, 1.0 / 255.0);

                // 获取原图的通道信息
                Mat[] srcChannels = Cv2.Split(floatSrcMat);
                Mat srcAlpha = srcChannels[3];

                // 线性混合公式：out_alpha = src_alpha + (border_color_alpha * (1 - src_alpha))
                Mat borderAlpha = floatBorderColorMat.Split()[3];
                Mat outAlpha = new Mat();
                // Example: a fully transparent source pixel inside the grown area gets 0 + 1*(1-0)
                // = 1, and a half-transparent one gets 0.5 + 1*0.5 = 1. A pixel outside the grown
                // area keeps the source alpha.
                Cv2.Add(srcAlpha, borderAlpha.Mul(new Scalar(1.0) - srcAlpha), outAlpha);

                // 确保outAlpha不会导致除零问题
                Mat outAlphaClamped = new Mat();
                // The 1e-6 floor keeps the colour division finite where both layers are
                // transparent. The numerator is 0 there too, giving black at alpha 0.
                Cv2.Max(outAlpha, 1e-6, outAlphaClamped);

                // Colour = (src*srcA + border*borderA*(1-srcA)) / outA, with plane 0 being blue in
                // BGRA order, so outR, outG and outB carry B, G and R and go back in that order. A
                // half-transparent pure blue pixel over white with borderA 1 gives blue
                // (0.5+0.5)/1 = 1 and green and red 0.5.
                Mat outR = (srcChannels[0].Mul(srcAlpha) + floatBorderColorMat.Split()[0].Mul(borderAlpha.Mul(new Scalar(1.0) - srcAlpha), 1)) / outAlphaClamped;
                Mat outG = (srcChannels[1].Mul(srcAlpha) + floatBorderColorMat.Split()[1].Mul(borderAlpha.Mul(new Scalar(1.0) - srcAlpha), 1)) / outAlphaClamped;
                Mat outB = (srcChannels[2].Mul(srcAlpha) + floatBorderColorMat.Split()[2].Mul(borderAlpha.Mul(new Scalar(1.0) - srcAlpha), 1)) / outAlphaClamped;

                Mat resultFloatMat = new Mat();
                Cv2.Merge(new[] { outR, outG, outB, outAlpha }, resultFloatMat);

                // 转换回8位无符号整数格式
                Mat resultMat = new Mat();
                // Scaling by 255 with saturation maps the 0..1 floats back to 0..255.
                resultFloatMat.ConvertTo(resultMat, MatType.CV_8UC4, 255);

                // 保存结果图像
                Cv2.ImWrite(fOutput + ".png", resultMat);
                // Same write-then-move sequence as the simple variant, so the final file holds PNG
                // data regardless of fOutput's extension.
                if (System.IO.File.Exists(fOutput)) StaticTool.Try_Delete(fOutput);
                bool moveOk = StaticTool.Try_Move_To(fOutput + ".png", fOutput);
                if (!moveOk)
                {
                    Loger.error($"[空白图片优化-3] 图片处理后临时文件移动失败: {fOutput}.png -> {fOutput}");
                    return false;
                }
                if (!System.IO.File.Exists(fOutput))
                {
                    Loger.error($"[空白图片优化-3] 图片处理后移动成功但目标文件不存在: {fOutput}");
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return false;
            }
        }

        /// <summary>
        /// Builds a hard border. It grows the foreground with an elliptical kernel, traces the
        /// outer outlines, simplifies and fills them into a solid mask, and composites the source
        /// over a border layer using that mask as alpha. The result is written directly to fOutput,
        /// whose extension picks the encoder.
        /// </summary>
        public static bool AddBorderAllToPng_Smooth_Same(Mat src, string fOutput,
            System.Drawing.Color border_color, int borderSize = 10,
            double same_level = 2)
        {

            try
            {
                if (src == null) return false;
                if (src.Empty())
                {
                    Loger.error("图像不存在，无法处理添加外边操作");
                    return false;
                }

                // 检查是否有Alpha通道
                bool hasAlphaChannel = src.Channels() == 4;
                if (!hasAlphaChannel)
                {
                    Loger.error("图像没有Alpha通道，请确保图像具有透明背景。");
                    return false;
                }

                // 分离Alpha通道
                var channels = Cv2.Split(src);
                Mat alphaChannel = channels[3];

                // 阈值处理以获取前景掩码
                Mat foregroundMask = new Mat();
                // Any non-zero alpha counts as foreground.
                Cv2.Threshold(alphaChannel, foregroundMask, 0, 255, ThresholdTypes.Binary);

                // 膨胀前景掩码以获取外边框区域
                Mat kernel = Cv2.GetStructuringElement(MorphShapes.Ellipse, new OpenCvSharp.Size(2 * borderSize + 1, 2 * borderSize + 1));
                Mat dilatedMask = new Mat();
                Cv2.Dilate(foregroundMask, dilatedMask, kernel);

                // Converting the one-plane mask to BGR and back keeps the same values and leaves a
                // one-plane gray Mat for FindContours to read.
                dilatedMask = dilatedMask.CvtColor(ColorConversionCodes.GRAY2BGR);

                Mat grayImage = new Mat();
                Cv2.CvtColor(dilatedMask, grayImage, ColorConversionCodes.BGR2GRAY);

                // 查找轮廓
                Point[][] contours;
                HierarchyIndex[] hierarchy;
                // External retrieval keeps only the outermost outline of each blob. When those
                // outlines are filled, transparent holes inside the subject are filled with border
                // colour too.
                Cv2.FindContours(grayImage, out contours, out hierarchy, RetrievalModes.External, ContourApproximationModes.ApproxSimple);

                // 简化轮廓
                List<Point[]> poly_contours = new List<Point[]>();
                foreach (var contour in contours)
                {
                    double epsilon = 1;
                    epsilon = same_level;
                    // same_level is ApproxPolyDP's epsilon: the simplified polygon stays within
                    // that many pixels of the traced outline. A value of 2 allows a 2-pixel
                    // deviation, and larger values give fewer, straighter edges.
                    Point[] approxCurve = Cv2.ApproxPolyDP(contour, epsilon, true);
                    poly_contours.Add(approxCurve);
                }

                // 创建掩码并绘制简化后的轮廓
                Mat mask = Mat.Zeros(grayImage.Size(), MatType.CV_8UC1);
                // Filling the simplified polygons gives a hard 0/255 mask with no soft fringe.
                Cv2.FillPoly(mask, poly_contours, Scalar.All(255));

                // 转换掩码格式为浮点数（0-1范围内）
                Mat outlineMaskFloat = new Mat();
                mask.ConvertTo(outlineMaskFloat, MatType.CV_32FC1, 1.0 / 255.0);

                // 创建描边颜色Mat并转换为浮点型，使用指定的Color
                Scalar border_color_m = new Scalar(border_color.B / 255.0, border_color.G / 255.0, border_color.R / 255.0, 1);
                Mat borderColorMat = new Mat(src.Size(), MatType.CV_32FC4, border_color_m);
                var border_split = Cv2.Split(borderColorMat);
                border_split[3] = outlineMaskFloat; // 使用外轮廓掩码作为描边区域的Alpha通道
                Cv2.Merge(border_split, borderColorMat);

                // 将原图转换为浮点型
                Mat floatSrcMat = new Mat();
                src.ConvertTo(floatSrcMat, MatType.CV_32FC4, 1.0 / 255.0);

                // 分离通道信息
                var srcChannels = Cv2.Split(floatSrcMat);
                Mat srcAlpha = srcChannels[3];

                // 确保输出Alpha值在0到1之间
                Mat outAlpha = new Mat();
                // Same over blend as AddBorderAllToPng_Smooth. Inside the mask, transparent pixels
                // become opaque border colour; outside it the source alpha is kept.
                Cv2.Add(srcAlpha, (Mat)outlineMaskFloat.Mul(new Scalar(1.0) - srcAlpha), outAlpha);

                // 确保outAlpha不会导致除零问题
                Mat outAlphaClamped = new Mat();
                Cv2.Max(outAlpha, 1e-6, outAlphaClamped);

                // 线性混合公式应用
                var r = (Mat)((srcChannels[0].Mul(srcAlpha) + borderColorMat.Split()[0].Mul(outlineMaskFloat.Mul(new Scalar(1.0) - srcAlpha), 1)) / outAlphaClamped);
                var g = (Mat)((srcChannels[1].Mul(srcAlpha) + borderColorMat.Split()[1].Mul(outlineMaskFloat.Mul(new Scalar(1.0) - srcAlpha), 1)) / outAlphaClamped);
                var b = (Mat)((srcChannels[2].Mul(srcAlpha) + borderColorMat.Split()[2].Mul(outlineMaskFloat.Mul(new Scalar(1.0) - srcAlpha), 1)) / outAlphaClamped);

                Mat floatResultMat = new Mat();
                Cv2.Merge(new[] { r, g, b, outAlpha }, floatResultMat);

                // 转换回8位无符号整数格式
                Mat resultMat = new Mat();
                floatResultMat.ConvertTo(resultMat, MatType.CV_8UC4, 255.0);

                // 保存结果图像
                string wOut = (fOutput);
                // Written in place with no temporary file, so fOutput's extension decides the
                // format; true is returned once ImWrite has been called.
                Cv2.ImWrite(wOut, resultMat);

                return true;


            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return false;
            }
        }
        /// <summary>
        /// Draws an anti-aliased stroke of border_color along the outline of the largest grown
        /// shape and adds it onto the source image. Only the single largest blob by contour area
        /// gets a border; smaller blobs are left as they are.
        /// </summary>
        public static bool AddBorderAllToPng_Smooth_Same2(Mat src, string fOutput
            , System.Drawing.Color border_color, int borderSize = 10, double same_level = 2)
        {

            try
            {
                if (src == null) return false;
                if (src.Empty())
                {
                    Loger.error("图像不存在，无法处理添加外边操作");
                    return false;
                }
                // 检查是否有Alpha通道
                bool hasAlphaChannel = src.Channels() == 4;
                if (!hasAlphaChannel)
                {
                    Loger.error("图像没有Alpha通道，请确保图像具有透明背景。");
                    return false;
                }
                // 分离Alpha通道
                var channels = Cv2.Split(src);
                Mat alphaChannel = channels[3];

                // 阈值处理以获取前景掩码
                Mat foregroundMask = new Mat();
                Cv2.Threshold(alphaChannel, foregroundMask, 0, 255, ThresholdTypes.Binary);

                // 查找轮廓
                Point[][] contours;
                HierarchyIndex[] hierarchy;
                // Outer outlines of the foreground; if there are none, the method prints to the
                // console and returns false.
                Cv2.FindContours(foregroundMask, out contours, out hierarchy, RetrievalModes.External, ContourApproximationModes.ApproxSimple);

                if (contours.Length == 0)
                {
                    Console.WriteLine("未找到图像内容的轮廓。");
                    return false;
                }

                // 计算轮廓面积并找到最大的轮廓
                double maxArea = 0;
                int maxIndex = 0;
                // Picks the contour with the largest area. Ties keep the earlier index, and if
                // every area is 0, index 0 is used.
                for (int i = 0; i < contours.Length; i++)
                {
                    double area = Cv2.ContourArea(contours[i], false);
                    if (area > maxArea)
                    {
                        maxArea = area;
                        maxIndex = i;
                    }
                }
                Point[] largestContour = contours[maxIndex];

                // 膨胀前景掩码以获取外边框区域
                int dilation_size = borderSize;
                // This method dilates by borderSize pixels: a (2*borderSize+1)-wide ellipse.
                Mat kernel = Cv2.GetStructuringElement(MorphShapes.Ellipse, new OpenCvSharp.Size(2 * dilation_size + 1, 2 * dilation_size + 1));
                Mat dilatedMask = new Mat();
                Cv2.Dilate(foregroundMask, dilatedMask, kernel);

                // 查找膨胀后的轮廓
                Cv2.FindContours(dilatedMask, out contours, out hierarchy, RetrievalModes.External, ContourApproximationModes.ApproxSimple);

                // The contours array is reused for the grown mask, after the original largest
                // outline has already been kept in largestContour.
                if (contours.Length == 0)
                {
                    Console.WriteLine("未找到膨胀后的轮廓。");
                    return false;
                }

                // 找到膨胀后的最大轮廓
                maxArea = 0;
                maxIndex = 0;
                // Same largest-area choice, now applied to the grown shape.
                for (int i = 0; i < contours.Length; i++)
                {
                    double area = Cv2.ContourArea(contours[i], false);
                    if (area > maxArea)
                    {
                        maxArea = area;
                        maxIndex = i;
                    }
                }
                Point[] dilatedMaxContour = contours[maxIndex];

                // 创建一个空的RGBA图像用于绘制最终结果
                Mat resultImage = new Mat(src.Size(), MatType.CV_8UC4, new Scalar(0, 0, 0, 0));

                // 绘制扩展边框（border_color）
                Scalar edgeColor = new Scalar(border_color.B, border_color.G, border_color.R, 255); // BGR + Alpha
                // The stroke is dilation_size thick and centred on the grown outline, which sits
                // about borderSize pixels out. With borderSize 10 the painted band runs roughly
                // from 5 to 15 pixels outside the subject, with alpha forced to 255.
                Cv2.DrawContours(resultImage, new[] { dilatedMaxContour }, -1, edgeColor, dilation_size, LineTypes.AntiAlias);

                // 填充原始图像内容
                Cv2.DrawContours(resultImage, new[] { largestContour }, -1, new Scalar(0, 0, 0, 0), -dilation_size, LineTypes.AntiAlias);

                // 合并原始图像与处理后的图像
                Mat finalImage = new Mat();
                // The negative thickness in the preceding DrawContours makes OpenCV fill the
                // original outline with transparent zeros. AddWeighted with weights 1 and 1 is a
                // saturating 8-bit sum, so where the stroke overlaps visible source pixels their
                // channels rise toward 255 instead of being replaced.
                Cv2.AddWeighted(src, 1, resultImage, 1, 0, finalImage);

                // 保存结果图像
                string wOut = (fOutput);
                // Written directly to fOutput, whose extension chooses the encoder.
                Cv2.ImWrite(wOut, finalImage);
                return true;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return false;
            }
        }

        /// <summary>
        /// 扩边 通过资源mat减去膨胀mat
        /// </summary>
        /// <param name="src"></param>
        /// <param name="fOutput"></param>
        /// <param name="border_color"></param>
        /// <param name="borderSize"></param>
        /// <param name="same_level"></param>
        /// <returns></returns>
        public static bool AddBorderAllToPng_Smooth_Same3(Mat src, string fOutput,
            System.Drawing.Color border_color, int borderSize = 10, double same_level = 2)
        {

            // Processes the image exactly as AddBorderAllToPng_Smooth_Same does: grow, trace the
            // outer outlines, simplify by same_level, fill, and composite the source over the
            // border layer. Only the write differs: a temporary fOutput + ".png" is encoded and
            // then moved over fOutput, as in the other border methods.
            try
            {
                if (src == null) return false;
                if (src.Empty())
                {
                    Loger.error("图像不存在，无法处理添加外边操作");
                    return false;
                }

                // 检查是否有Alpha通道
                bool hasAlphaChannel = src.Channels() == 4;
                if (!hasAlphaChannel)
                {
                    Loger.error("图像没有Alpha通道，请确保图像具有透明背景。");
                    return false;
                }

                // 分离Alpha通道
                var channels = Cv2.Split(src);
                Mat alphaChannel = channels[3];

                // 阈值处理以获取前景掩码
                Mat foregroundMask = new Mat();
                Cv2.Threshold(alphaChannel, foregroundMask, 0, 255, ThresholdTypes.Binary);

                // 膨胀前景掩码以获取外边框区域
                Mat kernel = Cv2.GetStructuringElement(MorphShapes.Ellipse, new OpenCvSharp.Size(2 * borderSize + 1, 2 * borderSize + 1));
                Mat dilatedMask = new Mat();
                Cv2.Dilate(foregroundMask, dilatedMask, kernel);

                dilatedMask = dilatedMask.CvtColor(ColorConversionCodes.GRAY2BGR);

                Mat grayImage = new Mat();
                Cv2.CvtColor(dilatedMask, grayImage, ColorConversionCodes.BGR2GRAY);

                // 查找轮廓
                Point[][] contours;
                HierarchyIndex[] hierarchy;
                // Outer outlines only, so enclosed holes are filled with border colour once the
                // polygons are drawn.
                Cv2.FindContours(grayImage, out contours, out hierarchy, RetrievalModes.External, ContourApproximationModes.ApproxSimple);

                // 简化轮廓
                List<Point[]> poly_contours = new List<Point[]>();
                foreach (var contour in contours)
                {
                    double epsilon = 1;
                    epsilon = same_level;
                    // same_level is the largest pixel deviation allowed when simplifying; raising
                    // it straightens the border.
                    Point[] approxCurve = Cv2.ApproxPolyDP(contour, epsilon, true);
                    poly_contours.Add(approxCurve);
                }

                // 创建掩码并绘制简化后的轮廓
                Mat mask = Mat.Zeros(grayImage.Size(), MatType.CV_8UC1);
                Cv2.FillPoly(mask, poly_contours, Scalar.All(255));

                // 转换掩码格式为浮点数（0-1范围内）
                Mat outlineMaskFloat = new Mat();
                mask.ConvertTo(outlineMaskFloat, MatType.CV_32FC1, 1.0 / 255.0);

                // 创建描边颜色Mat并转换为浮点型，使用指定的Color
                Scalar border_color_m = new Scalar(border_color.B / 255.0, border_color.G / 255.0, border_color.R / 255.0, 1);
                // Its alpha of 1 is replaced below by the polygon mask, so border_color.A has no
                // effect.
                Mat borderColorMat = new Mat(src.Size(), MatType.CV_32FC4, border_color_m);
                var border_split = Cv2.Split(borderColorMat);
                border_split[3] = outlineMaskFloat; // 使用外轮廓掩码作为描边区域的Alpha通道
                Cv2.Merge(border_split, borderColorMat);

                // 将原图转换为浮点型
                Mat floatSrcMat = new Mat();
                src.ConvertTo(floatSrcMat, MatType.CV_32FC4, 1.0 / 255.0);

                // 分离通道信息
                var srcChannels = Cv2.Split(floatSrcMat);
                Mat srcAlpha = srcChannels[3];

                // 确保输出Alpha值在0到1之间
                Mat outAlpha = new Mat();
                // out_alpha = srcA + mask*(1-srcA), which is 1 inside the filled polygons and srcA
                // elsewhere.
                Cv2.Add(srcAlpha, (Mat)outlineMaskFloat.Mul(new Scalar(1.0) - srcAlpha), outAlpha);

                // 确保outAlpha不会导致除零问题
                Mat outAlphaClamped = new Mat();
                Cv2.Max(outAlpha, 1e-6, outAlphaClamped); // 避免除以零或非常接近零的值

                // 线性混合公式应用
                var r = (Mat)((srcChannels[0].Mul(srcAlpha) + borderColorMat.Split()[0].Mul(outlineMaskFloat.Mul(new Scalar(1.0) - srcAlpha), 1)) / outAlphaClamped);
                // Channels are in BGRA order, so r, g and b hold B, G and R, and merging them back
                // in the same order keeps the colours correct.
                var g = (Mat)((srcChannels[1].Mul(srcAlpha) + borderColorMat.Split()[1].Mul(outlineMaskFloat.Mul(new Scalar(1.0) - srcAlpha), 1)) / outAlphaClamped);
                var b = (Mat)((srcChannels[2].Mul(srcAlpha) + borderColorMat.Split()[2].Mul(outlineMaskFloat.Mul(new Scalar(1.0) - srcAlpha), 1)) / outAlphaClamped);

                Mat floatResultMat = new Mat();
                Cv2.Merge(new[] { r, g, b, outAlpha }, floatResultMat);

                // 转换回8位无符号整数格式
                Mat resultMat = new Mat();
                floatResultMat.ConvertTo(resultMat, MatType.CV_8UC4, 255.0);

                // 保存结果图像
                Cv2.ImWrite(fOutput + ".png", resultMat);
                // The ".png" suffix made OpenCV encode PNG. The old file is then deleted and the
                // temporary one moved into place, with a failed move and a missing result logged
                // separately.
                if (System.IO.File.Exists(fOutput)) StaticTool.Try_Delete(fOutput);
                bool moveOk = StaticTool.Try_Move_To(fOutput + ".png", fOutput);
                if (!moveOk)
                {
                    Loger.error($"[空白图片优化-3] 图片处理后临时文件移动失败: {fOutput}.png -> {fOutput}");
                    return false;
                }
                if (!System.IO.File.Exists(fOutput))
                {
                    Loger.error($"[空白图片优化-3] 图片处理后移动成功但目标文件不存在: {fOutput}");
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return false;
            }
        }

        /// <summary>
        /// Maps a server-supplied code or file path to a LayerType. Numeric codes are tested first,
        /// then the lower-cased extension; null or empty input gives None.
        /// </summary>
        public static PhotoApp.Enums.LayerType GetFileTypeByExtension_FromServer(this string filePath)
        {
            // 处理空输入
            if (string.IsNullOrEmpty(filePath))
                return PhotoApp.Enums.LayerType.None;

            // Code ranges: "2", 201-204 and 231 map to VideoLive; "1" and 101-104 to VideoAI;
            // 251-254 to VideoCutout; 12-15 to PhotoInit; 16-19 to PhotoAI; 11 to PhotoResult. "2"
            // and "1" are compared as strings as well as through ValInt.
            int val = StaticTool.ValInt(filePath);
            if (filePath == "2" || (val >= 201 && val <= 204))
                return PhotoApp.Enums.LayerType.VideoLive;
            if (val == 231)
                return PhotoApp.Enums.LayerType.VideoLive;
            if (filePath == "1" || (val >= 101 && val <= 104))
                return PhotoApp.Enums.LayerType.VideoAI;
            if (val >= 251 && val <= 254)
                return PhotoApp.Enums.LayerType.VideoCutout;
            if (val >= 12 && val <= 15)//处理 四种情况 无论视频图片
                return PhotoApp.Enums.LayerType.PhotoInit;
            if (val >= 16 && val <= 19)//AI处理 四种情况 无论视频图片
                return PhotoApp.Enums.LayerType.PhotoAI;
            if (val == 11)//处理 成片
                return PhotoApp.Enums.LayerType.PhotoResult;

            // 基于文件扩展名的判断（统一处理）
            string ext = Path.GetExtension(filePath).ToLower();

            // Extension matching ignores case through ToLower, so "clip.MP4" maps to Video.
            // Extensions outside these lists, such as ".tif", fall through to None.
            if ((new[] { ".jpg", ".jpeg", ".png", ".bmp", ".tiff", ".webp" }).Contains(ext))
                return PhotoApp.Enums.LayerType.Image;

            if (ext == ".gif") return PhotoApp.Enums.LayerType.Gif;

            if ((new[] { ".mp4", ".mov", ".avi", ".wmv", ".flv", ".mkv", ".webm" }).Contains(ext))
                return PhotoApp.Enums.LayerType.Video;

            if ((new[] { ".mp3", ".wav", ".aac", ".ogg", ".wma", ".flac" }).Contains(ext))
                return PhotoApp.Enums.LayerType.Audio;

            return PhotoApp.Enums.LayerType.None;
        }

        /// <summary>
        /// 2025-02-10 照片模式-高斯模糊缩略图
        /// </summary>
        /// <param name="curr_capturepho_savepath_full_bytes"></param>
        /// <param name="curr_capturepho_savepath_thumb_blur"></param>
        internal static void GaussianBlur(
            byte[] curr_capturepho_savepath_full_bytes
            , string curr_capturepho_savepath_thumb_blur
            , int outWidth
            , int blurRadius = 5
            )
        {
            // Decodes the photo bytes, scales them to outWidth keeping the aspect ratio, blurs the
            // result and writes the thumbnail. Errors are logged and swallowed, so the caller
            // never sees an exception.
            try
            {
                // 1. 解码原始图片
                using (Mat src = Cv2.ImDecode(curr_capturepho_savepath_full_bytes, ImreadModes.Color))
                {

                    // 3. 等比例计算缩小后的高度
                    double ratio = (double)outWidth / src.Width;
                    // The height is truncated, not rounded: 4000x3000 to outWidth 400 gives ratio
                    // 0.1 and height 300, and 1000x667 to 300 gives 200.1, stored as 200.
                    int outHeight = (int)(src.Height * ratio);
                    using (Mat resized = new Mat())
                    {
                        // 4. 缩放到目标大小
                        Cv2.Resize(src, resized, new OpenCvSharp.Size(outWidth, outHeight), 0, 0, InterpolationFlags.Linear);

                        // 5. 高斯模糊（注意：核大小必须为奇数）
                        if (blurRadius > 0)
                        {
                            using (Mat blurResult = new Mat())
                            {
                                // The radius becomes an odd kernel side, so 5 gives 11x11; sigma 0
                                // lets OpenCV derive the spread from the kernel size.
                                int kernelSize = blurRadius * 2 + 1;
                                Cv2.GaussianBlur(resized, blurResult, new OpenCvSharp.Size(kernelSize, kernelSize), 0);

                                // 6. 保存结果
                                Cv2.ImWrite(curr_capturepho_savepath_thumb_blur, blurResult);
                            }
                        }
                        else
                        {
                            // 无模糊直接保存
                            Cv2.ImWrite(curr_capturepho_savepath_thumb_blur, resized);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// 2025-02-10 照片模式-高斯模糊缩略图
        /// </summary>
        /// <param name="src"></param>
        /// <param name="curr_capturepho_savepath_thumb_blur"></param>
        /// <param name="outWidth"></param>
        /// <param name="blurRadius"></param>
        internal static void GaussianBlur(
            OpenCvSharp.Mat src
            , string curr_capturepho_savepath_thumb_blur
            , int outWidth
            , int blurRadius = 5
            )
        {
            // Same as the byte overload, but takes an already decoded Mat, which stays owned by
            // the caller. It always blurs; blurRadius 0 gives a 1x1 kernel that leaves pixels
            // unchanged.
            try
            {

                // 3. 等比例计算缩小后的高度
                double ratio = (double)outWidth / src.Width;
                // Same truncated, aspect-preserving height as the byte overload.
                int outHeight = (int)(src.Height * ratio);
                using (Mat resized = new Mat())
                {
                    // 4. 缩放到目标大小
                    Cv2.Resize(src, resized, new OpenCvSharp.Size(outWidth, outHeight), 0, 0, InterpolationFlags.Linear);

                    // 5. 高斯模糊（注意：核大小必须为奇数）
                    using (Mat blurResult = new Mat())
                    {
                        int kernelSize = blurRadius * 2 + 1;
                        Cv2.GaussianBlur(resized, blurResult, new OpenCvSharp.Size(kernelSize, kernelSize), 0);

                        // 6. 保存结果
                        Cv2.ImWrite(curr_capturepho_savepath_thumb_blur, blurResult);
                    }

                }

            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// 获取屏幕截图并进行高斯模糊处理
        /// </summary>
        /// <returns>模糊后的图像</returns>
        public static global::Windows.UI.Xaml.Media.Imaging.BitmapImage CaptureScreenAndBlur(System.Windows.Window window, int blurRadius = 50, int targetWidth = 0)
        {
            // Captures the whole monitor the window is on, not just the window, optionally scales
            // it to targetWidth, blurs it and returns a UWP XAML BitmapImage. The argument checks
            // throw inside this try, so a null window or a missing handle is logged and returns
            // null like any other failure.
            try
            {
                if (window == null)
                {
                    throw new ArgumentNullException("window", "窗口不能为空");
                }

                // 获取窗口句柄
                IntPtr windowHandle = new System.Windows.Interop.WindowInteropHelper(window).Handle;
                if (windowHandle == IntPtr.Zero)
                {
                    throw new InvalidOperationException("无法获取窗口句柄");
                }

                // 获取窗口所在屏幕的尺寸
                var screen = System.Windows.Forms.Screen.FromHandle(windowHandle);
                // Bounds are in virtual-screen coordinates, so on a secondary monitor X and Y can
                // be non-zero or negative; BitBlt copies from that offset.
                int screenWidth = screen.Bounds.Width;
                int screenHeight = screen.Bounds.Height;

                // 使用Windows API截取屏幕指定区域
                IntPtr desktopDC = Win32.GetDC(IntPtr.Zero);
                // A memory DC compatible with the desktop DC holds the capture bitmap.
                // SelectObject returns the DC's previous bitmap so it can be put back before the
                // handles are freed.
                IntPtr memoryDC = Win32.CreateCompatibleDC(desktopDC);
                IntPtr bitmap = Win32.CreateCompatibleBitmap(desktopDC, screenWidth, screenHeight);
                IntPtr oldBitmap = Win32.SelectObject(memoryDC, bitmap);

                // 复制屏幕内容到内存位图
                Win32.BitBlt(memoryDC, 0, 0, screenWidth, screenHeight,
                    desktopDC, screen.Bounds.X, screen.Bounds.Y, 0x00CC0020); // SRCCOPY

                // 转换为.NET Bitmap对象
                using (System.Drawing.Bitmap capturedImage = System.Drawing.Image.FromHbitmap(bitmap))
                {
                    // 转换为OpenCV Mat格式
                    using (OpenCvSharp.Mat mat = OpenCvSharp.Extensions.BitmapConverter.ToMat(capturedImage))
                    {
                        // 按目标宽度等比例缩放
                        if (targetWidth > 0)
                        {
                            // Example: a 1920x1080 capture with targetWidth 480 gives ratio 0.25
                            // and a 480x270 image; targetWidth 0 or less keeps full size. Resize
                            // writes back into mat itself.
                            double ratio = (double)targetWidth / mat.Width;
                            int newHeight = (int)(mat.Height * ratio);
                            OpenCvSharp.Cv2.Resize(mat, mat, new OpenCvSharp.Size(targetWidth, newHeight));
                        }

                        // 应用高斯模糊
                        using (OpenCvSharp.Mat blurredMat = new OpenCvSharp.Mat())
                        {
                            // 确保模糊半径为奇数
                            int kernelSize = blurRadius * 2 + 1;
                            // The default radius 50 gives a 101x101 kernel. The kernel is applied
                            // after any downscaling, so a smaller targetWidth makes the same
                            // radius blur more of the picture.
                            OpenCvSharp.Cv2.GaussianBlur(mat, blurredMat,
                                new OpenCvSharp.Size(kernelSize, kernelSize), 0);


                            // 转换为BitmapImage
                            using (System.Drawing.Bitmap resultBitmap = OpenCvSharp.Extensions.BitmapConverter.ToBitmap(blurredMat))
                            {
                                // The image is encoded as PNG and rewound so SetSource reads from
                                // the start; the MemoryStream reaches the UWP image through
                                // AsRandomAccessStream and is left open.
                                System.IO.MemoryStream ms = new System.IO.MemoryStream();
                                resultBitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                                ms.Position = 0;
                                var bmpimgsrc = new global::Windows.UI.Xaml.Media.Imaging.BitmapImage();
                                bmpimgsrc.SetSource(ms.AsRandomAccessStream());

                                // Clean up Windows API resources
                                Win32.SelectObject(memoryDC, oldBitmap);
                                // The preceding SelectObject restores the DC's original bitmap so
                                // the capture bitmap can be deleted; the memory DC is then deleted
                                // and the desktop DC released.
                                Win32.DeleteObject(bitmap);
                                Win32.DeleteDC(memoryDC);
                                Win32.ReleaseDC(IntPtr.Zero, desktopDC);
                                return bmpimgsrc;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return null;
            }
        }

        /// <summary>
        /// Same capture, scale and blur as CaptureScreenAndBlur, but takes the window handle
        /// directly. The result is assigned to uiimg.Source through StaticTool.begin_do_ui instead
        /// of being returned, and failures are only logged.
        /// </summary>
        public static void CaptureScreenAndBlur2(global::Windows.UI.Xaml.Controls.Image uiimg, IntPtr windowHandle, int blurRadius = 50, int targetWidth = 0)
        {
            try
            {
                // 获取窗口所在屏幕的尺寸
                var screen = System.Windows.Forms.Screen.FromHandle(windowHandle);
                int screenWidth = screen.Bounds.Width;
                int screenHeight = screen.Bounds.Height;

                // 使用Windows API截取屏幕指定区域
                IntPtr desktopDC = Win32.GetDC(IntPtr.Zero);
                IntPtr memoryDC = Win32.CreateCompatibleDC(desktopDC);
                IntPtr bitmap = Win32.CreateCompatibleBitmap(desktopDC, screenWidth, screenHeight);
                IntPtr oldBitmap = Win32.SelectObject(memoryDC, bitmap);

                // 复制屏幕内容到内存位图
                Win32.BitBlt(memoryDC, 0, 0, screenWidth, screenHeight,
                    desktopDC, screen.Bounds.X, screen.Bounds.Y, 0x00CC0020); // SRCCOPY

                // 转换为.NET Bitmap对象
                using (System.Drawing.Bitmap capturedImage = System.Drawing.Image.FromHbitmap(bitmap))
                {
                    // 转换为OpenCV Mat格式
                    using (OpenCvSharp.Mat mat = OpenCvSharp.Extensions.BitmapConverter.ToMat(capturedImage))
                    {
                        // 按目标宽度等比例缩放
                        if (targetWidth > 0)
                        {
                            double ratio = (double)targetWidth / mat.Width;
                            int newHeight = (int)(mat.Height * ratio);
                            OpenCvSharp.Cv2.Resize(mat, mat, new OpenCvSharp.Size(targetWidth, newHeight));
                        }

                        // 应用高斯模糊
                        using (OpenCvSharp.Mat blurredMat = new OpenCvSharp.Mat())
                        {
                            // 确保模糊半径为奇数
                            int kernelSize = blurRadius * 2 + 1;
                            OpenCvSharp.Cv2.GaussianBlur(mat, blurredMat,
                                new OpenCvSharp.Size(kernelSize, kernelSize), 0);

                            // 转换为BitmapImage
                            using (System.Drawing.Bitmap resultBitmap = OpenCvSharp.Extensions.BitmapConverter.ToBitmap(blurredMat))
                            {
                                // ms is not disposed because the delegate below reads it when it
                                // runs, so it has to stay open until then.
                                System.IO.MemoryStream ms = new System.IO.MemoryStream();
                                resultBitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                                ms.Position = 0;
                                // The BitmapImage is created and assigned inside the delegate, so
                                // the XAML objects are touched only where begin_do_ui runs it.
                                StaticTool.begin_do_ui(uiimg, () =>
                                {
                                    var bmpimgsrc = new global::Windows.UI.Xaml.Media.Imaging.BitmapImage();
                                    bmpimgsrc.SetSource(ms.AsRandomAccessStream());
                                    uiimg.Source = (bmpimgsrc);
                                });

                                // Clean up Windows API resources
                                Win32.SelectObject(memoryDC, oldBitmap);
                                Win32.DeleteObject(bitmap);
                                Win32.DeleteDC(memoryDC);
                                Win32.ReleaseDC(IntPtr.Zero, desktopDC);
                                return;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return;
            }
        }

        /// <summary>
        /// Composites a four-channel cut-out (pathMask) over a background (pathContent) and writes
        /// the result. Returns false if either file can't be read or any OpenCV call throws, such
        /// as when the cut-out has no alpha plane and maskChannels[3] is out of range.
        /// </summary>
        public static bool MergeImgs(string pathContent, string pathMask, string pathOut)
        {
            try
            {
                // 读取图像，pathContent为背景图，pathMask为扣过之后的图
                // 确保mask尺寸与content尺寸相同
                using (Mat content = Cv2.ImRead(pathContent, ImreadModes.Color))
                {
                    if (content.Empty())
                    {
                        Loger.error("无法读取基础图像：" + pathContent);
                        return false;
                    }

                    using (Mat mask = Cv2.ImRead(pathMask, ImreadModes.Unchanged))
                    {
                        if (mask.Empty())
                        {
                            Loger.error("无法读取覆盖图像：" + pathMask);
                            return false;
                        }

                        // 调整mask尺寸与content相同
                        using (Mat resizedMask = new Mat())
                        {
                            // The cut-out is stretched to the background's exact size, so
                            // differing aspect ratios distort it.
                            Cv2.Resize(mask, resizedMask, new OpenCvSharp.Size(content.Width, content.Height));

                            // 分离mask的通道以获取alpha通道
                            Mat[] maskChannels = Cv2.Split(resizedMask);
                            Mat alphaChannel = maskChannels[3];

                            // 将原始图像与mask图像合并处理
                            Mat floatAlphaChannel = new Mat();
                            alphaChannel.ConvertTo(floatAlphaChannel, MatType.CV_32FC1, 1.0 / 255.0); // 将alpha值转换为float32格式

                            Mat floatContent = new Mat();
                            content.ConvertTo(floatContent, MatType.CV_32FC3, 1.0 / 255.0);

                            Mat floatMask = new Mat();
                            resizedMask.ConvertTo(floatMask, MatType.CV_32FC4, 1.0 / 255.0);

                            // 应用alpha混合算法: out = alpha * mask_color + (1-alpha) * content
                            Mat[] floatMaskChannels = Cv2.Split(floatMask);

                            // 对于每个颜色通道单独计算
                            Mat[] outputChannels = new Mat[3];
                            for (int i = 0; i < 3; i++)
                            {
                                outputChannels[i] = new Mat();
                                // Per channel, out = content*(1-a) + cutout*a in 0..1, then scaled
                                // back to 8 bits. Example: a = 0.25, cut-out 200 and background 40
                                // give 30 + 50 = 80.
                                Cv2.Add(floatContent.Split()[i].Mul(new Scalar(1.0) - floatAlphaChannel), floatMaskChannels[i].Mul(floatAlphaChannel), outputChannels[i]);
                                outputChannels[i].ConvertTo(outputChannels[i], MatType.CV_8UC1, 255.0);
                            }

                            // 合并通道
                            Mat finalImage = new Mat();
                            // The three blended planes keep the background's BGR order, and the
                            // output has no alpha.
                            Cv2.Merge(outputChannels, finalImage);

                            // 释放资源
                            foreach (var channel in maskChannels)
                                channel.Dispose();
                            foreach (var channel in floatMaskChannels)
                                channel.Dispose();
                            foreach (var channel in outputChannels)
                                channel.Dispose();

                            floatAlphaChannel.Dispose();
                            floatContent.Dispose();
                            floatMask.Dispose();

                            // 保存结果
                            string outExt = Path.GetExtension(pathOut).ToLower();
                            // Output settings follow pathOut's extension: maximum JPEG quality, or
                            // PNG with no compression. Other extensions use OpenCV's defaults.
                            if (outExt == ".jpg" || outExt == ".jpeg")
                            {
                                Cv2.ImWrite(pathOut, finalImage,
                                    new int[] { (int)ImwriteFlags.JpegQuality, 100 }); // JPG 质量设置为 100（范围 0-100）
                            }
                            else if (outExt == ".png")
                            {
                                Cv2.ImWrite(pathOut, finalImage,
                                    new int[] { (int)ImwriteFlags.PngCompression, 0 }); // PNG 压缩级别为 0（范围 0-9，0 表示无压缩）
                            }
                            else
                            {
                                Cv2.ImWrite(pathOut, finalImage); // 默认保存格式
                            }


                            finalImage.Dispose();

                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Loger.error("合并图像时发生错误：" + ex);
                return false;
            }
        }
        /// <summary>
        /// Serialises obj with Newtonsoft.Json, ignoring reference loops, and retries when
        /// serialisation throws. fmt is passed separately to SerializeObject and sets the output
        /// formatting.
        /// </summary>
        public static string ToJsonStr<T>(this T obj, Newtonsoft.Json.Formatting fmt = Newtonsoft.Json.Formatting.None, int maxTryTime = 3)
        {
            Newtonsoft.Json.JsonSerializerSettings jsonSerializerSettings = new Newtonsoft.Json.JsonSerializerSettings()
            {
                ReferenceLoopHandling = Newtonsoft.Json.ReferenceLoopHandling.Ignore,
                Formatting = Newtonsoft.Json.Formatting.None
            };

            var err = "";
            // Up to maxTryTime attempts, with a blocking 500 ms sleep before each retry. The
            // default 3 means at most 3 tries and 1 s of waiting; 0 or less skips serialisation
            // and goes straight to the error log.
            for (int pp = 0; pp < maxTryTime; pp++)
            {
                if (pp > 0)
                {
                    Loger.info("序列化发生了错误，500ms后将重试");
                    System.Threading.Thread.Sleep(500);
                }
                try
                {
                    return Newtonsoft.Json.JsonConvert.SerializeObject(obj, fmt, jsonSerializerSettings);
                }
                catch (Exception ex)
                {
                    err = ex.Message;
                    continue;
                }
            }
            Loger.error("序列化失败，重试后仍然失败：" + err);
            // After every attempt fails, callers get string.Empty rather than null or an
            // exception, and only the last error message is logged.
            return string.Empty;
        }

        /// <summary>
        /// 2025-07-09 有无定义透明色，而不必是否有Alpha通道
        /// </summary>
        /// <param name="imagePath"></param>
        /// <returns></returns>
        public static bool HasTransparency(this string imagePath)
        {
            // Decides from the pixel format alone, without reading pixels: any format with the
            // Alpha flag counts, even if every pixel is opaque. Blank paths and missing files
            // return false, and undecodable files return false after logging.
            try
            {
                if (string.IsNullOrWhiteSpace(imagePath)) return false;
                if (!System.IO.File.Exists(imagePath)) return false;
                // FromFile keeps the file locked until the image is disposed, and the using block
                // releases it before returning.
                using (var img = System.Drawing.Image.FromFile(imagePath))
                {
                    return (img.PixelFormat & System.Drawing.Imaging.PixelFormat.Alpha) == System.Drawing.Imaging.PixelFormat.Alpha ||
                           img.PixelFormat == System.Drawing.Imaging.PixelFormat.Format32bppArgb ||
                           img.PixelFormat == System.Drawing.Imaging.PixelFormat.Format32bppPArgb ||
                           img.PixelFormat == System.Drawing.Imaging.PixelFormat.Format64bppArgb ||
                           img.PixelFormat == System.Drawing.Imaging.PixelFormat.Format64bppPArgb;
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return false;
            }
        }

        /// <summary>
        /// Copies the bytes into a new in-memory WinRT stream and rewinds it to position 0 so
        /// consumers read from the start; the caller owns the stream and should dispose it.
        /// </summary>
        public static async Task<InMemoryRandomAccessStream> BytesToStreamUwp(this byte[] imageBytes)
        {
            var ss = new InMemoryRandomAccessStream();
            await ss.WriteAsync(imageBytes.AsBuffer());
            ss.Seek(0);
            return ss;
        }

        /// <summary>
        /// 验证图片文件是否有效
        /// </summary>
        /// <param name="imagePath">图片文件路径</param>
        /// <returns>图片是否有效</returns>
        public static bool ValidateImageFile(string imagePath)
        {
            // Checks run in order: existence, non-zero size, the MP4 header scan, the GIF bypass,
            // the trailer check, and finally a full GDI+ decode. Each failure is logged with its
            // reason and returns false.
            try
            {
                if (!System.IO.File.Exists(imagePath))
                {
                    Loger.error($"[图片验证-失败] 文件不存在: {imagePath}");
                    return false;
                }

                // 检查文件大小
                var fileInfo = new System.IO.FileInfo(imagePath);
                Loger.info($"[图片验证] 检查文件: {imagePath}, 大小: {fileInfo.Length} 字节");
                if (fileInfo.Length == 0)
                {
                    Loger.error($"[图片验证-失败] 文件大小为0字节: {imagePath}");
                    return false;
                }

                // An MP4 file is accepted if the four-byte container marker named in the log
                // message appears anywhere in the first 4096 bytes, or in the whole file if it is
                // shorter.
                if (imagePath.ToLower().EndsWith(".mp4"))
                {
                    using (var fs = new System.IO.FileStream(imagePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
                    {
                        // Example: a 100-byte file gives a 100-byte buffer, and the loop stops at
                        // bytesRead-4 so the four-byte comparison never reads past the data.
                        var buffer = new System.Byte[Math.Min(4096, (int)Math.Min(fs.Length, int.MaxValue))];
                        int bytesRead = fs.Read(buffer, 0, buffer.Length);

                        for (int i = 0; i <= bytesRead - 4; i++)
                        {
                            if (buffer[i] == 0x66 && buffer[i + 1] == 0x74 && buffer[i + 2] == 0x79 && buffer[i + 3] == 0x70)
                                return true;
                        }
                    }
                    Loger.error($"[MP4验证-失败] 文件头中未找到ftyp容器标记: {imagePath}");
                    return false;
                }

                // 跳过 GIF 文件的 Image.FromStream 验证
                if (imagePath.ToLower().EndsWith(".gif"))
                {
                    // GIFs pass on existence and non-zero size alone; no decode is attempted.
                    return true;
                }

                // 截断的jpg和png能读取到图像,但图像残缺,通过读取图像内容(校验中通过读取通过GDI打开图像内容判断截断方式无效),和转换为文件流(转文件流的效率正常情况非常高)时抛出"内存不足"
                if (!HasCompleteTrailer(imagePath))
                {
                    Loger.error($"[图片验证-失败] 文件尾部缺少结束标记，疑似下载截断: {imagePath}");
                    return false;
                }

                // Opening with read sharing lets other readers use the file meanwhile, and the
                // using blocks dispose the image before the stream.
                using (var fs = new System.IO.FileStream(imagePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
                using (var image = System.Drawing.Image.FromStream(fs))
                {
                    // 检查图片尺寸是否合理
                    if (image.Width <= 0 || image.Height <= 0)
                    {
                        Loger.error($"[图片验证-失败] 图片尺寸无效: {image.Width}x{image.Height}, 文件: {imagePath}");
                        return false;
                    }

                    Loger.info($"[图片验证-成功] 图片有效: {image.Width}x{image.Height}, 格式: {image.RawFormat}, 文件: {imagePath}");
                    return true;
                }
            }
            catch (OutOfMemoryException oomEx)
            {
                // Image.FromStream 的错误，图片文件损坏
                Loger.error($"[图片验证-失败] 图片文件损坏(OutOfMemoryException): {imagePath}, 错误: {oomEx}");
                return false;
            }
            catch (System.ArgumentException argEx)
            {
                // 不是有效的图片格式
                Loger.error($"[图片验证-失败] 文件不是有效的图片格式(ArgumentException): {imagePath}, 错误: {argEx}");
                return false;
            }
            catch (System.IO.FileNotFoundException fnfEx)
            {
                Loger.error($"[图片验证-失败] 文件未找到: {imagePath}, 错误: {fnfEx}");
                return false;
            }
            catch (UnauthorizedAccessException uaEx)
            {
                Loger.error($"[图片验证-失败] 文件访问权限不足: {imagePath}, 错误: {uaEx}");
                return false;
            }
            catch (System.IO.IOException ioEx)
            {
                Loger.error($"[图片验证-失败] 文件读取IO错误: {imagePath}, 错误: {ioEx}");
                return false;
            }
            catch (Exception ex)
            {
                // 捕获所有其他异常
                Loger.error($"[图片验证-失败] 未知错误({ex.GetType().Name}): {imagePath}, 错误: {ex}");
                return false;
            }
        }

        /// <summary>
        /// 检查图片文件尾部是否存在完整的结束标记（PNG/JPG），不识别的格式返回true
        /// </summary>
        public static bool HasCompleteTrailer(string path)
        {
            // Identifies PNG or JPEG from the leading bytes, then searches the last 1024 bytes, or
            // the whole file if smaller, for that format's end marker. Unrecognised formats return
            // true and are left to the decoder. Exceptions such as a missing file are not caught
            // here.
            using (var fs = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
            {
                var header = new byte[8];
                int read = fs.Read(header, 0, header.Length);

                byte[] trailer;
                if (read >= 8 && header[0] == 0x89 && header[1] == 0x50 && header[2] == 0x4E && header[3] == 0x47)
                    trailer = new byte[] { 0x49, 0x45, 0x4E, 0x44, 0xAE, 0x42, 0x60, 0x82 }; // PNG
                else if (read >= 3 && header[0] == 0xFF && header[1] == 0xD8 && header[2] == 0xFF)
                    trailer = new byte[] { 0xFF, 0xD9 }; // JPG
                else
                    return true; // 不识别的格式，退回到解码检查

                // Example: a 600-byte JPEG gives tailSize 600, so the whole file is scanned; a
                // file shorter than the marker returns false before reading.
                int tailSize = (int)Math.Min(1024, fs.Length);
                if (tailSize < trailer.Length) return false;

                var tail = new byte[tailSize];
                fs.Seek(-tailSize, System.IO.SeekOrigin.End);
                int tailRead = fs.Read(tail, 0, tailSize);

                // The marker may sit anywhere in the window, so trailing data after it still
                // passes as long as the marker falls within the last 1024 bytes.
                for (int i = 0; i <= tailRead - trailer.Length; i++)
                {
                    bool match = true;
                    for (int j = 0; j < trailer.Length; j++)
                    {
                        if (tail[i + j] != trailer[j]) { match = false; break; }
                    }
                    if (match) return true;
                }
            }
            return false;
        }



        /// <summary>
        /// Returns the image's pixel size, or default (0 by 0) for a blank path, a missing file or
        /// a decode error, so callers can test for an empty size instead of catching.
        /// </summary>
        internal static System.Drawing.Size GetImgSize(string small_path)
        {
            if (string.IsNullOrWhiteSpace(small_path)) return default;
            if (!System.IO.File.Exists(small_path)) return default;
            try
            {
                // The image is disposed right after Size is read, which releases the file lock
                // taken by FromFile.
                System.Drawing.Image img = System.Drawing.Image.FromFile(small_path);
                var size = img.Size;
                img.Dispose();
                return size;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return default;
            }
        }
    }
}
