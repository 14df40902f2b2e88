/*
 * Builds a two-column selection page: a scrollable rail of Cat1 icon buttons on the left and, on
 * the right, one stacked panel per Cat1 of which only the selected one is visible, with a
 * completion overlay spanning both columns. LoadContent tears all of this down and rebuilds it
 * from a Cat1Info list, then subscribes to each Cat2 panel's selection or input events, creates a
 * fresh guide controller and selects the first Cat1. Selection lives in _selectedCat1Index and
 * _selectedCat2Index, and the Cat2 index is repeatedly re-read from the visible panel's slide host
 * or tab opacities. User taps, tab switches and input changes all run through
 * RefreshRequiredBadges, which recolours the required badges and dims unselected icons, before the
 * guide controller is notified. The host drives the page through public methods for validation,
 * reset, media start/stop and the next step, and reads results back from the built panels.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Shapes;

namespace Lib.MultiInput.ClothChoose
{
    public sealed class UC_ClothChoose_PageMul : UserControl
    {
        /// <summary>
        /// Static and overwritten by OnPageSizeChanged, so the width is shared by every instance of
        /// this control, and a newly built page starts from whatever width the last resize left.
        /// </summary>
        static double Cat2ItemWidth = 920;
        static double PageVisibleHeight = 1630; //容器高度，不变量
        static double FooterButtonAreaHeight = 290; //占止下面的高度
        static double Cat2TabAreaHeight = 100; //占止上面的高度
        /// <summary>
        /// Computed once when the type initialises: 1630 - 290 - 100 = 1240, the height every Cat2
        /// slide is built and resized with; resizing never changes it.
        /// </summary>
        static double Cat2ItemHeight = PageVisibleHeight - FooterButtonAreaHeight - Cat2TabAreaHeight;
        public static double VideoCornerRadius = 32;

        private readonly Grid gridroot;
        private readonly StackPanel sp_lst_cat1;
        private readonly Grid gridrootcontent;
        private List<Cat1Info> _cat1List;
        private readonly List<Border> _cat1NavBorders;
        private readonly List<Grid> _cat1IconHosts;
        /// <summary>
        /// -1 means nothing is selected yet; SelectCat1 relies on this through its previousCat1
        /// &gt;= 0 check to skip the entrance animation on the first selection after a load.
        /// </summary>
        private int _selectedCat1Index = -1;
        /// <summary>
        /// Cached copy only; most paths re-read it through GetSelectedCat2Index because the slide
        /// host or tabs can change it.
        /// </summary>
        private int _selectedCat2Index;
        private readonly ClothChooseMediaRegistry _mediaRegistry;
        private readonly ClothChooseAllCompleteOverlay _overlay;
        private ClothChooseLiveGuideController _guideController;
        /// <summary>
        /// Bumped by every validation so a delayed notice can tell whether a newer validation has
        /// started while it waited.
        /// </summary>
        private int _validationNoticeGeneration;

        /// <summary>
        /// Left: the Cat1 icon rail; right: one panel per Cat1 (tab strip + Cat2 slides). The
        /// completion overlay covers both. The bottom band is left to the host's footer buttons.
        /// </summary>
        public UC_ClothChoose_PageMul(List<Cat1Info> cat1lst = null)
        {
            _cat1NavBorders = new List<Border>();
            _cat1IconHosts = new List<Grid>();
            _mediaRegistry = new ClothChooseMediaRegistry();
            _overlay = new ClothChooseAllCompleteOverlay();

            gridroot = new Grid();
            // Column 0 sizes to the icon rail; column 1 takes all remaining width for the Cat1
            // panels.
            gridroot.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            gridroot.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            sp_lst_cat1 = new StackPanel
            {
                Orientation = Orientation.Vertical,
                VerticalAlignment = VerticalAlignment.Top,
                Margin = new Thickness(0, 10, 0, 0)
            };
            var railScroll = new ScrollViewer
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Hidden,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
                Content = sp_lst_cat1
            };
            Grid.SetColumn(railScroll, 0);
            gridroot.Children.Add(railScroll);

            // 1630 - 290 = 1340 high and top-aligned, which leaves the bottom band free for the
            // host's footer buttons.
            gridrootcontent = new Grid
            {
                VerticalAlignment = VerticalAlignment.Top,
                Height = PageVisibleHeight - FooterButtonAreaHeight
            };
            Grid.SetColumn(gridrootcontent, 1);
            gridroot.Children.Add(gridrootcontent);

            // Added last and spanning both columns, so it draws above both the rail and the
            // content.
            Grid.SetColumnSpan(_overlay, 2);
            gridroot.Children.Add(_overlay);
            Content = gridroot;
            SizeChanged += OnPageSizeChanged;

            // With no list the page stays empty until ReloadContent is called.
            if (cat1lst != null)
                LoadContent(cat1lst);
        }

        public event RoutedEventHandler NextStepCompleted;
        public event RoutedEventHandler NextStepCancel;

        /// <summary>完成后再次点击 Button_Submit 的坐标锚点，供引导控制器装配。</summary>
        public FrameworkElement SubmitButtonAnchor { get; set; }

        /// <summary>流程是否真正完成（完成态锁定后允许再次 Button_Submit）。</summary>
        public bool CanProceedToNext => _guideController?.IsEntireFlowComplete() ?? true;

        /// <summary>窗口宽度变化时调整 Cat2 内容宽度并重设横滑容器尺寸。</summary>
        void OnPageSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Zero width arrives before the first layout pass; returning here keeps the width from
            // being clamped to 320 for no reason.
            if (e.NewSize.Width <= 0)
            {
                return;
            }
         
            // 160 is removed for margins, with a 320 floor: a width of 1000 gives 840, and a width
            // of 400 gives 240, which is raised to 320.
            double newCat2 = Math.Max(320, e.NewSize.Width - 160);   // side margins
            // Changes under 1 pixel are ignored, so rounding jitter does not resize every slide
            // host.
            if (Math.Abs(newCat2 - Cat2ItemWidth) < 1)
            {
                return;
            }
           
            Cat2ItemWidth = newCat2;
        
            // Panels that LoadContent builds later also pick up the new width, because it reads
            // the same static.
            ReconfigureSlideHosts();
        }
        /// <summary>改变host尺寸</summary>
        void ReconfigureSlideHosts()
        {
            // Only panels whose third part is a ClothChooseCat2SlideHost are resized; any other
            // layout keeps the width it was built with.
            for (int ci = 0; ci < gridrootcontent.Children.Count; ci++)
            {
                if (!ClothChoosePageHelper.TryGetCat1PanelParts(
                        gridrootcontent.Children[ci] as Grid,
                        out var layoutSp,
                        out _,
                        out var layoutGrid))
                {
                    continue;
                }

                if (layoutGrid is ClothChooseCat2SlideHost host)
                {
                    host.ConfigureSize(Cat2ItemWidth, Cat2ItemHeight);
                }
            }
        }

        public void ReloadContent(List<Cat1Info> cat1lst)
        {
            LoadContent(cat1lst);
        }

        void LoadContent(List<Cat1Info> cat1lst)
        {
            // All previous state is cleared before rebuilding: the old guide controller is reset
            // before RebuildGuideController replaces it, and the media registry is emptied so
            // media belonging to discarded panels is no longer started or stopped.
            _cat1List = cat1lst;
            sp_lst_cat1.Children.Clear();
            gridrootcontent.Children.Clear();
            _cat1NavBorders.Clear();
            _cat1IconHosts.Clear();
            _selectedCat1Index = -1;
            _selectedCat2Index = -1;
            _mediaRegistry.Clear();
            _guideController?.Reset();
            _overlay.Reset();

            // On a null list, RefreshRequiredBadges returns at once; on an empty list its loop
            // runs zero times. Either way no guide controller is rebuilt.
            if (cat1lst == null || cat1lst.Count == 0)
            {
                RefreshRequiredBadges();
                return;
            }

            for (int i = 0; i < cat1lst.Count; i++)
            {
                // Copy of the loop variable so each PointerPressed closure captures its own Cat1
                // index instead of the shared counter.
                var idx = i;
                var c1 = cat1lst[i];

                // Icons are 104x104; the Cat1 name and its 1-based position are passed along with
                // the file.
                var icon = ImageLoadHelper.CreateImageOrPlaceholder(c1.ico_file, 104, 104, c1.cat_name, i + 1);
                var iconWithBadge = ClothChooseRequiredBadgeFactory.WrapIconWithBadge(icon, 32, true);

                var nav = new Border
                {
                    Child = iconWithBadge,
                    Margin = new Thickness(20,0, 10, 70),
                    Padding = new Thickness(4),
                    Tag = idx,
                };
                // Only the first icon starts undimmed, which matches the SelectCat1(0) call at the
                // end of the load.
                ClothChooseRequiredBadgeFactory.ApplyIconDimming(iconWithBadge, i == 0);
                nav.PointerPressed += (s, e) =>
                {
                    // Taps on the Cat1 that is already selected, or taps made while the current
                    // Cat1 is mid-slide, are swallowed and marked handled so they go no further.
                    if (idx == _selectedCat1Index || IsAnyCat2SlideAnimating())
                    {
                        e.Handled = true;
                        return;
                    }

                    _guideController?.CancelGuide();
                    // A user tap jumps straight to the first incomplete required Cat2 of that
                    // Cat1, or to 0 when none is incomplete.
                    var targetCat2 = GetFirstIncompleteCat2Index(idx);
                    SelectCat1(idx, deferContent: false, playContentEntrance: true, userInitiated: true, targetCat2: targetCat2);
                    e.Handled = true;
                };

                sp_lst_cat1.Children.Add(nav);
                _cat1NavBorders.Add(nav);
                _cat1IconHosts.Add(iconWithBadge);

                // Panels are added in the same order as the nav borders and icon hosts, so index i
                // means the same Cat1 in gridrootcontent.Children, _cat1NavBorders, _cat1IconHosts
                // and _cat1List; every index-based method here depends on this.
                var panel = ClothChoosePageHelper.BuildCat1Panel(
                    c1,
                    Cat2ItemWidth,
                    Cat2ItemHeight,
                    _mediaRegistry,
                    VideoCornerRadius,
                    OnCat2TabSwitchedByUser);

                panel.Visibility = i == 0 ? Visibility.Visible : Visibility.Collapsed;
                panel.VerticalAlignment = VerticalAlignment.Top;

                gridrootcontent.Children.Add(panel);
            }

            // Listeners are attached only after every panel exists. The initial SelectCat1 is not
            // user-initiated, so the guide is not told about it; the guide gets OnContentLoaded
            // only after the anchor is set.
            WireRequiredStateListeners();
            RebuildGuideController();
            SelectCat1(0, deferContent: false, playContentEntrance: false);

            // The anchor is read only here, so setting SubmitButtonAnchor after a load takes
            // effect at the next load.
            if (SubmitButtonAnchor != null)
            {
                _guideController?.SetSubmitAnchor(SubmitButtonAnchor);
            }

            _guideController?.OnContentLoaded();
        }

        void RebuildGuideController()
        {
            // The controller gets getters rather than values, so it always reads the live indices.
            // Its select callback calls SelectCat1 with userInitiated false, so switches made by
            // the guide are not reported back to it as user switches; the callback's second flag
            // is passed negated as deferContent.
            _guideController = new ClothChooseLiveGuideController(
                gridrootcontent,
                _cat1List,
                _mediaRegistry,
                null,
                _overlay,
                true,
                _cat1NavBorders,
                () => _selectedCat1Index,
                () => GetSelectedCat2Index(),
                (cat1, defer, animate) => SelectCat1(
                    cat1,
                    deferContent: !defer,
                    playContentEntrance: animate,
                    userInitiated: false),
                null,
                RefreshRequiredBadges,
                _ => { },
                null);
        }

        /// <summary>用户切换 Cat2 页签时刷新必填标记并通知引导。</summary>
        void OnCat2TabSwitchedByUser()
        {
            // The index is refreshed before the badges and the guide notification, so both see the
            // tab the user just chose.
            _selectedCat2Index = GetSelectedCat2Index();
            RefreshRequiredBadges();
            _guideController?.OnCat2TabUserSwitch(_selectedCat1Index, _selectedCat2Index);
        }

        /// <summary>
        /// Shared handler for selection changes in cloth views and state changes in input views:
        /// badges are refreshed first, then the guide is notified.
        /// </summary>
        void OnSelectionOrInputChanged()
        {
            RefreshRequiredBadges();
            _guideController?.OnSelectionOrInputChanged();
        }

        /// <summary>
        /// Only UC_ClothItem_ViewLarge and UC_ClothItem_Input panels get listeners; other Cat2
        /// panel types never trigger a badge refresh on their own. Each load builds new panels, so
        /// the handlers attach to fresh controls.
        /// </summary>
        void WireRequiredStateListeners()
        {
            for (int ci = 0; ci < gridrootcontent.Children.Count; ci++)
            {
                if (!ClothChoosePageHelper.TryGetCat1PanelParts(
                        gridrootcontent.Children[ci] as Grid,
                        out _,
                        out _,
                        out var contentHost))
                {
                    continue;
                }

                for (int cj = 0; cj < ClothChoosePageHelper.GetCat2PanelCount(contentHost); cj++)
                {
                    var panel = ClothChoosePageHelper.GetCat2Panel(contentHost, cj);
                    if (panel is UC_ClothItem_ViewLarge clothView)
                    {
                        clothView.SelectionChanged += (_, __) => OnSelectionOrInputChanged();
                    }
                    else if (panel is UC_ClothItem_Input inputView)
                    {
                        inputView.InputStateChanged += (_, __) => OnSelectionOrInputChanged();
                    }
                }
            }
        }

        void RefreshRequiredBadges()
        {
            if (_cat1List == null)
            {
                return;
            }

            // With no Cat1 selected, the stored Cat2 index is kept unchanged.
            if (_selectedCat1Index >= 0)
            {
                _selectedCat2Index = GetSelectedCat2Index();
            }

            // Bounded by both lists, so a length mismatch between the data and the built icons
            // cannot index past either list.
            for (int ci = 0; ci < _cat1List.Count && ci < _cat1IconHosts.Count; ci++)
            {
                // Passes null when there is no panel at this index, which makes
                // TryGetCat1PanelParts fail and the Cat1 get skipped.
                if (!ClothChoosePageHelper.TryGetCat1PanelParts(
                        ci < gridrootcontent.Children.Count ? gridrootcontent.Children[ci] as Grid : null,
                        out var cat2TabSp,
                        out _,
                        out var contentHost))
                {
                    continue;
                }

                var cat1 = _cat1List[ci];
                var isCat1Selected = ci == _selectedCat1Index;

                // The Cat1 badge is judged against the whole content host, so it covers all of
                // that Cat1's Cat2 panels.
                var cat1State = ClothChooseRequiredBadgeEvaluator.GetCat1Badge(cat1, contentHost);
                ClothChooseRequiredBadgeFactory.ApplyState(
                    ClothChooseRequiredBadgeFactory.FindBadge(_cat1IconHosts[ci]),
                    cat1State,
                    isCat1Selected);
                ClothChooseRequiredBadgeFactory.ApplyIconDimming(_cat1IconHosts[ci], isCat1Selected);

                // Without a tab strip or child data, only the Cat1 icon is updated.
                if (cat2TabSp == null || cat1?.children == null)
                {
                    continue;
                }

                for (int i = 0; i < cat1.children.Count && i < cat2TabSp.Children.Count; i++)
                {
                    // Each tab is expected to be a Border wrapping a Grid row; any other child is
                    // skipped, but its index still counts against cat1.children.
                    if (cat2TabSp.Children[i] is not Border tabBorder ||
                        tabBorder.Child is not Grid cat2Row)
                    {
                        continue;
                    }

                    // A Cat2 tab shows as selected only inside the selected Cat1, so tabs in
                    // hidden Cat1 panels are always dimmed.
                    var isCat2Selected = isCat1Selected && i == _selectedCat2Index;
                    ClothChooseRequiredBadgeFactory.ApplyIconDimming(cat2Row, isCat2Selected);

                    var cat2 = cat1.children[i];
                    var panel = ClothChoosePageHelper.GetCat2Panel(contentHost, i);
                    var cat2State = ClothChooseRequiredBadgeEvaluator.GetCat2Badge(cat2, panel);
                    ClothChooseRequiredBadgeFactory.ApplyState(
                        ClothChooseRequiredBadgeFactory.FindBadge(cat2Row),
                        cat2State,
                        isCat2Selected);
                }
            }
        }

        /// <summary>
        /// Resolution order: the slide host's CurrentIndex if there is one, otherwise the first tab
        /// whose first child is fully opaque (&gt;= 0.99 tolerates float error), otherwise 0. For
        /// example, with tab opacities 0.5, 1.0, 0.5 it returns 1.
        /// </summary>
        int GetSelectedCat2Index()
        {
            if (_selectedCat1Index < 0 || _selectedCat1Index >= gridrootcontent.Children.Count)
            {
                return 0;
            }

            if (!ClothChoosePageHelper.TryGetCat1PanelParts(
                    gridrootcontent.Children[_selectedCat1Index] as Grid,
                    out var cat2TabSp,
                    out var banner,
                    out var layoutGrid))
            {
                return 0;
            }

            if (layoutGrid is ClothChooseCat2SlideHost host)
            {
                return host.CurrentIndex;
            }

            if (cat2TabSp == null)
            {
                return 0;
            }

            for (int i = 0; i < cat2TabSp.Children.Count; i++)
            {
                if (cat2TabSp.Children[i] is not Border tabBorder ||
                    tabBorder.Child is not Grid row)
                {
                    continue;
                }

                if (row.Children.Count > 0 && row.Children[0].Opacity >= 0.99)
                {
                    return i;
                }
            }

            return 0;
        }

        /// <summary>当前 Cat1 层是否有 Cat2 横滑正在动画中。</summary>
        bool IsAnyCat2SlideAnimating()
        {
            // With nothing selected, or with the index beyond the panels, it reports no animation.
            if (_selectedCat1Index < 0 || _selectedCat1Index >= gridrootcontent.Children.Count)
            {
                return false;
            }

            if (!ClothChoosePageHelper.TryGetCat1PanelParts(
                    gridrootcontent.Children[_selectedCat1Index] as Grid,
                    out _,
                    out _,
                    out var layoutGrid))
            {
                return false;
            }

            return ClothChoosePageHelper.IsCat2SlideAnimating(layoutGrid);
        }

        /// <summary>某 Cat1 下第一个未完成必填的 Cat2 索引。</summary>
        int GetFirstIncompleteCat2Index(int cat1Idx)
        {
            // Non-required Cat2s are skipped. If the panel parts cannot be found, the first
            // required Cat2 is treated as incomplete. It returns 0 when the input is invalid or
            // everything required is complete, so a finished Cat1 opens on its first tab.
            if (_cat1List == null || cat1Idx < 0 || cat1Idx >= _cat1List.Count)
            {
                return 0;
            }

            var c1 = _cat1List[cat1Idx];
            if (c1?.children == null)
            {
                return 0;
            }

            for (int i = 0; i < c1.children.Count; i++)
            {
                var cat2 = c1.children[i];
                if (!ClothChooseRequiredBadgeEvaluator.IsCat2Required(cat2))
                {
                    continue;
                }

                if (!ClothChoosePageHelper.TryGetCat1PanelParts(
                        ClothChoosePageHelper.GetCat1Panel(gridrootcontent, cat1Idx),
                        out _,
                        out _,
                        out var contentHost))
                {
                    return i;
                }

                var panel = ClothChoosePageHelper.GetCat2Panel(contentHost, i);
                if (!ClothChooseRequiredBadgeEvaluator.IsCat2Complete(cat2, panel))
                {
                    return i;
                }
            }

            return 0;
        }

        void SelectCat1(
            int index,
            bool deferContent = true,
            bool playContentEntrance = true,
            bool userInitiated = false,
            int targetCat2 = -1)
        {
            // Bounded by the built panel count, not only by the list, so a call made before panels
            // exist does nothing.
            if (_cat1List == null || index < 0 || index >= gridrootcontent.Children.Count)
            {
                return;
            }

            // Captured before it is overwritten; applyContent uses it to play the entrance only on
            // a real switch between two Cat1s.
            var previousCat1 = _selectedCat1Index;
            _selectedCat1Index = index;
            _selectedCat2Index = targetCat2 >= 0 ? targetCat2 : GetSelectedCat2Index();

            // The rail header updates immediately, even when the content switch is deferred.
            ApplyCat1TabHeader(index);

            void applyContent()
            {
                ApplyCat1ContentVisibility(index);
                // With an explicit target, the tab opacities and the slide layout are moved to
                // that Cat2 before anything re-reads the index.
                if (targetCat2 >= 0 &&
                    ClothChoosePageHelper.TryGetCat1PanelParts(
                        gridrootcontent.Children[index] as Grid,
                        out var tabRow,
                        out _,
                        out var layoutGrid))
                {
                    ClothChoosePageHelper.UpdateCat2TabOpacity(tabRow, targetCat2);
                    ClothChoosePageHelper.SelectCat2Tab(
                        layoutGrid,
                        targetCat2,
                        false,
                        false,
                        null);
                }

                // The entrance animation plays only when switching from a different Cat1 whose
                // layout is not a slide host.
                if (playContentEntrance &&
                    previousCat1 >= 0 &&
                    previousCat1 != index &&
                    ClothChoosePageHelper.TryGetCat1PanelParts(
                        gridrootcontent.Children[index] as Grid,
                        out _,
                        out _,
                        out var slideGridForEntrance) &&
                    slideGridForEntrance is not ClothChooseCat2SlideHost)
                {
                    ClothChoosePageHelper.PlayCat2ContentEntrance(
                        gridrootcontent.Children[index] as Grid,
                        _selectedCat2Index,
                        forceEntrance: true);
                }

                // The Cat2 index is re-read after the tab selection and the entrance, because
                // either can change which tab is current.
                _mediaRegistry.RefreshSourcesIfEnabled();
                _selectedCat2Index = GetSelectedCat2Index();
                RefreshRequiredBadges();

                // Only user taps reach the guide; calls from the guide, validation and reset pass
                // userInitiated false.
                if (userInitiated)
                {
                    _guideController?.OnCat1UserSwitch(index);
                }
            }

            if (deferContent)
            {
                // The index is checked again when the deferred action runs, because a reload in
                // the meantime may have cleared or shrunk the panel list.
                ClothChooseTabSwitchDefer.Schedule(gridrootcontent, () =>
                {
                    if (index < 0 || index >= gridrootcontent.Children.Count)
                    {
                        return;
                    }

                    applyContent();
                });
            }
            else
            {
                applyContent();
            }
        }

        void ApplyCat1TabHeader(int index)
        {
            for (int i = 0; i < _cat1NavBorders.Count; i++)
            {
                var selected = i == index;
                // Opacity is reset to 1 on every border; selection shows as a 2-pixel transparent
                // border plus the undimmed icon.
                _cat1NavBorders[i].Opacity = 1;
                _cat1NavBorders[i].BorderBrush = selected ? new SolidColorBrush(Colors.Transparent) : null;
                _cat1NavBorders[i].BorderThickness = selected
                    ? new Thickness(2)
                    : new Thickness(0);

                if (i < _cat1IconHosts.Count)
                {
                    ClothChooseRequiredBadgeFactory.ApplyIconDimming(_cat1IconHosts[i], selected);
                }
            }
        }

        void ApplyCat1ContentVisibility(int index)
        {
            for (int i = 0; i < gridrootcontent.Children.Count; i++)
            {
                var isSelected = i == index;
                gridrootcontent.Children[i].Visibility = isSelected
                    ? Visibility.Visible
                    : Visibility.Collapsed;

                // A hidden Cat1's slide host has its slide aborted, so a slide still in progress
                // does not keep running in a collapsed panel.
                if (!isSelected &&
                    ClothChoosePageHelper.TryGetCat1PanelParts(
                        gridrootcontent.Children[i] as Grid,
                        out _,
                        out _,
                        out var slideGrid) &&
                    slideGrid is ClothChooseCat2SlideHost hostToAbort)
                {
                    hostToAbort.AbortSlide();
                }
            }
        }

        public bool CheckAllAndFocusFirstInvalid()
        {
            // Bumped before checking, so any notice still waiting from an earlier call is dropped.
            _validationNoticeGeneration++;

            // The helper gets a non-deferred SelectCat1 callback, so a switch to an invalid Cat1
            // happens synchronously during the check, together with the current Cat1 and Cat2
            // indices.
            var ok = ClothChoosePageHelper.CheckAllPanels(
                gridrootcontent,
                i => SelectCat1(i, deferContent: false, playContentEntrance: false),
                _cat1List,
                out var notice,
                _selectedCat1Index,
                GetSelectedCat2Index());
            if (!ok && notice != null)
            {
                // Fire-and-forget: the result is returned at once and the notice appears later.
                _ = ShowValidationNoticeDelayedAsync(notice);
            }

            return ok;
        }

        async Task ShowValidationNoticeDelayedAsync(ClothChooseValidationNoticeInfo notice)
        {
            var generation = _validationNoticeGeneration;
            // If another validation starts within the 300 ms, this notice is dropped. For example,
            // with two Next taps 100 ms apart, only the second tap's notice is shown.
            await Task.Delay(300);

            if (generation != _validationNoticeGeneration)
            {
                return;
            }

            var message = ClothChooseRequiredBadgeEvaluator.FormatNoticeMessage(notice);
            // Blank messages produce no tip.
            if (!string.IsNullOrWhiteSpace(message))
            {
                ClothChooseUi.TipWarning(message);
            }
        }

        public void ResetAllInputs()
        {
            // Order: media stops, the guide resets, every panel goes back to its first choice via
            // a non-deferred SelectCat1, and then the guide restarts. Media is not restarted here;
            // the host calls StartMedia for that.
            StopMedia();
            _guideController?.Reset();
            ClothChoosePageHelper.ResetAllToFirst(
                gridrootcontent,
                i => SelectCat1(i, deferContent: false, playContentEntrance: false));
            _guideController?.OnContentLoaded();
        }

        public void DoClickNext()
        {
            // Completion goes only through the guide controller; before any non-empty load the
            // controller is null, so NextStepCompleted is never raised. The event is raised with
            // null args.
            _guideController?.HandleNextStepClick(() => NextStepCompleted?.Invoke(this, null));
        }

        public void DoClickPre()
        {
        }

        public void StartMedia()
        {
            _mediaRegistry.StartAll();
        }

        public void StopMedia()
        {
            _mediaRegistry.StopAll();
        }

        public List<ClothUserSelection> CollectUserSelections()
        {
            // Results are read from the currently built panels, so they reflect the UI state at
            // the moment of the call.
            return ClothChoosePageHelper.CollectUserSelections(gridrootcontent, _cat1List);
        }

        public Dictionary<string, string> CollectPromptFieldInputValues()
        {
            return ClothChoosePageHelper.CollectPromptFieldInputValues(gridrootcontent);
        }

        public List<ClothPaintSubmitInfo> CollectPaintSubmitInfos()
        {
            return ClothChoosePageHelper.CollectPaintSubmitInfos(gridrootcontent);
        }
    }
}
