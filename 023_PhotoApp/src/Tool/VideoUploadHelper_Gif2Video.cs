using System;
using System.IO;
using Newtonsoft.Json;
using PhotoApp.ModelsServer;

namespace PhotoApp.Tool
{
    /// <summary>
    /// GIF-to-video for templates with GIF layers: the output format (common setting
    /// "tmplt_gif_to_video_fmt", mp4 unless set to gif), and the print's layer document saved at
    /// cache\gifvideo\&lt;mergename&gt;.data, which _Step_VideoMaker_Gif2Video reads to place the layers.
    /// </summary>
    internal static class VideoUploadHelper_Gif2Video
    {
        internal static Gif2VdFmt Fmt_Gif_To_Video()
        {
            return Enum.TryParse(CfgHelper.GetCommonSetVal("tmplt_gif_to_video_fmt", "mp4"), true, out Gif2VdFmt fmt) ? fmt : Gif2VdFmt.mp4;
        }

        internal static void SavePrtData(string mergename, uiitem_base view)
        {
            try
            {
                var file = AppDomain.CurrentDomain.BaseDirectory + "cache\\gifvideo\\" + mergename + ".data";
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllText(file, JsonConvert.SerializeObject(view));
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
    }
}
