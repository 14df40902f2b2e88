/*
 * Turns a Base64-encoded path to a JSON job into a finished video or GIF. The job is a VideoInfo
 * holding the canvas settings and a list of layers. Unmuted layers that carry sound are mixed by
 * AudioMerger into a cache mp3. The visual layers go to DoMergeVideo_FFMPEG_HighPerformance. It
 * copies the layers, resolves their types, fits video boxes to the source aspect and may shrink
 * the whole job. It then builds one ffmpeg run from BuildFilterComplex and BuildFFmpegCommand,
 * which must number their inputs the same way. Main1 then converts, copies or muxes the cache mp4
 * into the final path and reports two Base64 lines on standard output.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using PhotoApp.Enums;

namespace Tool.VMerge
{
    /// <summary>
    /// Stateless apart from taskno; every method is static and shares only the two executable paths
    /// below.
    /// </summary>
    public static class Program2
    {
        // FFmpeg路径常量
        private static readonly string FFmpegPath = AppDomain.CurrentDomain.BaseDirectory + @"..\img2vd\ffmpeg.exe";//设置路径
        /// <summary>
        /// ffprobe is used only by GetVideoSize to read a file's first video stream size; ffmpeg
        /// does all rendering, muxing, GIF and rescale work.
        /// </summary>
        private static readonly string FFprobePath = AppDomain.CurrentDomain.BaseDirectory + @"..\img2vd\ffprobe.exe";//设置路径
        /// <summary>
        /// Incremented once per Main1 run after the visual merge returns, whether it succeeded or
        /// not.
        /// </summary>
        private static int taskno = 0;
        /// <summary>
        /// args[0] must be the Base64 of a UTF-8 path to the JSON job file. Every exit, including
        /// the early returns, passes through the finally block, which prints the result pair.
        /// </summary>
        internal static void Main1(string[] args)
        {
            // These start as false and empty, so every early return reports false with whatever
            // message was set just before it.
            bool bret = false;
            string msgret = "";
            try
            {
                LayerType layerType = LayerType.None;

                string json = String.Empty;
                // A missing or empty argument array is reported as "参数不足" with false, without
                // touching the file system.
                if (args == null || args.Length < 1)
                {
                    msgret = "参数不足";
                    return;
                }

                Loger.info("vmerge params:" + string.Join(" ", args));

                // Invalid Base64 makes Convert.FromBase64String throw a FormatException, which the
                // general catch below turns into false plus the exception message.
                string jsonFilePath = Base64ToString(args[0]);
                if (!File.Exists(jsonFilePath))
                {
                    msgret = "参数文件无效";
                    return;
                }
                json = File.ReadAllText(jsonFilePath);
                // The job file is consumed and removed after reading, except while a debugger is
                // attached, where it is kept so the same job can be run again.
                if (!System.Diagnostics.Debugger.IsAttached) System.IO.File.Delete(jsonFilePath);

                // A JSON text of "null" deserializes to null, and the next line then throws, which
                // is reported through the general catch.
                VideoInfo vinfo = JsonConvert.DeserializeObject<VideoInfo>(json);
                var layer_lst = vinfo.allLayers;

                // One guid names both cache intermediates (guid.mp3 and guid.mp4), giving each run
                // its own file names inside the shared cache folder.
                string guid = Guid.NewGuid().ToString();
                // The cache folder sits under the application base directory and is created on
                // first use; CreateDirectory does nothing if it already exists.
                string cacheFolder = AppDomain.CurrentDomain.BaseDirectory + "cache";
                if (!Directory.Exists(cacheFolder))
                {
                    Directory.CreateDirectory(cacheFolder);
                }


                //检查是否有音频，进行独立合成
                layerType = LayerType.None;
                // Selects the layers that can carry sound: audio files and every video type, minus
                // muted layers. The type comes from url only, not url_init. Gif and image layers
                // never enter this list. The lambda also overwrites layerType for each element it
                // tests.
                var audio_lst = layer_lst.Where((l) =>
                {
                    layerType = GetFileTypeByExtension(l.url);
                    return (layerType == LayerType.Audio
                        || layerType == LayerType.Video
                        || layerType == LayerType.VideoLive
                        || layerType == LayerType.VideoAI
                        || layerType == LayerType.VideoCutout)
                        && !l.muted;
                }).ToList();

                string audioFilepath = String.Empty;
                // Audio is mixed only when at least one such layer exists, into an mp3 as long as
                // the requested video; a failed mix ends the whole job.
                if (audio_lst.Any())
                {
                    VideoInfo vinfo_audio = new VideoInfo()
                    {
                        video_filepath = Path.Combine(cacheFolder, guid + ".mp3"),
                        video_sec = vinfo.video_sec,
                    };
                    bool bret_audio = AudioMerger.DoMergeAudio(vinfo_audio, audio_lst);
                    if (!bret_audio)
                    {
                        msgret = "音频合成失败，无法继续";
                        return;
                    }
                    // When no sound layer exists, audioFilepath stays empty, and that is what
                    // later selects the plain-copy branch instead of muxing.
                    audioFilepath = vinfo_audio.video_filepath;
                }


                // Describes the silent intermediate mp4 in the cache folder, with the same size,
                // length and frame rate as the requested output; the final path is used only in
                // the last step.
                VideoInfo vinfo1 = new VideoInfo()
                {
                    video_filepath = Path.Combine(cacheFolder, guid + ".mp4"),
                    video_width = vinfo.video_width,
                    video_height = vinfo.video_height,
                    video_sec = vinfo.video_sec,
                    video_framerate = vinfo.video_framerate,

                };
                // The original layer list goes to the visual merge; that method works on its own
                // copies, so the positions used here for audio selection are not changed by it.
                Loger.info("开始合成..");
                var timeinfo = DateTime.Now;

                // 使用FFmpeg高性能合成
                bool bretVideo = DoMergeVideo_FFMPEG_HighPerformance(vinfo1, layer_lst);

                taskno++;
                // Timing covers only the visual merge, not the audio mix or the final conversion.
                var msec = (DateTime.Now - timeinfo).TotalMilliseconds;
                Loger.info("完成完成，用时：" + msec.ToString() + "ms");
                // A failed visual merge aborts before any final file is written, leaving any mp3
                // already made in the cache.
                if (!bretVideo)
                {
                    Loger.info("视频合成失败，无法继续");
                    msgret = "视频合成失败，无法继续";
                    return;
                }

                // 检查初步合成视频文件是否存在（比对测试中可能未生成）
                if (File.Exists(vinfo1.video_filepath))
                {
                    Loger.info("初步合成视频大小：" + new FileInfo(vinfo1.video_filepath).Length);
                }
                else
                {
                    Loger.info("初步合成视频文件不存在（比对测试中可能未生成，这是正常的）");
                }

                // 视频文件合成与音频文件合成
                String videoFullFilePath = vinfo.video_filepath;
                // The final path's extension, compared case-insensitively, picks the last step:
                // ".gif" converts the intermediate, and anything else is copied or muxed as mp4.
                if (videoFullFilePath.ToLower().EndsWith(".gif"))
                {
                    // The GIF conversion gets the intermediate's size so it can tell landscape
                    // from portrait. The GIF resolution, frame rate and colour count come from the
                    // job.
                    bret = DoVideoToGif(vinfo1.video_filepath, vinfo1.video_width, vinfo1.video_height, videoFullFilePath,
                        vinfo.gif_resolution, vinfo.gif_framerate, vinfo.gif_colorcount);
                    if (!bret)
                    {
                        msgret = "视频转化为GIF失败，无法继续";
                        return;
                    }
                    // Cleanup here is best effort: the GIF already exists, so a failure to delete
                    // an intermediate is ignored and the result stays "ok".
                    try
                    {
                        if (File.Exists(audioFilepath))
                            File.Delete(audioFilepath);
                        if (File.Exists(vinfo1.video_filepath))
                            File.Delete(vinfo1.video_filepath);
                    }
                    catch (Exception) { }
                    bret = true;
                    msgret = "ok";
                }
                else if (String.IsNullOrWhiteSpace(audioFilepath) || !File.Exists(audioFilepath))
                {
                    // No mixed audio exists, so the silent intermediate becomes the output; the
                    // overwrite flag replaces any existing file at the final path.
                    File.Copy(vinfo1.video_filepath, videoFullFilePath, true);
                    bret = true;
                    msgret = "ok";
                }
                else
                {
                    //合成视频和声音
                    bret = DoMergeVideoAndAudio(vinfo1.video_filepath, audioFilepath, videoFullFilePath);
                    // The mux copies the video stream unchanged and encodes the mp3 to AAC, so the
                    // output keeps the intermediate's picture exactly.
                    if (!bret)
                    {
                        msgret = "音视频合成失败，无法继续";
                        return;
                    }

                    // Deleting intermediates happens only after a successful mux; a deletion error
                    // is logged at both levels but does not change the "ok" result.
                    try
                    {
                        if (File.Exists(audioFilepath))
                            File.Delete(audioFilepath);
                        if (File.Exists(vinfo1.video_filepath))
                            File.Delete(vinfo1.video_filepath);
                        Loger.info("删除缓存文件成功");

                    }
                    catch (Exception ex)
                    {
                        Loger.info("删除缓存文件失败：" + ex.Message + "," + ex);
                        Loger.error("删除缓存文件失败：" + ex.Message + "," + ex);
                    }


                    bret = true;
                    msgret = "ok";
                }
            }
            catch (FileNotFoundException fnfEx)
            {
                // 文件不存在可能是比对测试期间的正常情况（文件还未生成）
                Loger.info("文件未找到（比对测试中可能未生成，这是正常的）: " + fnfEx.Message);
                // 不再抛出异常，让系统继续处理
                return;
            }
            catch (Exception ioEx)
            {
                // Any exception other than FileNotFoundException ends here, reporting false with
                // the exception's own message. A FileNotFoundException is only logged in the block
                // above and returns, so the finally block prints whatever bret and msgret held
                // when it was thrown.
                bret = false;
                msgret = ioEx.Message;
                Loger.info(ioEx);
                Loger.error(ioEx);
            }
            finally
            {
                // Output protocol: first line Base64 of "true" or "false" (for example
                // "dHJ1ZQ=="), second line Base64 of the lowercased message, such as "b2s=" for
                // "ok".
                Console.WriteLine(StringToBase64(bret.ToString().ToLower()));
                Console.WriteLine(StringToBase64(msgret.ToLower()));
                Loger.info("结束处理");
            }

        }

        /// <summary>
        /// 使用FFmpeg高性能合成视频（批处理方式，支持图片/视频/GIF）
        /// </summary>
        /// <param name="param_out_videoinfo">输出视频信息</param>
        /// <param name="layer_lst">图层列表</param>
        /// <returns>是否成功</returns>
        public static bool DoMergeVideo_FFMPEG_HighPerformance(VideoInfo param_out_videoinfo, List<VideoInfoItem> layer_lst)
        {
            // Runs in order: copy the layers, keep the valid ones sorted by zIndex, retype them
            // and probe source sizes, fit flagged video boxes, optionally shrink the whole job,
            // build and run one ffmpeg command, and then scale back up. Any exception in these
            // steps returns false.
            try
            {
                // 按 video_resize_to_fit_selfscale 处理：视频图层中该属性为 true 时，用 同分辨率视频最大内嵌 更新该图层的
                // x,y,w,h 等属性，参考 GetMaxInnerSize 逻辑
                // w_videoinit,h_videoinit 为视频原分辨率，只用于 video_resize_to_fit_selfscale 计算，不影响 ffmpeg 合成处理
                
                Loger.info(string.Format("接收到layer_lst参数，共{0}个图层", layer_lst.Count));
                
                // The copy made just below duplicates only the listed fields. Later steps rewrite
                // url_init, layer_type, x, y, w, h and the source sizes on these copies, so the
                // caller's objects stay as they were given.
                if (layer_lst.Any())
                {
                    var firstLayer = layer_lst.First();
                    Loger.info(string.Format("深拷贝前第一个图层: x={0}, y={1}, w={2}, h={3}, scale={4}", 
                        firstLayer.x, firstLayer.y, firstLayer.w, firstLayer.h, firstLayer.scale));
                }
                
                // 先创建深拷贝，避免修改原始数据
                var layerListCopy = layer_lst.Select(l => new VideoInfoItem
                {
                    url = l.url,
                    url_init = l.url_init,
                    x = l.x,
                    y = l.y,
                       w = l.w,
                       h = l.h,
                       start = l.start,
                       end = l.end,
                       muted = l.muted,
                       rotate = l.rotate,
                       scale = l.scale,
                       zIndex = l.zIndex,
                       layer_type = l.layer_type,
                       video_resize_to_fit_selfscale = l.video_resize_to_fit_selfscale,
                       w_videoinit = l.w_videoinit,
                       h_videoinit = l.h_videoinit
                   }).ToList();
                
                // 使用深拷贝的列表进行后续处理
                layer_lst = layerListCopy;
                
                // 验证深拷贝是否成功
                if (layer_lst.Any())
                {
                    // This before-and-after log of the first layer is diagnostic only; nothing
                    // reads these values.
                    var firstLayerAfterCopy = layer_lst.First();
                    Loger.info(string.Format("深拷贝后第一个图层: x={0}, y={1}, w={2}, h={3}, scale={4}", 
                        firstLayerAfterCopy.x, firstLayerAfterCopy.y, firstLayerAfterCopy.w, firstLayerAfterCopy.h, firstLayerAfterCopy.scale));
                }

                // width and height are working values: the video_scale step may shrink them, while
                // outputFile always stays the requested cache path.
                string outputFile = param_out_videoinfo.video_filepath;
                int width = param_out_videoinfo.video_width;
                int height = param_out_videoinfo.video_height;
                int fps = param_out_videoinfo.video_framerate;
                double duration = param_out_videoinfo.video_sec;

                Loger.info("开始高性能视频合成，输出路径: " + outputFile);
                Loger.info(string.Format("视频参数: 宽度={0}, 高度={1}, 帧率={2}, 时长={3}秒",
                    width, height, fps, duration));

                // Any non-positive size, frame rate or duration fails before any ffmpeg work; this
                // also protects the later divisions and filter values.
                if (width <= 0 || height <= 0 || fps <= 0 || duration <= 0)
                {
                    Loger.error(string.Format("无效的视频参数: {0}x{1}, fps={2}, duration={3}",
                        width, height, fps, duration));
                    return false;
                }

                // 过滤有效的图层
                var validLayers = layer_lst.Where(l => File.Exists(l.url) && l.end > l.start).OrderBy(l => GetZIndex(l.zIndex)).ToList();
                // A valid layer has a file on disk at url and end greater than start. Sorting is
                // ascending by numeric zIndex, with empty or non-numeric values counted as 0.
                // OrderBy is stable and overlays are applied in list order, so later entries draw
                // on top. For example, zIndex "3", "1" and "x" give the order "x", "1", "3".
                if (!validLayers.Any())
                {
                    Loger.error("没有有效的图层");
                    return false;
                }
                
                // 补充逻辑：url_init="16" 的图片图层，若url为gif/mp4，用 url 作为 url_init
                foreach (var layer in validLayers)
                {
                    // An Image layer whose url_init is exactly "16" would be typed from that code.
                    // When its url is a .gif or .mp4, url_init becomes the url, so the retyping
                    // below goes by the file extension instead.
                    if (layer.layer_type == LayerType.Image && layer.url_init == "16")
                    {
                        if (layer.url.ToLower().EndsWith(".gif"))
                        {
                            layer.url_init = layer.url;
                        }
                        if (layer.url.ToLower().EndsWith(".mp4"))
                        {
                            layer.url_init = layer.url;
                        }
                    }
                }

                // 按 layertype_order.json 顺序（VideoAI/VideoCutout/VideoLive/video/gif）检查 video_resize_to_fit_selfscale
                var layerorder = new LayerType[] { LayerType.VideoAI, LayerType.VideoCutout, LayerType.VideoLive, LayerType.Video, LayerType.Gif };
                
                // 先重新计算所有图层的类型（因为获取url_init后可能需要更新layer_type）
                foreach (var layer in validLayers)
                {
                    // 总是重新计算类型（基于url_init或url）
                    layer.layer_type = GetFileTypeByExtension(layer.url_init ?? layer.url);
                    
                    // 如果是视频类型，获取原始尺寸
                    if (IsVideoType(layer.layer_type) || layer.layer_type == LayerType.Gif)
                    {
                        // The type was just recomputed from url_init when it is set, and from url
                        // otherwise. The size is always probed from url, the real file.
                        // GetVideoSize returns 0x0 on any failure, and then the source sizes
                        // copied from the job are kept.
                        var videoSize = GetVideoSize(layer.url);
                        if (videoSize.Width > 0 && videoSize.Height > 0)
                        {
                            layer.w_videoinit = videoSize.Width;
                            layer.h_videoinit = videoSize.Height;
                        }
                    }
                }
                
                // ⚠️ 重要：GetMaxInnerSize调整必须在video_scale计算之前执行，
                // 因为video_scale需要基于已调整的w来计算
                Loger.info(string.Format("开始GetMaxInnerSize处理，共{0}个图层", validLayers.Count));
                
                // Only layers whose type is one of the five in layerorder and whose fit flag is
                // set are refitted. This must finish before video_scale is computed, because that
                // value is derived from the refitted w of a video layer.
                foreach (var layer in validLayers)
                {
                    Loger.info(string.Format("图层检查: url={0}, layer_type={1}, video_resize_to_fit_selfscale={2}", 
                        layer.url, layer.layer_type, layer.video_resize_to_fit_selfscale));
                    
                    // 检查图层类型是否在layerorder中
                    if (!layerorder.Contains(layer.layer_type))
                    {
                        Loger.info("  跳过：layer_type不在layerorder中");
                        continue;
                    }
                    
                    // 检查video_resize_to_fit_selfscale属性
                    if (!layer.video_resize_to_fit_selfscale)
                    {
                        Loger.info("  跳过：video_resize_to_fit_selfscale=false");
                        continue;
                    }
                    
                    // 记录处理前的x、y、w、h
                    Loger.info(string.Format("GetMaxInnerSize处理前: layer.url={0}, x={1}, y={2}, w={3}, h={4}", 
                        layer.url, layer.x, layer.y, layer.w, layer.h));
                    
                    // 调整逻辑：在视频参数(x,y,w,h)包围区域的中心按视频原始比例调整视频尺寸，使其不超出视频参数(x,y,w,h)
                    if (layer.w_videoinit <= 0 || layer.h_videoinit <= 0)
                    {
                        // Without a known source size there is no aspect ratio to fit to, so the
                        // box is left as the job gave it.
                        continue;
                    }
                    
                    // The box is cast to int, which truncates fractions. Example: box
                    // (0,0,400,400) with a 1920x1080 source is wider than the box, so w=400,
                    // h=(int)(400/1.777)=225 and y=(400-225)/2=87, giving (0,87,400,225).
                    var rectNew = GetMaxInnerSize(
                        new Rectangle((int)layer.x, (int)layer.y, (int)layer.w, (int)layer.h), 
                        new Size(layer.w_videoinit, layer.h_videoinit));

                    layer.x = rectNew.X;
                    layer.y = rectNew.Y;
                    layer.w = rectNew.Width;
                    layer.h = rectNew.Height;
                    
                    // 记录处理后的x、y、w、h
                    Loger.info(string.Format("GetMaxInnerSize处理后: x={0}, y={1}, w={2}, h={3}", 
                        layer.x, layer.y, layer.w, layer.h));
                }

                // 计算video_scale（必须在GetMaxInnerSize调整之后执行）
                double video_scale = 1.0;
                // 找出按 layertype_order 第一个非空且存在的图层
                VideoInfoItem vinfo = null;
                // Any walks layerorder in priority order and, for each type, assigns the first
                // valid layer of that type whose file exists. It stops at the first match, so
                // vinfo ends up as the reference layer. When nothing matches, vinfo ends as null
                // and the flag is false.
                bool needResizeVideoOut = layerorder.Any(a => 
                    (vinfo = validLayers.FirstOrDefault(b => b.layer_type == a && File.Exists(b.url))) != null);
                
                // 调试信息：记录video_scale计算的关键变量
                Loger.info(string.Format("video_scale计算开始: needResizeVideoOut={0}, vinfo={1}", 
                    needResizeVideoOut, vinfo != null ? vinfo.url : "null"));
                if (vinfo != null)
                {
                    Loger.info(string.Format("vinfo详细信息: x={0}, y={1}, w={2}, h={3}, w_videoinit={4}, h_videoinit={5}, scale={6}", 
                        vinfo.x, vinfo.y, vinfo.w, vinfo.h, vinfo.w_videoinit, vinfo.h_videoinit, vinfo.scale));
                }
                
                // video_scale is the reference source width divided by its on-canvas width. A
                // value below 1 means the canvas shows that video larger than its real resolution,
                // so the whole job is rendered smaller and enlarged again at the end.
                if (needResizeVideoOut && vinfo != null)
                {
                    var w_ui = vinfo.w;//-UI前端显示的视频尺寸
                    // Edge cases: w_videoinit 0 gives 0; w 0 gives infinity or NaN. None of these
                    // passes the (0,1) test below, so each resets to 1.
                    video_scale = vinfo.w_videoinit / (double)w_ui;
                    
                    // 调试信息：记录video_scale计算
                    Loger.info(string.Format("video_scale计算: w_videoinit={0}, w_ui={1}, video_scale={2}", 
                        vinfo.w_videoinit, w_ui, video_scale));

                    // Example: source 480 wide shown 960 wide gives 0.5. A 1920x1080 canvas then
                    // renders at 960x540, and every layer box is halved.
                    if (video_scale < 1 && video_scale > 0)
                    {
                        Loger.info(string.Format("应用video_scale缩放: 原始输出尺寸={0}x{1}", width, height));
                        width = (int)Math.Round(width * video_scale);
                        height = (int)Math.Round(height * video_scale);
                        Loger.info(string.Format("缩放后输出尺寸={0}x{1}", width, height));

                        // 按比例缩放图层 (⚠️ GetMaxInnerSize已经在上面执行过了，这里不再重复)
                        foreach (var layer in validLayers)
                        {
                            // Only boxes are scaled; the per-layer scale and rotate values are
                            // relative and stay unchanged. Rounding can shift edges by up to half
                            // a pixel.
                            layer.x = Math.Round(layer.x * video_scale);
                            layer.y = Math.Round(layer.y * video_scale);
                            layer.w = Math.Round(layer.w * video_scale);
                            layer.h = Math.Round(layer.h * video_scale);
                        }
                        Loger.info(string.Format("已将 {0} 个图层按 video_scale={1} 缩放", validLayers.Count, video_scale));
                    }
                    else
                    {
                        // At 1 or above, or when invalid, nothing is resized, and the final
                        // rescale step is skipped because video_scale equals 1.0.
                        video_scale = 1.0;
                        Loger.info("video_scale >= 1或无效，重置为1.0");
                    }
                }

                // 构建filter_complex
                string filterComplex = BuildFilterComplex(validLayers, width, height, fps, duration);
                // BuildFilterComplex returns null only when it has no first layer to build the
                // base canvas from.
                if (string.IsNullOrEmpty(filterComplex))
                {
                    Loger.error("构建filter_complex失败");
                    return false;
                }

                // 构建FFmpeg命令
                // 针对所有图层类型的FFmpeg命令（不使用关键帧），支持以下类型的任意组合：
                // PhotoInit/PhotoAI/PhotoResult（图片类型）
                // VideoAI/VideoCutout/VideoLive/Video（视频类型）
                // Gif（GIF类型）
                
                // 检查命令长度
                string ffmpegArgs = BuildFFmpegCommand(validLayers, filterComplex, width, height, fps, duration, outputFile);
                // Only the argument string is measured, not the executable path. Each layer adds
                // an input clause and at least two filter statements, so many layers or long paths
                // reach this limit.
                if (ffmpegArgs.Length > 8000) // Windows命令行长度限制通常是8191字符
                {
                    Loger.error(string.Format("FFmpeg命令过长 ({0} 字符)，可能超出系统限制", ffmpegArgs.Length));
                    return false;
                }
                
                Loger.info(string.Format("FFmpeg命令长度: {0} 字符", ffmpegArgs.Length));
                // The preview is capped at 500 characters; the full command is logged two lines
                // later anyway.
                Loger.info("FFmpeg命令预览: " + ffmpegArgs.Substring(0, Math.Min(500, ffmpegArgs.Length)) + "...");
                Loger.info("filter_complex内容: " + filterComplex);
                Loger.info("执行FFmpeg命令: " + FFmpegPath);
                Loger.info("完整命令: " + ffmpegArgs);

                // 执行FFmpeg命令
                List<string> errorMessages = new List<string>();
                List<string> warningMessages = new List<string>();
                // The callback sorts each text it receives by keywords for logging only:
                // error-like words first, then warning or deprecated, and anything else is
                // dropped. Success is decided by the helper's return value and the output file
                // check. The last argument is the timeout in milliseconds.
                bool bret = PhotoApp.ProcessHelper.CallExe_Hide_LogError(FFmpegPath, ffmpegArgs, (error) =>
                {
                    // Because the error test comes first, a line containing both "deprecated" and
                    // "invalid" is recorded as an error.
                    if (!string.IsNullOrWhiteSpace(error))
                    {
                        // 区分错误和警告
                        string errorLower = error.ToLower();
                        // 检查是否是真正的错误（不是警告）
                        // 注意："Error binding filtergraph inputs/outputs"是真正的错误，应该归类为错误
                        if (errorLower.Contains("error") || errorLower.Contains("invalid") || 
                            errorLower.Contains("failed") || errorLower.Contains("cannot") ||
                            errorLower.Contains("no such") || errorLower.Contains("unconnected") ||
                            errorLower.Contains("binding filtergraph"))
                        {
                            errorMessages.Add(error);
                            Loger.error("FFmpeg错误: " + error);
                        }
                        else if (errorLower.Contains("warning") || errorLower.Contains("deprecated"))
                        {
                            warningMessages.Add(error);
                            Loger.info("FFmpeg警告: " + error);
                        }
                    }
                }, 180000); // 180秒超时

                // Failure diagnostics record whether a partial output exists and its size, and cap
                // the summaries at 20 errors and 10 warnings.
                if (!bret)
                {
                    Loger.error("FFmpeg执行失败，返回false");
                    Loger.error("输出文件路径: " + outputFile);
                    Loger.error(string.Format("输出文件是否存在: {0}", File.Exists(outputFile)));
                    if (File.Exists(outputFile))
                    {
                        Loger.error(string.Format("输出文件大小: {0} 字节", new FileInfo(outputFile).Length));
                    }
                    if (errorMessages.Any())
                    {
                        Loger.error("FFmpeg错误信息汇总: " + string.Join("; ", errorMessages.Take(20)));
                    }
                    if (warningMessages.Any())
                    {
                        Loger.info("FFmpeg警告信息汇总: " + string.Join("; ", warningMessages.Take(10)));
                    }
                    return false;
                }
                
                // Warnings never change the result; they are only counted in the log.
                if (warningMessages.Any())
                {
                    Loger.info(string.Format("FFmpeg执行成功，但有 {0} 个警告（已忽略）", warningMessages.Count));
                }

                // 检查输出文件
                Loger.info("FFmpeg执行完成，检查输出文件...");
                // Success needs a non-empty output file as well as a true return from the helper.
                if (File.Exists(outputFile) && new FileInfo(outputFile).Length > 0)
                {
                    Loger.info(string.Format("视频合成成功，文件大小: {0} 字节", new FileInfo(outputFile).Length));
                    
                    // 恢复文件比例
                    if (video_scale != 1.0)
                    {
                        // Example: at 0.5 the 960x540 render is re-encoded with ratio 2 to
                        // 1920x1080 in a temp file, which then replaces the output.
                        Loger.info(string.Format("准备恢复文件比例：{0}", video_scale));
                        string tmpOutputFile = outputFile + ".tmp.mp4";
                        // ScaleVideo reports nothing back. If the temp file is missing, File.Move
                        // throws, and the catch below returns false after the original has been
                        // deleted.
                        ScaleVideo(outputFile, tmpOutputFile, 1 / video_scale);
                        File.Delete(outputFile);
                        File.Move(tmpOutputFile, outputFile);
                        Loger.info("结束恢复文件比例到文件：" + outputFile);
                    }
                    
                    return true;
                }
                else
                {
                    Loger.error("视频文件未生成或文件为空");
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Every exception, including ffprobe or file errors, turns into false; Main1 then
                // reports "视频合成失败，无法继续".
                Loger.error(string.Format("视频合成失败: {0},{1}", ex.Message, ex));
                return false;
            }
        }

        /// <summary>
        /// 构建filter_complex字符串
        /// </summary>
        private static string BuildFilterComplex(List<VideoInfoItem> layers, int outputWidth, int outputHeight, int outputFps, double outputDuration)
        {
            // Builds the graph in three stages. Each drawable layer gets a chain labelled [vN],
            // where N is its ffmpeg input index. A [base] canvas is built from input 0. Then the
            // layers are overlaid on it in list order, ending at [final]. Audio layers are skipped
            // without using an index. Image, GIF and video layers always consume one index, even
            // when no chain is built for them. BuildFFmpegCommand adds one -i for each of those,
            // so [N:v] here names the same file there.
            List<string> filterParts = new List<string>();
            // Counts ffmpeg inputs, not built chains, so after skipped layers the labels have
            // gaps; for example [v0] and [v2] when the second layer is off canvas.
            int inputIndex = 0;
            // Keeps each built chain's label with its layer so the overlay stage can place it;
            // this list, not layers, decides how many overlays exist.
            List<(VideoInfoItem layer, string inputRef)> processedLayers = new List<(VideoInfoItem, string)>();

            // 确保输出尺寸为偶数（H.264要求）
            outputWidth = (outputWidth % 2 == 0) ? outputWidth : outputWidth + 1;
            // Odd sizes are rounded up, so 1081 becomes 1082. Only the canvas uses the adjusted
            // values; BuildFFmpegCommand receives the caller's unadjusted width and height.
            outputHeight = (outputHeight % 2 == 0) ? outputHeight : outputHeight + 1;

            foreach (var layer in layers)
            {
                // The type was already recomputed by the caller, so this reads the resolved type
                // and does not look at the file again.
                LayerType fileType = layer.layer_type;
                
                // 音频图层不参与视频合成，跳过处理（音频已经单独合成了）
                if (fileType == LayerType.Audio)
                {
                    Loger.info(string.Format("音频图层跳过（不参与视频合成）: type={0}", fileType));
                    continue;
                }
                
                // 预处理阶段初步检查：跳过完全超出边界的图层（用于加速判断）
                int layerX = (int)Math.Round(layer.x);
                // The test uses the box before per-layer scale or rotation. Example: with a
                // 1920-wide canvas, x=1920 is outside, and x=-100 with w=100 is outside because
                // x+w=0.
                int layerY = (int)Math.Round(layer.y);
                int layerW = (int)Math.Round(layer.w);
                int layerH = (int)Math.Round(layer.h);
                
                bool isCompletelyOutside = 
                        layerX >= outputWidth || layerY >= outputHeight ||
                        layerX + layerW <= 0 || layerY + layerH <= 0;
                
                Loger.info(string.Format("预处理阶段边界检查: inputIndex={0}, x={1}, y={2}, w={3}, h={4}, outputSize={5}x{6}, willBeSkipped={7}",
                    inputIndex, layerX, layerY, layerW, layerH, outputWidth, outputHeight, isCompletelyOutside));
                
                // An off-canvas layer still advances inputIndex because BuildFFmpegCommand still
                // adds it as an input; it just gets no chain and no overlay.
                if (isCompletelyOutside)
                {
                    Loger.info(string.Format("图层预处理阶段跳过（完全超出边界）: inputIndex={0}, x={1}, y={2}, w={3}, h={4}",
                        inputIndex, layer.x, layer.y, layerW, layerH));
                    // 完全超出边界，跳过这个图层
                    inputIndex++;
                    continue;
                }

                // The label carries the input index, so each built chain has a unique name even
                // when other layers are skipped.
                string processedRef = $"[v{inputIndex}]";

                // 图片类型 (11, 12, 13, 14, 15, 16)
                if (fileType == LayerType.Image || IsPhotoType(fileType))
                {
                    // 计算剩余时间
                    double remainingDuration = Math.Min(layer.end - layer.start, outputDuration - layer.start);
                    // Visible time is the shorter of the layer's own span and what is left of the
                    // output. Example: start 2, end 10, output 6 gives min(8,4)=4; a start at or
                    // beyond the output end gives 0 or less, so the layer is skipped.
                    if (remainingDuration <= 0)
                    {
                        Loger.info(string.Format("图片图层时间无效，跳过: inputIndex={0}, duration={1}", inputIndex, remainingDuration));
                        inputIndex++;
                        continue;
                    }

                    // 构建滤镜: loop -> setpts -> scale -> rotate -> trim -> processedRef
                    string scaleFilter = BuildScaleFilter(layer, outputWidth, outputHeight);
                    // Size comes first and the rotate or scale filter applies to the sized frame,
                    // matching the overlay position maths below.
                    string rotateScaleFilter = BuildRotateScaleFilter(layer);
                    // A trim is added only when the layer does not cover the whole output.
                    // Example: start 2, end 5, output 10 gives
                    // ",trim=start=2:duration=3,setpts=PTS-STARTPTS".
                    string trimFilter = (layer.start > 0 || layer.end < outputDuration) ? 
                        $",trim=start={layer.start}:duration={remainingDuration},setpts=PTS-STARTPTS" : "";

                    // The input already loops the still image for the output duration; loop=-1
                    // with size 32767 repeats the buffered frames, and fps then gives the image
                    // the output frame rate.
                    string filter = $"[{inputIndex}:v]loop=loop=-1:size=32767,setpts=PTS-STARTPTS,fps={outputFps}{scaleFilter}{rotateScaleFilter}{trimFilter}{processedRef}";
                    filterParts.Add(filter);
                    processedLayers.Add((layer, processedRef));
                    Loger.info(string.Format("图片图层处理: {0}, 尺寸: {1}x{2}, 时间: {3}-{4}",
                        layer.url, layer.w, layer.h, layer.start, layer.end));
                }
                // GIF类型 (32)
                else if (fileType == LayerType.Gif)
                {
                    // GIF有-stream_loop参数，直接使用不需要fade
                    string scaleFilter = BuildScaleFilter(layer, outputWidth, outputHeight);
                    // GIF input is looped by -stream_loop -1 on the command line, so the chain
                    // only sets the frame rate, resets timestamps, sizes, and rotates or scales;
                    // the overlay enable window limits when it shows.
                    string rotateScaleFilter = BuildRotateScaleFilter(layer);
                    // GIF图层不需要trim滤镜，因为enable参数已经控制了显示时间
                    // 计算GIF的剩余时间（用于日志）
                    double gifRemainingDuration = Math.Min(layer.end - layer.start, outputDuration - layer.start);

                    // gifRemainingDuration above is only logged; the GIF chain has no trim, so its
                    // length follows the looped input and the output's -t.
                    string trimFilter = ",setpts=PTS-STARTPTS";
                    string filter = $"[{inputIndex}:v]fps={outputFps}{trimFilter}{scaleFilter}{rotateScaleFilter}{processedRef}";
                    filterParts.Add(filter);
                    processedLayers.Add((layer, processedRef));
                    Loger.info(string.Format("GIF图层处理: {0}, 尺寸: {1}x{2}, 时间: {3}-{4}, duration={5}",
                        layer.url, layer.w, layer.h, layer.start, layer.end, gifRemainingDuration));
                }
                // 视频类型 (21, 25, 25-4)
                else if (IsVideoType(fileType))
                {
                    // 计算剩余时间（类似图片类型）
                    double remainingDuration = Math.Min(layer.end - layer.start, outputDuration - layer.start);
                    
                    // 构建滤镜: trim -> setpts -> scale -> rotate -> processedRef
                    // 注意：视频不使用loop，直接使用原始视频并trim到所需时长
                    string scaleFilter = BuildScaleFilter(layer, outputWidth, outputHeight);
                    // Videos get no loop, so a source shorter than its window ends early, and
                    // overlay's default behaviour then applies for the rest of the window.
                    string rotateScaleFilter = BuildRotateScaleFilter(layer);
                    
                    // 视频图层使用trim滤镜控制时间范围
                    string timeFilter = "";
                    // Example: start 3, end 8, output 10 gives remaining 5 and
                    // ",trim=duration=5,setpts=PTS-STARTPTS+3/TB", so source seconds 0-5 carry
                    // timestamps 3-8.
                    if (layer.start > 0 || remainingDuration < outputDuration)
                    {
                        // The trim keeps the source from its own start, and setpts shifts it to
                        // layer.start so it lines up with the overlay enable window.
                        timeFilter = $",trim=duration={remainingDuration},setpts=PTS-STARTPTS+{layer.start}/TB";
                    }
                    else
                    {
                        // A layer spanning the whole output is used from its first frame with
                        // timestamps reset to zero.
                        timeFilter = ",setpts=PTS-STARTPTS";
                    }

                    // Frame rate conversion comes before trimming, so the trim duration is counted
                    // at the output frame rate.
                    string filter = $"[{inputIndex}:v]fps={outputFps}{timeFilter}{scaleFilter}{rotateScaleFilter}{processedRef}";
                    filterParts.Add(filter);
                    processedLayers.Add((layer, processedRef));
                    Loger.info(string.Format("视频图层处理: {0}, 尺寸: {1}x{2}, 原始尺寸: {3}x{4}, 时间: {5}-{6}, duration={7}",
                        layer.url, layer.w, layer.h, layer.w_videoinit, layer.h_videoinit, layer.start, layer.end, remainingDuration));
                }
                else
                {
                    // 理论上不应该到达这里，因为GetFileTypeByExtension应该返回有效类型
                    Loger.info(string.Format("不支持的图层类型，跳过: inputIndex={0}, type={1}", inputIndex, fileType));
                    // An unrecognised type still consumes an index but produces no chain and no
                    // overlay.
                    inputIndex++;
                    continue;
                }

                inputIndex++;
            }

            // processedLayers can be smaller than layers because of audio, off-canvas, timeless
            // and unknown layers.
            Loger.info(string.Format("开始构建filter_complex，共 {0} 个有效图层（总图层数={1}）", processedLayers.Count, layers.Count));

            // With nothing to overlay, the result is just the black canvas mapped to [final].
            if (processedLayers.Count == 0)
            {
                Loger.info("警告：所有图层都被跳过，将只创建base画布（纯色背景视频）");
            }
            
            // 创建base画布（黑色背景）
            string baseRef = "[base]";
            // The base always reads input 0, whatever happened to that layer above. Its picture is
            // shrunk to one pixel and padded black to the canvas size, so the base mostly supplies
            // timing and a canvas of the right size.
            int baseInputIndex = 0; // 使用第一个输入作为base（但会替换为黑色）
            
            // 创建黑色背景（使用第一个输入作为参考，但实际上会被黑色替换）
            var firstLayer = layers.FirstOrDefault();
            // An empty list means there is no input 0 to build the base from; null tells the
            // caller to fail.
            if (firstLayer == null)
            {
                Loger.error("无法找到第一个图层来创建base");
                return null;
            }
            
            // 创建黑色背景：使用第一个输入，然后pad成目标尺寸
            // 注意：先scale到1x1，然后pad填充黑色，确保base已经是最终尺寸
            string baseFilter = $"[{baseInputIndex}:v]scale=1:1,pad={outputWidth}:{outputHeight}:0:0:color=black";
            // Still images end after -t seconds, so the base from an image input is looped and
            // trimmed to the full duration; a video base is padded with its last frame and then
            // trimmed, so it also spans the full duration.
            if (firstLayer.layer_type == LayerType.Image || IsPhotoType(firstLayer.layer_type))
            {
                // Example: 6-second output at 30 fps gives
                // ",loop=loop=-1:size=32767,setpts=PTS-STARTPTS,fps=30,trim=duration=6".
                baseFilter += $",loop=loop=-1:size=32767,setpts=PTS-STARTPTS,fps={outputFps},trim=duration={outputDuration}";
            }
            else
            {
                // Example: a 4-second first video and a 10-second output are padded to 14 seconds
                // by repeating the last frame, then trimmed to 10.
                baseFilter += $",tpad=stop_mode=clone:stop_duration={outputDuration},fps={outputFps},trim=duration={outputDuration},setpts=PTS-STARTPTS";
            }
            Loger.info(string.Format("创建base画布: 使用输入[{0}], 图层类型={1}", baseInputIndex, firstLayer.layer_type));
            baseFilter += baseRef;
            // The base statement goes first so that every overlay chain defined after it can refer
            // to [base].
            filterParts.Insert(0, baseFilter);

            // 依次overlay所有图层，使用正确的叠加顺序
            // 第一个图层叠加到base上，后续图层依次叠加到前一个结果上
            string currentRef = baseRef;
            // Numbers the intermediate labels [overlay0], [overlay1] and so on; it ends equal to
            // processedLayers.Count.
            int overlayCount = 0;

            Loger.info(string.Format("开始overlay阶段，共有 {0} 个预处理图层需要处理", processedLayers.Count));
            // Each overlay takes the previous composite as its main input, so list order is
            // drawing order, bottom first.
            for (int idx = 0; idx < processedLayers.Count; idx++)
            {
                var item = processedLayers[idx];
                VideoInfoItem layer = item.layer;
                string processedRef = item.inputRef;

                // 确定overlay的位置参数
                // ⚠️ 注意：这里的x、y坐标应该已经是经过GetMaxInnerSize调整和video_scale缩放后的坐标
                int overlayX, overlayY;
                
                // Rotated layers are placed by keeping the box centre fixed. The top-left of the
                // rotated, scaled bounding box is the centre minus half its size.
                if (layer.rotate != 0)
                {
                    // 当有旋转时，计算旋转后的尺寸
                    int originalW = (int)Math.Round(layer.w);
                    int originalH = (int)Math.Round(layer.h);
                    // Degrees to radians; 90 becomes pi/2, and the absolute sine and cosine make
                    // the bounding box the same for plus and minus angles.
                    double rotateRad = layer.rotate * Math.PI / 180.0;
                    
                    double cos = Math.Abs(Math.Cos(rotateRad));
                    double sin = Math.Abs(Math.Sin(rotateRad));
                    
                    // 计算旋转后的外接矩形尺寸（与BuildRotateScaleFilter一致）
                    double rw = originalW * cos + originalH * sin;
                    // Example: a 200x100 box rotated 90 degrees gives a 100x200 bounding box; with
                    // scale 2 it becomes 200x400.
                    double rh = originalW * sin + originalH * cos;
                    
                    // 如果同时有scale，需要再乘以scale
                    if (layer.scale != 1.0)
                    {
                        rw *= layer.scale;
                        rh *= layer.scale;
                    }
                    
                    // 1. 先计算旋转中心（使用原始尺寸的中心）
                    // 2. 然后根据旋转/缩放后的尺寸，从旋转中心反推位置
                    double rotateCenterX = layer.x + layer.w / 2.0;
                    double rotateCenterY = layer.y + layer.h / 2.0;
                    
                    // 根据旋转后的尺寸，从旋转中心反推overlay位置
                    overlayX = (int)Math.Round(rotateCenterX - rw / 2.0);
                    // Continuing the example at (x,y): the centre is (x+100,y+50), so with scale 2
                    // the overlay goes to (x, y-150), above the original box.
                    overlayY = (int)Math.Round(rotateCenterY - rh / 2.0);
                    
                    Loger.info(string.Format("图层{0} 旋转{1}°: 原始{2}x{3}, 旋转后{4:F1}x{5:F1}", 
                        idx, layer.rotate, originalW, originalH, rw, rh));
                    Loger.info(string.Format("图层{0} 旋转中心(画布): ({1:F1}, {2:F1})", idx, rotateCenterX, rotateCenterY));
                    Loger.info(string.Format("图层{0} overlay调整后位置: ({1}, {2})", idx, overlayX, overlayY));
                }
                else
                {
                    // 无旋转
                    if (layer.scale != 1.0)
                    {
                        // 有缩放时，需要考虑缩放后的尺寸
                        // 缩放中心 = 图层的左上角 + 原始尺寸的一半
                        double scaleCenterX = layer.x + layer.w / 2.0;
                        // A scaled layer grows or shrinks around its box centre, not its top-left
                        // corner.
                        double scaleCenterY = layer.y + layer.h / 2.0;
                        
                        // 计算缩放后的尺寸
                        double scaledW = layer.w * layer.scale;
                        double scaledH = layer.h * layer.scale;
                        
                        // ⚠️ 对于中心缩放，overlay位置 = 中心点 - 缩放后尺寸的一半
                        overlayX = (int)Math.Round(scaleCenterX - scaledW / 2.0);
                        // Example: box (10,20,200,100) with scale 1.5 has centre (110,70) and
                        // becomes 300x150, so the overlay goes to (-40,-5).
                        overlayY = (int)Math.Round(scaleCenterY - scaledH / 2.0);
                        
                        Loger.info(string.Format("图层{0} 缩放{1}倍: 原始{2:F1}x{3:F1} → 缩放后{4:F1}x{5:F1}", 
                            idx, layer.scale, layer.w, layer.h, scaledW, scaledH));
                        Loger.info(string.Format("图层{0} 缩放中心(画布): ({1:F1}, {2:F1})", idx, scaleCenterX, scaleCenterY));
                        Loger.info(string.Format("图层{0} overlay调整后位置: ({1}, {2})", idx, overlayX, overlayY));
                    }
                    else
                    {
                        // 无缩放无旋转，直接使用原始位置
                        overlayX = (int)Math.Round(layer.x);
                        overlayY = (int)Math.Round(layer.y);
                        Loger.info(string.Format("图层{0} overlay原始位置: ({1}, {2})", idx, overlayX, overlayY));
                    }
                }
                
                // 检查是否还有后续图层，如果有则使用命名流
                bool hasMoreOverlay = false;
                // The loop body runs at most once, so this is simply whether idx is not the last
                // processed layer.
                for (int nextIdx = idx + 1; nextIdx < processedLayers.Count; nextIdx++)
                {
                    hasMoreOverlay = true;
                    break;
                }
                
                // Intermediate results get numbered labels; only the last overlay writes
                // [final_before_sar], which the SAR step below expects.
                string outputRef = hasMoreOverlay ? $"[overlay{overlayCount}]" : "[final_before_sar]";
                // 添加时间范围限制（如果需要）
                string enableFilter = "";
                // Without the enable option the layer shows for the whole output. Example: start
                // 2, end 5 gives ":enable='between(t,2,5)'", where t is the composite's timeline.
                if (layer.start > 0 || layer.end < outputDuration)
                {
                    enableFilter = $":enable='between(t,{layer.start},{layer.end})'";
                }

                // 构建overlay滤镜
                string overlayFilter = $"{currentRef}{processedRef}overlay={overlayX}:{overlayY}{enableFilter}{outputRef}";
                
                // A statement here reads like "[base][v0]overlay=10:20[overlay0]"; the next one
                // starts from [overlay0].
                filterParts.Add(overlayFilter);
                Loger.info(string.Format("图层 {0}/{1} Overlay滤镜: {2}", idx + 1, processedLayers.Count, overlayFilter));
                Loger.info(string.Format("图层 {0}/{1} overlay位置: x={2}, y={3}", idx + 1, processedLayers.Count, overlayX, overlayY));
                currentRef = outputRef;
                overlayCount++;
            }
            
            // 如果只有base，直接映射到final
            if (overlayCount == 0)
            {
                // With the base alone, scale=iw:ih keeps the size and only adds setsar, so a
                // [final] label exists for -map.
                Loger.info(string.Format("没有有效的overlay图层（processedLayers.Count={0}, overlayCount={1}），将base直接映射到final", 
                    processedLayers.Count, overlayCount));
                // 确保base已经是正确的尺寸（已经在baseFilter中处理）
                string finalFilter = $"{baseRef}scale=iw:ih,setsar=1:1[final]";
                // The base is already canvas-sized, so this statement only renames it to [final]
                // with a 1:1 sample aspect.
                filterParts.Add(finalFilter);
                Loger.info(string.Format("添加final映射滤镜: {0}", finalFilter));
            }
            else
            {
                // 只有在有overlay图层时才需要添加SAR设置
                // 确保overlay输出的SAR正确设置为1:1
                string lastFilter = filterParts.LastOrDefault();
                // The overlay loop labels its last statement [final_before_sar], so this branch
                // appends setsar=1:1 to produce [final], the label BuildFFmpegCommand maps.
                if (lastFilter != null && lastFilter.Contains("[final_before_sar]"))
                {
                    // 最后一个overlay都输出到[final_before_sar]，需要添加setsar让它输出到[final]
                    filterParts.Add("[final_before_sar]setsar=1:1[final]");
                    Loger.info("为final流添加SAR设置: [final_before_sar]setsar=1:1[final]");
                }
                else if (lastFilter != null && lastFilter.Contains("[final]") && !lastFilter.Contains("setsar"))
                {
                    // 最后一个overlay输出到[final]但没有setsar，需要改为[final_before_sar]然后添加setsar
                    string beforeSarRef = "[final_before_sar]";
                    // 替换最后一个滤镜中的[final]
                    filterParts[filterParts.Count - 1] = lastFilter.Replace("[final]", beforeSarRef);
                    filterParts.Add(beforeSarRef + "setsar=1:1[final]");
                    Loger.info("为final流添加SAR设置: " + beforeSarRef + "setsar=1:1[final]");
                }
                else if (lastFilter != null && lastFilter.Contains("setsar"))
                {
                    // 已经有setsar了，不需要重复添加
                    Loger.info("final流已经设置了SAR");
                }
                else
                {
                    // 兜底：直接添加setsar
                    filterParts.Add(currentRef + "setsar=1:1[final]");
                    Loger.info("为final流添加SAR设置: " + currentRef + "setsar=1:1[final]");
                }
            }

            // Statements are joined with ";". Example: two drawn layers give 6 statements: base,
            // two chains, two overlays and the SAR step.
            string result = string.Join(";", filterParts);
            Loger.info(string.Format("filter_complex构建完成，共 {0} 个滤镜，有效overlay数量={1}", filterParts.Count, overlayCount));
            return result;
        }

        /// <summary>
        /// 构建缩放滤镜
        /// </summary>
        private static string BuildScaleFilter(VideoInfoItem layer, int outputWidth, int outputHeight)
        {
            // 注意：旋转会在 BuildRotateScaleFilter 中处理
            // 这里只处理基本的缩放
            // 确保图层尺寸为偶数（H.264/YUV420P要求偶数尺寸）
            int w = (int)Math.Round(layer.w);
            // Box sizes are rounded, then floored to even with a minimum of 2: 301 becomes 300, 1
            // becomes 2, and a negative width becomes 2.
            int h = (int)Math.Round(layer.h);
            // 确保最小尺寸为2，并且为偶数
            w = Math.Max(2, (w / 2) * 2);
            // Both the image and video branches below produce frames of exactly this even size
            // before any rotate or scale filter.
            h = Math.Max(2, (h / 2) * 2);

            // Images are stretched to the exact box, so their aspect ratio is not kept;
            // GetMaxInnerSize is not applied to image types.
            if (layer.layer_type == LayerType.Image || IsPhotoType(layer.layer_type))
            {
                // 生成视频必须严格遵循控件尺寸（w, h），不能超过这个区域
                // 图片直接缩放到控件尺寸（w, h），这是唯一的显示区域
                return $",scale={w}:{h}";
            }
            else if (layer.w_videoinit > 0 && layer.h_videoinit > 0 )
            {
                // scale参数（如果存在）会在BuildRotateScaleFilter中单独处理
                if (layer.rotate != 0)
                {
                    // 有旋转时，先scale到控件尺寸（确保不超过）
                    // 后续旋转/缩放滤镜会在这个基础上进行
                    return $",scale={w}:{h}";
                }

                // 计算视频内容按长宽比等比例缩放的cover操作
                // 确保视频内容等比例填充控件区域（w, h），然后裁剪到控件尺寸
                double scaleX = (double)w / layer.w_videoinit;
                // Cover fitting takes the larger of the two ratios, so the scaled source fills the
                // box on both axes. Example: a 400x400 box with a 1920x1080 source gives ratios
                // 0.208 and 0.370, so 0.370 is used.
                double scaleY = (double)h / layer.h_videoinit;
                double scale = Math.Max(scaleX, scaleY);
                
                // Continuing the example: 1920*0.370 rounds to 711 and 1080*0.370 gives 400;
                // flooring to even makes 710x400.
                int scaledW = (int)Math.Round(layer.w_videoinit * scale);
                int scaledH = (int)Math.Round(layer.h_videoinit * scale);
                // force_original_aspect_ratio=increase lets ffmpeg enlarge one side to keep the
                // source aspect, and the crop then cuts the centre 400x400 out of it.
                scaledW = Math.Max(2, (scaledW / 2) * 2);
                scaledH = Math.Max(2, (scaledH / 2) * 2);
                
                // force_original_aspect_ratio=increase：等比例缩放以完全覆盖目标区域（w, h）
                // crop：裁剪到限制区域（w, h），确保视频内容不超过控件区域，不被拉伸
                return $",scale={scaledW}:{scaledH}:force_original_aspect_ratio=increase,crop={w}:{h}:(iw-ow)/2:(ih-oh)/2";
            }
            else
            {
                // 如果没有原始尺寸信息，直接缩放（可能拉伸）
                Loger.info("警告：图层 " + layer.url + " 没有原始尺寸信息，将直接缩放（可能拉伸）");
                // Without a known source size, video and GIF layers are stretched to the box the
                // same way images are.
                return $",scale={w}:{h}";
            }
        }

        /// <summary>
        /// 构建旋转和缩放滤镜
        /// </summary>
        private static string BuildRotateScaleFilter(VideoInfoItem layer)
        {
            // Returns a fragment starting with a comma, appended after the size filter, or an
            // empty string when there is neither rotation nor scale.
            List<string> filters = new List<string>();

            // 确保图层尺寸为偶数（H.264/YUV420P要求偶数尺寸）
            int w = (int)Math.Round(layer.w);
            // Uses the same even-rounded box as BuildScaleFilter, because these filters act on
            // that function's output frame.
            int h = (int)Math.Round(layer.h);
            w = Math.Max(2, (w / 2) * 2);
            h = Math.Max(2, (h / 2) * 2);
            
            // ffmpeg's rotate filter takes radians; positive values turn the frame clockwise on
            // screen.
            double rotateRad = layer.rotate * Math.PI / 180.0;

            // 如果同时有rotate和scale，需要合并处理
            if (layer.rotate != 0 && layer.scale != 1.0)
            {
                // 计算旋转后的外接矩形尺寸（不含scale）
                double cos = Math.Abs(Math.Cos(rotateRad));
                // The same bounding-box formula as the overlay placement, but rounded up and then
                // floored to even here.
                double sin = Math.Abs(Math.Sin(rotateRad));
                // Example: 200x100 rotated 30 degrees gives ceil(173.2+50)=224 by
                // ceil(100+86.6)=187, floored to 224x186.
                int rw = (int)Math.Ceiling(w * cos + h * sin);   // rotatedW
                int rh = (int)Math.Ceiling(w * sin + h * cos);   // rotatedH
                
                // 确保尺寸为偶数（H.264/YUV420P要求偶数尺寸）
                rw = Math.Max(2, (rw / 2) * 2);
                // Explicit even output sizes keep the rotated frame within yuv420p limits; the
                // corners outside the picture are filled with transparent black.
                rh = Math.Max(2, (rh / 2) * 2);
                
                Loger.info(string.Format("BuildRotateScaleFilter: 旋转{0}°, 原始{1}x{2} → 旋转后{3}x{4}", 
                    layer.rotate, w, h, rw, rh));
                
                // 第一步：旋转（黑色区域透明fillcolor=black@0）
                // 指定ow/oh确保旋转后的输出尺寸为偶数
                filters.Add($"format=yuva420p,rotate={rotateRad}:fillcolor=black@0:ow={rw}:oh={rh}");
                
                // 第二步：按scale缩放
                if (layer.scale != 1.0)
                {
                    // Scaling comes after rotation, so it multiplies the bounding box; that
                    // matches the overlay maths, which multiplies rw and rh by scale.
                    filters.Add($"scale=iw*{layer.scale}:ih*{layer.scale}");
                }
            }
            else if (layer.scale != 1.0)
            {
                // 只有scale，没有rotate
                filters.Add($"scale=iw*{layer.scale}:ih*{layer.scale}");
            }
            else if (layer.rotate != 0)
            {
                // 只有rotate，没有scale
                // 计算旋转后的尺寸以确保坐标一致（与overlay位置计算一致）
                double cos = Math.Abs(Math.Cos(rotateRad));
                // Same bounding-box computation as the combined branch, minus the scale step.
                double sin = Math.Abs(Math.Sin(rotateRad));
                int rw = (int)Math.Ceiling(w * cos + h * sin);   // rotatedW
                int rh = (int)Math.Ceiling(w * sin + h * cos);   // rotatedH
                
                // 确保尺寸为偶数（H.264/YUV420P要求偶数尺寸）
                rw = Math.Max(2, (rw / 2) * 2);
                rh = Math.Max(2, (rh / 2) * 2);
                
                Loger.info(string.Format("BuildRotateScaleFilter: 旋转{0}°, 原始{1}x{2} → 旋转后{3}x{4}", 
                    layer.rotate, w, h, rw, rh));
                
                // yuva420p adds an alpha plane so the transparent fill lets the layers below show
                // through the corners when overlaid.
                filters.Add($"format=yuva420p,rotate={rotateRad}:fillcolor=black@0:ow={rw}:oh={rh}");
            }

            if (filters.Any())
            {
                // The leading comma lets the result be appended directly after the scale filter in
                // a chain.
                return "," + string.Join(",", filters);
            }
            return "";
        }

        /// <summary>
        /// 构建FFmpeg完整命令
        /// </summary>
        private static string BuildFFmpegCommand(List<VideoInfoItem> layers, string filterComplex,
            int width, int height, int fps, double duration, string outputFile)
        {
            // Builds the arguments: one input clause per drawable layer in list order, then the
            // graph, mapping, encoding, length and output path.
            List<string> args = new List<string>();
            // Counts inputs only for the log; ffmpeg numbers inputs by the order of the -i clauses
            // added below.
            int inputIndex = 0;

            // 添加输入文件
            foreach (var layer in layers)
            {
                // 音频图层不参与视频合成，跳过处理
                if (layer.layer_type == LayerType.Audio)
                {
                    // Audio layers get no input here and no index in BuildFilterComplex, so both
                    // stay aligned.
                    Loger.info(string.Format("音频图层跳过（不添加为视频输入）: type={0}", layer.layer_type));
                    continue;
                }
                

                // 预处理阶段初步检查：跳过完全超出边界的图层（用于加速判断）
                int layerX = (int)Math.Round(layer.x);
                int layerY = (int)Math.Round(layer.y);
                int layerW = (int)Math.Round(layer.w);
                int layerH = (int)Math.Round(layer.h);
                
                // Used only to mark the log line; off-canvas layers are still added as inputs so
                // that later indices keep matching the graph.
                bool isCompletelyOutside = 
                        layerX >= width || layerY >= height ||
                        layerX + layerW <= 0 || layerY + layerH <= 0;

                // 图片类型 (11, 12, 13, 14, 15, 16)
                if (layer.layer_type == LayerType.Image || IsPhotoType(layer.layer_type))
                {
                    // Example: duration 6 and "a.png" give -loop 1 -t 6 -i "a.png", which repeats
                    // the still image for the whole output.
                    args.Add($"-loop 1 -t {duration} -i \"{layer.url}\"");
                    Loger.info(string.Format("添加图片输入[{0}]: {1}", inputIndex, layer.url) + (isCompletelyOutside ? " (将被跳过)" : ""));
                    inputIndex++;
                }
                // GIF类型 (32)
                else if (layer.layer_type == LayerType.Gif)
                {
                    // -stream_loop -1 repeats the GIF without end; the output's -t stops the
                    // encode.
                    args.Add($"-stream_loop -1 -i \"{layer.url}\"");
                    Loger.info(string.Format("添加GIF输入[{0}]: {1}", inputIndex, layer.url) + (isCompletelyOutside ? " (将被跳过)" : ""));
                    inputIndex++;
                }
                // 视频类型 (21, 25, 25-4)
                else if (IsVideoType(layer.layer_type))
                {
                    // 视频不使用-stream_loop
                    args.Add($"-i \"{layer.url}\"");
                    // Videos are read once from their start; the graph's trim and setpts decide
                    // which part is shown and when.
                    Loger.info(string.Format("添加视频输入[{0}]: {1}", inputIndex, layer.url) + (isCompletelyOutside ? " (将被跳过)" : ""));
                    inputIndex++;

                    
                }
                else
                {
                    // 理论上不应该到达这里
                    Loger.info(string.Format("警告：图层类型在BuildFFmpegCommand中未处理: type={0}, inputIndex={1}", layer.layer_type, inputIndex));
                    // An unrecognised type adds no -i clause here, even though the index advances.
                    inputIndex++;
                }
            }

            // filter_complex（对于所有类型，需要filter_complex来处理时间控制和overlay合成）
            args.Add($"-filter_complex \"{filterComplex}\"");

            // 映射最终输出
            args.Add("-map \"[final]\"");

            // 编码参数
            args.Add("-c:v libx264");
            // Encodes with H.264 preset medium at CRF 23, so quality is held roughly constant and
            // the bitrate varies.
            args.Add("-preset medium");
            // CRF 23 is libx264's default quality level; lower values give larger, sharper files.
            args.Add("-crf 23"); // 使用CRF而不是QP，更好的质量控制
            args.Add("-pix_fmt yuv420p");
            // Uses the unadjusted width and height, so the display aspect follows the requested
            // canvas even when the graph rounded it up to even.
            args.Add($"-aspect {width}:{height}"); // 明确指定宽高比
            // -r sets the output frame rate, and -t below caps the length, which also ends the
            // endlessly looped GIF inputs.
            args.Add($"-r {fps}");

            // 时长限制
            args.Add($"-t {duration}");

            // 覆盖输出
            args.Add($"-y \"{outputFile}\"");

            // Arguments are space-joined into one command line; every path is wrapped in double
            // quotes so spaces in paths survive.
            return string.Join(" ", args);
        }

        /// <summary>
        /// 获取视频文件的实际尺寸（使用ffprobe）
        /// </summary>
        private static Size GetVideoSize(string filePath)
        {
            // Asks ffprobe for the first video stream's width and height as CSV separated by "x".
            // Any failure, timeout or unparsable output gives 0x0, which callers treat as unknown.
            try
            {
                // 构建ffprobe命令
                string probeArgs = $"-v error -select_streams v:0 -show_entries stream=width,height -of csv=s=x:p=0 \"{filePath}\"";
                
                // Standard output is redirected so it can be read after exit, and no window is
                // shown.
                ProcessStartInfo psi = new ProcessStartInfo
                {
                    FileName = FFprobePath,
                    Arguments = probeArgs,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true
                };

                using (Process process = Process.Start(psi))
                {
                    // Waits at most five seconds. If ffprobe is still running, reading ExitCode
                    // next throws, and the catch returns 0x0.
                    process.WaitForExit(5000);
                    // A non-zero exit code, for example a missing file or a file with no video
                    // stream, falls through to 0x0.
                    if (process.ExitCode == 0)
                    {
                        // Trimmed output such as "1920x1080" splits into two integers; anything
                        // else is treated as unknown.
                        string output = process.StandardOutput.ReadToEnd().Trim();
                        // 输出格式: "1920x1080"
                        string[] parts = output.Split('x');
                        // Both parts must parse as integers; otherwise the method falls through to
                        // 0x0.
                        if (parts.Length == 2 && int.TryParse(parts[0], out int width) && int.TryParse(parts[1], out int height))
                        {
                            return new Size(width, height);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Loger.error("获取视频尺寸失败: " + ex.Message);
            }
            // Zero size is the failure value; callers test Width and Height greater than 0 before
            // using it.
            return new Size(0, 0);
        }

        /// <summary>
        /// 获取zIndex数值（用于排序）
        /// zIndex为数字字符串
        /// </summary>
        private static int GetZIndex(string zIndex)
        {
            // Empty, whitespace and non-integer values all count as 0; "-2" parses to -2, so that
            // layer sorts below the defaults and is drawn underneath them.
            if (string.IsNullOrWhiteSpace(zIndex))
                return 0;

            // 尝试解析单个数字
            if (int.TryParse(zIndex, out int result))
                return result;

            // 无法解析时返回0
            return 0;
        }

        /// <summary>
        /// 判断是否为视频类型
        /// </summary>
        private static bool IsVideoType(LayerType layerType)
        {
            // Gif and Image are not included, so callers test those types separately.
            return layerType == LayerType.Video ||
                   layerType == LayerType.VideoLive ||
                   layerType == LayerType.VideoAI ||
                   layerType == LayerType.VideoCutout;
        }

        /// <summary>
        /// 判断是否为图片类型
        /// </summary>
        private static bool IsPhotoType(LayerType layerType)
        {
            // The generic Image type is not included, so callers check LayerType.Image alongside
            // this.
            return layerType == LayerType.PhotoInit ||
                   layerType == LayerType.PhotoAI ||
                   layerType == LayerType.PhotoResult;
        }

        /// <summary>
        /// 判断文件类型
        /// 根据url_init和url进行文件类型判断
        /// </summary>
        public static LayerType GetFileTypeByExtension(string filePath)
        {
            // Numeric codes are checked before extensions, in this order: "2", 201-204 or 231 give
            // VideoLive; "1" or 101-104 give VideoAI; 251-254 give VideoCutout; 12-15 PhotoInit;
            // 16-19 PhotoAI; 11 PhotoResult. Example: "16" gives PhotoAI.
            if (string.IsNullOrEmpty(filePath))
                return LayerType.None;

            // 尝试解析为整数
            int intValue = Program1.ValInt(filePath);

            // 视频类型判断
            if (filePath == "2" || (intValue >= 201 && intValue <= 204))
            {
                // The literal "2" is compared as text, so it matches regardless of what ValInt
                // returns for it.
                return LayerType.VideoLive;
            }
            if (intValue == 231)
            {
                return LayerType.VideoLive;
            }
            // Likewise "1" is compared as text before the 101-104 range is tested.
            if (filePath == "1" || (intValue >= 101 && intValue <= 104))
            {
                return LayerType.VideoAI;
            }
            if (intValue >= 251 && intValue <= 254)
            {
                return LayerType.VideoCutout;
            }

            // 图片类型判断
            if (intValue >= 12 && intValue <= 15)
            {
                // The numeric codes never reach the extension test below, so a code string always
                // yields one of these types.
                return LayerType.PhotoInit;
            }
            if (intValue >= 16 && intValue <= 19)
            {
                return LayerType.PhotoAI;
            }
            if (intValue == 11)
            {
                return LayerType.PhotoResult;
            }

            // 文件扩展名判断
            string ext = Path.GetExtension(filePath).ToLower();

            // 图片扩展名
            string[] imageExts = { ".jpg", ".jpeg", ".png", ".bmp", ".tiff", ".webp" };
            // The extension is lowercased first, so "photo.PNG" gives Image; a name with no
            // extension gives an empty string and falls through to None.
            if (imageExts.Contains(ext))
                return LayerType.Image;
            if (ext == ".gif")
                return LayerType.Gif;

            // 视频扩展名
            string[] videoExts = { ".mp4", ".mov", ".avi", ".wmv", ".flv", ".mkv", ".webm" };
            if (videoExts.Contains(ext))
                return LayerType.Video;

            // 音频扩展名
            string[] audioExts = { ".mp3", ".wav", ".aac", ".ogg", ".wma", ".flac" };
            if (audioExts.Contains(ext))
                return LayerType.Audio;

            // None is returned for empty input and unknown extensions. Such layers get no chain in
            // the graph, and Main1 does not pick them for audio.
            return LayerType.None;
        }

        /// <summary>
        /// Reverses StringToBase64: Base64 text to UTF-8 bytes to string; text that is not Base64
        /// throws a FormatException.
        /// </summary>
        public static string Base64ToString(string input)
        {
            // Main1 relies on this to decode the job path from its only argument.
            byte[] bytes = Convert.FromBase64String(input);
            return Encoding.UTF8.GetString(bytes);
        }

        /// <summary>
        /// Encodes the UTF-8 bytes of the text; for example "ok" becomes "b2s=" and "false" becomes
        /// "ZmFsc2U=".
        /// </summary>
        public static string StringToBase64(string input)
        {
            // UTF-8 keeps the Chinese messages intact for whatever reads the two output lines.
            byte[] bytes = Encoding.UTF8.GetBytes(input);
            return Convert.ToBase64String(bytes);
        }
      

        /// <summary>
        /// 合并视频和声音（使用FFmpeg）
        /// </summary>
        public static bool DoMergeVideoAndAudio(String fileVideo, String fileAudio, String outputFile)
        {
            // Muxes the silent video with the mixed audio into the final path; both inputs must
            // exist before ffmpeg runs.
            try
            {
                Loger.info("开始合并视频和音频");
                Loger.info("视频文件: " + fileVideo);
                Loger.info("音频文件: " + fileAudio);

                // A missing video is logged at info level and a missing audio at error level; both
                // return false.
                if (!File.Exists(fileVideo))
                {
                    Loger.info("视频文件不存在: " + fileVideo);
                    return false;
                }

                if (!File.Exists(fileAudio))
                {
                    Loger.error("音频文件不存在: " + fileAudio);
                    return false;
                }

                // The video stream is copied without re-encoding. The first video stream of input
                // 0 and the first audio stream of input 1 are mapped, the audio is encoded to AAC,
                // and -y overwrites the output.
                string ffmpegArgs = $"-i \"{fileVideo}\" -i \"{fileAudio}\" -c:v copy -c:a aac -map 0:v:0 -map 1:a:0 -y \"{outputFile}\"";

                // Waits up to 120 seconds; success is judged only by the helper's return value,
                // not by checking the output file.
                bool result = PhotoApp.ProcessHelper.CallExe_Hide_LogNone(FFmpegPath, ffmpegArgs, 120000); // 120秒超时

                // Main1 reports a failure here as "音视频合成失败，无法继续" and keeps the intermediates.
                if (!result)
                {
                    Loger.info("视频和音频合并失败");
                    return false;
                }

                Loger.info("视频和音频合并成功: " + outputFile);
                return true;
            }
            catch (Exception ex)
            {
                Loger.error(string.Format("视频和音频合并失败: {0},{1}", ex.Message, ex));
                return false;
            }
        }

        /// <summary>
        /// 视频转GIF（使用FFmpeg两步转换：先生成调色板，再生成GIF）
        /// </summary>
        /// <param name="fileVideo">视频文件</param>
        /// <param name="videoWd">视频宽度</param>
        /// <param name="videoHt">视频高度</param>
        /// <param name="outputFile">输出文件</param>
        /// <param name="gif_resolution">GIF分辨率</param>
        /// <param name="frameRate">频帧率 default: 2</param>
        /// <param name="colorCount">色彩数 default= 3 </param>

        public static bool DoVideoToGif(String fileVideo, int videoWd, int videoHt, String outputFile,
            int gif_resolution = 480, int frameRate = 2, int colorCount = 3)
        {
            // Converts in two ffmpeg passes: build a palette image from the scaled, frame-reduced
            // video, then map the frames onto it. Only the longer side is fixed to gif_resolution.
            try
            {
                Loger.info("开始转换视频为GIF");
                Loger.info("视频文件: " + fileVideo);

                if (!File.Exists(fileVideo))
                {
                    Loger.info("视频文件不存在: " + fileVideo);
                    return false;
                }

                // -1 in ffmpeg's scale filter keeps the aspect ratio on that side. A square source
                // keeps -1:-1 and so keeps its original size.
                int scale_w = -1, scale_h = -1;
                // Example: 1920x1080 with resolution 480 gives scale=480:-1, about 480x270.
                if (videoWd > videoHt)
                {
                    scale_w = gif_resolution; // 480
                }

                // Example: 1080x1920 gives scale=-1:480, a frame 480 high whose width follows the
                // aspect ratio.
                if (videoWd < videoHt)
                {
                    scale_h = gif_resolution;//480
                }

                // 第一步：生成调色板
                string paletteFile = Path.Combine(Path.GetDirectoryName(outputFile), "palette.png");
                // The palette is written as palette.png next to the output file and replaces any
                // file of that name; max_colors limits how many entries it holds.
                string paletteArgs = $"-loglevel error -i \"{fileVideo}\" -vf \"scale={scale_w}:{scale_h},fps={frameRate},palettegen=max_colors={colorCount}\" -y \"{paletteFile}\"";

                // 第二步：使用调色板生成GIF
                string gifArgs = $"-loglevel error -i \"{fileVideo}\" -i \"{paletteFile}\" -filter_complex \"[0:v]scale={scale_w}:{scale_h},fps={frameRate}[v];[v][1:v]paletteuse\" -y \"{outputFile}\"";

                // && short-circuits, so the GIF pass runs only if the palette pass succeeded; each
                // pass has its own 120-second limit.
                bool bret = PhotoApp.ProcessHelper.CallExe_Hide_LogNone(FFmpegPath, paletteArgs, 120000) &&
                            PhotoApp.ProcessHelper.CallExe_Hide_LogNone(FFmpegPath, gifArgs, 120000);

                if (!bret)
                {
                    Loger.info("GIF文件生成失败");
                    return false;
                }

                // 检查输出文件
                if (!File.Exists(outputFile) || new FileInfo(outputFile).Length == 0)
                {
                    // A missing or zero-length GIF counts as failure even when both ffmpeg runs
                    // returned success.
                    Loger.error("GIF文件生成失败");
                    return false;
                }

                Loger.info("视频转换为GIF成功: " + outputFile);
                return true;
            }
            catch (Exception ex)
            {
                Loger.error(string.Format("视频转换为GIF失败: {0},{1}", ex.Message, ex));
                return false;
            }
        }

        /// <summary>
        /// 视频时长四舍五入到10秒
        /// </summary>
        private static int VideoLenRound(double len)
        {
            // Math.Round defaults to rounding halves to even, so 25 gives 20, 35 gives 40 and 14
            // gives 10.
            return (int)((Math.Round(len / 10)) * 10);
        }

        /// <summary>
        /// 使用FFmpeg按比例缩放视频（输出新文件）
        /// 参考：ffmpeg -i '高清.mp4' -preset fast -vf "scale=trunc(iw/2)*2:trunc(ih/2)*2" '高清_清晰度.mp4'
        /// </summary>
        private static void ScaleVideo(String inputVideo, String outputVideo, double scaleRatio)
        {
            // Re-encodes the whole video scaled by scaleRatio, flooring each side to an even
            // number. Example: 960x540 with ratio 2 gives 1920x1080.
            try
            {
                // scale=trunc(iw*0.5/2)*2:trunc(ih*0.5/2)*2  确保最终分辨率是2的倍数
                string scaleArgs = $"-i \"{inputVideo}\" -vf \"scale=trunc(iw*{scaleRatio}/2)*2:trunc(ih*{scaleRatio}/2)*2\" -c:v libx264 -preset medium -crf 23 -y \"{outputVideo}\"";

                // Waits up to 120 seconds; the result is only logged, and the caller finds out
                // through whether the output file exists.
                bool bret = PhotoApp.ProcessHelper.CallExe_Hide_LogNone(FFmpegPath, scaleArgs, 120000); // 120秒超时

                // On failure the full argument string is logged so the ffmpeg call can be rerun by
                // hand.
                if (!bret)
                {
                    Loger.error("视频缩放失败：" + scaleArgs);
                }
                else
                {
                    Loger.info("视频缩放完成");
                }
            }
            catch (Exception ex)
            {
                Loger.error("视频缩放失败: " + ex.Message);
            }
        }

        /// <summary>
        /// 视频原始比例 同分辨率视频最大内嵌
        /// </summary>
        /// <param name="container">视频参数(x,y,w,h) </param>
        /// <param name="content">视频原始尺寸</param>
        /// <returns></returns>
        private static Rectangle GetMaxInnerSize(Rectangle container, Size content)
        {
            // Returns the largest rectangle with the content's aspect ratio that fits in the
            // container, centred on the side with spare room. Content height must be non-zero; the
            // caller ensures that.
            double rContent = (double)content.Width / (double)content.Height;
            double rContainer = (double)container.Width / (double)container.Height;

            int newWidth, newHeight, x, y;
            // Wider content fills the width and is centred vertically; otherwise it fills the
            // height and is centred horizontally.
            if (rContent > rContainer)
            {
                newWidth = container.Width;
                // The size is truncated, and integer division for the offset floors it. Example:
                // 1920x1080 in a 400x400 box at (0,0) gives height 225 and y 87.
                newHeight = (int)(newWidth / rContent);
                x = container.X;
                y = container.Y + (container.Height - newHeight) / 2;
            }
            else
            {
                // Example: a 1080x1920 source in a 400x400 box at (100,50) gives height 400 and
                // width (int)225.0 = 225.
                newHeight = container.Height;
                newWidth = (int)(newHeight * rContent);
                // Continuing that example: x = 100 + (400-225)/2 = 187, giving (187,50,225,400).
                x = container.X + (container.Width - newWidth) / 2;
                y = container.Y;
            }

            // The result always lies inside the container, because truncation only shrinks the
            // computed side.
            return new Rectangle(x, y, newWidth, newHeight);
        }
    }



}
