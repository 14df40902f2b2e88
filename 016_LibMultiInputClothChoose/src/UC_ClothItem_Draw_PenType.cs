/*
 * Builds a pen-type chooser as a 2x4 grid: four line pens across the top row, and three raster
 * pens plus a "more" button across the bottom row. Exactly one of three selection states is active
 * at a time: a line pen, a raster pen, or an extra pen from the catalog. Each selection updates
 * the cell highlights and the more-button content, then raises the color and pen-type callbacks.
 * SetColor writes the color into the shared DrawConfigInfo and redraws every preview, and each
 * cell also redraws its own preview when it loads. The more button opens a picker inside the
 * caller-supplied OverlayHost, and confirming in that picker selects an extra pen.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Documents;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using Color = System.Drawing.Color;

namespace Lib.MultiInput.ClothChoose
{
    public sealed class UC_ClothItem_Draw_PenType : Grid, IInputCheck
    {
        private readonly DrawConfigInfo curr_group;               // 当前图层组合
        private readonly Grid penGrid;                           // 画笔2x4网格
        private readonly List<PenItemEntry> linePenItems;        // 第一行4个线条画笔
        private readonly List<PenItemEntry> rasterPenItems;      // 第二行3个栅格画笔
        private readonly List<InkCanvas> previewInks;            // 线条画笔预览画布
        private readonly List<Canvas> previewOverlays;           // 线条叠加（BlurRadius）
        private readonly List<Image> rasterPreviewImages;        // 栅格画笔预览图
        private readonly Border moreButtonHost;                  // 更多按钮容器
        private readonly Windows.UI.Xaml.Shapes.Rectangle moreButtonDashedOutline;
        private readonly Grid moreButtonContent;
        private readonly StackPanel moreButtonRow;
        private readonly Border moreButtonPlusBadge;
        /// <summary>
        /// Extra pens are loaded from the catalog once, at construction, and the same list is
        /// handed to every picker that opens later.
        /// </summary>
        private readonly IReadOnlyList<ClothPenTypeImageEntry> extraPenTypes;
        private int selectedLinePenIndex;                        // 当前选中的线条画笔索引(0-3)
        private int selectedRasterPenIndex;                      // 当前选中的栅格画笔索引(0-2)
        /// <summary>
        /// Set only while an extra pen is the active selection; each line or raster selection
        /// clears it to null.
        /// </summary>
        private ClothPenTypeImageEntry selectedExtraPen;
        /// <summary>
        /// At most one picker exists at a time, because ShowMorePicker closes any previous one
        /// before creating another.
        /// </summary>
        private UC_ClothItem_Draw_PenTypeMorePicker activePicker;
        private Color currentColor;                              // 当前选中的颜色
        private const double PreviewStrokeThickness = 20.0;      // 预览画笔粗细

        // 底部画笔定义顺序
        private const int Row1LinePenCount = 4;                  // 第一行：4支线条画笔（lineType 0-3）
        private const int Row2RasterPenCount = 3;                // 第二行：3支栅格画笔（lineType 200/201/202）
        /// <summary>
        /// The raster pen at row index i uses the lineType at position i, so index 1 gives lineType
        /// 201.
        /// </summary>
        private static readonly int[] Row2RasterLineTypes = new[] { 200, 201, 202 };
        /// <summary>
        /// Serves both as the grid's column count and as the divisor that turns a slot number into
        /// a row and column.
        /// </summary>
        private const int PenTypesPerRow = Row1LinePenCount;
        /// <summary>
        /// Slot 7 corresponds to row 7 / 4 = 1 and column 7 % 4 = 3, the cell where the constructor
        /// places the more button.
        /// </summary>
        private const int MoreButtonSlotIndex = 7;

        /// <summary>画笔预览浮层所在的覆盖层。</summary>
        public Windows.UI.Xaml.Controls.Panel OverlayHost { get; set; }
        /// <summary>画笔预览浮层定位锚点。</summary>
        public FrameworkElement PickerAlignmentHost { get; set; }

        // 颜色变化事件
        public Action<Color> colorChangeAction;

        // 当前选中的画笔类型（0-3=线条画笔，200-202=栅格画笔）
        public int ActiveLineType { get; private set; }
        /// <summary>
        /// Returns the extra catalog pen while one is selected, and null whenever a line or raster
        /// pen is active.
        /// </summary>
        public ClothPenTypeImageEntry SelectedShapePen
        {
            get { return selectedExtraPen; }
        }
        public Action<int> penTypeChangeAction;

        /// <summary>
        /// A null group is replaced by a new DrawConfigInfo, so later reads and writes of
        /// ColorDefault always have a target.
        /// </summary>
        public UC_ClothItem_Draw_PenType(uiitem_base item, DrawConfigInfo selectGroupItem)
        {
            // The lists are created before the try block, so they are non-null even if building
            // the UI fails partway.
            linePenItems = new List<PenItemEntry>();
            rasterPenItems = new List<PenItemEntry>();
            previewInks = new List<InkCanvas>();
            previewOverlays = new List<Canvas>();
            rasterPreviewImages = new List<Image>();
            // -1 means "no selection" for both indexes; ApplySelectionVisual never matches it,
            // because PenItemEntry indexes start at 0.
            selectedLinePenIndex = -1;
            selectedRasterPenIndex = -1;
            currentColor = Color.Red;
            this.curr_group = selectGroupItem ?? new DrawConfigInfo();
            extraPenTypes = ClothPenTypeImageCatalog.LoadExtraPenTypes();

            try
            {
                this.Background = ClothChooseTransparentUi.TransparentBrush;
                this.HorizontalAlignment = HorizontalAlignment.Stretch;
                this.VerticalAlignment = VerticalAlignment.Stretch;

                penGrid = new Grid
                {
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    VerticalAlignment = VerticalAlignment.Stretch
                };
                penGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                penGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // Four star-width columns share the width equally, and both rows reuse them.
                for (var i = 0; i < PenTypesPerRow; i++)
                {
                    penGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                }

                moreButtonContent = new Grid
                {
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    VerticalAlignment = VerticalAlignment.Stretch
                };
                // The dashed outline shows only while no extra pen is selected;
                // ApplySelectionVisual hides it once the cell gets the selected background.
                moreButtonDashedOutline = new Windows.UI.Xaml.Shapes.Rectangle
                {
                    RadiusX = ClothDrawToolsLayout.MoreButtonCornerRadius,
                    RadiusY = ClothDrawToolsLayout.MoreButtonCornerRadius,
                    Stroke = new SolidColorBrush(Windows.UI.Color.FromArgb(0x5A, 0xFF, 0xFF, 0xFF)),
                    StrokeThickness = 2,
                    StrokeDashArray = new DoubleCollection { 5, 4 },
                    Fill = new SolidColorBrush(Windows.UI.Color.FromArgb(0x12, 0xFF, 0xFF, 0xFF)),
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    VerticalAlignment = VerticalAlignment.Stretch,
                    IsHitTestVisible = false
                };
                var moreButtonVisual = new Grid();
                moreButtonVisual.Children.Add(moreButtonDashedOutline);
                moreButtonVisual.Children.Add(moreButtonContent);
                // The badge is the first child of moreButtonRow, and RefreshMoreButtonVisual keeps
                // it as the one permanent child.
                moreButtonPlusBadge = ClothChoosePlusBadgeFactory.Create(
                    ClothChoosePlusBadgeFactory.PlusBadgeSize.Large,
                    ClothChoosePlusBadgeFactory.PlusBadgePlacement.InlineLeading);
                moreButtonRow = new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center
                };
                moreButtonRow.Children.Add(moreButtonPlusBadge);
                moreButtonContent.Children.Add(moreButtonRow);
                moreButtonHost = new Border
                {
                    Height = ClothDrawToolsLayout.PenCellHeight,
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    Margin = ClothDrawToolsLayout.PenCellMargin(lastColumn: true),
                    Background = ClothChooseTransparentUi.TransparentBrush,
                    BorderThickness = new Thickness(0),
                    Child = moreButtonVisual
                };
                // Row 1, column 3 is the bottom-right cell, to the right of the three raster pens.
                Grid.SetRow(moreButtonHost, 1);
                Grid.SetColumn(moreButtonHost, 3);
                moreButtonHost.Tapped += MoreButton_Tapped;

                // penGrid must be a child before BuildPenHosts fills it, and the cells must exist
                // before load_cfg selects pen 0 and applies the highlight.
                Children.Add(penGrid);
                BuildPenHosts();
                load_cfg();
            }
            catch (Exception)
            {
                // 整体兜底：避免构造函数抛异常让 ClothChoose 整个空掉
            }
        }

        /// <summary>
        /// Clears every list before rebuilding, so running it again does not leave duplicate cells
        /// or stale preview targets.
        /// </summary>
        private void BuildPenHosts()
        {
            penGrid.Children.Clear();
            previewInks.Clear();
            previewOverlays.Clear();
            rasterPreviewImages.Clear();
            linePenItems.Clear();
            rasterPenItems.Clear();
            // The more-button host is re-added first because Children.Clear above also removes it
            // from the grid.
            penGrid.Children.Add(moreButtonHost);

            var row0TopOffset = -15;
            var row1TopOffset = -5;

            // Line pen i goes to row i / 4 = 0 and column i % 4, so it fills columns 0 to 3 of the
            // top row.
            for (int i = 0; i < Row1LinePenCount; i++)
            {
                var penHost = new Grid
                {
                    Width = ClothDrawToolsLayout.LinePenPreviewWidth,
                    Height = ClothDrawToolsLayout.LinePenPreviewHeight,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    Margin = new Thickness(0, row0TopOffset, 0, 0)
                };
                // Ink and overlay ignore hit testing, so presses reach the surrounding Border and
                // its PointerPressed handler.
                var previewInk = new InkCanvas { IsHitTestVisible = false };
                var previewOverlay = new Canvas { IsHitTestVisible = false };
                penHost.Children.Add(previewInk);
                penHost.Children.Add(previewOverlay);
                previewInks.Add(previewInk);
                previewOverlays.Add(previewOverlay);

                var penCell = CreatePenCell(penHost, i / PenTypesPerRow, i % PenTypesPerRow);
                // The loop variable is copied so each Loaded handler captures its own index.
                var index = i;
                penCell.Loaded += (s, e) => RefreshLinePreview(index);
                // The Tag carries the index inside the row and is read back in
                // LinePen_PointerPressed.
                penCell.Tag = index;
                penCell.PointerPressed += LinePen_PointerPressed;
                linePenItems.Add(new PenItemEntry { Index = index, HostBorder = penCell });
                penGrid.Children.Add(penCell);
            }

            for (var i = 0; i < Row2RasterPenCount; i++)
            {
                // Raster pens continue after the four line slots, so i = 0 becomes slot 4 (row 1,
                // column 0) and i = 2 becomes slot 6 (row 1, column 2).
                var slot = Row1LinePenCount + i;
                var penIcon = new Image
                {
                    Stretch = Stretch.Uniform,
                    Width = ClothDrawToolsLayout.RasterPenPreviewWidth,
                    Height = ClothDrawToolsLayout.RasterPenPreviewHeight,
                    Margin = new Thickness(0, row1TopOffset, 0, 0)
                };
                rasterPreviewImages.Add(penIcon);
                var penCell = CreatePenCell(penIcon, slot / PenTypesPerRow, slot % PenTypesPerRow);
                var index = i;
                penCell.Loaded += (s, e) => RefreshRasterPreview(index);
                // Raster cells reuse indexes 0 to 2 in their Tag; the handler attached to the cell
                // tells them apart from line pens.
                penCell.Tag = index;
                penCell.PointerPressed += RasterPen_PointerPressed;
                rasterPenItems.Add(new PenItemEntry { Index = index, HostBorder = penCell });
                penGrid.Children.Add(penCell);
            }
        }

        /// <summary>
        /// Wraps a preview in a fixed-height Border that fills its grid cell, and that Border is
        /// the element whose background shows selection.
        /// </summary>
        private static Border CreatePenCell(UIElement child, int row, int col)
        {
            // Only column 3 counts as last, so the last-column margin applies to the fourth line
            // pen but to no raster pen.
            var isLast = col == PenTypesPerRow - 1;
            var cell = new Border
            {
                Height = ClothDrawToolsLayout.PenCellHeight,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Margin = ClothDrawToolsLayout.PenCellMargin(isLast),
                Background = ClothChooseTransparentUi.TransparentBrush,
                Child = child
            };
            Grid.SetRow(cell, row);
            Grid.SetColumn(cell, col);
            return cell;
        }

        /// <summary>
        /// Applies the group's stored default color, then selects line pen 0 without raising
        /// callbacks, since this is initial state and not a user action.
        /// </summary>
        private void load_cfg()
        {
            SetColor(curr_group.ColorDefault);
            SelectLinePenByIndex(0, notifyChanged: false);
        }

        /// <summary>
        /// Resets to line pen 0 with no callbacks and picks a default color from the group's list
        /// and default; SetColor itself never raises colorChangeAction.
        /// </summary>
        public void set_inputstate_empty_forall()
        {
            selectedExtraPen = null;
            selectedRasterPenIndex = -1;
            SelectLinePenByIndex(0, notifyChanged: false);
            SetColor(DrawConfigColorHelper.ResolveDefaultForWhiteCanvas(curr_group.ColorList, curr_group.ColorDefault));
            RefreshMoreButtonVisual();
        }

        /// <summary>
        /// Part of IInputCheck; this control always reports its input as valid.
        /// </summary>
        public bool CheckOK()
        {
            return true;
        }

        public void DoCheckWarning()
        {
        }

        /// <summary>
        /// Stores the color both locally and as the group's ColorDefault, so a later load_cfg on
        /// the same group starts from this color. It redraws both rows of previews but raises no
        /// callback.
        /// </summary>
        public void SetColor(Color cr)
        {
            currentColor = cr;
            curr_group.ColorDefault = cr;

            RefreshAllLinePreviews();
            RefreshAllRasterPreviews();
        }

        // 线条粗细由画笔类型决定，这里保留接口但不使用
        public void SetThickness(int thickness)
        {
        }

        private void RefreshAllLinePreviews()
        {
            // Converts the System.Drawing color to a Windows.UI color component by component,
            // keeping alpha, because the preview helpers take the Windows.UI type.
            var color = Windows.UI.Color.FromArgb(currentColor.A, currentColor.R, currentColor.G, currentColor.B);
            ClothPenTypePreviewHelper.RefreshAll(previewInks, previewOverlays, color, PreviewStrokeThickness);
        }

        private void RefreshAllRasterPreviews()
        {
            var color = Windows.UI.Color.FromArgb(currentColor.A, currentColor.R, currentColor.G, currentColor.B);
            ClothRasterPenTypePreviewHelper.RefreshAll(
                rasterPreviewImages,
                Row2RasterLineTypes,
                color,
                ClothDrawToolsLayout.RasterPenPreviewWidth,
                ClothDrawToolsLayout.RasterPenPreviewHeight,
                PreviewStrokeThickness);
        }

        private void RefreshRasterPreview(int index)
        {
            // Ignores indexes outside the built images, which also keeps the lookup into
            // Row2RasterLineTypes within its three entries.
            if (index < 0 || index >= rasterPreviewImages.Count) return;
            var color = Windows.UI.Color.FromArgb(currentColor.A, currentColor.R, currentColor.G, currentColor.B);
            ClothRasterPenTypePreviewHelper.DrawPreview(
                rasterPreviewImages[index],
                Row2RasterLineTypes[index],
                index,
                color,
                ClothDrawToolsLayout.RasterPenPreviewWidth,
                ClothDrawToolsLayout.RasterPenPreviewHeight,
                PreviewStrokeThickness);
        }

        private void RefreshLinePreview(int index)
        {
            // previewInks and previewOverlays are filled in step, so a valid ink index is also a
            // valid overlay index.
            if (index < 0 || index >= previewInks.Count) return;
            var color = Windows.UI.Color.FromArgb(currentColor.A, currentColor.R, currentColor.G, currentColor.B);
            ClothPenTypePreviewHelper.DrawPreviewStroke(previewInks[index], previewOverlays[index], index, color, PreviewStrokeThickness);
        }

        private void LinePen_PointerPressed(object sender, Windows.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            // Presses from any sender that is not a Border with an int Tag are ignored, but the
            // event is still marked handled.
            if (sender is Border b && b.Tag is int idx)
            {
                SelectLinePenByIndex(idx);
            }
            // Marking the event handled keeps the press from routing on to parent elements.
            e.Handled = true;
        }

        private void RasterPen_PointerPressed(object sender, Windows.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            if (sender is Border b && b.Tag is int idx)
            {
                SelectRasterPenByIndex(idx);
            }
            e.Handled = true;
        }

        /// <summary>
        /// The more button reacts to Tapped, not PointerPressed, so the picker opens only after a
        /// completed tap.
        /// </summary>
        private void MoreButton_Tapped(object sender, Windows.UI.Xaml.Input.TappedRoutedEventArgs e)
        {
            ShowMorePicker();
            e.Handled = true;
        }

        // 选择线条画笔
        private void SelectLinePenByIndex(int idx, bool notifyChanged = true)
        {
            // Out-of-range indexes fall back to pen 0; for example idx 5 selects pen 0 with
            // lineType 0.
            if (idx < 0 || idx >= Row1LinePenCount) idx = 0;
            selectedLinePenIndex = idx;
            // Clearing the other two selections keeps exactly one pen active.
            selectedRasterPenIndex = -1;
            selectedExtraPen = null;
            ActiveLineType = MapLinePenIndexToLineType(idx);
            ApplySelectionVisual();
            RefreshMoreButtonVisual();

            // State and visuals update before the callbacks, and listeners get the color first,
            // then the new lineType.
            if (notifyChanged)
            {
                colorChangeAction?.Invoke(currentColor);
                penTypeChangeAction?.Invoke(ActiveLineType);
            }
        }

        // 选择栅格画笔
        private void SelectRasterPenByIndex(int idx, bool notifyChanged = true)
        {
            // Out-of-range indexes fall back to the first raster pen, lineType 200.
            if (idx < 0 || idx >= Row2RasterPenCount) idx = 0;
            selectedRasterPenIndex = idx;
            selectedLinePenIndex = -1;
            selectedExtraPen = null;
            ActiveLineType = Row2RasterLineTypes[idx];
            ApplySelectionVisual();
            RefreshMoreButtonVisual();

            if (notifyChanged)
            {
                colorChangeAction?.Invoke(currentColor);
                penTypeChangeAction?.Invoke(ActiveLineType);
            }
        }

        /// <summary>
        /// A null entry returns at once, so the previous selection and its visuals stay unchanged.
        /// </summary>
        private void SelectExtraPen(ClothPenTypeImageEntry entry, bool notifyChanged)
        {
            if (entry == null)
            {
                return;
            }

            selectedExtraPen = entry;
            selectedLinePenIndex = -1;
            selectedRasterPenIndex = -1;
            // The active lineType comes from the catalog entry, not from the fixed row tables.
            ActiveLineType = entry.LineType;
            ApplySelectionVisual();
            RefreshMoreButtonVisual();

            if (notifyChanged)
            {
                colorChangeAction?.Invoke(currentColor);
                penTypeChangeAction?.Invoke(ActiveLineType);
            }
        }

        /// <summary>
        /// Recomputes every cell from the selection fields instead of toggling only the changed
        /// cell, so an earlier highlight cannot linger.
        /// </summary>
        private void ApplySelectionVisual()
        {
            foreach (var item in linePenItems)
            {
                if (selectedLinePenIndex == item.Index)
                {
                    // A new brush is built for each highlighted cell, because BuildSelectedBgBrush
                    // returns a fresh ImageBrush on every call.
                    item.HostBorder.Background = BuildSelectedBgBrush();
                }
                else
                {
                    item.HostBorder.Background = ClothChooseTransparentUi.TransparentBrush;
                }
            }

            foreach (var item in rasterPenItems)
            {
                if (selectedRasterPenIndex == item.Index)
                {
                    item.HostBorder.Background = BuildSelectedBgBrush();
                }
                else
                {
                    item.HostBorder.Background = ClothChooseTransparentUi.TransparentBrush;
                }
            }

            // The more button is highlighted only for an extra pen; line and raster selections
            // leave it transparent with the dashed outline visible.
            if (selectedExtraPen != null)
            {
                moreButtonHost.Background = BuildSelectedBgBrush();
                moreButtonDashedOutline.Visibility = Visibility.Collapsed;
            }
            else
            {
                moreButtonHost.Background = ClothChooseTransparentUi.TransparentBrush;
                moreButtonDashedOutline.Visibility = Visibility.Visible;
            }
        }

        private void RefreshMoreButtonVisual()
        {
            try
            {
                // Removes every child after the first, the plus badge, so the label or thumbnail
                // added below replaces the previous one instead of piling up.
                while (moreButtonRow.Children.Count > 1)
                {
                    moreButtonRow.Children.RemoveAt(moreButtonRow.Children.Count - 1);
                }

                // With no extra pen selected the button shows a text label; otherwise it shows the
                // selected pen's image.
                if (selectedExtraPen == null)
                {
                    var label = new TextBlock
                    {
                        Text = "更多画笔",
                        FontSize = ClothDrawToolsLayout.MoreButtonTextFontSize,
                        FontWeight = Windows.UI.Text.FontWeights.Bold,
                        Foreground = new SolidColorBrush(Windows.UI.Color.FromArgb(0xE1, 0xFF, 0xFF, 0xFF)),
                        VerticalAlignment = VerticalAlignment.Center
                    };
                    moreButtonRow.Children.Add(label);
                    return;
                }

                var thumb = new Image
                {
                    Width = ClothDrawToolsLayout.MoreButtonThumbWidth,
                    Height = ClothDrawToolsLayout.MoreButtonThumbHeight,
                    Stretch = Stretch.Uniform,
                    VerticalAlignment = VerticalAlignment.Center,
                    Source = ImageLoadHelper.LoadBitmapSafe(selectedExtraPen.ImagePath)
                };
                // Some catalog pens are shown on the catalog's dark background color inside a
                // rounded Border, with the thumbnail as its child.
                if (ClothPenTypeImageCatalog.UsesDarkPreviewBackground(selectedExtraPen))
                {
                    moreButtonRow.Children.Add(new Border
                    {
                        Width = ClothDrawToolsLayout.MoreButtonThumbWidth,
                        Height = ClothDrawToolsLayout.MoreButtonThumbHeight,
                        CornerRadius = new CornerRadius(6),
                        Background = new SolidColorBrush(ClothPenTypeImageCatalog.DarkPreviewBackgroundColor),
                        Padding = new Thickness(2),
                        Child = thumb
                    });
                }
                else
                {
                    moreButtonRow.Children.Add(thumb);
                }
            }
            catch (Exception)
            {
            }
        }

        private void ShowMorePicker()
        {
            // Does nothing without an overlay to host the picker or with an empty catalog.
            if (OverlayHost == null || extraPenTypes.Count <= 0)
            {
                return;
            }

            // Removes any picker already open, with its handlers, before creating a new one.
            CloseMorePicker();
            activePicker = new UC_ClothItem_Draw_PenTypeMorePicker
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch
            };
            activePicker.Confirmed += OnMorePickerConfirmed;
            activePicker.Closed += CloseMorePicker;
            // In a Grid overlay the picker spans all rows and columns, or one of each if none are
            // defined, so it covers the whole overlay.
            if (OverlayHost is Grid overlayGrid)
            {
                Grid.SetRow(activePicker, 0);
                Grid.SetColumn(activePicker, 0);
                Grid.SetRowSpan(activePicker, overlayGrid.RowDefinitions.Count > 0 ? overlayGrid.RowDefinitions.Count : 1);
                Grid.SetColumnSpan(activePicker, overlayGrid.ColumnDefinitions.Count > 0 ? overlayGrid.ColumnDefinitions.Count : 1);
            }
            OverlayHost.Children.Add(activePicker);
            // The overlay takes hit testing while the picker is open; CloseMorePicker sets it back
            // to false.
            OverlayHost.IsHitTestVisible = true;
            // Passes the current extra pen so the picker can show which entry is already selected.
            activePicker.BindItems(extraPenTypes, selectedExtraPen);
            // Opening animates from the more button toward PickerAlignmentHost when it is set, and
            // otherwise toward the overlay itself.
            if (PickerAlignmentHost != null)
            {
                activePicker.PlayOpenFromAnchor(moreButtonHost, PickerAlignmentHost);
            }
            else if (OverlayHost != null)
            {
                activePicker.PlayOpenFromAnchor(moreButtonHost, OverlayHost);
            }
        }

        /// <summary>
        /// A confirmed entry becomes the active pen and raises both callbacks; a null entry is
        /// ignored by SelectExtraPen.
        /// </summary>
        private void OnMorePickerConfirmed(ClothPenTypeImageEntry entry)
        {
            SelectExtraPen(entry, notifyChanged: true);
        }

        /// <summary>
        /// Runs from the picker's own Closed event and before a new picker opens. It unsubscribes
        /// first, so a detached picker can no longer change the selection.
        /// </summary>
        private void CloseMorePicker()
        {
            if (activePicker == null)
            {
                return;
            }

            activePicker.Confirmed -= OnMorePickerConfirmed;
            activePicker.Closed -= CloseMorePicker;
            if (OverlayHost != null && OverlayHost.Children.Contains(activePicker))
            {
                OverlayHost.Children.Remove(activePicker);
            }
            if (OverlayHost != null)
            {
                OverlayHost.IsHitTestVisible = false;
            }
            activePicker = null;
        }

        // 映射行 1 的线条画笔索引(0-3) → lineType 值
        private static int MapLinePenIndexToLineType(int idx)
        {
            switch (idx)
            {
                case 0: return 0;
                case 1: return 1;
                case 2: return 2;
                case 3: return 3;
                default: return 0;
            }
        }

        // 选中态蒙版（与 pensltbg.png 保持一致）
        private static ImageBrush BuildSelectedBgBrush()
        {
            string dllPath = Path.Combine(ClothChooseUi.GetResourceRoot(), "Resources", "pensltbg.png");
            return new ImageBrush
            {
                ImageSource = new BitmapImage(new Uri(dllPath, UriKind.Absolute))
            };
        }

        /// <summary>
        /// Links an index inside a row to the Border whose background ApplySelectionVisual changes.
        /// </summary>
        private class PenItemEntry
        {
            public int Index { get; set; }          // 行内索引(0-3或0-2)
            public Border HostBorder { get; set; }  // 外层包裹Border
        }
    }
}
