// Stand-in for the Shazzam Shader Editor's generated effect classes (namespace Shazzam.Shaders), which come
// with compiled pixel-shader bytecode (.ps) that can't be had or built here. Each class keeps the generated
// shape (ShaderEffect, Input sampler, one dependency property per shader constant or sampler, with the
// register callbacks) so that code sets and animates the same properties; without the bytecode no
// PixelShader is loaded, so the effect draws nothing of its own.
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace Shazzam.Shaders
{
    public class BandsEffect : ShaderEffect
    {
        public static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(BandsEffect), 0);
        public static readonly DependencyProperty BandDensityProperty = DependencyProperty.Register("BandDensity", typeof(double), typeof(BandsEffect), new UIPropertyMetadata(0D, PixelShaderConstantCallback(0)));
        public static readonly DependencyProperty BandIntensityProperty = DependencyProperty.Register("BandIntensity", typeof(double), typeof(BandsEffect), new UIPropertyMetadata(0D, PixelShaderConstantCallback(1)));
        public static readonly DependencyProperty IsRightSideBandProperty = DependencyProperty.Register("IsRightSideBand", typeof(double), typeof(BandsEffect), new UIPropertyMetadata(0D, PixelShaderConstantCallback(2)));
        public BandsEffect()
        {
            this.UpdateShaderValue(InputProperty);
            this.UpdateShaderValue(BandDensityProperty);
            this.UpdateShaderValue(BandIntensityProperty);
            this.UpdateShaderValue(IsRightSideBandProperty);
        }
        public Brush Input { get { return (Brush)this.GetValue(InputProperty); } set { this.SetValue(InputProperty, value); } }
        public double BandDensity { get { return (double)this.GetValue(BandDensityProperty); } set { this.SetValue(BandDensityProperty, value); } }
        public double BandIntensity { get { return (double)this.GetValue(BandIntensityProperty); } set { this.SetValue(BandIntensityProperty, value); } }
        public double IsRightSideBand { get { return (double)this.GetValue(IsRightSideBandProperty); } set { this.SetValue(IsRightSideBandProperty, value); } }
    }
    public class BloomEffect : ShaderEffect
    {
        public static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(BloomEffect), 0);
        public static readonly DependencyProperty BloomIntensityProperty = DependencyProperty.Register("BloomIntensity", typeof(double), typeof(BloomEffect), new UIPropertyMetadata(0D, PixelShaderConstantCallback(0)));
        public static readonly DependencyProperty BaseIntensityProperty = DependencyProperty.Register("BaseIntensity", typeof(double), typeof(BloomEffect), new UIPropertyMetadata(0D, PixelShaderConstantCallback(1)));
        public static readonly DependencyProperty BloomSaturationProperty = DependencyProperty.Register("BloomSaturation", typeof(double), typeof(BloomEffect), new UIPropertyMetadata(0D, PixelShaderConstantCallback(2)));
        public BloomEffect()
        {
            this.UpdateShaderValue(InputProperty);
            this.UpdateShaderValue(BloomIntensityProperty);
            this.UpdateShaderValue(BaseIntensityProperty);
            this.UpdateShaderValue(BloomSaturationProperty);
        }
        public Brush Input { get { return (Brush)this.GetValue(InputProperty); } set { this.SetValue(InputProperty, value); } }
        public double BloomIntensity { get { return (double)this.GetValue(BloomIntensityProperty); } set { this.SetValue(BloomIntensityProperty, value); } }
        public double BaseIntensity { get { return (double)this.GetValue(BaseIntensityProperty); } set { this.SetValue(BaseIntensityProperty, value); } }
        public double BloomSaturation { get { return (double)this.GetValue(BloomSaturationProperty); } set { this.SetValue(BloomSaturationProperty, value); } }
    }
    public class BrightExtractEffect : ShaderEffect
    {
        public static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(BrightExtractEffect), 0);
        public static readonly DependencyProperty ThresholdProperty = DependencyProperty.Register("Threshold", typeof(double), typeof(BrightExtractEffect), new UIPropertyMetadata(0D, PixelShaderConstantCallback(0)));
        public BrightExtractEffect()
        {
            this.UpdateShaderValue(InputProperty);
            this.UpdateShaderValue(ThresholdProperty);
        }
        public Brush Input { get { return (Brush)this.GetValue(InputProperty); } set { this.SetValue(InputProperty, value); } }
        public double Threshold { get { return (double)this.GetValue(ThresholdProperty); } set { this.SetValue(ThresholdProperty, value); } }
    }
    public class ColorKeyAlphaBlackEffect : ShaderEffect
    {
        public static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(ColorKeyAlphaBlackEffect), 0);
        public static readonly DependencyProperty ToleranceProperty = DependencyProperty.Register("Tolerance", typeof(double), typeof(ColorKeyAlphaBlackEffect), new UIPropertyMetadata(0D, PixelShaderConstantCallback(0)));
        public ColorKeyAlphaBlackEffect()
        {
            this.UpdateShaderValue(InputProperty);
            this.UpdateShaderValue(ToleranceProperty);
        }
        public Brush Input { get { return (Brush)this.GetValue(InputProperty); } set { this.SetValue(InputProperty, value); } }
        public double Tolerance { get { return (double)this.GetValue(ToleranceProperty); } set { this.SetValue(ToleranceProperty, value); } }
    }
    public class ColorKeyAlphaEffect : ShaderEffect
    {
        public static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(ColorKeyAlphaEffect), 0);
        public static readonly DependencyProperty ToleranceProperty = DependencyProperty.Register("Tolerance", typeof(double), typeof(ColorKeyAlphaEffect), new UIPropertyMetadata(0D, PixelShaderConstantCallback(0)));
        public static readonly DependencyProperty ColorKeyProperty = DependencyProperty.Register("ColorKey", typeof(Color), typeof(ColorKeyAlphaEffect), new UIPropertyMetadata(Colors.Black, PixelShaderConstantCallback(1)));
        public ColorKeyAlphaEffect()
        {
            this.UpdateShaderValue(InputProperty);
            this.UpdateShaderValue(ToleranceProperty);
            this.UpdateShaderValue(ColorKeyProperty);
        }
        public Brush Input { get { return (Brush)this.GetValue(InputProperty); } set { this.SetValue(InputProperty, value); } }
        public double Tolerance { get { return (double)this.GetValue(ToleranceProperty); } set { this.SetValue(ToleranceProperty, value); } }
        public Color ColorKey { get { return (Color)this.GetValue(ColorKeyProperty); } set { this.SetValue(ColorKeyProperty, value); } }
    }
    public class ContrastAdjustEffect : ShaderEffect
    {
        public static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(ContrastAdjustEffect), 0);
        public static readonly DependencyProperty BrightnessProperty = DependencyProperty.Register("Brightness", typeof(double), typeof(ContrastAdjustEffect), new UIPropertyMetadata(0D, PixelShaderConstantCallback(0)));
        public static readonly DependencyProperty ContrastProperty = DependencyProperty.Register("Contrast", typeof(double), typeof(ContrastAdjustEffect), new UIPropertyMetadata(0D, PixelShaderConstantCallback(1)));
        public ContrastAdjustEffect()
        {
            this.UpdateShaderValue(InputProperty);
            this.UpdateShaderValue(BrightnessProperty);
            this.UpdateShaderValue(ContrastProperty);
        }
        public Brush Input { get { return (Brush)this.GetValue(InputProperty); } set { this.SetValue(InputProperty, value); } }
        public double Brightness { get { return (double)this.GetValue(BrightnessProperty); } set { this.SetValue(BrightnessProperty, value); } }
        public double Contrast { get { return (double)this.GetValue(ContrastProperty); } set { this.SetValue(ContrastProperty, value); } }
    }
    public class DirectionalBlurEffect : ShaderEffect
    {
        public static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(DirectionalBlurEffect), 0);
        public static readonly DependencyProperty BlurAmountProperty = DependencyProperty.Register("BlurAmount", typeof(double), typeof(DirectionalBlurEffect), new UIPropertyMetadata(0D, PixelShaderConstantCallback(0)));
        public static readonly DependencyProperty AngleProperty = DependencyProperty.Register("Angle", typeof(double), typeof(DirectionalBlurEffect), new UIPropertyMetadata(0D, PixelShaderConstantCallback(1)));
        public DirectionalBlurEffect()
        {
            this.UpdateShaderValue(InputProperty);
            this.UpdateShaderValue(BlurAmountProperty);
            this.UpdateShaderValue(AngleProperty);
        }
        public Brush Input { get { return (Brush)this.GetValue(InputProperty); } set { this.SetValue(InputProperty, value); } }
        public double BlurAmount { get { return (double)this.GetValue(BlurAmountProperty); } set { this.SetValue(BlurAmountProperty, value); } }
        public double Angle { get { return (double)this.GetValue(AngleProperty); } set { this.SetValue(AngleProperty, value); } }
    }
    public class GlassTilesEffect : ShaderEffect
    {
        public static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(GlassTilesEffect), 0);
        public static readonly DependencyProperty TilesProperty = DependencyProperty.Register("Tiles", typeof(double), typeof(GlassTilesEffect), new UIPropertyMetadata(0D, PixelShaderConstantCallback(0)));
        public static readonly DependencyProperty BevelWidthProperty = DependencyProperty.Register("BevelWidth", typeof(double), typeof(GlassTilesEffect), new UIPropertyMetadata(0D, PixelShaderConstantCallback(1)));
        public GlassTilesEffect()
        {
            this.UpdateShaderValue(InputProperty);
            this.UpdateShaderValue(TilesProperty);
            this.UpdateShaderValue(BevelWidthProperty);
        }
        public Brush Input { get { return (Brush)this.GetValue(InputProperty); } set { this.SetValue(InputProperty, value); } }
        public double Tiles { get { return (double)this.GetValue(TilesProperty); } set { this.SetValue(TilesProperty, value); } }
        public double BevelWidth { get { return (double)this.GetValue(BevelWidthProperty); } set { this.SetValue(BevelWidthProperty, value); } }
    }
    public class GrowablePoissonDiskEffect : ShaderEffect
    {
        public static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(GrowablePoissonDiskEffect), 0);
        public static readonly DependencyProperty DiskRadiusProperty = DependencyProperty.Register("DiskRadius", typeof(double), typeof(GrowablePoissonDiskEffect), new UIPropertyMetadata(0D, PixelShaderConstantCallback(0)));
        public static readonly DependencyProperty InputSizeProperty = DependencyProperty.Register("InputSize", typeof(Size), typeof(GrowablePoissonDiskEffect), new UIPropertyMetadata(new Size(1D, 1D), PixelShaderConstantCallback(1)));
        public GrowablePoissonDiskEffect()
        {
            this.UpdateShaderValue(InputProperty);
            this.UpdateShaderValue(DiskRadiusProperty);
            this.UpdateShaderValue(InputSizeProperty);
        }
        public Brush Input { get { return (Brush)this.GetValue(InputProperty); } set { this.SetValue(InputProperty, value); } }
        public double DiskRadius { get { return (double)this.GetValue(DiskRadiusProperty); } set { this.SetValue(DiskRadiusProperty, value); } }
        public Size InputSize { get { return (Size)this.GetValue(InputSizeProperty); } set { this.SetValue(InputSizeProperty, value); } }
    }
    public class LightStreakEffect : ShaderEffect
    {
        public static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(LightStreakEffect), 0);
        public static readonly DependencyProperty BrightThresholdProperty = DependencyProperty.Register("BrightThreshold", typeof(double), typeof(LightStreakEffect), new UIPropertyMetadata(0D, PixelShaderConstantCallback(0)));
        public static readonly DependencyProperty ScaleProperty = DependencyProperty.Register("Scale", typeof(double), typeof(LightStreakEffect), new UIPropertyMetadata(0D, PixelShaderConstantCallback(1)));
        public static readonly DependencyProperty AttenuationProperty = DependencyProperty.Register("Attenuation", typeof(double), typeof(LightStreakEffect), new UIPropertyMetadata(0D, PixelShaderConstantCallback(2)));
        public LightStreakEffect()
        {
            this.UpdateShaderValue(InputProperty);
            this.UpdateShaderValue(BrightThresholdProperty);
            this.UpdateShaderValue(ScaleProperty);
            this.UpdateShaderValue(AttenuationProperty);
        }
        public Brush Input { get { return (Brush)this.GetValue(InputProperty); } set { this.SetValue(InputProperty, value); } }
        public double BrightThreshold { get { return (double)this.GetValue(BrightThresholdProperty); } set { this.SetValue(BrightThresholdProperty, value); } }
        public double Scale { get { return (double)this.GetValue(ScaleProperty); } set { this.SetValue(ScaleProperty, value); } }
        public double Attenuation { get { return (double)this.GetValue(AttenuationProperty); } set { this.SetValue(AttenuationProperty, value); } }
    }
    public class MagnifyEffect : ShaderEffect
    {
        public static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(MagnifyEffect), 0);
        public static readonly DependencyProperty RadiusProperty = DependencyProperty.Register("Radius", typeof(double), typeof(MagnifyEffect), new UIPropertyMetadata(0D, PixelShaderConstantCallback(0)));
        public MagnifyEffect()
        {
            this.UpdateShaderValue(InputProperty);
            this.UpdateShaderValue(RadiusProperty);
        }
        public Brush Input { get { return (Brush)this.GetValue(InputProperty); } set { this.SetValue(InputProperty, value); } }
        public double Radius { get { return (double)this.GetValue(RadiusProperty); } set { this.SetValue(RadiusProperty, value); } }
    }
    public class MirrorAngleEffect : ShaderEffect
    {
        public static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(MirrorAngleEffect), 0);
        public static readonly DependencyProperty RelativeHeightProperty = DependencyProperty.Register("RelativeHeight", typeof(double), typeof(MirrorAngleEffect), new UIPropertyMetadata(0D, PixelShaderConstantCallback(0)));
        public MirrorAngleEffect()
        {
            this.UpdateShaderValue(InputProperty);
            this.UpdateShaderValue(RelativeHeightProperty);
        }
        public Brush Input { get { return (Brush)this.GetValue(InputProperty); } set { this.SetValue(InputProperty, value); } }
        public double RelativeHeight { get { return (double)this.GetValue(RelativeHeightProperty); } set { this.SetValue(RelativeHeightProperty, value); } }
    }
    public class MultiInput_ShiftEffect : ShaderEffect
    {
        public static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(MultiInput_ShiftEffect), 0);
        public static readonly DependencyProperty RatioProperty = DependencyProperty.Register("Ratio", typeof(double), typeof(MultiInput_ShiftEffect), new UIPropertyMetadata(0D, PixelShaderConstantCallback(0)));
        public static readonly DependencyProperty Texture1Property = ShaderEffect.RegisterPixelShaderSamplerProperty("Texture1", typeof(MultiInput_ShiftEffect), 1);
        public MultiInput_ShiftEffect()
        {
            this.UpdateShaderValue(InputProperty);
            this.UpdateShaderValue(RatioProperty);
            this.UpdateShaderValue(Texture1Property);
        }
        public Brush Input { get { return (Brush)this.GetValue(InputProperty); } set { this.SetValue(InputProperty, value); } }
        public double Ratio { get { return (double)this.GetValue(RatioProperty); } set { this.SetValue(RatioProperty, value); } }
        public Brush Texture1 { get { return (Brush)this.GetValue(Texture1Property); } set { this.SetValue(Texture1Property, value); } }
    }
    public class OldMovieEffect : ShaderEffect
    {
        public static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(OldMovieEffect), 0);
        public static readonly DependencyProperty ScratchAmountProperty = DependencyProperty.Register("ScratchAmount", typeof(double), typeof(OldMovieEffect), new UIPropertyMetadata(0D, PixelShaderConstantCallback(0)));
        public static readonly DependencyProperty NoiseSamplerProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("NoiseSampler", typeof(OldMovieEffect), 1);
        public OldMovieEffect()
        {
            this.UpdateShaderValue(InputProperty);
            this.UpdateShaderValue(ScratchAmountProperty);
            this.UpdateShaderValue(NoiseSamplerProperty);
        }
        public Brush Input { get { return (Brush)this.GetValue(InputProperty); } set { this.SetValue(InputProperty, value); } }
        public double ScratchAmount { get { return (double)this.GetValue(ScratchAmountProperty); } set { this.SetValue(ScratchAmountProperty, value); } }
        public Brush NoiseSampler { get { return (Brush)this.GetValue(NoiseSamplerProperty); } set { this.SetValue(NoiseSamplerProperty, value); } }
    }
    public class PaperFoldEffect : ShaderEffect
    {
        public static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(PaperFoldEffect), 0);
        public static readonly DependencyProperty FoldAmountProperty = DependencyProperty.Register("FoldAmount", typeof(double), typeof(PaperFoldEffect), new UIPropertyMetadata(0D, PixelShaderConstantCallback(0)));
        public PaperFoldEffect()
        {
            this.UpdateShaderValue(InputProperty);
            this.UpdateShaderValue(FoldAmountProperty);
        }
        public Brush Input { get { return (Brush)this.GetValue(InputProperty); } set { this.SetValue(InputProperty, value); } }
        public double FoldAmount { get { return (double)this.GetValue(FoldAmountProperty); } set { this.SetValue(FoldAmountProperty, value); } }
    }
    public class PivotEffect : ShaderEffect
    {
        public static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(PivotEffect), 0);
        public static readonly DependencyProperty PivotAmountProperty = DependencyProperty.Register("PivotAmount", typeof(double), typeof(PivotEffect), new UIPropertyMetadata(0D, PixelShaderConstantCallback(0)));
        public static readonly DependencyProperty EdgeProperty = DependencyProperty.Register("Edge", typeof(double), typeof(PivotEffect), new UIPropertyMetadata(0D, PixelShaderConstantCallback(1)));
        public PivotEffect()
        {
            this.UpdateShaderValue(InputProperty);
            this.UpdateShaderValue(PivotAmountProperty);
            this.UpdateShaderValue(EdgeProperty);
        }
        public Brush Input { get { return (Brush)this.GetValue(InputProperty); } set { this.SetValue(InputProperty, value); } }
        public double PivotAmount { get { return (double)this.GetValue(PivotAmountProperty); } set { this.SetValue(PivotAmountProperty, value); } }
        public double Edge { get { return (double)this.GetValue(EdgeProperty); } set { this.SetValue(EdgeProperty, value); } }
    }
    public class PixelateInEffect : ShaderEffect
    {
        public static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(PixelateInEffect), 0);
        public static readonly DependencyProperty ProgressProperty = DependencyProperty.Register("Progress", typeof(double), typeof(PixelateInEffect), new UIPropertyMetadata(0D, PixelShaderConstantCallback(0)));
        public PixelateInEffect()
        {
            this.UpdateShaderValue(InputProperty);
            this.UpdateShaderValue(ProgressProperty);
        }
        public Brush Input { get { return (Brush)this.GetValue(InputProperty); } set { this.SetValue(InputProperty, value); } }
        public double Progress { get { return (double)this.GetValue(ProgressProperty); } set { this.SetValue(ProgressProperty, value); } }
    }
    public class RippleEffect : ShaderEffect
    {
        public static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(RippleEffect), 0);
        public static readonly DependencyProperty AmplitudeProperty = DependencyProperty.Register("Amplitude", typeof(double), typeof(RippleEffect), new UIPropertyMetadata(0D, PixelShaderConstantCallback(0)));
        public RippleEffect()
        {
            this.UpdateShaderValue(InputProperty);
            this.UpdateShaderValue(AmplitudeProperty);
        }
        public Brush Input { get { return (Brush)this.GetValue(InputProperty); } set { this.SetValue(InputProperty, value); } }
        public double Amplitude { get { return (double)this.GetValue(AmplitudeProperty); } set { this.SetValue(AmplitudeProperty, value); } }
    }
    public class SharpenEffect : ShaderEffect
    {
        public static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(SharpenEffect), 0);
        public static readonly DependencyProperty InputSizeProperty = DependencyProperty.Register("InputSize", typeof(Size), typeof(SharpenEffect), new UIPropertyMetadata(new Size(1D, 1D), PixelShaderConstantCallback(0)));
        public static readonly DependencyProperty AmountProperty = DependencyProperty.Register("Amount", typeof(double), typeof(SharpenEffect), new UIPropertyMetadata(0D, PixelShaderConstantCallback(1)));
        public SharpenEffect()
        {
            this.UpdateShaderValue(InputProperty);
            this.UpdateShaderValue(InputSizeProperty);
            this.UpdateShaderValue(AmountProperty);
        }
        public Brush Input { get { return (Brush)this.GetValue(InputProperty); } set { this.SetValue(InputProperty, value); } }
        public Size InputSize { get { return (Size)this.GetValue(InputSizeProperty); } set { this.SetValue(InputSizeProperty, value); } }
        public double Amount { get { return (double)this.GetValue(AmountProperty); } set { this.SetValue(AmountProperty, value); } }
    }
    public class SwirlEffect : ShaderEffect
    {
        public static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(SwirlEffect), 0);
        public static readonly DependencyProperty SpiralStrengthProperty = DependencyProperty.Register("SpiralStrength", typeof(double), typeof(SwirlEffect), new UIPropertyMetadata(0D, PixelShaderConstantCallback(0)));
        public SwirlEffect()
        {
            this.UpdateShaderValue(InputProperty);
            this.UpdateShaderValue(SpiralStrengthProperty);
        }
        public Brush Input { get { return (Brush)this.GetValue(InputProperty); } set { this.SetValue(InputProperty, value); } }
        public double SpiralStrength { get { return (double)this.GetValue(SpiralStrengthProperty); } set { this.SetValue(SpiralStrengthProperty, value); } }
    }
    public class Transition_BlindsEffect : ShaderEffect
    {
        public static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(Transition_BlindsEffect), 0);
        public static readonly DependencyProperty ProgressProperty = DependencyProperty.Register("Progress", typeof(double), typeof(Transition_BlindsEffect), new UIPropertyMetadata(0D, PixelShaderConstantCallback(0)));
        public static readonly DependencyProperty Texture2Property = ShaderEffect.RegisterPixelShaderSamplerProperty("Texture2", typeof(Transition_BlindsEffect), 1);
        public Transition_BlindsEffect()
        {
            this.UpdateShaderValue(InputProperty);
            this.UpdateShaderValue(ProgressProperty);
            this.UpdateShaderValue(Texture2Property);
        }
        public Brush Input { get { return (Brush)this.GetValue(InputProperty); } set { this.SetValue(InputProperty, value); } }
        public double Progress { get { return (double)this.GetValue(ProgressProperty); } set { this.SetValue(ProgressProperty, value); } }
        public Brush Texture2 { get { return (Brush)this.GetValue(Texture2Property); } set { this.SetValue(Texture2Property, value); } }
    }
    public class Transition_BloodEffect : ShaderEffect
    {
        public static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(Transition_BloodEffect), 0);
        public static readonly DependencyProperty ProgressProperty = DependencyProperty.Register("Progress", typeof(double), typeof(Transition_BloodEffect), new UIPropertyMetadata(0D, PixelShaderConstantCallback(0)));
        public static readonly DependencyProperty Texture2Property = ShaderEffect.RegisterPixelShaderSamplerProperty("Texture2", typeof(Transition_BloodEffect), 1);
        public Transition_BloodEffect()
        {
            this.UpdateShaderValue(InputProperty);
            this.UpdateShaderValue(ProgressProperty);
            this.UpdateShaderValue(Texture2Property);
        }
        public Brush Input { get { return (Brush)this.GetValue(InputProperty); } set { this.SetValue(InputProperty, value); } }
        public double Progress { get { return (double)this.GetValue(ProgressProperty); } set { this.SetValue(ProgressProperty, value); } }
        public Brush Texture2 { get { return (Brush)this.GetValue(Texture2Property); } set { this.SetValue(Texture2Property, value); } }
    }
    public class Transition_CircleRevealEffect : ShaderEffect
    {
        public static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(Transition_CircleRevealEffect), 0);
        public static readonly DependencyProperty ProgressProperty = DependencyProperty.Register("Progress", typeof(double), typeof(Transition_CircleRevealEffect), new UIPropertyMetadata(0D, PixelShaderConstantCallback(0)));
        public static readonly DependencyProperty Texture2Property = ShaderEffect.RegisterPixelShaderSamplerProperty("Texture2", typeof(Transition_CircleRevealEffect), 1);
        public static readonly DependencyProperty FuzzyAmountProperty = DependencyProperty.Register("FuzzyAmount", typeof(double), typeof(Transition_CircleRevealEffect), new UIPropertyMetadata(0D, PixelShaderConstantCallback(1)));
        public Transition_CircleRevealEffect()
        {
            this.UpdateShaderValue(InputProperty);
            this.UpdateShaderValue(ProgressProperty);
            this.UpdateShaderValue(Texture2Property);
            this.UpdateShaderValue(FuzzyAmountProperty);
        }
        public Brush Input { get { return (Brush)this.GetValue(InputProperty); } set { this.SetValue(InputProperty, value); } }
        public double Progress { get { return (double)this.GetValue(ProgressProperty); } set { this.SetValue(ProgressProperty, value); } }
        public Brush Texture2 { get { return (Brush)this.GetValue(Texture2Property); } set { this.SetValue(Texture2Property, value); } }
        public double FuzzyAmount { get { return (double)this.GetValue(FuzzyAmountProperty); } set { this.SetValue(FuzzyAmountProperty, value); } }
    }
    public class Transition_CircleStretchEffect : ShaderEffect
    {
        public static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(Transition_CircleStretchEffect), 0);
        public static readonly DependencyProperty ProgressProperty = DependencyProperty.Register("Progress", typeof(double), typeof(Transition_CircleStretchEffect), new UIPropertyMetadata(0D, PixelShaderConstantCallback(0)));
        public static readonly DependencyProperty Texture2Property = ShaderEffect.RegisterPixelShaderSamplerProperty("Texture2", typeof(Transition_CircleStretchEffect), 1);
        public Transition_CircleStretchEffect()
        {
            this.UpdateShaderValue(InputProperty);
            this.UpdateShaderValue(ProgressProperty);
            this.UpdateShaderValue(Texture2Property);
        }
        public Brush Input { get { return (Brush)this.GetValue(InputProperty); } set { this.SetValue(InputProperty, value); } }
        public double Progress { get { return (double)this.GetValue(ProgressProperty); } set { this.SetValue(ProgressProperty, value); } }
        public Brush Texture2 { get { return (Brush)this.GetValue(Texture2Property); } set { this.SetValue(Texture2Property, value); } }
    }
    public class Transition_CrumbleEffect : ShaderEffect
    {
        public static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(Transition_CrumbleEffect), 0);
        public static readonly DependencyProperty ProgressProperty = DependencyProperty.Register("Progress", typeof(double), typeof(Transition_CrumbleEffect), new UIPropertyMetadata(0D, PixelShaderConstantCallback(0)));
        public static readonly DependencyProperty Texture2Property = ShaderEffect.RegisterPixelShaderSamplerProperty("Texture2", typeof(Transition_CrumbleEffect), 1);
        public Transition_CrumbleEffect()
        {
            this.UpdateShaderValue(InputProperty);
            this.UpdateShaderValue(ProgressProperty);
            this.UpdateShaderValue(Texture2Property);
        }
        public Brush Input { get { return (Brush)this.GetValue(InputProperty); } set { this.SetValue(InputProperty, value); } }
        public double Progress { get { return (double)this.GetValue(ProgressProperty); } set { this.SetValue(ProgressProperty, value); } }
        public Brush Texture2 { get { return (Brush)this.GetValue(Texture2Property); } set { this.SetValue(Texture2Property, value); } }
    }
    public class Transition_FadeEffect : ShaderEffect
    {
        public static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(Transition_FadeEffect), 0);
        public static readonly DependencyProperty ProgressProperty = DependencyProperty.Register("Progress", typeof(double), typeof(Transition_FadeEffect), new UIPropertyMetadata(0D, PixelShaderConstantCallback(0)));
        public static readonly DependencyProperty Texture2Property = ShaderEffect.RegisterPixelShaderSamplerProperty("Texture2", typeof(Transition_FadeEffect), 1);
        public Transition_FadeEffect()
        {
            this.UpdateShaderValue(InputProperty);
            this.UpdateShaderValue(ProgressProperty);
            this.UpdateShaderValue(Texture2Property);
        }
        public Brush Input { get { return (Brush)this.GetValue(InputProperty); } set { this.SetValue(InputProperty, value); } }
        public double Progress { get { return (double)this.GetValue(ProgressProperty); } set { this.SetValue(ProgressProperty, value); } }
        public Brush Texture2 { get { return (Brush)this.GetValue(Texture2Property); } set { this.SetValue(Texture2Property, value); } }
    }
    public class Transition_LeastBrightEffect : ShaderEffect
    {
        public static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(Transition_LeastBrightEffect), 0);
        public static readonly DependencyProperty ProgressProperty = DependencyProperty.Register("Progress", typeof(double), typeof(Transition_LeastBrightEffect), new UIPropertyMetadata(0D, PixelShaderConstantCallback(0)));
        public static readonly DependencyProperty Texture2Property = ShaderEffect.RegisterPixelShaderSamplerProperty("Texture2", typeof(Transition_LeastBrightEffect), 1);
        public Transition_LeastBrightEffect()
        {
            this.UpdateShaderValue(InputProperty);
            this.UpdateShaderValue(ProgressProperty);
            this.UpdateShaderValue(Texture2Property);
        }
        public Brush Input { get { return (Brush)this.GetValue(InputProperty); } set { this.SetValue(InputProperty, value); } }
        public double Progress { get { return (double)this.GetValue(ProgressProperty); } set { this.SetValue(ProgressProperty, value); } }
        public Brush Texture2 { get { return (Brush)this.GetValue(Texture2Property); } set { this.SetValue(Texture2Property, value); } }
    }
    public class Transition_LineRevealEffect : ShaderEffect
    {
        public static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(Transition_LineRevealEffect), 0);
        public static readonly DependencyProperty LineOriginProperty = DependencyProperty.Register("LineOrigin", typeof(Point), typeof(Transition_LineRevealEffect), new UIPropertyMetadata(new Point(0D, 0D), PixelShaderConstantCallback(0)));
        public static readonly DependencyProperty Texture2Property = ShaderEffect.RegisterPixelShaderSamplerProperty("Texture2", typeof(Transition_LineRevealEffect), 1);
        public static readonly DependencyProperty ProgressProperty = DependencyProperty.Register("Progress", typeof(double), typeof(Transition_LineRevealEffect), new UIPropertyMetadata(0D, PixelShaderConstantCallback(1)));
        public static readonly DependencyProperty LineNormalProperty = DependencyProperty.Register("LineNormal", typeof(Point), typeof(Transition_LineRevealEffect), new UIPropertyMetadata(new Point(0D, 0D), PixelShaderConstantCallback(2)));
        public static readonly DependencyProperty LineOffsetProperty = DependencyProperty.Register("LineOffset", typeof(Point), typeof(Transition_LineRevealEffect), new UIPropertyMetadata(new Point(0D, 0D), PixelShaderConstantCallback(3)));
        public static readonly DependencyProperty FuzzyAmountProperty = DependencyProperty.Register("FuzzyAmount", typeof(double), typeof(Transition_LineRevealEffect), new UIPropertyMetadata(0D, PixelShaderConstantCallback(4)));
        public Transition_LineRevealEffect()
        {
            this.UpdateShaderValue(InputProperty);
            this.UpdateShaderValue(LineOriginProperty);
            this.UpdateShaderValue(Texture2Property);
            this.UpdateShaderValue(ProgressProperty);
            this.UpdateShaderValue(LineNormalProperty);
            this.UpdateShaderValue(LineOffsetProperty);
            this.UpdateShaderValue(FuzzyAmountProperty);
        }
        public Brush Input { get { return (Brush)this.GetValue(InputProperty); } set { this.SetValue(InputProperty, value); } }
        public Point LineOrigin { get { return (Point)this.GetValue(LineOriginProperty); } set { this.SetValue(LineOriginProperty, value); } }
        public Brush Texture2 { get { return (Brush)this.GetValue(Texture2Property); } set { this.SetValue(Texture2Property, value); } }
        public double Progress { get { return (double)this.GetValue(ProgressProperty); } set { this.SetValue(ProgressProperty, value); } }
        public Point LineNormal { get { return (Point)this.GetValue(LineNormalProperty); } set { this.SetValue(LineNormalProperty, value); } }
        public Point LineOffset { get { return (Point)this.GetValue(LineOffsetProperty); } set { this.SetValue(LineOffsetProperty, value); } }
        public double FuzzyAmount { get { return (double)this.GetValue(FuzzyAmountProperty); } set { this.SetValue(FuzzyAmountProperty, value); } }
    }
    public class Transition_MostBrightEffect : ShaderEffect
    {
        public static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(Transition_MostBrightEffect), 0);
        public static readonly DependencyProperty ProgressProperty = DependencyProperty.Register("Progress", typeof(double), typeof(Transition_MostBrightEffect), new UIPropertyMetadata(0D, PixelShaderConstantCallback(0)));
        public static readonly DependencyProperty Texture2Property = ShaderEffect.RegisterPixelShaderSamplerProperty("Texture2", typeof(Transition_MostBrightEffect), 1);
        public Transition_MostBrightEffect()
        {
            this.UpdateShaderValue(InputProperty);
            this.UpdateShaderValue(ProgressProperty);
            this.UpdateShaderValue(Texture2Property);
        }
        public Brush Input { get { return (Brush)this.GetValue(InputProperty); } set { this.SetValue(InputProperty, value); } }
        public double Progress { get { return (double)this.GetValue(ProgressProperty); } set { this.SetValue(ProgressProperty, value); } }
        public Brush Texture2 { get { return (Brush)this.GetValue(Texture2Property); } set { this.SetValue(Texture2Property, value); } }
    }
    public class Transition_PixelateEffect : ShaderEffect
    {
        public static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(Transition_PixelateEffect), 0);
        public static readonly DependencyProperty ProgressProperty = DependencyProperty.Register("Progress", typeof(double), typeof(Transition_PixelateEffect), new UIPropertyMetadata(0D, PixelShaderConstantCallback(0)));
        public static readonly DependencyProperty Texture2Property = ShaderEffect.RegisterPixelShaderSamplerProperty("Texture2", typeof(Transition_PixelateEffect), 1);
        public Transition_PixelateEffect()
        {
            this.UpdateShaderValue(InputProperty);
            this.UpdateShaderValue(ProgressProperty);
            this.UpdateShaderValue(Texture2Property);
        }
        public Brush Input { get { return (Brush)this.GetValue(InputProperty); } set { this.SetValue(InputProperty, value); } }
        public double Progress { get { return (double)this.GetValue(ProgressProperty); } set { this.SetValue(ProgressProperty, value); } }
        public Brush Texture2 { get { return (Brush)this.GetValue(Texture2Property); } set { this.SetValue(Texture2Property, value); } }
    }
    public class Transition_RadialBlurEffect : ShaderEffect
    {
        public static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(Transition_RadialBlurEffect), 0);
        public static readonly DependencyProperty ProgressProperty = DependencyProperty.Register("Progress", typeof(double), typeof(Transition_RadialBlurEffect), new UIPropertyMetadata(0D, PixelShaderConstantCallback(0)));
        public static readonly DependencyProperty Texture2Property = ShaderEffect.RegisterPixelShaderSamplerProperty("Texture2", typeof(Transition_RadialBlurEffect), 1);
        public Transition_RadialBlurEffect()
        {
            this.UpdateShaderValue(InputProperty);
            this.UpdateShaderValue(ProgressProperty);
            this.UpdateShaderValue(Texture2Property);
        }
        public Brush Input { get { return (Brush)this.GetValue(InputProperty); } set { this.SetValue(InputProperty, value); } }
        public double Progress { get { return (double)this.GetValue(ProgressProperty); } set { this.SetValue(ProgressProperty, value); } }
        public Brush Texture2 { get { return (Brush)this.GetValue(Texture2Property); } set { this.SetValue(Texture2Property, value); } }
    }
    public class Transition_RadialWiggleEffect : ShaderEffect
    {
        public static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(Transition_RadialWiggleEffect), 0);
        public static readonly DependencyProperty ProgressProperty = DependencyProperty.Register("Progress", typeof(double), typeof(Transition_RadialWiggleEffect), new UIPropertyMetadata(0D, PixelShaderConstantCallback(0)));
        public static readonly DependencyProperty Texture2Property = ShaderEffect.RegisterPixelShaderSamplerProperty("Texture2", typeof(Transition_RadialWiggleEffect), 1);
        public Transition_RadialWiggleEffect()
        {
            this.UpdateShaderValue(InputProperty);
            this.UpdateShaderValue(ProgressProperty);
            this.UpdateShaderValue(Texture2Property);
        }
        public Brush Input { get { return (Brush)this.GetValue(InputProperty); } set { this.SetValue(InputProperty, value); } }
        public double Progress { get { return (double)this.GetValue(ProgressProperty); } set { this.SetValue(ProgressProperty, value); } }
        public Brush Texture2 { get { return (Brush)this.GetValue(Texture2Property); } set { this.SetValue(Texture2Property, value); } }
    }
    public class Transition_RippleEffect : ShaderEffect
    {
        public static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(Transition_RippleEffect), 0);
        public static readonly DependencyProperty ProgressProperty = DependencyProperty.Register("Progress", typeof(double), typeof(Transition_RippleEffect), new UIPropertyMetadata(0D, PixelShaderConstantCallback(0)));
        public static readonly DependencyProperty Texture2Property = ShaderEffect.RegisterPixelShaderSamplerProperty("Texture2", typeof(Transition_RippleEffect), 1);
        public Transition_RippleEffect()
        {
            this.UpdateShaderValue(InputProperty);
            this.UpdateShaderValue(ProgressProperty);
            this.UpdateShaderValue(Texture2Property);
        }
        public Brush Input { get { return (Brush)this.GetValue(InputProperty); } set { this.SetValue(InputProperty, value); } }
        public double Progress { get { return (double)this.GetValue(ProgressProperty); } set { this.SetValue(ProgressProperty, value); } }
        public Brush Texture2 { get { return (Brush)this.GetValue(Texture2Property); } set { this.SetValue(Texture2Property, value); } }
    }
    public class Transition_RotateCrumbleEffect : ShaderEffect
    {
        public static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(Transition_RotateCrumbleEffect), 0);
        public static readonly DependencyProperty ProgressProperty = DependencyProperty.Register("Progress", typeof(double), typeof(Transition_RotateCrumbleEffect), new UIPropertyMetadata(0D, PixelShaderConstantCallback(0)));
        public static readonly DependencyProperty Texture2Property = ShaderEffect.RegisterPixelShaderSamplerProperty("Texture2", typeof(Transition_RotateCrumbleEffect), 1);
        public Transition_RotateCrumbleEffect()
        {
            this.UpdateShaderValue(InputProperty);
            this.UpdateShaderValue(ProgressProperty);
            this.UpdateShaderValue(Texture2Property);
        }
        public Brush Input { get { return (Brush)this.GetValue(InputProperty); } set { this.SetValue(InputProperty, value); } }
        public double Progress { get { return (double)this.GetValue(ProgressProperty); } set { this.SetValue(ProgressProperty, value); } }
        public Brush Texture2 { get { return (Brush)this.GetValue(Texture2Property); } set { this.SetValue(Texture2Property, value); } }
    }
    public class Transition_SaturateEffect : ShaderEffect
    {
        public static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(Transition_SaturateEffect), 0);
        public static readonly DependencyProperty ProgressProperty = DependencyProperty.Register("Progress", typeof(double), typeof(Transition_SaturateEffect), new UIPropertyMetadata(0D, PixelShaderConstantCallback(0)));
        public static readonly DependencyProperty Texture2Property = ShaderEffect.RegisterPixelShaderSamplerProperty("Texture2", typeof(Transition_SaturateEffect), 1);
        public Transition_SaturateEffect()
        {
            this.UpdateShaderValue(InputProperty);
            this.UpdateShaderValue(ProgressProperty);
            this.UpdateShaderValue(Texture2Property);
        }
        public Brush Input { get { return (Brush)this.GetValue(InputProperty); } set { this.SetValue(InputProperty, value); } }
        public double Progress { get { return (double)this.GetValue(ProgressProperty); } set { this.SetValue(ProgressProperty, value); } }
        public Brush Texture2 { get { return (Brush)this.GetValue(Texture2Property); } set { this.SetValue(Texture2Property, value); } }
    }
    public class Transition_SlideInEffect : ShaderEffect
    {
        public static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(Transition_SlideInEffect), 0);
        public static readonly DependencyProperty ProgressProperty = DependencyProperty.Register("Progress", typeof(double), typeof(Transition_SlideInEffect), new UIPropertyMetadata(0D, PixelShaderConstantCallback(0)));
        public static readonly DependencyProperty Texture2Property = ShaderEffect.RegisterPixelShaderSamplerProperty("Texture2", typeof(Transition_SlideInEffect), 1);
        public static readonly DependencyProperty SlideAmountProperty = DependencyProperty.Register("SlideAmount", typeof(Point), typeof(Transition_SlideInEffect), new UIPropertyMetadata(new Point(0D, 0D), PixelShaderConstantCallback(1)));
        public Transition_SlideInEffect()
        {
            this.UpdateShaderValue(InputProperty);
            this.UpdateShaderValue(ProgressProperty);
            this.UpdateShaderValue(Texture2Property);
            this.UpdateShaderValue(SlideAmountProperty);
        }
        public Brush Input { get { return (Brush)this.GetValue(InputProperty); } set { this.SetValue(InputProperty, value); } }
        public double Progress { get { return (double)this.GetValue(ProgressProperty); } set { this.SetValue(ProgressProperty, value); } }
        public Brush Texture2 { get { return (Brush)this.GetValue(Texture2Property); } set { this.SetValue(Texture2Property, value); } }
        public Point SlideAmount { get { return (Point)this.GetValue(SlideAmountProperty); } set { this.SetValue(SlideAmountProperty, value); } }
    }
    public class Transition_SwirlEffect : ShaderEffect
    {
        public static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(Transition_SwirlEffect), 0);
        public static readonly DependencyProperty ProgressProperty = DependencyProperty.Register("Progress", typeof(double), typeof(Transition_SwirlEffect), new UIPropertyMetadata(0D, PixelShaderConstantCallback(0)));
        public static readonly DependencyProperty Texture2Property = ShaderEffect.RegisterPixelShaderSamplerProperty("Texture2", typeof(Transition_SwirlEffect), 1);
        public static readonly DependencyProperty TwistAmountProperty = DependencyProperty.Register("TwistAmount", typeof(double), typeof(Transition_SwirlEffect), new UIPropertyMetadata(0D, PixelShaderConstantCallback(1)));
        public Transition_SwirlEffect()
        {
            this.UpdateShaderValue(InputProperty);
            this.UpdateShaderValue(ProgressProperty);
            this.UpdateShaderValue(Texture2Property);
            this.UpdateShaderValue(TwistAmountProperty);
        }
        public Brush Input { get { return (Brush)this.GetValue(InputProperty); } set { this.SetValue(InputProperty, value); } }
        public double Progress { get { return (double)this.GetValue(ProgressProperty); } set { this.SetValue(ProgressProperty, value); } }
        public Brush Texture2 { get { return (Brush)this.GetValue(Texture2Property); } set { this.SetValue(Texture2Property, value); } }
        public double TwistAmount { get { return (double)this.GetValue(TwistAmountProperty); } set { this.SetValue(TwistAmountProperty, value); } }
    }
    public class Transition_WaterEffect : ShaderEffect
    {
        public static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(Transition_WaterEffect), 0);
        public static readonly DependencyProperty ProgressProperty = DependencyProperty.Register("Progress", typeof(double), typeof(Transition_WaterEffect), new UIPropertyMetadata(0D, PixelShaderConstantCallback(0)));
        public static readonly DependencyProperty Texture2Property = ShaderEffect.RegisterPixelShaderSamplerProperty("Texture2", typeof(Transition_WaterEffect), 1);
        public Transition_WaterEffect()
        {
            this.UpdateShaderValue(InputProperty);
            this.UpdateShaderValue(ProgressProperty);
            this.UpdateShaderValue(Texture2Property);
        }
        public Brush Input { get { return (Brush)this.GetValue(InputProperty); } set { this.SetValue(InputProperty, value); } }
        public double Progress { get { return (double)this.GetValue(ProgressProperty); } set { this.SetValue(ProgressProperty, value); } }
        public Brush Texture2 { get { return (Brush)this.GetValue(Texture2Property); } set { this.SetValue(Texture2Property, value); } }
    }
    public class Transition_WaveEffect : ShaderEffect
    {
        public static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(Transition_WaveEffect), 0);
        public static readonly DependencyProperty ProgressProperty = DependencyProperty.Register("Progress", typeof(double), typeof(Transition_WaveEffect), new UIPropertyMetadata(0D, PixelShaderConstantCallback(0)));
        public static readonly DependencyProperty Texture2Property = ShaderEffect.RegisterPixelShaderSamplerProperty("Texture2", typeof(Transition_WaveEffect), 1);
        public Transition_WaveEffect()
        {
            this.UpdateShaderValue(InputProperty);
            this.UpdateShaderValue(ProgressProperty);
            this.UpdateShaderValue(Texture2Property);
        }
        public Brush Input { get { return (Brush)this.GetValue(InputProperty); } set { this.SetValue(InputProperty, value); } }
        public double Progress { get { return (double)this.GetValue(ProgressProperty); } set { this.SetValue(ProgressProperty, value); } }
        public Brush Texture2 { get { return (Brush)this.GetValue(Texture2Property); } set { this.SetValue(Texture2Property, value); } }
    }
    public class ZoomBlurEffect : ShaderEffect
    {
        public static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(ZoomBlurEffect), 0);
        public static readonly DependencyProperty BlurAmountProperty = DependencyProperty.Register("BlurAmount", typeof(double), typeof(ZoomBlurEffect), new UIPropertyMetadata(0D, PixelShaderConstantCallback(0)));
        public static readonly DependencyProperty CenterProperty = DependencyProperty.Register("Center", typeof(Point), typeof(ZoomBlurEffect), new UIPropertyMetadata(new Point(0D, 0D), PixelShaderConstantCallback(1)));
        public ZoomBlurEffect()
        {
            this.UpdateShaderValue(InputProperty);
            this.UpdateShaderValue(BlurAmountProperty);
            this.UpdateShaderValue(CenterProperty);
        }
        public Brush Input { get { return (Brush)this.GetValue(InputProperty); } set { this.SetValue(InputProperty, value); } }
        public double BlurAmount { get { return (double)this.GetValue(BlurAmountProperty); } set { this.SetValue(BlurAmountProperty, value); } }
        public Point Center { get { return (Point)this.GetValue(CenterProperty); } set { this.SetValue(CenterProperty, value); } }
    }
}
