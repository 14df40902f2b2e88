using System;
using System.IO;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;

namespace Lib.MultiInput.ClothChoose
{
    /// <summary>
    /// 圆角 GIF：动图作为圆角 Border 的 ImageBrush 背景。autoPlay 为 false 时由注册表 Play/Stop。
    /// </summary>
    public sealed class UC_RoundedGifView : Grid
    {
        private readonly BitmapImage bitmap;
        private bool wantPlay;

        internal UC_RoundedGifView(string filePath, double width, double height, double cornerRadius, bool autoPlay)
        {
            if (width > 0) Width = width;
            if (height > 0) Height = height;
            IsHitTestVisible = false;

            var resolved = ImageLoadHelper.ResolvePath(filePath);
            bitmap = new BitmapImage { AutoPlay = autoPlay };
            wantPlay = autoPlay;
            // Play/Stop can arrive before the file is decoded; the wish is applied once it opens.
            bitmap.ImageOpened += (s, e) => ApplyPlayState();
            if (!string.IsNullOrWhiteSpace(resolved) && File.Exists(resolved))
                bitmap.UriSource = new Uri(Path.GetFullPath(resolved), UriKind.Absolute);

            Children.Add(new Border
            {
                CornerRadius = new CornerRadius(cornerRadius),
                Background = new ImageBrush { ImageSource = bitmap, Stretch = Stretch.Uniform },
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch
            });
        }

        public void Play()
        {
            wantPlay = true;
            ApplyPlayState();
        }

        public void Stop()
        {
            wantPlay = false;
            ApplyPlayState();
        }

        private void ApplyPlayState()
        {
            // Play and Stop are only valid once the bitmap knows it is animated.
            if (!bitmap.IsAnimatedBitmap) return;
            if (wantPlay && !bitmap.IsPlaying)
                bitmap.Play();
            else if (!wantPlay && bitmap.IsPlaying)
                bitmap.Stop();
        }
    }
}
