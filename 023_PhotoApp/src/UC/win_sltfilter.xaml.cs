/*
 * Presents a modal picker that shows every available image filter as a thumbnail of a bundled
 * model picture, lets the user pick one, and returns the choice through Slt_FilterValue and
 * Slt_FilterName when the dialog closes. On load the window reads the model image, writes a small
 * copy next to it, lays out one placeholder tile per filter, then fills each tile in list order
 * with a filtered thumbnail built on a worker thread and installed on the dispatcher. Clicking a
 * tile marks it selected and, after a short delay, opens a compare pane that shows the thumbnail
 * at once and swaps in a full-resolution render when ready. Tiles, the filter list, the tile-done
 * flags and the filtered thumbnails are static, so a later instance adopts the tiles from the
 * previous one instead of rebuilding and refiltering them. The layout switches between a
 * side-by-side and a stacked arrangement depending on whether the owner window or this window is
 * taller than wide.
 */
using PhotoApp.Tool;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using System.Threading.Tasks;
using System.Windows.Threading;
using System.Drawing;
using Brush = System.Windows.Media.Brush;
using Brushes = System.Windows.Media.Brushes;
using Color = System.Windows.Media.Color;
using Point = System.Windows.Point;
using Image = System.Windows.Controls.Image;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using Stretch = System.Windows.Media.Stretch;
using VerticalAlignment = System.Windows.VerticalAlignment;

namespace PhotoApp.UC
{
    public partial class Win_SltFilter : Window
    {
        /// <summary>
        /// Panel that currently owns the shared tile Borders; null until the first window instance
        /// builds the tiles, after which each new instance moves its children into its own
        /// filterPanel and repoints this field there.
        /// </summary>
        static WrapPanel item_container = null;
        static Dictionary<FilterInfo, Border> item_content_lst = new Dictionary<FilterInfo, Border>();
        /// <summary>
        /// Keys are "Type-Name" strings of tiles whose thumbnail Image has already been installed,
        /// so a reused tile is not given a second image when a later window reprocesses the list.
        /// </summary>
        static Dictionary<string, bool> filter_done_dict = new Dictionary<string, bool>();
        /// <summary>
        /// The three brushes are created lazily by the first tile built and then shared by every
        /// tile in every instance.
        /// </summary>
        static Brush ItemBackBrush = null;
        static Brush ItemOverlayBackBrush = null;
        static Brush itemCheckBrush = null;
        /// <summary>
        /// Filtered thumbnails keyed "Type,Name"; because the dictionary is static, each filter is
        /// run on the small image at most once per process and reopened windows read the frozen
        /// result back.
        /// </summary>
        static Dictionary<string, BitmapSource> smallimg_effect_cache = new Dictionary<string, BitmapSource>();

        /// <summary>
        /// Frozen full-size model picture; left null when the model file is missing, which makes
        /// both thumbnail loops skip every tile.
        /// </summary>
        BitmapImage modelImage = null;
        /// <summary>
        /// Built once by Load_Filter and kept for the process; its order must match the order of
        /// the tiles in filterPanel, because processing finds each tile by the same index.
        /// </summary>
        static List<FilterInfo> allFilters = null;
        Border selectedBorder = null;
        int currentLoadIndex = 0;
        FilterType initialFilterType = FilterType.None;
        string initialFilterName = "";

        DispatcherTimer loadTimer;
        /// <summary>
        /// Tile whose filter the compare pane is showing; a finished high-resolution render is only
        /// applied if this still points at the tile for that filter.
        /// </summary>
        Border currentCompareItem = null;
        /// <summary>
        /// Full-resolution renders keyed "Type_Name"; unlike the thumbnail cache it lives only as
        /// long as this window.
        /// </summary>
        Dictionary<string, BitmapSource> highResCache = new Dictionary<string, BitmapSource>();

        /// <summary>
        /// Encoded file contents of the downscaled model image, plus its pixel size; null means the
        /// small copy could not be made, which sends processing to the fallback path.
        /// </summary>
        byte[] cachedSmallImageBytes = null;
        int cachedSmallWidth = 0;
        int cachedSmallHeight = 0;

        // 添加模型图像的宽高比
        double imageAspectRatio = 1.33; // 默认4:3比例
        /// <summary>
        /// Records the orientation last applied so the SizeChanged handler only rebuilds the grid
        /// when the orientation actually flips.
        /// </summary>
        bool isPortraitLayout = false; // 是否使用竖屏布局
        /// <summary>
        /// Set in OnClosing; both thumbnail loops check it before each tile so they stop once the
        /// window is closing.
        /// </summary>
        bool isclosed = false;

        /// <summary>
        /// Used only in the tile width calculation; the WrapPanel itself decides how many tiles fit
        /// on a row.
        /// </summary>
        const int COLUMNS_PER_ROW = 5;

        /// <summary>
        /// Model picture shipped under the application folder; the small copy is written beside it
        /// with ".sm" appended.
        /// </summary>
        private string model_imgpath = AppDomain.CurrentDomain.BaseDirectory + "solu_assets\\common\\model.png";

        /// <summary>
        /// Result fields read by the caller after the dialog closes; SelectFilterItem updates them
        /// on every selection, including the automatic one for the initial filter.
        /// </summary>
        internal FilterType Slt_FilterValue = FilterType.None;
        internal string Slt_FilterName = "";

        /// <summary>
        /// Parameterless form opens with no preselected filter.
        /// </summary>
        public Win_SltFilter() : this(FilterType.None, "")
        {
        }

        /// <summary>
        /// Because the tiles are static and outlive this window, closing detaches this instance's
        /// click handler from each tile and clears the selection border and check mark, so the next
        /// instance receives neutral tiles and hooks its own handler in LoadFilters.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);

            try
            {
                // Raised first so the thumbnail loops, which may still be awaiting, stop at their
                // next tile check.
                isclosed = true;
                cachedSmallImageBytes = null;

                // Children are copied to a list before the handlers are removed from them.
                var item_containlist = new List<Border>();
                foreach (Border bd in item_container.Children) item_containlist.Add(bd);

                foreach (Border bd in item_containlist)
                {
                    bd.MouseLeftButtonDown -= FilterItem_Click;
                }

                if (selectedBorder != null)
                {
                    var checkMark = FindCheckMark(selectedBorder);
                    if (checkMark != null)
                    {
                        checkMark.Visibility = Visibility.Collapsed;
                    }
                    selectedBorder.BorderBrush = null;
                    selectedBorder.BorderThickness = new Thickness(0);
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Stores the filter to preselect; the match itself happens later, tile by tile, while
        /// thumbnails are produced.
        /// </summary>
        public Win_SltFilter(FilterType currentFilterType, string currentFilterName)
        {
            InitializeComponent();

            System.PepeLang.trans(gridroot);

            initialFilterType = currentFilterType;
            initialFilterName = currentFilterName;

            Loaded += Win_SltFilter_Loaded;

            // Lets the user drag the borderless window by pressing on background areas.
            this.MouseLeftButtonDown += (s, e) =>
            {
                // The grouping means the pressed-button check applies only to Grid sources; any
                // Border or TextBlock source starts a drag regardless.
                if ((e.LeftButton == MouseButtonState.Pressed &&
                     e.OriginalSource is Grid) ||
                    e.OriginalSource is Border ||
                    e.OriginalSource is TextBlock)
                {
                    // DragMove throws when the left button is no longer down, so the call is
                    // wrapped.
                    try
                    {
                        this.DragMove();
                    }
                    catch (Exception ex)
                    {
                        // DragMove异常
                    }
                }
            };
        }

        /// <summary>
        /// Runs the whole start-up sequence in order: model image, small copy, initial selection
        /// values, layout for the current orientation, then the tiles.
        /// </summary>
        private void Win_SltFilter_Loaded(object sender, RoutedEventArgs e)
        {
            loadingPanel.Visibility = Visibility.Collapsed;
            filterPanel.Opacity = 1;

            if (System.IO.File.Exists(model_imgpath))
            {
                // OnLoad reads the whole file during EndInit so the stream is not kept open, and
                // Freeze makes the bitmap readable from the worker threads that filter it later.
                modelImage = new BitmapImage();
                modelImage.BeginInit();
                modelImage.UriSource = new Uri(model_imgpath, UriKind.Absolute);
                modelImage.CacheOption = BitmapCacheOption.OnLoad;
                modelImage.EndInit();
                modelImage.Freeze();

                // 计算图像的宽高比
                imageAspectRatio = (double)modelImage.PixelHeight / modelImage.PixelWidth;

                // imageAspectRatio above is height divided by width, so a 1200x900 model gives
                // 0.75 and every tile built afterwards takes that shape; it must be set before
                // LoadFilters creates the tiles.
                originalImage.Source = modelImage;
                // Runs synchronously, so cachedSmallImageBytes is already set or still null by the
                // time ProcessFiltersAsync checks it.
                CreateSmallImageCache();

            }

            // 恢复初始选择
            if (initialFilterType != FilterType.None || !string.IsNullOrEmpty(initialFilterName))
            {
                // Prefills the result so confirming without clicking returns the filter the dialog
                // was opened with.
                Slt_FilterValue = initialFilterType;
                Slt_FilterName = initialFilterName;
            }

            // 根据屏幕方向调整布局
            AdjustLayoutForScreenOrientation();

            // 监听窗口大小变化
            this.SizeChanged += Win_SltFilter_SizeChanged;

            // Called last, after the layout and aspect ratio are settled, because the tile sizes
            // depend on them.
            LoadFilters();
        }

        /// <summary>
        /// Builds or adopts the tiles, fades each in over 200 ms, then fills them with thumbnails.
        /// </summary>
        private async void LoadFilters()
        {
            // Load_Filter reads the enum and a config file, so the list is built only for the
            // first window in the process.
            if (allFilters == null) allFilters = Load_Filter();

            // First instance: one new placeholder per filter, added in allFilters order, which
            // keeps tile index and filter index aligned.
            if (item_container == null)
            {
                foreach (var filter in allFilters)
                {
                    var filterItem = CreateFilterItemPlaceholder(filter);
                    filterPanel.Children.Add(filterItem);

                    filterItem.Opacity = 0;
                    var fadeIn = new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(200));
                    filterItem.BeginAnimation(UIElement.OpacityProperty, fadeIn);
                }
                // Recorded so later instances can take these tiles over.
                item_container = filterPanel;
            }
            else
            {
                // Later instance: tiles are copied out first, then moved one at a time from the
                // old panel into this window's panel in their existing order, so the index
                // alignment with allFilters still holds.
                List<Border> bds = new List<Border>();
                foreach (Border bd in item_container.Children) bds.Add(bd);

                foreach (var filterItem in bds)
                {
                    item_container.Children.Remove(filterItem);
                    filterPanel.Children.Add(filterItem);

                    // Re-attaches the handler that the previous window's OnClosing removed.
                    filterItem.MouseLeftButtonDown += FilterItem_Click;

                    filterItem.Opacity = 0;
                    var fadeIn = new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(200));
                    filterItem.BeginAnimation(UIElement.OpacityProperty, fadeIn);
                }
                item_container = filterPanel;
            }
            

            // 使用缓存异步处理所有滤镜
            await ProcessFiltersAsync();
        }

        /// <summary>
        /// Fills tiles one after another from the small cached bytes; if those bytes are still
        /// missing after a 100 ms wait, the whole job goes to ProcessFiltersAsyncFallback instead.
        /// </summary>
        private async Task ProcessFiltersAsync()
        {
            if (cachedSmallImageBytes == null)
            {
                await Task.Delay(100);
                if (cachedSmallImageBytes == null)
                {
                    await ProcessFiltersAsyncFallback();
                    return;
                }
            }

            // Tiles are processed strictly in list order, one awaited at a time, with a 20 ms
            // pause between them so the UI thread keeps getting time to render.
            for (int i = 0; i < allFilters.Count; i++)
            {
                if (isclosed) break;

                int index = i;
                var filter = allFilters[index];
                // Relies on the tile at each panel position belonging to the filter at the same
                // list position.
                var filterItem = filterPanel.Children[index] as Border;

                bool isInitialSelected = false;
                // For Ext_1 several tiles share the type, so the name must also match; any other
                // type is matched on type alone. For example, opening with Ext_1 and name "a"
                // selects only the Ext_1 tile named "a".
                if (filter.Type == initialFilterType)
                {
                    if (filter.Type == FilterType.Ext_1)
                    {
                        isInitialSelected = (filter.Name == initialFilterName);
                    }
                    else
                    {
                        isInitialSelected = true;
                    }
                }

                // With no model image nothing is filtered and the tiles keep their loading text.
                if (filterItem != null && modelImage != null)
                {
                    await ProcessSingleFilterAsync(filterItem, filter, isInitialSelected);

                    await Task.Delay(20);
                }
            }
        }

        /// <summary>
        /// Produces the thumbnail on a thread-pool thread, then installs it and applies the initial
        /// selection on the UI thread.
        /// </summary>
        private async Task ProcessSingleFilterAsync(Border filterItem, FilterInfo filter, bool isInitialSelected)
        {
            // Uses the "Type-Name" form of the key, matching filter_done_dict.
            var fkey = filter.Type.ToString() + "-" + filter.Name;
            BitmapSource filteredImage = null;

            // ApplyFilter returns a frozen bitmap, or null on failure, so its result can cross
            // back to the UI thread.
            await Task.Run(() =>
            {
                filteredImage = ApplyFilter(filter);
            });

            // Tile visuals can only be touched on the dispatcher thread.
            await this.Dispatcher.InvokeAsync(() =>
            {
                // Tiles adopted from an earlier window already hold their image and keep it; only
                // fresh tiles get one.
                if (!filter_done_dict.ContainsKey(fkey))
                {
                    // Child 0 of the tile grid is the image container that
                    // CreateFilterItemPlaceholder put there, which currently holds the loading
                    // text.
                    var sp = filterItem.Child as Grid;
                    var imageContainer = sp != null ? sp.Children[0] as Border : null;
                    if (imageContainer != null)
                    {
                        var image = new Image
                        {
                            Source = filteredImage,
                            Stretch = Stretch.Uniform
                        };

                        RenderOptions.SetBitmapScalingMode(image, BitmapScalingMode.HighQuality);
                        image.Opacity = 0;
                        imageContainer.Child = image;

                        var fadeIn = new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(200));
                        image.BeginAnimation(UIElement.OpacityProperty, fadeIn);

                        // Set only after the image is in place, so a tile whose container was
                        // missing is retried by the next window.
                        filter_done_dict[fkey] = true;
                    }
                }

                // Runs even for tiles that were already filled, so reopening still restores the
                // initial selection.
                if (isInitialSelected)
                {
                    SelectFilterItem(filterItem);
                }
            });
        }

        /// <summary>
        /// Same loop as ProcessFiltersAsync but filters through ApplyFilterToImage without the
        /// shared caches, installs the image directly after the await, uses a 300 ms fade and a 50
        /// ms pause, and scrolls the preselected tile into view.
        /// </summary>
        private async Task ProcessFiltersAsyncFallback()
        {
            Border imageContainer = null;
            for (int i = 0; i < allFilters.Count; i++)
            {
                if (isclosed) break;


                int index = i;
                var filter = allFilters[index];
                var filterItem = filterPanel.Children[index] as Border;

                bool isInitialSelected = false;
                if (filter.Type == initialFilterType)
                {
                    if (filter.Type == FilterType.Ext_1)
                    {
                        isInitialSelected = (filter.Name == initialFilterName);
                    }
                    else
                    {
                        isInitialSelected = true;
                    }
                }

                // After the awaited Task.Run the method resumes on the UI thread, which is why the
                // tile is modified without a dispatcher call here.
                if (filterItem != null && modelImage != null)
                {
                    BitmapSource filteredImage = null;
                    await Task.Run(() =>
                    {
                        filteredImage = ApplyFilterToImage(modelImage, filter);
                    });

                    var sp = filterItem.Child as Grid;
                    imageContainer = sp != null ? sp.Children[0] as Border : null;
                    if (imageContainer != null)
                    {
                        var image = new Image
                        {
                            Source = filteredImage,
                            Stretch = Stretch.Uniform
                        };

                        RenderOptions.SetBitmapScalingMode(image, BitmapScalingMode.HighQuality);
                        image.Opacity = 0;
                        imageContainer.Child = image;

                        var fadeIn = new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(300));
                        image.BeginAnimation(UIElement.OpacityProperty, fadeIn);
                    }

                    // Scrolling is queued at Loaded priority so layout has run and the tile's
                    // position inside the ScrollViewer is current.
                    if (isInitialSelected)
                    {
                        SelectFilterItem(filterItem);
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            ScrollIntoView(filterItem);
                        }), DispatcherPriority.Loaded);
                    }

                    await Task.Delay(50);
                    imageContainer = null;
                }
            }
        }

        /// <summary>
        /// Builds one tile: a white Border tagged with its FilterInfo, holding a grid whose
        /// children are, in this order, the image container, the caption strip and the check mark;
        /// FindCheckMark and the thumbnail code find children by these positions.
        /// </summary>
        Border CreateFilterItemPlaceholder(FilterInfo filter)
        {
            // 计算因子图像尺寸
            double panelWidth = 900;
            double itemMargin = 8;
            // With the 900 width, 5 columns and 8 margin: (900 - 5*8*2) / 5 = 164 per tile; the
            // height then follows the model's ratio, 164 * 1.33 = about 218 with the default, or
            // 123 for a 0.75 image.
            double itemWidth = (panelWidth - COLUMNS_PER_ROW * itemMargin * 2) / COLUMNS_PER_ROW;

            // 根据模型图像的宽高比计算因子图像的高度
            double itemHeight = itemWidth * imageAspectRatio;

            // Tag carries the FilterInfo that SelectFilterItem and ShowCompareView read back.
            Border border = new Border
            {
                Width = itemWidth,
                Height = itemHeight,
                Margin = new Thickness(itemMargin),
                Background = Brushes.White,
                Cursor = Cursors.Hand,

                Tag = filter
            };
            border.Effect = new DropShadowEffect
            {
                BlurRadius = 10,
                ShadowDepth = 2,
                Opacity = 0.15,
                Color = Colors.Black
            };

            Grid grid = new Grid();

            // Created by whichever tile is built first and then reused by all later tiles.
            if (ItemBackBrush == null)
            {
                ItemBackBrush = new LinearGradientBrush
                {
                    StartPoint = new Point(0, 0),
                    EndPoint = new Point(1, 1),
                    GradientStops = new GradientStopCollection
                    {
                        new GradientStop(Color.FromRgb(240, 240, 245), 0),
                        new GradientStop(Color.FromRgb(250, 250, 255), 0.5),
                        new GradientStop(Color.FromRgb(240, 240, 245), 1)
                    }
                };
            }

            // ClipToBounds keeps the filtered image inside the tile; it shows the loading text
            // until the thumbnail replaces its child.
            Border imageContainer = new Border
            {
                ClipToBounds = true,
                Background = ItemBackBrush
            };

            var loadingText = new TextBlock
            {
                Text = System.PepeLang.trans("处理中..."),
                FontSize = 11,
                Foreground = new SolidColorBrush(Color.FromRgb(150, 150, 150)),
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };

            TextOptions.SetTextFormattingMode(loadingText, TextFormattingMode.Display);
            TextOptions.SetTextRenderingMode(loadingText, TextRenderingMode.ClearType);

            imageContainer.Child = loadingText;

            // 底部渐变覆盖层
            Grid bottomPanel = new Grid
            {
                VerticalAlignment = VerticalAlignment.Bottom,
                Height = 35
            };

            // Dark-to-darker gradient behind the caption so white text stays readable over any
            // thumbnail.
            if (ItemOverlayBackBrush == null)
            {
                ItemOverlayBackBrush = new LinearGradientBrush
                {
                    StartPoint = new Point(0, 0),
                    EndPoint = new Point(0, 1),
                    GradientStops = new GradientStopCollection
                    {
                        new GradientStop(Color.FromArgb(30, 0, 0, 0), 0),
                        new GradientStop(Color.FromArgb(120, 0, 0, 0), 1)
                    }
                };
            }

            Border overlayBorder = new Border
            {
                Background = ItemOverlayBackBrush,
                CornerRadius = new CornerRadius(0, 0, 0, 0)
            };

            // 文字标签
            TextBlock textBlock = new TextBlock
            {
                Text = GetFilterDisplayName(filter),
                FontSize = 13,
                FontWeight = FontWeights.Medium,
                Foreground = Brushes.White,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(5, 0, 5, 5),
                TextTrimming = TextTrimming.CharacterEllipsis,
                MaxWidth = itemWidth - 10
            };

            TextOptions.SetTextFormattingMode(textBlock, TextFormattingMode.Display);
            TextOptions.SetTextRenderingMode(textBlock, TextRenderingMode.ClearType);

            bottomPanel.Children.Add(overlayBorder);
            bottomPanel.Children.Add(textBlock);

            // Same blue as the selection border set in SelectFilterItem.
            if (itemCheckBrush == null)
            {
                itemCheckBrush = new SolidColorBrush(Color.FromRgb(21, 169, 236));
            }

            Border checkMark = new Border
            {
                Width = 35,
                Height = 35,
                Background = itemCheckBrush,
                CornerRadius = new CornerRadius(18),
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Top,
                Margin = new Thickness(0, 8, 8, 0),
                Visibility = Visibility.Collapsed
            };

            TextBlock checkText = new TextBlock
            {
                Text = "✓",
                Foreground = Brushes.White,
                FontSize = 20,
                FontWeight = FontWeights.Bold,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };

            checkMark.Child = checkText;

            // Order matters: index 0 is the image container and index 2 the check mark, which
            // other methods look up by position.
            grid.Children.Add(imageContainer);
            grid.Children.Add(bottomPanel);
            grid.Children.Add(checkMark);

            border.Child = grid;

            // 鼠标悬停效果
            border.MouseEnter += (s, e) =>
            {
                // Hover raises shadow opacity from 0.15 to 0.25 and scales the tile by 3 percent
                // around its centre; a new ScaleTransform is created on each entry.
                var anim = new DoubleAnimation(0.25, TimeSpan.FromMilliseconds(200));
                (border.Effect as DropShadowEffect).BeginAnimation(DropShadowEffect.OpacityProperty, anim);

                // 轻微放大效果
                var scaleTransform = new ScaleTransform(1, 1);
                border.RenderTransform = scaleTransform;
                border.RenderTransformOrigin = new Point(0.5, 0.5);

                var scaleAnim = new DoubleAnimation(1, 1.03, TimeSpan.FromMilliseconds(200));
                var scaleYAnim = new DoubleAnimation(1, 1.03, TimeSpan.FromMilliseconds(200));

                scaleTransform.BeginAnimation(ScaleTransform.ScaleXProperty, scaleAnim);
                scaleTransform.BeginAnimation(ScaleTransform.ScaleYProperty, scaleYAnim);
            };

            // Reverses the hover effect, shrinking from 1.03 back to 1 on the transform the last
            // MouseEnter left in place.
            border.MouseLeave += (s, e) =>
            {
                var anim = new DoubleAnimation(0.15, TimeSpan.FromMilliseconds(200));
                (border.Effect as DropShadowEffect).BeginAnimation(DropShadowEffect.OpacityProperty, anim);

                var scaleTransform = border.RenderTransform as ScaleTransform;
                if (scaleTransform != null)
                {
                    var scaleAnim = new DoubleAnimation(1.03, 1, TimeSpan.FromMilliseconds(200));
                    var scaleYAnim = new DoubleAnimation(1.03, 1, TimeSpan.FromMilliseconds(200));

                    scaleTransform.BeginAnimation(ScaleTransform.ScaleXProperty, scaleAnim);
                    scaleTransform.BeginAnimation(ScaleTransform.ScaleYProperty, scaleYAnim);
                }
            };

            // 点击事件 - 选择滤镜
            border.MouseLeftButtonDown += FilterItem_Click;

            return border;
        }

        Border CreateFilterItem(FilterInfo filter)
        {
            return CreateFilterItemPlaceholder(filter);
        }

        /// <summary>
        /// A click on the tile that is already selected only closes the compare pane; a click on
        /// another tile selects it and schedules the compare pane.
        /// </summary>
        void FilterItem_Click(object sender, MouseButtonEventArgs e)
        {
            var clickedBorder = sender as Border;
            if (clickedBorder == null) return;

            // Reference comparison with the current selection decides which branch runs.
            if (clickedBorder == selectedBorder)
            {
                // 已选中的项再次点击，关闭对比视图
                if (compareContainer.Visibility == Visibility.Visible)
                {
                    CloseCompareView();
                }
            }
            else
            {
                // 选择新滤镜
                SelectFilterItem(clickedBorder);

                // 延迟显示对比图像，确保选择复选标记完成
                this.Dispatcher.BeginInvoke(new Action(async () =>
                {
                    // The 500 ms wait lets the check-mark animation play first; the check after it
                    // drops the compare request if the user has since selected another tile.
                    await Task.Delay(500);
                    if (selectedBorder == clickedBorder)
                    {
                        ShowCompareView(clickedBorder);
                    }
                }), DispatcherPriority.Background);
            }
        }

        /// <summary>
        /// Moves the selection mark from the previous tile to this one and writes its filter into
        /// the result fields; a null tile leaves everything unchanged.
        /// </summary>
        void SelectFilterItem(Border filterItem)
        {
            if (filterItem == null) return;

            // 取消之前的选择
            if (selectedBorder != null)
            {
                // The previous tile's check mark is hidden and its 2-pixel border removed before
                // the new one is marked.
                var oldCheckMark = FindCheckMark(selectedBorder);
                if (oldCheckMark != null)
                {
                    oldCheckMark.Visibility = Visibility.Collapsed;
                }
                selectedBorder.BorderBrush = null;
                selectedBorder.BorderThickness = new Thickness(0);
            }

            // 设置新选择
            selectedBorder = filterItem;

            // 显示复选标记动画
            var checkMark = FindCheckMark(selectedBorder);
            // The check mark grows from zero to full size over 300 ms; BackEase with amplitude 1.5
            // makes it overshoot slightly before settling.
            if (checkMark != null)
            {
                checkMark.Visibility = Visibility.Visible;
                var checkAnimation = new ScaleTransform(0, 0);
                checkMark.RenderTransform = checkAnimation;
                checkMark.RenderTransformOrigin = new Point(0.5, 0.5);

                var anim = new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(300));
                var animY = new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(300));

                anim.EasingFunction = new BackEase { EasingMode = EasingMode.EaseOut, Amplitude = 1.5 };
                animY.EasingFunction = new BackEase { EasingMode = EasingMode.EaseOut, Amplitude = 1.5 };

                checkAnimation.BeginAnimation(ScaleTransform.ScaleXProperty, anim);
                checkAnimation.BeginAnimation(ScaleTransform.ScaleYProperty, animY);
            }

            // 选中高亮
            selectedBorder.BorderBrush = new SolidColorBrush(Color.FromRgb(21, 169, 236));
            selectedBorder.BorderThickness = new Thickness(2);

            // 更新选中信息
            var filter = filterItem.Tag as FilterInfo;
            // Only a tile tagged with a FilterInfo updates the result fields and enables the
            // confirm button.
            if (filter != null)
            {
                Slt_FilterValue = filter.Type;
                Slt_FilterName = filter.Name;
                txtSelectedFilter.Text = System.PepeLang.trans("已选择:") + GetFilterDisplayName(filter);
                btnConfirm.IsEnabled = true;
            }
        }

        /// <summary>
        /// Shows the selected filter large in place of the tile list, first with the thumbnail
        /// already in the tile, then with a full-resolution render.
        /// </summary>
        async void ShowCompareView(Border filterItem)
        {
            if (filterItem == null) return;

            FilterInfo filter = filterItem.Tag as FilterInfo;
            if (filter == null) return;

            // Asking again for the tile already on display does nothing.
            if (compareContainer.Visibility == Visibility.Visible && currentCompareItem == filterItem)
                return;

            currentCompareItem = filterItem;

            // The image is found at child 0 of the tile grid; while the tile still shows only its
            // loading text there is no Image and the pane is not opened.
            Image image = null;
            var sp = filterItem.Child as Grid;
            if (sp != null)
            {
                var imageContainer = sp.Children[0] as Border;
                if (imageContainer != null)
                {
                    image = imageContainer.Child as Image;
                }
            }

            // The list is hidden and the compare pane faded in from opacity 0 over 300 ms.
            if (image != null)
            {
                // 使用中等分辨率图像用于快速显示
                compareImage.Source = image.Source;
                compareTitle.Text = GetFilterDisplayName(filter);
                filterListContainer.Visibility = Visibility.Collapsed;
                compareContainer.Visibility = Visibility.Visible;

                compareContainer.Opacity = 0;
                var fadeIn = new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(300));
                compareContainer.BeginAnimation(UIElement.OpacityProperty, fadeIn);

                // 异步加载高分辨率图像
                await LoadHighResolutionFilterImage(filter);
            }
        }

        // 异步加载高分辨率图像
        async Task LoadHighResolutionFilterImage(FilterInfo filter)
        {
            // Uses highResCache when this filter was rendered earlier in this window; otherwise
            // renders on a worker thread.
            if (modelImage == null) return;

            // Cache key uses the "Type_Name" form.
            string cacheKey = $"{filter.Type}_{filter.Name}";
            if (highResCache.ContainsKey(cacheKey))
            {
                compareImage.Source = highResCache[cacheKey];
                return;
            }

            // The frozen modelImage can be read from the worker thread.
            await Task.Run(() =>
            {
                BitmapSource highResFiltered = ApplyFilterToImageHighRes(modelImage, filter);
                // Invoke blocks the worker until the UI thread has applied the result.
                this.Dispatcher.Invoke(() =>
                {
                    // The render is kept and shown only if the compare pane still targets a tile
                    // for this filter; if the user closed or switched the pane meanwhile, the
                    // result is dropped and not cached.
                    if (currentCompareItem != null && currentCompareItem.Tag == filter)
                    {
                        highResCache[cacheKey] = highResFiltered;

                        var fadeIn = new DoubleAnimation(0.7, 1, TimeSpan.FromMilliseconds(200));
                        compareImage.Source = highResFiltered;
                        compareImage.BeginAnimation(UIElement.OpacityProperty, fadeIn);
                    }
                });
            });
        }

        // 滚动到指定项可见
        void ScrollIntoView(Border filterItem)
        {
            // Centres the tile vertically in its ScrollViewer; a tile with no ScrollViewer above
            // it is left as is.
            var scrollViewer = this.FindVisualParent<ScrollViewer>(filterItem);
            if (scrollViewer != null)
            {
                var transform = filterItem.TransformToVisual(scrollViewer);
                var position = transform.Transform(new Point(0, 0));

                // Example: a tile at y = 1000 and 218 high in a 600-high viewport gives 1000 -
                // (600 - 218) / 2 = 809.
                double scrollY = position.Y - (scrollViewer.ViewportHeight - filterItem.ActualHeight) / 2;
                // Clamped to 0..ScrollableHeight so tiles near either end scroll as far as
                // possible without overshooting.
                scrollY = Math.Max(0, Math.Min(scrollY, scrollViewer.ScrollableHeight));

                scrollViewer.ScrollToVerticalOffset(scrollY);
            }
        }

        /// <summary>
        /// Walks up the visual tree one parent at a time and returns the nearest ancestor of type
        /// T, or null at the root.
        /// </summary>
        T FindVisualParent<T>(DependencyObject child) where T : DependencyObject
        {
            var parent = VisualTreeHelper.GetParent(child);
            if (parent == null) return null;

            var typedParent = parent as T;
            if (typedParent != null) return typedParent;

            return FindVisualParent<T>(parent);
        }

        void CloseCompareView()
        {
            // The pane is faded out first; only when that animation completes is it collapsed, the
            // list shown again and the compare target cleared.
            var fadeOut = new DoubleAnimation(1, 0, TimeSpan.FromMilliseconds(200));
            fadeOut.Completed += (s, e) =>
            {
                compareContainer.Visibility = Visibility.Collapsed;
                filterListContainer.Visibility = Visibility.Visible;
                currentCompareItem = null;

                var fadeIn = new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(200));
                filterListContainer.BeginAnimation(UIElement.OpacityProperty, fadeIn);
            };
            compareContainer.BeginAnimation(UIElement.OpacityProperty, fadeOut);
        }

        void btnCloseCompare_Click(object sender, RoutedEventArgs e)
        {
            CloseCompareView();
        }

        void CompareImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            CloseCompareView();
        }

        /// <summary>
        /// Relies on the check mark being child 2 of the tile grid; returns null for any element
        /// laid out differently.
        /// </summary>
        Border FindCheckMark(Border filterItem)
        {
            var grid = filterItem.Child as Grid;
            if (grid != null && grid.Children.Count > 2)
            {
                return grid.Children[2] as Border;
            }
            return null;
        }

        // 创建小图缓存
        void CreateSmallImageCache()
        {
            // Makes the small copy of the model with System.Drawing, writes it beside the model as
            // a ".sm" file and keeps its bytes and pixel size for thumbnail filtering; any failure
            // leaves cachedSmallImageBytes null.
            try
            {
                if (!System.IO.File.Exists(model_imgpath)) return;

                var modelBitmap = System.Drawing.Image.FromFile(model_imgpath) as Bitmap;
                // Width and height are taken from the resized bitmap, not computed here, so they
                // always match the saved file.
                var sbmp = System.ImgHelper.ResizeImg(modelBitmap, 300,System.Drawing.Drawing2D.InterpolationMode.Default);

                cachedSmallWidth = sbmp.Width;
                cachedSmallHeight = sbmp.Height;

                // The file is rewritten on each window load.
                string small_path = model_imgpath + ".sm";
                sbmp.Save(small_path);

                sbmp.Dispose();
                modelBitmap.Dispose();

                // 缓存小图字节数据
                cachedSmallImageBytes = System.IO.File.ReadAllBytes(small_path);
            }
            catch (Exception ex)
            {
                // 缓存创建失败
            }
        }

        // 对小图应用滤镜并缓存结果
        BitmapSource ApplyFilter(FilterInfo filter)
        {
            // Filters the cached small image bytes and decodes the result into a frozen bitmap,
            // returning the shared cached result when this filter was already done; returns null
            // if any step throws.
            try
            {
                // Key form "Type,Name" differs from the other two caches' key forms; a lookup only
                // works with this exact format.
                var key = $"{filter.Type},{filter.Name}";
                if (smallimg_effect_cache.ContainsKey(key)) return smallimg_effect_cache[key];

                // The filter receives encoded image bytes with their pixel size and a strength of
                // 1.0, and its result is decoded below as an encoded image.
                byte[] filteredBytes = ImageFilterProcessor.ApplyFilter(cachedSmallImageBytes,
                        cachedSmallWidth, cachedSmallHeight,
                        filter.Type, filter.Name, 1.0f);

                BitmapImage filteredImage = null;
                // OnLoad decodes the whole stream during EndInit, so the bitmap remains valid
                // after the MemoryStream is disposed; Freeze lets it be handed to the UI thread.
                using (var ms = new System.IO.MemoryStream(filteredBytes))
                {
                    var bitmapImage = new BitmapImage();
                    bitmapImage.BeginInit();
                    bitmapImage.StreamSource = ms;
                    bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                    bitmapImage.EndInit();
                    bitmapImage.Freeze();
                    filteredImage = bitmapImage;
                }
                // Only successful results are stored, so a failed filter is attempted again the
                // next time it is needed.
                smallimg_effect_cache[key] = filteredImage;
                return filteredImage;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        // 核心辅助方法
        BitmapSource ApplyFilterToImage(BitmapImage sourceImage, FilterInfo filter, bool isSmallImage = false)
        {
            // Without isSmallImage, uses the cached small bytes when present; otherwise shrinks
            // the source to 300 pixels wide, encodes it as PNG, filters it and decodes the result.
            // On any exception it logs and returns the unfiltered source.
            try
            {
                byte[] imageBytes;
                int width, height;

                // isSmallImage is false in the only call here, so the cached bytes are preferred
                // whenever they exist.
                if (!isSmallImage && cachedSmallImageBytes != null)
                {
                    imageBytes = cachedSmallImageBytes;
                    width = cachedSmallWidth;
                    height = cachedSmallHeight;
                }
                else
                {
                    BitmapSource resizedSource = sourceImage;
                    // Images already 300 pixels wide or narrower are encoded at their own size.
                    if (!isSmallImage && sourceImage.PixelWidth > 300)
                    {
                        // Example: a 1200x900 source gives scale 0.25 and a 300x225 bitmap; sizes
                        // are truncated to whole pixels.
                        double scale = 300.0 / sourceImage.PixelWidth;
                        int newWidth = (int)(sourceImage.PixelWidth * scale);
                        int newHeight = (int)(sourceImage.PixelHeight * scale);

                        // The image is drawn into a scaled DrawingVisual and rasterised at 96 DPI
                        // in Pbgra32 to produce the reduced bitmap.
                        DrawingVisual visual = new DrawingVisual();
                        using (DrawingContext context = visual.RenderOpen())
                        {
                            context.PushTransform(new ScaleTransform(scale, scale));
                            context.DrawImage(sourceImage,
                                new Rect(0, 0, sourceImage.PixelWidth, sourceImage.PixelHeight));
                        }

                        RenderTargetBitmap scaledBitmap = new RenderTargetBitmap(
                            newWidth, newHeight, 96, 96, PixelFormats.Pbgra32);
                        scaledBitmap.Render(visual);

                        resizedSource = scaledBitmap;
                    }

                    // The filter takes encoded bytes, so the reduced bitmap is encoded to PNG in
                    // memory first.
                    var resizedEncoder = new PngBitmapEncoder();
                    resizedEncoder.Interlace = PngInterlaceOption.Off;
                    resizedEncoder.Frames.Add(BitmapFrame.Create(resizedSource));

                    using (var ms = new System.IO.MemoryStream())
                    {
                        resizedEncoder.Save(ms);
                        imageBytes = ms.ToArray();
                    }

                    width = resizedSource.PixelWidth;
                    height = resizedSource.PixelHeight;
                }

                byte[] filteredBytes = ImageFilterProcessor.ApplyFilter(imageBytes, width, height,
                    filter.Type, filter.Name, 1.0f);

                // PreservePixelFormat keeps the format the filter produced instead of letting WPF
                // convert it.
                using (var ms = new System.IO.MemoryStream(filteredBytes))
                {
                    var bitmapImage = new BitmapImage();
                    bitmapImage.BeginInit();
                    bitmapImage.StreamSource = ms;
                    bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                    bitmapImage.CreateOptions = BitmapCreateOptions.PreservePixelFormat;
                    bitmapImage.EndInit();
                    bitmapImage.Freeze();

                    return bitmapImage;
                }
            }
            catch (Exception ex)
            {
                // Returning the source means a failed filter shows the unfiltered model rather
                // than an empty tile.
                Loger.error("ApplyFilterToImage failed: " + ex.Message);
                return sourceImage;
            }
        }

        /// <summary>
        /// Full-size variant for the compare pane: encodes the whole model to PNG, filters it at
        /// its native pixel size and decodes the result; on any failure the unfiltered model is
        /// returned.
        /// </summary>
        BitmapSource ApplyFilterToImageHighRes(BitmapImage sourceImage, FilterInfo filter)
        {
            try
            {
                // No resizing here, so cost grows with the model's resolution; the caller runs it
                // off the UI thread.
                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(sourceImage));

                byte[] imageBytes;
                using (var ms = new System.IO.MemoryStream())
                {
                    encoder.Save(ms);
                    imageBytes = ms.ToArray();
                }

                byte[] filteredBytes = ImageFilterProcessor.ApplyFilter(imageBytes,
                    sourceImage.PixelWidth, sourceImage.PixelHeight,
                    filter.Type, filter.Name, 1.0f);

                using (var ms = new System.IO.MemoryStream(filteredBytes))
                {
                    var bitmapImage = new BitmapImage();
                    bitmapImage.BeginInit();
                    bitmapImage.StreamSource = ms;
                    bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                    bitmapImage.EndInit();
                    bitmapImage.Freeze();

                    return bitmapImage;
                }
            }
            catch
            {
                return sourceImage;
            }
        }

        /// <summary>
        /// Uses the translated name when present, then the enum member's Description attribute,
        /// then the plain enum name; the last two are reached only when NameTrans is null or empty.
        /// </summary>
        string GetFilterDisplayName(FilterInfo filter)
        {
            if (!string.IsNullOrEmpty(filter.NameTrans)) return filter.NameTrans;

            // Looks up the enum field named after the value so its attributes can be read.
            var field = filter.Type.GetType().GetField(filter.Type.ToString());
            var descAttr = field?.GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false) as System.ComponentModel.DescriptionAttribute[];

            if (descAttr != null && descAttr.Length > 0)
                return descAttr[0].Description;

            return filter.Type.ToString();
        }

        /// <summary>
        /// Builds the filter list from every FilterType value, including None, in enum order; the
        /// order decides the tile order.
        /// </summary>
        List<FilterInfo> Load_Filter()
        {
            List<FilterInfo> lst = new List<FilterInfo>();
            Array values = Enum.GetValues(typeof(FilterType));
            foreach (FilterType filterType in values)
            {
                // Ext_1 becomes one entry per record read from the config file, each named by its
                // file name, and contributes nothing when that read yields null or no records.
                if (filterType == FilterType.Ext_1)
                {
                    var cfgpath = AppDomain.CurrentDomain.BaseDirectory + "cache-cfg\\m01.inf";
                    var extlist = ImageFilterProcessor.LoadSegmentInfo(cfgpath);
                    if (extlist == null || extlist.Count == 0)
                    {
                        continue;
                    }
                    foreach (var ext in extlist)
                    {
                        lst.Add(new FilterInfo
                        {
                            Type = filterType,
                            Name = ext.FileName,
                            NameTrans = System.PepeLang.trans(ext.FileName)
                        });
                    }
                }
                else
                {
                    // Every other value gives one entry with an empty Name, labelled with its
                    // Description text or, if none, its enum name, passed through trans.
                    FieldInfo field = filterType.GetType().GetField(filterType.ToString());
                    System.ComponentModel.DescriptionAttribute[] attributes =
                        (System.ComponentModel.DescriptionAttribute[])field.GetCustomAttributes(
                        typeof(System.ComponentModel.DescriptionAttribute), false);

                    string displayName = attributes.Length > 0 ? attributes[0].Description : filterType.ToString();

                    lst.Add(new FilterInfo
                    {
                        Type = filterType,
                        Name = "",
                        NameTrans = System.PepeLang.trans(displayName)
                    });
                }

            }
            return lst;
        }

        /// <summary>
        /// Setting DialogResult is only valid when the window was opened with ShowDialog; the
        /// caller then reads the result fields.
        /// </summary>
        void btnConfirm_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// Cancel and the close button both return false; the result fields still hold whatever was
        /// last selected.
        /// </summary>
        void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        // 窗口布局调整方法
        /// <summary>
        /// 根据屏幕方向调整布局
        /// </summary>
        private void AdjustLayoutForScreenOrientation()
        {
            // 根据父窗口的宽高比判断屏幕方向
            double screenWidth = Owner.Width;
            // Orientation is judged from the owner's size, so Owner must be set before the window
            // loads.
            double screenHeight = Owner.Height;

            // Only a strictly taller-than-wide owner counts as portrait; a square owner is treated
            // as landscape.
            bool isP = screenHeight > screenWidth;
            isPortraitLayout = isP;

            // 如果屏幕是竖屏（高度大于宽度），设置窗口为竖屏模式
            if (isPortraitLayout)
            {
                // Both orientations maximise the window and inset the root border, with the larger
                // margin on the long screen side.
                bdroot.Margin = new Thickness(100, 200, 100, 200);
                WindowState = WindowState.Maximized;
                SetPortraitLayout();
            }
            else
            {
                bdroot.Margin = new Thickness(200, 100, 200, 100);
                WindowState = WindowState.Maximized;
                SetLandscapeLayout();
            }
        }


        /// <summary>
        /// 获取当前窗口所在的屏幕
        /// </summary>
        /// <returns>当前屏幕</returns>
        private System.Windows.Forms.Screen GetCurrentScreen()
        {
            // 获取窗口中心点
            double centerX = this.Left + this.Width / 2;
            // Picks the screen containing the window's centre point.
            double centerY = this.Top + this.Height / 2;

            // 找到包含窗口中心点的屏幕
            foreach (var screen in System.Windows.Forms.Screen.AllScreens)
            {
                if (screen.Bounds.Contains((int)centerX, (int)centerY))
                {
                    // If no screen contains the centre, Screen.FromPoint returns the one nearest
                    // to it.
                    return screen;
                }
            }

            // 如果没找到，返回离中心点最近的屏幕
            return System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point((int)centerX, (int)centerY));
        }

        /// <summary>
        /// 设置竖屏布局
        /// </summary>
        private void SetPortraitLayout()
        {
            // 调整GridLayout布局
            var contentGrid = gridroot.Children.OfType<Grid>()
                .FirstOrDefault(g => Grid.GetRow(g) == 1);

            // The content grid is the child Grid of gridroot placed in row 1; if none is found the
            // layout is left unchanged.
            if (contentGrid != null)
            {
                // 清除现有行列定义
                contentGrid.ColumnDefinitions.Clear();
                contentGrid.RowDefinitions.Clear();

                // 设置为单列两行的竖屏布局
                contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(400) });
                // Portrait: a fixed 400-pixel row for the original image above a row that takes
                // all remaining height for the filter list.
                contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                // 重新设置子元素位置
                var originalImageGrid = contentGrid.Children.OfType<Grid>().FirstOrDefault();
                // The first two Grid children are taken to be the original-image grid and the
                // filter-list grid, in that order.
                var filterListGrid = contentGrid.Children.OfType<Grid>().Skip(1).FirstOrDefault();
                // 调整图像网格
                if (originalImageGrid != null)
                {
                    Grid.SetColumn(originalImageGrid, 0);
                    Grid.SetRow(originalImageGrid, 0);
                    Grid.SetColumnSpan(originalImageGrid, 1);
                    originalImageGrid.Margin = new Thickness(20, 0, 20, 10);
                }
                if (filterListGrid != null)
                {
                    Grid.SetColumn(filterListGrid, 0);
                    Grid.SetRow(filterListGrid, 1);
                    Grid.SetColumnSpan(filterListGrid, 1);
                    filterListGrid.Margin = new Thickness(20, 0, 20, 0);
                }


                // 调整加载面板
                var loadingPanel = contentGrid.Children.OfType<Grid>()
                    .FirstOrDefault(g => g.Name == "loadingPanel");
                // The loading panel, found by name, is placed over the filter list row.
                if (loadingPanel != null)
                {
                    Grid.SetColumn(loadingPanel, 0);
                    Grid.SetRow(loadingPanel, 1);
                    Grid.SetColumnSpan(loadingPanel, 1);
                }
            }
        }

        /// <summary>
        /// 设置横屏布局
        /// </summary>
        private void SetLandscapeLayout()
        {
            // Landscape also sets a 1500 by 850 window size.
            this.Width = 1500;
            this.Height = 850;

            // 调整GridLayout布局
            var contentGrid = gridroot.Children.OfType<Grid>()
                .FirstOrDefault(g => Grid.GetRow(g) == 1);

            if (contentGrid != null)
            {
                // 清除现有行列定义
                contentGrid.RowDefinitions.Clear();
                contentGrid.ColumnDefinitions.Clear();

                // 设置为两列一行的横屏布局
                contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(500) });
                // Landscape: a fixed 500-pixel column for the original image beside a column that
                // takes the remaining width for the filter list.
                contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                // 重新设置子元素位置
                var originalImageGrid = contentGrid.Children.OfType<Grid>().FirstOrDefault();
                // Same positional lookup as the portrait layout; row and column spans are reset to
                // 1 so settings from the other layout do not carry over.
                var filterListGrid = contentGrid.Children.OfType<Grid>().Skip(1).FirstOrDefault();

                // 调整图像网格
                if (originalImageGrid != null)
                {
                    Grid.SetColumn(originalImageGrid, 0);
                    Grid.SetRow(originalImageGrid, 0);
                    Grid.SetColumnSpan(originalImageGrid, 1);
                    Grid.SetRowSpan(originalImageGrid, 1);
                    originalImageGrid.Margin = new Thickness(0, 0, 15, 0);
                }
                if (filterListGrid != null)
                {
                    Grid.SetColumn(filterListGrid, 1);
                    Grid.SetRow(filterListGrid, 0);
                    Grid.SetColumnSpan(filterListGrid, 1);
                    Grid.SetRowSpan(filterListGrid, 1);
                    filterListGrid.Margin = new Thickness(0);
                }


                // 调整加载面板
                var loadingPanel = contentGrid.Children.OfType<Grid>()
                    .FirstOrDefault(g => g.Name == "loadingPanel");
                // The loading panel is placed over the filter list column.
                if (loadingPanel != null)
                {
                    Grid.SetColumn(loadingPanel, 1);
                    Grid.SetRow(loadingPanel, 0);
                    Grid.SetColumnSpan(loadingPanel, 1);
                    Grid.SetRowSpan(loadingPanel, 1);
                }
            }
        }

        /// <summary>
        /// 窗口大小改变事件处理
        /// </summary>
        private void Win_SltFilter_SizeChanged(object a, SizeChangedEventArgs e)
        {
            // 当窗口方向改变时，重新调整布局
            bool isP = e.NewSize.Height > e.NewSize.Width;
            // Rebuilds the grid only when the new size flips orientation; ordinary resizes within
            // one orientation are ignored.
            if (isPortraitLayout != isP)
            {
                // Updated before the layout call, so a SizeChanged raised by SetLandscapeLayout's
                // own 1500 by 850 size compares equal and does not trigger another rebuild.
                isPortraitLayout = isP;
                if (isPortraitLayout)
                {
                    SetPortraitLayout();
                }
                else
                {
                    SetLandscapeLayout();
                }
            }
        }
    }
}
