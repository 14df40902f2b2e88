/*
 * Shared UI helpers for a clothing-selection input: text boxes that stay transparent in every
 * focus and pointer state, a host-supplied message hook, default drawing-colour selection for a
 * white canvas, image loading with text fallbacks, and tunable layout numbers for a drawing tool
 * panel. Image loading runs from LoadBitmapSafe through ResolvePath, which rebases paths with
 * ClothChooseResourcePaths.UnderResources, then GetImageFrame, which decodes the bytes. The icon
 * and placeholder builders switch to a TextBlock whenever that chain yields null. The message hook
 * and the layout values are static mutable fields that the host sets before building UI, and the
 * layout helpers read them at call time.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Storage.Streams;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using Image = Windows.UI.Xaml.Controls.Image;

namespace Lib.MultiInput.ClothChoose
{
    /// <summary>
    /// Forces an already-built TextBox to keep a transparent background, re-applying it whenever
    /// focus changes could have swapped it.
    /// </summary>
    internal static class ClothChooseTransparentUi
    {
        /// <summary>
        /// One brush instance, created on first use of this class, shared by every control the
        /// helpers in this file touch.
        /// </summary>
        internal static readonly SolidColorBrush TransparentBrush = new SolidColorBrush(
            Windows.UI.Colors.Transparent);

        /// <summary>
        /// A null box is ignored. Handlers are added on every call and never removed, so calling
        /// this twice on one box attaches each handler twice.
        /// </summary>
        internal static void ApplyTransparentTextBox(TextBox tb)
        {
            if (tb == null) return;
            tb.Background = TransparentBrush;
            tb.BorderBrush = TransparentBrush;
            tb.UseSystemFocusVisuals = false;
            tb.GotFocus += (s, e) => tb.Background = TransparentBrush;
            tb.LostFocus += (s, e) => tb.Background = TransparentBrush;
            // Also reacts to any FocusState change, which catches keyboard and programmatic focus
            // moves as well as the GotFocus/LostFocus events above.
            tb.RegisterPropertyChangedCallback(Control.FocusStateProperty,
                (d, dp) =>
                {
                    if (d is TextBox t) t.Background = TransparentBrush;
                });
        }
    }

    /// <summary>尺码输入框：透明背景、无边框。</summary>
    public sealed class ClothChooseTransparentTextBox : TextBox
    {
        /// <summary>
        /// Setting DefaultStyleKey to TextBox makes this subclass pick up the stock TextBox style
        /// and template, so the named parts looked up in OnApplyTemplate can exist.
        /// </summary>
        public ClothChooseTransparentTextBox()
        {
            DefaultStyleKey = typeof(TextBox);
            Background = ClothChooseTransparentUi.TransparentBrush;
            BorderThickness = new Thickness(0);
            VerticalContentAlignment = VerticalAlignment.Center;
            // Selection highlight is white at alpha 0x50, about 31% opacity.
            SelectionHighlightColor = new SolidColorBrush(
                Windows.UI.Color.FromArgb(0x50, 0xFF, 0xFF, 0xFF));
            UseSystemFocusVisuals = false;
        }

        /// <summary>
        /// Runs after the base template is built. Each part lookup is type-checked, so a template
        /// without that part is skipped rather than failing.
        /// </summary>
        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (GetTemplateChild("BackgroundElement") is Border bg)
            {
                bg.Background = ClothChooseTransparentUi.TransparentBrush;
                // Opacity 0 hides the part even if a visual state later sets a non-transparent
                // brush on it.
                bg.Opacity = 0;
            }
            if (GetTemplateChild("BorderElement") is Border bd)
            {
                bd.Background = ClothChooseTransparentUi.TransparentBrush;
                bd.Opacity = 0;
            }
            if (GetTemplateChild("ContentElement") is ScrollViewer sv)
            {
                sv.Background = ClothChooseTransparentUi.TransparentBrush;
                sv.VerticalAlignment = VerticalAlignment.Center;
            }
            if (GetTemplateChild("DeleteButton") is Button delBtn)
            {
                // Collapsing the clear button and disabling its hit testing means it neither shows
                // nor takes clicks.
                delBtn.Visibility = Visibility.Collapsed;
                delBtn.IsHitTestVisible = false;
            }
            // Visual state groups are attached to the template root, the control's first visual
            // child, not to the control itself.
            var templateRoot = VisualTreeHelper.GetChildrenCount(this) > 0
                ? VisualTreeHelper.GetChild(this, 0) as FrameworkElement
                : null;
            VisualStateGroup commonStates = (templateRoot != null ? VisualStateManager.GetVisualStateGroups(templateRoot) : null)
                ?.FirstOrDefault(g => g.Name == "CommonStates");
            // Without a CommonStates group the Focused and PointerOver states keep their stock
            // storyboards.
            if (commonStates == null) return;
            SetStateTransparent(commonStates, "Focused");
            SetStateTransparent(commonStates, "PointerOver");
        }

        /// <summary>
        /// Replaces the named state's whole storyboard, so every other animation that state had in
        /// the template is dropped. An unknown state name leaves the group unchanged.
        /// </summary>
        private static void SetStateTransparent(VisualStateGroup group, string stateName)
        {
            VisualState state = group.States.FirstOrDefault(s => s.Name == stateName);
            if (state == null) return;
            var storyboard = new Windows.UI.Xaml.Media.Animation.Storyboard();
            var anim = new Windows.UI.Xaml.Media.Animation.ObjectAnimationUsingKeyFrames();
            // A single discrete keyframe at time zero sets the transparent brush instantly when
            // the state is entered.
            anim.KeyFrames.Add(new Windows.UI.Xaml.Media.Animation.DiscreteObjectKeyFrame
            {
                KeyTime = TimeSpan.Zero,
                Value = ClothChooseTransparentUi.TransparentBrush
            });
            storyboard.Children.Add(anim);
            state.Storyboard = storyboard;
        }
    }

    /// <summary>
    /// Static hooks the host fills in so this library can show messages and find its assets.
    /// </summary>
    public static class ClothChooseUi
    {
        /// <summary>
        /// Null until the host configures it. While null, TipWarning shows nothing.
        /// </summary>
        public static Action<string> ShowMessage;

        /// <summary>
        /// 由宿主在首次打开 ClothChoose 前注入。
        /// </summary>
        public static void ConfigureMessageHandler(Action<string> showMessage)
        {
            // Replaces any earlier handler. Passing null turns messages off.
            ShowMessage = showMessage;
        }

        internal static void TipWarning(string msg)
        {
            // Null, empty or whitespace-only text is dropped before it reaches the handler.
            if (string.IsNullOrWhiteSpace(msg)) return;
            ShowMessage?.Invoke(msg);
        }

        /// <summary>素材根路径；宿主可覆盖。</summary>
        public static Func<string> GetResourceRoot = () => AppDomain.CurrentDomain.BaseDirectory;
    }

    /// <summary>
    /// Per-category brush settings. The constants give a standard thickness range of 10 to 80 with
    /// 20 as default. Nothing here clamps the instance values to that range.
    /// </summary>
    public class DrawConfigInfo
    {
        public const int StandardThicknessMin = 10;
        public const int StandardThicknessMax = 80;
        public const int StandardThicknessDefault = 20;
        public string category_id { get; set; }
        public int thicknessMin { get; set; }
        public int thicknessMax { get; set; }
        public int thicknessDefault { get; set; }
        /// <summary>
        /// These are System.Drawing colours. UiColorHelper.ToBrush converts them for XAML.
        /// </summary>
        public Color ColorDefault { get; set; }
        public Color[] ColorList { get; set; }
        public string brushStyleDefault { get; set; }
    }

    public static class DrawConfigColorHelper
    {
        private const int NearWhiteChannelMin = 240;

        /// <summary>
        /// Picks the highest-scoring colour from the list, skipping fully transparent and
        /// near-white entries. Because the score must be strictly greater, ties keep the earlier
        /// colour, and bestScore starting at -1 lets a grey (score 0) win when nothing else
        /// qualifies. Example: [white, (128,128,128), (0,122,255)] skips white, scores grey 0 and
        /// the blue 255*256+255 = 65535, so the blue wins.
        /// </summary>
        public static Color ResolveDefaultForWhiteCanvas(Color[] colorList, Color configuredDefault)
        {
            if (colorList != null && colorList.Length > 0)
            {
                Color? best = null;
                int bestScore = -1;
                foreach (Color c in colorList)
                {
                    if (c.A == 0 || IsUnusableOnWhiteBackground(c)) continue;
                    int score = ComputeVibrancyScore(c);
                    if (score > bestScore)
                    {
                        bestScore = score;
                        best = c;
                    }
                }
                if (best.HasValue) return best.Value;
            }
            // With no usable list entry, the configured default is used only if it has some alpha
            // and is not near-white.
            if (configuredDefault.A > 0 && !IsUnusableOnWhiteBackground(configuredDefault))
                return configuredDefault;
            // Last resort when neither the list nor the configured default qualifies: a fixed
            // opaque colour.
            return Color.FromArgb(255, 255, 59, 48);
        }

        /// <summary>
        /// Near-white means all three channels are at least 240, and alpha is ignored.
        /// (240,240,240) is unusable, while (239,255,255) is usable.
        /// </summary>
        public static bool IsUnusableOnWhiteBackground(Color color) =>
            color.R >= NearWhiteChannelMin && color.G >= NearWhiteChannelMin && color.B >= NearWhiteChannelMin;

        /// <summary>
        /// Chroma (max minus min channel) times 256 plus the max channel, so chroma decides and
        /// brightness only breaks chroma ties, since max never reaches 256. (255,0,0) scores 65535,
        /// and (200,100,100) scores 100*256+200 = 25800.
        /// </summary>
        public static int ComputeVibrancyScore(Color color)
        {
            byte maxC = Math.Max(color.R, Math.Max(color.G, color.B));
            byte minC = Math.Min(color.R, Math.Min(color.G, color.B));
            int chroma = maxC - minC;
            // Greys, including black and white, score 0.
            if (chroma <= 0) return 0;
            return chroma * 256 + maxC;
        }
    }

    internal static class ImageLoadHelper
    {
        /// <summary>
        /// Resolution order: an existing rooted path gives its full path. A rooted but missing path
        /// is tried by file name under the resource folder. A path starting "Resources\" or
        /// "Resources/" is rebased under the resource folder. Any other relative path goes under
        /// the resource folder. Blank input and any exception return the input unchanged.
        /// </summary>
        public static string ResolvePath(string path)
        {
            if (string.IsNullOrWhiteSpace(path)) return path;
            try
            {
                if (Path.IsPathRooted(path) && File.Exists(path))
                    return Path.GetFullPath(path);
                if (Path.IsPathRooted(path))
                {
                    var fileName = Path.GetFileName(path);
                    var fromResources = ClothChooseResourcePaths.UnderResources(fileName);
                    if (File.Exists(fromResources)) return fromResources;
                }
                if (path.StartsWith("Resources\\", StringComparison.OrdinalIgnoreCase)
                    || path.StartsWith("Resources/", StringComparison.OrdinalIgnoreCase))
                {
                    // Drops the word "Resources" and then any leading separators, so
                    // "Resources/img/a.png" becomes "img/a.png".
                    var relative = path.Substring("Resources".Length).TrimStart('\\', '/');
                    return ClothChooseResourcePaths.UnderResources(relative);
                }
                // A rooted path not found in either place comes back unchanged, so the caller's
                // File.Exists check fails on it.
                return !Path.IsPathRooted(path)
                    ? ClothChooseResourcePaths.UnderResources(path)
                    : path;
            }
            catch { return path; }
        }

        /// <summary>
        /// Returns null for blank paths, missing files and any read or decode failure, so callers
        /// only need a null check. The bytes are read fully into memory before decoding.
        /// </summary>
        public static BitmapImage LoadBitmapSafe(string path)
        {
            if (string.IsNullOrWhiteSpace(path)) return null;
            try
            {
                path = ResolvePath(path);
                if (!File.Exists(path)) return null;
                return File.ReadAllBytes(path).GetImageFrame();
            }
            catch (IOException) { return null; }
            catch { return null; }
        }

        /// <summary>
        /// Same behaviour as LoadBitmapSafe under another name.
        /// </summary>
        internal static BitmapImage LoadBitmapFromFile(string path) => LoadBitmapSafe(path);

        /// <summary>
        /// The image is scaled uniformly to the given height with free width. When no bitmap loads,
        /// a grey TextBlock stands in, and both variants carry the same right margin so spacing in
        /// the strip is unchanged.
        /// </summary>
        public static FrameworkElement CreateTabStripIcon(
            string path,
            double height,
            string label,
            int fallbackIndex = 0,
            double rightMargin = 20)
        {
            var bmp = LoadBitmapSafe(path);
            if (bmp != null)
            {
                return new Image
                {
                    Height = height,
                    Source = bmp,
                    Stretch = Windows.UI.Xaml.Media.Stretch.Uniform,
                    Margin = new Thickness(0, 0, rightMargin, 0)
                };
            }
            // A blank label falls back to the index number, so fallbackIndex 3 shows "3".
            string text = !string.IsNullOrWhiteSpace(label) ? label : fallbackIndex.ToString();
            return new TextBlock
            {
                Text = text,
                Height = height,
                FontSize = 22,
                Foreground = new SolidColorBrush(Windows.UI.Colors.DimGray),
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                Margin = new Thickness(0, 0, rightMargin, 0)
            };
        }

        /// <summary>
        /// Decodes synchronously on the calling thread, so no continuation needs its context and
        /// the UI thread may wait for it.
        /// </summary>
        public static BitmapImage GetImageFrame(this byte[] imageBytes, int decodeWd = -1)
        {
            // BitmapImage.SetSource takes a WinRT random-access stream, hence the wrap around the
            // in-memory bytes.
            var ms = new MemoryStream(imageBytes).AsRandomAccessStream();
            var bitmapImage = new BitmapImage();
            // The default -1, or any value of 0 or less, decodes at natural size. A positive value
            // decodes at that pixel width.
            if (decodeWd > 0)
                bitmapImage.DecodePixelWidth = decodeWd;
            bitmapImage.SetSource(ms);
            return bitmapImage;
        }

        /// <summary>
        /// Both the image and the text fallback get the same fixed width and height, so a slot
        /// keeps its size whether or not the file loads.
        /// </summary>
        public static FrameworkElement CreateImageOrPlaceholder(
            string path,
            double width,
            double height,
            string label,
            int fallbackIndex = 0)
        {
            // Built before the load attempt and discarded if no bitmap comes back.
            var img = new Image
            {
                Width = width,
                Height = height,
                Stretch = Windows.UI.Xaml.Media.Stretch.Uniform
            };
            var bmp = LoadBitmapSafe(path);
            if (bmp != null)
            {
                img.Source = bmp;
                return img;
            }
            // Text is centred and wraps at whole words so a long label stays inside the fixed box.
            string text = !string.IsNullOrWhiteSpace(label) ? label : fallbackIndex.ToString();
            return new TextBlock
            {
                Text = text,
                Width = width,
                Height = height,
                FontSize = 22,
                Foreground = new SolidColorBrush(Windows.UI.Colors.DimGray),
                TextAlignment = TextAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                TextWrapping = TextWrapping.WrapWholeWords
            };
        }
    }

    /// <summary>
    /// Bridges System.Drawing colours to XAML brushes and compares them by channel.
    /// </summary>
    internal static class UiColorHelper
    {
        /// <summary>
        /// Copies A, R, G and B one by one into a new brush on every call.
        /// </summary>
        public static SolidColorBrush ToBrush(Color c) =>
            new SolidColorBrush(Windows.UI.Color.FromArgb(c.A, c.R, c.G, c.B));

        /// <summary>
        /// Compares only the four channels. System.Drawing.Color.Equals also compares named-colour
        /// state, so Color.Red and FromArgb(255,255,0,0) differ there but match here.
        /// </summary>
        public static bool ColorEquals(Color a, Color b) =>
            a.A == b.A && a.R == b.R && a.G == b.G && a.B == b.B;
    }

    /// <summary>绘制工具条自定义布局；可调整 public 字段。</summary>
    public static class ClothDrawToolsLayout
    {
        public static double ToolPanelMarginLeft = 10;
        public static double ToolPanelMarginTop = 30;
        public static double ToolPanelMarginRight = 10;
        public static double ToolPanelCornerRadius = 36;

        public static double ToolsGridMarginLeft = 38;
        public static double ToolsGridMarginTop = 14;
        public static double ToolsGridMarginRight = 24;
        public static double ToolsGridMarginBottom = 14;
        /// <summary>
        /// These three row heights also feed EstimateDrawToolsPanelHeight.
        /// </summary>
        public static double ToolsRowThicknessHeight = 80;
        public static double ToolsRowColorHeight = 100;
        public static double ToolsRowPenTypeHeight = 190;
        public static double ToolsSeparatorWidth = 1;
        public static double ToolsSeparatorMarginLeft = 6;
        public static double ToolsSeparatorMarginTop = 24;
        public static double ToolsSeparatorMarginRight = 24;
        public static double ToolsSeparatorMarginBottom = 24;
        /// <summary>
        /// Gradient offsets from 0 to 1 down the separator where the line reaches full alpha and
        /// where it starts fading out.
        /// </summary>
        public static double ToolsSeparatorFadeStartOffset = 0.12;
        public static double ToolsSeparatorFadeEndOffset = 0.88;
        public static byte ToolsSeparatorLineAlpha = 220;

        /// <summary>
        /// The bottom margin is always zero here.
        /// </summary>
        public static Thickness ToolPanelMargin() =>
            new Thickness(ToolPanelMarginLeft, ToolPanelMarginTop, ToolPanelMarginRight, 0);

        public static Thickness ToolsGridMargin() =>
            new Thickness(ToolsGridMarginLeft, ToolsGridMarginTop, ToolsGridMarginRight, ToolsGridMarginBottom);

        public static Thickness ToolsSeparatorMargin() =>
            new Thickness(
                ToolsSeparatorMarginLeft,
                ToolsSeparatorMarginTop,
                ToolsSeparatorMarginRight,
                ToolsSeparatorMarginBottom);

        public static double ActionPanelMarginRight = 34;
        public static double ActionPanelPadding = 10;
        public static double ActionPanelCornerRadius = 10;
        public static double ActionPanelBorderThickness = 0.77;
        public static double ActionButtonWidth = 60;
        public static double ActionButtonHeight = 55;
        public static double ActionButtonSpacing = 18;

        public static Thickness ActionPanelMargin() => new Thickness(0, 0, ActionPanelMarginRight, 0);

        public static double PenCellHeight = 72;
        public static double PenCellMarginLeft = 6;
        public static double PenCellMarginTop = 4;
        public static double PenCellMarginRight = 6;
        public static double PenCellMarginBottom = 4;
        public static double PenCellLastColMarginLeft = 4;
        public static double PenCellLastColMarginTop = 4;
        public static double PenCellLastColMarginRight = 6;
        public static double PenCellLastColMarginBottom = 4;
        public static double MoreButtonCornerRadius = 16;
        public static double MoreButtonThumbWidth = 56;
        public static double MoreButtonThumbHeight = 44;
        public static double MoreButtonTextFontSize = 17;

        public static double RasterPenPreviewWidth = 100;
        public static double RasterPenPreviewHeight = 52;
        public static double LinePenPreviewWidth = 120;
        public static double LinePenPreviewHeight = 56;

        /// <summary>
        /// The last column uses its own set of margins. With the defaults only the left side
        /// differs, 4 instead of 6.
        /// </summary>
        public static Thickness PenCellMargin(bool lastColumn) =>
            lastColumn
                ? new Thickness(PenCellLastColMarginLeft, PenCellLastColMarginTop, PenCellLastColMarginRight,
                    PenCellLastColMarginBottom)
                : new Thickness(PenCellMarginLeft, PenCellMarginTop, PenCellMarginRight, PenCellMarginBottom);

        public static double ColorRowHeight = 110;
        public static double ColorRowMarginLeft = 5;
        public static double ColorRowMarginRight = 15;
        public static double CustomColorHostWidth = 54;
        public static double CustomColorHostHeight = 54;
        public static double CustomColorHostMarginLeft = 8;
        public static double CustomColorHostMarginRight = 4;
        public static double CustomColorRingSize = 50;
        public static double CustomColorInnerSize = 34;
        public static double CustomColorRingStroke = 5;

        public static Thickness CustomColorHostMargin() =>
            new Thickness(CustomColorHostMarginLeft, 0, CustomColorHostMarginRight, 0);

        public static double ThicknessRowHeight = 110;
        public static double ThicknessRowMarginLeft = 20;
        public static double ThicknessRowMarginRight = 12;

        public static double PlusBadgeSmallSize = 20;
        public static double PlusBadgeLargeSize = 28;
        public static double PlusBadgeInlineMarginRight = 6;
        public static double PlusBadgeCornerMarginRight = -2;
        /// <summary>
        /// Left at the default of 0.
        /// </summary>
        public static double PlusBadgeCornerMarginTop;

        /// <summary>
        /// With the defaults this is 30+14+80+100+190+14 = 428. Separators and the action panel are
        /// not counted.
        /// </summary>
        public static double EstimateDrawToolsPanelHeight() =>
            ToolPanelMarginTop + ToolsGridMarginTop + ToolsRowThicknessHeight
            + ToolsRowColorHeight + ToolsRowPenTypeHeight + ToolsGridMarginBottom;

        /// <summary>
        /// Builds a new vertical brush on each call from the current field values: transparent
        /// white at the top, white at ToolsSeparatorLineAlpha between the two fade offsets, and
        /// transparent again at the bottom. With the defaults the line fades over its top and
        /// bottom 12%.
        /// </summary>
        public static Windows.UI.Xaml.Media.Brush BuildSeparatorBrush()
        {
            var brush = new Windows.UI.Xaml.Media.LinearGradientBrush
            {
                StartPoint = new Windows.Foundation.Point(0, 0),
                EndPoint = new Windows.Foundation.Point(0, 1),
                MappingMode = Windows.UI.Xaml.Media.BrushMappingMode.RelativeToBoundingBox
            };
            var stops = new Windows.UI.Xaml.Media.GradientStopCollection();
            stops.Add(new Windows.UI.Xaml.Media.GradientStop
            {
                Color = Windows.UI.Color.FromArgb(0, 255, 255, 255),
                Offset = 0
            });
            stops.Add(new Windows.UI.Xaml.Media.GradientStop
            {
                Color = Windows.UI.Color.FromArgb(ToolsSeparatorLineAlpha, 255, 255, 255),
                Offset = ToolsSeparatorFadeStartOffset
            });
            stops.Add(new Windows.UI.Xaml.Media.GradientStop
            {
                Color = Windows.UI.Color.FromArgb(ToolsSeparatorLineAlpha, 255, 255, 255),
                Offset = ToolsSeparatorFadeEndOffset
            });
            stops.Add(new Windows.UI.Xaml.Media.GradientStop
            {
                Color = Windows.UI.Color.FromArgb(0, 255, 255, 255),
                Offset = 1
            });
            brush.GradientStops = stops;
            return brush;
        }
    }
}
