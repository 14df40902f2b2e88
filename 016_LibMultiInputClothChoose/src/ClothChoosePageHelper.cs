/*
 * Builds and drives a two-level clothing choice UI: each first-level category becomes a Grid with
 * a horizontal strip of icon tabs above a content area, and each second-level entry becomes a
 * control picked by the type of its cat_content. BuildCat1Panel and BuildCat2Control create this
 * tree, and TryGetCat1PanelParts and the GetCat1/GetCat2 accessors read it back by child position.
 * A ClothChooseCat2SlideHost is read through its own panel list, a plain Grid through its
 * Children. Tab switches dim the tab icons first, then show the panel at once or through
 * ClothChooseTabSwitchDefer. Validation, reset and the Collect methods walk every panel in index
 * order, using the first IInputCheck found in each.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.UI.Core;

namespace Lib.MultiInput.ClothChoose
{
    /// <summary>
    /// Holds no state of its own: every method reads or changes only the panels, hosts and
    /// callbacks passed in, so the child order set up by BuildCat1Panel is the contract all other
    /// methods depend on.
    /// </summary>
    internal static class ClothChoosePageHelper
    {
        /// <summary>
        /// Height given to each tab icon when the strip is built.
        /// </summary>
        private const double Cat2TabHeight = 80d;
        /// <summary>
        /// Passed to the tab icon factory as the gap after each icon.
        /// </summary>
        private const double Cat2TabRightMargin = 20d;
        /// <summary>
        /// 80 + 20 = 100. It is subtracted from the content height when the tab strip is visible,
        /// and added to the content height when the strip is hidden for a lone draw entry.
        /// </summary>
        private const double Cat2TabAreaHeight = Cat2TabHeight + Cat2TabRightMargin;

        /// <summary>
        /// Reads a first-level panel by child position: child 0 must be the tab strip. If child 1
        /// is a Grid, its child 0 is the content host and its optional child 1 the guide banner,
        /// which is the shape BuildCat1Panel produces. Otherwise a flat layout of at least three
        /// children is read as strip, banner, content. Returns true only when both the strip and
        /// the content host were found; the banner may be null either way.
        /// </summary>
        public static bool TryGetCat1PanelParts(
            Grid cat1Panel,
            out StackPanel tabStrip,
            out ClothChooseLiveGuideBanner guideBanner,
            out Grid contentHost)
        {
            tabStrip = null;
            guideBanner = null;
            contentHost = null;
            // A null panel or one with fewer than two children can match neither layout.
            if (cat1Panel == null || cat1Panel.Children.Count < 2) return false;
            tabStrip = cat1Panel.Children[0] as StackPanel;

            // The shell path returns here whatever its child count, so the flat three-child layout
            // is only tried when child 1 is not a Grid.
            var shell = cat1Panel.Children[1] as Grid;
            if (shell != null)
            {
                contentHost = shell.Children.Count > 0
                    ? shell.Children[0] as Grid
                    : null;
                if (shell.Children.Count > 1)
                    guideBanner = shell.Children[1] as ClothChooseLiveGuideBanner;
                return tabStrip != null && contentHost != null;
            }

            if (cat1Panel.Children.Count >= 3)
            {
                guideBanner = cat1Panel.Children[1] as ClothChooseLiveGuideBanner;
                contentHost = cat1Panel.Children[2] as Grid;
                return tabStrip != null && contentHost != null;
            }
            return false;
        }

        /// <summary>
        /// A slide host keeps its panels apart from its visual Children, so its PanelCount is used;
        /// a plain Grid counts its Children, and a null host counts as 0.
        /// </summary>
        public static int GetCat2PanelCount(Grid contentHost)
        {
            if (contentHost is ClothChooseCat2SlideHost slideHost)
                return slideHost.PanelCount;
            return contentHost?.Children.Count ?? 0;
        }

        /// <summary>
        /// Returns null for a null host, an index outside 0..count-1, or a child that is not a
        /// FrameworkElement; a slide host answers through its own GetPanel.
        /// </summary>
        public static FrameworkElement GetCat2Panel(Grid contentHost, int index)
        {
            if (contentHost is ClothChooseCat2SlideHost slideHost)
                return slideHost.GetPanel(index);

            if (contentHost == null || index < 0 || index >= contentHost.Children.Count)
                return null;
            return contentHost.Children[index] as FrameworkElement;
        }

        /// <summary>
        /// False for a null host or a plain Grid, which switches panels by Visibility with no
        /// animation.
        /// </summary>
        public static bool IsCat2SlideAnimating(Grid contentHost)
        {
            return contentHost is ClothChooseCat2SlideHost slideHost && slideHost.IsAnimating;
        }

        /// <summary>
        /// Same rule as GetCat2PanelCount, applied to the root that holds the first-level panels.
        /// </summary>
        public static int GetCat1PanelCount(Grid rootContent)
        {
            if (rootContent is ClothChooseCat2SlideHost slideHost)
                return slideHost.PanelCount;
            return rootContent?.Children.Count ?? 0;
        }

        /// <summary>
        /// Returns null when the index is out of range or the panel found is not a Grid, so callers
        /// such as TryGetCat1PanelParts must accept null.
        /// </summary>
        public static Grid GetCat1Panel(Grid rootContent, int index)
        {
            if (rootContent is ClothChooseCat2SlideHost slideHost)
                return slideHost.GetPanel(index) as Grid;

            if (rootContent == null || index < 0 || index >= rootContent.Children.Count)
                return null;
            return rootContent.Children[index] as Grid;
        }

        /// <summary>
        /// Plays the entrance animation on one second-level panel. With a slide host, a negative
        /// index means the host's current index, and the animation plays only when forceEntrance is
        /// set. With a plain Grid, a negative index means the first visible child, else child 0.
        /// The animation then plays if that child is not yet visible or forceEntrance is set.
        /// </summary>
        public static void PlayCat2ContentEntrance(Grid cat1Panel, int cat2Index = -1, bool forceEntrance = false)
        {
            if (!TryGetCat1PanelParts(cat1Panel, out _, out _, out var contentHost)) return;

            if (contentHost is ClothChooseCat2SlideHost slideHost)
            {
                if (cat2Index < 0)
                    cat2Index = slideHost.CurrentIndex;
                // Also covers an empty slide host or a CurrentIndex that is still negative.
                if (cat2Index < 0 || cat2Index >= slideHost.PanelCount)
                {
                    return;
                }

                if (forceEntrance)
                {
                    var slidePanel = slideHost.GetPanel(cat2Index);
                    if (slidePanel != null)
                        ClothChooseContentEntrance.Play(slidePanel);
                }
                return;
            }

            // Example: children Collapsed, Visible, Collapsed give index 1; if none is visible,
            // index 0 is used.
            if (cat2Index < 0)
            {
                for (int i = 0; i < contentHost.Children.Count; i++)
                {
                    if (contentHost.Children[i].Visibility == Visibility.Visible)
                    {
                        cat2Index = i;
                        break;
                    }
                }
                if (cat2Index < 0 && contentHost.Children.Count > 0)
                    cat2Index = 0;
            }

            if (cat2Index < 0 || cat2Index >= contentHost.Children.Count)
            {
                return;
            }

            var panel = contentHost.Children[cat2Index];
            if (panel.Visibility != Visibility.Visible || forceEntrance)
            {
                if (panel is FrameworkElement fe)
                    ClothChooseContentEntrance.Play(fe);
            }
        }

        /// <summary>
        /// Shows the panel at tabIndex and calls onComplete. A null host calls it at once. A slide
        /// host passes it to SlideTo. A plain Grid shows the chosen child, collapses every other
        /// child, then calls onComplete synchronously. An out-of-range index on a plain Grid leaves
        /// all children collapsed.
        /// </summary>
        public static void SelectCat2Tab(
            Grid contentHost,
            int tabIndex,
            bool playEntrance = true,
            bool forceEntrance = false,
            Action onComplete = null)
        {
            if (contentHost == null)
            {
                onComplete?.Invoke();
                return;
            }

            if (contentHost is ClothChooseCat2SlideHost slideHost)
            {
                // A second request for the index the host is already animating to does not restart
                // the slide; it only reports completion.
                if (slideHost.IsAnimating && slideHost.CurrentIndex == tabIndex)
                {
                    onComplete?.Invoke();
                    return;
                }

                // The slide host has one flag, so either entrance option asks it to treat the
                // panel as newly shown.
                bool isNew = playEntrance || forceEntrance;
                slideHost.SlideTo(tabIndex, isNew, () => onComplete?.Invoke());
                return;
            }

            for (int i = 0; i < contentHost.Children.Count; i++)
            {
                var panel = contentHost.Children[i];
                bool wasVisible = panel.Visibility == Visibility.Visible;
                if (i == tabIndex)
                {
                    panel.Visibility = Visibility.Visible;
                    // Example: with playEntrance true, a panel that was already visible replays
                    // its entrance only if forceEntrance is true; a hidden panel plays it on
                    // becoming visible.
                    if (playEntrance && (!wasVisible || forceEntrance) && panel is FrameworkElement fe)
                        ClothChooseContentEntrance.Play(fe);
                    continue;
                }
                panel.Visibility = Visibility.Collapsed;
            }
            onComplete?.Invoke();
        }

        /// <summary>
        /// Tab selection is shown only by icon dimming: every tab Border is reset to full opacity,
        /// and the icon host of the tab at selectedIndex is marked selected. Tab strip children
        /// that are not a Border are skipped.
        /// </summary>
        public static void UpdateCat2TabOpacity(StackPanel tabStrip, int selectedIndex)
        {
            if (tabStrip == null) return;
            for (int i = 0; i < tabStrip.Children.Count; i++)
            {
                var titleBorder = tabStrip.Children[i] as Border;
                if (titleBorder == null) continue;
                titleBorder.Opacity = 1d;
                var iconHost = titleBorder.Child as Grid;
                if (iconHost != null)
                    ClothChooseRequiredBadgeFactory.ApplyIconDimming(iconHost, i == selectedIndex);
            }
        }

        /// <summary>
        /// Central tab switch used by tab clicks, validation and reset. Tab dimming changes at
        /// once, even when the content change is deferred. The content switch, a media source
        /// refresh and afterSwitch then run together, either now or in the action given to
        /// ClothChooseTabSwitchDefer.Schedule for this host. A null host returns before dimming and
        /// never calls afterSwitch.
        /// </summary>
        public static void RequestCat2TabSwitch(
            Grid contentHost,
            StackPanel tabStrip,
            int tabIndex,
            ClothChooseMediaRegistry mediaRegistry,
            bool deferContent = true,
            bool playEntrance = true,
            bool forceEntrance = false,
            Action afterSwitch = null)
        {
            if (contentHost == null) return;

            UpdateCat2TabOpacity(tabStrip, tabIndex);

            if (!deferContent)
            {
                // SelectCat2Tab is called without its completion callback, so afterSwitch runs as
                // soon as SelectCat2Tab returns, not from the slide host's completion.
                SelectCat2Tab(contentHost, tabIndex, playEntrance, forceEntrance);
                mediaRegistry?.RefreshSourcesIfEnabled();
                afterSwitch?.Invoke();
                return;
            }

            int pendingIndex = tabIndex;
            bool pendingEntrance = playEntrance;
            bool pendingForceEntrance = forceEntrance;
            // The scheduled action captures the host, registry, callback and these copies; how
            // Schedule orders or merges several requests for one host is decided by
            // ClothChooseTabSwitchDefer.
            ClothChooseTabSwitchDefer.Schedule(contentHost, () =>
            {
                SelectCat2Tab(
                    contentHost,
                    pendingIndex,
                    pendingEntrance,
                    pendingForceEntrance);
                mediaRegistry?.RefreshSourcesIfEnabled();
                afterSwitch?.Invoke();
            });
        }

        /// <summary>
        /// Only a category whose single child holds a DrawConfigInfo gets taller content. Its tab
        /// strip is hidden (see ShouldHideCat2TabStrip), so the strip's 100 is added back. Example:
        /// default 500 gives 600. A null category, null children or two or more children keep the
        /// default.
        /// </summary>
        public static double ResolveCat2ItemHeight(Cat1Info cat, double defaultHeight)
        {
            if (cat?.children == null || cat.children.Count != 1)
                return defaultHeight;

            if (cat.children[0]?.cat_content is DrawConfigInfo)
                return defaultHeight + Cat2TabAreaHeight;

            return defaultHeight;
        }

        /// <summary>
        /// Same test as ResolveCat2ItemHeight, so the hidden strip and the enlarged content always
        /// go together.
        /// </summary>
        public static bool ShouldHideCat2TabStrip(Cat1Info cat)
        {
            return cat?.children != null
                && cat.children.Count == 1
                && cat.children[0]?.cat_content is DrawConfigInfo;
        }

        /// <summary>
        /// Picks the control by the runtime type of cat_content: SelectGroup, DrawConfigInfo,
        /// InputGroup, and otherwise a gray text placeholder, which also covers a null c2. Every
        /// result gets a fixed height through ApplyCat2ContentHeight.
        /// </summary>
        public static FrameworkElement BuildCat2Control(
            Cat2Info c2,
            double width,
            double height,
            ClothChooseMediaRegistry mediaRegistry = null,
            double videoCornerRadius = 0)
        {
            double controlHeight = height;
            if (c2?.cat_content is DrawConfigInfo)
            {
                // Draw content is made at least as tall as the estimated tool panel plus 520.
                // Example: an estimate of 300 raises a height of 500 to 820, while a height of 900
                // stays 900.
                double neededByDraw = ClothDrawToolsLayout.EstimateDrawToolsPanelHeight() + 520d;
                controlHeight = Math.Max(height, neededByDraw);
            }

            var item_info = new uiitem_base()
            {
                width = width,
                height = controlHeight
            };
            FrameworkElement control;
            SelectGroup sg = c2?.cat_content as SelectGroup;
            DrawConfigInfo dc = c2?.cat_content as DrawConfigInfo;
            InputGroup ig = c2?.cat_content as InputGroup;
            if (sg != null)
            {
                control = new UC_ClothItem_ViewLarge(item_info, sg, mediaRegistry, videoCornerRadius);
            }
            else if (dc != null)
            {
                control = new UC_ClothItem_DrawV2(item_info, dc);
            }
            else if (ig != null)
            {
                control = new UC_ClothItem_Input(item_info, ig);
            }
            else
            {
                control = new TextBlock
                {
                    Text = "未配置或无法识别的二级内容",
                    Foreground = new Windows.UI.Xaml.Media.SolidColorBrush(Windows.UI.Colors.Gray),
                    Margin = new Thickness(16),
                    VerticalAlignment = VerticalAlignment.Center
                };
            }
            ApplyCat2ContentHeight(control, controlHeight);
            return control;
        }

        /// <summary>
        /// Pins Height and MaxHeight to one value with top alignment, so the control cannot grow or
        /// be centred in a taller cell. A null element, zero, negative or NaN height leaves the
        /// element untouched.
        /// </summary>
        public static void ApplyCat2ContentHeight(FrameworkElement fe, double height)
        {
            if (fe == null || height <= 0 || double.IsNaN(height))
                return;
            fe.Height = height;
            fe.MaxHeight = height;
            fe.VerticalAlignment = VerticalAlignment.Top;
        }

        /// <summary>
        /// Resizes an existing first-level panel in place without rebuilding its controls.
        /// Non-positive sizes or a panel whose parts can't be found are ignored. The content height
        /// is the panel height minus 100 when the tab strip is visible, but never below 160.
        /// Example: 600 with the strip visible gives 500; 200 gives 160 rather than 100.
        /// </summary>
        public static void ReconfigureCat1PanelLayout(
            Grid cat1Panel,
            double panelWidth,
            double panelHeight,
            ClothChooseMediaRegistry mediaRegistry = null)
        {
            if (cat1Panel == null || panelWidth <= 0 || panelHeight <= 0)
                return;

            if (!TryGetCat1PanelParts(cat1Panel, out var tabStrip, out var guideBanner, out var contentHost))
                return;

            double tabStripAreaHeight = tabStrip != null && tabStrip.Visibility == Visibility.Visible
                ? Cat2TabAreaHeight
                : 0;
            double contentHostHeight = Math.Max(160d, panelHeight - tabStripAreaHeight);

            cat1Panel.Width = panelWidth;
            cat1Panel.Height = panelHeight;
            cat1Panel.MaxHeight = panelHeight;

            if (cat1Panel.RowDefinitions.Count > 1)
            {
                // Row 1 holds the content; the tab strip row 0 stays Auto.
                cat1Panel.RowDefinitions[1].Height = new GridLength(contentHostHeight);
            }

            // Child 1 is the shell Grid around the slide host and banner, so it gets the same
            // fixed height as the row.
            if (cat1Panel.Children.Count > 1 && cat1Panel.Children[1] is Grid innerGrid)
            {
                innerGrid.Height = contentHostHeight;
                innerGrid.MaxHeight = contentHostHeight;
            }

            if (contentHost is ClothChooseCat2SlideHost slideHost)
            {
                slideHost.ConfigureSize(panelWidth, contentHostHeight);
            }

            int count = GetCat2PanelCount(contentHost);
            for (int i = 0; i < count; i++)
            {
                var child = GetCat2Panel(contentHost, i);
                if (child == null) continue;
                double childHeight = contentHostHeight;
                // Draw panels use the same minimum as BuildCat2Control, so a relayout never makes
                // them shorter than their tools need.
                if (child is UC_ClothItem_DrawV2 || child is UC_ClothItem_Draw)
                {
                    double neededByDraw = ClothDrawToolsLayout.EstimateDrawToolsPanelHeight() + 520d;
                    childHeight = Math.Max(contentHostHeight, neededByDraw);
                }

                // ViewLarge and Input panels lay themselves out again for the new size; any other
                // panel only gets its height pinned.
                if (child is UC_ClothItem_ViewLarge vl)
                    vl.Relayout(panelWidth, childHeight);
                else if (child is UC_ClothItem_Input ig)
                    ig.Relayout(panelWidth, childHeight);
                else
                    ApplyCat2ContentHeight(child, childHeight);
            }
        }

        /// <summary>
        /// Builds one first-level panel as [tab strip, shell Grid]. The shell holds the slide host
        /// and then the guide banner, matching the shape TryGetCat1PanelParts reads. One tab and
        /// one content control are made per child, in the same order, so tab index, panel index and
        /// child index match. cat must not be null. Row 1 uses the resolved height, or takes the
        /// remaining space (Star) when that height is not positive.
        /// </summary>
        public static Grid BuildCat1Panel(
            Cat1Info cat,
            double itemWidth,
            double itemHeight,
            ClothChooseMediaRegistry mediaRegistry = null,
            double videoCornerRadius = 0,
            Action afterCat2TabSwitch = null)
        {
            bool hideCat2TabStrip = ShouldHideCat2TabStrip(cat);
            double controlHeight = ResolveCat2ItemHeight(cat, itemHeight);

            var cat1Panel = new Grid
            {
                VerticalAlignment = VerticalAlignment.Top
            };
            cat1Panel.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            cat1Panel.RowDefinitions.Add(new RowDefinition
            {
                Height = controlHeight > 0 ? new GridLength(controlHeight) : new GridLength(1, GridUnitType.Star)
            });

            var tabStrip = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(10, 10, 10, 0),
                Visibility = hideCat2TabStrip ? Visibility.Collapsed : Visibility.Visible
            };

            var contentHost = new Grid
            {
                VerticalAlignment = VerticalAlignment.Top
            };
            // Fixing both heights keeps the shell exactly the content height instead of following
            // its children.
            if (controlHeight > 0)
            {
                contentHost.Height = controlHeight;
                contentHost.MaxHeight = controlHeight;
            }
            var liveGuideBanner = new ClothChooseLiveGuideBanner();

            var cat2SlideHost = new ClothChooseCat2SlideHost
            {
                VerticalAlignment = VerticalAlignment.Top,
            };
            cat2SlideHost.ConfigureSize(itemWidth, controlHeight);
            contentHost.Children.Add(cat2SlideHost);
            // The slide host and banner share the shell's single cell; the banner is added later,
            // so it is drawn above the slide host.
            contentHost.Children.Add(liveGuideBanner);

            if (cat.children != null && cat.children.Count > 0)
            {
                for (int i = 0; i < cat.children.Count; i++)
                {
                    var control = BuildCat2Control(cat.children[i], itemWidth, controlHeight, mediaRegistry, videoCornerRadius);
                    cat2SlideHost.AddPanel(control);
                }

                for (int i = 0; i < cat.children.Count; i++)
                {
                    // The for loop variable is shared by all iterations, so each click handler
                    // needs its own copy; with i every tab would switch to cat.children.Count.
                    int idx = i;
                    var icoControl = ImageLoadHelper.CreateTabStripIcon(
                        cat.children[i].ico_file,
                        Cat2TabHeight,
                        cat.children[i].cat_name,
                        i + 1,
                        Cat2TabRightMargin);
                    // The badge wrapper starts in its non-required state (false); tab 0 starts
                    // undimmed, matching a slide host that first shows panel 0.
                    var iconHost = ClothChooseRequiredBadgeFactory.WrapIconWithBadge(icoControl, ClothChooseRequiredBadgeFactory.Cat2BadgeSize, false);
                    var titleBorder = new Border
                    {
                        Child = iconHost,
                        Padding = new Thickness(2),
                        Tag = idx
                    };
                    ClothChooseRequiredBadgeFactory.ApplyIconDimming(iconHost, i == 0);
                    titleBorder.PointerPressed += (s, e) =>
                    {
                        // A running slide is cut short so the new request starts from a settled
                        // host instead of being swallowed by the same-index check in
                        // SelectCat2Tab.
                        if (cat2SlideHost != null && cat2SlideHost.IsAnimating)
                            cat2SlideHost.AbortSlide();
                        // The click is marked handled so that parent elements don't also process
                        // it.
                        e.Handled = true;
                        RequestCat2TabSwitch(
                            cat2SlideHost,
                            tabStrip,
                            idx,
                            mediaRegistry,
                            deferContent: true,
                            afterSwitch: afterCat2TabSwitch);
                    };
                    tabStrip.Children.Add(titleBorder);
                }
            }

            Grid.SetRow(tabStrip, 0);
            Grid.SetRow(contentHost, 1);
            cat1Panel.Children.Add(tabStrip);
            cat1Panel.Children.Add(contentHost);
            return cat1Panel;
        }

        /// <summary>
        /// Depth-first, parent before children: a root that implements IInputCheck is returned
        /// without looking at its descendants. Null when the subtree holds no checker.
        /// </summary>
        public static IInputCheck FindFirstInputChecker(DependencyObject root)
        {
            if (root == null) return null;
            if (root is IInputCheck checker) return checker;

            int childCount = Windows.UI.Xaml.Media.VisualTreeHelper.GetChildrenCount(root);
            for (int i = 0; i < childCount; i++)
            {
                var found = FindFirstInputChecker(Windows.UI.Xaml.Media.VisualTreeHelper.GetChild(root, i));
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>
        /// Unlike FindFirstInputChecker, this keeps walking after a match, so nested checkers are
        /// reset too. Each checker gets the two reset methods by name through reflection; a checker
        /// without them is skipped silently.
        /// </summary>
        public static void ResetInputChecker(DependencyObject root)
        {
            if (root == null) return;
            if (root is IInputCheck checker)
            {
                TryInvokeMethod(checker, "set_inputstate_empty_forall");
                TryInvokeMethod(checker, "set_sltstate_not_forall");
            }
            int childCount = Windows.UI.Xaml.Media.VisualTreeHelper.GetChildrenCount(root);
            for (int i = 0; i < childCount; i++)
                ResetInputChecker(Windows.UI.Xaml.Media.VisualTreeHelper.GetChild(root, i));
        }

        /// <summary>
        /// Calls a public parameterless DoCheckWarning if the checker's runtime type has one;
        /// otherwise does nothing.
        /// </summary>
        public static void TryInvokeWarning(IInputCheck checker)
        {
            if (checker == null) return;
            MethodInfo method = checker.GetType().GetMethod("DoCheckWarning");
            method?.Invoke(checker, null);
        }

        /// <summary>
        /// Type.GetMethod(string) finds public methods only. An overloaded name makes it throw
        /// AmbiguousMatchException, and a method that takes parameters makes Invoke(target, null)
        /// throw. A missing method is ignored.
        /// </summary>
        public static void TryInvokeMethod(object target, string methodName)
        {
            if (target == null || string.IsNullOrWhiteSpace(methodName))
                return;

            var method = target.GetType().GetMethod(methodName);
            method?.Invoke(target, null);
        }

        /// <summary>
        /// Without current indices or a category list, every failure plays a forced entrance and no
        /// notice is built.
        /// </summary>
        public static bool CheckAllPanels(Grid gridrootcontent, Action<int> selectCat1)
        {
            return CheckAllPanels(gridrootcontent, selectCat1, null, out _, -1, -1);
        }

        /// <summary>
        /// Checks panels in order (first-level i, then second-level j) and stops at the first whose
        /// checker fails CheckOK. It selects that first-level panel through selectCat1, switches
        /// its tab at once without a media refresh, and builds a notice if cat1List is given. A
        /// panel without a checker passes. Example: current (0,1) failing at (0,1) plays no
        /// entrance; failing at (0,2) plays one; failing at (2,0) forces one.
        /// </summary>
        public static bool CheckAllPanels(
            Grid gridrootcontent,
            Action<int> selectCat1,
            List<Cat1Info> cat1List,
            out ClothChooseValidationNoticeInfo notice,
            int currentCat1Idx = -1,
            int currentCat2Idx = -1)
        {
            notice = null;

            // An empty root has nothing to validate and counts as passing.
            if (gridrootcontent.Children.Count == 0)
                return true;

            int cat1Count = GetCat1PanelCount(gridrootcontent);
            for (int i = 0; i < cat1Count; i++)
            {
                var cat1Panel = GetCat1Panel(gridrootcontent, i);
                if (!TryGetCat1PanelParts(cat1Panel, out var tabStrip, out _, out var contentHost)) continue;

                int cat2Count = GetCat2PanelCount(contentHost);
                for (int j = 0; j < cat2Count; j++)
                {
                    var panel = GetCat2Panel(contentHost, j);
                    var checker = FindFirstInputChecker(panel);
                    if (checker != null && !checker.CheckOK())
                    {
                        bool isCurrentPanel = i == currentCat1Idx && j == currentCat2Idx;
                        bool crossCat1 = i != currentCat1Idx;

                        selectCat1?.Invoke(i);
                        RequestCat2TabSwitch(
                            contentHost,
                            tabStrip,
                            j,
                            null,
                            deferContent: false,
                            playEntrance: !isCurrentPanel,
                            forceEntrance: crossCat1);
                        if (cat1List != null)
                            notice = ClothChooseRequiredBadgeEvaluator.BuildValidationNotice(
                                gridrootcontent,
                                cat1List,
                                i,
                                j);
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// One entry per selected item of each ViewLarge panel, in panel order. SubId is the guid
        /// of cat1List[i].children[j] when both indices are within that list, else null. This
        /// relies on panels having been built in the list's order.
        /// </summary>
        public static List<ClothUserSelection> CollectUserSelections(
            Grid gridrootcontent,
            List<Cat1Info> cat1List = null)
        {
            var result = new List<ClothUserSelection>();
            if (gridrootcontent == null) return result;

            int cat1Count = GetCat1PanelCount(gridrootcontent);
            for (int i = 0; i < cat1Count; i++)
            {
                var cat1Panel = GetCat1Panel(gridrootcontent, i);
                if (!TryGetCat1PanelParts(cat1Panel, out _, out _, out var contentHost)) continue;

                int cat2Count = GetCat2PanelCount(contentHost);
                for (int j = 0; j < cat2Count; j++)
                {
                    var panel = GetCat2Panel(contentHost, j);
                    // Only panels whose first checker is a ViewLarge contribute; draw and input
                    // panels are skipped.
                    var selectGroup = FindFirstInputChecker(panel) as UC_ClothItem_ViewLarge;

                    if (selectGroup != null)
                    {
                        string subId = null;
                        if (cat1List != null && i < cat1List.Count
                            && cat1List[i]?.children != null
                            && j < cat1List[i].children.Count)
                        {
                            subId = cat1List[i].children[j]?.guid;
                        }

                        var selectedItems = selectGroup.GetSelectedItems();
                        foreach (var item in selectedItems)
                        {
                            result.Add(new ClothUserSelection
                            {
                                Cat1Index = i,
                                Cat2Index = j,
                                SubId = subId,
                                Item = item
                            });
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Keys compare case-insensitively. When two input panels report the same field, the value
        /// from the later panel in scan order wins.
        /// </summary>
        public static Dictionary<string, string> CollectPromptFieldInputValues(Grid gridrootcontent)
        {
            var dict = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (gridrootcontent == null) return dict;

            int cat1Count = GetCat1PanelCount(gridrootcontent);
            for (int i = 0; i < cat1Count; i++)
            {
                var cat1Panel = GetCat1Panel(gridrootcontent, i);
                if (!TryGetCat1PanelParts(cat1Panel, out _, out _, out var contentHost)) continue;

                int cat2Count = GetCat2PanelCount(contentHost);
                for (int j = 0; j < cat2Count; j++)
                {
                    var panel = GetCat2Panel(contentHost, j);
                    var inputPanel = FindFirstInputChecker(panel) as UC_ClothItem_Input;
                    if (inputPanel == null) continue;

                    var values = inputPanel.CollectFieldInputValues();
                    foreach (var kv in values)
                    {
                        dict[kv.Key] = kv.Value;
                    }
                }
            }
            return dict;
        }

        /// <summary>
        /// Gathers one submission per draw panel in scan order; a null result or one with a blank
        /// CategoryId is dropped.
        /// </summary>
        public static List<ClothPaintSubmitInfo> CollectPaintSubmitInfos(Grid gridrootcontent)
        {
            var list = new List<ClothPaintSubmitInfo>();
            if (gridrootcontent == null) return list;

            int cat1Count = GetCat1PanelCount(gridrootcontent);
            for (int i = 0; i < cat1Count; i++)
            {
                var cat1Panel = GetCat1Panel(gridrootcontent, i);
                if (!TryGetCat1PanelParts(cat1Panel, out _, out _, out var contentHost)) continue;

                int cat2Count = GetCat2PanelCount(contentHost);
                for (int j = 0; j < cat2Count; j++)
                {
                    var panel = GetCat2Panel(contentHost, j);
                    var drawPanel = FindFirstInputChecker(panel) as UC_ClothItem_DrawV2;
                    if (drawPanel == null) continue;

                    ClothPaintSubmitInfo info = drawPanel.CollectPaintSubmitInfo();
                    if (info != null && !string.IsNullOrWhiteSpace(info.CategoryId))
                    {
                        list.Add(info);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Maps CategoryId to LocalImagePath, ignoring case; entries without a path are skipped and
        /// a repeated category keeps the last path.
        /// </summary>
        [Obsolete("Use CollectPaintSubmitInfos for full paint submission data.")]
        public static Dictionary<string, string> CollectPaintDrawLocalPaths(Grid gridrootcontent)
        {
            var map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var info in CollectPaintSubmitInfos(gridrootcontent))
            {
                if (!string.IsNullOrWhiteSpace(info.CategoryId) && !string.IsNullOrWhiteSpace(info.LocalImagePath))
                {
                    map[info.CategoryId] = info.LocalImagePath;
                }
            }
            return map;
        }

        /// <summary>
        /// Clears every checker in every panel first, then selects first-level panel 0 and switches
        /// its tab 0 at once with a normal entrance. A null root gives a count of 0, so nothing
        /// happens and selectCat1 is not called.
        /// </summary>
        public static void ResetAllToFirst(Grid gridrootcontent, Action<int> selectCat1)
        {
            int cat1Count = GetCat1PanelCount(gridrootcontent);
            for (int i = 0; i < cat1Count; i++)
            {
                var cat1Panel = GetCat1Panel(gridrootcontent, i);
                if (!TryGetCat1PanelParts(cat1Panel, out _, out _, out var contentHost)) continue;

                int cat2Count = GetCat2PanelCount(contentHost);
                for (int j = 0; j < cat2Count; j++)
                {
                    ResetInputChecker(GetCat2Panel(contentHost, j));
                }
            }

            // Selection waits until every panel is reset, so the panel shown first already has
            // cleared input.
            if (GetCat1PanelCount(gridrootcontent) > 0)
            {
                selectCat1?.Invoke(0);
                if (TryGetCat1PanelParts(GetCat1Panel(gridrootcontent, 0), out var tabStrip, out _, out var contentHost) &&
                    contentHost != null)
                {
                    RequestCat2TabSwitch(
                        contentHost,
                        tabStrip,
                        0,
                        null,
                        deferContent: false,
                        playEntrance: true,
                        forceEntrance: false);
                }
            }
        }
    }
}
