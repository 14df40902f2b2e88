/*
 * Computes and renders required-field progress for a two-level cloth selection page, along with
 * helpers for deferring tab switches and presenting media. The evaluator takes each second-level
 * item's minimum from its data, which is either a select group's minimum or the number of forced
 * inputs. It takes the current count from the matching panel control. It then rolls these into
 * per-item and per-category badge states, a global pending count and Chinese hint strings. Panels
 * are matched to data by index, walking only as far as both the panel count and the data list
 * reach. The factory builds circular badges that stay collapsed until ApplyState receives a
 * non-None state, the deferral helper keeps per-host timer state in the host's Tag, and the media
 * presenter wraps rounded video or GIF controls and retries playback on dispatcher timers.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;

namespace Lib.MultiInput.ClothChoose
{
    // ClothChoose 必填项的"角标 + 引导横幅"渲染与统计工具集。
    // 只包含渲染/计算/布局连接，不依赖具体业务(如 DisplayElements 等)。

    internal sealed class ClothRequiredBadgeState
    {
        /// <summary>
        /// Defaults to None, so a freshly created state hides the badge in ApplyState; only
        /// Required and Done make it visible.
        /// </summary>
        public ClothRequiredBadgeKind Kind { get; set; } = ClothRequiredBadgeKind.None;
        /// <summary>
        /// For an item, the number already chosen or filled; for a category, the sum over its
        /// required items only. A Done badge shows this number as its text.
        /// </summary>
        public int Count { get; set; }
        /// <summary>
        /// The required minimum: per item it comes from GetCat2MinCount, and per category it is the
        /// sum of the required items' minimums.
        /// </summary>
        public int Min { get; set; }
        /// <summary>
        /// Set only by GetCat1Badge: the number of required items in the category that are still
        /// below their minimum.
        /// </summary>
        public int Pending { get; set; }
    }

    internal static class ClothChooseRequiredBadgeEvaluator
    {
        /// <summary>
        /// An item is required whenever its minimum is above zero; a null item or an unrecognised
        /// content type gives a minimum of 0, so the item is optional.
        /// </summary>
        public static bool IsCat2Required(Cat2Info cat2)
        {
            return GetCat2MinCount(cat2) > 0;
        }

        public static int GetCat2MinCount(Cat2Info cat2)
        {
            if (cat2?.cat_content is SelectGroup selectGroup)
            {
                // A minimum at or below zero clamps to 0, which makes the item optional.
                return selectGroup.MinSltCount > 0 ? selectGroup.MinSltCount : 0;
            }

            if (cat2?.cat_content is InputGroup inputGroup)
            {
                // For input groups the minimum is the number of children flagged force_input; for
                // example, three inputs with two forced give 2, and a null child list gives 0.
                return inputGroup.ele_childs?.Count(item => item.force_input) ?? 0;
            }

            return 0;
        }

        public static int GetCat2SelectedCount(FrameworkElement content)
        {
            // The count comes from the panel control itself: large views report selections and
            // input views report filled required fields. Any other control, or null when no panel
            // exists, counts as 0.
            if (content is UC_ClothItem_ViewLarge viewLarge)
            {
                return viewLarge.GetSltCount();
            }

            if (content is UC_ClothItem_Input input)
            {
                return input.GetRequiredFilledCount();
            }

            return 0;
        }

        public static bool IsCat2Complete(Cat2Info cat2, FrameworkElement content)
        {
            var min = GetCat2MinCount(cat2);
            // Optional items are complete at once, without asking the panel.
            if (min <= 0) return true;
            return GetCat2SelectedCount(content) >= min;
        }

        public static ClothRequiredBadgeState GetCat2Badge(Cat2Info cat2, FrameworkElement content)
        {
            var min = GetCat2MinCount(cat2);
            // Optional items get a None state, which ApplyState turns into a hidden badge.
            if (min <= 0)
            {
                return new ClothRequiredBadgeState { Kind = ClothRequiredBadgeKind.None };
            }

            var count = GetCat2SelectedCount(content);
            // Reaching the minimum exactly is enough for Done: with min 2, a count of 2 gives
            // Done, while a count of 1 gives Required with Count 1 and Min 2.
            return new ClothRequiredBadgeState
            {
                Kind = count >= min ? ClothRequiredBadgeKind.Done : ClothRequiredBadgeKind.Required,
                Count = count,
                Min = min
            };
        }

        public static ClothRequiredBadgeState GetCat1Badge(Cat1Info cat1, Grid contentHost)
        {
            // A null category, child list or host yields None rather than an error.
            if (cat1?.children == null || contentHost == null)
            {
                return new ClothRequiredBadgeState { Kind = ClothRequiredBadgeKind.None };
            }

            var totalSelected = 0;
            var totalMin = 0;
            var pending = 0;
            var hasRequired = false;
            for (var i = 0; i < cat1.children.Count; i++)
            {
                var cat2 = cat1.children[i];
                if (!IsCat2Required(cat2)) continue;
                hasRequired = true;
                // Panels are looked up by the same index as the data. When the host has fewer
                // panels, content is null, which counts as 0 selected and so leaves the item
                // pending.
                var content = i < ClothChoosePageHelper.GetCat2PanelCount(contentHost)
                    ? ClothChoosePageHelper.GetCat2Panel(contentHost, i)
                    : null;
                // Only required items feed the totals. Example: items with minimums 2 and 1 and
                // selections 2 and 0 give Count 2, Min 3 and Pending 1, so the category is
                // Required.
                totalMin += GetCat2MinCount(cat2);
                totalSelected += GetCat2SelectedCount(content);
                if (!IsCat2Complete(cat2, content)) pending++;
            }

            // A category with no required items gets None even when it has children, so its badge
            // stays hidden.
            if (!hasRequired)
            {
                return new ClothRequiredBadgeState { Kind = ClothRequiredBadgeKind.None };
            }

            // Done depends on pending being zero, not on Count reaching Min, because extra picks
            // in one item cannot make up for another item that is short.
            return new ClothRequiredBadgeState
            {
                Kind = pending == 0 ? ClothRequiredBadgeKind.Done : ClothRequiredBadgeKind.Required,
                Count = totalSelected,
                Min = totalMin,
                Pending = pending
            };
        }

        public static int CountGlobalPending(Grid gridrootcontent, List<Cat1Info> cat1List)
        {
            if (gridrootcontent == null || cat1List == null) return 0;
            var pending = 0;
            // The walk stops at the shorter of the panel list and the data list. A panel whose
            // parts cannot be read is skipped and contributes no pending items.
            for (var i = 0; i < ClothChoosePageHelper.GetCat1PanelCount(gridrootcontent) && i < cat1List.Count; i++)
            {
                if (!ClothChoosePageHelper.TryGetCat1PanelParts(ClothChoosePageHelper.GetCat1Panel(gridrootcontent, i), out _, out _, out var child)) continue;
                var cat1 = cat1List[i];
                if (cat1?.children == null) continue;
                // The inner bound is likewise the smaller of the data children and the item panels
                // in the category's child host.
                for (var j = 0; j < cat1.children.Count && j < ClothChoosePageHelper.GetCat2PanelCount(child); j++)
                {
                    var cat2 = cat1.children[j];
                    if (!IsCat2Required(cat2)) continue;
                    var content = ClothChoosePageHelper.GetCat2Panel(child, j);
                    // Each incomplete required item adds exactly one, however many picks it lacks.
                    if (!IsCat2Complete(cat2, content)) pending++;
                }
            }
            return pending;
        }

        public static string BuildCat2HintText(Cat2Info cat2, FrameworkElement content)
        {
            var state = GetCat2Badge(cat2, content);
            // None maps to the optional hint that tells the user the item can be skipped.
            if (state.Kind == ClothRequiredBadgeKind.None)
            {
                return "选填，可直接跳过";
            }
            if (state.Kind == ClothRequiredBadgeKind.Done)
            {
                return $"已选 {state.Count} 项（要求至少 {state.Min} 项）";
            }
            // Missing never goes below zero; for example, min 3 with count 1 gives 2 missing.
            var missing = Math.Max(0, state.Min - state.Count);
            return $"请至少选择 {state.Min} 项 · 已选 {state.Count} 项 · 还差 {missing} 项";
        }

        public static string BuildFooterHintText(Grid gridrootcontent, List<Cat1Info> cat1List)
        {
            // Zero pending, which includes the case of a null grid or list, produces the all-done
            // text.
            var pendingCount = CountGlobalPending(gridrootcontent, cat1List);
            if (pendingCount > 0)
            {
                return $"尚有 {pendingCount} 处必填未完成";
            }
            return "全部必填已完成";
        }

        /// <summary>
        /// 「未完成明细」行列表，每条为「大类 · 小项：缺失说明」。
        /// </summary>
        public static List<string> BuildPendingDetailLines(Grid gridrootcontent, List<Cat1Info> cat1List)
        {
            var lines = new List<string>();
            if (gridrootcontent == null || cat1List == null) return lines;

            for (var i = 0; i < ClothChoosePageHelper.GetCat1PanelCount(gridrootcontent) && i < cat1List.Count; i++)
            {
                if (!ClothChoosePageHelper.TryGetCat1PanelParts(ClothChoosePageHelper.GetCat1Panel(gridrootcontent, i), out _, out _, out var child)) continue;
                var cat1 = cat1List[i];
                if (cat1?.children == null) continue;

                // Only required items that are still incomplete produce a line, in category order
                // and then item order.
                for (var j = 0; j < cat1.children.Count && j < child.Children.Count; j++)
                {
                    var cat2 = cat1.children[j];
                    if (!IsCat2Required(cat2)) continue;

                    var content = ClothChoosePageHelper.GetCat2Panel(child, j);
                    if (IsCat2Complete(cat2, content)) continue;

                    // Blank names are replaced with placeholder labels so that every line keeps
                    // the category · item form.
                    var cat1Name = string.IsNullOrWhiteSpace(cat1.cat_name) ? "未命名分类" : cat1.cat_name;
                    var cat2Name = string.IsNullOrWhiteSpace(cat2.cat_name) ? "未命名项目" : cat2.cat_name;
                    lines.Add($"{cat1Name} · {cat2Name}：{BuildCat2DetailText(cat2, content)}");
                }
            }

            return lines;
        }

        /// <summary>
        /// 构造运行时校验提示（短文案）。
        /// 能定位到具体 Tab + 小项时填充 Message；其余情况 Message 为空。
        /// </summary>
        public static ClothChooseValidationNoticeInfo BuildValidationNotice(
            Grid gridrootcontent,
            List<Cat1Info> cat1List,
            int focusCat1Idx,
            int focusCat2Idx)
        {
            string message;

            // Locating needs a non-null grid and list, and a first-level index inside both the
            // panel count and the list.
            var canLocate = gridrootcontent != null
                            && cat1List != null
                            && focusCat1Idx >= 0
                            && focusCat1Idx < ClothChoosePageHelper.GetCat1PanelCount(gridrootcontent)
                            && focusCat1Idx < cat1List.Count;

            // The second-level index is checked against the data children, and the panel-part
            // lookup must also succeed before GetCat2Panel is called.
            if (canLocate
                && cat1List[focusCat1Idx]?.children != null
                && focusCat2Idx >= 0
                && focusCat2Idx < cat1List[focusCat1Idx].children.Count
                && ClothChoosePageHelper.TryGetCat1PanelParts(ClothChoosePageHelper.GetCat1Panel(gridrootcontent, focusCat1Idx), out _, out _, out var child))
            {
                var cat2 = cat1List[focusCat1Idx].children[focusCat2Idx];
                var content = ClothChoosePageHelper.GetCat2Panel(child, focusCat2Idx);
                // The message is built from the counts whether or not the item is required or
                // already complete, and missing is clamped at zero.
                message = BuildShortValidationMessage(cat2, content);
            }
            else
            {
                // Any failed check leaves Message as an empty string rather than null.
                message = string.Empty;
            }

            return new ClothChooseValidationNoticeInfo
            {
                Message = message
            };
        }

        public static string FormatNoticeMessage(ClothChooseValidationNoticeInfo info)
        {
            // A null info and a null message both give an empty string, so callers can show the
            // result directly.
            return info?.Message ?? string.Empty;
        }

        private static string BuildShortValidationMessage(Cat2Info cat2, FrameworkElement content)
        {
            var min = GetCat2MinCount(cat2);
            var selected = GetCat2SelectedCount(content);
            var missing = Math.Max(0, min - selected);
            return $"至少选 {min} 项，已选 {selected} 项，还差 {missing} 项";
        }

        private static string BuildCat2DetailText(Cat2Info cat2, FrameworkElement content)
        {
            // Select groups reuse the item hint text, so the detail matches the hint shown for
            // that item elsewhere.
            if (cat2?.cat_content is SelectGroup)
            {
                return BuildCat2HintText(cat2, content);
            }

            if (cat2?.cat_content is InputGroup inputGroup)
            {
                // Input groups report filled over required, for example 1/3; a panel that is not
                // an input view counts as 0 filled.
                var requiredCount = inputGroup.ele_childs?.Count(item => item.force_input) ?? 0;
                var filledRequired = content is UC_ClothItem_Input input ? input.GetRequiredFilledCount() : 0;
                return $"请完成必填输入（已完成 {filledRequired}/{requiredCount}）";
            }

            return "请完成必填内容";
        }
    }

    internal static class ClothChooseRequiredBadgeFactory
    {
        /// <summary>
        /// FindBadge matches this Tag to tell the badge apart from the icon in the same host.
        /// </summary>
        internal const string BadgeTag = "cloth-required-badge";
        public const double Cat1BadgeSize = 32;
        public const double Cat2BadgeSize = 22;

        public static Border CreateBadgeHost(double size, bool isCat1)
        {
            var badgeText = new TextBlock
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                FontWeight = Windows.UI.Text.FontWeights.Bold,
                Foreground = new SolidColorBrush(Windows.UI.Colors.White),
                FontSize = isCat1 ? 14 : 11,
                Text = "!"
            };

            // Second-level badges are pulled up by 2 and in by 14 from the right; first-level
            // badges sit flush in the corner.
            var marginTop = isCat1 ? 0.0 : -2.0;
            var marginRight = isCat1 ? 0.0 : 14.0;
            // A corner radius of half the size makes the border a circle. The badge starts
            // collapsed and ignores hits, so it stays hidden until ApplyState and never blocks
            // taps on the icon below it.
            var badge = new Border
            {
                Tag = BadgeTag,
                Width = size,
                MinWidth = size,
                Height = size,
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Top,
                Margin = new Thickness(0, marginTop, marginRight, 0),
                CornerRadius = new CornerRadius(size / 2),
                BorderBrush = new SolidColorBrush(Windows.UI.Colors.White),
                BorderThickness = new Thickness(isCat1 ? 2.5 : 2.0),
                Background = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 239, 68, 68)),
                Visibility = Visibility.Collapsed,
                IsHitTestVisible = false,
                Child = badgeText
            };

            return badge;
        }

        public static void ApplyState(Border badge, ClothRequiredBadgeState state, bool isActive = true)
        {
            if (badge == null)
            {
                return;
            }

            // A null state is treated like None and hides the badge.
            if (state == null || state.Kind == ClothRequiredBadgeKind.None)
            {
                badge.Visibility = Visibility.Collapsed;
                return;
            }

            badge.Visibility = Visibility.Visible;
            // Opacity is reset to 1 every time the badge is shown.
            badge.Opacity = 1;
            // isActive picks the brighter fill and a white border; inactive badges get darker
            // fills and a grey border, for both Required and Done.
            if (state.Kind == ClothRequiredBadgeKind.Required)
            {
                badge.Background = new SolidColorBrush(isActive ? Windows.UI.Color.FromArgb(255, 239, 68, 68) : Windows.UI.Color.FromArgb(255, 127, 29, 29));
                badge.BorderBrush = new SolidColorBrush(isActive ? Windows.UI.Colors.White : Windows.UI.Color.FromArgb(255, 107, 114, 128));
            }
            else
            {
                badge.Background = new SolidColorBrush(isActive ? ClothChooseAccentColors.SuccessGreenBright : Windows.UI.Color.FromArgb(255, 22, 101, 52));
                badge.BorderBrush = new SolidColorBrush(isActive ? Windows.UI.Colors.White : Windows.UI.Color.FromArgb(255, 107, 114, 128));
            }

            // Required badges show "!", while Done badges show the count, for example "3".
            if (badge.Child is TextBlock textBlock)
            {
                textBlock.Text = state.Kind == ClothRequiredBadgeKind.Required
                    ? "!"
                    : state.Count.ToString();
            }
        }

        // 图片是整张贴纸图导致内部留白，无法靠尺寸纠正位置；用整体变暗(Opacity)区分
        // 已选/未选：已选(高亮) = 不透明，未选(未选中/低亮色) = 变暗。
        public static void ApplyIconDimming(Grid iconHost, bool isActive)
        {
            // This relies on the icon being the first child, which holds because WrapIconWithBadge
            // adds the icon before the badge.
            if (iconHost == null || iconHost.Children.Count == 0) return;
            iconHost.Children[0].Opacity = isActive ? 1.0 : 0.4;
        }

        public static Border FindBadge(Panel host)
        {
            if (host == null) return null;
            foreach (var child in host.Children)
            {
                // Only a Border whose Tag equals BadgeTag matches. The first match wins, and null
                // is returned when none is found.
                if (child is Border border && BadgeTag.Equals(border.Tag as string))
                {
                    return border;
                }
            }
            return null;
        }

        public static Grid WrapIconWithBadge(FrameworkElement icon, double badgeSize, bool isCat1)
        {
            var grid = new Grid
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            // Adding the icon first puts it at index 0 for ApplyIconDimming and draws the badge on
            // top of it.
            grid.Children.Add(icon);
            grid.Children.Add(CreateBadgeHost(badgeSize, isCat1));
            return grid;
        }
    }

    internal static class ClothChooseTabSwitchDefer
    {
        public const int ContentSwitchDelayMs = 20;

        /// <summary>
        /// Per-host state: Generation identifies the latest request, and only the timer tick from
        /// that request may run the pending action.
        /// </summary>
        private sealed class DeferState
        {
            public int Generation;
            public Windows.UI.Xaml.DispatcherTimer Timer;
            public Action PendingAction;
        }

        public static void Schedule(FrameworkElement host, Action applyContentSwitch)
        {
            if (host == null || applyContentSwitch == null)
            {
                return;
            }

            // The state lives in host.Tag, and a Tag holding anything else is replaced, so this
            // helper owns the host's Tag.
            var state = GetOrCreateState(host);
            // Bumping the generation and stopping the old timer before creating a new one
            // collapses rapid calls into one: three calls within 20 ms run only the last action.
            state.Generation++;
            var gen = state.Generation;
            StopTimer(state);
            state.PendingAction = applyContentSwitch;
            state.Timer = new Windows.UI.Xaml.DispatcherTimer { Interval = TimeSpan.FromMilliseconds(ContentSwitchDelayMs) };
            state.Timer.Tick += (s, e) =>
            {
                StopTimer(state);
                // A tick whose captured generation is older than the current one does nothing.
                if (gen != state.Generation)
                {
                    return;
                }
                // The action is cleared before it runs, so each Schedule invokes it at most once.
                var action = state.PendingAction;
                state.PendingAction = null;
                action?.Invoke();
            };
            state.Timer.Start();
        }

        public static void Cancel(FrameworkElement host)
        {
            if (host == null) return;
            // Cancel only stops the timer. PendingAction stays stored until the next Schedule
            // overwrites it, and the generation is unchanged.
            if (host.Tag is DeferState state)
            {
                StopTimer(state);
            }
        }

        private static DeferState GetOrCreateState(FrameworkElement host)
        {
            if (host.Tag is DeferState existing)
            {
                return existing;
            }

            var state = new DeferState();
            host.Tag = state;
            return state;
        }

        private static void StopTimer(DeferState state)
        {
            // Setting Timer to null after stopping it lets StopTimer be called repeatedly without
            // effect.
            if (state?.Timer == null) return;
            state.Timer.Stop();
            state.Timer = null;
        }
    }

    internal static class ClothChooseMediaPresenter
    {
        /// 统一的媒体内容构建器：FillClip 直接返回圆角视频控件；其余模式外包一层 Grid 并留出内边距。
        /// registry 非空时使用预创建池化 MediaElement，未传入时退回 new Control 路径（单会话兼容）。
        public static FrameworkElement Create(
            string mediaPath,
            double availW, double availH, double innerPad,
            MediaDisplayMode mode,
            double cornerRadius,
            ClothChooseMediaRegistry registry = null)
        {
            // Passing a registry makes the video control use pooled, pre-created media elements.
            var preCreated = registry != null;

            // FillClip（封面图）：UC 自身设置外层外框边框圆角 + 内部 Clip，直接返回。
            // 优先使用传入的 cornerRadius；未传时回退到默认圆角 32。
            var ucCornerRadius = cornerRadius > 0 ? cornerRadius : 32;
            var uc = new UC_RoundedVideoView(mediaPath, availW, availH,
                ucCornerRadius, mode,
                preCreated, registry);
            if (mode == MediaDisplayMode.FillClip)
                return uc;

            // Contain / Center：Grid 撑满外框内部区域(availW×availH)，
            // 视频置于 Grid 中，四周留边 = 外层外框可见。
            var contentGrid = new Grid
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
            };
            // Padding is applied as the control's margin inside a stretched grid, which insets the
            // control by innerPad on every side.
            uc.Margin = new Thickness(innerPad);
            contentGrid.Children.Add(uc);
            return contentGrid;
        }

        /// 视频到尾自动回到起点继续播放（复用同一媒体）。源为空时不播放。
        public static void AttachLoopingPlayback(MediaElement me)
        {
            // Each call subscribes another handler, so call it once per element. me is used
            // without a null check.
            me.MediaEnded += (s, e) =>
            {
                if (me.Source == null) return;
                try
                {
                    me.Position = TimeSpan.Zero; // 回到视频起始帧
                    me.Play();
                }
                catch { /* 播放失败或卸载竞态：忽略，不影响主流程 */ }
            };
        }

        /// 仅在有源、可见且处于暂停/停止状态时尝试播放。
        internal static void TryPlayVideo(MediaElement me)
        {
            if (me == null || me.Source == null) return;
            if (me.Visibility != Visibility.Visible) return;
            try
            {
                var state = me.CurrentState;
                // Only Paused or Stopped elements are started; elements in any other state, such
                // as Opening, Buffering or Playing, are left alone.
                if (state == Windows.UI.Xaml.Media.MediaElementState.Paused
                    || state == Windows.UI.Xaml.Media.MediaElementState.Stopped)
                {
                    me.Play();
                }
            }
            catch { /* 视频编解码可能因窗口隐藏/最小化挂起，忽略 */ }
        }

        /// 比 TryPlayVideo 更积极的播放检查：除立即尝试外，
        /// 还会定时重试（应对 MediaElement 初始化延迟导致的状态滞后）。
        internal static void RequestPlayVideo(MediaElement me)
        {
            if (me == null) return;
            TryPlayVideo(me);
            // Retries begin at attempt 1 and run on 150 ms timers, in addition to the immediate
            // try.
            SchedulePlayRetry(me, 1);
        }

        private static void SchedulePlayRetry(MediaElement me, int attempt)
        {
            // Attempts run from 1 to 8, so there are at most eight ticks, about 1.2 s in total; a
            // missing source stops retrying at once.
            if (me == null || me.Source == null || attempt > 8) return;
            var timer = new Windows.UI.Xaml.DispatcherTimer { Interval = TimeSpan.FromMilliseconds(150) };
            timer.Tick += (s, e) =>
            {
                // Each timer is one-shot: it stops on its first tick, and every retry creates a
                // new timer.
                timer.Stop();
                // Each tick re-checks source and visibility, since either may change during the
                // 150 ms wait.
                if (me.Source == null || me.Visibility != Visibility.Visible) return;
                try
                {
                    // A Paused or Stopped element is started and retrying ends. Any state other
                    // than Playing, such as Opening or Buffering, schedules the next attempt up to
                    // the eighth, and Playing ends the retries.
                    var state = me.CurrentState;
                    if (state == Windows.UI.Xaml.Media.MediaElementState.Paused
                        || state == Windows.UI.Xaml.Media.MediaElementState.Stopped)
                    {
                        me.Play();
                    }
                    else if (state != Windows.UI.Xaml.Media.MediaElementState.Playing && attempt < 8)
                    {
                        SchedulePlayRetry(me, attempt + 1);
                    }
                }
                catch { }
            };
            timer.Start();
        }

        // ── GIF 元素构建 ──

        /// 构建 GIF 播放控件：布局与 Create 的非 FillClip 路径对称。
        /// 未传 cornerRadius 时使用默认圆角 32，保证 GIF/Video 外框圆角统一。
        public static FrameworkElement CreateGif(string filePath,
            double availW, double availH, double innerPad, double cornerRadius,
            ClothChooseMediaRegistry registry = null)
        {
            var ucCornerRadius = cornerRadius > 0 ? cornerRadius : 32;
            // The last argument is true only when no registry is passed; with a registry, the
            // control is also registered under its file path.
            var gifControl = new UC_RoundedGifView(filePath,
                availW, availH, ucCornerRadius, registry == null);
            registry?.RegisterGif(gifControl, filePath);

            var contentGrid = new Grid
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
            };
            // Uses the same inset layout as the non-FillClip path of Create, so GIF and video
            // content line up inside the same frame.
            gifControl.Margin = new Thickness(innerPad);
            contentGrid.Children.Add(gifControl);
            return contentGrid;
        }
    }
}
