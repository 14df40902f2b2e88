/*
 * Shows one slot of a horizontal panel row and moves between panels by setting or animating the
 * row's X offset. Callers add panels, call ConfigureSize, then call SlideTo. ResetSlideState and
 * ClearPanels cancel any slide in progress first. An animated slide settles through whichever
 * fires first: the storyboard's Completed event or a backup DispatcherTimer. A flag shared by the
 * two handlers runs the settle steps and the callback once.
 */
using System;
using System.Collections.Generic;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;

namespace Lib.MultiInput.ClothChoose
{
    /// <summary>
    /// 二级 Cat2 区横向滑动宿主。
    ///
    /// 设计要点：
    /// - 子面板宽度固定 = PanelWidth，水平排成一行，
    ///   裁剪区域让一次只能看到当前面板。
    /// - 通过 TranslateTransform 平移整个面板行，
    ///   X 为 -currentIndex * PanelWidth。
    /// - 每个面板 IsHitTestVisible 仅在滑动涉及或当前显示时打开，
    ///   动画结束后复位，避免非当前面板误响应点击。
    /// </summary>
    internal sealed class ClothChooseCat2SlideHost : Grid
    {
        private const int SlideDurationMs = 420;
        /// <summary>
        /// Backup interval, 130 ms longer than SlideDurationMs, so the timer normally fires only
        /// when Completed has not yet arrived.
        /// </summary>
        private const int AnimSafetyMs = 550;

        private readonly StackPanel _track;
        private readonly TranslateTransform _translate;
        private readonly RectangleGeometry _clipGeometry;
        private readonly List<FrameworkElement> _panels = new List<FrameworkElement>();
        /// <summary>
        /// Zero or less means not configured: SlideTo then jumps without animating, and UpdateClip
        /// falls back to the actual size.
        /// </summary>
        private double _panelWidth;
        private double _panelHeight;
        /// <summary>
        /// An animated slide sets this to the target when it starts, so CurrentIndex already
        /// reports the destination while IsAnimating is true.
        /// </summary>
        private int _currentIndex;
        private bool _isAnimating;
        /// <summary>
        /// Reset to null when stopped; the Tick handler compares itself against this field to
        /// detect a timer replaced by a later slide.
        /// </summary>
        private DispatcherTimer _safetyTimer;
        private Storyboard _activeStoryboard;

        public ClothChooseCat2SlideHost()
        {
            _translate = new TranslateTransform();
            // The track is as wide as all panels together. It sits in a Canvas so layout does not
            // cut it to the host's width; the host's own clip shows one panel slot.
            _track = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top,
                RenderTransform = _translate
            };
            var trackCanvas = new Canvas();
            trackCanvas.Children.Add(_track);
            _clipGeometry = new RectangleGeometry();
            Clip = _clipGeometry;
            Children.Add(trackCanvas);
            SizeChanged += OnSizeChanged;
        }

        public int PanelCount => _panels.Count;

        public int CurrentIndex => _currentIndex;

        public bool IsAnimating => _isAnimating;

        /// <summary>
        /// Sizes of zero or less are not applied to the host or panels, but _panelWidth is still
        /// stored, so a zero width puts the row at X 0 for every index.
        /// </summary>
        public void ConfigureSize(double panelWidth, double panelHeight)
        {
            _panelWidth = panelWidth;
            _panelHeight = panelHeight;
            if (panelHeight > 0)
            {
                Height = panelHeight;
                MaxHeight = panelHeight;
            }

            foreach (FrameworkElement p in _panels)
            {
                if (_panelWidth > 0)
                {
                    p.Width = _panelWidth;
                }
                if (panelHeight > 0)
                {
                    p.Height = panelHeight;
                    p.MaxHeight = panelHeight;
                }
            }

            // Repositions the row at once for the new width; for example, index 2 at width 300
            // gives X -600.
            ApplyTransformX(-_currentIndex * _panelWidth);
            ApplyRestVisibility(_currentIndex);
            UpdateClip();
        }

        public FrameworkElement GetPanel(int index)
        {
            // Out-of-range indexes return null rather than throwing.
            if (index < 0 || index >= _panels.Count)
            {
                return null;
            }
            return _panels[index];
        }

        public void AddPanel(FrameworkElement panel)
        {
            if (panel == null)
            {
                return;
            }
            // With Width set, left/top alignment places panel i at i * PanelWidth along the track,
            // matching the offsets the transform uses.
            panel.HorizontalAlignment = HorizontalAlignment.Left;
            panel.VerticalAlignment = VerticalAlignment.Top;
            if (_panelWidth > 0)
            {
                panel.Width = _panelWidth;
            }
            _track.Children.Add(panel);
            _panels.Add(panel);
            // Keeps a newly added panel from taking input unless it sits at the current index.
            ApplyRestVisibility(_currentIndex);
        }

        public void ClearPanels()
        {
            // Stops the storyboard and backup timer before the panels they refer to are removed.
            AbortSlide();
            _track.Children.Clear();
            _panels.Clear();
            _currentIndex = 0;
            _translate.X = 0;
            UpdateClip();
        }

        public void ResetSlideState(int index = 0)
        {
            AbortSlide();
            // Clamps into range: with 3 panels, 5 becomes 2 and -1 becomes 0; with none, any index
            // becomes 0.
            _currentIndex = Math.Max(0, Math.Min(index, Math.Max(0, _panels.Count - 1)));
            ApplyTransformX(-_currentIndex * _panelWidth);
            ApplyRestVisibility(_currentIndex);
            UpdateClip();
        }

        /// <summary>
        /// Does not move the row or call the interrupted slide's onComplete; ResetSlideState,
        /// ClearPanels and SlideTo's instant paths set the transform themselves afterwards.
        /// </summary>
        public void AbortSlide()
        {
            StopActiveAnimation();
            ResetAnimatingState();
        }

        /// <summary>
        /// The index is clamped to the panel range. onComplete runs once the row rests at the
        /// target, at once on the instant paths, and any exception it throws is swallowed.
        /// </summary>
        public void SlideTo(int index, bool animate, Action onComplete = null)
        {
            if (_panels.Count == 0)
            {
                ResetAnimatingState();
                SafeInvoke(onComplete);
                return;
            }

            index = Math.Max(0, Math.Min(index, _panels.Count - 1));
            int oldIndex = _currentIndex;
            double targetX = -index * _panelWidth;

            // With a zero width the target is X 0 for every index, so there is no distance to
            // animate.
            if (!animate || _panelWidth <= 0)
            {
                AbortSlide();
                _currentIndex = index;
                ApplyTransformX(targetX);
                ApplyRestVisibility(index);
                UpdateClip();
                SafeInvoke(onComplete);
                return;
            }

            // Already at the target within half a pixel: settle at once instead of starting an
            // animation.
            if (oldIndex == index && Math.Abs(_translate.X - targetX) < 0.5)
            {
                AbortSlide();
                _currentIndex = index;
                ApplyTransformX(targetX);
                ApplyRestVisibility(index);
                UpdateClip();
                SafeInvoke(onComplete);
                return;
            }

            // Stops any earlier slide's storyboard and timer so that only one animation drives X.
            StopActiveAnimation();
            PrepareForSlide(oldIndex, index);
            _isAnimating = true;
            _currentIndex = index;

            // Starts from the current X rather than the old index's rest position. A row
            // interrupted at -150 while going from 0 to -300 slides from -150 back to 0 when sent
            // to index 0.
            DoubleAnimation moveAnim = new DoubleAnimation
            {
                From = _translate.X,
                To = targetX,
                Duration = TimeSpan.FromMilliseconds(SlideDurationMs),
                EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut }
            };

            _activeStoryboard = new Storyboard();
            _activeStoryboard.Children.Add(moveAnim);
            Storyboard.SetTarget(moveAnim, _translate);
            Storyboard.SetTargetProperty(moveAnim, "X");

            // Captured by both handlers so the settle steps and onComplete run once, whichever
            // handler fires first.
            bool finished = false;
            _activeStoryboard.Completed += (s, e) => {
                if (finished) return;
                finished = true;

                StopActiveAnimation();
                ApplyTransformX(targetX);
                ResetAnimatingState();
                ApplyRestVisibility(index);
                UpdateClip();
                SafeInvoke(onComplete);
            };

            _safetyTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(AnimSafetyMs) };
            _safetyTimer.Tick += (s, e) => {
                // Ignores a tick from a timer that a newer slide, or a stop, has replaced.
                if (_safetyTimer != s)
                {
                    return;
                }
                StopSafetyTimer();

                // The timer has won the race, so the storyboard is stopped here and the row is
                // snapped to targetX below.
                if (_activeStoryboard != null)
                {
                    _activeStoryboard.Stop();
                    _activeStoryboard = null;
                }

                if (finished) return;
                finished = true;
                ApplyTransformX(targetX);
                ResetAnimatingState();
                ApplyRestVisibility(index);
                UpdateClip();
                SafeInvoke(onComplete);
            };
            // The timer starts before the storyboard, so the backup is in place as soon as the
            // animation can complete.
            _safetyTimer.Start();
            _activeStoryboard.Begin();
        }

        public void ResetAnimatingState()
        {
            _isAnimating = false;
        }

        private void PrepareForSlide(int fromIndex, int toIndex)
        {
            for (int i = 0; i < _panels.Count; i++)
            {
                _panels[i].Visibility = Visibility.Visible;
                _panels[i].IsHitTestVisible = (i == fromIndex || i == toIndex);
            }
        }

        private void ApplyRestVisibility(int currentIndex)
        {
            for (int i = 0; i < _panels.Count; i++)
            {
                _panels[i].Visibility = Visibility.Visible;
                _panels[i].IsHitTestVisible = (i == currentIndex);
            }
        }

        private void ApplyTransformX(double x)
        {
            _translate.X = x;
        }

        private void UpdateClip()
        {
            // Prefers the configured slot size and falls back to the host's laid-out size.
            double w = _panelWidth > 0 ? _panelWidth : ActualWidth;
            double h = _panelHeight > 0 ? _panelHeight : ActualHeight;
            // Until a positive size is known, the clip keeps its previous rectangle.
            if (w <= 0 || h <= 0)
            {
                return;
            }
            _clipGeometry.Rect = new Windows.Foundation.Rect(0, 0, w, h);
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateClip();
        }

        private void StopSafetyTimer()
        {
            // Clears the field before stopping, so the old timer fails the Tick handler's identity
            // check; exceptions from Stop are ignored.
            var timer = _safetyTimer;
            _safetyTimer = null;
            if (timer == null)
            {
                return;
            }
            try
            {
                timer.Stop();
            }
            catch
            {
            }
        }

        private void StopActiveAnimation()
        {
            StopSafetyTimer();
            if (_activeStoryboard != null)
            {
                try
                {
                    _activeStoryboard.Stop();
                }
                catch
                {
                }
                _activeStoryboard = null;
            }
        }

        /// <summary>
        /// Exceptions from the callback are swallowed so the slide state stays settled even if the
        /// caller's code fails.
        /// </summary>
        private static void SafeInvoke(Action action)
        {
            try
            {
                if (action != null)
                {
                    action();
                }
            }
            catch
            {
            }
        }
    }
}
