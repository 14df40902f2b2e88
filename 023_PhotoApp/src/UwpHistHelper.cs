/*
 * Builds and drives the history-photo GridView on a UWP canvas. add_img_lst creates the list with
 * an item template, a wrap panel and a bare container style, all loaded from XAML strings, and
 * then wires up container realization, scroll tracking and a 50 ms timer. Realized containers get
 * pointer handlers, a context menu, a loading spinner and a video source. Scrolling stamps
 * last_scroll_time, and about 100 ms after scrolling stops the timer calls do_once_video_update,
 * which runs OptimizeVideoPlayback on the UI thread: muted looping videos play only in visible
 * cards, and a host-Grid-to-MediaElement map is capped at 64. A released pointer animates the
 * selection and refuses unfinished items; for finished items it publishes file paths into
 * GlobalInfo.key_val_dict, resizes print panels, switches the detail video and starts delayed
 * border and blur work. curr_grid_view, the timer and the host map are static, so only the most
 * recently built GridView is served.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Markup;
using Windows.Foundation;
using Windows.Media.Core;
using PhotoApp.Models;
using PhotoApp.Tool;

namespace PhotoApp
{
    public partial class UwpHistHelper
    {
        /// <summary>
        /// The GridView most recently built by add_img_lst. The menu handlers, the pointer handler
        /// and the video pass all resolve items through it, and OptimizeVideoPlayback ignores any
        /// other GridView, so building a second list redirects all of them to the new one.
        /// </summary>
        public static GridView curr_grid_view = null;
        /// <summary>
        /// Read from the lock configuration each time add_img_lst runs. While it is false,
        /// OptimizeVideoPlayback returns at once and no card video is started or stopped.
        /// </summary>
        static internal bool enable_show_video = false;

        /// <summary>
        /// Upper bound on tracked video hosts. TrimVideoHosts releases only hosts beyond this count
        /// and never one whose item is visible.
        /// </summary>
        private const int VideoHostHardLimit = 64;
        /// <summary>
        /// Scroll timestamp polled by the timer. DateTime.MaxValue means idle: now minus MaxValue
        /// is negative, so no tick triggers an update. ViewChanged stamps DateTime.Now.
        /// DateTime.MinValue, set three seconds after Loaded, makes the difference huge, so the
        /// next tick runs one update.
        /// </summary>
        internal static DateTime last_scroll_time = DateTime.MaxValue;
        /// <summary>
        /// The single polling timer. add_img_lst stops any earlier one before creating a new one,
        /// so only one tick handler keeps running.
        /// </summary>
        static DispatcherTimer update_video_timer = null;
        /// <summary>
        /// The container that last had a Visibility callback registered by
        /// UpdateDetailVideoPreview. It is kept so the callback is added once per container
        /// instance rather than on every selection.
        /// </summary>
        private static Windows.UI.Xaml.FrameworkElement detailVideoLifecycleContainer;
        /// <summary>
        /// Maps each card's videoplayer_container Grid to the MediaElement placed in it, so a
        /// recycled container reuses its player. An entry is passed to ReleaseHostMedia when its
        /// host unloads, leaves the realized set or lies beyond VideoHostHardLimit.
        /// </summary>
        static Dictionary<Windows.UI.Xaml.Controls.Grid, Windows.UI.Xaml.Controls.MediaElement> video_hosts = new Dictionary<Windows.UI.Xaml.Controls.Grid, Windows.UI.Xaml.Controls.MediaElement>();
        /// <summary>
        /// Creates the history GridView, positioned and sized from item, and stores item in Tag so
        /// the pointer handler can later reach its events_after_sltone. It also restarts the video
        /// timer, rereads enable_show_video and resets the host map, so a second call drops every
        /// player that belonged to an earlier list.
        /// </summary>
        public static Windows.UI.Xaml.FrameworkElement add_img_lst(System.uiitem_base item)
        {

            // Item clicks are enabled but built-in selection is off; the pointer handlers show
            // selection with their own animations instead.
            var res = new GridView()
            {
                IsItemClickEnabled = true,
                SelectionMode = ListViewSelectionMode.None,
                ShowsScrollingPlaceholders = false,
                Width = item.width,
                Height = item.height,
                Tag = item,
            };
            var gridView = res;
            // Published before any event can fire, so the handlers attached below resolve items
            // through this list.
            curr_grid_view = gridView;

            // The position is set with Canvas attached properties, so it takes effect only when
            // the list's parent is a Canvas.
            Canvas.SetLeft(gridView, item.left);
            Canvas.SetTop(gridView, item.top);

            // Card geometry for portrait screens: a 400 by 600 inner card shown in a root sized at
            // 80 percent of that, with a vertical margin of -30 that pulls rows together.
            int lw = 400, lh = 600, xx = 384, pad = 0, pp = -30;

            // Landscape screens swap the card to 600 by 400 and use a horizontal margin of -30 and
            // a vertical margin of -10.
            if (System.GlobalInfo.plat_is_screen_hor)
            {
                lw = 600; lh = 400;
                pad = -30; pp = -10;
            }
            // The root size is 80 percent of the card, truncated: portrait gives 320 by 480 and
            // landscape 480 by 320. The template's Viewbox shrinks the lw by lh card into this
            // box.
            int rw = (int)(lw * 0.80);
            int rh = (int)(lh * 0.80);

            // Item template built by concatenating in the sizes above. The names matter.
            // ScaleTransform and OpacityOverlay are animated on selection and start at 0.84 and
            // opacity 0, the values the deselect animation returns to. videoplayer_container
            // receives MediaElements, LoadingGrid receives the spinner and ErrorViewBox carries
            // the error tooltip; all are found later with FindName on the template root. Status
            // badges are shown or hidden by binding Opacity, not Visibility, to HstInfo
            // properties.
            string xamlTemplate = @"
                            <DataTemplate 
            xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml"" 
            xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"" 
            xmlns:controls=""using:PhotoApp.UC"" 
>
                                <Grid  Width=""" + rw + @"""  x:Name=""RootGrid"" 
   Height=""" + rh + @""" Margin=""" + pad + @" " + pp + @"""   RenderTransformOrigin=""0.5 0.5"">
                                    <Grid.RenderTransform>
                                        <ScaleTransform x:Name=""ScaleTransform"" ScaleX=""0.84"" ScaleY=""0.84"" CenterX=""0.5"" CenterY=""0.5""/>
                                    </Grid.RenderTransform>
                                    <Viewbox> 
                                        <Grid > 
                                            <Image  x:Name=""OpacityOverlay""  RenderTransformOrigin=""0.5 0.5""   Opacity=""0""
                                                        Source='{Binding SltImgBg}'     Stretch=""Fill"" >
                                                <Image.RenderTransform>
                                                    <TransformGroup>
                                                        <RotateTransform  Angle=""5""/>
                                                        <ScaleTransform  ScaleX=""0.95"" ScaleY=""0.95""/>
                                                        <TranslateTransform  Y=""0""/>
                                                    </TransformGroup>
                                                </Image.RenderTransform>
                                            </Image> 
                                            <Grid Width=""" + lw + @""" Height=""" + lh + @""" Background=""Transparent"" RenderTransformOrigin=""0.5 0.5"">
                                                <Grid.RenderTransform>
                                                    <TransformGroup>
                                                        <ScaleTransform   ScaleX=""1.30"" ScaleY=""1.30""/>
                                                    </TransformGroup>
                                                </Grid.RenderTransform>
                                                <Image   Margin=""-20""    Source='{Binding ImgBg}' Stretch=""Fill""   >

                                                </Image>
                                                <Image  Stretch=""Fill""  Source='{Binding ImgSourceInitBlur100}' >

                                                </Image>
                                                <Image  Stretch=""Fill""  Source='{Binding ImgSourceMergeBlur100,Mode=OneWay,UpdateSourceTrigger=PropertyChanged}' >

                                                </Image>
                                                <Image  Stretch=""Uniform""  Source='{Binding ImgSourceInitBlur20}' >

                                                </Image>
                                         
                                                <Image  Stretch=""Uniform""  Source='{Binding ImgSourceMerge,Mode=OneWay,UpdateSourceTrigger=PropertyChanged}' >
                                                   
                                                </Image>
                                          
<Grid   x:Name = ""videoplayer_container""></Grid>

                                         
                                         
                                                <Border   Background=""#7F000000""     Opacity=""{Binding GeneralGoingVisible,Mode=OneWay,UpdateSourceTrigger=PropertyChanged}"" >
                                                   
                                                </Border>

                                                <Border Height=""25""  HorizontalAlignment=""Center""  VerticalAlignment=""Top"" Background=""#99000000"" Margin=""2 20 2 2"">
                                                                                             
                                                    <TextBlock Text=""{Binding GroupNoExt,Mode=OneTime}"" Margin=""10 0 10 0"" FontSize=""20""  Foreground=""White"" HorizontalAlignment=""Center"" VerticalAlignment=""Center"" />
                                                  
                                                </Border>

                                            </Grid>


<StackPanel HorizontalAlignment=""Left"" VerticalAlignment=""Bottom"" Margin=""100 0 0 100""  >

            <Grid Margin=""0 0 0 10"" Opacity=""{Binding PrintStatusVisible,Mode=OneWay,UpdateSourceTrigger=PropertyChanged}"">
                <StackPanel Orientation=""Horizontal""  Opacity=""{Binding PrintDoneVisible,Mode=OneWay,UpdateSourceTrigger=PropertyChanged}"">
                    <Ellipse Width=""20""  Height=""20""  Fill=""Lime"" />
                  
                    <Border   Margin=""5 0 0 0""   Background=""#99000000""   >
                        <TextBlock Text=""已打印""   Foreground=""White"" FontSize=""20"" Padding=""10 2""  />
                    </Border>
                    <Border   Margin=""5 0 0 0""   Background=""#99000000""   >
                        <TextBlock Text=""×""   Foreground=""White"" FontSize=""20"" Padding=""10 2""  />
                    </Border>
                    <Border   Margin=""5 0 0 0""   Background=""#99000000""   >
                        <TextBlock Text=""{Binding PrintedCount,Mode=OneWay,UpdateSourceTrigger=PropertyChanged}""   Foreground=""White"" FontSize=""20"" Padding=""10 2""  />
                    </Border>
                </StackPanel>

                <StackPanel Orientation=""Horizontal""  Opacity=""{Binding PrintNoneVisible,Mode=OneWay,UpdateSourceTrigger=PropertyChanged}"" >
                    <Ellipse Width=""20""  Height=""20""  Fill=""#FFF59714"" /> 
                    <Border   Margin=""5 0 0 0""   Background=""#99000000""   >
                        <TextBlock Text=""未打印""   Foreground=""White"" FontSize=""20"" Padding=""10 2""  />
                    </Border>
                </StackPanel>
            </Grid>


            <Grid>
                <StackPanel Orientation=""Horizontal"" Opacity=""{Binding GeneralGoingVisible,Mode=OneWay,UpdateSourceTrigger=PropertyChanged}"">
                    <Ellipse Width=""20""  Height=""20""  Fill=""#FFF59714"" /> 
                    <Border   Margin=""5 0 0 0""   Background=""#99000000""   >
                        <TextBlock Text=""正在生成""   Foreground=""White"" FontSize=""20"" Padding=""10 2""  />
                    </Border>
                </StackPanel>

                <StackPanel Orientation=""Horizontal"" Opacity=""{Binding GeneralDoneisible,Mode=OneWay,UpdateSourceTrigger=PropertyChanged}"">
                    <Ellipse Width=""20""  Height=""20""  Fill=""Lime"" /> 
                    <Border   Margin=""5 0 0 0""   Background=""#99000000""   >
                        <TextBlock Text=""已完成""   Foreground=""White"" FontSize=""20"" Padding=""10 2""  />
                    </Border>
                </StackPanel>
            </Grid> 
        </StackPanel>

                <Viewbox   x:Name=""ErrorViewBox""   HorizontalAlignment=""Right"" VerticalAlignment=""Bottom"" Margin=""0 0 100 100""   Width=""60""     Opacity=""{Binding ErrorVisible,Mode=OneWay,UpdateSourceTrigger=PropertyChanged}"">
                    <Grid   Background=""Transparent"" >
                        <Ellipse Width=""55"" Height=""55"" Fill=""Red"" Opacity=""0.9""/>
                        <TextBlock Text=""！"" Foreground=""White""  Margin=""8 0 -8 0""
                               FontSize=""40"" TextAlignment=""Center"" FontWeight=""Bold""
                               HorizontalAlignment=""Center"" VerticalAlignment=""Center""/>
                    </Grid>
                </Viewbox>

  

        <Grid Background=""#00000000""   x:Name=""LoadingGrid""    Opacity=""{Binding GeneralGoingVisible,Mode=OneWay,UpdateSourceTrigger=PropertyChanged}""> 
         
        </Grid>


                                        </Grid>

                                    </Viewbox>

                                    <!-- 整卡超时预警：置于最上层，避免被「正在生成」蒙层遮挡 -->
                                    <Border Background=""#88FFEBEE""
                                            BorderBrush=""#E57373""
                                            BorderThickness=""6""
                                            CornerRadius=""10""
                                            IsHitTestVisible=""False""
                                            Opacity=""{Binding StepTimeoutWarnVisible,Mode=OneWay,UpdateSourceTrigger=PropertyChanged}"" />
                                    <Border HorizontalAlignment=""Center""
                                            VerticalAlignment=""Top""
                                            Margin=""0 12 0 0""
                                            Padding=""14 5""
                                            Background=""#E57373""
                                            CornerRadius=""8""
                                            IsHitTestVisible=""False""
                                            Opacity=""{Binding StepTimeoutWarnVisible,Mode=OneWay,UpdateSourceTrigger=PropertyChanged}"">
                                        <TextBlock Text=""处理超时"" Foreground=""White"" FontSize=""18"" FontWeight=""SemiBold""/>
                                    </Border>

                                </Grid> 

                            </DataTemplate>



            ";
            // 创建模板
            var itemTemplate = Windows.UI.Xaml.Markup.XamlReader.Load(xamlTemplate) as Windows.UI.Xaml.DataTemplate;
            // The template string was parsed at runtime by XamlReader.Load just above, so a markup
            // error in it throws from add_img_lst itself. The as-cast yields null if the root
            // element is not a DataTemplate.
            gridView.ItemTemplate = itemTemplate;
            // A horizontal ItemsWrapGrid fills each row left to right and then wraps. It
            // virtualizes, so containers are recycled and ContainerContentChanging runs again for
            // every reused one.
            var panelTemplate = @"
<ItemsPanelTemplate   xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml"" 
xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"" >
 <ItemsWrapGrid   Orientation='Horizontal' />
</ItemsPanelTemplate>

";
            var itemsPanel = Windows.UI.Xaml.Markup.XamlReader.Load(panelTemplate) as Windows.UI.Xaml.Controls.ItemsPanelTemplate;
            gridView.ItemsPanel = itemsPanel;

            // Container style that replaces the default GridViewItem template with a plain Grid
            // and a ContentPresenter, so no built-in selection or hover visuals are drawn. The
            // Grid takes the item as its DataContext. It is based on GridViewItemRevealStyle,
            // which has to resolve as a static resource when the string is loaded.
            var itemContainerStyle = @"
                 <Style TargetType=""GridViewItem""
                         xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation""
       xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml""
                       BasedOn=""{StaticResource GridViewItemRevealStyle}"">
                    <Setter Property=""Template"">
                        <Setter.Value>
                            <ControlTemplate TargetType=""GridViewItem""  xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml"" 
xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"" >
                                <Grid x:Name=""RootGrid"" RenderTransformOrigin=""0.5 0.5""
 
                                           DataContext=""{Binding Content, RelativeSource={RelativeSource Mode=TemplatedParent}}""
                                      > 
                                    <ContentPresenter x:Name=""contentPresenter"" Margin=""0""
                                              ContentTemplate=""{TemplateBinding ContentTemplate}""
                                              Content=""{TemplateBinding Content}""
                                              HorizontalAlignment=""{TemplateBinding HorizontalContentAlignment}""
                                              VerticalAlignment=""{TemplateBinding VerticalContentAlignment}""/>
    
                                </Grid>

                            </ControlTemplate>
                        </Setter.Value>
                    </Setter>
                </Style>
";
            gridView.ItemContainerStyle = XamlReader.Load(itemContainerStyle) as Windows.UI.Xaml.Style;

            // ✅ 使用 ContainerContentChanging 事件
            gridView.ContainerContentChanging += GridView_ContainerContentChanging;

            // Once the list is loaded, every scroll step stamps last_scroll_time. The background
            // task sets it to MinValue after three seconds, so a first video pass runs even if the
            // user never scrolls.
            gridView.Loaded += (s, e) =>
            {
                // The inner ScrollViewer exists only after the template is applied, which is why
                // the search waits for Loaded. If none is found, no scroll stamps are ever made.
                var scrollViewer = GetScrollViewer(gridView);
                if (scrollViewer != null)
                {
                    scrollViewer.ViewChanged += (sender, args) =>
                    {
                        last_scroll_time = DateTime.Now;
                    };
                }
                Task.Run(() =>
                {
                    Thread.Sleep(3000);
                    last_scroll_time = DateTime.MinValue;
                });
            };
            if (update_video_timer != null)
            {
                update_video_timer.Stop();
                update_video_timer = null;
            }
            update_video_timer = new DispatcherTimer();
            update_video_timer.Interval = TimeSpan.FromMilliseconds(50); // 每50ms检查一次
            update_video_timer.Tick += (sender, args) =>
            {

                DateTime nowtime = DateTime.Now;
                double diff = (nowtime - last_scroll_time).TotalMilliseconds;
                // Debounce: with a 50 ms interval and a 100 ms threshold, a scroll stamped at 0 ms
                // is checked at about 50 and 100 ms without effect and triggers at about 150 ms.
                // Updates therefore run roughly 100 to 150 ms after the last scroll event.
                if (diff > 100)
                {
                    // Reset to idle before the update, so each quiet period triggers exactly one
                    // pass until the next scroll stamps the time again.
                    last_scroll_time = DateTime.MaxValue;
                    do_once_video_update();
                }
            };
            update_video_timer.Start();

            // Whether cards show videos is taken from the lock settings file each time the list is
            // built.
            AppLockInfo set_lock = LocalCfgGetter.GetCfg_Lock(System.GlobalInfo.file_localset_lock);
            enable_show_video = set_lock.aivideo_show_enable;
            // Drops players tied to containers of any previous list, since video_hosts is shared
            // static state.
            ResetVideoHosts();
            return gridView;
        }
        /// <summary>
        /// The container last animated as selected, so the next accepted release can play the
        /// deselect animation on it first.
        /// </summary>
        internal static Windows.UI.Xaml.Controls.GridViewItem HstView_GridViewItemLast = null;
        /// <summary>
        /// Called from the timer tick; queues OptimizeVideoPlayback on the list's dispatcher at
        /// normal priority. The queued work is not awaited, and any exception thrown while reading
        /// the list or queueing is discarded.
        /// </summary>
        internal static void do_once_video_update()
        {
            try
            {

                var gridView = curr_grid_view;
                if (gridView == null) return;
                gridView.Dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.Normal, () =>
                {
                    OptimizeVideoPlayback(gridView);

                });

            }
            catch (Exception) { }
        }
        /// <summary>
        /// MediaEnded handler attached to players created by GetOrCreateHostMedia. It rewinds and
        /// replays muted, which is how card videos loop. A player no longer parented to a Grid is
        /// left stopped.
        /// </summary>
        static void Md_MediaEnded(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {

            try
            {
                var md = sender as Windows.UI.Xaml.Controls.MediaElement;
                if (md == null) return;
                var parent = md.Parent;
                if (parent is Windows.UI.Xaml.Controls.Grid)
                {
                    md.Position = TimeSpan.Zero;
                    md.Volume = 0;
                    md.Play();
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }

        }
        /// <summary>
        /// For a MediaPlayerElement, turns on looping and autoplay when the element already has a
        /// MediaPlayer; without one nothing is set.
        /// </summary>
        static void Md_Loaded(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            var md = sender as Windows.UI.Xaml.Controls.MediaPlayerElement;
            if (md != null && md.MediaPlayer != null)
            {
                md.MediaPlayer.IsLoopingEnabled = true;
                md.MediaPlayer.AutoPlay = true;
            }
        }
        /// <summary>
        /// Passes every tracked host to ReleaseHostMedia and then empties the map, so the map is
        /// empty afterwards whatever ReleaseHostMedia does to it. The keys are copied to a list
        /// first so the map may change during the loop.
        /// </summary>
        private static void ResetVideoHosts()
        {
            foreach (var host in video_hosts.Keys.ToList())
            {
                ReleaseHostMedia(host);
            }
            video_hosts.Clear();
        }
        /// <summary>
        /// Lookup only. Returns the tracked player for host, or null for a null host, an untracked
        /// host or a null entry. It never creates a player, so a hidden card without one stays
        /// without one.
        /// </summary>
        private static Windows.UI.Xaml.Controls.MediaElement TryGetHostMedia(Windows.UI.Xaml.Controls.Grid host)
        {
            if (host == null) return null;
            Windows.UI.Xaml.Controls.MediaElement media;
            if (!video_hosts.TryGetValue(host, out media) || media == null) return null;
            return media;
        }
        /// <summary>
        /// Unloaded handler attached by GetOrCreateHostMedia; releases the player once its host
        /// leaves the visual tree.
        /// </summary>
        private static void VideoHost_Unloaded(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            var host = sender as Windows.UI.Xaml.Controls.Grid;
            if (host == null) return;
            ReleaseHostMedia(host);
        }
        /// <summary>
        /// Returns a player for host, creating one if needed, and records it in video_hosts. A
        /// tracked player is re-added if it was detached from host. Otherwise an existing
        /// MediaElement child is adopted, or a new Uniform one with the looping MediaEnded handler
        /// is added. The Unloaded handler is removed before it is added, so repeated calls leave
        /// exactly one subscription.
        /// </summary>
        private static Windows.UI.Xaml.Controls.MediaElement GetOrCreateHostMedia(Windows.UI.Xaml.Controls.Grid host)
        {
            if (host == null) return null;
            Windows.UI.Xaml.Controls.MediaElement media;
            if (video_hosts.TryGetValue(host, out media) && media != null)
            {
                if (!host.Children.Contains(media)) host.Children.Add(media);
                host.Unloaded -= VideoHost_Unloaded;
                host.Unloaded += VideoHost_Unloaded;
                return media;
            }
            // An adopted child does not get MediaEnded attached here; only a player created just
            // below does.
            media = host.Children.OfType<Windows.UI.Xaml.Controls.MediaElement>().FirstOrDefault();
            if (media == null)
            {
                media = new Windows.UI.Xaml.Controls.MediaElement
                {
                    Stretch = Windows.UI.Xaml.Media.Stretch.Uniform
                };
                media.MediaEnded += Md_MediaEnded;
                host.Children.Add(media);
            }
            video_hosts[host] = media;
            host.Unloaded -= VideoHost_Unloaded;
            host.Unloaded += VideoHost_Unloaded;
            return media;
        }
        /// <summary>
        /// Releases every tracked host that is not among the hosts of this pass's realized
        /// containers. A null map counts as empty, which would release every tracked host.
        /// </summary>
        private static void CleanupInvalidHosts(Dictionary<int, Windows.UI.Xaml.Controls.Grid> idx_griditem)
        {
            var hosts = new HashSet<Windows.UI.Xaml.Controls.Grid>((idx_griditem ?? new Dictionary<int, Windows.UI.Xaml.Controls.Grid>()).Values.Where(g => g != null));
            foreach (var hostObj in video_hosts.Keys.ToList())
            {
                var host = hostObj;
                if (host == null)
                {
                    continue;
                }
                if (hosts.Contains(host)) continue;
                ReleaseHostMedia(host);
            }
        }
        /// <summary>
        /// Caps the map at VideoHostHardLimit. Only hosts whose index is marked visible are
        /// protected; the others are released in the map's enumeration order, and the count is
        /// rechecked before each release. Example: with 70 tracked hosts and 10 visible, invisible
        /// hosts are released while the count is above 64. If more than 64 are visible, all of them
        /// stay.
        /// </summary>
        private static void TrimVideoHosts(Dictionary<int, Windows.UI.Xaml.Controls.Grid> idx_griditem, Dictionary<int, bool> idx_visibleitem)
        {
            if (video_hosts.Count <= VideoHostHardLimit) return;
            var visibleHosts = new HashSet<Windows.UI.Xaml.Controls.Grid>();
            if (idx_griditem != null && idx_visibleitem != null)
            {
                foreach (var kv in idx_griditem)
                {
                    if (kv.Value == null) continue;
                    bool visible;
                    if (idx_visibleitem.TryGetValue(kv.Key, out visible) && visible) visibleHosts.Add(kv.Value);
                }
            }
            foreach (var hostObj in video_hosts.Keys.ToList())
            {
                if (video_hosts.Count <= VideoHostHardLimit) break;
                var host = hostObj;
                if (host == null)
                {
                    continue;
                }
                if (visibleHosts.Contains(host)) continue;
                ReleaseHostMedia(host);
            }
        }
        /// <summary>
        /// Runs for each container that is realized or recycled. Handlers are removed before being
        /// added, so a reused container keeps one subscription each. They are added with
        /// handledEventsToo set to true, so they fire even after the GridView has handled the
        /// pointer event for its item click. Phase 0 requests a second callback; in phase 1 the
        /// video source and loading spinner are set up.
        /// </summary>
        static void GridView_ContainerContentChanging(ListViewBase sender, ContainerContentChangingEventArgs args)
        {
            try
            {

                if (args.ItemContainer == null) return;
                var tmp = args.ItemContainer as GridViewItem;
                if (tmp != null)
                {
                    tmp.RemoveHandler(UIElement.PointerReleasedEvent, new PointerEventHandler(HistList_ItemContainer_PointerReleased));
                    tmp.AddHandler(UIElement.PointerReleasedEvent, new PointerEventHandler(HistList_ItemContainer_PointerReleased), true);
                    tmp.RemoveHandler(UIElement.PointerPressedEvent, new PointerEventHandler(HistList_ItemContainer_PointerPressed));
                    tmp.AddHandler(UIElement.PointerPressedEvent, new PointerEventHandler(HistList_ItemContainer_PointerPressed), true);
                    // Rebuilt on every call because the retry and error entries depend on the item
                    // the container now holds. A null return leaves the container without a menu.
                    tmp.ContextFlyout = CreateContextMenu(tmp);

                    if (args.Phase == 0)
                    {
                        args.RegisterUpdateCallback(GridView_ContainerContentChanging);
                    }
                    else if (args.Phase == 1)
                    {
                        SetVideoSource(tmp, args.ItemIndex);
                        SetLoading(tmp);
                    }
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// Only for items whose ErrorType is non-zero: gives the error badge a tooltip and a press
        /// handler that shows the error message, falling back to a fixed text when ErrorMsg is
        /// empty. The handler is added with handledEventsToo, so it sees presses already handled
        /// elsewhere.
        /// </summary>
        static void SetErrorTip(GridViewItem itemContainer)
        {
            try
            {
                var listTemplate_Error = GetTemplateChildByName<Windows.UI.Xaml.Controls.Viewbox>("ErrorViewBox", itemContainer);
                if (listTemplate_Error != null)
                {
                    var hst = listTemplate_Error.DataContext as HstInfo;
                    // The item comes from the template's DataContext; without an HstInfo nothing
                    // is set.
                    if (hst == null) return;
                    if (listTemplate_Error != null)
                    {
                        if (hst.ErrorType.ValInt() == 0)
                        {

                            //仅限出错的合成时进行显示，其余情况不进行显示
                            return;
                        }
                        string errmsg = "未查询到错误信息";
                        if (!string.IsNullOrEmpty(hst.ErrorMsg))
                            errmsg = hst.ErrorMsg;
                        ToolTipService.SetToolTip(listTemplate_Error, errmsg);
                        listTemplate_Error.AddHandler(UIElement.PointerPressedEvent, new PointerEventHandler((object a, PointerRoutedEventArgs b) =>
                        {
                            MessageBoxExt.Show(errmsg);
                            b.Handled = true;
                        }), true);

                    }
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// Keeps the spinner in LoadingGrid in step with the processing state. An empty grid gets a
        /// started 300 by 300 spinner while the state is below LayoutMergeDone, and a grid that
        /// holds one is cleared once the state reaches it. The state is compared through its hash
        /// code against the integer value of LayoutMergeDone. Recycled containers can arrive with a
        /// spinner already present, so both directions are handled.
        /// </summary>
        static void SetLoading(GridViewItem itemContainer)
        {
            try
            {
                var listTemplate_LoadingGrid = GetTemplateChildByName<Windows.UI.Xaml.Controls.Grid>("LoadingGrid", itemContainer);
                if (listTemplate_LoadingGrid != null)
                {
                    var hst = listTemplate_LoadingGrid.DataContext as HstInfo;
                    if (hst == null) return;

                    if (listTemplate_LoadingGrid != null)
                    {
                        if (listTemplate_LoadingGrid.Children.Count == 0)
                        {
                            // Example: an item already at or past LayoutMergeDone arriving in an
                            // empty grid gets no spinner at all.
                            if (hst.ProcessState.GetHashCode() >= (int)Enums.ContextProcessState.LayoutMergeDone
                                )
                            {
                                return;
                            }
                            var loading = new UC.UC_Loading6_Uwp(
                                new uiitem_base() { width = 300, height = 300 });
                            ;
                            loading.HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Center;
                            loading.VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Center;
                            var loadingCtrl = loading;
                            loadingCtrl.StartAni();
                            listTemplate_LoadingGrid.Children.Add(loadingCtrl);
                        }
                        else if (listTemplate_LoadingGrid.Children.Count > 0)
                        {
                            if (hst.ProcessState.GetHashCode() >= (int)Enums.ContextProcessState.LayoutMergeDone)
                            {
                                listTemplate_LoadingGrid.Children.Clear();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// Looks up a MediaPlayerElement named videoplayer in the item template and treats its Tag
        /// as a file path. When that file exists and the element has a MediaPlayer, it turns on
        /// looping and autoplay and sets a source built from the path.
        /// </summary>
        static void SetVideoSource(GridViewItem itemContainer, int itemIdx = -1)
        {
            try
            {
                var listTemplate_VideoPlayer = GetTemplateChildByName<Windows.UI.Xaml.Controls.MediaPlayerElement>("videoplayer", itemContainer);
                if (listTemplate_VideoPlayer != null)
                {
                    string groupno = listTemplate_VideoPlayer.Tag.ValStr();
                    if (!string.IsNullOrWhiteSpace(groupno) && File.Exists(groupno))
                    {
                        if (listTemplate_VideoPlayer.MediaPlayer != null)
                        {
                            listTemplate_VideoPlayer.MediaPlayer.IsLoopingEnabled = true;
                            listTemplate_VideoPlayer.MediaPlayer.AutoPlay = true;
                            listTemplate_VideoPlayer.Source = MediaSource.CreateFromUri(new Uri(groupno));
                        }
                    }


                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// Walks up the visual tree from child and returns the first GridView ancestor, or null
        /// when there is none.
        /// </summary>
        private static GridView FindParentGridView(DependencyObject child)
        {
            var parent = Windows.UI.Xaml.Media.VisualTreeHelper.GetParent(child);
            while (parent != null && !(parent is GridView))
            {
                parent = Windows.UI.Xaml.Media.VisualTreeHelper.GetParent(parent);
            }
            return parent as Windows.UI.Xaml.Controls.GridView;
        }
        /// <summary>
        /// Selection animation: fades OpacityOverlay in over 0.5 s and springs the root
        /// ScaleTransform from its current value to 0.90 with an elastic ease of two oscillations.
        /// FillBehavior.HoldEnd keeps the card enlarged until ani_griditem_sltnot runs. Nothing
        /// happens if either named element cannot be found.
        /// </summary>
        private static void ani_griditem_slt(GridViewItem gridViewItem)
        {
            try
            {
                var visual = Windows.UI.Xaml.Hosting.ElementCompositionPreview.GetElementVisual(gridViewItem);
                var compositor = visual.Compositor;
                var grid = GetTemplateChildByName<Windows.UI.Xaml.Controls.Grid>("RootGrid", gridViewItem);
                var overlay = GetTemplateChildByName<Windows.UI.Xaml.Controls.Image>("OpacityOverlay", gridViewItem);
                var scaleTransform = GetTemplateChildByName<Windows.UI.Xaml.Media.ScaleTransform>("ScaleTransform", gridViewItem);
                if (overlay != null && scaleTransform != null)
                {
                    var globalAni = new Storyboard();
                    globalAni.FillBehavior = FillBehavior.HoldEnd;

                    // 动画 1: 渐显效果
                    var opacityAnimation = new DoubleAnimation
                    {
                        To = 1,
                        Duration = TimeSpan.FromSeconds(0.5),
                        EnableDependentAnimation = true
                    };
                    Storyboard.SetTarget(opacityAnimation, overlay);
                    Storyboard.SetTargetProperty(opacityAnimation, "Opacity");

                    // Scale 动画：制作伸展和回弹效果

                    DoubleAnimation scaleXAnimation1 = new DoubleAnimation
                    {
                        To = 0.90,
                        Duration = TimeSpan.FromSeconds(0.5),
                        EasingFunction = new ElasticEase
                        {
                            EasingMode = EasingMode.EaseOut,
                            Oscillations = 2,
                            Springiness = 3
                        },
                        EnableDependentAnimation = true
                    };
                    Storyboard.SetTarget(scaleXAnimation1, scaleTransform);
                    Storyboard.SetTargetProperty(scaleXAnimation1, "ScaleX");

                    // 调整 Y 方向的动画
                    DoubleAnimation scaleYAnimation1 = new DoubleAnimation
                    {
                        To = 0.90,
                        Duration = TimeSpan.FromSeconds(0.5),
                        EasingFunction = new ElasticEase
                        {
                            EasingMode = EasingMode.EaseOut,
                            Oscillations = 2,
                            Springiness = 3
                        },
                        EnableDependentAnimation = true
                    };
                    Storyboard.SetTarget(scaleYAnimation1, scaleTransform);
                    Storyboard.SetTargetProperty(scaleYAnimation1, "ScaleY");

                    // 将动画加入 StoryboardC 
                    globalAni.Children.Add(opacityAnimation);   // 渐显动画
                    globalAni.Children.Add(scaleXAnimation1);   // 缩放动画（X方向）
                    globalAni.Children.Add(scaleYAnimation1);   // 缩放动画（Y方向）

                    // 启动动画
                    globalAni.Begin();
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// Deselection animation: over 0.2 s and without easing, returns the overlay's opacity to 0
        /// and the scale to 0.84, the template's resting values. Unlike the select animation, it
        /// also requires RootGrid to be found.
        /// </summary>
        internal static void ani_griditem_sltnot(GridViewItem gridViewItem)
        {
            try
            {
                var visual = Windows.UI.Xaml.Hosting.ElementCompositionPreview.GetElementVisual(gridViewItem);
                var compositor = visual.Compositor;
                var grid = GetTemplateChildByName<Windows.UI.Xaml.Controls.Grid>("RootGrid", gridViewItem);
                var overlay = GetTemplateChildByName<Windows.UI.Xaml.Controls.Image>("OpacityOverlay", gridViewItem);
                var scaleTransform = GetTemplateChildByName<Windows.UI.Xaml.Media.ScaleTransform>("ScaleTransform", gridViewItem);
                if (grid != null && overlay != null && scaleTransform != null)
                {
                    var globalAni = new Storyboard();
                    globalAni.FillBehavior = FillBehavior.HoldEnd;

                    // 动画 1: 渐隐效果

                    var opacityAnimation0 = new DoubleAnimation
                    {
                        To = 0,
                        Duration = TimeSpan.FromSeconds(0.2),
                        EnableDependentAnimation = true
                    };
                    Storyboard.SetTarget(opacityAnimation0, overlay);
                    Storyboard.SetTargetProperty(opacityAnimation0, "Opacity");

                    DoubleAnimation scaleXAnimation1 = new DoubleAnimation
                    {
                        To = 0.84,
                        Duration = TimeSpan.FromSeconds(0.2),
                        EnableDependentAnimation = true
                    };
                    Storyboard.SetTarget(scaleXAnimation1, scaleTransform);
                    Storyboard.SetTargetProperty(scaleXAnimation1, "ScaleX");

                    // 调整 Y 方向的动画
                    DoubleAnimation scaleYAnimation1 = new DoubleAnimation
                    {
                        To = 0.84,
                        Duration = TimeSpan.FromSeconds(0.2),
                        EnableDependentAnimation = true
                    };
                    Storyboard.SetTarget(scaleYAnimation1, scaleTransform);
                    Storyboard.SetTargetProperty(scaleYAnimation1, "ScaleY");

                    // 将动画加入 StoryboardC 
                    globalAni.Children.Add(opacityAnimation0);   // 渐隐动画
                    globalAni.Children.Add(scaleXAnimation1);   // 缩放动画（X方向）
                    globalAni.Children.Add(scaleYAnimation1);   // 缩放动画（Y方向）

                    // 启动动画
                    globalAni.Begin();
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Finds a named element in parent's item-template instance by calling FindName on
        /// ContentTemplateRoot. Returns null when parent is null, the template is not applied yet,
        /// the name is absent or the element is not a T.
        /// </summary>
        public static T GetTemplateChildByName<T>(string name, Windows.UI.Xaml.Controls.ContentControl parent) where T : Windows.UI.Xaml.DependencyObject
        {
            if (parent != null)
            {
                var root = parent.ContentTemplateRoot as Windows.UI.Xaml.FrameworkElement;
                if (root != null)
                {
                    return root.FindName(name) as T;
                }
            }
            return default(T);
        }

        /// <summary>
        /// A press on a card clears menu_opened, so the following release is handled normally.
        /// </summary>
        internal static void HistList_ItemContainer_PointerPressed(object sender, PointerRoutedEventArgs e)
        {
            menu_opened = false;
        }
        /// <summary>
        /// Handle of the history window, read again on each accepted selection and passed to the
        /// delayed blur capture.
        /// </summary>
        private static System.IntPtr windowHandle_Hist = IntPtr.Zero;
        /// <summary>
        /// Time of the last release that passed the 200 ms throttle.
        /// </summary>
        private static DateTime time_last_pointer = DateTime.MinValue;

        /// <summary>
        /// Set when a card's context menu opens. While it is true, releases are ignored, so a
        /// release arriving after the menu has opened does not select the card.
        /// </summary>
        private static bool menu_opened = false;
        /// <summary>
        /// Selection handler. Right-button mouse releases are ignored so that they only open the
        /// menu. The visual selection moves first. Then come a 200 ms throttle and a check for
        /// unfinished items; a finished item gets the detail setup: global path keys, print-panel
        /// offsets, the detail video and two delayed background steps.
        /// </summary>
        internal static void HistList_ItemContainer_PointerReleased(object sender, PointerRoutedEventArgs e)
        {
            try
            {
                if (menu_opened) return;

                if (e.Pointer.PointerDeviceType == Windows.Devices.Input.PointerDeviceType.Mouse)
                {
                    var p = e.GetCurrentPoint(sender as UIElement);
                    if (p.Properties.IsRightButtonPressed ||
                        p.Properties.PointerUpdateKind == Windows.UI.Input.PointerUpdateKind.RightButtonPressed
                        || p.Properties.PointerUpdateKind == Windows.UI.Input.PointerUpdateKind.RightButtonReleased)
                    {
                        return;
                    }

                }


                // The previous card is deselected before the new one is selected; releasing the
                // same card twice shrinks it and then enlarges it again.
                if (HstView_GridViewItemLast != null)
                    ani_griditem_sltnot(HstView_GridViewItemLast);
                var item = sender as GridViewItem;
                ani_griditem_slt(item);
                HstView_GridViewItemLast = item;

                // The owning GridView's Tag is the uiitem_base given to add_img_lst; its
                // events_after_sltone run after the blur step.
                var gv = FindParentGridView(HstView_GridViewItemLast);
                var gv_itm = gv.Tag as uiitem_base;
                // Throttle example: with an accepted release at 0 ms, a release at 150 ms still
                // animates but stops here, and one at 250 ms is accepted. The stamp moves only on
                // accepted releases.
                var diff_time = (DateTime.Now - time_last_pointer).TotalMilliseconds;
                if (diff_time < 200) return;//强制性的响应时间
                time_last_pointer = DateTime.Now;
                var hst_info = curr_grid_view.ItemFromContainer(HstView_GridViewItemLast) as HstInfo;
                // Items below LayoutMergeDone cannot be opened. Through begin_do_ui, the user sees
                // the error message when ErrorType is positive and a please-wait message
                // otherwise.
                if (hst_info.ProcessState.GetHashCode() < (int)Enums.ContextProcessState.LayoutMergeDone)
                {
                    var setlock = System.GlobalInfo.Instance.pho_group_set_lock;
                    item.begin_do_ui(() =>
                    {
                        if (hst_info.ErrorType.ValInt() > 0)
                        {
                            string msg = hst_info.ErrorMsg;
                            if (string.IsNullOrWhiteSpace(msg)) msg = "未知错误";
                            MessageBoxExt.Show(PepeLang.trans("本组合成发生了错误：") + msg, "", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, false, null, showInHistScreen: setlock.HistPageShowInSinglePage);
                        }
                        else
                        {
                            MessageBoxExt.Show(PepeLang.trans("正在合成中，请耐心等待！"), "", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.None, false, null, showInHistScreen: setlock.HistPageShowInSinglePage);
                        }

                    }, 20);
                    return;
                }

                // The selected item's group number and file paths are published under fixed keys
                // of GlobalInfo.key_val_dict for other screens; the border key is reset to empty
                // on each selection.
                System.GlobalInfo.key_val_dict["slt-hist-code"] = hst_info.GroupNo;
                System.GlobalInfo.key_val_dict["slt-hst-item-path-qr"] = hst_info.ImgPathQr;
                System.GlobalInfo.key_val_dict["slt-hst-item-path-merge"] = hst_info.ImgPathMerge;
                System.GlobalInfo.key_val_dict["slt-hst-item-path-merge-video"] = hst_info.VideoPathMerge;
                System.GlobalInfo.key_val_dict["slt-hst-item-path-print"] = hst_info.ImgPathPrint;
                System.GlobalInfo.key_val_dict["slt-hst-item-path-init"] = hst_info.ImgPathInit;
                System.GlobalInfo.key_val_dict["slt-hst-item-path-border"] = "";
                // ImgPathInitAi2 replaces the init path only when it is set and its file exists.
                if (!string.IsNullOrWhiteSpace(hst_info.ImgPathInitAi2) && File.Exists(hst_info.ImgPathInitAi2.ValStr()))
                {
                    System.GlobalInfo.key_val_dict["slt-hst-item-path-init"] = hst_info.ImgPathInitAi2;
                }
                // Pixel size of the merged image, or of the init image when the merged file is
                // missing; both stay 0 when neither file exists. System.Drawing opens the file
                // only to read its dimensions, and the using block releases the file afterwards.
                int imgw_pre = 0, imgh_pre = 0;
                if (System.IO.File.Exists(hst_info.ImgPathMerge))
                {
                    using (System.Drawing.Image img = System.Drawing.Image.FromFile(hst_info.ImgPathMerge))
                    {
                        imgw_pre = img.Width;
                        imgh_pre = img.Height;
                    }
                }
                else if (System.IO.File.Exists(hst_info.ImgPathInit))
                {
                    using (System.Drawing.Image img = System.Drawing.Image.FromFile(hst_info.ImgPathInit))
                    {
                        imgw_pre = img.Width;
                        imgh_pre = img.Height;
                    }
                }
                ServerVersionHelper.set_size_to_scale_baseon_sizeinit("curr_merge_hst", imgw_pre, imgh_pre);
                UpdateDetailVideoPreview(hst_info.VideoPathMerge);
                // A border is available when HistSltBorder holds a non-empty list for the item's
                // pho_type.
                bool has_border = System.GlobalInfo.HistSltBorder != null && System.GlobalInfo.HistSltBorder.ContainsKey(hst_info.pho_type) &&
                 (uint)System.GlobalInfo.HistSltBorder[hst_info.pho_type].Count() > 0;
                // p_item_top is filled the first time it is needed.
                if (ServerVersionHelper.p_item_top == null) ServerVersionHelper.init_properties();
                // Each named panel stores two top values in ext_3 as 'a,b': a is used when a
                // border exists and b otherwise. Example: '120,80' puts the panel at 120 with a
                // border and at 80 without one. A missing panel, or a value that does not split
                // into exactly two parts, is skipped.
                string[] fillpanelname = new string[] { "curr_qr_printtmplt_bg-copy-copy", "container-print-all-hist" };
                foreach (var item2 in fillpanelname)
                {
                    if (!UI_INST_Uwp.uielement_uiitem_uicode_item.ContainsKey(item2))
                    {
                        continue;
                    }
                    var bgpanel = UI_INST_Uwp.uielement_uiitem_uicode_item[item2].FirstOrDefault();
                    if (bgpanel == null)
                    {
                        continue;
                    }
                    var sizex = bgpanel.ext_3.ValStr().Split(',').Select(a => a.ValInt()).ToArray();
                    if (sizex.Length != 2)
                    {
                        continue;
                    }
                    int curr = sizex[0];
                    if (!has_border)
                        curr = sizex[1];

                    UI_INST_Uwp.SetPropertyValue_With_Top(bgpanel, ServerVersionHelper.p_item_top, curr);
                }
                // The blur target image is looked up here on the UI thread, before the background
                // task uses it.
                Image imgbgblur = null;
                if (UI_INST_Uwp.uielement_uiitem_uicode_fe.ContainsKey("img-hist-item-bg-blur"))
                    imgbgblur = UI_INST_Uwp.uielement_uiitem_uicode_fe["img-hist-item-bg-blur"].FirstOrDefault() as Windows.UI.Xaml.Controls.Image;
                // The handle comes from the WPF history window through WindowInteropHelper.
                // Without a handle the method stops before the border and blur steps start,
                // although the keys, panel sizes and detail video have already been set.
                windowHandle_Hist = new System.Windows.Interop.WindowInteropHelper(System.UI_INST.curr_win_uwp_hist).Handle;
                if (windowHandle_Hist == IntPtr.Zero) return;
                Task.Run(new Action(delegate
                {
                    // These delayed steps run on pool threads through Task.Run. UI work inside
                    // them is sent back through begin_do_ui.
                    Thread.Sleep(200);
                    //因滑动引起的重绘导致的边框被覆盖显示的问题以下函数解决
                    if (UI_INST_Uwp.uielement_uiitem_uicode_fe.ContainsKey("hist-item-slt-border"))
                    {
                        // The border control is taken from the first registered element, and
                        // begin_do_ui runs the list update on that control's thread. Without an
                        // entry for pho_type, an empty list clears the choices.
                        var uchist = UI_INST_Uwp.uielement_uiitem_uicode_fe["hist-item-slt-border"].FirstOrDefault() as UC.UC_HistSltBorder;
                        uchist.begin_do_ui(() =>
                        {
                            if (System.GlobalInfo.HistSltBorder != null && System.GlobalInfo.HistSltBorder.ContainsKey(hst_info.pho_type))
                            {
                                //指定风格后所必然带出的可选边框
                                var itmlst2 = System.GlobalInfo.HistSltBorder[hst_info.pho_type].ToList();
                                uchist.SetImageList(itmlst2);
                            }
                            else
                            {
                                uchist.SetImageList(new List<string>());
                            }
                        });
                    }
                }));
                // After 100 ms, passes imgbgblur and the window handle to CaptureScreenAndBlur2,
                // skipping that step when no blur image was found, and then fires the list's
                // after-selection events.
                Task.Run(new Action(delegate
                {
                    Thread.Sleep(100);
                    //模糊化
                    if (imgbgblur != null) System.ImgHelper.CaptureScreenAndBlur2(imgbgblur, windowHandle_Hist, 10.RoundInt(), 270.RoundInt());
                    System.UI_INST.do_events(gv_itm.events_after_sltone);
                }));
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Shows videoPath in the UC_PrintAni_Uwp mapped to the curr_merge_hst element, returning
        /// quietly if that element or its mapping is missing. The first time a given
        /// container-pho-done-all-outter instance is seen, it registers a Visibility callback.
        /// Whenever the container becomes anything other than Visible, the callback clears the
        /// detail video with an empty path. The callback keeps the preview found when it was
        /// registered.
        /// </summary>
        static void UpdateDetailVideoPreview(string videoPath)
        {
            try
            {
                if (!UI_INST_Uwp.uielement_uiitem_uicode_fe.ContainsKey("curr_merge_hst")) return;
                Windows.UI.Xaml.FrameworkElement hoster = UI_INST_Uwp.uielement_uiitem_uicode_fe["curr_merge_hst"].FirstOrDefault();
                if (hoster == null || !UI_INST_Uwp.container_ele_dict.ContainsKey(hoster)) return;
                var preview = UI_INST_Uwp.container_ele_dict[hoster] as PhotoApp.UC.UC_PrintAni_Uwp;
                if (preview == null) return;
                preview.SetDetailVideo(videoPath);
                if (UI_INST_Uwp.uielement_uiitem_uicode_fe.ContainsKey("container-pho-done-all-outter"))
                {
                    var lifecycleContainer = UI_INST_Uwp.uielement_uiitem_uicode_fe["container-pho-done-all-outter"].FirstOrDefault();
                    if (lifecycleContainer != null && !object.ReferenceEquals(detailVideoLifecycleContainer, lifecycleContainer))
                    {
                        detailVideoLifecycleContainer = lifecycleContainer;
                        lifecycleContainer.RegisterPropertyChangedCallback(Windows.UI.Xaml.UIElement.VisibilityProperty, (sender, property) =>
                        {
                            var frameworkElement = sender as Windows.UI.Xaml.FrameworkElement;
                            if (frameworkElement == null || frameworkElement.Visibility == Windows.UI.Xaml.Visibility.Visible) return;
                            preview.SetDetailVideo("");
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                Loger.error("历史相册详情视频切换异常：" + ex);
            }
        }

        /// <summary>
        /// Builds the card's menu from the item the container currently holds: pin, unpin, unpin
        /// all, retry and progress, plus a view-error entry only when ErrorType is positive. Retry
        /// is disabled when IsPaidStyleTaskBlockedRetry returns true for the group. Handlers
        /// capture the container, not the item, so each click resolves the item held at click time.
        /// Returns null when the container has no HstInfo or building fails.
        /// </summary>
        private static Windows.UI.Xaml.Controls.MenuFlyout CreateContextMenu(Windows.UI.Xaml.Controls.GridViewItem item)
        {

            try
            {
                var hst = curr_grid_view.ItemFromContainer(item) as HstInfo;
                if (hst == null) return null;
                // 创建菜单
                var menuFlyout = new MenuFlyout();

                // 创建菜单项
                var menuItem1 = new MenuFlyoutItem { Text = "置顶" };
                menuItem1.Click += (sender, e) => HandleMenuItem1Click(item);

                var menuItem2 = new MenuFlyoutItem { Text = "取消置顶" };
                menuItem2.Click += (sender, e) => HandleMenuItem2Click(item);

                var menuItem3 = new MenuFlyoutItem
                {
                    Text = "取消全部置顶"
                };
                menuItem3.Click += (sender, e) => HandleMenuItem3Click(item);

                var menuItem6 = new MenuFlyoutItem
                {
                    Text = "重新尝试(创建新任务)",
                    IsEnabled = !ModelsServer.Step_Watch.IsPaidStyleTaskBlockedRetry(hst.GroupNo)
                };
                menuItem6.Click += (sender, e) => HandleMenuItem6Click(item);

                menuFlyout.Items.Add(menuItem1);
                menuFlyout.Items.Add(menuItem2);
                menuFlyout.Items.Add(menuItem3);
                menuFlyout.Items.Add(menuItem6);

                var menuItem5 = new MenuFlyoutItem
                {
                    Text = "查看进度"
                };
                menuItem5.Click += (sender, e) => HandleMenuItem5Click(item);

                menuFlyout.Items.Add(menuItem5);
                if (hst.ErrorType.ValInt() > 0)
                {
                    var menuItem4 = new MenuFlyoutItem
                    {
                        Text = "查看错误"
                    };
                    menuItem4.Click += (sender, e) => HandleMenuItem4Click(item);

                    menuFlyout.Items.Add(menuItem4);

                }
                menuFlyout.Opening += MenuFlyout_Opening;

                return menuFlyout;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
            return null;
        }
        /// <summary>
        /// Marks the menu as open, so HistList_ItemContainer_PointerReleased ignores releases until
        /// the next press.
        /// </summary>
        private static void MenuFlyout_Opening(object sender, object e)
        {
            // 菜单将要显示时执行的代码
            menu_opened = true;
        }
        /// <summary>
        /// Asks the history server to pin the group of the item the container holds at click time.
        /// </summary>
        private static void HandleMenuItem1Click(Windows.UI.Xaml.Controls.GridViewItem item)
        {
            try
            {
                var hst = curr_grid_view.ItemFromContainer(item) as HstInfo;
                if (hst != null)
                {
                    PhoHistClient.Hist_Msg_Client.TellServer_TopMost(hst.GroupNo);
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// Asks the history server to unpin this group.
        /// </summary>
        private static void HandleMenuItem2Click(Windows.UI.Xaml.Controls.GridViewItem item)
        {
            try
            {
                var hst = curr_grid_view.ItemFromContainer(item) as HstInfo;
                if (hst != null)
                {
                    PhoHistClient.Hist_Msg_Client.TellServer_TopMostCancel(hst.GroupNo);
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// Shows the item's error message, with a fixed fallback text when it is blank.
        /// </summary>
        private static void HandleMenuItem4Click(Windows.UI.Xaml.Controls.GridViewItem item)
        {
            try
            {
                var hst = curr_grid_view.ItemFromContainer(item) as HstInfo;
                if (hst != null)
                {
                    string err = hst.ErrorMsg;
                    if (string.IsNullOrWhiteSpace(err)) err = "未查询到相关错误！";
                    // The message box is shown from a pool thread through Task.Run rather than
                    // from the menu click handler itself.
                    Task.Run(new Action(delegate
                    {
                        MessageBoxExt.Show(err);
                    }));
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// Builds a progress report from the task loaded by group number. The task counts as failed
        /// when any enabled, non-hidden step with TaskType below 15 has Result false; the list of
        /// failed steps takes every step whose Result is false. Each listed step is marked not
        /// executed when StepDonePct is 0 and executed otherwise. Example: steps at 100 and 0
        /// percent give one executed line and one not-executed line. With no task or no steps, a
        /// not-found message is shown.
        /// </summary>
        private static void HandleMenuItem5Click(Windows.UI.Xaml.Controls.GridViewItem item)
        {
            try
            {
                var hst = curr_grid_view.ItemFromContainer(item) as HstInfo;
                if (hst != null)
                {
                    string msg = "";
                    string groupno = hst.GroupNo;
                    bool failed = false;
                    string fl;
                    ModelsServer.TaskInfo task = ModelsServer.Step_Watch_DataHelper.LoadTaskByMergeName(groupno, out fl);
                    if (task != null && task.Steps != null && task.Steps.Any())
                    {
                        failed = task.Steps.Any(a => a.TaskType < 15 && a.Enable && a.TaskHide == false && a.Result == false);
                        if (failed)
                        {
                            string failedstp = string.Join(",", task.Steps.Where(a => a.Result == false).Select(a => a.StepRemark + a.StepMsg));
                            msg = "注意：该任务已失败（" + failedstp + "）！";
                        }
                        msg += "\r\n详细执行进度如下：\r\n";
                        msg += string.Join("\r\n", task.Steps.Where(a => a.TaskType < 15 && a.Enable && a.TaskHide == false).Select(a => (a.StepDonePct == 0 ? "【未执行】" : "【已执行】") + a.StepRemark));
                    }
                    else
                    {
                        msg = "未查询到相关进度";
                    }
                    // Shown from a pool thread like the error view; failed selects the error icon
                    // instead of the information icon.
                    Task.Run(new Action(delegate
                    {
                        MessageBoxExt.Show(msg, "", System.Windows.MessageBoxButton.OK, failed ? System.Windows.MessageBoxImage.Error : System.Windows.MessageBoxImage.Information, false, null, false);
                    }));
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// Asks the history server to unpin every group, whichever card opened the menu.
        /// </summary>
        private static void HandleMenuItem3Click(Windows.UI.Xaml.Controls.GridViewItem item)
        {
            try
            {
                PhoHistClient.Hist_Msg_Client.TellServer_TopMostCancelAll();
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Retry request. The paid-style check is repeated at click time, so a task that became
        /// blocked after the menu was built is still refused. When a shared-memory history client
        /// exists, confirmation is requested from the server. Otherwise a local confirmation dialog
        /// publishes try-task-again with the group number once the user confirms.
        /// </summary>
        private static void HandleMenuItem6Click(Windows.UI.Xaml.Controls.GridViewItem item)
        {
            try
            {
                var hst = curr_grid_view.ItemFromContainer(item) as HstInfo;
                if (hst != null)
                {
                    //风格收费类不允许再次重试：尤其是正在生成的（避免漏接 base 或产生新任务）
                    if (ModelsServer.Step_Watch.IsPaidStyleTaskBlockedRetry(hst.GroupNo))
                    {
                        MessageBoxExt.Show(PepeLang.trans("该风格为收费项目，不允许重新尝试。"));
                        return;
                    }
                    //重新跑完
                    string groupno = hst.GroupNo;
                    if (System.GlobalInfo.ShareMemHelperPhoHist_Client != null)
                    {
                        PhoHistClient.Hist_Msg_Client.TellServer_RequestRetryConfirm(groupno);
                    }
                    else
                    {
                        Pages.Win_RetryConfirmAlert.ShowForRetryConfirm(groupno, () =>
                        {
                            MsgManager.PublishMsgToSubscriber_NoWait("try-task-again", new string[] { groupno });
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// Depth-first search: returns element itself if it is a ScrollViewer, otherwise the first
        /// ScrollViewer among its descendants in child order, or null.
        /// </summary>
        public static ScrollViewer GetScrollViewer(DependencyObject element)
        {
            if (element is ScrollViewer)
                return (ScrollViewer)element;

            for (int i = 0; i < Windows.UI.Xaml.Media.VisualTreeHelper.GetChildrenCount(element); i++)
            {
                var child = Windows.UI.Xaml.Media.VisualTreeHelper.GetChild(element, i);
                var result = GetScrollViewer(child);
                if (result != null)
                    return result;
            }

            return null;
        }
        /// <summary>
        /// Re-entrancy guard for OptimizeVideoPlayback. It is reset in the finally block, so an
        /// exception or early return does not leave it set.
        /// </summary>
        static bool OptimizeVideoPlaybackGoing = false;
        /// <summary>
        /// Two-pass video update for realized cards. The first pass records each realized
        /// container, its host Grid and its visibility, and stops and clears the player of any host
        /// that is off screen. Hosts are then pruned against this realized set and capped at the
        /// limit. The second pass gives each visible card with an existing video file a muted
        /// player started from the beginning, and stops the player of a visible card without one.
        /// Indexes without a realized container are skipped, so virtualized items never get
        /// players.
        /// </summary>
        private static void OptimizeVideoPlayback(Windows.UI.Xaml.Controls.GridView gridView)
        {
            try
            {
                if (!enable_show_video) return;
                if (gridView == null || gridView != curr_grid_view) return;
                if (OptimizeVideoPlaybackGoing) return;
                OptimizeVideoPlaybackGoing = true;
                var scrollViewer = GetScrollViewer(gridView);
                if (scrollViewer == null) return;

                var viewport = new Rect(0, 0, scrollViewer.ViewportWidth, scrollViewer.ViewportHeight);
                var idx_griditem = new Dictionary<int, GridViewItem>();
                var idx_gridhost = new Dictionary<int, Windows.UI.Xaml.Controls.Grid>();
                var idx_visibleitem = new Dictionary<int, bool>();
                for (int i = 0; i < gridView.Items.Count; i++)
                {
                    var container = gridView.ContainerFromIndex(i) as GridViewItem;
                    if (container == null) continue;
                    idx_griditem[i] = container;
                    var hst = gridView.Items[i] as PhotoApp.Models.HstInfo;
                    var hosts = GetTemplateChildByName<Windows.UI.Xaml.Controls.Grid>("videoplayer_container", container);
                    idx_gridhost[i] = hosts;
                    bool vsble = IsElementVisible(hst, container, scrollViewer);
                    idx_visibleitem[i] = vsble;
                    if (hosts == null) continue;
                    if (!vsble)
                    {
                        var media = TryGetHostMedia(hosts);
                        if (media != null)
                        {
                            media.Pause();
                            media.Source = null;
                        }
                    }
                }
                CleanupInvalidHosts(idx_gridhost);
                TrimVideoHosts(idx_gridhost, idx_visibleitem);

                for (int i = 0; i < gridView.Items.Count; i++)
                {
                    if (!idx_griditem.ContainsKey(i)) continue;
                    var container = idx_griditem[i];
                    if (container == null) continue;
                    var hst = gridView.Items[i] as PhotoApp.Models.HstInfo;
                    var hosts = idx_gridhost[i];
                    if (hosts == null) continue;
                    var isVisible = idx_visibleitem[i];

                    if (isVisible)
                    {
                        if (!string.IsNullOrWhiteSpace(hst.VideoPathMerge) && File.Exists(hst.VideoPathMerge))
                        {
                            var media = GetOrCreateHostMedia(hosts);
                            if (media != null)
                            {
                                var uri = new Uri(hst.VideoPathMerge);
                                // The source is replaced only when the local path differs,
                                // compared without case, so a playing video is not reloaded on
                                // every pass.
                                if (media.Source == null || !string.Equals(media.Source.LocalPath, uri.LocalPath, StringComparison.OrdinalIgnoreCase))
                                {
                                    media.Source = uri;
                                }
                                // A player that is not already Playing is rewound and started
                                // muted; Md_MediaEnded then keeps it looping.
                                if (media.CurrentState != Windows.UI.Xaml.Media.MediaElementState.Playing)
                                {
                                    media.Position = TimeSpan.Zero;
                                    media.Volume = 0;
                                    media.Play();
                                }
                            }
                        }
                        else
                        {
                            // A visible card without an existing video file: any player left over
                            // from an earlier item in this recycled container is stopped and
                            // cleared.
                            var media = TryGetHostMedia(hosts);
                            if (media != null)
                            {
                                media.Pause();
                                media.Source = null;
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                Loger.error($"OptimizeVideoPlayback error: {ex}");
            }
            finally
            {
                OptimizeVideoPlaybackGoing = false;

            }
        }
        /// <summary>
        /// True when the item is flagged Visible and the element's bounds, mapped into the
        /// ScrollViewer, touch or overlap the viewport. Edges count as visible: in a viewport 800
        /// high, an element whose top is exactly 800 is visible and one whose top is at 801 is not.
        /// Any exception, such as a null hst or an element that cannot be transformed to the
        /// scroller, yields false.
        /// </summary>
        public static bool IsElementVisible(HstInfo hst, Windows.UI.Xaml.FrameworkElement element, Windows.UI.Xaml.Controls.ScrollViewer scrollViewer)
        {
            try
            {
                //判断item自有的“是否可视”属性
                if (hst.ItemVisible != Enums.ContextItemVisible.Visible) return false;
                //判断控件的可视区域
                var transform = element.TransformToVisual(scrollViewer);
                var elementBounds = transform.TransformBounds(new Rect(0, 0, element.ActualWidth, element.ActualHeight));
                var viewport = new Rect(0, 0, scrollViewer.ViewportWidth, scrollViewer.ViewportHeight);
                return !(elementBounds.Bottom < viewport.Top || elementBounds.Top > viewport.Bottom ||
                         elementBounds.Right < viewport.Left || elementBounds.Left > viewport.Right);
            }
            catch
            {
                return false;
            }
        }
    }

}
