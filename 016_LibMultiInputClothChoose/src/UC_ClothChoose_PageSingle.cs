/*
 * Builds a one-page wizard. Each top-level category gets one slide panel, the user steps through
 * the panels with previous and next buttons, and a completion overlay lies over both rows.
 * LoadContent clears all state, sizes the slide host and builds every panel through the page
 * helper around one shared media registry. It then wires change listeners, creates a guide
 * controller and selects the first panel. Any selection or input change refreshes the step
 * buttons, the required-state badges and the guide, in that order. Next clicks are routed through
 * the guide controller, which finally invokes the callback that raises AllStepsCompleted.
 */
using Lib.MultiInput.ClothChoose;
using System;
using System.Collections.Generic;
using Field = System.Reflection.FieldInfo;
using Prop = System.Reflection.PropertyInfo;
using TBorder = Windows.UI.Xaml.Controls.Border;
using TButton = Windows.UI.Xaml.Controls.Button;
using TColors = Windows.UI.Colors;
using TFrameworkElement = Windows.UI.Xaml.FrameworkElement;
using TGrid = Windows.UI.Xaml.Controls.Grid;
using THorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment;
using TMargin = Windows.UI.Xaml.Thickness;
using TPanel = Windows.UI.Xaml.Controls.Panel;
using TPointerRoutedEventHandler = Windows.UI.Xaml.Input.PointerEventHandler;
using TRoutedEventArgs = Windows.UI.Xaml.RoutedEventArgs;
using TRoutedEventHandler = Windows.UI.Xaml.RoutedEventHandler;
using TSizeChangedEventArgs = Windows.UI.Xaml.SizeChangedEventArgs;
using TSolidColorBrush = Windows.UI.Xaml.Media.SolidColorBrush;
using TStackPanel = Windows.UI.Xaml.Controls.StackPanel;
using TTextAlignment = Windows.UI.Xaml.TextAlignment;
using TTextBlock = Windows.UI.Xaml.Controls.TextBlock;
using TTextWrapping = Windows.UI.Xaml.TextWrapping;
using TThickness = Windows.UI.Xaml.Thickness;
using TUIElement = Windows.UI.Xaml.UIElement;
using TUserControl = Windows.UI.Xaml.Controls.UserControl;
using TVerticalAlignment = Windows.UI.Xaml.VerticalAlignment;
using Vis = Windows.UI.Xaml.Visibility;

namespace Lib.MultiInput.ClothChoose
{
    /// <summary>
    /// 服饰选择单页（两级分类）。
    /// 每个cat1（一级分类）对应一个滑动面板，面板内承载相应的cat2（二级分类）内容。
    /// </summary>
    public sealed class UC_ClothChoose_PageSingle : TUserControl
    {
        /// <summary>
        /// Fallback panel size used while the control is unmeasured, when ActualWidth and
        /// ActualHeight are still 0.
        /// </summary>
        private const double DefaultContentWidth = 1080.0;
        private const double DefaultContentHeight = 640.0;
        /// <summary>
        /// Reserve for the footer buttons; ResolveContentMetrics subtracts it, the slide bottom
        /// margin and the extra inset from the control height.
        /// </summary>
        private const double FooterLayoutReserve = 150.0;
        private const double ExtraBottomInset = 100.0;
        private const double Cat1SlideBottomMargin = 20.0;
        private const double FooterButtonsBottomMargin = 50.0;
        private readonly TGrid gridroot;
        private readonly ClothChooseCat2SlideHost _cat1SlideHost;
        private readonly TButton btnPrev;
        private readonly TButton btnNext;
        private readonly ClothChooseAllCompleteOverlay _overlay;
        /// <summary>
        /// Entry i describes slide host panel i, and both are replaced together by LoadContent.
        /// </summary>
        private List<Cat1Info> _cat1List;
        /// <summary>
        /// Stays -1 until content with at least one panel is loaded; it is set before each slide
        /// starts.
        /// </summary>
        private int _selectedCat1Index = -1;

        // 媒体资源注册表，统一管理所有 ClothItem 的视频/音频
        private readonly ClothChooseMediaRegistry _mediaRegistry;

        /// <summary>
        /// Stays null until the first load that has content. Later empty loads only reset it, which
        /// is why every call goes through ?. .
        /// </summary>
        private ClothChooseLiveGuideController _guideController;
        /// <summary>
        /// Last size pushed to the panels. ApplyContentMetricsIfNeeded compares against it to skip
        /// re-layout when the size is unchanged.
        /// </summary>
        private double _contentWidth = 0;
        private double _contentHeight = 0;


        //所有动作均已完成
        public event TRoutedEventHandler AllStepsCompleted;

        /// <summary>
        /// Row 0: the cat1 slide host (one panel per cat1); row 1: the "上一步"/"下一步" buttons. The
        /// completion overlay covers both rows.
        /// </summary>
        public UC_ClothChoose_PageSingle()
        {
            _mediaRegistry = new ClothChooseMediaRegistry();
            _overlay = new ClothChooseAllCompleteOverlay();

            gridroot = new TGrid();
            gridroot.RowDefinitions.Add(new Windows.UI.Xaml.Controls.RowDefinition { Height = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Star) });
            gridroot.RowDefinitions.Add(new Windows.UI.Xaml.Controls.RowDefinition { Height = Windows.UI.Xaml.GridLength.Auto });

            _cat1SlideHost = new ClothChooseCat2SlideHost
            {
                VerticalAlignment = TVerticalAlignment.Top,
                Margin = new TThickness(0, 0, 0, Cat1SlideBottomMargin)
            };
            TGrid.SetRow(_cat1SlideHost, 0);
            gridroot.Children.Add(_cat1SlideHost);

            btnPrev = CreateStepButton("上一步");
            btnNext = CreateStepButton("下一步");
            btnPrev.Click += Button_Prev_Click;
            btnNext.Click += Button_Next_Click;
            var footer = new TStackPanel
            {
                Orientation = Windows.UI.Xaml.Controls.Orientation.Horizontal,
                HorizontalAlignment = THorizontalAlignment.Center,
                Margin = new TMargin(0, 0, 0, FooterButtonsBottomMargin)
            };
            btnNext.Margin = new TThickness(60, 0, 0, 0);
            footer.Children.Add(btnPrev);
            footer.Children.Add(btnNext);
            TGrid.SetRow(footer, 1);
            gridroot.Children.Add(footer);

            // Added last, so it sits above the slide host and the footer in z-order and covers
            // both rows.
            TGrid.SetRowSpan(_overlay, 2);
            gridroot.Children.Add(_overlay);
            Content = gridroot;
            SizeChanged += OnPageSizeChanged;
            // Both buttons start disabled because no panels exist yet.
            UpdateStepButtons(false);
        }

        private static TButton CreateStepButton(string text)
        {
            return new TButton
            {
                Content = text,
                MinWidth = 260,
                Height = 100,
                FontSize = 40,
                Foreground = new TSolidColorBrush(TColors.White),
                Background = new TSolidColorBrush(Windows.UI.Color.FromArgb(200, 40, 40, 40))
            };
        }

        private void OnPageSizeChanged(object sender, TSizeChangedEventArgs e)
        {
            ApplyContentMetricsIfNeeded();
        }

        private void ResolveContentMetrics(out double width, out double height)
        {
            width = ActualWidth > 0 ? ActualWidth : DefaultContentWidth;
            // The height is clamped to a 320 minimum. Example: ActualHeight 1080 gives
            // 1080-150-20-100 = 810; ActualHeight 500 gives 230, which is raised to 320.
            height = ActualHeight > 0 ? Math.Max(320, ActualHeight - FooterLayoutReserve - Cat1SlideBottomMargin - ExtraBottomInset) : DefaultContentHeight;
        }

        private void ApplyContentMetricsIfNeeded()
        {
            ResolveContentMetrics(out var width, out var height);
            if (width <= 0 || height <= 0)
            {
                return;
            }

            // Before content loads there is nothing to size; LoadContent does the first real
            // sizing itself.
            if (_cat1SlideHost.PanelCount == 0)
            {
                return;
            }

            // Changes under one pixel on both axes are ignored, so sub-pixel SizeChanged jitter
            // does not re-lay out every panel.
            if (Math.Abs(width - _contentWidth) < 1.0 && Math.Abs(height - _contentHeight) < 1.0)
            {
                return;
            }

            _contentWidth = width;
            _contentHeight = height;
            _cat1SlideHost.ConfigureSize(width, height);

            // 统一走 PageHelper 封装的 reconfigure
            for (int i = 0; i < _cat1SlideHost.PanelCount; i++)
            {
                // Every cat1 panel is re-laid out with the same width and height and with the
                // shared registry.
                ClothChoosePageHelper.ReconfigureCat1PanelLayout(
                    _cat1SlideHost.GetPanel(i) as TGrid,
                    width, height, _mediaRegistry);
            }
        }

        /// <summary>
        /// 按 cat1 分类构建页面布局：左槽 icons，右侧一个滑动 viewport 承载当前 cat1 对应的 cat2 面板。
        /// </summary>
        private void LoadContent(List<Cat1Info> cat1lst)
        {
            // Order matters: old panels, guide state, overlay and selection are all cleared before
            // any new panel is built.
            _cat1List = cat1lst;
            _cat1SlideHost.ClearPanels();
            _guideController?.Reset();
            _overlay.Reset();
            _selectedCat1Index = -1;

            // 新内容加载前清空注册表
            _mediaRegistry.Clear();

            // Zeroing the stored size makes the empty-list path leave no stale size behind.
            _contentWidth = 0;
            _contentHeight = 0;

            // A null or empty list leaves no panels and both buttons disabled. The guide
            // controller is reset but not rebuilt.
            if (cat1lst == null || cat1lst.Count == 0)
            {
                UpdateStepButtons(false);
                return;
            }

            // Panels are built at the resolved size. If the control is unmeasured, that is the
            // 1080x640 default, and a later SizeChanged re-lays the panels out.
            ResolveContentMetrics(out double cw, out double ch);
            _contentWidth = cw; _contentHeight = ch;
            _cat1SlideHost.ConfigureSize(cw, ch);

            for (int i = 0; i < cat1lst.Count; i++)
            {
                var panel = ClothChoosePageHelper.BuildCat1Panel(
                    cat1lst[i], cw, ch, _mediaRegistry,
                    afterCat2TabSwitch: OnCat2TabSwitchedByUser);

                _cat1SlideHost.AddPanel(panel);
            }

            // Listeners and the guide need all panels to exist first. The guide is notified only
            // after the first panel has been selected without animation and the sizes have been
            // reapplied.
            WireRequiredStateListeners();
            RebuildGuideController();
            SelectCat1(0, false);
            ApplyContentMetricsIfNeeded();
            _guideController?.OnContentLoaded();
        }

        private void RebuildGuideController()
        {
            // The current cat1 and cat2 indices are passed as delegates, so the controller always
            // reads the live selection. The multi-page hooks are null because isPageMul is false.
            // The next-button callback ignores its argument and recomputes completeness.
            _guideController = new ClothChooseLiveGuideController(
                _cat1SlideHost, _cat1List, _mediaRegistry,
                progressBar: null,
                overlay: _overlay,
                isPageMul: false,
                cat1NavBorders: null,
                getCat1Index: () => _selectedCat1Index,
                getCat2Index: GetSelectedCat2Index,
                selectCat1Mul: null,
                selectCat1Single: SelectCat1WithCallback,
                refreshBadges: RefreshRequiredBadges,
                updateNextButtonState: (is_focus_from_other) => { UpdateStepButtons(IsCurrentCat1Complete()); },
                primaryButton: btnNext);
        }

        private void OnCat2TabSwitchedByUser()
        {
            // Badges are refreshed before the guide is told, so icon dimming already reflects the
            // newly chosen cat2 tab.
            RefreshRequiredBadges();
            _guideController?.OnCat2TabUserSwitch(_selectedCat1Index, GetSelectedCat2Index());
        }

        private void RefreshRequiredBadges()
        {
            if (_cat1List == null) return;
            int curCat1Index = _selectedCat1Index;
            int curCat2Index = GetSelectedCat2Index();
            // The loop is bounded by both the panel count and the list count, so a mismatch
            // between them never indexes past either one.
            for (int i = 0; i < _cat1SlideHost.PanelCount && i < _cat1List.Count; i++)
            {
                if (!ClothChoosePageHelper.TryGetCat1PanelParts(
                    _cat1SlideHost.GetPanel(i) as TGrid,
                    out TStackPanel leftSlot,
                    out _,
                    out TGrid slide))
                    continue;

                Cat1Info cat1 = _cat1List[i];
                bool isCurrent = (i == curCat1Index);
                if (leftSlot == null) continue;
                if (cat1?.children != null)
                {
                    // Icons are matched to cat2 entries by position. A left-slot child that is not
                    // a Border wrapping a Grid is skipped and keeps its previous look.
                    for (int j = 0; j < cat1.children.Count && j < leftSlot.Children.Count; j++)
                    {
                        if (!(leftSlot.Children[j] is TBorder border) ||
                            !(border.Child is TGrid iconGrid))
                            continue;
                        // Only the selected cat2 of the visible cat1 is passed as current. Every
                        // icon on other cat1 panels gets false.
                        bool isCurrentCat2 = isCurrent && (j == curCat2Index);
                        ClothChooseRequiredBadgeFactory.ApplyIconDimming(iconGrid, isCurrentCat2);
                        Cat2Info cat2 = cat1.children[j];
                        TFrameworkElement panel =
                            ClothChoosePageHelper.GetCat2Panel(slide, j);
                        // The badge state comes from the cat2 definition together with its built
                        // panel, so it tracks what the user has entered.
                        ClothRequiredBadgeState state =
                            ClothChooseRequiredBadgeEvaluator.GetCat2Badge(cat2, panel);
                        ClothChooseRequiredBadgeFactory.ApplyState(
                            ClothChooseRequiredBadgeFactory.FindBadge(iconGrid),
                            state,
                            isCurrentCat2);
                    }
                }
            }
        }

        /// <summary>带回调的 cat1 切换，供 GuideController 跨 cat1 自动路由时使用。</summary>
        private void SelectCat1WithCallback(int index, bool animate, Action onComplete)
        {
            SelectCat1(index, animate, onComplete);
        }

        /// <summary>获取当前选中 cat1 对应 cat2 panel 的 CurrentIndex，供引导队列使用。</summary>
        private int GetSelectedCat2Index()
        {
            return GetCat2IndexForCat1(_selectedCat1Index);
        }

        /// <summary>获取任意 cat1 索引对应 cat2 panel 的 CurrentIndex。</summary>
        private int GetCat2IndexForCat1(int cat1Idx)
        {
            // Reports cat2 index 0 when the panel parts cannot be resolved or when the slide is
            // not a ClothChooseCat2SlideHost.
            if (!ClothChoosePageHelper.TryGetCat1PanelParts(
                _cat1SlideHost.GetPanel(cat1Idx) as TGrid,
                out _,
                out _,
                out TGrid slide))
                return 0;
            if (slide is ClothChooseCat2SlideHost s2) return s2.CurrentIndex;
            return 0;
        }

        private void SelectCat1(int index, bool animate = true, Action onComplete = null)
        {
            // An out-of-range index is ignored silently, so the Prev handler, guide routing and
            // the helper callbacks need no bounds checks of their own.
            if (_cat1List == null || index < 0 || index >= _cat1SlideHost.PanelCount)
            {
                return;
            }

            // The field changes before the slide starts, so the guide's getCat1Index sees the
            // target at once. The buttons and badges update only in the completion callback.
            _selectedCat1Index = index;
            _cat1SlideHost.SlideTo(index, animate, () =>
            {
                // 面板切换后通知注册表刷新
                _mediaRegistry.RefreshSourcesIfEnabled();
                UpdateStepButtons(IsCurrentCat1Complete());
                RefreshRequiredBadges();

                // The caller's callback runs last, after the buttons and badges reflect the new
                // panel, so guide routing continues from an up-to-date state.
                onComplete?.Invoke();
            });
        }

        /// <summary>
        /// Only UC_ClothItem_ViewLarge and UC_ClothItem_Input panels are hooked; other panel types,
        /// such as drawing panels, trigger no refresh. Each load builds fresh panels, so each
        /// reload wires new instances.
        /// </summary>
        private void WireRequiredStateListeners()
        {
            for (int cat1Index = 0; cat1Index < _cat1SlideHost.PanelCount; cat1Index++)
            {
                if (!ClothChoosePageHelper.TryGetCat1PanelParts(
                    _cat1SlideHost.GetPanel(cat1Index) as TGrid,
                    out _,
                    out _,
                    out TGrid hostSlide))
                    continue;

                int panelCount = ClothChoosePageHelper.GetCat2PanelCount(hostSlide);
                for (int index = 0; index < panelCount; index++)
                {
                    TFrameworkElement panel =
                        ClothChoosePageHelper.GetCat2Panel(hostSlide, index);
                    if (panel is UC_ClothItem_ViewLarge viewLarge)
                    {
                        viewLarge.SelectionChanged += (_, __) => OnSelectionOrInputChanged();
                    }
                    else if (panel is UC_ClothItem_Input input)
                    {
                        input.InputStateChanged += (_, __) => OnSelectionOrInputChanged();
                    }
                }
            }
        }

        private void OnSelectionOrInputChanged()
        {
            // Buttons are updated first, then badges, then the guide, which may move focus or
            // route based on the refreshed state.
            UpdateStepButtons(IsCurrentCat1Complete());
            RefreshRequiredBadges();
            _guideController?.OnSelectionOrInputChanged();
        }

        public void ReloadContent(List<Cat1Info> cat1lst)
        {
            LoadContent(cat1lst);
        }

        public void DoClickNext()
        {
            // Taps during a slide are dropped so that navigations cannot overlap.
            if (_cat1SlideHost.IsAnimating) return;
            // Without a guide controller, which means no content has loaded yet, Next does
            // nothing. AllStepsCompleted is raised with null event args.
            _guideController?.HandleNextStepClick(() => AllStepsCompleted?.Invoke(this, null));
        }

        public void DoClickPre()
        {
            // Reuses the click handler with null arguments; that handler reads neither.
            Button_Prev_Click(null, null);
        }

        /// <summary>检查所有 cat1，定位并聚焦第一个未填项。</summary>
        public bool CheckAllAndFocusFirstInvalid()
        {
            // The helper gets a non-animated jump callback so it can bring the panel holding the
            // first invalid item into view.
            return ClothChoosePageHelper.CheckAllPanels(_cat1SlideHost, i => SelectCat1(i, false));
        }

        /// <summary>重置所有输入到初始状态。</summary>
        public void ResetAllInputs()
        {

            // Media is stopped and the guide reset before the panels return to their first
            // entries. The guide is then re-notified as if content had just loaded. Media is not
            // restarted here.
            _mediaRegistry.StopAll();
            _guideController?.Reset();
            ClothChoosePageHelper.ResetAllToFirst(_cat1SlideHost, i => SelectCat1(i, false));
            _guideController?.OnContentLoaded();

        }

        public void StartMedia()
        {
            _mediaRegistry.StartAll();
        }

        public void StopMedia()
        {
            _mediaRegistry.StopAll();
        }

        private void Button_Prev_Click(object sender, TRoutedEventArgs e)
        {
            // On the first panel or during a slide this is a no-op. Otherwise any running guide is
            // cancelled before moving back.
            if (_selectedCat1Index <= 0 || _cat1SlideHost.IsAnimating)
            {
                return;
            }
            _guideController?.CancelGuide();
            SelectCat1(_selectedCat1Index - 1, true);
        }

        private void Button_Next_Click(object sender, TRoutedEventArgs e)
        {
            DoClickNext();
        }

        private bool IsCurrentCat1Complete()
        {
            // Returns true whenever there is nothing to check (no list, index out of range, panel
            // parts missing, or no cat2 children), so missing data never blocks Next.
            if (_cat1List == null || _selectedCat1Index < 0 || _selectedCat1Index >= _cat1List.Count)
            {
                return true;
            }

            if (!ClothChoosePageHelper.TryGetCat1PanelParts(
                _cat1SlideHost.GetPanel(_selectedCat1Index) as TGrid,
                out _,
                out _,
                out TGrid slide))
            {
                return true;
            }

            Cat1Info cat1 = _cat1List[_selectedCat1Index];
            if (cat1?.children == null)
            {
                return true;
            }

            // Only the first IInputCheck in each cat2 panel is consulted, and a panel without one
            // counts as complete. Example: with three cat2 entries where the second checker fails,
            // the result is false.
            for (int i = 0; i < cat1.children.Count; i++)
            {
                TFrameworkElement panel = ClothChoosePageHelper.GetCat2Panel(slide, i);
                // 找面板里第一个 IInputCheck 做必填校验
                IInputCheck checker = ClothChoosePageHelper.FindFirstInputChecker(panel);
                if (checker != null && !checker.CheckOK())
                    return false;
            }

            return true;
        }

        private void UpdateStepButtons(bool currentCat1Complete)
        {
            bool hasPanels = _cat1SlideHost.PanelCount > 0;
            // Prev needs panels, a selection past the first one and no running slide.
            btnPrev.IsEnabled = hasPanels && _selectedCat1Index > 0 && !_cat1SlideHost.IsAnimating;
            if (!hasPanels)
            {
                btnNext.IsEnabled = false;
                return;
            }

            // Example: with 4 panels and index 3, 3 >= 3 holds, so the button reads "完成". A
            // selection of -1 is never treated as last.
            bool isLast = _selectedCat1Index >= _cat1SlideHost.PanelCount - 1;
            btnNext.Content = isLast ? "完成" : "下一步";
            btnNext.IsEnabled = currentCat1Complete && !_cat1SlideHost.IsAnimating;
        }

        /// <summary>收集用户在所有 cat1/cat2 中的选择状态。</summary>
        public List<ClothUserSelection> CollectUserSelections()
        {
            // The current category list is passed alongside the panels; each load replaces both
            // together.
            return ClothChoosePageHelper.CollectUserSelections(_cat1SlideHost, _cat1List);
        }

        /// <summary>收集所有 cat1/cat2 页的提示字段输入值。</summary>
        public Dictionary<string, string> CollectPromptFieldInputValues()
        {
            return ClothChoosePageHelper.CollectPromptFieldInputValues(_cat1SlideHost);
        }

        /// <summary>收集绘画类面板的提交数据。</summary>
        public List<ClothPaintSubmitInfo> CollectPaintSubmitInfos()
        {
            return ClothChoosePageHelper.CollectPaintSubmitInfos(_cat1SlideHost);
        }
    }
}
