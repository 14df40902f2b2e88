/*
 * A modal overlay that lists pen style entries as a two-column scrollable card grid. It grows out
 * of an anchor element when opened, shrinks back into it when closed, and reports the chosen
 * entry. Callers first use BindItems to store entries and rebuild the grid, then
 * PlayOpenFromAnchor, which measures the anchor against the host and animates the dialog's
 * composition visual from the anchor's centre to its resting place. Releasing a card without
 * dragging highlights it, pops it, plays the dismiss animation and raises Confirmed then Closed.
 * The close button and presses outside the dialog raise only Closed. isClosing and
 * outsideDismissEnabled are shared guards, and plain data classes for categories and selection
 * groups follow.
 */
#nullable disable warnings
// 画笔款式更多弹窗（复合运动曲线动画）
using Lib.Model;
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Threading.Tasks;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.UI;
using Windows.UI.Core;
using Windows.UI.Composition;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Hosting;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Media.Animation;

namespace Lib.MultiInput.ClothChoose
{
    public sealed class UC_ClothItem_Draw_PenTypeMorePicker : Grid
    {
        /// <summary>
        /// Raised after the dismiss animation with the entry whose card was released without a
        /// drag; Closed always follows it.
        /// </summary>
        public event Action<ClothPenTypeImageEntry> Confirmed;
        /// <summary>
        /// Raised after every dismiss, whether it came from a selection, the close button or an
        /// outside press.
        /// </summary>
        public event Action Closed;

        private const double CardHeight = 220d;
        private const double CardMargin = 8d;
        private const int ColumnsPerRow = 2;
        private const int VisibleRows = 3;
        /// <summary>
        /// A card is 220 high with an 8 margin above and below, giving 236 per row; this is used
        /// for the visible area and as the step of a hint tap.
        /// </summary>
        private static readonly double RowHeight = 236d;
        /// <summary>
        /// 236 × 3 = 708, so three rows fit before the scroll viewer has anything to scroll.
        /// </summary>
        private static readonly double ScrollAreaHeight = RowHeight * VisibleRows;
        private const double DialogWidth = 700d;
        /// <summary>
        /// The shell starts an opening at this scale and ends a closing at it, so it appears to
        /// grow from and shrink into the anchor.
        /// </summary>
        private const double AnchorStartScale = 0.14; // 从锚点位置弹出时的起始缩放
        private const int ShellAnimMs = 280;

        private readonly Grid dialogShell;
        private readonly ScrollViewer scrollViewer;
        private readonly Grid itemsGrid;
        private readonly Border scrollHintHost;
        /// <summary>
        /// Cards of the current grid, refilled by RebuildGrid; HighlightCard walks it to restyle
        /// every card.
        /// </summary>
        private readonly List<Border> cardBorders = new List<Border>();
        /// <summary>
        /// Press position of each card in the card's own coordinates; moves on a card with no entry
        /// here are ignored.
        /// </summary>
        private readonly Dictionary<Border, Point> cardPressPoints = new Dictionary<Border, Point>();
        /// <summary>
        /// Cards whose current press became a drag or scroll; releasing one of them does not select
        /// it.
        /// </summary>
        private readonly HashSet<Border> cardScrollGestures = new HashSet<Border>();
        /// <summary>
        /// How far in pixels, on either axis, a pointer may drift from its press point before the
        /// press counts as a drag.
        /// </summary>
        private const double ScrollGestureThreshold = 12d;

        private IReadOnlyList<ClothPenTypeImageEntry> items = Array.Empty<ClothPenTypeImageEntry>();
        private ClothPenTypeImageEntry selectedItem;
        /// <summary>
        /// Set by the first close and cleared only by BindItems, so later closes, selections and
        /// outside presses do nothing until the picker is bound again.
        /// </summary>
        private bool isClosing;
        /// <summary>
        /// False until the opening animation and hint refresh finish, so a press during opening
        /// cannot close the picker.
        /// </summary>
        private bool outsideDismissEnabled;
        /// <summary>
        /// Card under the current press; an intermediate scroll while it is set marks that card as
        /// dragged.
        /// </summary>
        private Border activePressedCard;

        // 保存锚点与宿主信息
        private Windows.Foundation.Rect anchorRect;
        /// <summary>
        /// Host size captured at open. While it is zero, GetAnchorOffset returns (0, 0) and the
        /// shell opens and closes in place.
        /// </summary>
        private double hostWidth;
        private double hostHeight;

        // Composition 关键帧动画
        private Visual shellVisual;
        /// <summary>
        /// Compositor of the shell visual, used to build the easings, key frame animations and the
        /// scoped batch.
        /// </summary>
        private Compositor shellCompositor;

        /// <summary>
        /// Full-size dimmed layer; a press outside the centred dialog closes it. The dialog has a
        /// title row with a close button and a scroll area of pen cards (two per row, three rows
        /// visible) with a "more below" hint at its bottom.
        /// </summary>
        public UC_ClothItem_Draw_PenTypeMorePicker()
        {
            // A non-null background makes the whole layer hit-testable, so presses outside the
            // dialog reach OnOutsidePointerPressed.
            Background = new SolidColorBrush(Color.FromArgb(110, 0, 0, 0));
            PointerPressed += OnOutsidePointerPressed;
            Loaded += OnLoaded;

            dialogShell = new Grid
            {
                Width = DialogWidth,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                Padding = new Thickness(16),
                CornerRadius = new CornerRadius(28),
                Background = new SolidColorBrush(Color.FromArgb(235, 36, 32, 40))
            };
            dialogShell.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // Fixed-height scroll row; the scroll hint shares this row and overlays the bottom of
            // the cards.
            dialogShell.RowDefinitions.Add(new RowDefinition { Height = new GridLength(ScrollAreaHeight) });
            // The composition centre point has to follow the shell's size so scaling pivots on its
            // middle.
            dialogShell.SizeChanged += DialogShell_SizeChanged;

            var header = new Grid { Margin = new Thickness(8, 0, 0, 8) };
            header.Children.Add(new TextBlock
            {
                Text = "更多画笔",
                FontSize = 24,
                FontWeight = Windows.UI.Text.FontWeights.Bold,
                Foreground = new SolidColorBrush(Colors.White),
                VerticalAlignment = VerticalAlignment.Center
            });
            var closeButton = new Button
            {
                Content = "关闭",
                HorizontalAlignment = HorizontalAlignment.Right,
                FontSize = 18
            };
            closeButton.Click += CloseButton_Click;
            header.Children.Add(closeButton);
            dialogShell.Children.Add(header);

            itemsGrid = new Grid();
            scrollViewer = new ScrollViewer
            {
                HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
                VerticalScrollBarVisibility = ScrollBarVisibility.Hidden,
                Content = itemsGrid
            };
            // Each view change re-evaluates the hint and, while a card is pressed, flags scrolling
            // as a drag on that card.
            scrollViewer.ViewChanged += ScrollViewer_ViewChanged;
            Grid.SetRow(scrollViewer, 1);
            dialogShell.Children.Add(scrollViewer);

            scrollHintHost = new Border
            {
                Height = 56,
                Padding = new Thickness(24, 0, 24, 0),
                CornerRadius = new CornerRadius(28),
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Bottom,
                Margin = new Thickness(0, 0, 0, 12),
                Background = new SolidColorBrush(Color.FromArgb(150, 20, 16, 12)),
                Visibility = Visibility.Collapsed,
                IsHitTestVisible = false,
                Child = new TextBlock
                {
                    Text = "下滑查看更多",
                    FontSize = 16,
                    Foreground = new SolidColorBrush(Color.FromArgb(210, 255, 255, 255)),
                    VerticalAlignment = VerticalAlignment.Center
                }
            };
            scrollHintHost.Tapped += ScrollHint_Tapped;
            Grid.SetRow(scrollHintHost, 1);
            dialogShell.Children.Add(scrollHintHost);

            Children.Add(dialogShell);
        }

        /// <summary>
        /// Stores the entries (null becomes empty) and the current selection, and clears both close
        /// flags so a reused picker can close again. It then resets scrolling to the top. When a
        /// window dispatcher exists, the grid rebuild is queued on it instead of running inline.
        /// </summary>
        public void BindItems(IReadOnlyList<ClothPenTypeImageEntry> penItems, ClothPenTypeImageEntry current)
        {
            items = penItems ?? Array.Empty<ClothPenTypeImageEntry>();
            selectedItem = current;
            isClosing = false;
            outsideDismissEnabled = false;
            ResetScrollState();
            var dispatcher = Window.Current?.CoreWindow?.Dispatcher;
            if (dispatcher != null)
            {
                _ = dispatcher.RunAsync(CoreDispatcherPriority.Normal, () => RebuildGrid());
                return;
            }
            RebuildGrid();
        }

        /// <summary>
        /// 从锚点弹出，Composition 关键帧动画。
        /// </summary>
        public async void PlayOpenFromAnchor(FrameworkElement anchor, FrameworkElement host)
        {
            // Outside dismissal stays off for the whole opening.
            outsideDismissEnabled = false;
            // Both waits poll every 16 ms for nonzero sizes and give up silently at their limits,
            // so the animation can start with zero sizes.
            await WaitForLayoutAsync(host, anchor);
            await WaitForDialogShellLayoutAsync();

            // Checked after the waits; WaitForLayoutAsync returns at once when either element is
            // null.
            if (anchor == null || host == null) return;

            // Anchor top-left in host coordinates; together with host size it feeds
            // GetAnchorOffset.
            var anchorOrigin = anchor.TransformToVisual(host).TransformPoint(new Point(0, 0));
            anchorRect = new Windows.Foundation.Rect(anchorOrigin.X, anchorOrigin.Y, anchor.ActualWidth, anchor.ActualHeight);
            hostWidth = host.ActualWidth;
            hostHeight = host.ActualHeight;

            EnsureShellVisual();
            // The pivot must be set before scaling, or the shell would shrink toward its top-left
            // corner.
            UpdateShellCenterPoint();

            var (ox, oy) = GetAnchorOffset();
            // Places the shell at the anchor offset, at 0.14 scale and fully transparent, without
            // animation; this becomes the start frame.
            SetShellState(ox, oy, AnchorStartScale, AnchorStartScale, 0f);

            // Zero offset is the shell's laid-out centred position; awaiting returns when the
            // composition batch completes.
            await AnimateShellCompositionAsync(0, 0, 1, 1, 1f, opening: true);

            ResetScrollState();
            // Retries the hint until the scroll viewer reports an extent, since the grid built
            // during BindItems may not be measured yet.
            await EnsureScrollHintUpdatedAsync();
            outsideDismissEnabled = true;
        }

        /// <summary>
        /// Jumps to offset 0 at zoom 1 with animation disabled, then recomputes the hint.
        /// </summary>
        private void ResetScrollState()
        {
            scrollViewer.ChangeView(0, 0, 1, true);
            UpdateScrollHint();
        }

        /// <summary>
        /// Up to 12 tries about 16 ms apart, each forcing layout and recomputing the hint, stopping
        /// early once more than 4 px can scroll. With three rows or fewer the loop runs to its end
        /// and the hint stays hidden.
        /// </summary>
        private async Task EnsureScrollHintUpdatedAsync()
        {
            for (int i = 0; i < 12; i++)
            {
                scrollViewer.UpdateLayout();
                UpdateScrollHint();
                if (scrollViewer.ScrollableHeight > 4)
                    return;
                await Task.Delay(16);
            }
        }

        /// <summary>
        /// Waits 360 ms, longer than the 280 ms shell animation, so the jump back to the top
        /// happens after the shell has faded out.
        /// </summary>
        private async Task ResetScrollStateDelayedAsync()
        {
            await Task.Delay(360);
            ResetScrollState();
        }

        /// <summary>
        /// Fetches the element's composition visual once; called from Loaded and before each
        /// animation step.
        /// </summary>
        private void EnsureShellVisual()
        {
            if (shellVisual != null) return;
            shellVisual = ElementCompositionPreview.GetElementVisual(dialogShell);
            shellCompositor = shellVisual.Compositor;
        }

        /// <summary>
        /// Sets the pivot to the middle of the shell's laid-out size, so a 700 × 800 shell gets
        /// (350, 400). Skipped while layout has not given a size.
        /// </summary>
        private void UpdateShellCenterPoint()
        {
            if (shellVisual == null) return;
            double w = dialogShell.ActualWidth;
            double h = dialogShell.ActualHeight;
            if (w <= 0 || h <= 0) return;
            shellVisual.CenterPoint = new Vector3((float)(w * 0.5), (float)(h * 0.5), 0f);
        }

        /// <summary>
        /// Writes offset, scale and opacity directly; AnimateShellCompositionAsync reads these back
        /// as its start frame.
        /// </summary>
        private void SetShellState(double tx, double ty, double sx, double sy, float opacity)
        {
            EnsureShellVisual();
            shellVisual.Offset = new Vector3((float)tx, (float)ty, 0f);
            shellVisual.Scale = new Vector3((float)sx, (float)sy, 1f);
            shellVisual.Opacity = opacity;
        }

        /// <summary>
        /// Polls up to 24 times, roughly 0.4 s, forcing layout between checks until the shell has
        /// both a width and a height.
        /// </summary>
        private async Task WaitForDialogShellLayoutAsync()
        {
            for (int i = 0; i < 24; i++)
            {
                if (dialogShell.ActualWidth > 0 && dialogShell.ActualHeight > 0)
                    return;
                dialogShell.UpdateLayout();
                await Task.Delay(16);
            }
        }

        /// <summary>
        /// Polls up to 12 times at 16 ms for host size and anchor width; anchor height is not
        /// checked.
        /// </summary>
        private static async Task WaitForLayoutAsync(FrameworkElement host, FrameworkElement anchor)
        {
            if (host == null || anchor == null) return;
            for (int i = 0; i < 12; i++)
            {
                if (host.ActualWidth > 0 && host.ActualHeight > 0 && anchor.ActualWidth > 0)
                    return;
                await Task.Delay(16);
            }
        }

        /// <summary>
        /// Offset that moves the shell's centre onto the anchor's centre, treating the host centre
        /// as the shell's resting centre. For a 1920 × 1080 host and an 80 × 80 anchor at (100,
        /// 900), the anchor centre (140, 940) gives an offset of (140 − 960, 940 − 540) = (−820,
        /// 400).
        /// </summary>
        private (double ox, double oy) GetAnchorOffset()
        {
            // 从锚点元素位置计算偏移
            if (hostWidth <= 0 || hostHeight <= 0) return (0, 0);
            double hcx = hostWidth / 2;
            double hcy = hostHeight / 2;
            double acx = anchorRect.X + anchorRect.Width / 2;
            double acy = anchorRect.Y + anchorRect.Height / 2;
            return (acx - hcx, acy - hcy);
        }

        /// <summary>
        /// Animates offset, scale and opacity from the visual's current values to the targets over
        /// 280 ms, with one easing shared by all three. The returned task completes when the scoped
        /// batch finishes.
        /// </summary>
        private Task AnimateShellCompositionAsync(double endTx, double endTy, double endScaleX, double endScaleY, float endOpacity, bool opening)
        {
            EnsureShellVisual();
            UpdateShellCenterPoint();

            var cp = shellVisual.Offset;
            var cs = shellVisual.Scale;
            // Key frame 0 uses these values, so when opening, the start is what SetShellState has
            // just written.
            float sx0 = cp.X, sy0 = cp.Y, sscx0 = cs.X, sscy0 = cs.Y;
            float op0 = shellVisual.Opacity;

            var tcs = new TaskCompletionSource<bool>();
            var c = shellCompositor;
            var dur = TimeSpan.FromMilliseconds(ShellAnimMs);

            // 打开与关闭使用不同的三次贝塞尔曲线
            CubicBezierEasingFunction spring1 = opening
                ? c.CreateCubicBezierEasingFunction(new Vector2(0.05f, 0.72f), new Vector2(0.15f, 1.0f))
                : c.CreateCubicBezierEasingFunction(new Vector2(0.4f, 0f), new Vector2(0.9f, 1f));

            // Opening uses a curve that jumps ahead and settles (0.05, 0.72)/(0.15, 1), while
            // closing starts slowly and speeds up (0.4, 0)/(0.9, 1). The batch must exist before
            // the animations start so that it tracks them.
            var batch = c.CreateScopedBatch(CompositionBatchTypes.Animation);
            // TrySetResult keeps a repeated completion from throwing.
            batch.Completed += (s, e) => tcs.TrySetResult(true);

            // Offset 动画
            var anim1 = c.CreateVector3KeyFrameAnimation();
            anim1.Duration = dur;
            anim1.InsertKeyFrame(0f, new Vector3(sx0, sy0, 0f));
            anim1.InsertKeyFrame(1f, new Vector3((float)endTx, (float)endTy, 0f), spring1);

            // Scale 动画
            var anim2 = c.CreateVector3KeyFrameAnimation();
            anim2.Duration = dur;
            anim2.InsertKeyFrame(0f, new Vector3(sscx0, sscy0, 1f));
            anim2.InsertKeyFrame(1f, new Vector3((float)endScaleX, (float)endScaleY, 1f), spring1);

            // Opacity easing 动画
            var anim3 = c.CreateScalarKeyFrameAnimation();
            anim3.Duration = dur;
            anim3.InsertKeyFrame(0f, op0);
            anim3.InsertKeyFrame(1f, endOpacity, spring1);

            shellVisual.StartAnimation("Offset", anim1);
            shellVisual.StartAnimation("Scale", anim2);
            shellVisual.StartAnimation("Opacity", anim3);

            // Ending the batch after all three starts makes Completed wait for every one of them.
            batch.End();

            return tcs.Task;
        }

        /// <summary>
        /// Clears the grid and all per-card tracking, then adds two star columns and one
        /// auto-height row for every two entries.
        /// </summary>
        private void RebuildGrid()
        {
            scrollViewer.Content = itemsGrid;
            itemsGrid.Children.Clear();
            itemsGrid.RowDefinitions.Clear();
            itemsGrid.ColumnDefinitions.Clear();
            cardBorders.Clear();
            cardPressPoints.Clear();
            cardScrollGestures.Clear();

            for (int i = 0; i < ColumnsPerRow; i++)
                itemsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            // With no entries, one centred placeholder text replaces the cards.
            if (items.Count <= 0)
            {
                itemsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                itemsGrid.Children.Add(new TextBlock
                {
                    Text = "暂无图形画笔",
                    Foreground = new SolidColorBrush(Color.FromArgb(120, 255, 255, 255)),
                    HorizontalAlignment = HorizontalAlignment.Center,
                    Margin = new Thickness(0, 40, 0, 40)
                });
                UpdateScrollHint();
                _ = EnsureScrollHintUpdatedAsync();
                return;
            }

            // Ceiling division: 5 entries give (5 + 1) / 2 = 3 rows.
            int rows = (items.Count + ColumnsPerRow - 1) / ColumnsPerRow;
            for (int r = 0; r < rows; r++)
                itemsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            for (int i = 0; i < items.Count; i++)
            {
                var entry = items[i];
                var card = BuildCard(entry);
                cardBorders.Add(card);
                // Entry i goes to row i / 2 and column i % 2, so index 5 lands in row 2, column 1.
                int row = i / ColumnsPerRow;
                int col = i % ColumnsPerRow;
                Grid.SetRow(card, row);
                Grid.SetColumn(card, col);
                itemsGrid.Children.Add(card);
            }

            UpdateScrollHint();
            // Layout has not run yet at this point, so the hint is rechecked asynchronously
            // without awaiting.
            _ = EnsureScrollHintUpdatedAsync();
        }

        /// <summary>
        /// Shows the hint when more than 4 px can scroll and the view is more than 4 px from the
        /// bottom. With ScrollableHeight 300, an offset of 295 shows it and 296 hides it.
        /// </summary>
        private void UpdateScrollHint()
        {
            bool hasMoreBelow = scrollViewer.ScrollableHeight > 4 &&
                                scrollViewer.VerticalOffset < scrollViewer.ScrollableHeight - 4;
            scrollHintHost.Visibility = hasMoreBelow ? Visibility.Visible : Visibility.Collapsed;
            scrollHintHost.IsHitTestVisible = hasMoreBelow;
        }

        private void ScrollHint_Tapped(object sender, TappedRoutedEventArgs e)
        {
            if (scrollViewer.ScrollableHeight <= 4) return;
            // Scrolls down one 236 px row with animation, clamped to the end: from offset 200 of
            // 300 it moves to 300, not 436.
            double target = Math.Min(scrollViewer.VerticalOffset + RowHeight, scrollViewer.ScrollableHeight);
            scrollViewer.ChangeView(null, target, null, false);
            e.Handled = true;
        }

        /// <summary>
        /// A card counts as selected when its ImagePath equals the current entry's, ignoring case.
        /// The catalog decides between the dark preview background and white, and that choice also
        /// sets the caption colour.
        /// </summary>
        private Border BuildCard(ClothPenTypeImageEntry entry)
        {
            bool isSelected = selectedItem != null &&
                              string.Equals(selectedItem.ImagePath, entry.ImagePath, StringComparison.OrdinalIgnoreCase);
            bool previewDark = ClothPenTypeImageCatalog.UsesDarkPreviewBackground(entry);

            var border = new Border
            {
                Height = CardHeight,
                Margin = new Thickness(CardMargin),
                CornerRadius = new CornerRadius(18),
                Background = previewDark ? new SolidColorBrush(ClothPenTypeImageCatalog.DarkPreviewBackgroundColor) : new SolidColorBrush(Colors.White),
                BorderThickness = new Thickness(2),
                BorderBrush = new SolidColorBrush(
                    isSelected
                        ? Color.FromArgb(140, 255, 255, 255)
                        : Color.FromArgb(45, 255, 255, 255)),
                Tag = entry
            };

            var overlay = new Grid();
            var image = new Image
            {
                Stretch = Windows.UI.Xaml.Media.Stretch.Uniform,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                Margin = new Thickness(10, 10, 10, 24)
            };
            // If the helper returns null, the card shows only its caption.
            var bmp = ImageLoadHelper.LoadBitmapSafe(entry.ImagePath);
            if (bmp != null) image.Source = bmp;
            overlay.Children.Add(image);

            // The caption ignores hit testing, so presses on it reach the border's handlers.
            overlay.Children.Add(new TextBlock
            {
                Text = entry.DisplayName,
                FontSize = 11,
                Foreground = previewDark
                    ? new SolidColorBrush(Color.FromArgb(0xA0, 0xFF, 0xFF, 0xFF))
                    : new SolidColorBrush(Color.FromArgb(0x62, 0x3C, 0x28, 0x1C)),
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Bottom,
                Margin = new Thickness(0, 0, 10, 8),
                IsHitTestVisible = false
            });

            // Tag holds the entry, and the release and highlight handlers read it back from there.
            border.Child = overlay;
            border.PointerPressed += Card_PointerPressed;
            border.PointerMoved += Card_PointerMoved;
            border.PointerReleased += Card_PointerReleased;
            return border;
        }

        private void ScrollViewer_ViewChanged(object sender, ScrollViewerViewChangedEventArgs e)
        {
            UpdateScrollHint();

            // Only intermediate changes during a press count as a drag; the final change of a
            // scroll does not mark anything.
            if (!e.IsIntermediate || activePressedCard == null)
                return;

            cardScrollGestures.Add(activePressedCard);
        }

        /// <summary>
        /// Records the press point and clears any earlier drag flag for this card, starting a fresh
        /// tap-or-drag decision.
        /// </summary>
        private void Card_PointerPressed(object sender, PointerRoutedEventArgs e)
        {
            if (!(sender is Border card))
                return;

            activePressedCard = card;
            cardPressPoints[card] = e.GetCurrentPoint(card).Position;
            cardScrollGestures.Remove(card);
        }

        /// <summary>
        /// Flags the card once the pointer, still in contact, is more than 12 px from its press
        /// point on either axis. A move of (5, 13) counts; (12, 12) does not.
        /// </summary>
        private void Card_PointerMoved(object sender, PointerRoutedEventArgs e)
        {
            if (!(sender is Border card))
                return;

            if (!cardPressPoints.TryGetValue(card, out var pressPoint))
                return;

            if (!e.Pointer.IsInContact)
                return;

            var current = e.GetCurrentPoint(card).Position;
            var dx = Math.Abs(current.X - pressPoint.X);
            var dy = Math.Abs(current.Y - pressPoint.Y);
            if (dx > ScrollGestureThreshold || dy > ScrollGestureThreshold)
                cardScrollGestures.Add(card);
        }

        /// <summary>
        /// A release selects only if neither the move check nor an intermediate scroll flagged the
        /// card, and the card's tracking is removed either way. A selection highlights the card,
        /// plays the pop and then closes; releases after closing has begun are ignored.
        /// </summary>
        private async void Card_PointerReleased(object sender, PointerRoutedEventArgs e)
        {
            if (isClosing)
                return;

            if (!(sender is Border card) || !(card.Tag is ClothPenTypeImageEntry entry))
                return;

            if (activePressedCard == card)
                activePressedCard = null;

            if (cardScrollGestures.Contains(card))
            {
                cardPressPoints.Remove(card);
                cardScrollGestures.Remove(card);
                return;
            }

            cardPressPoints.Remove(card);
            cardScrollGestures.Remove(card);

            selectedItem = entry;
            HighlightCard(card);
            await AnimateCardSelectPopAsync(card);
            await CloseWithSelectionAsync(entry);
        }

        /// <summary>
        /// Restyles every card against selectedItem by ImagePath, ignoring case, giving a match a
        /// thicker warm border that differs from the white border BuildCard gives the initial
        /// selection.
        /// </summary>
        private void HighlightCard(Border card)
        {
            foreach (var c in cardBorders)
            {
                var e = c.Tag as ClothPenTypeImageEntry;
                bool sel = e != null && selectedItem != null &&
                           string.Equals(e.ImagePath, selectedItem.ImagePath, StringComparison.OrdinalIgnoreCase);
                c.BorderBrush = new SolidColorBrush(
                    sel ? Color.FromArgb(200, 255, 210, 120)
                        : Color.FromArgb(45, 255, 255, 255));
                c.BorderThickness = new Thickness(sel ? 3 : 2);
            }
        }

        /// <summary>
        /// Scales the card to 1.1 halfway through and back to 1 over 200 ms, pivoting on its
        /// centre. It then returns after a fixed 220 ms delay rather than waiting for the animation
        /// to report completion.
        /// </summary>
        private static async Task AnimateCardSelectPopAsync(Border card)
        {
            var visual = ElementCompositionPreview.GetElementVisual(card);
            var compositor = visual.Compositor;
            float cw = (float)card.ActualWidth, ch = (float)card.ActualHeight;
            if (cw > 0 && ch > 0)
                visual.CenterPoint = new Vector3(cw / 2f, ch / 2f, 0f);

            var easing = compositor.CreateCubicBezierEasingFunction(new Vector2(0.2f, 0.8f), new Vector2(0.2f, 1.0f));
            var anim = compositor.CreateVector3KeyFrameAnimation();
            anim.Duration = TimeSpan.FromMilliseconds(200);
            anim.InsertKeyFrame(0f, new Vector3(1f, 1f, 1f));
            anim.InsertKeyFrame(0.5f, new Vector3(1.1f, 1.1f, 1f), easing);
            anim.InsertKeyFrame(1f, new Vector3(1f, 1f, 1f), easing);
            visual.StartAnimation("Scale", anim);
            await Task.Delay(220);
        }

        /// <summary>
        /// Selection path: guarded by isClosing, plays the dismiss animation, schedules the delayed
        /// scroll reset, then raises Confirmed before Closed.
        /// </summary>
        private async Task CloseWithSelectionAsync(ClothPenTypeImageEntry entry)
        {
            if (isClosing) return;
            isClosing = true;
            outsideDismissEnabled = false;
            await AnimateDismissAsync();
            _ = ResetScrollStateDelayedAsync();
            Confirmed?.Invoke(entry);
            Closed?.Invoke();
        }

        /// <summary>
        /// Dismissal without a selection, used by the close button and by outside presses; raises
        /// only Closed.
        /// </summary>
        private async void Close()
        {
            if (isClosing) return;
            isClosing = true;
            outsideDismissEnabled = false;
            await AnimateDismissAsync();
            _ = ResetScrollStateDelayedAsync();
            Closed?.Invoke();
        }

        /// <summary>
        /// Shrinks and fades the shell toward the anchor offset computed from the values stored at
        /// open, using the closing curve.
        /// </summary>
        private async Task AnimateDismissAsync()
        {
            var (ox, oy) = GetAnchorOffset();
            await AnimateShellCompositionAsync(ox, oy, AnchorStartScale, AnchorStartScale, 0f, opening: false);
        }

        private void OnOutsidePointerPressed(object sender, PointerRoutedEventArgs e)
        {
            // Ignored until opening finishes and after closing starts; presses inside the dialog's
            // bounds are ignored.
            if (!outsideDismissEnabled || isClosing) return;
            var pos = e.GetCurrentPoint(this).Position;
            // Dialog bounds converted into this layer's coordinates so they can be compared with
            // the pointer position.
            var dialogRect = dialogShell.TransformToVisual(this)
                .TransformBounds(new Windows.Foundation.Rect(0, 0, dialogShell.ActualWidth, dialogShell.ActualHeight));
            if (!dialogRect.Contains(pos))
                Close();
        }

        private void DialogShell_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateShellCenterPoint();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Fetches the shell visual once loaded so it is ready before any animation.
            EnsureShellVisual();
        }
    }

    /// <summary>
    /// Top-level category record with a name, an icon file and a list of Cat2Info children; plain
    /// data with no behaviour here.
    /// </summary>
    public class Cat1Info
    {
        public string guid { get; set; }
        public string ico_file { get; set; }
        public string cat_name { get; set; }
        public List<Cat2Info> children { get; set; }
    }

    /// <summary>
    /// Child category; cat_content is typed object, so its shape depends on whatever fills it, not
    /// on this class.
    /// </summary>
    public class Cat2Info
    {
        public string guid { get; set; }
        public string ico_file { get; set; }
        public string cat_name { get; set; }
        public int cat_type { get; set; }
        public object cat_content { get; set; }
    }

    /// <summary>
    /// Selection group settings: count bounds, grid shape (ColCount defaults to 1), media display
    /// mode and its items. Nothing here checks that MinSltCount is at most MaxSltCount.
    /// </summary>
    public class SelectGroup
    {
        public int MinSltCount { get; set; }
        public int MaxSltCount { get; set; }
        public int RowCount { get; set; }
        public int ColCount { get; set; } = 1;
        public bool ForceHeightEqualWidth { get; set; }
        public MediaDisplayMode MediaDisplay { get; set; }
        public List<SelectGroupItem> ele_childs { get; set; }
    }

    /// <summary>
    /// One option within a SelectGroup's ele_childs list, carrying a layer type, file path, image
    /// URL, option id and prompt text.
    /// </summary>
    public class SelectGroupItem
    {
        public System.layertype layer_type { get; set; }
        public string file_path { get; set; }
        public bool slt { get; set; }
        public string plat_img_url { get; set; }
        public string option_id { get; set; }
        public string prompt { get; set; }
        public bool enable_promit { get; set; }
    }
}
