/*
 * Fixed accent colors for the cloth-choose UI; each property builds a new Color on every read.
 */
using Windows.UI;

namespace Lib.MultiInput.ClothChoose
{
    internal static class ClothChooseAccentColors
    {
        public static Color SuccessGreenBright => Color.FromArgb(255, 0, 230, 118);

        public static Color RequiredRedBright => Color.FromArgb(255, 239, 68, 68);

        /// <summary>
        /// Alpha 230 of 255 makes both banner backgrounds about 90% opaque, over the same RGB as
        /// RequiredRedBright and SuccessGreenBright.
        /// </summary>
        public static Color GuideBannerRedBackground => Color.FromArgb(230, 239, 68, 68);

        public static Color GuideBannerGreenBackground => Color.FromArgb(230, 0, 230, 118);

        public static Color SuccessGreenMid => Color.FromArgb(255, 0, 200, 83);

        public static Color SuccessGreenGlow => Color.FromArgb(255, 92, 255, 184);

        public static Color SuccessGreenDeep => Color.FromArgb(255, 0, 168, 68);
    }
}
