/*
 * A video layer track: its id, its mute flag and the timed actions placed on it.
 */
using PhotoApp.Models;
using System.Collections.Generic;

namespace PhotoApp.Models
{
    public class VideoLayerInfo
    {
        //视频组件层级
        public string id { get; set; }
        public bool muted { get; set; }
        public List<VideoLayerActionInfo> actions { get; set; }        
    }
}
