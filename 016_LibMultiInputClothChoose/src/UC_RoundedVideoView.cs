using System;
using System.IO;
using System.Numerics;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Hosting;
using Windows.UI.Xaml.Media;

namespace Lib.MultiInput.ClothChoose
{
    /// <summary>
    /// 圆角视频：外框 Border 的圆角 + 内部 Composition 圆角裁剪。
    /// 传入注册表时使用注册表创建的 MediaElement（由注册表统一播放/停止），否则自建并自动循环播放。
    /// </summary>
    public sealed class UC_RoundedVideoView : Grid
    {
        private readonly double cornerRadius;
        private readonly MediaElement media;

        internal UC_RoundedVideoView(
            string mediaPath,
            double width,
            double height,
            double cornerRadius,
            MediaDisplayMode mode,
            bool preCreated,
            ClothChooseMediaRegistry registry)
        {
            this.cornerRadius = cornerRadius;
            if (width > 0) Width = width;
            if (height > 0) Height = height;

            if (preCreated && registry != null)
            {
                media = registry.CreateVideoElement(mediaPath);
            }
            else
            {
                media = new MediaElement
                {
                    AutoPlay = true,
                    IsMuted = true,
                    AreTransportControlsEnabled = false,
                    IsHitTestVisible = false,
                    Source = ToMediaUri(mediaPath)
                };
                ClothChooseMediaPresenter.AttachLoopingPlayback(media);
            }

            // FillClip covers the frame and crops; the other modes show the whole video inside it.
            media.Stretch = mode == MediaDisplayMode.FillClip ? Stretch.UniformToFill : Stretch.Uniform;
            media.HorizontalAlignment = HorizontalAlignment.Stretch;
            media.VerticalAlignment = VerticalAlignment.Stretch;

            var frame = new Border
            {
                CornerRadius = new CornerRadius(cornerRadius),
                Background = new SolidColorBrush(Windows.UI.Colors.Black),
                Child = media
            };
            Children.Add(frame);
            IsHitTestVisible = false;
            SizeChanged += (s, e) => UpdateClip(e.NewSize.Width, e.NewSize.Height);
        }

        /// <summary>Local file paths become file URIs; anything else is taken as a URI.</summary>
        internal static Uri ToMediaUri(string path)
        {
            if (string.IsNullOrWhiteSpace(path)) return null;
            var resolved = ImageLoadHelper.ResolvePath(path);
            if (!string.IsNullOrWhiteSpace(resolved) && Path.IsPathRooted(resolved))
                return new Uri(Path.GetFullPath(resolved), UriKind.Absolute);
            return Uri.TryCreate(path, UriKind.Absolute, out var uri) ? uri : null;
        }

        private void UpdateClip(double w, double h)
        {
            if (w <= 0 || h <= 0) return;
            // Border does not clip its child to the rounded corners, so the visual gets a rounded
            // geometric clip of the same radius.
            var visual = ElementCompositionPreview.GetElementVisual(this);
            var compositor = visual.Compositor;
            var geometry = compositor.CreateRoundedRectangleGeometry();
            geometry.Size = new Vector2((float)w, (float)h);
            geometry.CornerRadius = new Vector2((float)cornerRadius, (float)cornerRadius);
            visual.Clip = compositor.CreateGeometricClip(geometry);
        }
    }
}
