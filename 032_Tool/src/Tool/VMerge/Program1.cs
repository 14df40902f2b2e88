/*
 * Runs one merge job. A base64 argument names a JSON job file, which is read into a VideoInfo
 * whose layers are composited. Unmuted audio and video layers are first mixed into a cached mp3 by
 * AudioMerger. DoMergeVideo_FFMPEG then draws each frame's visible layers onto a black canvas,
 * saves the frames as JPEGs and has ffmpeg encode them into a cached mp4. That mp4 is then
 * converted to a GIF, copied, or muxed with the mp3 into the requested output. Decoded frames and
 * resized bitmaps are kept in static dictionaries for the whole run, and temp folders are listed
 * in del.cache so the next run can delete them.
 */
using Newtonsoft.Json;
using OpenCvSharp;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using OpenCvSharp.Extensions;
using System.Text;
using PhotoApp.Enums;
using Size = System.Drawing.Size;

namespace Tool.VMerge
{
    public static class Program1
    {
        const int SW_HIDE = 0;

        /// <summary>
        /// Win32 import. Passing SW_HIDE (0) as nCmdShow hides the given window.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "ShowWindow")]
        static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        /// <summary>
        /// Every exit passes through the finally block, including the early returns that only set a
        /// message. That block records this run's temp folders in del.cache and prints retState and
        /// retMessage as two base64 lines on stdout. retState stays false unless a branch below
        /// reaches one of the "ok" assignments.
        /// </summary>
        internal static void Main1(string[] args)
        {

            bool retState = false;
            string retMessage = "";
            try
            {

                

                string data_file = "";

                // Under a debugger the real arguments are ignored, and the same fixed base64 job
                // path is used on every debug run.
                if (Debugger.IsAttached)
                { 
                    args = new String[] { "RDpcSklFTElcc3JjXFBFUEVc6K6+5aSH56uvVjE1LTdcUGVwZS1mb3RvLUNsaWVudFxQaG90b0FwcC5WMy1YNjQtVXdwXGJpblxEZWJ1Z1xhcGlcdm1lcmdlXGNhY2hlXDI0NDk4NmQyLTE1NzMtNGMzZi04MWJiLTMxMzY2M2IzYzBkNC5kYXRh"  };


                }
              

                // With no argument the method returns after only setting a message, so the finally
                // block reports false.
                if (args == null || args.Length <1)
                {
                    retMessage = "参数不足";
                    return;
                }
                System.Loger.info("vmerge params:" + string.Join(" ",args));


                // args[0] must be base64 of a UTF-8 file path. Text that is not valid base64 makes
                // Convert throw, and the outer catch then reports that exception's message as the
                // result.
                string data_filepath = Base64ToString( args[0]);
                if (!System.IO.File.Exists(data_filepath))
                {
                    retMessage = "参数文件无效";
                    return;
                }
                data_file = System.IO.File.ReadAllText(data_filepath);

               

                // The job file is consumed: it is deleted once read. Under a debugger it is kept,
                // so the fixed debug argument still resolves to an existing file on the next run.
                if (!Debugger.IsAttached)  System.IO.File.Delete(data_filepath);


                //检查是否要清理前次缓存文件夹
                try
                {
                    // Cleanup of earlier runs. del.cache holds comma-separated folder paths. Each
                    // folder that still exists is deleted recursively, and any failure, for a
                    // single folder or for the whole step, is swallowed so the job goes on.
                    string delCacheFile = AppDomain.CurrentDomain.BaseDirectory + "del.cache";
                    if (File.Exists(delCacheFile))
                    {
                        // The finally block below writes entries with a leading comma, so the
                        // first split item is empty and skipped. Entries whose folders are already
                        // gone fail the Exists check. The file is never truncated here, so it
                        // keeps growing.
                        string[] lst = File.ReadAllText(delCacheFile).Split(',');
                        foreach (var c in lst)
                        {
                            if (string.IsNullOrWhiteSpace(c))
                            {
                                continue;
                            }
                            if (!System.IO.Directory.Exists(c))
                            {
                                continue;
                            }
                            try
                            {
                                System.IO.Directory.Delete(c, true);
                                System.Loger.info("成功清理了缓存：" + c);
                            }
                            catch (Exception ex)
                            {

                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                   
                }


               
                // allLayers is the full layer list in draw order; later entries are painted over
                // earlier ones. The same objects are changed later by DoMergeVideo_FFMPEG.
                VideoInfo videoInfo  = JsonConvert.DeserializeObject<VideoInfo>(data_file);
                List<VideoInfoItem> lstLayer=videoInfo.allLayers;

                // When force.vd.init exists, the first layer whose url ends in .mp4 (any case) is
                // copied straight over the output and all compositing is skipped. If no such layer
                // exists, the normal path continues.
                bool forceVd = System.IO.File.Exists(AppDomain.CurrentDomain.BaseDirectory + "force.vd.init");
                if(forceVd)
                {
                    VideoInfoItem ff=lstLayer.FirstOrDefault(a=>a.url.ToLower().EndsWith(".mp4"));
                    if(ff!=null)
                    {
                        System.IO.File.Copy(ff.url, videoInfo.video_filepath,true);

                        retState = true;
                        retMessage = "ok";
                        Console.WriteLine(StringToBase64(retState.ToString().ToLower()));
                        Console.WriteLine(StringToBase64(retMessage.ToLower()));
                        System.Loger.info("结束处理");

                        return;
                    }
                }

                // One GUID names both intermediates, <guid>.mp3 and <guid>.mp4, inside the
                // base-directory cache folder.
                string cache_dir = Guid.NewGuid().ToString();
                string cache_root = System.AppDomain.CurrentDomain.BaseDirectory + "cache";
                if (!System.IO.Directory.Exists(cache_root)) System.IO.Directory.CreateDirectory(cache_root);



                LayerType layerType = LayerType.None;
                // Picks the layers that contribute sound: Audio and the four video kinds, unless
                // muted. Image and GIF layers are left out. Types are taken from url here, while
                // frame drawing later types layers by url_init. The lambda also overwrites the
                // captured layerType as a side effect.
                var lst_mery_audio = lstLayer.Where(l =>
                {
                    layerType = GetFileTypeByExtension(l.url);
                    return (layerType == LayerType.Audio || layerType == LayerType.Video || layerType == LayerType.VideoLive || layerType == LayerType.VideoAI || layerType == LayerType.VideoCutout) && !l.muted;
                }).ToList();
                string merge_audio="";
                // An mp3 is mixed only when at least one such layer exists. Its VideoInfo carries
                // just the target path and the job duration. A failed mix aborts the job. When
                // there is nothing to mix, merge_audio stays empty, which later selects the copy
                // branch.
                if (lst_mery_audio.Any())
                {
                    VideoInfo tmpVideoInfo = new VideoInfo();
                    tmpVideoInfo.video_filepath = System.IO.Path.Combine(cache_root, $"{cache_dir}.mp3");
                    tmpVideoInfo.video_sec = videoInfo.video_sec;
                    bool mergesuccess = AudioMerger.DoMergeAudio(tmpVideoInfo,lst_mery_audio);
                    if (!mergesuccess)
                    {
                        retMessage = "音频合成失败，无法继续";
                        return;
                    }
                    merge_audio= tmpVideoInfo.video_filepath;
                }



                // The cached render gets the job's size, duration and frame rate but its own mp4
                // path, so the requested output file is written only in the final step.
                VideoInfo videoInfoCache = new VideoInfo();
                videoInfoCache.video_filepath = System.IO.Path.Combine(cache_root, $"{cache_dir}.mp4");
                videoInfoCache.video_width = videoInfo.video_width;
                videoInfoCache.video_height = videoInfo.video_height;
                videoInfoCache.video_sec = videoInfo.video_sec;
                videoInfoCache.video_framerate = videoInfo.video_framerate;

                System.Loger.info("开始合成..");
                DateTime dtnow = DateTime.Now;
                // Besides rendering, this call sets each layer's layer_type. It may also change x,
                // y, w, h and w_videoinit on the layer objects it shares with lstLayer.
                bool mergeSuccess=  DoMergeVideo_FFMPEG(videoInfoCache,lstLayer);

                double elapsedMs = (DateTime.Now - dtnow).TotalMilliseconds;
                System.Loger.info($"完成完成，用时：{elapsedMs}ms");
                

                if (!mergeSuccess)
                {
                    System.Loger.info("视频合成失败，无法继续");
                    retMessage = "视频合成失败，无法继续";
                    return;
                }
                System.Loger.info("初步合成视频大小："+new System.IO.FileInfo(videoInfoCache.video_filepath).Length);
                //最后一步，视频转化为gif，或者音视频合并
                string final_output = videoInfo.video_filepath;
                // The output extension picks the last step. For .gif (any case) the render is
                // converted with a palette and the mixed audio is dropped. Otherwise the render is
                // copied when no mp3 exists, or muxed with the mp3.
                if (final_output.ToLower().EndsWith(".gif"))
                {
                    // The GIF's resolution, frame rate and colour count come from the job. The
                    // job's width and height decide which side gif_resolution fixes.
                    retState=DoVideoToGif(videoInfoCache.video_filepath,videoInfoCache.video_width,videoInfoCache.video_height, videoInfo.video_filepath, videoInfo.gif_resolution, videoInfo.gif_framerate, videoInfo.gif_colorcount);
                    if(!retState)
                    {
                        retMessage = "视频转化为GIF失败，无法继续";
                        return;
                    }
                    try
                    {
                        // File.Exists returns false for an empty merge_audio, so a job without
                        // audio skips that delete. Failures here are ignored, because the GIF
                        // already exists.
                        if (System.IO.File.Exists(merge_audio)) System.IO.File.Delete(merge_audio);
                        if (System.IO.File.Exists(videoInfoCache.video_filepath)) System.IO.File.Delete(videoInfoCache.video_filepath);
                    }
                    catch (Exception e)
                    { }

                    retState = true;
                    retMessage = "ok";



                }else
                if (string.IsNullOrWhiteSpace(merge_audio)|| !System.IO.File.Exists(merge_audio))
                {
                    // With no mixed audio, the silent render replaces any existing output file.
                    System.IO.File.Copy(videoInfoCache.video_filepath, final_output, true);
                    retState = true;
                    retMessage = "ok";
                }
                else
                {
                    retState =DoMergeVideoAndAudio(videoInfoCache.video_filepath, merge_audio, final_output);
                    if(!retState)
                    {
                        // A failed mux keeps both intermediates and reports false.
                        retMessage = "音视频合成失败，无法继续";
                        return;
                    }


                    //删除缓存文件
                    try
                    {
                        // Intermediates are removed only after a successful mux. A failed delete
                        // is logged, and the job still reports ok.
                        if (System.IO.File.Exists(merge_audio)) System.IO.File.Delete(merge_audio);
                        if (System.IO.File.Exists(videoInfoCache.video_filepath)) System.IO.File.Delete(videoInfoCache.video_filepath);
                        System.Loger.info("删除缓存文件成功");
                    }
                    catch (Exception ex)
                    {
                        System.Loger.info("删除缓存文件失败：" + ex.Message + "," + ex);
                        System.Loger.error("删除缓存文件失败：" + ex.Message + "," + ex);
                    }

                    retState = true;
                    retMessage = "ok";

                }

                


            }
            catch (Exception ex)
            {
                // Any exception not caught inside, such as a JSON, file or decoding error, ends
                // the job with its message as the reported result.
                retState = false;
                retMessage = ex.Message;
                System.Loger.info(ex);
                System.Loger.error(ex);
            }
            finally
            {

                try
                {
                    // Temp folders created during this run are appended as ",a,b", and the file is
                    // created first if it is missing. The next run's cleanup then deletes frame
                    // folders that could not be deleted while their frames were still cached. The
                    // render folder is listed too; DoMergeVideo_FFMPEG has already tried to delete
                    // it, and the next run skips it if it is gone.
                    if (cache_temp_dir_lst.Any())
                    {
                        string delDirFile = AppDomain.CurrentDomain.BaseDirectory + "del.cache";
                        if (!System.IO.File.Exists(delDirFile)) System.IO.File.WriteAllText(delDirFile, string.Empty);
                        System.IO.File.AppendAllText(delDirFile, "," + string.Join(",", cache_temp_dir_lst));
                    }
                }
                catch (Exception ex)
                {

                }
               


               // Result protocol: two stdout lines. The first is base64 of UTF-8 "true" or
               // "false"; the second is base64 of the lowercased message.
               Console.WriteLine(StringToBase64(retState.ToString().ToLower()));
               Console.WriteLine(StringToBase64(retMessage.ToLower()));
               System.Loger.info("结束处理");

            }
        }

        /// <summary>
        /// Rescales a video with ffmpeg by scaleRatio. Each side is computed as
        /// trunc(side*ratio/2)*2, which keeps it even. For example, width 810 at ratio 1.25 gives
        /// 1012.5/2 = 506.25, truncated to 506, times 2 = 1012. The method returns nothing, and
        /// failures are only logged, so the caller cannot tell whether outputVideo was written.
        /// </summary>
        private static void scale_video(string inputVideo,string outputVideo,double scaleRatio)
        {
            // 构建ffmpeg命令
            string arguments = $"-i \"{inputVideo}\" -vf \"scale=trunc(iw*{scaleRatio}/2)*2:trunc(ih*{scaleRatio}/2)*2\" -c:v libx264 -preset medium -crf 23 -y \"{outputVideo}\"";

            try
            {
                bool r = PhotoApp.ProcessHelper.CallExe_Hide_LogNone(AppDomain.CurrentDomain.BaseDirectory + "..\\img2vd\\ffmpeg.exe",arguments,120*1000);
                if(!r)
                {
                    System.Loger.info($"视频缩放失败：{arguments}");
                    return;
                }

                System.Loger.info("视频缩放完成");
            }
            catch (Exception ex)
            {
                System.Loger.error($"视频缩放失败:{arguments}\r\n{ex.Message},{ex}");
            }
        }

        private static Size get_video_size(string inputVideo)
        {

            try
            {
                // Asks ffprobe for the first video stream's size. The csv writer with separator x
                // and no section prefix prints a single line such as 1920x1080.
                var arguments = $"-v error -select_streams v:0 -show_entries stream=width,height -of csv=s=x:p=0 \"{inputVideo}\"";

                // 创建一个 ProcessStartInfo 对象
                ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    FileName = AppDomain.CurrentDomain.BaseDirectory + "..\\img2vd\\ffprobe.exe",
                    Arguments = arguments,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true
                };

                // 创建并启动新进程
                using (Process process = Process.Start(startInfo))
                {
                    process.WaitForExit(); // 等待进程退出

                    // 检查退出代码
                    if (process.ExitCode == 0)
                    {
                        // 读取输出
                        string output = process.StandardOutput.ReadToEnd().Trim();
                        // 解析输出，例如 "1920x1080"

                        var sizeParts = output.Split('x');
                        // Only exactly two integer parts are accepted. A non-zero exit, any other
                        // output or an exception falls through to 0x0.
                        if (sizeParts.Length == 2 && int.TryParse(sizeParts[0], out int width) && int.TryParse(sizeParts[1], out int height))
                        {
                            return new Size(width, height);
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                System.Loger.error($"获取视频尺寸失败: {ex.Message},{ex}");
            }
           
            return new Size(0, 0);

        }

        /// <summary>
        /// Muxes with ffmpeg: the first video stream of fileVideo is copied without re-encoding,
        /// and the first audio stream of fileAudio is encoded to AAC. Without -shortest, the result
        /// runs to the end of the longer input. Both inputs must exist, and each ffmpeg run is
        /// given 120 s. Any failure is logged and returns false.
        /// </summary>
        public static bool DoMergeVideoAndAudio(string fileVideo, string fileAudio, string outputFile)
        {
            try
            {
                System.Loger.info("开始合并视频和音频");
                System.Loger.info($"视频文件: {fileVideo}");
                System.Loger.info($"音频文件: {fileAudio}");

                // 检查输入文件是否存在
                if (!File.Exists(fileVideo))
                {
                    System.Loger.error($"视频文件不存在: {fileVideo}");
                    return false;
                }

                if (!File.Exists(fileAudio))
                {
                    System.Loger.error($"音频文件不存在: {fileAudio}");
                    return false;
                }

                // 构建ffmpeg命令
                string arguments = $"-i \"{fileVideo}\" -i \"{fileAudio}\" -c:v copy -c:a aac -map 0:v:0 -map 1:a:0 -y \"{outputFile}\"";

                bool r = PhotoApp.ProcessHelper.CallExe_Hide_LogNone(AppDomain.CurrentDomain.BaseDirectory + "..\\img2vd\\ffmpeg.exe", arguments, 120*1000);
                if (!r)
                {
                    System.Loger.info("视频和音频合并失败");
                    return false;
                }

                System.Loger.info($"视频和音频合并成功: {outputFile}");
                return true;
            }
            catch (Exception ex)
            {
                System.Loger.error($"视频和音频合并失败: {ex.Message},{ex}");
                return false;
            }
        }


        /// <summary>
        /// Two-pass GIF conversion: first palettegen builds a palette of at most colorCount
        /// colours, then paletteuse maps frames onto it. Both passes apply the same scale and fps,
        /// so the palette is built from the same frames it is applied to. palette.png is written
        /// beside outputFile and is overwritten by each conversion.
        /// </summary>
        public static bool DoVideoToGif(string fileVideo,int videoWd,int videoHt, string outputFile,int gif_resolution=480, int frameRate = 2, int colorCount = 3)
        {
            try
            {
                System.Loger.info("开始转换视频为GIF");
                System.Loger.info($"视频文件: {fileVideo}");

                // 检查输入文件是否存在
                if (!File.Exists(fileVideo))
                {
                    System.Loger.error($"视频文件不存在: {fileVideo}");
                    return false;
                }

                // A value of -1 leaves that side to ffmpeg's scale filter, which keeps the aspect
                // ratio. A landscape 1920x1080 source with gif_resolution 480 gives scale=480:-1,
                // about 480x270. A portrait source gives -1:480. A square source keeps -1:-1, its
                // own size.
                int gif_wd = -1;
                int gif_ht = -1;
                if (videoWd > videoHt)
                {
                    //横屏
                    gif_wd = gif_resolution;
                }
                if (videoWd < videoHt)
                {
                    gif_ht = gif_resolution;
                }

                // 临时调色板文件
                string palette = Path.Combine(Path.GetDirectoryName(outputFile), "palette.png");

                // 第一步生成调色板，第二步使用调色板生成GIF
                string paletteArgs = $"-loglevel error -i \"{fileVideo}\" -vf \"scale={gif_wd}:{gif_ht},fps={frameRate},palettegen=max_colors={colorCount}\" -y \"{palette}\"";
                string gifArgs = $"-loglevel error -i \"{fileVideo}\" -i \"{palette}\" -filter_complex \"[0:v]scale={gif_wd}:{gif_ht},fps={frameRate}[v];[v][1:v]paletteuse\" -y \"{outputFile}\"";

                // The && runs the GIF pass only when palette generation succeeded.
                bool bSuccess =PhotoApp.ProcessHelper.CallExe_Hide_LogNone(AppDomain.CurrentDomain.BaseDirectory + "..\\img2vd\\ffmpeg.exe", paletteArgs, 120*1000)
                && PhotoApp.ProcessHelper.CallExe_Hide_LogNone(AppDomain.CurrentDomain.BaseDirectory + "..\\img2vd\\ffmpeg.exe", gifArgs, 120*1000);
                if(!bSuccess)
                {
                    System.Loger.info("GIF文件生成失败");
                    return false;
                }

                // 验证输出文件是否存在且有内容
                if (!File.Exists(outputFile) || new FileInfo(outputFile).Length == 0)
                {
                    // A zero-length output counts as failure even when both ffmpeg runs reported
                    // success.
                    System.Loger.error("GIF文件生成失败");
                    return false;
                }

                System.Loger.info($"视频转换为GIF成功: {outputFile}");
                return true;
            }
            catch (Exception ex)
            {
                System.Loger.error($"视频转换为GIF失败: {ex.Message},{ex}");
                return false;
            }
        }

        /// <summary>
        /// Snaps a length to the nearest multiple of 10. Math.Round rounds halves to even, so 1083
        /// gives 1080, 1925 gives 192.5, rounded to 192, giving 1920, and 1935 gives 1940.
        /// </summary>
        private static int VideoLenRound(double len)
        {
            return (int)(Math.Round(len / 10) * 10);
        }
        /// <summary>
        /// Renders the layer stack to param_out_videoinfo.video_filepath in four stages. First,
        /// video layers are fitted into their boxes. Second, the whole canvas may be shrunk so a
        /// reference video draws at its native width. Third, each frame is drawn and saved as a
        /// JPEG in a temp folder. Fourth, ffmpeg encodes the sequence, and the result is scaled
        /// back up if it was shrunk. Returns false on a non-positive size or frame rate, a failed
        /// save or encode, or a missing output. The finally block tries to remove the temp folder.
        /// </summary>
        public static bool DoMergeVideo_FFMPEG(VideoInfo param_out_videoinfo, List<VideoInfoItem> layer_lst)
        {
            var videoLayers = layer_lst;

            string outputPath = param_out_videoinfo.video_filepath;
            double videoDurationMs = param_out_videoinfo.video_sec * 1000;
            int framerate = param_out_videoinfo.video_framerate;

            // Milliseconds per frame, using integer division: 30 fps gives 33 ms and 25 fps gives
            // 40 ms. Frame times below are multiples of this value, while ffmpeg plays the
            // sequence at the nominal rate.
            int frameIntervalMs = 1000 / framerate;
            int globaltime = 0;

            // The canvas size is snapped to a multiple of 10. This also keeps it even, which the
            // yuv420p encode below needs.
            int videoWidth = VideoLenRound(param_out_videoinfo.video_width);
            int videoHeight = VideoLenRound(param_out_videoinfo.video_height);

            // Layer kinds that can be fitted to their own aspect ratio. The array's order is also
            // the order in which a reference layer is searched for below.
            LayerType[] layerTypeVideo = new LayerType[] { LayerType.VideoAI, LayerType.VideoCutout, LayerType.VideoLive, LayerType.Video, LayerType.Gif };

            foreach (var layer in videoLayers)
            {
                // Every layer gets its layer_type here, typed by url_init. The drawing methods
                // later switch on this field, so this loop must run before rendering. Audio and
                // untyped layers match no case there and draw nothing.
                LayerType layerType = GetFileTypeByExtension(layer.url_init);
                layer.layer_type = layerType;

                if (!layerTypeVideo.Contains(layerType))
                    continue;

                //视频resize
                if (!layer.video_resize_to_fit_selfscale)
                {
                    continue;
                }
                // Only video-kind layers flagged video_resize_to_fit_selfscale are probed. Their
                // rounded native size goes into w_videoinit and h_videoinit, and their box is
                // replaced by the largest centred rectangle with the source's aspect ratio. For
                // example, a 1922x1080 source gives w_videoinit 1920.
                var videoSize = get_video_size(layer.url);
                layer.w_videoinit = VideoLenRound(videoSize.Width);
                layer.h_videoinit = VideoLenRound(videoSize.Height);
                var rect = get_max_inner_size(new Rectangle((int)layer.x, (int)layer.y, (int)layer.w, (int)layer.h), videoSize);
                layer.x = rect.X;
                layer.y = rect.Y;
                layer.w = rect.Width;
                layer.h = rect.Height;
            }

            double base_ratio = 1;
            VideoInfoItem vinfo = null;
            // Any walks the types in array order. For each type, FirstOrDefault assigns vinfo as a
            // side effect, and the search stops at the first type that has a layer whose url file
            // exists. So a VideoAI layer wins over a plain Video layer, and a GIF layer is the
            // reference only when no video layer qualifies.
            if (layerTypeVideo.Any(a => (vinfo = layer_lst.FirstOrDefault(b => Program1.GetFileTypeByExtension(b.url_init) ==a&& File.Exists(b.url))) != null))
            {
                int vinfoWidth = VideoLenRound(vinfo.w);
                // Native width over on-screen width. A value between 0 and 1 means the reference
                // video is shown larger than its source, so the canvas and every layer are shrunk
                // by that factor. For example, w_videoinit 640 with w 1280 gives 0.5: the canvas
                // goes from 1920x1080 to 960x540, and the layer's w becomes 640, which equals
                // w_videoinit, so its frames later draw without resizing.
                base_ratio = (double)vinfo.w_videoinit / (double)vinfoWidth;
                if (base_ratio < 1 && base_ratio > 0)
                {
                    videoWidth = (int)Math.Round(videoWidth * base_ratio);
                    videoHeight = (int)Math.Round(videoHeight * base_ratio);
                    foreach (var layer in videoLayers)
                    {
                        layer.x = Math.Round(layer.x * base_ratio);
                        layer.y = Math.Round(layer.y * base_ratio);
                        layer.w = Math.Round(layer.w * base_ratio);
                        layer.h = Math.Round(layer.h * base_ratio);
                    }
                }
            }


            // Scratch canvas used to resize layer images. It spans the farthest right and bottom
            // layer edge, clamped to 500..3000, plus 10 px. For example, layers reaching x 2400
            // and y 300 give 2410x510. Anything beyond the scratch is clipped by the Intersect
            // calls in the drawing methods. An empty layer list makes Max throw.
            int max_width = (int)Math.Max(500, Math.Min(3000, videoLayers.Max(a => a.x + a.w)));
            int max_height = (int)Math.Max(500, Math.Min(3000, videoLayers.Max(a => a.y + a.h)));
            imgCommon = new System.Drawing.Bitmap(max_width+10,max_height+10);
            gCommon =System.Drawing.Graphics.FromImage(imgCommon); ;

            // The size is re-snapped after the base_ratio shrink. For example, 1920*0.333 gives
            // 639, which becomes 640, so width and height stay even.
            videoWidth = (int)(Math.Round(videoWidth / 10.0) * 10);
            videoHeight = (int)(Math.Round(videoHeight / 10.0) * 10);

            // 创建临时目录存储帧
            string tempDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cachedir" + Path.DirectorySeparatorChar + "PEPEVD_VMerge_Video_" + Guid.NewGuid().ToString() + Path.DirectorySeparatorChar);
            // The path ends with a separator, so CheckDir creates the final folder too. The folder
            // is also recorded for del.cache.
            CheckDir(tempDir);
            cache_temp_dir_lst.Add(tempDir);

            try
            {
                System.Loger.info($"开始视频合成(FFmpeg)，输出路径: {outputPath}");
                System.Loger.info($"视频参数: 宽度={videoWidth}, 高度={videoHeight}, 帧率={framerate}, 时长={videoDurationMs}ms");

                // These checks run after the folder has been created; returning here still goes
                // through the finally block, which removes it.
                if (videoWidth <= 0 || videoHeight <= 0)
                {
                    System.Loger.error($"无效的视频尺寸: {videoWidth}x{videoHeight}");
                    return false;
                }
                if (framerate <= 0)
                {
                    System.Loger.error($"无效的帧率: {framerate}");
                    return false;
                }


                Directory.CreateDirectory(tempDir);
                System.Loger.info($"创建临时目录: {tempDir}");

                // 生成图片序列
                //生成一组需要的记数时间 int
                int index_execf = 0;
                List<int> lst_timecolor = new List<int>();
                index_execf = 0;
                // One entry per frame before the end. For example 5 s at 33 ms gives frames
                // 0..151, so the last frame lies at 4983 ms; 2 s at 100 ms gives 20 frames.
                while (globaltime < videoDurationMs)
                {

                    lst_timecolor.Add(index_execf);

                    globaltime += frameIntervalMs;
                    index_execf++;
                }

                index_execf = 0;
                // One canvas is reused for every frame and cleared to black first. Layers are then
                // drawn in list order, so a later layer covers an earlier one.
                var tmpBmap = new Bitmap(videoWidth, videoHeight);
                Graphics gtmp = Graphics.FromImage(tmpBmap);

                foreach (var item in lst_timecolor)
                {
                    gtmp.Clear(Color.Black);

                    int currentTime = item * frameIntervalMs;

                    foreach (var layer in layer_lst)
                    {
                        // A layer whose url file is missing is skipped in every frame, so a bad
                        // path only leaves that layer out.
                        if (!System.IO.File.Exists(layer.url))
                        {
                            continue;
                        }

                        // 计算图层在当前时间点的可见性和透明度
                        double layerStart = layer.start * 1000;
                        double layerEnd = layer.end * 1000;

                        // Visibility includes both ends of the span. For a layer with start 1 and
                        // end 2, the frames at 1000 through 2000 ms draw it, using the frame time
                        // item * frameIntervalMs.
                        bool isVisible = currentTime >= layerStart && currentTime <= layerEnd;
                        if (!isVisible)
                        {
                            continue;
                        }


                        try
                        {
                            // Layers with no rotation and scale 1 are drawn directly at x and y.
                            // Any other rotation or scale goes through the transform path, which
                            // keeps its own resize cache.
                            if (layer.rotate == 0 && layer.scale == 1)
                                GetFrameForLayerLockFixNoLock(layer, currentTime, gtmp);
                            else
                                GetFrameForLayerLockFixNoLock_RotateAndScale(layer, currentTime, gtmp);

                        }
                        catch (Exception ex)
                        {
                            // A layer that fails to draw is logged and left out of this frame
                            // only; the frame is still saved.
                            System.Loger.error(ex);
                        }
                    }


                    string outputBmapFilename = "";
                    try
                    {
                        // D6 names such as frame_000000.jpg match the %06d pattern given to ffmpeg
                        // below. Numbering starts at 0 and has no gaps, since lst_timecolor holds
                        // 0..n-1.
                        outputBmapFilename = Path.Combine(tempDir, $"frame_{item:D6}.jpg");
                        // 使用Bitmap保存图像
                        tmpBmap.Save(outputBmapFilename, ImageFormat.Jpeg);

                    }
                    catch (Exception ex)
                    {
                        System.Loger.info("存储文件异常:目标文件" + outputBmapFilename);
                        System.Loger.info("存储文件异常:" + ex);
                        // One failed save aborts the render, since ffmpeg's numbered-sequence
                        // input stops at the first missing number.
                        return false;
                    }
                }
                System.Loger.info("即将开始合成视频");

                // 使用FFmpeg将图片序列转换为视频
                string inputPattern = Path.Combine(tempDir, "frame_%06d.jpg");

                // The JPEG sequence is encoded with libx264 at the job frame rate into the yuv420p
                // pixel format. That format needs the even dimensions ensured above.
                string arguments = $"-framerate {framerate} -i \"{inputPattern}\" -c:v libx264 -pix_fmt yuv420p -y \"{outputPath}\"";


                bool r = PhotoApp.ProcessHelper.CallExe_Hide_LogNone(AppDomain.CurrentDomain.BaseDirectory + "..\\img2vd\\ffmpeg.exe", arguments, 120*1000);
                if(!r)
                {
                    System.Loger.info("从缓存目录合成视频失败:" + arguments);
                    return false;
                }
                System.Loger.info("从缓存目录合成视频成功");

                // 清理临时文件
                try
                {
                    // The frames are no longer needed once encoded. The finally block repeats this
                    // delete if the folder still exists.
                    Directory.Delete(tempDir, true);
                    System.Loger.info("清理临时文件成功");
                }
                catch (Exception ex)
                {
                    System.Loger.error($"清理临时文件失败: {ex.Message},{ex}");
                }

                // 验证输出文件是否存在
                if (File.Exists(outputPath))
                {
                    FileInfo fileInfo = new FileInfo(outputPath);
                    System.Loger.info($"视频文件生成成功，大小: {fileInfo.Length} 字节");
                    //根据前面算出的比例，是否需要把视频放大/缩小到原始的尺寸输出
                    if (base_ratio < 1 && base_ratio > 0)
                    {
                        // Undoes the base_ratio shrink. For example, a ratio of 0.5 renders at
                        // 960x540 and is scaled by 2 back to 1920x1080. The scaled file is written
                        // as .tmp.mp4 and then moved over the original.
                        string tmpoutputPath =outputPath + ".tmp.mp4";
                        System.Loger.info("准备恢复文件比例："+base_ratio.ToString());
                        scale_video(outputPath, tmpoutputPath, 1 / base_ratio);
                        System.IO.File.Delete(outputPath);
                        System.IO.File.Move(tmpoutputPath, outputPath);
                        System.Loger.info("结束恢复文件比例到文件：" + outputPath);
                    }


                    return true;
                }
                else
                {
                    System.Loger.error("视频文件未生成，文件不存在：" + outputPath);
                    return false;
                }

            }
            catch (Exception ex)
            {
                System.Loger.error($"视频合成失败: {ex.Message},{ex}");
                return false;
            }
            finally
            {
                // 清理临时目录
                try
                {
                    // Runs on every exit from the try block, including early returns and
                    // exceptions. A failed delete is ignored.
                    if (Directory.Exists(tempDir))
                        Directory.Delete(tempDir, true);
                }
                catch { }
            }
        }

        //记录详细的内存使用情况
        private static string LogMemoryUsage(Process proc)
        {
            // Builds one line of semicolon-prefixed fields: the current time, the working set in
            // whole MB (integer division), and the "Working Set - Private" counter, found by
            // process name.
            var info = new StringBuilder();

            info.Append($";时间: {DateTime.Now}");
            info.Append($";工作集: {proc.WorkingSet64 / 1024 / 1024} MB");
            info.Append($";私有内存: {new PerformanceCounter("Process", "Working Set - Private", proc.ProcessName).NextValue() / 1024 / 1024} MB");

            return info.ToString();
        }

        /// <summary>
        /// Fits content inside container, keeping its aspect ratio and centring it on the shorter
        /// axis. For container (100,0,800,800) and content 1920x1080, the content ratio 1.78 is
        /// greater than 1, giving width 800, height 450 after truncation, and y = 0 + (800-450)/2 =
        /// 175. Content of 1080x1920 instead gives 450x800 at x 275.
        /// </summary>
        private static Rectangle get_max_inner_size(Rectangle container,Size content)
        {
            // 计算内容和容器的宽高比
            double contentAspectRatio = (double)content.Width / content.Height;
            double containerAspectRatio = (double)container.Width / container.Height;

            int newWidth, newHeight, newX, newY;

            if (contentAspectRatio > containerAspectRatio)
            {
                // 内容较宽，以容器宽度计算高度
                newWidth = container.Width;
                newHeight = (int)(newWidth / contentAspectRatio);
                newX = container.X;
                newY = container.Y + (container.Height - newHeight) / 2;
            }
            else
            {
                // 内容较高，以容器高度计算宽度
                newHeight = container.Height;
                newWidth = (int)(newHeight * contentAspectRatio);
                newX = container.X + (container.Width - newWidth) / 2;
                newY = container.Y;
            }

            // 返回包含最大可能尺寸的Rectangle
            return new Rectangle(newX, newY, newWidth, newHeight);
        }

       

        /// <summary>
        /// Loads the layer's image for this time as a new Image, which the caller must dispose.
        /// Video frames are looked up relative to the layer's start: a layer starting at 2 s, at
        /// frame time 3500 ms, asks for 1500 ms into the clip. A missing frame file or an unknown
        /// type gives null.
        /// </summary>
        private static System.Drawing.Image GetFrameForLayer(LayerType layerType, VideoInfoItem layer, int currentTime)
        {
            switch (layerType)
            {
                case LayerType.Image:
                case LayerType.PhotoInit:
                case LayerType.PhotoAI:
                case LayerType.PhotoResult:
                    return System.Drawing.Image.FromFile(layer.url);
                case LayerType.Gif:
                    string gf = get_frame_by_uicode_gif(layer.url, currentTime);
                    return System.IO.File.Exists(gf) ? System.Drawing.Image.FromFile(gf) : null;
                case LayerType.Video:
                case LayerType.VideoLive:
                case LayerType.VideoAI:
                case LayerType.VideoCutout:

                    string videofile = get_frame_by_uicode_video_io(layer.url, (int)Math.Round(currentTime - layer.start * 1000));
                    return System.IO.File.Exists(videofile) ? System.Drawing.Image.FromFile(videofile) : null;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Same lookup as GetFrameForLayer, but the lock serialises frame resolution and the byte
        /// cache. Each resolved frame file is read from disk once and its bytes are kept in
        /// cache_path_bytes. The Image is built outside the lock from a MemoryStream, which stays
        /// undisposed, as GDI+ needs for images loaded from a stream. A type with no case leaves
        /// file empty and returns null.
        /// </summary>
        private static System.Drawing.Image GetFrameForLayerLock(LayerType layerType, VideoInfoItem layer, int currentTime)
        {

            byte[] byteformat = null;
            lock (GetFrameForLayerLockLocker)
            {

                string file = "";
                switch (layerType)
                {
                    case LayerType.Image:
                    case LayerType.PhotoInit:
                    case LayerType.PhotoAI:
                    case LayerType.PhotoResult:
                        file = layer.url;
                        break;
                    case LayerType.Gif:

                        string gf = get_frame_by_uicode_gif(layer.url, currentTime);
                        file = gf;
                        break;
                    case LayerType.Video:
                    case LayerType.VideoLive:
                    case LayerType.VideoAI:
                    case LayerType.VideoCutout:

                        string videofile = get_frame_by_uicode_video_io(layer.url, (int)Math.Round(currentTime - layer.start * 1000));
                        file = videofile;
                        break;



                }

                if (String.IsNullOrWhiteSpace(file)) return null;





                if (cache_path_bytes.ContainsKey(file))
                {

                    byteformat = cache_path_bytes[file];
                }
                else
                {
                    cache_path_bytes[file] = System.IO.File.ReadAllBytes(file);
                    byteformat = cache_path_bytes[file];
                }
            }
            if (byteformat == null) return null;

            return System.Drawing.Image.FromStream(new System.IO.MemoryStream(byteformat));
        }
        /// <summary>
        /// 会更新 graphics
        /// </summary>
        private static void GetFrameForLayerLockFixNoLock(VideoInfoItem layer, int currentTime, Graphics gtmp)
        {
            // Draws the layer's current frame onto gtmp without any transform. A frame not already
            // at the layer's size is drawn into imgCommon at x and y, clipped to the scratch
            // bounds, and the region is cloned as 32-bit ARGB. The result is cached under the
            // frame's file path, so later frames draw it without loading or resizing again. The
            // key is the path alone, so the first layer to load a file fixes the size drawn for
            // every layer that uses that file. imgCommon and gCommon must already exist.
            LayerType layerType = layer.layer_type;


            string file = "";
            switch (layerType)
            {
                case LayerType.Image:
                case LayerType.PhotoInit:
                case LayerType.PhotoAI:
                case LayerType.PhotoResult:
                    file = layer.url;
                    if (String.IsNullOrWhiteSpace(file)) return;
                    if (cache_path_map.ContainsKey(file))
                    {
                        gtmp.DrawImageUnscaled(cache_path_map[file], (int)layer.x, (int)layer.y);
                        return;
                    }

                    // 否则动态加载图像
                    System.Drawing.Image img =null;
                    img = System.Drawing.Image.FromFile(file);
                    // A frame already at w x h is cached as loaded. Image.FromFile keeps that file
                    // open while the image lives.
                    if (img.Width == layer.w && img.Height == layer.h)
                    {
                        cache_path_map[file] = img;
                    }
                    else
                    {
                        // The scratch is shared by every resize, so it is cleared to transparent
                        // first; otherwise earlier pixels would show through around this image.
                        gCommon.Clear(Color.Transparent);
                        Rectangle destRect = new Rectangle((int)layer.x, (int)layer.y, (int)layer.w, (int)layer.h);
                        gCommon.DrawImage(img, destRect, new Rectangle(0, 0, img.Width, img.Height), GraphicsUnit.Pixel);
                        // Bitmap.Clone throws when the rectangle falls outside the bitmap, so the
                        // target is clipped to imgCommon first.
                        destRect.Intersect(new Rectangle(0, 0, imgCommon.Width, imgCommon.Height));
                        System.Drawing.Bitmap bmpnew = imgCommon.Clone(destRect, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                        cache_path_map[file] = bmpnew;
                        img= bmpnew;
                    }

                    gtmp.DrawImageUnscaled(cache_path_map[file], (int)layer.x, (int)layer.y);
                    return;
                case LayerType.Gif:

                    // Each decoded GIF frame file is its own cache key, so each frame is resized
                    // only once, however often the animation loops.
                    file = get_frame_by_uicode_gif(layer.url, currentTime);
                    if (String.IsNullOrWhiteSpace(file)) return;
                    if (cache_path_map.ContainsKey(file))
                    {
                        gtmp.DrawImageUnscaled(cache_path_map[file], (int)layer.x, (int)layer.y);
                        return;
                    }
                    // 否则动态加载图像
                    System.Drawing.Image imgGif = null;
                    imgGif = System.Drawing.Image.FromFile(file);
                    if (imgGif.Width == layer.w && imgGif.Height == layer.h)
                        cache_path_map[file] = imgGif;
                    else
                    {
                        gCommon.Clear(Color.Transparent);
                        Rectangle destRect = new Rectangle((int)layer.x, (int)layer.y, (int)layer.w, (int)layer.h);
                        gCommon.DrawImage(imgGif, destRect, new Rectangle(0, 0, imgGif.Width, imgGif.Height), GraphicsUnit.Pixel);
                        destRect.Intersect(new Rectangle(0, 0, imgCommon.Width, imgCommon.Height));
                        System.Drawing.Bitmap bmpnew = imgCommon.Clone(destRect, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                        cache_path_map[file] = bmpnew;
                        imgGif = bmpnew;
                    }
                    gtmp.DrawImageUnscaled(cache_path_map[file], (int)layer.x, (int)layer.y);
                    return;

                case LayerType.Video:
                case LayerType.VideoLive:
                case LayerType.VideoAI:
                case LayerType.VideoCutout:
                    // The video's frame is chosen by time since the layer's start, not by global
                    // time.
                    file = get_frame_by_uicode_video_io(layer.url, (int)Math.Round(currentTime - layer.start * 1000));
                    break;
            }
            if (String.IsNullOrWhiteSpace(file)) return;
            if (cache_path_map.ContainsKey(file))
            {
                // A cache hit draws at x and y clamped to zero or more.
                gtmp.DrawImageUnscaled(cache_path_map[file], (int)Math.Max(0, layer.x), (int)Math.Max(0, layer.y));
                return;
            }

            // 否则动态加载图像
            System.Drawing.Image imgVideo = System.Drawing.Image.FromFile(file);
            // Only the width is compared, against the rounded native width from the fit step.
            // After a base_ratio shrink, the reference layer matches, so its frames are cached as
            // loaded.
            bool bvideosizeSame=layer.w_videoinit == layer.w;
            if (bvideosizeSame)
            {
                cache_path_map[file] = imgVideo;
                gtmp.DrawImageUnscaled(cache_path_map[file], (int)layer.x, (int)layer.y);
            }
            else
            {
                gCommon.Clear(Color.Transparent);
                Rectangle destRect = new Rectangle((int)layer.x, (int)layer.y, (int)layer.w, (int)layer.h);
                gCommon.DrawImage(imgVideo, destRect, new Rectangle(0, 0, imgVideo.Width, imgVideo.Height), GraphicsUnit.Pixel);
                destRect.Intersect(new Rectangle(0, 0, imgCommon.Width, imgCommon.Height));
                System.Drawing.Bitmap bmpnew = imgCommon.Clone(destRect, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                cache_path_map[file] = bmpnew;
                imgVideo = bmpnew;
                // A resized video frame is drawn into the clipped destination rectangle with an
                // explicit size, not with DrawImageUnscaled.
                gtmp.DrawImage(cache_path_map[file], destRect, new Rectangle(0, 0, cache_path_map[file].Width, cache_path_map[file].Height), GraphicsUnit.Pixel);
            }
         


        }

        /// <summary>
        /// Draws the layer rotated by layer.rotate degrees and scaled by layer.scale about its
        /// centre. The w x h image, unrotated, is cached under the frame path plus "_norotate", a
        /// key the untransformed path never uses. A video frame is reused as loaded only when its
        /// size already matches and w_videoinit equals w. Any other image not already w x h, and
        /// any other video frame, is resized, and the loaded original is disposed.
        /// </summary>
        private static void GetFrameForLayerLockFixNoLock_RotateAndScale(VideoInfoItem layer, int currentTime, Graphics gtmp)
        {
            LayerType layerType = layer.layer_type;
            string file = "";
            switch (layerType)
            {
                case LayerType.Image:
                case LayerType.PhotoInit:
                case LayerType.PhotoAI:
                case LayerType.PhotoResult:
                    file = layer.url;
                    break;

                case LayerType.Gif:
                    file = get_frame_by_uicode_gif(layer.url, currentTime);
                    break;

                case LayerType.Video:
                case LayerType.VideoLive:
                case LayerType.VideoAI:
                case LayerType.VideoCutout:
                    file = get_frame_by_uicode_video_io(layer.url, (int)Math.Round(currentTime - layer.start * 1000));
                    break;
            }

            if (String.IsNullOrWhiteSpace(file)) return;

            System.Drawing.Image img = null;
            // The suffix keeps these entries apart from the untransformed path's entries for the
            // same file. Those entries hold the same w x h bitmaps but are looked up separately.
            string cacheKey = file + "_norotate";

            // 检查缓存
            if (cache_path_map.ContainsKey(cacheKey))
            {
                img = cache_path_map[cacheKey];
            }
            else
            {
                // 加载原始图像
                System.Drawing.Image originalImg = System.Drawing.Image.FromFile(file);

                // 检查是否需要调整大小
                bool needResize = originalImg.Width != layer.w || originalImg.Height != layer.h;

                // 对于视频类型，还需要检查初始尺寸是否匹配
                bool isVideo = layerType == LayerType.Video || layerType == LayerType.VideoLive ||
                                  layerType == LayerType.VideoAI || layerType == LayerType.VideoCutout;

                if (!needResize && !isVideo)
                {
                    // 不需要调整大小，直接使用原始图像
                    img = originalImg;
                    cache_path_map[cacheKey] = originalImg;
                }
                else if (!needResize && layer.w_videoinit == layer.w)
                {
                    // 视频初始尺寸与目标尺寸一致，直接使用原始图像
                    img = originalImg;
                    cache_path_map[cacheKey] = img;
                }
                else
                {
                    // 需要调整大小
                    gCommon.Clear(Color.Transparent);
                    // The resize is drawn at the scratch origin, not at x and y, because placement
                    // is done by the transform below. Intersect still clips sizes larger than
                    // imgCommon.
                    Rectangle destRect = new Rectangle(0, 0, (int)layer.w, (int)layer.h);

                    gCommon.DrawImage(originalImg, destRect,
                        new Rectangle(0, 0, originalImg.Width, originalImg.Height),
                        GraphicsUnit.Pixel);

                    destRect.Intersect(new Rectangle(0, 0, imgCommon.Width, imgCommon.Height));
                    img = imgCommon.Clone(destRect, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                    cache_path_map[cacheKey] = img;

                    // Only the resize branch disposes the loaded original, since the clone no
                    // longer depends on it. In the other branches the original itself is cached
                    // and must stay alive.
                    originalImg.Dispose();
                }
            }

            // 应用变换：缩放和旋转
            if (img != null)
            {
                // The transform is translate to the layer centre, then rotate, then scale, and the
                // image is drawn offset by half its size. For x 100, y 50, w 200, h 100, the
                // centre is (200,100) and the image starts at (-100,-50) in the rotated system.
                // Restore resets the transform so the next layer draws untransformed.
                var state = gtmp.Save();

                try
                {
                    // 计算图层中心点（相对于输出坐标系）
                    float centerX = (float)(layer.x + layer.w / 2.0);
                    float centerY = (float)(layer.y + layer.h / 2.0);

                    // 移动坐标系原点到图层中心
                    gtmp.TranslateTransform(centerX, centerY);

                    // 绕中心旋转
                    gtmp.RotateTransform((float)layer.rotate);

                    // 绕中心缩放
                    gtmp.ScaleTransform((float)layer.scale, (float)layer.scale);

                    // 绘制图像（以中心为基准点）
                    gtmp.DrawImageUnscaled(img, -(int)(layer.w / 2.0), -(int)(layer.h / 2.0));
                }
                finally
                {
                    // 恢复图形状态
                    gtmp.Restore(state);
                }
            }
        }

        /// <summary>
        /// 严重报错，废弃代码 弃用
        /// </summary>
        private static string GetFrameForLayerFile(LayerType layerType, VideoInfoItem layer, int currentTime)
        {
            // Returns only the frame file path for the layer at this time: the url for image
            // types, an extracted frame for GIF and video types, and null otherwise. Video lookups
            // are relative to the layer's start.
            switch (layerType)
            {
                case LayerType.Image:
                case LayerType.PhotoInit:
                case LayerType.PhotoAI:
                case LayerType.PhotoResult:
                    return layer.url;
                case LayerType.Gif:
                    string gf = get_frame_by_uicode_gif(layer.url, currentTime);
                    return gf;
                case LayerType.Video:
                case LayerType.VideoLive:
                case LayerType.VideoAI:
                case LayerType.VideoCutout:

                    string videofile = get_frame_by_uicode_video_io(layer.url, (int)Math.Round(currentTime - layer.start * 1000));
                    return videofile;
                default:
                    return null;
            }
        }


        /// <summary>
        /// 严重报错，废弃代码 弃用
        /// </summary>
        private static OpenCvSharp.Mat GetFrameForLayerCv(LayerType layerType, VideoInfoItem layer, int currentTime)
        {
            // Reads the frame with OpenCV. ImreadModes.Unchanged keeps any alpha channel. Returns
            // null when the file is missing. The caller owns the returned Mat.
            switch (layerType)
            {
                case LayerType.Image:
                case LayerType.PhotoInit:
                case LayerType.PhotoAI:
                case LayerType.PhotoResult:
                    return System.IO.File.Exists(layer.url) ? OpenCvSharp.Cv2.ImRead(layer.url, ImreadModes.Unchanged) : null;
                case LayerType.Gif:
                    string gf = get_frame_by_uicode_gif(layer.url, currentTime);
                    return System.IO.File.Exists(gf) ? OpenCvSharp.Cv2.ImRead(gf, ImreadModes.Unchanged) : null;
                case LayerType.Video:
                case LayerType.VideoLive:
                case LayerType.VideoAI:
                case LayerType.VideoCutout:
                    string videofile = get_frame_by_uicode_video_io(layer.url, (int)Math.Round(currentTime - layer.start * 1000));
                    return System.IO.File.Exists(videofile) ? OpenCvSharp.Cv2.ImRead(videofile, ImreadModes.Unchanged) : null;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Runs ffprobe for the container duration, printed as bare seconds. The duration is
        /// truncated to milliseconds, so "2.040000" gives 2040. A non-zero exit or text that
        /// double.TryParse, under the current culture, cannot read gives 0.
        /// </summary>
        private static int get_video_dur_millsec(string filePath)
        {
            // 构造ffmpeg命令
            ProcessStartInfo start = new ProcessStartInfo();
            start.FileName = AppDomain.CurrentDomain.BaseDirectory + "..\\img2vd\\ffmpeg.exe";
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            start.CreateNoWindow = true;

            // 使用ffprobe获取视频时长
            string arguments = " -v error -show_entries format=duration -of default=noprint_wrappers=1:nokey=1 \"" + filePath + "\"";

            start.Arguments = arguments;
            start.FileName = AppDomain.CurrentDomain.BaseDirectory + "..\\img2vd\\ffprobe.exe";

            int durMillsec = 0;

            // 执行命令并获取输出
            using (Process process = Process.Start(start))
            {
                process.WaitForExit();
                if (process.ExitCode == 0)
                {
                    string durationStr = process.StandardOutput.ReadToEnd();
                    double duration;
                    if (double.TryParse(durationStr, out duration))
                    {
                        // 返回毫秒
                        durMillsec = (int)(duration * 1000);
                    }
                }
            }

            return durMillsec;
        }


        /// <summary>
        /// Returns the path of the GIF frame shown at pos_millsec. On the first call for a path,
        /// ffmpeg decodes every frame into a new temp folder and the sorted paths and ffprobe
        /// duration are cached in _frameCache. Later calls only index into that list. A failed
        /// decode returns null without caching, so the next call decodes again into another new
        /// folder.
        /// </summary>
        private static string get_frame_by_uicode_gif(string filePath, int pos_millsec)
        {
            try
            {

                // 检查缓存
                if (!_frameCache.TryGetValue(filePath, out var cache))
                {
                    // 创建缓存项
                    cache = new FrameCache
                    {
                        FilePath = filePath,
                        Frames = new List<string>(),
                        LastAccessTime = DateTime.Now
                    };



                    // The folder is registered for del.cache and kept for the rest of the run,
                    // because the cached frame paths point into it.
                    string tempDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cachedir" + Path.DirectorySeparatorChar + "PEPEVD_VMerge_Video_" + Guid.NewGuid().ToString() + Path.DirectorySeparatorChar);
                    CheckDir(tempDir);
                    cache_temp_dir_lst.Add(tempDir);


                    try
                    {
                        // 构造ffmpeg命令
                        string framePattern = Path.Combine(tempDir, "frame_%05d.png");
                        // Frames are written as RGBA PNGs, keeping transparency, as
                        // frame_00001.png upward. The zero padding makes the name sort below match
                        // frame order up to 99999 frames.
                        string arguments = $" -i \"{filePath}\" -vf \"format=rgba\" -f image2 -pix_fmt rgba \"{framePattern}\"";
                         bool bS= PhotoApp.ProcessHelper.CallExe_Hide_LogNone(AppDomain.CurrentDomain.BaseDirectory + "..\\img2vd\\ffmpeg.exe",arguments,120*1000);
                        if (!bS)
                        {
                            System.Loger.error($"GIF解码失败: {filePath}");
                            return null;
                        }
                        var frames = Directory.GetFiles(tempDir, "*.png")
                           .OrderBy(f => f)
                           .ToList();

                        foreach (var frame in frames)
                        {
                            cache.Frames.Add(frame);
                        }
                        cache.DurationMillsec = get_video_dur_millsec(filePath);

                        // 缓存结果
                        _frameCache[filePath] = cache;
                    }
                    finally
                    {
                        // 不要在这里删除临时目录，因为后续处理需要这些帧
                        // 临时目录将在应用程序退出或程序完成时清理
                    }
                }

                // 更新最后访问时间
                cache.LastAccessTime = DateTime.Now;

                // 计算帧索引
                if (cache.Frames.Count == 0)
                    return null;

                // A zero duration, for example when ffprobe fails, or a single frame means the
                // first frame is used at every time.
                if(cache.DurationMillsec==0|| cache.Frames.Count==1)
                {
                    return cache.Frames.FirstOrDefault();
                }

                // The time wraps at the duration, so the animation loops, and is then scaled to a
                // frame index, rounded half to even. With 1000 ms and 10 frames: 2350 ms gives
                // 350/1000*10 = 3.5, rounded to 4; 1250 ms gives 2.5, rounded to 2; 980 ms gives
                // 9.8, rounded to 10, clamped to 9.
                int frameIndex = (int)Math.Round((double)(pos_millsec % cache.DurationMillsec) / cache.DurationMillsec * cache.Frames.Count);
                frameIndex = Math.Min(frameIndex, cache.Frames.Count - 1);

                return cache.Frames[frameIndex];
            }
            catch (Exception ex)
            {
                System.Loger.error($"获取GIF帧失败: {ex.Message},{ex}");
                return null;
            }
        }
        /// <summary>
        /// Decodes a whole video into in-memory Bitmaps with OpenCV on the first call for a path
        /// and caches them in _frameCache. The duration is the frame count divided by fps. The same
        /// wrap-and-scale mapping as the GIF lookup picks the frame, and the returned Bitmap is the
        /// cached instance. A file OpenCV cannot open returns null and is not cached.
        /// </summary>
        private static Bitmap get_frame_by_uicode_video(string filePath, int pos_millsec)
        {
            try
            {                // 检查缓存
                if (!_frameCache.TryGetValue(filePath, out var cache))
                {
                    // 创建缓存项
                    cache = new FrameCache
                    {
                        FilePath = filePath,
                        Frames = new List<string>(),
                        LastAccessTime = DateTime.Now,
                        BitmapFrames = new List<Bitmap>()
                    };

                    // 使用OpenCV解码视频
                    using (var capture = new VideoCapture(filePath))
                    {
                        if (!capture.IsOpened())
                        {
                            System.Loger.error($"无法打开视频文件: {filePath}");
                            return null;
                        }

                        // 获取视频总帧数
                        int totalFrames = (int)capture.Get(VideoCaptureProperties.FrameCount);
                        double fps = capture.Get(VideoCaptureProperties.Fps);
                        // For example, 90 frames at 30 fps give 3000 ms.
                        cache.DurationMillsec = (int)((totalFrames / fps) * 1000);

                        // 解码所有帧
                        Mat frame = new Mat();
                        while (capture.Read(frame))
                        {
                            if (!frame.Empty())
                            {
                                // 将OpenCV Mat转换为Bitmap
                                var bitmap = BitmapConverter.ToBitmap(frame);
                                cache.BitmapFrames.Add(bitmap);
                            }
                        }
                    }

                    // 缓存结果
                    _frameCache[filePath] = cache;
                }

                // 更新最后访问时间
                cache.LastAccessTime = DateTime.Now;

                // 计算帧索引
                if (cache.BitmapFrames.Count == 0)
                    return null;

                int frameIndex = (int)Math.Round((double)(pos_millsec % cache.DurationMillsec) / cache.DurationMillsec * cache.BitmapFrames.Count);
                frameIndex = Math.Min(frameIndex, cache.BitmapFrames.Count - 1);

                return cache.BitmapFrames[frameIndex];
            }
            catch (Exception ex)
            {
                System.Loger.error($"获取视频帧失败: {ex.Message},{ex}");
                return null;
            }
        }

        /// <summary>
        /// Returns the path of the video frame at pos_millsec, which the drawing methods pass as
        /// time since the layer's start. On the first call for a path, ffmpeg extracts every frame
        /// into a new registered temp folder, and the sorted paths and ffprobe duration are cached.
        /// Later calls only index into that list. A failed extraction returns null and is not
        /// cached.
        /// </summary>
        private static string get_frame_by_uicode_video_io(string filePath, int pos_millsec)
        {
            try
            {
                // 检查缓存
                if (!_frameCache.TryGetValue(filePath, out var cache))
                {
                    // 创建缓存项
                    cache = new FrameCache
                    {
                        FilePath = filePath,
                        Frames = new List<string>(),
                        LastAccessTime = DateTime.Now
                    };



                    string tempDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cachedir" + Path.DirectorySeparatorChar + "PEPEVD_VMerge_Video_" + Guid.NewGuid().ToString() + Path.DirectorySeparatorChar);
                    CheckDir(tempDir);
                    cache_temp_dir_lst.Add(tempDir);

                    string outputType = "jpg";
                    // .mov sources are written as RGBA PNGs so that any alpha channel survives;
                    // every other video is written as JPEG.
                    if (filePath.ToString().ToLower().EndsWith(".mov")) outputType = "png";


                    try
                    {
                        // 构造ffmpeg命令
                        string framePattern = ""; string arguments = "";
                        if (outputType == "png")
                        {
                            framePattern = Path.Combine(tempDir, "frame_%05d.png");
                            // 对于MOV格式的视频（可能包含alpha通道），使用PNG格式以保留alpha通道信息
                            arguments = $"  -i \"{filePath}\" -vf \"format=rgba\" -f image2 -pix_fmt rgba \"{framePattern}\"";

                        }
                        else
                        {
                            framePattern = Path.Combine(tempDir, "frame_%05d.jpg");
                            // -qscale:v 1 asks the JPEG encoder for its highest quality, which
                            // limits loss before frames are composited and encoded again.
                            arguments = $"  -i \"{filePath}\"  -f image2  -qscale:v 1  \"{framePattern}\"" ;
                        }


                        bool bS =PhotoApp.ProcessHelper.CallExe_Hide_LogNone(AppDomain.CurrentDomain.BaseDirectory + "..\\img2vd\\ffmpeg.exe", arguments, 120*1000);
                        if (!bS)
                        {
                            System.Loger.error($"视频解码失败: {filePath}");
                            return null;
                        }


                        // Only files with the chosen extension are listed; zero-padded %05d names
                        // make the name order match frame order.
                        var frames = Directory.GetFiles(tempDir, "*." + outputType)
                                .OrderBy(f => f)
                                .ToList();

                        foreach (var frame in frames)
                        {
                            cache.Frames.Add(frame);
                        }
                        cache.DurationMillsec = get_video_dur_millsec(filePath);

                        // 缓存结果
                        _frameCache[filePath] = cache;
                    }
                    finally
                    {
                        // 不要在这里删除临时目录，因为后续处理需要这些帧
                        // 临时目录将在应用程序退出或程序完成时清理
                    }
                }

                // 更新最后访问时间
                cache.LastAccessTime = DateTime.Now;

                // 计算帧索引
                if (cache.Frames.Count == 0)
                    return null;

                // The time wraps at the clip duration, so a clip shorter than its layer's span
                // loops. A 3000 ms clip with 90 frames at 4500 ms gives 1500/3000*90 = 45.
                int frameIndex = (int)Math.Round((double)(pos_millsec % cache.DurationMillsec) / cache.DurationMillsec * cache.Frames.Count);
                frameIndex = Math.Min(frameIndex, cache.Frames.Count - 1);

                return cache.Frames[frameIndex];
            }
            catch (Exception ex)
            {
                System.Loger.error($"获取视频帧失败: {ex.Message},{ex}");
                return null;
            }
        }

        /// <summary>
        /// A value that parses whole as an integer is matched against the numeric code ranges
        /// before any extension test: "203" gives VideoLive and "15" gives PhotoInit. Other
        /// strings, and numbers outside those ranges, fall through to the case-insensitive
        /// extension lists. A bare number such as "7" has an empty extension and ends as None.
        /// </summary>
        public static  LayerType GetFileTypeByExtension(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
                return LayerType.None;

            // A non-numeric path gives 0, which is in none of the ranges below.
            int iFile = filePath.ValInt();

            if (filePath == "2" || (iFile >= 201 && iFile <= 204))
                return LayerType.VideoLive;

            if (iFile == 231)
                return LayerType.VideoLive;

            if (filePath == "1" || (iFile >= 101 && iFile <= 104))
                return LayerType.VideoAI;

            if (iFile >= 251 && iFile <= 254)
                return LayerType.VideoCutout;

            //预处理 12 13 14 15
            if (iFile >= 12 && iFile <= 15)
                return LayerType.PhotoInit;
            //AI处理 16 17 18 19
            if (iFile >= 16 && iFile <= 19)
                return LayerType.PhotoAI;
            //精品处理 11
            if (iFile==11)
                return LayerType.PhotoResult;

            string extension = Path.GetExtension(filePath).ToLower();

            // 图片类型
            string[] imageExtensions = { ".jpg", ".jpeg", ".png", ".bmp", ".tiff", ".webp" };
            if (imageExtensions.Contains(extension))
                return LayerType.Image;

            // GIF类型
            if (extension == ".gif")
                return LayerType.Gif;

            // 视频类型
            string[] videoExtensions = { ".mp4", ".mov", ".avi", ".wmv", ".flv", ".mkv", ".webm" };
            if (videoExtensions.Contains(extension))
                return LayerType.Video;

            // 音频类型
            string[] audioExtensions = { ".mp3", ".wav", ".aac", ".ogg", ".wma", ".flac" };
            if (audioExtensions.Contains(extension))
                return LayerType.Audio;

            return LayerType.None;
        }

        /// <summary>
        /// Creates each ancestor directory of a backslash- (or platform-) separated path. The last segment is
        /// skipped, so the path must end with a backslash for its final directory to be created.
        /// Relative or rooted forms are not handled specially.
        /// </summary>
        public static bool CheckDir(this string str)
        {
            if (string.IsNullOrWhiteSpace(str)) return true;
            // Splits on both backslash and the platform separator and rejoins with the platform
            // separator. Index 0 is never created on its own. For "C:\a\b\" the parts are C:, a, b
            // and an empty string, so "C:\a" and then "C:\a\b" are created. The method returns
            // true in every case.
            string[] strs = str.Trim().Split('\\', Path.DirectorySeparatorChar);
            if (strs.Length < 2) return true;
            for (int i = 1; i < strs.Length - 1; i++)
            {
                var d = String.Join(Path.DirectorySeparatorChar.ToString(), strs.Take(i + 1));
                if (!Directory.Exists(d)) Directory.CreateDirectory(d);
            }
            return true;
        }

        public static string StringToBase64(string input)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(input);
            return Convert.ToBase64String(bytes);
        }

        /// <summary>
        /// Inverse of StringToBase64: invalid base64 makes Convert throw, and the bytes are decoded
        /// as UTF-8.
        /// </summary>
        public static string Base64ToString(string input)
        {
            byte[] bytes = Convert.FromBase64String(input);
            return Encoding.UTF8.GetString(bytes);
        }

        /// <summary>
        /// Extension on any object. Null gives 0, and text that int.TryParse cannot read also gives
        /// 0: "12.5" gives 0 and " 12 " gives 12.
        /// </summary>
        public static int ValInt(this object obj)
        {
            if (obj == null) return 0;
            int val = 0;
            int.TryParse(obj.ToString(), out val);
            return val;
        }

        /// <summary>
        /// Keyed by source file path and shared by the GIF and video frame lookups. Entries are
        /// added on a successful first decode and kept for the rest of the run.
        /// </summary>
        private static System.Collections.Generic.Dictionary<string, FrameCache> _frameCache = new System.Collections.Generic.Dictionary<string, FrameCache>();


        /// <summary>
        /// Guards GetFrameForLayerLock's path resolution and cache_path_bytes.
        /// </summary>
        private static object GetFrameForLayerLockLocker = new object();
        /// <summary>
        /// Raw file bytes keyed by resolved frame path, filled on first read by
        /// GetFrameForLayerLock and kept for the run.
        /// </summary>
        private static System.Collections.Generic.Dictionary<string, byte[]> cache_path_bytes =
     new System.Collections.Generic.Dictionary<string, byte[]>();

        /// <summary>
        /// Drawable images keyed by frame path, or by path plus "_norotate" for the transform path.
        /// The images are held for the whole run, so each frame file is loaded and resized once.
        /// </summary>
        private static System.Collections.Generic.Dictionary< string, System.Drawing.Image> cache_path_map =
    new System.Collections.Generic.Dictionary<string, System.Drawing.Image>();

        private static System.Collections.Generic.Dictionary<string, System.IO.MemoryStream> cache_path_memory =
    new System.Collections.Generic.Dictionary<string, System.IO.MemoryStream>();

        /// <summary>
        /// Scratch bitmap and its Graphics. They are created in DoMergeVideo_FFMPEG before any
        /// frame is drawn, and stay null until then.
        /// </summary>
        private static System.Drawing.Bitmap imgCommon = null;
        private static System.Drawing.Graphics gCommon = null;

        /// <summary>
        /// Temp folders created during the run. Main1's finally block appends them to del.cache so
        /// the next run deletes them.
        /// </summary>
        private static System.Collections.Generic.List<string> cache_temp_dir_lst = new List<string>();
    }
}
