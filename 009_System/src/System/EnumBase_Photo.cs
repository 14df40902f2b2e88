/*
 * Declares layout, unit, scaling and visual effect choices directly in the System namespace. Most
 * enums carry Chinese Description labels for display; ShaderEffectType has none, and its numeric
 * values are what gets stored. HorizontalAlignment, VerticalAlignment and Stretch reuse names from
 * System.Windows, so a file importing both namespaces must qualify them.
 */
using System.ComponentModel;

namespace System
{
    /// <summary>
    /// Same three members and values as PAlignVer: near is 0, center 1, far 2, meaning left here
    /// but top there.
    /// </summary>
    public enum PAlignHor
    {
        [Description("左对齐")]
        near,
        [Description("居中")]
        center,
        [Description("右对齐")]
        far
    }
    public enum PAlignVer
    {
        [Description("顶部对齐")]
        near,
        [Description("居中")]
        center,
        [Description("底部对齐")]
        far
    }
    /// <summary>
    /// Values 0 to 2 in the order millimetre, centimetre, inch.
    /// </summary>
    public enum PUnitType
    {
        [Description("毫米")]
        mm,
        [Description("厘米")]
        cm,
        [Description("英寸")]
        inch
    }
    /// <summary>
    /// Names and order match WPF's Stretch, so values line up: None 0, Fill 1, Uniform 2,
    /// UniformToFill 3.
    /// </summary>
    public enum Stretch
    {
        [Description("无")]
        None,
        [Description("填充")]
        Fill,
        [Description("等比例")]
        Uniform,
        [Description("等比例填充")]
        UniformToFill
    }
    /// <summary>
    /// Same names and order as WPF's HorizontalAlignment, Left 0 to Stretch 3; VerticalAlignment
    /// below follows WPF's the same way.
    /// </summary>
    public enum HorizontalAlignment
    {
        [Description("左侧对齐")]
        Left,
        [Description("居中")]
        Center,
        [Description("右侧对齐")]
        Right,
        [Description("拉伸")]
        Stretch
    }
    public enum VerticalAlignment
    {
        [Description("顶部对齐")]
        Top,
        [Description("居中")]
        Center,
        [Description("底部对齐")]
        Bottom,
        [Description("拉伸")]
        Stretch
    }
    /// <summary>
    /// Members without an initializer count on from the one before: after the member set to 5,
    /// Blur_SharpenEffect_Show_InputSizeX is 6, and the run ends at Transition_WaveEffect_Hide =
    /// 95, just below Local_LocX = 96. Inserting, removing or reordering a member in that run
    /// shifts every later implicit value and changes what stored numbers mean.
    /// </summary>
    public enum ShaderEffectType
    {
        None = 0,
        Blur_DirectionalBlurEffect_Show = 1,
        Blur_GrowablePoissonDiskEffect = 2,
        Blur_GrowablePoissonDiskEffect_Show_Radius = 3,
        Blur_GrowablePoissonDiskEffect_Show_InputSizeX = 4,
        Blur_GrowablePoissonDiskEffect_Show_InputSizeY = 5,
        Blur_SharpenEffect_Show_InputSizeX,
        Blur_SharpenEffect_Show_Amount,
        Blur_SharpenEffect_Show_InputSizeY,
        Blur_SharpenEffect_Show_InputSizeXY,
        Blur_ZoomBlurEffect_Show_BlurAmount,
        Blur_ZoomBlurEffect_Hide_BlurAmount,
        ColorMod_BloomEffect_Show_BloomIntensity,
        ColorMod_BloomEffect_Hide_BloomIntensity,
        ColorMod_BloomEffect_Blink_BaseIntensity,
        ColorMod_BloomEffect_Show_GrayToNormal,
        ColorMod_BloomEffect_Hide_NormalToGray,
        ColorMod_BrightExtract_Show_BlackToNormal,
        ColorMod_BrightExtract_Hide_NormalToBlack,
        ColorMod_ColorKeyAlpha_Show,
        ColorMod_ColorKeyAlpha_Hide,
        ColorMod_ColorKeyAlphaBlack_Show,
        ColorMod_ColorKeyAlphaBlack_Hide,
        ColorMod_ContrastAdjust_Show,
        ColorMod_ContrastAdjust_Hide,
        ColorMod_ContrastAdjust_Hide_ToBlack,
        ColorMod_ContrastAdjust_Hide_ToWhite,
        ColorMod_LightStreak_Blink_BrightThreshold,
        ColorMod_LightStreak_Blink_Scale,
        ColorMod_LightStreak_Blink_Attenuation,
        Distortion_BandDensity_Show,
        Distortion_BandDensity_Show_BandDensity,
        Distortion_BandDensity_Show_BevelWidth,
        Distortion_Magnifyy_Show_Circle,
        Distortion_PaperFold_Show,
        Distortion_PaperFold_Hide,
        Distortion_Pivot_Show,
        Distortion_Pivot_Hide,
        Distortion_Ripple_Show,
        Distortion_Ripple_Hide,
        Distortion_Swirl_Show,
        Distortion_OldMovie_Show,
        Mengpai_MirrorAngle_Show_FromUp,
        Mengpai_MultiInputShift_Show_Fade,
        Distortion_MultiInputShift_Show_Fade,
        Mengpai_MirrorAngle_Hide_ToUp,
        Mengpai_MultiInputShift_Hide_Fade,
        Mengpai_Transition_Fade_Show,
        Mengpai_Transition_Fade_Hide,
        Mengpai_Transition_LineReveal_Show_FromUp,
        Mengpai_Transition_LineReveal_Hide_ToUp,
        Mengpai_Transition_LineReveal_Show_FromLeft,
        Mengpai_Transition_LineReveal_Hide_ToLeft,
        Mengpai_Transition_MostBright_Show,
        Mengpai_Transition_MostBright_Hide,
        Mengpai_Transition_RadialBlur_Show,
        Mengpai_Transition_RadialBlur_Hide,
        Mengpai_Transition_Ripple_Show,
        Mengpai_Transition_Ripple_Hide,
        /// <summary>
        /// Show and Hide variants are not always adjacent: this one is 59 while
        /// Mengpai_Transition_Saturate_Show is 90, so neither can be found from the other by adding
        /// 1.
        /// </summary>
        Mengpai_Transition_Saturate_Hide,
        Mengpai_Transition_SlideIn_Show_FromRight,
        Mengpai_Transition_SlideIn_Show_FromBottom,
        Mengpai_Transition_SlideIn_Show_FromUp,
        Mengpai_Transition_SlideIn_Show_FromLeft,
        Mengpai_Transition_SlideIn_Hide_ToLeft,
        Mengpai_Transition_SlideIn_Hide_ToUp,
        Mengpai_Transition_SlideIn_Hide_ToRight,
        Mengpai_Transition_SlideIn_Hide_ToBottom,
        Mengpai_PixelateIn_Show,
        Mengpai_PixelateIn_Hide,
        Transition_Blinds_Show,
        Transition_Blinds_Hide,
        Transition_Blood_Show,
        Transition_Blood_Hide,
        Transition__CircleReveal_Show,
        Transition__CircleReveal_Hide,
        Transition__CircleStretch_Show,
        Transition__CircleStretch_Hide,
        Transition__Crumble_Show,
        Transition__Crumble_Hide,
        Transition__LeastBright_Show,
        Transition__LeastBright_Hide,
        Transition__MostBright_Show,
        Transition__MostBright_Hide,
        Transition__Pixelate_Show,
        Transition__Pixelate_Hide,
        Transition__RadialWiggle_Show,
        Transition__RadialWiggle_Hide,
        Transition__RotateCrumble_Show,
        Transition__RotateCrumble_Hide,
        Mengpai_Transition_Saturate_Show,
        Transition_SwirlEffect_Show,
        Transition_WaveEffect_Show,
        Transition_WaterEffect_Show,
        Transition_WaterEffect_Hide,
        Transition_WaveEffect_Hide,
        /// <summary>
        /// Local_LocX is set to 96 and Local to 600, leaving 97 to 599 unused; the explicit values
        /// after it run up to 626.
        /// </summary>
        Local_LocX = 96,
        Local = 600,
        // Members below: names the PhotoApp and its tools use that had no member here; numbered after
        // the existing ones (numbers are stored).
        FastShow = 601,
        /// <summary>
        /// Each member from here on has an explicit value, so moving one does not change its
        /// number.
        /// </summary>
        FastHide = 602,
        FastShow_ScaleTo005_Easing_Out = 603,
        Anima_FadeOut = 604,
        BlurAnimatedTransition = 605,
        CircleIn = 606,
        FlyToTopWithScale = 607,
        RadialWipe = 608,
        RadialWipe2 = 609,
        ShaderEffectFOC = 610,
        ShineImage2LAndImage1R = 611,
        Zoom2 = 612,
        ZoomIn = 613,
        dark_eff_color = 614,
        dlt_selected = 615,
        dlt_selected_off = 616,
        fade_up = 617,
        localanimationbase_za_hidetophalfleft = 618,
        right_next_swipe_repeat_up = 619,
        rotationZ3DShdrBag = 620,
        taper_h = 621,
        taper_v = 622,
        toolAni_fade_show_from_left = 623,
        toolAni_fade_show_to_right = 624,
        ui_close_scaleversion_keepposition = 625,
        ui_open_scaleversion_keepposition = 626
    }
}
