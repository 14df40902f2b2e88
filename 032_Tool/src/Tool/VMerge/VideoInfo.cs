/*
 * Plain data holders for a video merge: VideoInfo carries output-wide settings such as duration,
 * size, frame rate and GIF options, and its allLayers list holds one VideoInfoItem per layer with
 * placement, rotation, scale, timing, source and stacking fields.
 */
using System.Collections.Generic;
using PhotoApp.Enums;

namespace Tool.VMerge
{
   public partial class VideoInfo
    {
        public string ratio { get; set; }
        public string resolution { get; set; }
        public string video_filepath { get; set; }

        public double video_sec { get; set; }

        public int video_width { get; set; }
        public int video_height { get; set; }
        public int video_framerate { get; set; }
        public int gif_resolution { get; set; }
        public int gif_framerate { get; set; }
        public int gif_colorcount { get; set; }
        public List<VideoInfoItem> allLayers { get; set; }
    }

    public class VideoInfoItem
    {

        /// <summary>
        /// Starts as true rather than the bool default of false, so an item built without assigning
        /// this property reports true.
        /// </summary>
        private bool _video_resize_to_fit_selfscale = true;
        public bool video_resize_to_fit_selfscale { get => _video_resize_to_fit_selfscale; set => _video_resize_to_fit_selfscale = value; }
        public double rotate { get; set; }
        /// <summary>
        /// Starts at 1.0 rather than 0, so an item whose scale is never assigned keeps 1.0 instead
        /// of zero.
        /// </summary>
        private double _scale = 1.0;
        public double scale { get => _scale; set => _scale = value; }
        public bool muted { get; set; }
        public string zIndex { get; set; }
        public string zIndexParent { get; set; }
        public string id { get; set; }
        public string idParent { get; set; }
        public double start { get; set; }
        public double end { get; set; }
        public string url { get; set; }
        public string url_init { get; set; }
        public string name { get; set; }
        public double x { get; set; }
        public double y { get; set; }
        public double w { get; set; }
        public double h { get; set; }

        /// <summary>
        /// These three have internal setters: code outside this assembly can read them, but only
        /// code inside it can assign them.
        /// </summary>
        public int w_videoinit {  get;internal set; }
        public int h_videoinit {  get;internal set; }
        public LayerType layer_type {  get; internal set; }
    }
}
