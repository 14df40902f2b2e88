using System;
using System.Collections.Generic;
using System.Linq;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;

namespace Lib.MultiInput.ClothChoose
{
    /// <summary>
    /// 选项大图网格：按 SelectGroup 的行/列把选项（图片、视频、GIF）排在可滚动的 Canvas 上，点选切换选中。
    /// 选中状态写在 SelectGroupItem.slt；MaxSltCount 为 1 时点选即替换，否则达到上限后不再增加。
    /// </summary>
    public sealed class UC_ClothItem_ViewLarge : Grid, IInputCheck
    {
        private const double Spacing = 10;
        private const double MediaInnerPad = 14;

        private readonly uiitem_base curr_item;
        private readonly SelectGroup curr_group;
        private readonly ClothChooseMediaRegistry mediaRegistry;
        private readonly double videoCornerRadius;
        private readonly ScrollViewer _scroll;
        private readonly Canvas cv;
        private readonly ClothChooseListScrollHint _scrollHint;
        private readonly List<(ClothChooseListItemChrome chrome, SelectGroupItem item)> tiles =
            new List<(ClothChooseListItemChrome, SelectGroupItem)>();
        private ImageBrush normalBrush;
        private ImageBrush selectedBrush;

        public event EventHandler SelectionChanged;

        internal UC_ClothItem_ViewLarge(uiitem_base item, SelectGroup group, ClothChooseMediaRegistry registry, double videoCornerRadius)
        {
            curr_item = item ?? new uiitem_base();
            curr_group = group ?? new SelectGroup();
            mediaRegistry = registry;
            this.videoCornerRadius = videoCornerRadius;
            Background = ClothChooseTransparentUi.TransparentBrush;

            cv = new Canvas();
            _scroll = new ScrollViewer
            {
                HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
                VerticalScrollBarVisibility = ScrollBarVisibility.Hidden,
                VerticalScrollMode = ScrollMode.Enabled,
                Content = cv
            };
            Children.Add(_scroll);
            // Attached after the content is set, so the hint also watches the canvas size.
            _scrollHint = ClothChooseListScrollHint.Attach(this, _scroll);
            Loaded += async (s, e) => await _scrollHint.EnsureUpdatedAsync();

            ApplyRootContentHeight(curr_item.height);
            load_items();
        }

        public void Relayout(double viewportWidth, double viewportHeight)
        {
            if (viewportWidth <= 0 || viewportHeight <= 0)
                return;
            curr_item.width = viewportWidth;
            curr_item.height = viewportHeight;
            ApplyRootContentHeight(viewportHeight);
            // Rebuilding keeps the choices, because they live on the SelectGroupItem objects.
            load_items();
            _ = _scrollHint.EnsureUpdatedAsync();
        }

        private void ApplyRootContentHeight(double height)
        {
            if (height <= 0 || double.IsNaN(height))
                return;
            Height = height;
            MaxHeight = height;
            VerticalAlignment = VerticalAlignment.Top;
        }

        private void load_items()
        {
            cv.Children.Clear();
            tiles.Clear();
            var items = curr_group.ele_childs ?? new List<SelectGroupItem>();
            int colCount = Math.Max(1, curr_group.ColCount);
            int rowCount = curr_group.RowCount > 0 ? curr_group.RowCount : (items.Count + colCount - 1) / colCount;

            ClothChooseListLayoutHelper.ResolveItemSize(
                curr_item.width,
                curr_item.height,
                rowCount,
                colCount,
                Spacing,
                curr_group.ForceHeightEqualWidth,
                out double itemWidth,
                out double itemHeight);
            if (itemWidth <= 0 || itemHeight <= 0)
                return;

            BgSizeHelper.PickBrushes(itemWidth, itemHeight, BgSizeHelper.BgUsage.Select, out normalBrush, out selectedBrush);

            // All items get a cell, so the canvas is as tall as the rows they fill.
            int totalRows = (items.Count + colCount - 1) / colCount;
            cv.Width = curr_item.width;
            cv.Height = ClothChooseListLayoutHelper.CanvasExtent(totalRows, itemHeight, Spacing);
            _scrollHint.SetScrollStep(ClothChooseListLayoutHelper.RowStride(itemHeight, Spacing));

            for (int i = 0; i < items.Count; i++)
            {
                var option = items[i];
                int row = i / colCount;
                int col = i % colCount;
                var chrome = ClothChooseListItemChrome.Create(itemWidth, itemHeight);
                chrome.ContentHost.Child = BuildItemContent(option, itemWidth, itemHeight);
                ClothChooseListItemChrome.ApplySelection(chrome, option.slt, normalBrush, selectedBrush);
                chrome.Shell.Tapped += Item_Tapped;
                Canvas.SetLeft(chrome.Shell, ClothChooseListLayoutHelper.ItemLeft(col, itemWidth, Spacing));
                Canvas.SetTop(chrome.Shell, ClothChooseListLayoutHelper.ItemTop(row, itemHeight, Spacing));
                cv.Children.Add(chrome.Shell);
                tiles.Add((chrome, option));
            }

            _scrollHint.Update();
            _ = _scrollHint.EnsureUpdatedAsync();
        }

        /// <summary>Video (Media), GIF (Gif) or still image (every other layer type).</summary>
        private FrameworkElement BuildItemContent(SelectGroupItem option, double itemWidth, double itemHeight)
        {
            double availW = Math.Max(1, itemWidth - MediaInnerPad * 2);
            double availH = Math.Max(1, itemHeight - MediaInnerPad * 2);
            double radius = videoCornerRadius > 0 ? videoCornerRadius : 32;

            if (option.layer_type == layertype.Media)
            {
                return ClothChooseMediaPresenter.Create(option.file_path, availW, availH, MediaInnerPad,
                    curr_group.MediaDisplay, radius, mediaRegistry);
            }

            if (option.layer_type == layertype.Gif)
            {
                return ClothChooseMediaPresenter.CreateGif(option.file_path, availW, availH, MediaInnerPad, radius, mediaRegistry);
            }

            var bmp = ImageLoadHelper.LoadBitmapSafe(option.file_path);
            return new Border
            {
                Margin = new Thickness(MediaInnerPad),
                CornerRadius = new CornerRadius(radius),
                IsHitTestVisible = false,
                Background = bmp == null
                    ? ClothChooseTransparentUi.TransparentBrush
                    : new ImageBrush
                    {
                        ImageSource = bmp,
                        Stretch = curr_group.MediaDisplay == MediaDisplayMode.FillClip ? Stretch.UniformToFill : Stretch.Uniform
                    }
            };
        }

        private void Item_Tapped(object sender, TappedRoutedEventArgs e)
        {
            e.Handled = true;
            var chrome = ClothChooseListItemChrome.FromSender(sender);
            var index = tiles.FindIndex(t => t.chrome == chrome);
            if (index < 0) return;
            var option = tiles[index].item;

            if (option.slt)
            {
                option.slt = false;
            }
            else if (curr_group.MaxSltCount == 1)
            {
                // Single choice: the tap moves the selection.
                foreach (var t in tiles) t.item.slt = false;
                option.slt = true;
            }
            else if (curr_group.MaxSltCount > 0 && GetSltCount() >= curr_group.MaxSltCount)
            {
                ClothChooseUi.TipWarning($"最多选择 {curr_group.MaxSltCount} 项");
                return;
            }
            else
            {
                option.slt = true;
            }

            RefreshSelectionVisuals();
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        private void RefreshSelectionVisuals()
        {
            foreach (var t in tiles)
                ClothChooseListItemChrome.ApplySelection(t.chrome, t.item.slt, normalBrush, selectedBrush);
        }

        public int GetSltCount()
        {
            return curr_group.ele_childs?.Count(i => i.slt) ?? 0;
        }

        public List<SelectGroupItem> GetSelectedItems()
        {
            return curr_group.ele_childs?.Where(i => i.slt).ToList() ?? new List<SelectGroupItem>();
        }

        /// <summary>Clears every choice (called by name from the page reset).</summary>
        public void set_sltstate_not_forall()
        {
            if (curr_group.ele_childs != null)
            {
                foreach (var option in curr_group.ele_childs)
                    option.slt = false;
            }
            RefreshSelectionVisuals();
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Passes when at least MinSltCount options are chosen; optional groups always pass.</summary>
        public bool CheckOK()
        {
            return curr_group.MinSltCount <= 0 || GetSltCount() >= curr_group.MinSltCount;
        }
    }
}
