using Microsoft.Toolkit.Wpf.UI;
using PhotoApp.Tool;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Media;

using System.Windows;
using System.Windows.Controls;

namespace GifToXamlAnimation
{
    public partial class GifMagicHelper_Cache_Uwp
    {
        private bool enableGif = true;

        /// <summary>
        /// UWP的image容器,来自XamlIslandUiHost
        /// </summary>
        Windows.UI.Xaml.Controls.Image G = null;

        /// <summary>
        /// gif的路径
        /// </summary>
        string gifFile = "";

        int n = 0;

        int countAll = 0;

        public static double decodeWdPct = 0.4;

        bool gif_run_going = false;

        /// <summary>
        /// 日志接口
        /// </summary>
        public Action<string> logAction = null;


        public GifMagicHelper_Cache_Uwp(string p_gifFile, Windows.UI.Xaml.Controls.Image p_uiimg = null)
        {
            if (!enableGif) return;
            G = p_uiimg;
            gifFile = p_gifFile;
        }

        GifInfo gifInfo = null;

        /// <summary>
        /// Returns null on a cache miss: it only reads frames cached earlier and never decodes the
        /// GIF itself.
        /// </summary>
        public GifInfo cache_data()
        {
            if (!enableGif) return new GifInfo();

            gifInfo = new GifInfo();
            gifInfo.GifFilePath = gifFile;
            string md5 = CalculateFileMd5(gifFile);
            // The cache key combines the file's MD5 with decodeWdPct, so changing the decode
            // percentage uses different cache files; Base64 can contain '/', which is not a valid
            // file-name character.
            md5 = StringToBase64(md5 + decodeWdPct.ToString());
            string cache_dir = AppDomain.CurrentDomain.BaseDirectory + "cache";
            if (!Directory.Exists(cache_dir)) Directory.CreateDirectory(cache_dir);
            cache_dir = Path.Combine(cache_dir, "gif");
            if (!Directory.Exists(cache_dir)) Directory.CreateDirectory(cache_dir);
            var fileb = Path.Combine(cache_dir, md5 + ".b");
            var filei = Path.Combine(cache_dir, md5 + ".if");
            gifInfo.cache_file = fileb;
            gifInfo.cache_file_info = filei;

            bool isCached = false;
            // Both the frame data file and the info file must exist; one without the other is
            // treated as a miss.
            isCached = File.Exists(fileb) && File.Exists(filei);
            isCached = File.Exists(fileb) && File.Exists(filei);

            if (isCached)
            {
                byte[] data_b = File.ReadAllBytes(fileb);
                string data_info = File.ReadAllText(filei);
                data_info = Base64ToString(data_info);
                GifInfo gifInfo_tmp = Newtonsoft.Json.JsonConvert.DeserializeObject<GifInfo>(data_info);
                gifInfo_tmp.cache_file = fileb;
                gifInfo_tmp.cache_file_info = filei;

                List<byte[]> lst = new List<byte[]>();

                foreach (var item in gifInfo_tmp.FrameList)
                {
                    // Each frame is a slice of the .b file given by its start offset and length
                    // from the info file; an offset beyond the data makes Array.Copy throw.
                    var start_idx = item.ByteIdxStart;
                    var len_idx = item.ByteLen;
                    byte[] source = data_b;
                    byte[] dest = new byte[len_idx];
                    Array.Copy(source, start_idx, dest, 0, len_idx);
                    lst.Add(dest);
                }

                gifInfo = gifInfo_tmp;

                // Every frame is played with the first frame's AnimationDelay.
                init(lst, gifInfo_tmp.FrameList.First().AnimationDelay);
                return gifInfo;
            }

            return null;
        }

        public GifInfo cache_data_frommemory(List<byte[]> bytesLst, double frameDuration)
        {
            if (!enableGif) return new GifInfo();
            gifInfo = new GifInfo();

            init(bytesLst, frameDuration);
            return gifInfo;
        }

        public static async Task<Windows.Storage.Streams.InMemoryRandomAccessStream> BytesToStream(byte[] imageBytes)
        {
            var stream = new Windows.Storage.Streams.InMemoryRandomAccessStream();
            await stream.WriteAsync(imageBytes.AsBuffer());
            stream.Seek(0);
            return stream;
        }

        public static string StringToBase64(string input)
        {
            try
            {
                var bytesToEncode = System.Text.Encoding.UTF8.GetBytes(input);
                return Convert.ToBase64String(bytesToEncode);
            }
            catch (Exception ex)
            {
                // If conversion fails, the input is returned unchanged instead of throwing.
                return input;
            }
        }

        public static string Base64ToString(string input)
        {
            try
            {
                var decodedBytes = Convert.FromBase64String(input);
                return System.Text.Encoding.UTF8.GetString(decodedBytes);
            }
            catch (Exception ex)
            {
                return input;
            }
        }

        Windows.UI.Composition.CompositionSurfaceBrush surfaceBrush = null;
        Windows.UI.Xaml.DispatcherTimer timer = null;
        List<Windows.UI.Xaml.Media.LoadedImageSurface> frames = new List<Windows.UI.Xaml.Media.LoadedImageSurface>();
        Windows.UI.Composition.SpriteVisual spriteVisual = null;

        public void init(List<byte[]> bytesList, double frameDuration)
        {

            if (bytesList == null || bytesList.Count == 0)
            {
                return;
            }

            // Load frames as LoadedImageSurface


            List<Windows.UI.Xaml.Media.LoadedImageSurface> frames = new List<Windows.UI.Xaml.Media.LoadedImageSurface>();
            StaticTool.do_ui(System.Windows.Application.Current, new Action(delegate
            {
                foreach (var item in bytesList)
                {
                    // Waits synchronously inside the UI call; ConfigureAwait(false) lets the write
                    // finish without needing the UI thread, which is blocked here.
                    var stream = BytesToStream(item).ConfigureAwait(false).GetAwaiter().GetResult();
                    var img1 = Windows.UI.Xaml.Media.LoadedImageSurface.StartLoadFromStream(stream);
                    frames.Add(img1);
                }
            }));




            // Set up the animation.
            int currentFrameIndex = 0;
            // Read after do_ui returns; this holds only if do_ui runs the delegate before
            // returning.
            int frameCount = frames.Count;

            StaticTool.do_ui(System.Windows.Application.Current, new Action(delegate
            {

                timer = new Windows.UI.Xaml.DispatcherTimer();
                timer.Interval = TimeSpan.FromMilliseconds(frameDuration);
                timer.Tick += (s, e) =>
                {
                    currentFrameIndex++;
                    // Wraps back to 0 after the last frame, so the animation loops.
                    if (currentFrameIndex >= frameCount) currentFrameIndex = 0;
                    // Nothing is shown until SetUI has created the brush; before that the timer
                    // only advances the index.
                    if (surfaceBrush != null) surfaceBrush.Surface = frames[currentFrameIndex];
                };
            }));
        }

        public void SetUI(Windows.UI.Xaml.Controls.Image img)
        {
            G = img;
            var target = Windows.UI.Xaml.Hosting.ElementCompositionPreview.GetElementVisual(G);
            var compositor = target.Compositor;
            var img_compositor = compositor;

            var container = img_compositor.CreateContainerVisual();

            this.spriteVisual = img_compositor.CreateSpriteVisual();

            // The visual takes the control's Width and Height; if these were never set they are
            // NaN, so call SetUISize afterwards.
            spriteVisual.Size = new System.Numerics.Vector2((float)G.Width, (float)G.Height);

            container.Children.InsertAtTop(spriteVisual);

            Windows.UI.Xaml.Hosting.ElementCompositionPreview.SetElementChildVisual(G, container);


            surfaceBrush = img_compositor.CreateSurfaceBrush();

            if (frames.Any()) surfaceBrush.Surface = frames[0];
            spriteVisual.Brush = surfaceBrush;
        }

        public void SetUISize(int wd, int ht)
        {
            if (spriteVisual == null) return;
            spriteVisual.Size = new System.Numerics.Vector2(wd, ht);
        }

        public void play()
        {
            gif_run_going = true;
            // The timer exists only after init has run; before that, play only sets the flag.
            if (timer != null) timer.Start();
        }

        public void play(Windows.UI.Xaml.Controls.Image img)
        {
            G = img;
            gif_run_going = true;
            if (timer != null) timer.Start();
        }

        public void stop()
        {
            gif_run_going = false;
            if (timer != null) timer.Stop();
        }

        static string CalculateFileMd5(string filePath)
        {
            // 创建 MD5 加密服务提供者
            using (MD5 md5 = MD5.Create())
            {
                // 读取文件内容
                using (FileStream stream = File.OpenRead(filePath))
                {
                    // 计算哈希值
                    byte[] hashBytes = md5.ComputeHash(stream);

                    // 将哈希值转换为十六进制字符串表示
                    StringBuilder sb = new StringBuilder();
                    foreach (byte b in hashBytes)
                    {
                        // Lowercase two-digit hex, so the digest is always 32 characters.
                        sb.AppendFormat("{0:x2}", b);
                    }

                    return sb.ToString();
                }
            }
        }

    }
}
