/*
 * Describes one timed layer in a video composition: its source video, mute flag, z-order, parent
 * ids, start and end times, URLs, name, display properties, photo index, tag and layer type.
 */
using PhotoApp.Models;
using System;
using Tool.VMerge;

namespace PhotoApp.Models
{
    // 视频标记信息
    public class VideoLayerActionInfo:ICloneable
    {
        VideoPropertyInfo _property_info;
        /// <summary>
        /// MemberwiseClone copies every field shallowly, and the two reference-type parts are then
        /// replaced with their own clones, so edits to the copy do not reach the source. Reading
        /// property_info here creates an empty VideoPropertyInfo on the source if it had none, so
        /// that check always passes.
        /// </summary>
        public object Clone()
        {
            var r = this.MemberwiseClone() as VideoLayerActionInfo;
            if (videoInfo != null)
                r.videoInfo = videoInfo.Clone() as VideoInfo;
            if (property_info != null)
                r.property_info = property_info.Clone() as VideoPropertyInfo;
            return r;
        }

        public VideoInfo videoInfo { get; set; }
        /// <summary>
        /// 是否静音
        /// </summary>
        public bool muted { get; set; }
        /// <summary>
        /// 层级
        /// </summary>
        public string zIndex { get; set; }
        public string zIndexParent { get; set; }
        
        public string id { get; set; }
        public string idParent { get; set; }
        /// <summary>
        /// 开始时间
        /// </summary>
        public double start { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public double end { get; set; }
        /// <summary>
        /// 视频地址
        /// </summary>
        public string url { get; set; }
        /// <summary>
        /// 视频地址
        /// </summary>
        public string url_init { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// 属性
        /// </summary>
        public VideoPropertyInfo property_info 
        { 
            // Created on first read, so callers never get null from this getter.
            get 
            {
                if (_property_info == null)
                    _property_info = new VideoPropertyInfo();
                return _property_info;
            } 
            set 
            { 
                _property_info = value; 
            } 
        }
        /// <summary>
        /// These two can be set only from inside this assembly.
        /// </summary>
        public int takepho_idx { get; internal set; }
        public string tag { get; internal set; }
        /// <summary>The layer's kind (image, gif, video, …), as ServerVersionHelper.ext_061 filters layers by it.</summary>
        public PhotoApp.Enums.LayerType type { get; set; }
    }
}
