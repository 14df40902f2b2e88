/*
 * Declares two enums in the System namespace: ShaderEffectType, a flat list of int codes whose
 * names group effects by a category prefix and a show, hide or blink suffix, and speedtype, a
 * two-value choice. Neither holds state or logic, so only the numeric values and their order
 * matter.
 */
namespace System
{
    public enum ShaderEffectType
    {
        /// <summary>
        /// None is 0, so it is the default(ShaderEffectType) value.
        /// </summary>
        None,
        /// <summary>
        /// The explicit 1 equals what the compiler would assign anyway after None, so every later
        /// member up to Local_LocX counts up by one from here.
        /// </summary>
        Blur_DirectionalBlurEffect_Show = 1,
        Blur_GrowablePoissonDiskEffect,
        Blur_GrowablePoissonDiskEffect_Show_Radius,
        Blur_GrowablePoissonDiskEffect_Show_InputSizeX,
        Blur_GrowablePoissonDiskEffect_Show_InputSizeY,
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

        /// <summary>
        /// Blank lines do not break the numbering: ColorMod_ColorKeyAlphaBlack_Hide is 22 and
        /// ColorMod_ContrastAdjust_Show is 23.
        /// </summary>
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
        /// Show and Hide members are not always adjacent: Mengpai_Transition_Saturate_Hide is 59
        /// while Mengpai_Transition_Saturate_Show is 90, so a Hide value cannot be derived as Show
        /// plus one.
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
        /// <summary>
        /// Transition_WaveEffect_Hide is 95, while Transition_WaveEffect_Show is 92.
        /// </summary>
        Transition_WaveEffect_Hide,


        /// <summary>
        /// 96 is exactly the next implicit value after 95, so there is no gap. Inserting any member
        /// above this line shifts the implicit values, and the last one would then also be 96,
        /// which C# allows and which turns the two names into aliases of one value.
        /// </summary>
        Local_LocX = 96,
        Local = 600,
        
    }


    /// <summary>
    /// easing is 0 and so is the default value; liner is 1.
    /// </summary>
    public enum speedtype
    {
        easing,
        liner,
    }
}
