/*
 * Mixes the audio of several source files into one output file with a single ffmpeg command. Each
 * item in layer_lst becomes an ffmpeg input, and ffprobe is run per item to find out whether it
 * has audio and how many channels its first audio stream has. The item is then trimmed to end -
 * start seconds and delayed to start seconds on the timeline, or replaced by stereo silence of
 * that length. All prepared streams go into amix, the result is cut to the output's video_sec, and
 * success means ffmpeg exited with code 0.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Linq;

namespace Tool.VMerge
{
    public static class AudioMerger
    {
        /// <summary>
        /// Returns false, after logging the reason, for a null or empty list, a missing source
        /// file, a nonzero ffmpeg exit code or any exception. An existing output file is
        /// overwritten because of -y.
        /// </summary>
        public static bool DoMergeAudio(VideoInfo param_out_videoinfo, List<VideoInfoItem> layer_lst)
        {
            try
            {
                System.Loger.info("开始合并音频");
                System.Loger.info($"输出文件: {param_out_videoinfo.video_filepath}");

                if (layer_lst == null || layer_lst.Count == 0)
                {
                    System.Loger.error("没有找到音频文件");
                    return false;
                }


                // 构建FFmpeg命令
                var sb = new StringBuilder();
                
                // 添加输入文件
                foreach (var item in layer_lst)
                {
                    // Every file is checked before ffmpeg runs, so a single missing file stops the
                    // whole merge.
                    if (!File.Exists(item.url))
                    {
                        System.Loger.error($"音频文件不存在: {item.url}");
                        return false;
                    }
                    sb.Append($"-i \"{item.url}\" ");
                }

                // 添加filter_complex
                sb.Append("-filter_complex \"");
                // idx walks the items in the same order as the -i loop, so [idx:a] names the audio
                // of the idx-th input file.
                var idx = 0;
                var st_amix_input = new List<string>();

                foreach (var item in layer_lst)
                {
                    var hasAudio = HasAudioStream(item.url);
                    if (hasAudio)
                    {
                        // 获取音频流的声道数
                        int channels = GetAudioChannels(item.url);
                        // adelay takes one delay per channel, separated by '|'. Example: start
                        // 1.5, end 4.0 and 2 channels give delays 1500|1500 and atrim end 2.5, so
                        // the first 2.5 s of the file play from 1.5 s to 4.0 s. The int cast
                        // truncates, so a start of 1.2345 becomes 1234 ms.
                        var delays = string.Join("|", Enumerable.Repeat(((int)(item.start * 1000)).ToString(), channels));
                        var trim_duration = item.end - item.start;
                        sb.Append($"[{idx}:a]atrim=start=0:end={trim_duration},adelay=delays={delays}[a{idx}];");
                    }
                    else
                    {
                        // 对于没有音频流的文件，创建静音音频
                        var trim_duration = item.end - item.start;
                        // The file is still an input, which keeps later indices aligned; only its
                        // audio is replaced by generated silence of the same length.
                        sb.Append($"anullsrc=channel_layout=stereo:sample_rate=44100:duration={trim_duration}[s{idx}];");
                        // 使用默认的延迟值（2个声道）
                        var delays = string.Join("|", Enumerable.Repeat(((int)(item.start * 1000)).ToString(), 2));
                        sb.Append($"[s{idx}]adelay=delays={delays}[a{idx}];");
                    }
                    st_amix_input.Add($"[a{idx}]");
                    idx++;
                }
                sb.Append(string.Join("", st_amix_input));
                // duration=longest keeps the mix running until the last delayed stream ends, and
                // -t then cuts the output at video_sec seconds.
                sb.Append($"amix=inputs={st_amix_input.Count}:duration=longest\"");

                sb.Append($" -t {param_out_videoinfo.video_sec} -y \"{param_out_videoinfo.video_filepath}\"");

                System.Loger.info($"FFmpeg 命令:");
                System.Loger.info(sb.ToString());

                // 执行FFmpeg命令
                var psi = new ProcessStartInfo
                {
                    FileName = AppDomain.CurrentDomain.BaseDirectory + "..\\img2vd\\ffmpeg.exe",
                    Arguments = sb.ToString(),
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true
                };

                // ffmpeg is taken from the img2vd folder beside the application's base directory.
                // Both streams are read asynchronously even though the handlers ignore the lines,
                // because draining them keeps ffmpeg from blocking on a full pipe.
                using (var process = Process.Start(psi))
                {
                    process.OutputDataReceived += (sender, e) => 
                    {
                        if (!string.IsNullOrEmpty(e.Data))
                        {
                        }
                    };
                    process.ErrorDataReceived += (sender, e) => 
                    {
                        if (!string.IsNullOrEmpty(e.Data))
                        {
                        }
                    };

                    process.BeginOutputReadLine();
                    process.BeginErrorReadLine();
                    // The parameterless wait has no time limit and also lets the asynchronous
                    // readers finish before ExitCode is read.
                    process.WaitForExit();

                    if (process.ExitCode != 0)
                    {
                        System.Loger.error($"FFmpeg执行失败，退出码: {process.ExitCode}");
                        return false;
                    }
                }

                System.Loger.info($"音频合并成功: {param_out_videoinfo.video_filepath}");
                return true;
            }
            catch (Exception ex)
            {
                System.Loger.error($"音频合并失败: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Runs ffprobe limited to audio streams, and any text on STDOUT means at least one audio
        /// stream exists. A failure to run ffprobe is logged and counts as no audio, so that item
        /// becomes silence.
        /// </summary>
        private static bool HasAudioStream(string filePath)
        {
            try
            {
                var psi = new ProcessStartInfo
                {
                    FileName = AppDomain.CurrentDomain.BaseDirectory + "..\\img2vd\\ffprobe.exe",
                    Arguments = $"-i \"{filePath}\" -show_streams -select_streams a -loglevel error",
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    CreateNoWindow = true
                };

                using (var process = Process.Start(psi))
                {
                    // STDOUT is read to the end before WaitForExit, so the child cannot stall on a
                    // full pipe. Only STDOUT is redirected, so ffprobe's error text does not enter
                    // output.
                    string output = process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                    return !string.IsNullOrEmpty(output);
                }
            }
            catch (Exception ex)
            {
                System.Loger.error($"检查音频流失败: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Asks ffprobe for the channel count of the first audio stream as a bare number. Output
        /// that does not parse, such as empty text, or any exception gives 2.
        /// </summary>
        private static int GetAudioChannels(string filePath)
        {
            try
            {
                var psi = new ProcessStartInfo
                {
                    FileName = AppDomain.CurrentDomain.BaseDirectory + "..\\img2vd\\ffprobe.exe",
                    Arguments = $"-v error -select_streams a:0 -show_entries stream=channels -of default=noprint_wrappers=1:nokey=1 \"{filePath}\"",
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    CreateNoWindow = true
                };

                using (var process = Process.Start(psi))
                {
                    string output = process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                    
                    if (int.TryParse(output.Trim(), out int channels))
                    {
                        return channels;
                    }
                }
            }
            catch (Exception ex)
            {
                System.Loger.error($"获取声道数失败: {ex.Message}");
            }
            
            // 默认返回2（立体声）
            return 2;
        }
    }
}
