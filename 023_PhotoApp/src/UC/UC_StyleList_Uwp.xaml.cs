/*
 * Shows a list of image files as a four-slot carousel on the UWP Composition layer, with a front
 * centre slot, left and right slots and a hidden back slot. init_pho, ScrollToItem and the Goto
 * buttons set _currentIndex, clear the slot mapping and call UpdateVisuals_Mul. UpdateVisuals_Mul
 * picks a routine by list size; that routine loads images into the slots, starts 800 ms move,
 * scale and fade animations, rotates which SpriteVisual plays which role, and then steps
 * _currentIndex. Swipes, wheel turns and taps on the side slots do not animate directly; they
 * raise a named external event through System.UI_INST.do_events. The _curr fields and
 * _currentIndex must stay in step: every routine rotates both together.
 */
using PhotoApp.Enums;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.UI.Composition;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;

namespace PhotoApp.UC
{
    public partial class UC_StyleList_Uwp : Grid
    {
        /// <summary>
        /// Creates every visual, brush and animation this control uses; it must be set before any
        /// update or animation method runs.
        /// </summary>
        private Compositor _compositor;
        /// <summary>
        /// Container whose child order sets the z-order; the update routines move the visual that
        /// becomes the centre to the top of it.
        /// </summary>
        private ContainerVisual _root;
        /// <summary>
        /// The four base visuals below are fixed for the life of the control, while the matching
        /// _curr fields track which of them holds each slot at the moment.
        /// </summary>
        private SpriteVisual _centerVisual;
        private SpriteVisual _centerBackVisual;
        private SpriteVisual _leftVisual;
        private SpriteVisual _rightVisual;
        /// <summary>
        /// Image file paths, indexed by _currentIndex; every pointer handler reads its Count, so
        /// init_pho must set it before input arrives.
        /// </summary>
        private List<String> _imageList;
        /// <summary>
        /// Index in _imageList of the image in the centre slot once an update finishes, kept in
        /// 0..Count-1 by adding Count before each modulo.
        /// </summary>
        private int _currentIndex;
        /// <summary>
        /// Pointer position at the last press, the origin for measuring swipe distance.
        /// </summary>
        private Point pt_mousedown = new Point(0, 0);
        /// <summary>
        /// True between a press and either release or the first swipe that crosses the threshold.
        /// </summary>
        private bool mosue_down = false;
        /// <summary>
        /// Current slot roles; a null _centerBackVisual_curr marks the mapping as reset, so the
        /// next update reassigns the base visuals and reloads all four images.
        /// </summary>
        private SpriteVisual _centerVisual_curr;
        private SpriteVisual _centerBackVisual_curr;
        private SpriteVisual _leftVisual_curr;
        private SpriteVisual _rightVisual_curr;
        /// <summary>
        /// Holds the control's width and height, which CreateSpriteVisual uses to size and place
        /// the visuals.
        /// </summary>
        private uiitem_base uiitem_base;
        /// <summary>
        /// Control-space centre that the tap hit rectangles are measured from.
        /// </summary>
        private double centerX;
        private double centerY;
        /// <summary>
        /// Unscaled side of a slot; multiplied by scaleShow for the centre slot and by scaleHide
        /// for the others, both in hit testing and in the scale animations.
        /// </summary>
        private float baseSize;
        private float scaleShow;
        private float scaleHide;
        private float margintop;
        /// <summary>
        /// Slot positions passed as the Offset start and end values of every switch animation, and
        /// also used as offsets from centerX/centerY when hit testing.
        /// </summary>
        private System.Numerics.Vector3 posCenter;
        private System.Numerics.Vector3 posCenterBack;
        private System.Numerics.Vector3 posleft;
        private System.Numerics.Vector3 posright;


        /// <summary>
        /// Turns a horizontal drag into one page step: once the pointer is more than 30 units left
        /// or right of the press point, the flag is cleared so one press yields at most one step.
        /// </summary>
        private void UC_StyleList_Uwp_PointerMoved(object sender, PointerRoutedEventArgs e)
        {
            try
            {
                if (_imageList.Count <= 1)
                    return;
                if (mosue_down == true)
                {
                    var pt = e.GetCurrentPoint(this).Position;
                    // Only the X distance counts; vertical movement never triggers a step.
                    if (Math.Abs(pt.X - pt_mousedown.X) > 30)
                    {
                        mosue_down = false;
                        PageOperateType opt_result = PageOperateType.None;
                        // Dragging right gives Pre and dragging left gives Next, e.g. a press at X
                        // 200 and a move to X 240 gives Pre.
                        if (pt.X > pt_mousedown.X)
                            opt_result = PageOperateType.Pre;
                        else
                            opt_result = PageOperateType.Next;
                        // The step is raised as an external event and not animated here.
                        trigger_item_change(opt_result);
                    }
                }
            }
            catch (System.Exception ex)
            {
                System.Loger.error(ex);
            }
        }

        /// <summary>
        /// Ends a possible swipe; both branches clear the flag.
        /// </summary>
        private void UC_StyleList_Uwp_PointerReleased(object sender, PointerRoutedEventArgs e)
        {
            if (_imageList.Count <= 1)
                return;
            if (mosue_down == true)
            {
                mosue_down = false;
            }
            else
                mosue_down = false;
        }

        /// <summary>
        /// Starts a swipe only when there are at least two images, recording the press point
        /// relative to this control.
        /// </summary>
        private void UC_StyleList_Uwp_PointerPressed(object sender, PointerRoutedEventArgs e)
        {
            if (_imageList.Count <= 1)
                return;
            mosue_down = true;
            pt_mousedown = e.GetCurrentPoint(this).Position;
        }

        /// <summary>
        /// A positive wheel delta gives Pre; zero or negative gives Next.
        /// </summary>
        private void UC_StyleList_Uwp_PointerWheelChanged(object sender, PointerRoutedEventArgs e)
        {
            try
            {
                var pt = e.GetCurrentPoint(this);
                var pprops = pt.Properties;
                int delta = pprops.MouseWheelDelta;
                if (delta > 0)
                {
                    trigger_item_change(PageOperateType.Pre);
                }
                else
                {
                    trigger_item_change(PageOperateType.Next);
                }
            }
            catch (System.Exception ex)
            {
                System.Loger.error(ex);
            }
        }

        /// <summary>
        /// Sends one external event named for the direction through System.UI_INST.do_events; None
        /// sends nothing.
        /// </summary>
        private void trigger_item_change(PageOperateType opt_result)
        {
            try
            {
                if (opt_result != PageOperateType.None)
                {
                    // The name starts as the Next variant and is switched only for Pre.
                    var s = "style-fastkey-slt-next-ingroup";
                    if (opt_result == PageOperateType.Pre)
                        s = "style-fastkey-slt-pre-ingroup";
                    // The payload is a list with one condition_event_info holding one
                    // do_event_info of type event_ext that carries the chosen name.
                    System.UI_INST.do_events(new List<System.condition_event_info>()
                    {
                        new System.condition_event_info()
                        {
                            events = new List<System.do_event_info>()
                            {
                                new System.do_event_info()
                                {
                                    do_event = System.eventtype.event_ext,
                                    event_ext_name = s
                                }
                            }
                        }
                    });
                }
            }
            catch (System.Exception ex)
            {
                System.Loger.error(ex);
            }
        }


        private void UC_StyleList_Uwp_Unloaded(object sender, RoutedEventArgs e)
        {
        }
        
        /// <summary>
        /// Hit-tests a tap against square rectangles built around each slot; a tap inside the left
        /// slot raises Pre, inside the right slot raises Next, and any other tap does nothing.
        /// </summary>
        private void HitTestRect_Tapped(object sender, TappedRoutedEventArgs e)
        {
            try
            {
                var pos = e.GetPosition(this);
                // Each rectangle is centred at (centerX + slot X, centerY + slot Y) with side
                // baseSize times the slot scale; e.g. centerX 450, posleft.X -300, baseSize 300
                // and scaleHide 0.7 give a left slot from X 45 to 255.
                Rect rectCenterFront = new Rect(
                    centerX + (posCenter.X) - (baseSize * scaleShow)/2,
                    centerY + (posCenter.Y) - (baseSize * scaleShow)/2,
                    baseSize * scaleShow,
                    baseSize * scaleShow
                );
                Rect rectCenterBack = new Rect(
                    centerX + (posCenterBack.X) - (baseSize * scaleHide)/2,
                    centerY + (posCenterBack.Y) - (baseSize * scaleHide)/2,
                    baseSize * scaleHide,
                    baseSize * scaleHide
                );

                Rect rectLeft = new Rect(
                    centerX + (posleft.X) - (baseSize * scaleHide)/2,
                    centerY + (posleft.Y) - (baseSize * scaleHide)/2,
                    baseSize * scaleHide,
                    baseSize * scaleHide
                );

                Rect rectRight = new Rect(
                    centerX + (posright.X) - (baseSize * scaleHide)/2,
                    centerY + (posright.Y) - (baseSize * scaleHide)/2,
                    baseSize * scaleHide,
                    baseSize * scaleHide
                );

                // Left is checked first, so a point inside both side rectangles gives Pre.
                if (rectLeft.Contains(pos))
                {
                    trigger_item_change(PageOperateType.Pre);
                }
                else if (rectRight.Contains(pos))
                {
                    trigger_item_change(PageOperateType.Next);
                }
            }
            catch (System.Exception ex)
            {
                System.Loger.error(ex);
            }
        }


        /// <summary>
        /// Centres the first image by placing the last one in the centre and then running one Next
        /// step.
        /// </summary>
        private async void Button_Click_Goto_First(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_imageList.Count == 0)
                    return;
                // With 5 images the index becomes 4; the reload puts 4 in the centre, 0 on the
                // right, 1 at the back and 3 on the left, and the Next step moves 0 to the centre.
                _currentIndex = _imageList.Count - 1;
                _centerVisual_curr = null;
                _centerBackVisual_curr = null;
                _leftVisual_curr = null;
                _rightVisual_curr = null;
                // The slot mapping was reset above, so this call reloads all images before
                // animating.
                await UpdateVisuals_Mul(PageOperateType.Next);
            }
            catch (System.Exception ex)
            {
                System.Loger.error(ex);
            }
        }

        private async void Button_Click_Goto_Pre(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_imageList.Count == 0)
                    return;
                await UpdateVisuals_Mul(PageOperateType.Pre);
            }
            catch (System.Exception ex)
            {
                System.Loger.error(ex);
            }
        }

        private async void Button_Click_Goto_Next(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_imageList.Count == 0)
                    return;
                await UpdateVisuals_Mul(PageOperateType.Next);
            }
            catch (System.Exception ex)
            {
                System.Loger.error(ex);
            }
        }

        /// <summary>
        /// Centres the last image by starting one position earlier and running one Next step.
        /// </summary>
        private async void Button_Click_Goto_Last(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_imageList.Count == 0)
                    return;
                // With 5 images this gives 3, and the Next step leaves 4 in the centre.
                _currentIndex = _imageList.Count-2;
                // Wraps the value into range; with one image, -1 becomes 0.
                _currentIndex = (_currentIndex + _imageList.Count) % _imageList.Count;
                _centerVisual_curr = null;
                _centerBackVisual_curr = null;
                _leftVisual_curr = null;
                _rightVisual_curr = null;
                await UpdateVisuals_Mul(PageOperateType.Next);
            }
            catch (System.Exception ex)
            {
                System.Loger.error(ex);
            }
        }

        /// <summary>
        /// Takes a new file list and shows it; with the default -1 the first image ends in the
        /// centre, otherwise the image after p_sltIdx does, because one Next step always runs after
        /// the load.
        /// </summary>
        internal async Task init_pho(List<String> filelst, int p_sltIdx = -1)
        {
            try
            {
                _imageList = filelst;
                // -1 followed by the Next step centres index 0; an empty list gives -1 here, but
                // UpdateVisuals_Mul then returns without drawing.
                if (p_sltIdx == -1)
                {
                    _currentIndex = _imageList.Count - 1;
                }
                else
                    _currentIndex = p_sltIdx;
                _centerVisual_curr = null;
                _centerBackVisual_curr = null;
                _leftVisual_curr = null;
                _rightVisual_curr = null;
                // Reloads all slots because the mapping was reset above; exceptions, including a
                // null filelst, are logged and not rethrown.
                await UpdateVisuals_Mul(PageOperateType.Next);
                
            }
            catch (System.Exception ex)
            {
                System.Loger.error(ex);
            }
        }

        /// <summary>
        /// Brings the 1-based item sltno to the centre: neighbours of the current index get one
        /// animated step, any other target resets the slots and loads around it.
        /// </summary>
        internal async Task ScrollToItem(int sltno)
        {
            try
            {
                if (_imageList.Count == 0)
                    return;
                // Converts to 0-based; out-of-range values are ignored.
                var targetIndex = sltno - 1;
                if (targetIndex >= 0 && targetIndex < _imageList.Count)
                {
                    if (targetIndex == _currentIndex)
                        return;
                    // The neighbour checks do not wrap, so a target at index Count-1 while the
                    // current index is 0 takes the reload path.
                    if (targetIndex == _currentIndex - 1)
                    {
                        await UpdateVisuals_Mul(PageOperateType.Pre);
                        return;
                    }
                    else if (targetIndex == _currentIndex + 1)
                    {
                        await UpdateVisuals_Mul(PageOperateType.Next);
                        return;
                    }
                    else
                    {
                        // Starts one before the target because the Next step below adds one; e.g.
                        // with 5 images, sltno 4 gives target 3, so the index is set to 2 and ends
                        // at 3.
                        targetIndex--;
                        targetIndex = (targetIndex + _imageList.Count) % _imageList.Count;
                        _currentIndex = targetIndex;

                        _centerVisual_curr = null;
                        _centerBackVisual_curr = null;
                        _leftVisual_curr = null;
                        _rightVisual_curr = null;
                        await UpdateVisuals_Mul(PageOperateType.Next);
                    }
                }
            }
            catch (System.Exception ex)
            {
                System.Loger.error(ex);
            }
        }

        /// <summary>
        /// Dispatches by list size to the one-, two-, three- or four-or-more-image routine; a null
        /// or empty list draws nothing.
        /// </summary>
        private async Task UpdateVisuals_Mul(PageOperateType pageOperateType)
        {
            try
            {
                if (_imageList == null || _imageList.Count == 0)
                    return;
                if (_imageList.Count == 1)
                {
                    await UpdateVisuals_1(pageOperateType);
                }
                else if (_imageList.Count == 2)
                {
                    await UpdateVisuals_2(pageOperateType);
                }
                else if (_imageList.Count == 3)
                {
                    await UpdateVisuals_3(pageOperateType);
                }
                else
                {
                    await UpdateVisuals_4(pageOperateType);
                }
            }
            catch (System.Exception ex)
            {
                System.Loger.error(ex);
            }
        }

        /// <summary>
        /// Handles four or more images: all four slots show images, and each step brings a side
        /// image to the centre while the back slot is refilled for the side it is moving to.
        /// </summary>
        private async Task UpdateVisuals_4(PageOperateType pageOperateType)
        {
            try
            {
                if (_imageList.Count == 0)
                    return;
                // After a reset the base visuals take their default roles and get the images at
                // current, current+1 (right), current+2 (back) and current-1 (left).
                if (_centerBackVisual_curr == null)
                {
                    _centerVisual_curr = _centerVisual;
                    _centerBackVisual_curr = _centerBackVisual;
                    _leftVisual_curr = _leftVisual;
                    _rightVisual_curr = _rightVisual;
                    await UpdateVisual(_centerVisual_curr, (_currentIndex + _imageList.Count) % _imageList.Count);
                    await UpdateVisual(_rightVisual_curr, (_currentIndex + 1 + _imageList.Count) % _imageList.Count);
                    await UpdateVisual(_centerBackVisual_curr, (_currentIndex + 2 + _imageList.Count) % _imageList.Count);
                    await UpdateVisual(_leftVisual_curr, (_currentIndex - 1 + _imageList.Count) % _imageList.Count);
                }
                // Groups the animations started below in one scoped batch, closed by batch.End().
                var batch = _compositor.CreateScopedBatch(CompositionBatchTypes.Animation);
                float opacityShow = 1f;
                float opacityHide = 0.7f;
                // Any direction other than Pre, including None, is treated as Next.
                if (pageOperateType == PageOperateType.Pre)
                {
                    // The back visual is moving to the left slot, so it gets the image that will
                    // be left of the new centre, current-2.
                    await UpdateVisual(_centerBackVisual_curr, (_currentIndex - 2 + _imageList.Count) % _imageList.Count);

                    // Removing and re-inserting at the top draws the incoming centre image above
                    // the others while they cross.
                    _root.Children.Remove(_leftVisual_curr);
                    _root.Children.InsertAtTop(_leftVisual_curr);

                    // Centre goes right, back goes left, left comes to the centre and right fades
                    // to 0 opacity at the back.
                    CreateSwitchAnimation(_centerVisual_curr, posCenter, posright, scaleShow, scaleHide, opacityShow, opacityHide);
                    CreateSwitchAnimation(_centerBackVisual_curr, posCenterBack, posleft, scaleHide, scaleHide, opacityHide, opacityHide);
                    CreateSwitchAnimation(_leftVisual_curr, posleft, posCenter, scaleHide, scaleShow, opacityHide, opacityShow);
                    CreateSwitchAnimation(_rightVisual_curr, posright, posCenterBack, scaleHide, scaleHide, opacityHide, 0f);
                    var _centerVisual_curr_tmp = _centerVisual_curr;
                    var _centerBackVisual_curr_tmp = _centerBackVisual_curr;
                    var _leftVisual_curr_tmp = _leftVisual_curr;
                    var _rightVisual_curr_tmp = _rightVisual_curr;

                    // Rotates the roles to match the moves just started, so the next step animates
                    // from the positions these visuals end at.
                    _centerVisual_curr = _leftVisual_curr_tmp;
                    _centerBackVisual_curr = _rightVisual_curr_tmp;
                    _leftVisual_curr = _centerBackVisual_curr_tmp;
                    _rightVisual_curr = _centerVisual_curr_tmp;

                    // With 5 images and index 0 this gives 4.
                    _currentIndex = (_currentIndex - 1 + _imageList.Count) % _imageList.Count;

                }
                else
                {
                    // The back visual is moving to the right slot, so it gets current+2, which
                    // will be right of the new centre.
                    await UpdateVisual(_centerBackVisual_curr, (_currentIndex + 2 + _imageList.Count) % _imageList.Count);
                    _root.Children.Remove(_rightVisual_curr);
                    _root.Children.InsertAtTop(_rightVisual_curr);
                    CreateSwitchAnimation(_centerVisual_curr, posCenter, posleft, scaleShow, scaleHide, opacityShow, opacityHide);
                    CreateSwitchAnimation(_centerBackVisual_curr, posCenterBack, posright, scaleHide, scaleHide, opacityHide, opacityHide);
                    CreateSwitchAnimation(_leftVisual_curr, posleft, posCenterBack, scaleHide, scaleHide, opacityHide, 0f);
                    CreateSwitchAnimation(_rightVisual_curr, posright, posCenter, scaleHide, scaleShow, opacityHide, opacityShow);
                    var _centerVisual_curr_tmp = _centerVisual_curr;
                    var _centerBackVisual_curr_tmp = _centerBackVisual_curr;
                    var _leftVisual_curr_tmp = _leftVisual_curr;
                    var _rightVisual_curr_tmp = _rightVisual_curr;

                    // Mirror of the Pre rotation: right becomes centre, left becomes back, centre
                    // becomes left and back becomes right.
                    _centerVisual_curr = _rightVisual_curr_tmp;
                    _centerBackVisual_curr = _leftVisual_curr_tmp;
                    _leftVisual_curr = _centerVisual_curr_tmp;
                    _rightVisual_curr = _centerBackVisual_curr_tmp;
                    _currentIndex = (_currentIndex + 1 + _imageList.Count) % _imageList.Count;
                }

                // Closes the batch after all four animations have started.
                batch.End();
            }
            catch (System.Exception ex)
            {
                System.Loger.error(ex);
            }
        }



        /// <summary>
        /// Handles three images: the back slot stays empty and transparent, and the three shown
        /// visuals rotate without reloading, since the side images are already the right ones after
        /// a turn.
        /// </summary>
        private async Task UpdateVisuals_3(PageOperateType pageOperateType)
        {
            try
            {
                if (_imageList.Count == 0)
                    return;
                if (_centerBackVisual_curr == null)
                {
                    _centerVisual_curr = _centerVisual;
                    _centerBackVisual_curr = _centerBackVisual;
                    _leftVisual_curr = _leftVisual;
                    _rightVisual_curr = _rightVisual;
                    await UpdateVisual(_centerVisual_curr, (_currentIndex + _imageList.Count) % _imageList.Count);
                    await UpdateVisual(_rightVisual_curr, (_currentIndex + 1 + _imageList.Count) % _imageList.Count);
                    // Index -1 leaves the back visual with no brush.
                    await UpdateVisual(_centerBackVisual_curr, -1);
                    await UpdateVisual(_leftVisual_curr, (_currentIndex - 1 + _imageList.Count) % _imageList.Count);
                }
                var batch = _compositor.CreateScopedBatch(CompositionBatchTypes.Animation);
                float opacityShow = 1f;
                float opacityHide = 0.7f;
                if (pageOperateType == PageOperateType.Pre)
                {
                    _root.Children.Remove(_leftVisual_curr);
                    _root.Children.InsertAtTop(_leftVisual_curr);
                    CreateSwitchAnimation(_centerVisual_curr, posCenter, posright, scaleShow, scaleHide, opacityShow, opacityHide);
                    // The back visual is animated in place at 0 opacity so it stays invisible.
                    CreateSwitchAnimation(_centerBackVisual_curr, posCenterBack, posCenterBack, scaleHide, scaleHide, 0f, 0f);
                    CreateSwitchAnimation(_leftVisual_curr, posleft, posCenter, scaleHide, scaleShow, opacityHide, opacityShow);
                    // Right moves to left; with 3 images the old right image (current+1) equals
                    // the new left image (new current-1).
                    CreateSwitchAnimation(_rightVisual_curr, posright, posleft, scaleHide, scaleHide, opacityHide, opacityHide);
                    var _centerVisual_curr_tmp = _centerVisual_curr;
                    var _leftVisual_curr_tmp = _leftVisual_curr;
                    var _rightVisual_curr_tmp = _rightVisual_curr;

                    _centerVisual_curr = _leftVisual_curr_tmp;
                    // Three-way rotation matching the animations: left becomes centre, right
                    // becomes left and centre becomes right.
                    _leftVisual_curr = _rightVisual_curr_tmp;
                    _rightVisual_curr = _centerVisual_curr_tmp;
                    _currentIndex = (_currentIndex - 1 + _imageList.Count) % _imageList.Count;

                }
                else
                {
                    _root.Children.Remove(_rightVisual_curr);
                    _root.Children.InsertAtTop(_rightVisual_curr);
                    CreateSwitchAnimation(_centerVisual_curr, posCenter, posleft, scaleShow, scaleHide, opacityShow, opacityHide);
                    CreateSwitchAnimation(_centerBackVisual_curr, posCenterBack, posCenterBack, scaleHide, scaleHide, 0f, 0f);
                    // Left moves to right; e.g. index 0 has 2 on the left, and after the step
                    // index 1 has 2 on the right.
                    CreateSwitchAnimation(_leftVisual_curr, posleft, posright, scaleHide, scaleHide, opacityHide, opacityHide);
                    CreateSwitchAnimation(_rightVisual_curr, posright, posCenter, scaleHide, scaleShow, opacityHide, opacityShow);
                    var _centerVisual_curr_tmp = _centerVisual_curr;
                    var _leftVisual_curr_tmp = _leftVisual_curr;
                    var _rightVisual_curr_tmp = _rightVisual_curr;

                    _centerVisual_curr = _rightVisual_curr_tmp;
                    _leftVisual_curr = _centerVisual_curr_tmp;
                    // Step Next; with 3 images and index 2 this wraps to 0.
                    _rightVisual_curr = _leftVisual_curr_tmp;
                    _currentIndex = (_currentIndex + 1 + _imageList.Count) % _imageList.Count;
                }

                batch.End();
            }
            catch (System.Exception ex)
            {
                System.Loger.error(ex);
            }
        }

        /// <summary>
        /// Handles two images: the direction is ignored and every step swaps the centre and left
        /// visuals, since with two items one step either way shows the other image.
        /// </summary>
        private async Task UpdateVisuals_2(PageOperateType pageOperateType)
        {
            try
            {
                if (_imageList.Count == 0)
                    return;
                if (_centerBackVisual_curr == null)
                {
                    _centerVisual_curr = _centerVisual;
                    _centerBackVisual_curr = _centerBackVisual;
                    _leftVisual_curr = _leftVisual;
                    _rightVisual_curr = _rightVisual;
                    await UpdateVisual(_centerVisual_curr, (_currentIndex + _imageList.Count) % _imageList.Count);
                    // Right and back get no image and stay at 0 opacity through every step.
                    await UpdateVisual(_rightVisual_curr, -1);
                    await UpdateVisual(_centerBackVisual_curr, -1);
                    await UpdateVisual(_leftVisual_curr, (_currentIndex - 1 + _imageList.Count) % _imageList.Count);
                }
                var batch = _compositor.CreateScopedBatch(CompositionBatchTypes.Animation);
                float opacityShow = 1f;
                float opacityHide = 0.7f;
                // Centre and left trade positions, scales and opacities.
                CreateSwitchAnimation(_centerVisual_curr, posCenter, posleft, scaleShow, scaleHide, opacityShow, opacityHide);
                CreateSwitchAnimation(_centerBackVisual_curr, posCenterBack, posCenterBack, scaleHide, scaleHide, 0f, 0f);
                CreateSwitchAnimation(_leftVisual_curr, posleft, posCenter, scaleHide, scaleShow, opacityHide, opacityShow);
                // The right visual scales from hide to show size but stays at 0 opacity, so it is
                // never seen.
                CreateSwitchAnimation(_rightVisual_curr, posright, posright, scaleHide, scaleShow, 0f, 0f);
                var _centerVisual_curr_tmp = _centerVisual_curr;
                var _centerBackVisual_curr_tmp = _centerBackVisual_curr;
                var _leftVisual_curr_tmp = _leftVisual_curr;
                var _rightVisual_curr_tmp = _rightVisual_curr;

                // Only centre and left roles swap; back and right keep theirs.
                _centerVisual_curr = _leftVisual_curr_tmp;
                _leftVisual_curr = _centerVisual_curr_tmp;
                // Adding one with two images also equals subtracting one, so the index matches
                // either direction.
                _currentIndex = (_currentIndex + 1 + _imageList.Count) % _imageList.Count;
                batch.End();
            }
            catch (System.Exception ex)
            {
                System.Loger.error(ex);
            }
        }

        /// <summary>
        /// Handles a single image: only the centre visual shows it, every other slot is empty at 0
        /// opacity, and a step leaves the roles unchanged.
        /// </summary>
        private async Task UpdateVisuals_1(PageOperateType pageOperateType)
        {
            try
            {
                if (_imageList.Count == 0)
                    return;
                if (_centerBackVisual_curr == null)
                {
                    _centerVisual_curr = _centerVisual;
                    _centerBackVisual_curr = _centerBackVisual;
                    _leftVisual_curr = _leftVisual;
                    _rightVisual_curr = _rightVisual;
                    await UpdateVisual(_centerVisual_curr, (_currentIndex + _imageList.Count) % _imageList.Count);
                    await UpdateVisual(_rightVisual_curr, -1);
                    await UpdateVisual(_centerBackVisual_curr, -1);
                    await UpdateVisual(_leftVisual_curr, -1);
                }
                var batch = _compositor.CreateScopedBatch(CompositionBatchTypes.Animation);
                float opacityShow = 1f;
                float opacityHide = 0.7f;
                // Centre animates from its slot to the same slot at full size and opacity, so the
                // picture stays still.
                CreateSwitchAnimation(_centerVisual_curr, posCenter, posCenter, scaleShow, scaleShow, opacityShow, opacityShow);
                CreateSwitchAnimation(_centerBackVisual_curr, posCenterBack, posCenterBack, scaleHide, scaleHide, 0f, 0f);
                CreateSwitchAnimation(_leftVisual_curr, posleft, posleft, scaleHide, scaleShow, 0f, 0f);
                CreateSwitchAnimation(_rightVisual_curr, posright, posright, scaleHide, scaleShow, 0f, 0f);
                var _centerVisual_curr_tmp = _centerVisual_curr;
                var _centerBackVisual_curr_tmp = _centerBackVisual_curr;
                var _leftVisual_curr_tmp = _leftVisual_curr;
                var _rightVisual_curr_tmp = _rightVisual_curr;

                _centerVisual_curr = _centerVisual_curr_tmp;
                _centerBackVisual_curr = _centerBackVisual_curr_tmp;
                _leftVisual_curr = _leftVisual_curr_tmp;
                _rightVisual_curr = _rightVisual_curr_tmp;
                // With one image the modulo always gives 0.
                _currentIndex = (_currentIndex + 1 + _imageList.Count) % _imageList.Count;
                batch.End();
            }
            catch (System.Exception ex)
            {
                System.Loger.error(ex);
            }
        }

        /// <summary>
        /// Starts three 800 ms key-frame animations on the visual, for Offset, uniform Scale and
        /// Opacity, each going from the given start value to the target; starting one replaces any
        /// animation already running on that property.
        /// </summary>
        private void CreateSwitchAnimation(SpriteVisual visual, System.Numerics.Vector3 fromPosition, 
            System.Numerics.Vector3 targetPosition, float fromScale, float targetScale, float fromOpacity, float targetOpacity)
        {
            try
            {
                // One duration is shared by all three so position, size and fade finish together.
                int time_int = 800;
                var offsetAnimation = _compositor.CreateVector3KeyFrameAnimation();
                offsetAnimation.InsertKeyFrame(0f, fromPosition);
                offsetAnimation.InsertKeyFrame(1f, targetPosition);
                offsetAnimation.Duration = TimeSpan.FromMilliseconds(time_int);

                var scaleAnimation = _compositor.CreateVector3KeyFrameAnimation();
                // A Vector3 built from one float scales X, Y and Z equally.
                scaleAnimation.InsertKeyFrame(0f, new System.Numerics.Vector3(fromScale));
                scaleAnimation.InsertKeyFrame(1f, new System.Numerics.Vector3(targetScale));
                scaleAnimation.Duration = TimeSpan.FromMilliseconds(time_int);

                var opacityAnimation = _compositor.CreateScalarKeyFrameAnimation();
                opacityAnimation.InsertKeyFrame(0f, fromOpacity);
                opacityAnimation.InsertKeyFrame(1f, targetOpacity);
                opacityAnimation.Duration = TimeSpan.FromMilliseconds(time_int);

                // Property names must match the Composition visual properties exactly or the call
                // throws, and the exception is logged.
                visual.StartAnimation("Offset", offsetAnimation);
                visual.StartAnimation("Scale", scaleAnimation);
                visual.StartAnimation("Opacity", opacityAnimation);
            }
            catch (System.Exception ex)
            {
                System.Loger.error(ex);
            }
        }

        /// <summary>
        /// Reads only the translation row (M41, M42, M43) of the visual's TransformMatrix; Offset
        /// and any running animation are not included.
        /// </summary>
        private System.Numerics.Vector3 GetCurrentPosition(SpriteVisual visual)
        {
            // 获取当前变换矩阵
            var transformMatrix = visual.TransformMatrix;

            // 从变换矩阵中提取平移部分
            return new System.Numerics.Vector3(transformMatrix.M41, transformMatrix.M42, transformMatrix.M43);
        }

        /// <summary>
        /// Builds a transparent square visual one third of the control width across, scaled about
        /// its middle and translated so that a position of (0, 0) centres it in the control.
        /// </summary>
        private SpriteVisual CreateSpriteVisual(System.Numerics.Vector3 position, float scale = 1f)
        {
            try
            {
                var visual = _compositor.CreateSpriteVisual();
                var windowsize = uiitem_base.width;
                // Height equals width, so the visual is square whatever the control height.
                float width = (float)windowsize / 3;
                float height = width;
                visual.Size = new System.Numerics.Vector2(width, height);
                // A centre point in the middle makes Scale grow and shrink the visual about its
                // centre instead of its top-left corner.
                visual.CenterPoint = new System.Numerics.Vector3(width / 2, height / 2, 0);
                visual.Scale = new System.Numerics.Vector3(scale);

                // 计算窗口中心
                float centerX = (float)uiitem_base.width / 2;
                // Position X and Y count in half widths of the visual; e.g. width 900 and height
                // 600 give a 300 side, and position (-1, 0, 0) puts its top-left at (150, 150).
                float centerY = (float)uiitem_base.height / 2;
                // 创建偏移矩阵
                var matrix = System.Numerics.Matrix4x4.CreateTranslation(
                    centerX - width / 2 + position.X * (width / 2), 
                    centerY - width / 2 + position.Y * (width / 2), 
                    position.Z);

                // 设置 TransformMatrix
                visual.TransformMatrix = matrix;

                // 设置初始背景透明
                var brushs = _compositor.CreateColorBrush(Windows.UI.Colors.Transparent); // 初始为透明
                // A transparent brush shows nothing until UpdateVisual gives it an image.
                visual.Brush = brushs;
                return visual;
            }
            catch (System.Exception ex)
            {
                System.Loger.error(ex);
                return null;
            }

        }

        /// <summary>
        /// Builds a perspective projection from a vertical field of view in degrees; with row
        /// vectors a point at depth -near maps to depth -1 and one at -far to +1, and w becomes -z.
        /// </summary>
        System.Numerics.Matrix4x4 CreatePerspectiveMatrix(float fieldOfView, float aspectRatio, float nearPlane, float farPlane)
        {
            try
            {
                // fieldOfView * PI / 360 is half the angle in radians; 90 degrees gives tan 45 =
                // 1, so f = 1.
                float f = 1.0f / (float)Math.Tan(fieldOfView * Math.PI / 360);
                // Negative whenever nearPlane is less than farPlane.
                float rangeInv = 1.0f / (nearPlane - farPlane);

                float scaleX = f / aspectRatio;
                float scaleY = f;
                float scaleZ = (farPlane + nearPlane) * rangeInv;
                float perspectiveA = -1;
                float perspectiveB = 2.0f * farPlane * nearPlane * rangeInv;

                // Laid out in row-vector order: -1 in row 3, column 4 copies -z into w, and
                // perspectiveB in row 4, column 3 adds the depth offset.
                return new System.Numerics.Matrix4x4(
                    scaleX, 0, 0, 0,
                    0, scaleY, 0, 0,
                    0, 0, scaleZ, perspectiveA,
                    0, 0, perspectiveB, 0);
            }
            catch (System.Exception ex)
            {
                System.Loger.error(ex);
                return default;
            }
        }


        /// <summary>
        /// Same as the overload with a scale, but leaves Scale at its default; a call with only a
        /// position resolves to this overload because C# prefers the one without an optional
        /// parameter.
        /// </summary>
        private SpriteVisual CreateSpriteVisual(System.Numerics.Vector3 position)
        {
            try
            {
                var visual = _compositor.CreateSpriteVisual();
                var windowsize = uiitem_base.width;
                float width = (float)windowsize / 3;
                float height = width;
                visual.Size = new System.Numerics.Vector2(width, height);
                visual.CenterPoint = new System.Numerics.Vector3(width / 2, height / 2, 0);

                // 计算窗口中心
                float centerX = (float)uiitem_base.width / 2;
                float centerY = (float)uiitem_base.height / 2;

                // 创建偏移矩阵
                var matrix = System.Numerics.Matrix4x4.CreateTranslation(
                    centerX - width / 2 + position.X * (width / 2),
                    centerY - width / 2 + position.Y * (width / 2),
                    position.Z);

                // 设置 TransformMatrix
                visual.TransformMatrix = matrix;

                // 设置初始背景透明
                var brushs = _compositor.CreateColorBrush(Windows.UI.Colors.Transparent); // 初始为透明
                visual.Brush = brushs;
                return visual;
            }
            catch (System.Exception ex)
            {
                System.Loger.error(ex);
                return null;
            }

        }
        /// <summary>
        /// Replaces the visual's brush with one showing _imageList[index]; an index outside the
        /// list leaves the visual with no brush, which is how the empty slots are made.
        /// </summary>
        private async Task UpdateVisual(SpriteVisual visual, int index)
        {
            try
            {
                // The old brush is disposed before loading, so a failed load leaves the visual
                // blank, not showing the previous image.
                if (visual.Brush != null)
                {
                    visual.Brush.Dispose(); // 释放旧的 Brush 资源
                    visual.Brush = null;   // 清除引用
                }
                if (index >= 0 && index < _imageList.Count)
                {
                    var filedir = _imageList[index];
                    // Throws if the path cannot be opened; the catch below logs it and the visual
                    // stays blank.
                    var file = await Windows.Storage.StorageFile.GetFileFromPathAsync(filedir);
                    // StartLoadFromUri returns at once and decodes in the background, so the image
                    // can appear shortly after the animation starts.
                    LoadedImageSurface loadedSurface = LoadedImageSurface.StartLoadFromUri(new Uri(file.Path));
                    var surfaceBrush = _compositor.CreateSurfaceBrush(loadedSurface);
                    surfaceBrush.Stretch = CompositionStretch.Uniform;

                    // Opacity is chosen by which base visual this is, not by the slot it currently
                    // holds; the switch animations then set opacity from their own key frames.
                    float opacity = visual == _leftVisual || visual == _rightVisual ? 0.7f : 1f;

                    visual.Brush = surfaceBrush;
                    visual.Opacity = opacity;
                    file = null;
                    loadedSurface = null;
                    surfaceBrush = null;
                }
            }
            catch (Exception ex)
            {
                Loger.error($"Error loading image: {ex}");
            }
        }

        /// <summary>
        /// Disposes and detaches the visual's brush; a null visual or a missing brush does nothing.
        /// </summary>
        private void CleanupVisual(SpriteVisual visual)
        {
            if (visual?.Brush != null)
            {
                visual.Brush.Dispose();
                visual.Brush = null;
            }
        }
    }
    }
