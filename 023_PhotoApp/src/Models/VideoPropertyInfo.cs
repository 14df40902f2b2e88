using System;

namespace PhotoApp.Models
{
    /// <summary>
    /// Where a video layer sits in the composed video (VideoLayerActionInfo.property_info): the
    /// box in pixels, rotation and scale, and the id that ties it to its action in the template's
    /// JSON. The fields match what vmerge.exe reads for each layer.
    /// </summary>
    public class VideoPropertyInfo : ICloneable
    {
        public string id { get; set; }
        public double x { get; set; }
        public double y { get; set; }
        public double w { get; set; }
        public double h { get; set; }
        public double rotate { get; set; }
        public double scale { get; set; } = 1;

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
