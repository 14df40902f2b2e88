/*
 * Decodes image files into frozen BitmapSource objects for upload views and keeps two path-keyed
 * caches of weak references, one per decode height (1000 and 100 by default). Both cached methods
 * resolve the path, return the cached bitmap while its weak target is still alive, and otherwise
 * call ToBitmapImg_Static_Bytes and store a new weak reference. One lock object guards both
 * caches, so a detail lookup and a small lookup never run at the same time; the decoder also takes
 * GlobalInfo.FileOperateCommonLock, but only while it reads the file.
 */
using System;

using System.Collections.Generic;


using System.Data.SQLite;

using System.IO;




using System.Windows.Media.Imaging;

namespace PhotoApp.Models
{
    /// <summary>
    /// 上传数据缓存
    /// </summary>
    public static class UploadDataCache
    {
        /// <summary>
        /// Weak references let the garbage collector reclaim the bitmaps; an entry whose target is
        /// gone stays in the dictionary until a later successful decode overwrites it.
        /// </summary>
        internal static Dictionary<string, WeakReference<BitmapSource>> bitmap_img_dict_cache_detail =

            new Dictionary<string, WeakReference<BitmapSource>>();

        /// <summary>
        /// Shared by the detail and small methods; ToBitmapImg_Static_Bytes does not take it.
        /// </summary>
        private static object locker_ToBitmapImg_Static = new object();

        /// <summary>
        /// 静态解码bitmap
        /// </summary>
        /// <param name="imgpath"></param>
        /// <returns></returns>
        public static BitmapSource ToBitmapImg_Static_Upload_Detail(this string imgpath, int decode_ht = 1000)
        {
            try
            {
                lock (locker_ToBitmapImg_Static)
                {
                    imgpath = FileNameHelper.absolutePath(imgpath);

                    if (string.IsNullOrWhiteSpace(imgpath)) return null;

                    // A missing file returns null even when a cached bitmap still exists for that
                    // path.
                    if (!File.Exists(imgpath)) return null;

                    if (bitmap_img_dict_cache_detail.ContainsKey(imgpath))
                    {
                        BitmapSource val;

                        // TryGetTarget fails once the bitmap has been collected, and control then
                        // falls through to decode the file again.
                        if (bitmap_img_dict_cache_detail[imgpath].TryGetTarget(out val))
                        {
                            return val;
                        }
                    }

                    var img = ToBitmapImg_Static_Bytes(imgpath, decode_ht);

                    // Skipped or failed decodes (gif, .db, errors) are not cached, so they are
                    // tried again on every call.
                    if (img != null)
                    {
                        bitmap_img_dict_cache_detail[imgpath] = new WeakReference<BitmapSource>(img);
                    }
                    return img;
                }
            }
            catch (Exception ers)
            {
                // Any exception, including one from path resolution, is logged and turned into a
                // null result.
                Loger.error(ers);

                return null;
            }
        }

        /// <summary>
        /// Same flow as the detail cache, but with a separate dictionary and a default height of
        /// 100, so one path can hold both sizes.
        /// </summary>
        internal static Dictionary<string, WeakReference<BitmapSource>> bitmap_img_dict_cache_small =

            new Dictionary<string, WeakReference<BitmapSource>>();

        /// <summary>
        /// 静态解码bitmap
        /// </summary>
        /// <param name="imgpath"></param>
        /// <returns></returns>
        public static BitmapSource ToBitmapImg_Static_Upload_Small(this string imgpath, int decode_ht = 100)
        {
            try
            {
                lock (locker_ToBitmapImg_Static)
                {
                    imgpath = FileNameHelper.absolutePath(imgpath);

                    if (string.IsNullOrWhiteSpace(imgpath)) return null;

                    if (!File.Exists(imgpath)) return null;

                    if (bitmap_img_dict_cache_small.ContainsKey(imgpath))
                    {
                        BitmapSource val;

                        if (bitmap_img_dict_cache_small[imgpath].TryGetTarget(out val))
                        {
                            return val;
                        }
                    }

                    var img = ToBitmapImg_Static_Bytes(imgpath, decode_ht);

                    if (img != null)
                    {
                        bitmap_img_dict_cache_small[imgpath] = new WeakReference<BitmapSource>(img);
                    }
                    return img;
                }
            }
            catch (Exception ers)
            {
                Loger.error(ers);

                return null;
            }
        }

        /// <summary>
        /// 静态解码bitmap
        /// </summary>
        /// <param name="imgpath"></param>
        /// <returns></returns>
        public static BitmapSource ToBitmapImg_Static_Bytes(this string imgpath, int decode_ht = -1)
        {
            // This method runs without the cache lock and repeats the path checks, so it can also
            // be called directly as an extension method.
            imgpath = FileNameHelper.absolutePath(imgpath);

            if (string.IsNullOrWhiteSpace(imgpath)) return null;

            if (!File.Exists(imgpath)) return null;

            // ToLower makes the extension check case-insensitive; gif files are logged and
            // skipped, not decoded.
            if (StaticTool.ValStr(imgpath).ToLower().EndsWith(".gif"))
            {
                Loger.info("img.dec", "不对图像进行gif解码：" + imgpath);

                return null;
            }

            if (StaticTool.ValStr(imgpath).ToLower().EndsWith(".db"))
            {
                Loger.info("img.dec", "不对.db解码：" + imgpath);

                return null;
            }

            try
            {
                byte[] bytes = null;

                // Only the file read holds the shared file lock; decoding works afterwards on the
                // copy in memory.
                lock (GlobalInfo.FileOperateCommonLock)
                {
                    bytes = File.ReadAllBytes(imgpath);
                }

                BitmapImage src = new BitmapImage();

                src.BeginInit();

                // OnLoad reads all of the data during EndInit, which is why the stream can be
                // closed right after it.
                src.CacheOption = BitmapCacheOption.OnLoad;

                // With only the height set, WPF keeps the aspect ratio; for example, a 4000x3000
                // image at height 1000 decodes to about 1333x1000.
                src.DecodePixelHeight = decode_ht;

                MemoryStream ms = new MemoryStream(bytes);

                src.StreamSource = ms;

                src.EndInit();

                // Freezing makes the bitmap read-only and usable from any thread, which matters
                // because the caches give the same instance to every caller.
                src.Freeze();

                ms.Close();
                ms.Dispose();

                return src;
            }
            catch (Exception ers)
            {
                // A decode error returns null, and the callers then skip caching.
                Loger.error("图像解码失败--：" + ers?.ToString());

                return null;
            }
        }
    }
}
