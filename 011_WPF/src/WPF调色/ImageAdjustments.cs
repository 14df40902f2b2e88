/*
 * Plain parameter set holding one value per colour effect, handed to the image processor as a
 * single object. ImageEffectProcessor fills it with its settings divided by 100, so a setting of
 * 50 arrives here as 0.5. Doubles left unset stay 0.
 */
using System.Windows.Media;

namespace WPF调色
{
    public class ImageAdjustments
    {
        // HSL影响区域
        public double Brightness { get; set; } = 0.0;
        public double Contrast { get; set; } = 0.0;
        public double Highlights { get; set; } = 0.0;
        public double Shadows { get; set; } = 0.0;
        public double Fade { get; set; } = 0.0;
        public double Saturation { get; set; } = 0.0;
        public double Temperature { get; set; } = 0.0;
        public double Tint { get; set; } = 0.0;

        // 细节区域
        public double Clarity { get; set; } = 0.0;
        public double Sharpness { get; set; } = 0.0;

        // 样式与效果区域
        public double Vignette { get; set; } = 0.0;
        public double Grain { get; set; } = 0.0;

        // 特殊效果区域
        public double ChromaticAberration { get; set; } = 0.0;

        // 高级调色参数
        public System.Windows.Media.Color HighlightColor { get; set; }
        public double HighlightColorIntensity { get; set; } = 0.0;
        public double HighlightSaturation { get; set; } = 0.0;

        public System.Windows.Media.Color ShadowColor { get; set; }
        public double ShadowColorIntensity { get; set; } = 0.0;
        public double ShadowSaturation { get; set; } = 0.0;

        // 特殊效果
        public System.Windows.Media.Color ColorToReduce { get; set; }
        public double ColorReductionIntensity { get; set; } = 0.0;
        /// <summary>
        /// The only non-zero default, so an instance built without setting it carries 0.3, which
        /// EffectSettings.FromImageAdjustments turns into 30.
        /// </summary>
        public double ColorReductionTolerance { get; set; } = 0.3;
    }
}
