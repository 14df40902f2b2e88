/*
 * Describes an animation as data. The base type holds the properties to animate, keyframe times in
 * seconds, auto-reverse, a repeat count and a speed type. Three subclasses add value arrays for
 * double, Point and Size. Each parameterized constructor builds a two-step timeline whose secs and
 * vals line up by index, and places UIElement.EffectProperty ahead of the caller's properties.
 */
using PhotoApp.Enums;
using System.Windows;
using System.Windows.Media.Animation;

namespace PhotoApp.Models
{
    /// <summary>
    /// 特效动画参数
    /// </summary>
    public class EffectParamBase
    {
        /// <summary>
        /// One iteration by default, so an animation runs once unless repeat_behavior is replaced.
        /// </summary>
        RepeatBehavior _repeat_behavior = new RepeatBehavior(1);

        

        public speedtype speedtype = speedtype.easing;

        /// <summary>
        /// 动画属性
        /// </summary>
        public DependencyProperty[] animateProperty { get; set; }

        /// <summary>
        /// 动画时长
        /// </summary>
        public double[] secs { get; set; }

        /// <summary>
        /// 动画反转
        /// </summary>
        public bool auto_reverse { get; set; }

        /// <summary>
        /// 动画次数
        /// </summary>
        public RepeatBehavior repeat_behavior {
            get{
                return _repeat_behavior;
            }
            set {
                _repeat_behavior =value;
            }
      }
        }

        /// <summary>
        /// 动画参数-double
        /// </summary>
        public class EffectParamDouble : EffectParamBase
        {
            /// <summary>
            /// EaseOut unless changed; because it is internal, only code in the same assembly can
            /// set it.
            /// </summary>
            internal EasingMode easing_mode = EasingMode.EaseOut;

            public double[] vals { get; set; }

            /// <summary>
            /// Leaves animateProperty, secs and vals null for the caller to fill.
            /// </summary>
            public EffectParamDouble() { }
            public EffectParamDouble(double durSec, double fromVal, double toVal, params DependencyProperty[] animateProperty)
            {
                // One extra slot because index 0 always holds UIElement.EffectProperty: passing
                // two properties gives three entries with the caller's at 1 and 2, and passing
                // none gives only the effect property.
                var _dps = new DependencyProperty[animateProperty.Length + 1];
                _dps[0] = UIElement.EffectProperty;
                for (int i = 0; i < animateProperty.Length; i++)
                    _dps[i + 1] = animateProperty[i];
                this.animateProperty = _dps;

                // secs[i] pairs with vals[i], so durSec 0.5 from 0 to 1 means value 0 at 0 s and 1
                // at 0.5 s.
                this.secs = new double[] { 0, durSec };
                this.vals = new double[] { fromVal, toVal };
            }
        }

        /// <summary>
        /// 动画参数-point
        /// </summary>
        public class EffectParamPoint : EffectParamBase
        {
            public Point[] vals { get; set; }

            public EffectParamPoint() { }
            /// <summary>
            /// Same layout as the double version, going from fromVal at 0 s to toVal at durSec.
            /// </summary>
            public EffectParamPoint(double durSec, Point fromVal, Point toVal, params DependencyProperty[] animateProperty)
            {
                var _dps = new DependencyProperty[animateProperty.Length + 1];
                _dps[0] = UIElement.EffectProperty;
                for (int i = 0; i < animateProperty.Length; i++)
                    _dps[i + 1] = animateProperty[i];
                this.animateProperty = _dps;

                this.secs = new double[] { 0, durSec };
                this.vals = new Point[] { fromVal, toVal };
            }
        }

        /// <summary>
        /// 动画参数-size
        /// </summary>
        public class EffectParamSize : EffectParamBase
        {
            public Size[] vals { get; set; }

            public EffectParamSize() { }
            /// <summary>
            /// Same layout, with Size values.
            /// </summary>
            public EffectParamSize(double durSec, Size fromVal, Size toVal, params DependencyProperty[] animateProperty)
            {
                var _dps = new DependencyProperty[animateProperty.Length + 1];
                _dps[0] = UIElement.EffectProperty;
                for (int i = 0; i < animateProperty.Length; i++)
                    _dps[i + 1] = animateProperty[i];
                this.animateProperty = _dps;

                this.secs = new double[] { 0, durSec };
                this.vals = new Size[] { fromVal, toVal };
            }
        }
    }
