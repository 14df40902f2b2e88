using System;
using System.Collections.Generic;
using System.IO;

namespace PhotoApp
{
    /// <summary>
    /// The raster (lenticular) step of the background AI flows: the template's "id-ev-api-3d" event, which
    /// runs the local raster tool 3D.exe on the session's pictures.
    /// PrepareBackgroundRasterEvent takes a snapshot of that event when the session is queued: its tool path,
    /// parameters and every input picture are fixed to what they are now (pictures from screen elements
    /// and variables change once the kiosk moves on); only the compose result (file_merge_rst) and the QR
    /// stay to be read when the step runs, after composing. ExecuteBackgroundRaster runs the snapshot for
    /// the queued session through the engine's API handler. Runs of 3D.exe go one at a time under
    /// RasterProcessLock, because each writes the same rst.png beside the tool.
    /// </summary>
    internal static class RasterHelper
    {
        internal static readonly object RasterProcessLock = new object();

        /// <summary>Whether the API of this event is the local raster tool (3D.exe).</summary>
        internal static bool IsRasterApi(param_info pinfo)
        {
            if (pinfo == null || string.IsNullOrWhiteSpace(pinfo.apipath)) return false;
            return string.Equals(Path.GetFileName(pinfo.apipath.Trim()), "3D.exe", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Snapshot of the 3D event for the queued session ginfo. No event: nothing to do (true, null).
        /// On failure the copy made so far is still given back, with the reason in error.
        /// </summary>
        internal static bool PrepareBackgroundRasterEvent(GlobalInfoInst ginfo, do_event_info ev_api3d, Dictionary<int, object> print_param_lst,
            out do_event_info ev_raster, out string error)
        {
            ev_raster = ev_api3d;
            error = string.Empty;
            if (ev_api3d == null) return true;
            try
            {
                ev_raster = StaticTool.DeepCopy(ev_api3d);
                var p = ev_raster.do_event_param;
                if (p == null) return true;
                // The session's composite waits for the raster before it is uploaded (Loop_Upload_Helper.single_upload).
                ginfo.key_val_dict["background-raster-required"] = "true";
                ginfo.key_val_dict["background-raster-state"] = "pending";
                p.apipath = FileNameHelper.GetFmtName(p.apipath, "", ginfo);
                p.val_api_param = FileNameHelper.GetFmtName(p.val_api_param, "", ginfo);
                foreach (var f in p.lst_files_for_api ?? new SourceFileInfo[0])
                {
                    if (f == null || f.val_img_source_type == bg_img_file_type.file_merge_rst || f.val_img_source_type == bg_img_file_type.file_qr)
                        continue;
                    string path = UI_INST.GetImgPathFromType(f.val_img_source_type, f.val_img_path, f.val_img_source_key, f.param_pho_idx, ginfo);
                    path = FileNameHelper.absolutePath(FileNameHelper.GetFmtName(path, "", ginfo));
                    if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
                    {
                        error = "光栅输入图片不存在：" + ev_raster.id + "，" + f.val_img_source_type + "，" + path;
                        return false;
                    }
                    f.val_img_source_type = bg_img_file_type.file_path_normal;
                    f.val_img_path = path;
                }
                if (IsRasterApi(p) && !File.Exists(FileNameHelper.absolutePath(p.apipath)))
                {
                    error = "光栅工具不存在：" + p.apipath;
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                error = "光栅快照准备异常：" + ex.Message;
                Loger.error(ex);
                return false;
            }
        }

        /// <summary>Runs the session's 3D event snapshot (ginfo.aigccache_ev_3d); no snapshot: nothing to do.</summary>
        internal static bool ExecuteBackgroundRaster(GlobalInfoInst ginfo, out string error)
        {
            error = string.Empty;
            var ev = ginfo?.aigccache_ev_3d;
            if (ev == null) return true;
            try
            {
                ev.ginfo = ginfo;
                if (MainWindow.winmain.EVENT_pho_process_by_api(ev, ginfo))
                {
                    ginfo.key_val_dict["background-raster-state"] = "success";
                    return true;
                }
                error = "光栅处理失败：" + ev.id;
            }
            catch (Exception ex)
            {
                error = "光栅处理异常：" + ex.Message;
                Loger.error(ex);
            }
            ginfo.key_val_dict["background-raster-state"] = "failed";
            ginfo.key_val_dict["background-raster-error"] = error;
            return false;
        }
    }
}
