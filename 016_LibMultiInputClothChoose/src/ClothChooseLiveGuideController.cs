/*
 * Runs a step-by-step guide over a two-level category tree: each first-level category holds
 * groups, and a group marked as required must reach a minimum selection count. Completion is read
 * from the live panels under the root grid through ClothChooseRequiredBadgeEvaluator. Each change
 * refreshes the progress bar, the banners and the next button together. Moving between groups goes
 * through callbacks that the page supplies; after a DispatcherTimer delay, a banner typewriter
 * sequence then starts for the group on screen. A generation counter and a phase value let a
 * cancel drop stale timer or typewriter callbacks, and they stop banner refreshes from overwriting
 * a sequence that is running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace Lib.MultiInput.ClothChoose
{
    /// <summary>换装「选择」页：行进引导。</summary>
    internal sealed class ClothChooseLiveGuideController
    {
        /// <summary>
        /// Delays in milliseconds: the pause after a group completes before the done banner, the
        /// wait after a switch before the attention sequence, and the length of the category rail
        /// pulse.
        /// </summary>
        private const int DoneBeforePauseMs = 200;
        private const int GuideAttentionDelayAfterSlideMs = 250;
        private const int RailPulseMs = 900;

        private readonly Grid _gridRootContent;
        private readonly List<Cat1Info> _cat1List;
        private readonly ClothChooseMediaRegistry _mediaRegistry;
        private readonly ClothChooseFlowProgressBar _progressBar;
        private readonly ClothChooseAllCompleteOverlay _overlay;
        /// <summary>
        /// True selects a category through the multi-page callback and switches its tab at once;
        /// false waits for the single-page callback to finish before switching tabs.
        /// </summary>
        private readonly bool _isPageMul;
        private readonly List<Border> _cat1NavBorders;
        private readonly Func<int> _getCat1Index;
        private readonly Func<int> _getCat2Index;
        private readonly Action<int, bool, bool> _selectCat1Mul;
        private readonly Action<int, bool, Action> _selectCat1Single;
        private readonly Action _refreshBadges;
        private readonly Action<bool> _updateNextButtonState;
        private readonly Button _primaryButton;
        /// <summary>
        /// Anchor for the all-complete overlay; when it is unset, the primary button is used.
        /// </summary>
        private FrameworkElement _submitAnchor;
        /// <summary>
        /// Bumped by every cancel and by each sequence start. Delayed done and typewriter callbacks
        /// compare it with the value they captured and return if it has changed.
        /// </summary>
        private int _guideSequenceGen;
        private bool _allCompleteDialogShown;
        private bool _flowCompleteHintActive;
        /// <summary>
        /// In DoneDelay or DoneBanner, UpdateGuideBanners leaves banners alone and selection
        /// changes do not cancel the sequence; Banner likewise protects the guidance typewriter of
        /// the group on screen.
        /// </summary>
        private ClothChooseGuidePhase _phase = ClothChooseGuidePhase.Idle;
        /// <summary>
        /// Last seen selected count per group (category index, group index); Reset clears it.
        /// </summary>
        private readonly Dictionary<(int, int), int> _lastSelectedCounts = new Dictionary<(int, int), int>();

        public void SetSubmitAnchor(FrameworkElement anchor) => _submitAnchor = anchor;

        public ClothChooseLiveGuideController(
            Grid gridRootContent,
            List<Cat1Info> cat1List,
            ClothChooseMediaRegistry mediaRegistry,
            ClothChooseFlowProgressBar progressBar,
            ClothChooseAllCompleteOverlay overlay,
            bool isPageMul,
            List<Border> cat1NavBorders,
            Func<int> getCat1Index,
            Func<int> getCat2Index,
            Action<int, bool, bool> selectCat1Mul,
            Action<int, bool, Action> selectCat1Single,
            Action refreshBadges,
            Action<bool> updateNextButtonState,
            Button primaryButton)
        {
            _gridRootContent = gridRootContent;
            _cat1List = cat1List;
            _mediaRegistry = mediaRegistry;
            _progressBar = progressBar;
            _overlay = overlay;
            _isPageMul = isPageMul;
            _cat1NavBorders = cat1NavBorders;
            _getCat1Index = getCat1Index;
            _getCat2Index = getCat2Index;
            _selectCat1Mul = selectCat1Mul;
            _selectCat1Single = selectCat1Single;
            _refreshBadges = refreshBadges;
            _updateNextButtonState = updateNextButtonState;
            _primaryButton = primaryButton;

            // Closing the overlay switches on the submit hint; see OnOverlayDismissed.
            if (_overlay != null)
                _overlay.Dismissed += OnOverlayDismissed;
        }

        public bool IsEntireFlowComplete() => CountGlobalPending() <= 0;

        /// <summary>
        /// 点击「下一步」：驱动引导推进 / 结果页。
        /// </summary>
        public void HandleNextStepClick(Action onFlowComplete)
        {
            // With no categories there is nothing to guide, so the click goes straight to the
            // completion callback.
            if (_cat1List == null || _cat1List.Count == 0)
            {
                onFlowComplete?.Invoke();
                return;
            }

            int cat1 = _getCat1Index();
            // A negative current index is treated as the first category.
            if (cat1 < 0) cat1 = 0;

            // First preference is an incomplete required group in the current category. Otherwise
            // the guide moves to the next category, even if earlier ones still have gaps; other
            // categories are searched only from the last one.
            if (FindFirstIncompleteSub(cat1) is { } incompleteSub)
            {
                int subIdx = IndexOfSub(cat1, incompleteSub);
                if (!IsCompleteSub(cat1, subIdx))
                {
                    GoToSubWithGuide(cat1, subIdx);
                    return;
                }
            }

            if (cat1 < _cat1List.Count - 1)
            {
                AdvanceToCat1(cat1 + 1);
                return;
            }

            if (IsEntireFlowComplete())
            {
                onFlowComplete?.Invoke();
                return;
            }

            // Example: on the last of three categories with everything there done, but group 1 of
            // category 0 still pending, the search returns (0, 1) and the guide jumps back there.
            var global = FindFirstIncompleteGlobal();
            if (global != null)
                GoToSubWithGuide(global.Cat1Idx, global.Cat2Idx);
        }

        private void GoToSubWithGuide(int cat1Idx, int cat2Idx)
        {
            CancelGuide();
            // Decided before GoToSub changes the selection; the rail pulses only on the multi-page
            // layout and only when the category really changes.
            bool pulseRail = _isPageMul && cat1Idx != _getCat1Index();
            GoToSub(cat1Idx, cat2Idx, pulseRail, animate: true, onComplete: () =>
            {
                SchedulePageAttention(cat1Idx, cat2Idx);
            });
        }

        private void AdvanceToCat1(int cat1Idx)
        {
            // Opens the first incomplete required group of that category, or its first tab when
            // none is pending.
            int cat2Idx = GetVisitCat2Index(cat1Idx);
            GoToSubWithGuide(cat1Idx, cat2Idx);
        }

        private int GetVisitCat2Index(int cat1Idx)
        {
            var incomplete = FindFirstIncompleteSub(cat1Idx);
            return incomplete != null ? IndexOfSub(cat1Idx, incomplete) : 0;
        }

        private IncompleteSubRef FindFirstIncompleteGlobal()
        {
            if (_cat1List == null) return null;
            for (int i = 0; i < _cat1List.Count; i++)
            {
                var sub = FindFirstIncompleteSub(i);
                if (sub != null)
                    return new IncompleteSubRef { Cat1Idx = i, Cat2Idx = IndexOfSub(i, sub) };
            }
            return null;
        }

        /// <summary>
        /// Clearing the count history means the next change in any group assumes that one item was
        /// just added.
        /// </summary>
        public void Reset()
        {
            CancelGuide();
            _allCompleteDialogShown = false;
            _flowCompleteHintActive = false;
            _lastSelectedCounts.Clear();
            _overlay?.Reset();
            ClothChooseSubmitButtonPulse.Stop();
            ClothChooseCat1RailPulse.Stop();
            ClothChooseGuideItemPulse.StopAll();
            UpdateChrome();
        }

        public void CancelGuide()
        {
            // Drops any pending done pause or typewriter callback. Timers from
            // SchedulePageAttention ignore this counter and instead check the selected tab when
            // they fire.
            _guideSequenceGen++;
            _phase = ClothChooseGuidePhase.Idle;
            ClothChooseGuideItemPulse.StopAll();
            StopAllBannerTimers();
        }

        private void StopAllBannerTimers()
        {
            // Cancels the banner timers in every category panel, not only the visible one.
            for (int i = 0; i < ClothChoosePageHelper.GetCat1PanelCount(_gridRootContent); i++)
            {
                if (ClothChoosePageHelper.TryGetCat1PanelParts(
                        ClothChoosePageHelper.GetCat1Panel(_gridRootContent, i),
                        out _, out var banner, out _))
                {
                    banner?.Cancel();
                }
            }
        }

        public void OnContentLoaded()
        {
            // Segments must exist before UpdateChrome marks them done.
            BuildProgressSegments();
            UpdateChrome();
            int cat1 = _getCat1Index();
            int cat2 = _getCat2Index();
            SchedulePageAttention(cat1, cat2);
        }

        public void OnSelectionOrInputChanged()
        {
            // Changes are ignored when the current indices do not point at an existing group.
            if (_cat1List == null) return;
            int cat1 = _getCat1Index();
            int cat2 = _getCat2Index();
            if (cat1 < 0 || cat1 >= _cat1List.Count) return;
            var c1 = _cat1List[cat1];
            if (c1?.children == null || cat2 < 0 || cat2 >= c1.children.Count) return;

            var cat2Info = c1.children[cat2];
            var content = GetCat2Content(cat1, cat2);
            int min = ClothChooseRequiredBadgeEvaluator.GetCat2MinCount(cat2Info);
            int count = ClothChooseRequiredBadgeEvaluator.GetCat2SelectedCount(content);
            // Compares against the last seen count for this group; with none seen yet, assumes one
            // change added one item. Example: min 2, previous 1, count 2 means it just completed;
            // previous 3, count 2 means it was already complete.
            int prevCount = _lastSelectedCounts.TryGetValue((cat1, cat2), out var lastCount) ? lastCount : count - 1;
            // Stored before the checks below, so the next change in this group compares against
            // this count.
            _lastSelectedCounts[(cat1, cat2)] = count;
            bool wasIncomplete = min > 0 && prevCount < min;
            bool nowComplete = min > 0 && count >= min;
            bool isRequired = ClothChooseRequiredBadgeEvaluator.IsCat2Required(cat2Info);
            // Only a required group that crosses from below its minimum to at or above it counts
            // as just completed. Optional groups, and changes inside a group that is already
            // complete, do not count.
            bool justCompleted = isRequired && nowComplete && wasIncomplete;

            // A change that does not complete a group cancels the guide, except while a done
            // sequence is running, so that sequence can still move on to the next group.
            if (!justCompleted && _phase != ClothChooseGuidePhase.DoneDelay
                               && _phase != ClothChooseGuidePhase.DoneBanner)
            {
                CancelGuide();
            }

            _refreshBadges?.Invoke();

            if (justCompleted)
            {
                // The done pause and banner run first; the move to the next group happens only if
                // they finish without a cancel.
                StartDoneSequence(() => OnSubCompleted(cat1, cat2));
                return;
            }

            UpdateChrome();

            // The group on screen is still short of its minimum, so the guidance replays with the
            // updated remaining count.
            if (!nowComplete && IsGuidingSub(cat1, cat2, cat2Info))
                StartGuidanceAttentionSequence(cat1, cat2);
        }

        public void OnCat2TabUserSwitch(int cat1, int cat2)
        {
            CancelGuide();
            _refreshBadges?.Invoke();
            UpdateChrome();
            // A tab index with no matching group gets no attention sequence.
            if (GetCat2Info(cat1, cat2) == null) return;
            SchedulePageAttention(cat1, cat2);
        }

        public void OnCat1UserSwitch(int cat1)
        {
            CancelGuide();
            _refreshBadges?.Invoke();
            UpdateChrome();
            // The target is the first pending group of the new category, or else the current tab.
            // StartPageAttentionSequence acts only if that group is on screen when the timer
            // fires.
            var incomplete = FindFirstIncompleteSub(cat1);
            int cat2 = incomplete != null
                ? IndexOfSub(cat1, incomplete)
                : _getCat2Index();
            SchedulePageAttention(cat1, cat2);
        }

        private void OnOverlayDismissed()
        {
            // After the all-complete overlay closes, the next button is refreshed and the primary
            // button pulses to point at submitting.
            _flowCompleteHintActive = true;
            UpdateNextButtonState();
            if (_primaryButton != null)
                ClothChooseSubmitButtonPulse.Start(_primaryButton);
        }

        private void StartDoneSequence(Action onComplete)
        {
            // The indices are captured now, so the done banner belongs to the group that was just
            // completed even if the selection moves during the pause.
            int cat1 = _getCat1Index();
            int cat2 = _getCat2Index();
            _phase = ClothChooseGuidePhase.DoneDelay;
            int gen = _guideSequenceGen;

            // A cancel during the pause means neither the done banner nor the follow-up runs.
            Schedule(DoneBeforePauseMs, () =>
            {
                if (gen != _guideSequenceGen) return;
                StartDoneReminderSequence(cat1, cat2, onComplete);
            });
        }

        private void StartDoneReminderSequence(int cat1, int cat2, Action onComplete)
        {
            // Bumps the generation so that typewriter callbacks from an earlier guidance sequence
            // can no longer act.
            _guideSequenceGen++;
            int gen = _guideSequenceGen;
            _phase = ClothChooseGuidePhase.DoneBanner;

            var banner = GetGuideBanner(cat1, cat2);
            // Without a banner, the completion is passed on at once so the flow still advances.
            if (banner == null)
            {
                _phase = ClothChooseGuidePhase.Idle;
                onComplete?.Invoke();
                return;
            }

            banner.PlayDoneTypewriter(() =>
            {
                // A cancel while typing skips both the static done text and the onComplete call.
                if (gen != _guideSequenceGen) return;
                _phase = ClothChooseGuidePhase.Idle;
                banner.ShowStatic("本组已完成", 0, null, true);
                onComplete?.Invoke();
            });
        }

        private void StartPageAttentionSequence(int cat1, int cat2)
        {
            // The call arrives by timer; if the user moved to another tab or category in the
            // meantime, the request is dropped.
            if (cat1 != _getCat1Index() || cat2 != _getCat2Index()) return;

            var cat2Info = GetCat2Info(cat1, cat2);
            if (cat2Info == null || !ClothChooseRequiredBadgeEvaluator.IsCat2Required(cat2Info))
            {
                _phase = ClothChooseGuidePhase.Idle;
                UpdateGuideBanners();
                return;
            }

            // A group that is already complete replays the done banner but passes no follow-up, so
            // it does not advance on its own.
            if (IsCompleteSub(cat1, cat2))
            {
                StartDoneReminderSequence(cat1, cat2, null);
                return;
            }

            if (IsGuidingSub(cat1, cat2, cat2Info))
                StartGuidanceAttentionSequence(cat1, cat2);
            else
            {
                _phase = ClothChooseGuidePhase.Idle;
                UpdateGuideBanners();
            }
        }

        // ---------------- 未完成引导 ----------------

        private void StartGuidanceAttentionSequence(int cat1, int cat2)
        {
            var cat2Info = GetCat2Info(cat1, cat2);
            // The group may have been completed or left between scheduling and now; in that case
            // only the banners and item pulses are refreshed.
            if (cat2Info == null || !IsGuidingSub(cat1, cat2, cat2Info))
            {
                _phase = ClothChooseGuidePhase.Idle;
                UpdateGuideBanners();
                ApplyItemPulse();
                return;
            }

            _guideSequenceGen++;
            // The phase is set before UpdateGuideBanners, so that refresh skips this group's
            // banner and leaves it to the typewriter.
            _phase = ClothChooseGuidePhase.Banner;
            UpdateGuideBanners();

            var banner = GetGuideBanner(cat1, cat2);
            if (banner == null)
            {
                // Items is the phase recorded when there is no banner to play.
                _phase = ClothChooseGuidePhase.Items;
                ApplyItemPulse();
                return;
            }

            var badge = ClothChooseRequiredBadgeEvaluator.GetCat2Badge(cat2Info, GetCat2Content(cat1, cat2));
            // Example: minimum 3 with 1 selected gives a remaining count of 2 and the second lead
            // text; with 0 selected, the first lead text is used and the remaining count is 3.
            // Counts above the minimum clamp to 0.
            int remaining = Math.Max(0, badge.Min - badge.Count);
            string lead = badge.Count == 0 ? "请从下面选择" : "请再选择";
            banner.PlayGuideTypewriter(lead, remaining, null, null);
            ApplyItemPulse();
        }

        private void OnSubCompleted(int cat1Idx, int cat2Idx)
        {
            _refreshBadges?.Invoke();
            UpdateChrome();

            // Search order: later required groups in this category, then earlier groups in it,
            // then the next category with a rail pulse. A result from FindNextIncompleteGlobal
            // that lies in another category is not used.
            var nextInCat1 = FindNextIncompleteGlobal(cat1Idx, cat2Idx);
            if (nextInCat1 != null && nextInCat1.Cat1Idx == cat1Idx)
            {
                GoToSub(nextInCat1.Cat1Idx, nextInCat1.Cat2Idx, pulseRail: false, animate: true, onComplete: () =>
                {
                    SchedulePageAttention(nextInCat1.Cat1Idx, nextInCat1.Cat2Idx);
                });
                return;
            }

            if (FindFirstIncompleteSub(cat1Idx) is { } incompleteInCat1)
            {
                int idx = IndexOfSub(cat1Idx, incompleteInCat1);
                if (!IsCompleteSub(cat1Idx, idx))
                {
                    GoToSub(cat1Idx, idx, pulseRail: false, animate: true, onComplete: () =>
                    {
                        SchedulePageAttention(cat1Idx, idx);
                    });
                    return;
                }
            }

            if (cat1Idx < _cat1List.Count - 1)
            {
                int nextCat1 = cat1Idx + 1;
                int cat2 = GetVisitCat2Index(nextCat1);
                GoToSub(nextCat1, cat2, pulseRail: true, animate: true, onComplete: () =>
                {
                    SchedulePageAttention(nextCat1, cat2);
                });
                return;
            }

            // Reached on the last category with nothing left in it. The overlay appears only if no
            // group is pending anywhere; otherwise the view stays where it is.
            if (IsEntireFlowComplete())
                _overlay?.ShowIfNeeded(true, _submitAnchor ?? _primaryButton);
        }

        private void GoToSub(int cat1Idx, int cat2Idx, bool pulseRail, bool animate, Action onComplete)
        {
            if (_isPageMul)
            {
                bool cat1Changed = cat1Idx != _getCat1Index();
                // The rail entry pulses only when the target index has a matching nav border.
                if (cat1Changed && pulseRail && cat1Idx >= 0 && cat1Idx < _cat1NavBorders.Count)
                {
                    ClothChooseCat1RailPulse.Pulse(_cat1NavBorders[cat1Idx], TimeSpan.FromMilliseconds(RailPulseMs));
                }

                if (cat1Changed)
                    _selectCat1Mul?.Invoke(cat1Idx, true, false);

                // Every path ends in the same chain after the tab switch: refresh media sources,
                // badges and chrome, then run onComplete.
                RequestCat2Switch(cat1Idx, cat2Idx, animate, () =>
                {
                    _mediaRegistry?.RefreshSourcesIfEnabled();
                    _refreshBadges?.Invoke();
                    UpdateChrome();
                    onComplete?.Invoke();
                });
                return;
            }

            if (cat1Idx == _getCat1Index())
            {
                RequestCat2Switch(cat1Idx, cat2Idx, animate, () =>
                {
                    _mediaRegistry?.RefreshSourcesIfEnabled();
                    _refreshBadges?.Invoke();
                    UpdateChrome();
                    onComplete?.Invoke();
                });
                return;
            }

            // Single-page layout with a different category: the tab switch waits until the
            // category selection callback finishes.
            _selectCat1Single?.Invoke(cat1Idx, animate, () =>
            {
                RequestCat2Switch(cat1Idx, cat2Idx, animate, () =>
                {
                    _mediaRegistry?.RefreshSourcesIfEnabled();
                    _refreshBadges?.Invoke();
                    UpdateChrome();
                    onComplete?.Invoke();
                });
            });
        }

        private void RequestCat2Switch(int cat1Idx, int cat2Idx, bool animate, Action onComplete)
        {
            if (!ClothChoosePageHelper.TryGetCat1PanelParts(
                    GetCat1Panel(cat1Idx),
                    out var cat2Stack,
                    out _,
                    out var contentHost))
            {
                // Missing panel parts still run onComplete, so the caller's follow-up is not lost.
                onComplete?.Invoke();
                return;
            }

            ClothChoosePageHelper.UpdateCat2TabOpacity(cat2Stack, cat2Idx);
            // No forced entrance: this controller schedules its own attention sequence in the
            // callback.
            ClothChoosePageHelper.SelectCat2Tab(contentHost, cat2Idx, animate, false, onComplete);
        }

        private void UpdateChrome()
        {
            // Every refresh uses this order: progress, banners, item pulses, then the next button.
            UpdateFlowProgress();
            UpdateGuideBanners();
            ApplyItemPulse();
            UpdateNextButtonState();
        }

        private void UpdateNextButtonState()
        {
            bool complete = IsEntireFlowComplete();
            _updateNextButtonState?.Invoke(complete);
            // Leaving the complete state stops the submit pulse that was started after the overlay
            // closed.
            if (!complete)
                ClothChooseSubmitButtonPulse.Stop();
        }

        private void BuildProgressSegments()
        {
            if (_progressBar == null || _cat1List == null) return;
            int total = 0;
            // One segment per required group, in category order; null categories or group lists
            // add none. UpdateFlowProgress must skip exactly the same entries so its running
            // segment index lines up.
            foreach (var c1 in _cat1List)
            {
                if (c1?.children == null) continue;
                foreach (var c2 in c1.children)
                {
                    if (ClothChooseRequiredBadgeEvaluator.IsCat2Required(c2))
                        total++;
                }
            }
            _progressBar.SetSegmentCount(total);
        }

        private void UpdateFlowProgress()
        {
            if (_progressBar == null || _cat1List == null) return;
            int segment = 0;
            for (int i1 = 0; i1 < _cat1List.Count; i1++)
            {
                var c1 = _cat1List[i1];
                if (c1?.children == null) continue;
                var host = GetContentHost(IndexOfCat1(c1));
                for (int i2 = 0; i2 < c1.children.Count; i2++)
                {
                    var c2 = c1.children[i2];
                    if (!ClothChooseRequiredBadgeEvaluator.IsCat2Required(c2))
                        continue;
                    var panel = ClothChoosePageHelper.GetCat2Panel(host, i2);
                    // Example: groups [required, optional, required] and [required] give segments
                    // 0 and 1 for the first category's groups 0 and 2, and segment 2 for the
                    // second category's group 0.
                    _progressBar.SetDone(segment, ClothChooseRequiredBadgeEvaluator.IsCat2Complete(c2, panel));
                    segment++;
                }
            }
        }

        private void UpdateGuideBanners()
        {
            if (_cat1List == null) return;
            int activeCat1 = _getCat1Index();
            // Only indices present in both the panel grid and the category list are visited.
            for (int i1 = 0; i1 < ClothChoosePageHelper.GetCat1PanelCount(_gridRootContent) && i1 < _cat1List.Count; i1++)
            {
                if (!ClothChoosePageHelper.TryGetCat1PanelParts(
                        ClothChoosePageHelper.GetCat1Panel(_gridRootContent, i1),
                        out _,
                        out var banner,
                        out var contentHost))
                    continue;

                // The banners of categories that are not on screen are always hidden.
                if (i1 != activeCat1)
                {
                    banner?.Hide();
                    continue;
                }

                var c1 = _cat1List[i1];
                if (c1?.children == null || c1.children.Count == 0)
                {
                    banner?.Hide();
                    continue;
                }

                int activeCat2 = GetActiveCat2ForCat1(i1);
                if (activeCat2 < 0 || activeCat2 >= c1.children.Count)
                {
                    banner?.Hide();
                    continue;
                }

                var c2 = c1.children[activeCat2];
                if (!ClothChooseRequiredBadgeEvaluator.IsCat2Required(c2))
                {
                    banner?.Hide();
                    continue;
                }

                var panel = ClothChoosePageHelper.GetCat2Panel(contentHost, activeCat2);
                bool done = ClothChooseRequiredBadgeEvaluator.GetCat2Badge(c2, panel).Kind == ClothRequiredBadgeKind.Done;

                // A running done sequence, or the guidance typewriter of this group, owns the
                // banner, so the banner is left as it is.
                if (_phase == ClothChooseGuidePhase.DoneDelay || _phase == ClothChooseGuidePhase.DoneBanner)
                    continue;

                if (_phase == ClothChooseGuidePhase.Banner && IsGuidingSub(i1, activeCat2, c2))
                    continue;

                // A visible banner on a done group switches to the static done text, and a hidden
                // one stays hidden. For an unfinished group, a visible banner is left untouched.
                if (done)
                {
                    if (banner?.Visibility == Visibility.Visible)
                        banner.ShowStatic("本组已完成", 0, null, true);
                    else
                        banner?.Hide();
                }
                else if (banner?.Visibility != Visibility.Visible)
                    banner?.Hide();
            }
        }

        private void ApplyItemPulse()
        {
            // Only clears pulses; no item pulse is started here.
            ClothChooseGuideItemPulse.StopAll();
        }

        private ClothChooseLiveGuideBanner GetActiveGuideBanner()
        {
            int cat1 = _getCat1Index();
            int cat2 = _getCat2Index();
            return GetGuideBanner(cat1, cat2);
        }

        private ClothChooseLiveGuideBanner GetGuideBanner(int cat1, int cat2)
        {
            var panel = GetCat1Panel(cat1);
            if (!ClothChoosePageHelper.TryGetCat1PanelParts(panel, out _, out var banner, out _))
                return null;
            return banner;
        }

        /// <summary>
        /// True only for the group on screen when that group is required and not yet complete.
        /// </summary>
        private bool IsGuidingSub(int cat1Idx, int cat2Idx, Cat2Info cat2)
            => cat1Idx == _getCat1Index()
               && cat2Idx == _getCat2Index()
               && cat2 != null
               && ClothChooseRequiredBadgeEvaluator.IsCat2Required(cat2)
               && !ClothChooseRequiredBadgeEvaluator.IsCat2Complete(cat2, GetCat2Content(cat1Idx, cat2Idx));

        private int CountGlobalPending()
            => ClothChooseRequiredBadgeEvaluator.CountGlobalPending(_gridRootContent, _cat1List);

        private Cat2Info FindFirstIncompleteSub(int cat1Idx)
        {
            if (_cat1List == null || cat1Idx < 0 || cat1Idx >= _cat1List.Count)
                return null;
            var c1 = _cat1List[cat1Idx];
            if (c1?.children == null) return null;
            foreach (var c2 in c1.children)
            {
                if (!ClothChooseRequiredBadgeEvaluator.IsCat2Required(c2))
                    continue;
                int idx = c1.children.IndexOf(c2);
                var panel = GetCat2Content(cat1Idx, idx);
                if (!ClothChooseRequiredBadgeEvaluator.IsCat2Complete(c2, panel))
                    return c2;
            }
            return null;
        }

        /// <summary>
        /// fromCat1 must be a valid index, because it is read without a bounds check. Groups at or
        /// before fromCat2 in that category are skipped; the search covers later groups, then later
        /// categories, then earlier ones.
        /// </summary>
        private IncompleteSubRef FindNextIncompleteGlobal(int fromCat1, int fromCat2)
        {
            if (_cat1List == null) return null;

            var c1 = _cat1List[fromCat1];
            if (c1?.children != null)
            {
                for (int i2 = fromCat2 + 1; i2 < c1.children.Count; i2++)
                {
                    var c2 = c1.children[i2];
                    if (!ClothChooseRequiredBadgeEvaluator.IsCat2Required(c2))
                        continue;
                    if (!ClothChooseRequiredBadgeEvaluator.IsCat2Complete(c2, GetCat2Content(fromCat1, i2)))
                        return new IncompleteSubRef { Cat1Idx = fromCat1, Cat2Idx = i2 };
                }
            }

            for (int i1 = fromCat1 + 1; i1 < _cat1List.Count; i1++)
            {
                var sub = FindFirstIncompleteSub(i1);
                if (sub != null)
                    return new IncompleteSubRef { Cat1Idx = i1, Cat2Idx = IndexOfSub(i1, sub) };
            }

            for (int i1 = 0; i1 < fromCat1; i1++)
            {
                var sub = FindFirstIncompleteSub(i1);
                if (sub != null)
                    return new IncompleteSubRef { Cat1Idx = i1, Cat2Idx = IndexOfSub(i1, sub) };
            }

            return null;
        }

        private int IndexOfSub(int cat1Idx, Cat2Info sub)
        {
            // Out-of-range categories and missing group lists give 0.
            if (_cat1List == null || cat1Idx < 0 || cat1Idx >= _cat1List.Count)
                return 0;
            var c1 = _cat1List[cat1Idx];
            var children = c1?.children;
            return children != null ? children.IndexOf(sub) : 0;
        }

        private int IndexOfCat1(Cat1Info cat1) => _cat1List?.IndexOf(cat1) ?? -1;

        /// <summary>
        /// Categories that are not on screen are treated as showing their first tab.
        /// </summary>
        private int GetActiveCat2ForCat1(int cat1Idx)
            => cat1Idx == _getCat1Index() ? _getCat2Index() : 0;

        private Grid GetCat1Panel(int cat1Idx) => ClothChoosePageHelper.GetCat1Panel(_gridRootContent, cat1Idx);

        private Grid GetContentHost(int cat1Idx)
        {
            if (!ClothChoosePageHelper.TryGetCat1PanelParts(GetCat1Panel(cat1Idx), out _, out _, out var host))
                return null;
            return host;
        }

        private Cat2Info GetCat2Info(int cat1, int cat2)
        {
            if (_cat1List == null || cat1 < 0 || cat1 >= _cat1List.Count) return null;
            var c1 = _cat1List[cat1];
            var children = c1?.children;
            return children != null && cat2 >= 0 && cat2 < children.Count ? children[cat2] : null;
        }

        private FrameworkElement GetCat2Content(int cat1, int cat2)
            => ClothChoosePageHelper.GetCat2Panel(GetContentHost(cat1), cat2);

        /// <summary>
        /// Optional groups never count as complete here, even when they are filled.
        /// </summary>
        private bool IsCompleteSub(int cat1Idx, int cat2Idx)
        {
            var c2 = GetCat2Info(cat1Idx, cat2Idx);
            return c2 != null
                   && ClothChooseRequiredBadgeEvaluator.IsCat2Required(c2)
                   && ClothChooseRequiredBadgeEvaluator.IsCat2Complete(c2, GetCat2Content(cat1Idx, cat2Idx));
        }

        /// <summary>
        /// The default delay lets a tab or category slide finish before the attention sequence
        /// starts.
        /// </summary>
        private void SchedulePageAttention(int cat1, int cat2, int ms = GuideAttentionDelayAfterSlideMs)
        {
            Schedule(ms, () => StartPageAttentionSequence(cat1, cat2));
        }

        private void Schedule(int ms, Action action)
        {
            // A one-shot timer on the calling thread's dispatcher: it is stopped on the first
            // tick, so the action runs once. It cannot be cancelled, so callers rely on the
            // generation counter or the tab check.
            var timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(ms) };
            timer.Tick += (_, __) =>
            {
                timer.Stop();
                action?.Invoke();
            };
            timer.Start();
        }

        /// <summary>
        /// Position of a group, as a category index plus a group index.
        /// </summary>
        private sealed class IncompleteSubRef
        {
            public int Cat1Idx;
            public int Cat2Idx;
        }
    }
}
