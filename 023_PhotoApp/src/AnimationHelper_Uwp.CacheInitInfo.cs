/*
 * Holds one set of visual values (offset, opacity, scale, rotation and left/top position) in a
 * struct whose setters are internal, so only code in this assembly can fill it; the partial helper
 * class adds no members here.
 */
using System.Diagnostics.Eventing.Reader;
using System.Numerics;
using System.Security.Policy;
using System.Windows.Threading;
using Windows.ApplicationModel.Background;
using Windows.Foundation;
using Windows.System;
using Windows.UI.Composition;
using Windows.UI.Input;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;

namespace PhotoApp
{
    public struct CacheInitInfoBeforeAni
    {
        public System.Numerics.Vector3 Offset { get; internal set; }
        public float Opacity { get; internal set; }
        public System.Numerics.Vector3 Scale { get; internal set; }
        /// <summary>
        /// Stored on its own, with nothing here keeping it in step with RotationAngle.
        /// </summary>
        public float RotationAngleInDegrees { get; internal set; }
        public float RotationAngle { get; internal set; }
        /// <summary>
        /// Left and Top are double, while the other values are float.
        /// </summary>
        public double Left { get; internal set; }
        public double Top { get; internal set; }
    }
}

namespace PhotoApp
{
    public static partial class AnimationHelper_Uwp
    {
    }
}
