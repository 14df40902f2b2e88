/*
 * Handles the events around an AR preview recording: stopping capture, clearing the cached frames,
 * turning those frames into per-shot videos, restoring the shoot buttons, and producing the
 * e-photo QR link. All of it works on per-shot caches in CameraManager that are keyed by shot
 * index. Non-remote cameras fill video_frames_lst, video_frames_len_lst and video_frames_time_lst,
 * remote cameras fill video_frames_lst_bitmap, and video_wave_lst holds the timestamped audio
 * chunks. The expected order is to stop recording, then encode, and the encoder clears the frame
 * caches only when every shot succeeds; the reset event can wipe them at any time. The QR handler
 * records one EphonumInfo per number and saves a serialised snapshot of the global context under
 * the current merge name.
 */
using Newtonsoft.Json;
using PhotoApp.Data;
using PhotoApp.Models;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Controls.Primitives;
using Path = System.IO.Path;
using Windows.Foundation.Metadata;
using Windows.UI.Notifications;
using System.Net.NetworkInformation;
using PhotoApp.Tool;
using System.Numerics;
using OpenCvSharp;
using PhotoApp.Enums;
namespace PhotoApp.Tool
{
    public static partial class ServerVersionHelper
    {

        /// <summary>
        /// Only flips the shared Record_Going flag and stops the audio recorder; the cached frames
        /// and audio chunks are left in place so a later make-video event can encode them.
        /// </summary>
        internal static bool do_ext_record_stop(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            { 
                // glbinfo is used only for the log prefix in the catch; the recording-type checks
                // read GlobalInfo.Instance whatever is passed.
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                string event_type = ev_info.event_ext_name;
                // For any recording type other than the two AR previews, nothing is touched and
                // the event still reports success.
                if (GlobalInfo.Instance.curr_recording_type != RecordingType.ARPreview 
                    && GlobalInfo.Instance.curr_recording_type != RecordingType.ARSignPreview ) return true;
                CameraManager.Record_Going = false;

                MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_OK, PepeLang.trans("停止 视频录制"));
                // The audio recorder is stopped only when AR audio is enabled in the local config;
                // otherwise video_wave is not touched.
                if (GlobalInfo.Instance.curr_localcfg.enable_ar_audio)
                {
                    CameraManager.video_wave.StopRecording();
                    MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_OK, PepeLang.trans("停止 音频录制"));
                }

              

                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid,
                "发生了异常：" + ex?.ToString() + "," + ex.StackTrace);
            }
            // False is returned only after an exception; every normal path returns true.
            return false;
        }

        /// <summary>
        /// Clears cached preview frames, either for the current shot or for every shot. Which
        /// dictionaries are cleared depends on camera type, because remote cameras cache bitmaps
        /// while the others cache JPEG bytes plus lengths and timestamps.
        /// </summary>
        internal static bool do_ext_reset_video_frames(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                var event_type = ev_info.event_ext_name;


                if (GlobalInfo.Instance.curr_recording_type != RecordingType.ARPreview && GlobalInfo.Instance.curr_recording_type != RecordingType.ARSignPreview) return true;


                // The reset notice goes out before anything is cleared, and only when template
                // updating is enabled at root level.
                if (GlobalInfo.root_enable_update_video_template)
                {
                    MsgManager.PublishMsg(PubMsgType.DoEventCommon, "video_start_reset");
                }

                int curGroup = -1;

                // A negative current index means no shot is selected, so the branches below wipe
                // every shot instead of one.
                curGroup = GlobalInfo.Instance.curr_pho_idx;
                if (GlobalInfo.Instance.Curr_Camera_Type != Camera_Type.Remote)
                {
                    // With curr_pho_idx 2 and no "clearall" in ext_1, only key 2's lists are
                    // emptied; those keys stay in the dictionaries with empty lists.
                    if (curGroup < 0||(ev_info.do_event_param != null && ev_info.do_event_param.ext_1 == "clearall"))
                    {
                        CameraManager.video_frames_lst.Clear();
                        CameraManager.video_frames_len_lst.Clear();
                        CameraManager.video_frames_time_lst.Clear();

                        // Clearing all shots also drops every audio chunk, and the recorder is
                        // reset so it does not carry buffered audio into the next take.
                        CameraManager.video_wave.CancelAndReset();
                        CameraManager.video_wave_lst.Clear();
                    }
                    else
                    {
                        if (CameraManager.video_frames_lst.ContainsKey(curGroup)) CameraManager.video_frames_lst[curGroup].Clear();
                        if (CameraManager.video_frames_len_lst.ContainsKey(curGroup)) CameraManager.video_frames_len_lst[curGroup].Clear();
                        if (CameraManager.video_frames_time_lst.ContainsKey(curGroup)) CameraManager.video_frames_time_lst[curGroup].Clear();

                        // The shot's audio entry is set to null rather than removed; the encoder
                        // treats a null entry as "no audio" when it checks video_wave_lst.
                        if (CameraManager.video_wave_lst.ContainsKey(curGroup)) CameraManager.video_wave_lst[curGroup] = null;
                        CameraManager.video_wave.CancelAndReset();
                    }
                }
                else
                {

                    if (curGroup < 0 || (ev_info.do_event_param != null && ev_info.do_event_param.ext_1 == "clearall"))
                    {
                        // Each bitmap is disposed before the dictionary is cleared, since clearing
                        // alone would only drop the references.
                        foreach (var kvb in CameraManager.video_frames_lst_bitmap)
                        {
                            foreach (var tmpbmp in kvb.Value)
                                tmpbmp.Dispose();
                        }
                        CameraManager.video_frames_lst_bitmap.Clear();
                        CameraManager.video_wave_lst.Clear();

                    }
                    else
                    {
                        // In remote mode the audio entry is nulled only when a bitmap list exists
                        // for the shot, and this branch leaves video_frames_time_lst and the audio
                        // recorder as they are.
                        if (CameraManager.video_frames_lst_bitmap.ContainsKey(curGroup))
                        {
                            foreach (var tmpbmp in CameraManager.video_frames_lst_bitmap[curGroup])
                                tmpbmp.Dispose();
                            CameraManager.video_frames_lst_bitmap[curGroup].Clear();
                            CameraManager.video_wave_lst[curGroup] = null;
                        }
                    }

                }   
                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid,
                "发生了异常：" + ex?.ToString() + "," + ex.StackTrace);
            }
            return false;
        }

        /// <summary>
        /// Only the plain AR preview uses this path. It returns true whether or not encoding
        /// worked; only the "video-cut-done-capture" notice, sent without waiting and with an empty
        /// path, depends on the result.
        /// </summary>
        internal static bool do_ext_make_video_fromframescache(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                var event_type = ev_info.event_ext_name;


                if (GlobalInfo.Instance.curr_recording_type != RecordingType.ARPreview) return true;
                var doRs = _do_make_video_fromframescache();
                if (doRs)
                {
                    var filepath = "";
                    MsgManager.PublishMsgToSubscriber_NoWait("video-cut-done-capture", filepath,"");
                }
                return true;

            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid,
                "发生了异常：" + ex?.ToString() + "," + ex.StackTrace);
            }
            return false;


        }
        /// <summary>
        /// The going flag makes a second call return false at once while a run is in progress. The
        /// flag is set inside the try, so the finally clears it on every exit, including the early
        /// returns for a wrong recording type or a missing cut file.
        /// </summary>
        internal static bool do_ext_make_video_fromframescache_arsign(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            if (do_ext_make_video_fromframescache_arsign_going) return false;
            try
            {
                do_ext_make_video_fromframescache_arsign_going = true;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                var event_type = ev_info.event_ext_name;

                if (GlobalInfo.Instance.curr_recording_type != RecordingType.ARSignPreview) return true;

                var doRs = _do_make_video_fromframescache();
                if (doRs)
                {
                    // After encoding, the shot index is reset to 0, and the paths below use suffix
                    // "-1", which matches the encoder's naming of key 0 as "-cut-1".
                    GlobalInfo.Instance.curr_pho_idx = 0;
                    string curVideoSuffix = "mp4";
                    // Cache folder and merge name are resolved against glbinfo, so they name the
                    // same files the encoder wrote through the global context.
                    string tmp_cache_dir = FileNameHelper.absolutePath(FileNameHelper.GetFmtName("{cache-dir-name}", "", glbinfo));
                    string tmp_mergename = FileNameHelper.GetFmtName("{mergename}", "", glbinfo);

                    string pho_ai_input_videopath = tmp_cache_dir + @"\video\init\" + tmp_mergename + "-full-1." + curVideoSuffix;
                    string pho_ai_input_videopath_cut = tmp_cache_dir + @"\video\cut\" + tmp_mergename + "-cut-1." + curVideoSuffix;

                    string pho_ai_input_videopath_firstframe = tmp_cache_dir + @"\video\frame\" + tmp_mergename + "-frame-first.JPG";
                    string pho_ai_input_videopath_lastframe = tmp_cache_dir + @"\video\frame\" + tmp_mergename + "-frame-last.JPG";
                    string pho_ai_input_videopath_firstframe_thumb = tmp_cache_dir + @"\video\frame\" + tmp_mergename + "-frame-first-thumb.JPG";
                    string pho_ai_input_videopath_lastframe_thumb = tmp_cache_dir + @"\video\frame\" + tmp_mergename + "-frame-last-thumb.JPG"; ;
                    // One path from each of the init, cut and frame folders is passed; the
                    // last-frame and thumbnail files share the frame folder.
                    FileNameHelper.CheckDir(pho_ai_input_videopath);
                    FileNameHelper.CheckDir(pho_ai_input_videopath_cut);
                    FileNameHelper.CheckDir(pho_ai_input_videopath_firstframe);
                    // This rebuilds each name from the text before its last dot plus the suffix.
                    // With the suffix already "mp4", "...-full-1.mp4" comes back unchanged.
                    pho_ai_input_videopath = pho_ai_input_videopath.Substring(0, pho_ai_input_videopath.LastIndexOf(".")) + "." + curVideoSuffix;
                    pho_ai_input_videopath_cut = pho_ai_input_videopath_cut.Substring(0, pho_ai_input_videopath_cut.LastIndexOf(".")) + "." + curVideoSuffix;

                    // When no template step wrote the final cut file, the encoder's own output is
                    // used instead, for example "...-cut-1.init.mp4" for "...-cut-1.mp4".
                    if (!File.Exists(pho_ai_input_videopath_cut))
                    {
                        string pho_ai_input_videopath_cut_init = pho_ai_input_videopath_cut.Substring(0, pho_ai_input_videopath_cut.LastIndexOf(".")) + ".init." + curVideoSuffix;
                        if (File.Exists(pho_ai_input_videopath_cut_init))
                            File.Copy(pho_ai_input_videopath_cut_init, pho_ai_input_videopath_cut, true);
                    }
                    // Without a cut video there is nothing to hand on, so the AR sign flow stops
                    // here and reports false.
                    if (!File.Exists(pho_ai_input_videopath_cut))
                    {
                        Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, 
                            "视频帧合成视频缺失，无法继续处理ar签视频");
                        return false;
                    }
                    // The cut video is copied over the init "full" path, so both video arguments
                    // below hold the same file; the frame and thumbnail paths are passed on
                    // without being created here.
                    File.Copy(pho_ai_input_videopath_cut, pho_ai_input_videopath, true);
                    CameraManager.After_VideoCapturedMain_Preview(pho_ai_input_videopath, 
                        pho_ai_input_videopath_cut, pho_ai_input_videopath_firstframe, 
                        pho_ai_input_videopath_lastframe,
                        pho_ai_input_videopath_firstframe_thumb,
                        pho_ai_input_videopath_lastframe_thumb);
                }
                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid,
                "发生了异常：" + ex?.ToString() + "," + ex.StackTrace);
            }
            finally
            {
                do_ext_make_video_fromframescache_arsign_going = false;
            }
            return false;


        }


        /// <summary>
        /// Turns cached frames (and matching audio, if any) into one video per shot under the cut
        /// folder. It returns false when one shot fails to encode or fails its template, and in
        /// that case the frame caches are kept. An exception inside one shot is logged and the run
        /// ends with false in the same way.
        /// </summary>
        internal static bool _do_make_video_fromframescache()
        {

            try
            {
                MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_OK, PepeLang.trans("开始视频合成.."));
                try
                {
                    // 定义列表来存储每个组的输出文件路径和文件名
                    var outputPaths = new List<string>();
                    var groupNames = new List<string>();
                    var outputPathsFail = new List<string>();
                    // Holds one flat byte buffer per shot with its JPEG frames placed end to end.
                    // In non-remote mode the entries are the same list objects held in
                    // video_frames_lst, not copies.
                    Dictionary<int, List<byte>> video_frames_lst_copy = new Dictionary<int, List<byte>>();
                 

                    if (GlobalInfo.Instance.Curr_Camera_Type != Camera_Type.Remote)
                    {
                        foreach (var kv in CameraManager.video_frames_lst)
                            video_frames_lst_copy.Add(kv.Key, kv.Value);
                    }
                    else
                    {
                        
                        // Remote bitmaps are compressed to JPEG at quality 100, and each frame's
                        // byte count replaces the shot's length list. For example, frames of
                        // 40000, 41000 and 39500 bytes give a 120500-byte buffer and lengths
                        // [40000, 41000, 39500].
                        foreach (var kv in CameraManager.video_frames_lst_bitmap)
                        {
                            video_frames_lst_copy[kv.Key] = new List<byte>();
                            CameraManager.video_frames_len_lst[kv.Key] = new List<int>();
                            foreach (var tmpbmp in kv.Value)
                            {
                                var tmpjpg = tmpbmp.CompressImageJPG(100);
                                video_frames_lst_copy[kv.Key].AddRange(tmpjpg);
                                CameraManager.video_frames_len_lst[kv.Key].Add(tmpjpg.Length);
                            }
                        }

                    }

                    // Frame rate per shot is frame count divided by the seconds between the first
                    // and last timestamp, so 90 frames over 3.0 s give 30. Every shot key needs at
                    // least one timestamp, because First and Last throw on an empty or missing
                    // list, and that throw ends the whole run in the outer catch.
                    var sec_lst = new List<double>();
                    foreach (var kv in video_frames_lst_copy)
                    {
                        TimeSpan timeDifference = CameraManager.video_frames_time_lst[kv.Key].Last() - CameraManager.video_frames_time_lst[kv.Key].First();
                        var sec = CameraManager.video_frames_len_lst[kv.Key].Count / timeDifference.TotalSeconds;
                        sec_lst.Add(sec);
                    }


                    int x = 0;
                    foreach (var kv in video_frames_lst_copy)
                    {

                        // One rate is used for every shot: the mean of all shots rounded up, so
                        // [29.4, 30.2] averages 29.8 and becomes 30.
                        var sec = (int)Math.Ceiling(sec_lst.Average());
                        x++;
                        // A shot that is no longer in the live cache for the current camera type
                        // is skipped. The same check is repeated after the audio export and after
                        // encoding.
                        if (!((GlobalInfo.Instance.Curr_Camera_Type != Camera_Type.Remote && CameraManager.video_frames_lst.ContainsKey(kv.Key)) ||
                            (GlobalInfo.Instance.Curr_Camera_Type == Camera_Type.Remote && CameraManager.video_frames_lst_bitmap.ContainsKey(kv.Key))))
                            continue;
                        // Names use key + 1, so key 0 gives "-cut-1.avi" as the intermediate,
                        // "-cut-1.init.mp4" from the encoder, "-cut-1.mp4" as the final file, and
                        // "{mergename}-1.wav" in the init folder.
                        var outputPath = FileNameHelper.absolutePath(FileNameHelper.GetFmtName(
                            @"{cache-dir-name}\video\cut\{mergename}-cut-" + (kv.Key + 1) + ".avi"));
                        var curVideoSuffix = "mp4";

                        var outputPath_fmt = FileNameHelper.absolutePath(FileNameHelper.GetFmtName(
                            @"{cache-dir-name}\video\cut\{mergename}-cut-" + (kv.Key + 1) + "." + curVideoSuffix));

                        var outputPath_fmt_init = FileNameHelper.absolutePath(FileNameHelper.GetFmtName(
                            @"{cache-dir-name}\video\cut\{mergename}-cut-" + (kv.Key + 1) + ".init." + curVideoSuffix));
                        var pho_ai_input_videopath_audio = FileNameHelper.absolutePath(FileNameHelper.GetFmtName(
                            @"{cache-dir-name}\video\init\{mergename}-" + (kv.Key + 1) + ".wav"));
                        var curVideoFileName = outputPath_fmt.Split('\\').Last();
                        var curVideoFileNameAudio = pho_ai_input_videopath_audio.Split('\\').Last();
                        // Outputs from an earlier run are deleted first, so later File.Exists
                        // checks, here and in the AR sign handler, reflect only this run.
                        StaticTool.Try_Delete(outputPath_fmt);
                        StaticTool.Try_Delete(outputPath_fmt_init);
                        StaticTool.Try_Delete(pho_ai_input_videopath_audio);
                        FileNameHelper.CheckDir(outputPath);

                        try
                        {
                            Loger.info("开始合成第 " + (kv.Key + 1) + " 张拍照的视频");
                            // The frames go to one buffer file and their byte counts, in order and
                            // comma-separated, go to a second file; the lengths are what separate
                            // the JPEGs inside the single buffer.
                            string inputsavePath = AppDomain.CurrentDomain.BaseDirectory + $"tmp.bs";
                            string inputlengthPath = AppDomain.CurrentDomain.BaseDirectory + $"tmp.bs.len";
                            File.WriteAllBytes(inputsavePath, kv.Value.ToArray());
                            File.WriteAllText(inputlengthPath, string.Join(",", CameraManager.video_frames_len_lst[kv.Key]));
                            // The recorder is stopped before its chunks are read, so no new chunk
                            // arrives while this shot's audio is being collected.
                            CameraManager.video_wave.StopRecording();
                            // Audio is exported only when the shot has an entry with at least one
                            // non-empty chunk; otherwise no wav is written and encoding goes on
                            // with the audio path anyway.
                            if (CameraManager.video_wave_lst != null && CameraManager.video_wave_lst.ContainsKey(kv.Key)
                                && CameraManager.video_wave_lst[kv.Key] != null
                                && CameraManager.video_wave_lst[kv.Key].Values.Any(a => a != null && a.Length > 0))
                            {
                                // Chunks are kept from the first frame's time to 100 ms after the
                                // last. Frames from 10:00:00.000 to 10:00:03.000 keep chunks
                                // stamped 10:00:00.000 through 10:00:03.100, both ends included.
                                DateTime startTime = CameraManager.video_frames_time_lst[kv.Key].First();
                                DateTime endTime = CameraManager.video_frames_time_lst[kv.Key].Last();
                                endTime = endTime.AddMilliseconds(100);
                                Dictionary<DateTime, byte[]> eneorymap = CameraManager.video_wave_lst[kv.Key];
                                List<byte> wavebytes = new List<byte>();
                                // These two track the first and last chunk actually used, only for
                                // the log line. If no chunk falls in the window, they stay at
                                // MaxValue and MinValue.
                                DateTime minii = DateTime.MaxValue;
                                DateTime maxii = DateTime.MinValue;
                                foreach (var kii in eneorymap.Keys)
                                {
                                    if (kii < startTime)
                                    {
                                        continue;
                                    }
                                    if (kii > endTime)
                                    {
                                        continue;

                                    }
                                    // Chunks are appended in the order the dictionary enumerates
                                    // its keys; they are not sorted here.
                                    wavebytes.AddRange(eneorymap[kii]);
                                    if (kii < minii) minii = kii;
                                    if (kii > maxii) maxii = kii;

                                }
                                Loger.info("视频" + curVideoFileName + "的有效时间段为：" + startTime.ToString("HH:mm:ss.fffff") + "~" + endTime.ToString("HH:mm:ss.fffff") + ";对应的音频时间段为：" + minii.ToString("HH:mm:ss.fffff") + "~" + maxii.ToString("HH:mm:ss.fffff"));
                                var eneory = wavebytes.ToArray();
                                // A failed wav write is only reported; the video is still encoded.
                                var writera = CameraManager.video_wave.BytesToWaveFile(eneory, pho_ai_input_videopath_audio);
                                if (writera)
                                {
                                    MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_OK, PepeLang.trans("成功存储音频：") + curVideoFileNameAudio);
                                }
                                else
                                {
                                    MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Error, PepeLang.trans("失败存储音频：") + curVideoFileNameAudio);
                                }
                            }

                            if (!((GlobalInfo.Instance.Curr_Camera_Type != Camera_Type.Remote && CameraManager.video_frames_lst.ContainsKey(kv.Key)) ||
                            (GlobalInfo.Instance.Curr_Camera_Type == Camera_Type.Remote && CameraManager.video_frames_lst_bitmap.ContainsKey(kv.Key))))
                                continue;


                            string stdoutlog = "";
                            Loger.info("开始合成：" + outputPath);
                            MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_OK, PepeLang.trans("开始合成：") + curVideoFileName);
                             // The encoder gets the buffer and length files, the rounded frame
                             // rate, the .avi intermediate, the .init.mp4 target and the wav path,
                             // and returns its console output in stdoutlog.
                             var doRs = do_imgs_2_video(inputsavePath, inputlengthPath, sec, outputPath, outputPath_fmt_init, pho_ai_input_videopath_audio, out stdoutlog);
                            // The intermediate .avi and both temp files are removed whether
                            // encoding worked or not, and a failed delete is ignored.
                            foreach (var path in new string[] { outputPath, inputsavePath, inputlengthPath })
                                if (File.Exists(path))
                                {
                                    try
                                    {
                                        StaticTool.Try_Delete(path);
                                    }
                                    catch (Exception ex)
                                    {

                                    }
                                }
                            if (!((GlobalInfo.Instance.Curr_Camera_Type != Camera_Type.Remote && CameraManager.video_frames_lst.ContainsKey(kv.Key)) ||
                           (GlobalInfo.Instance.Curr_Camera_Type == Camera_Type.Remote && CameraManager.video_frames_lst_bitmap.ContainsKey(kv.Key))))
                                continue;

                            if (doRs)
                            {
                                //添加正确的合成视频
                                if (GlobalInfo.enable_video_template)
                                {
                                    var new_uploaded = new ReportArInfo();
                                    var new_rowRawVideoInputJsonInfo = new Dictionary<int, string>();
                                    new_rowRawVideoInputJsonInfo[0] = outputPath_fmt_init;
                                    // The effect number from "slt-effect-no" is made zero-based,
                                    // so "3" becomes 2. The template reads the .init.mp4 as input
                                    // 0 and writes the final .mp4.
                                    doRs = VideoUploadHelper.merge_video_local_ar_normal_template(GlobalInfo.curr_photype,
                                                FileNameHelper.GetFmtName("{key:curr-ai-style-param-name}"),
                                                 FileNameHelper.GetFmtName("{mergename}"),
                                                StaticTool.ValInt(FileNameHelper.GetFmtName("{key:slt-effect-no}")) - 1,
                                "", "",
                                false, new_rowRawVideoInputJsonInfo,
                                "",
                                outputPath_fmt, ref new_uploaded, out stdoutlog, true, outputPath_fmt_init);
                                    if (!doRs)
                                    {
                                        Loger.error(" 对预览录制后的确认视频进行模板合成的时候失败！");
                                        // A template failure ends the whole run at once, and later
                                        // shots are not attempted.
                                        return false;
                                    }
                                }
                                else
                                {
                                    // Without templates, the encoder output is copied to the final
                                    // name only if no final file exists; the .init.mp4 copy is
                                    // kept, and the AR sign handler can fall back on it.
                                    if (!File.Exists(outputPath_fmt) && File.Exists(outputPath_fmt_init))
                                    {
                                        File.Copy(outputPath_fmt_init, outputPath_fmt);
                                    }
                                }

                                groupNames.Add(curVideoFileName);
                                outputPaths.Add(outputPath_fmt);
                                Loger.info("成功合成：" + curVideoFileName);
                                MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_OK, PepeLang.trans("合成成功：") + curVideoFileName);
                            }
                            else
                            {
                                // The first shot that fails to encode stops the run, and the
                                // encoder's console output goes to the log.
                                outputPathsFail.Add(curVideoFileName);
                                Loger.info("失败合成：" + curVideoFileName + ":" + stdoutlog);
                                MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Error, PepeLang.trans("合成失败：") + curVideoFileName);
                                return false;
                            }
                        }
                        catch (Exception ex)
                        {
                            outputPathsFail.Add(curVideoFileName);
                            Loger.error("视频合成发生了异常：" + ex?.ToString());
                            return false;
                        }
                    }
                    // Only non-remote frames and lengths are cleared here; video_frames_time_lst
                    // and video_wave_lst keep their contents until a reset event.
                    CameraManager.video_frames_lst.Clear();
                    CameraManager.video_frames_len_lst.Clear();
                    // The bitmaps are freed only once every shot has been built, so a failed run
                    // can still encode them again.
                    foreach (var kvb in CameraManager.video_frames_lst_bitmap)
                    {
                        foreach (var tmpbmp in kvb.Value)
                            tmpbmp.Dispose();
                    }
                    CameraManager.video_frames_lst_bitmap.Clear();
                    return true;
                }
                catch (Exception ex)
                {
                    // Failures while building the buffers or computing frame rates land here and
                    // are shown in the UI. The outer catch only logs, for example when the opening
                    // message itself throws.
                    MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Error, PepeLang.trans("合成视频异常:") + ex.Message);

                    Loger.error("视频合成异常：" + ex?.ToString());
                    return false;
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
            return false;
        }

       

        /// <summary>
        /// For every screen name in ScreenNamePreArr, shows that screen's shoot item and hides its
        /// retake and next items. A name missing from solu_code_item_dict throws, which is logged
        /// and returns false; screens already updated stay updated.
        /// </summary>
        internal static async Task<bool> do_ext_goto_pho_when_aigc_error(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                var event_type = ev_info.event_ext_name;
                foreach (var sname in GlobalInfo.ScreenNamePreArr)
                {
                    await UI_INST_Uwp.SetPropertyValue_With_Visible(MainWindow.solu_code_item_dict[sname + "real_1_pho"], p_item_visible, true);

                    await UI_INST_Uwp.SetPropertyValue_With_Visible(MainWindow.solu_code_item_dict[sname + "real_1_pho-re"], p_item_visible, false);
                    await UI_INST_Uwp.SetPropertyValue_With_Visible(MainWindow.solu_code_item_dict[sname + "real_1_next"], p_item_visible, false);
                }
                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid,
                  "发生了异常：" + ex?.ToString() + "," + ex.StackTrace);
            }
            return false;
        }


        /// <summary>
        /// Produces the QR link and e-photo number for the current group, either locally or from
        /// the platform, and records them.
        /// </summary>
        internal static bool do_ext_get_ephoto_qr(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {

                string vEphotoPhoNum = "";
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                // The number is cleared first, so any path that produces no QR leaves
                // curr_ephoto_phonumb empty.
                glbinfo.curr_ephoto_phonumb = "";
                // A null event is replaced with an empty one, so the space_name lookup further
                // down still has a value to pass through ValStr.
                if (ev_info == null) ev_info = new do_event_info();
                var event_type = ev_info.event_ext_name;
                // With QR disabled, the method succeeds without producing anything.
                if (GlobalInfo.Instance.pho_group_set_filename.qr_enable == false) return true;
                var ai_style_name = FileNameHelper.GetFmtName("{key:curr-ai-style-param-name}", "", glbinfo);
                var slt_effect_no = StaticTool.ValInt(FileNameHelper.GetFmtName("{key:slt-effect-no}", "", glbinfo)) - 1;
                var curAllStyleNames = GlobalInfo.get_plat_style_taskname(new List<string>() { ai_style_name });


                vEphotoPhoNum = "";
                string vLocalOuT = "";
                string vMsg = "";
                bool currPortrait = GlobalInfo.plat_is_screen_hor;
                bool upOk = false;
                // Only the exact value "1" selects the platform request; any other value, or no
                // value, uses the local mode.
                bool enable_qr_online = CfgHelper.GetCommonSetVal("enable-qr-online", "") == "1";
                if (!enable_qr_online)
                {
                    // In local mode, the number is the group uid and the link is the configured
                    // prefix followed by that uid. A blank prefix marks the result as failed, so
                    // nothing is recorded.
                    upOk = true;
                    vEphotoPhoNum = glbinfo.curr_group_uid;
                    string qr_prefix = CfgHelper.url_qr_init;
                    vLocalOuT = qr_prefix + glbinfo.curr_group_uid;
                    Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid,
                        "二维码生成模式：本地,二维码路径：" + vLocalOuT);
                    if (string.IsNullOrWhiteSpace(qr_prefix))
                    {
                        Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid,
                            "在本地二维码模式下，未检测到有效的二维码前缀！");
                        upOk = false;
                    }
                }
                else
                {
                    Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid,
                        "二维码生成模式：从平台请求");
                    string nfcH5URL, vQrCode;
                    // A new GUID is sent with each platform request, and the link, number, message
                    // and NFC outputs come back through out parameters.
                    upOk = PlatHelper.GetEPhotoQr(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), glbinfo.curr_group_uid,
                        currPortrait, "", "", curAllStyleNames, System.Guid.NewGuid().ToString(),
                         ai_style_name, slt_effect_no, false,
                           out vLocalOuT, out vEphotoPhoNum, out vMsg, out nfcH5URL, out vQrCode);
                }
                // Both success and a non-blank link are needed. Otherwise the method still returns
                // true, but with no number set and nothing recorded.
                if (upOk && !string.IsNullOrWhiteSpace(vLocalOuT))
                {

                    Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid,
                        PepeLang.trans("生成了二维码：") + vLocalOuT);

                    MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_OK, PepeLang.trans("生成了二维码：") + vLocalOuT);
                    var mergeName = FileNameHelper.GetFmtName("{mergename}", "", glbinfo);
                    glbinfo.curr_ephoto_phonumb = vEphotoPhoNum;

                    // 确保EphonumInfo字典已初始化
                    if (GlobalInfo.ephonum_info_dict == null)
                        GlobalInfo.ephonum_info_dict = new Dictionary<string, EphonumInfo>();


                    // cut is true only when a print style for this space matches the AI style and
                    // has cut_type above 0; with no match, the null-conditional gives null and the
                    // comparison is false.
                    var cut = GlobalInfo.curr_print_style_lst[StaticTool.ValStr(ev_info.space_name)].FirstOrDefault(a=> a.aistyle_id == ai_style_name)?.cut_type > 0;

                    // An existing record for the same number is kept unchanged, so a repeated call
                    // reuses the first record's style, links and merge name.
                    if (!GlobalInfo.ephonum_info_dict.ContainsKey(vEphotoPhoNum))
                    {

                        GlobalInfo.ephonum_info_dict[vEphotoPhoNum] = new EphonumInfo()
                        {
                            AiStyle = ai_style_name,
                            AiStyleName = curAllStyleNames,
                            SltEffectIdx = slt_effect_no,
                            EphoNum = vEphotoPhoNum,
                            QR = vLocalOuT,
                            NfcH5Url = CfgHelper.GetNfcH5AlbumUrl(vLocalOuT, glbinfo.curr_group_uid),
                            qiniu_url_lst = new Dictionary<int, string>(),
                            mergename = mergeName,
                            group_uid_upload = glbinfo.curr_group_uid,
                            paydone_ticketcode = glbinfo.curr_paydone_ticketcode,
                            pho_type = glbinfo.curr_photype,
                            pho_count_sum = StaticTool.ValInt(StaticTool.Get(glbinfo.key_val_dict, "aitask-target-pho-count-sum")),
                            recording_type = glbinfo.curr_recording_type.GetHashCode(),
                            cut = cut

                        };
                    }
                    // The snapshot always points at the record stored in the dictionary, whether
                    // it was just created or already there.
                    glbinfo.ephonum_info_snapshot = GlobalInfo.ephonum_info_dict[vEphotoPhoNum];
                    Loger.info($"电子相册身份快照已保存：mergename={mergeName}，businessTaskId={glbinfo.curr_group_uid}，qrUrl={GlobalInfo.ephonum_info_dict[vEphotoPhoNum].QR}，nfcH5Url={GlobalInfo.ephonum_info_dict[vEphotoPhoNum].NfcH5Url}，ephonum={vEphotoPhoNum}");

                    try
                    {
                        // The serialised context is stored under the merge name, and the save runs
                        // in the background without being awaited. The catch covers only
                        // serialisation and starting the task, not the save itself.
                        PhoContextCache.groupno_ginfo_dict_cache[mergeName] = ImgHelper.ToJsonStr(glbinfo, Formatting.None, 3);
                        _ = Task.Run(PhoContextCache.groupno_ginfo_dict_cache_save);
                    }
                    catch (Exception ex)
                    {
                        Loger.error("持久化电子相册身份快照失败：" + ex?.ToString());
                    }


                    // A pending upload task for this merge name gets the number. It is removed
                    // from the list only once it has no files left.
                    var _tmpItem = glbinfo.Mp4UploadTaskList?.FirstOrDefault(a => a.mergename == mergeName);
                    if (_tmpItem != null)
                    {
                        _tmpItem.epho_num = vEphotoPhoNum;
                        if (_tmpItem.task_files.Count == 0)
                        {
                            if (!string.IsNullOrWhiteSpace(_tmpItem.epho_num))
                            {
                                glbinfo.Mp4UploadTaskList.Remove(_tmpItem);
                                var enable_ar_record_gen_in_server = CfgHelper.GetCommonSetVal("enable-ar-record-gen-in-server", "") == "1";
                                if (enable_ar_record_gen_in_server)
                                {
                                    Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid,
                                             "准备请求服务器合成ar视频");
                                    // The server request's result is only reported in the UI and
                                    // the log; the method returns true either way.
                                    upOk = PlatHelper.Get_QiniuUploadInitAndMp4Finish(_tmpItem.mergename, _tmpItem.epho_num, _tmpItem.epho_num, out vMsg);
                                    if (upOk)
                                    {
                                      

                                        MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_OK, PepeLang.trans("已上报，视频合成已就绪"));
                                        Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid,
                                             "已上报，视频合成已就绪");
                                    }
                                    else
                                    {
                                        MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Error, PepeLang.trans("上报失败，视频合成就绪"));
                                        Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid,
                                             "上报失败，视频合成就绪");
                                    }

                                }
                                else
                                {
                                    upOk = true;
                                    Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid,
                                             "当前为本地合成模式，跳过对服务器的请求");
                                }
                            }

                        }
                    }
                    return true;

                }


                return true;

            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid,
                  "发生了异常：" + ex?.ToString() + "," + ex.StackTrace);
            }
            return false;

        }
    }
}
