/*
 * One pixel's four byte channels, stored in blue, green, red, alpha field order.
 */
using OpenCvSharp.Internal.Vectors;
using OpenCvSharp.XPhoto;
using System;

namespace System
{
    /// <summary>
    /// 色彩对象
    /// </summary>
    public struct PixelColor
    {
        public Byte Blue;
        public Byte Green;
        public Byte Red;
        public Byte Alpha;
    }


}
