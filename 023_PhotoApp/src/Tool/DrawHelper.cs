/*
 * Keeps the undo and redo history of drawing operations as two static lists of DrawOperateInfo
 * records and applies them to the elements on screen. The Check_AddOperate_* methods record an
 * operation only when its event parameter carries the add-to-draw-operate-cache marker (for
 * deletions the marker comes from the item's ext_2), and each new record clears the redo list.
 * Do_Once_Cancel moves the newest record from DrawOperateCache to DrawOperateCache2 and reverses
 * it; Do_Once_Cancel_Not moves it back and reapplies it. After each change, the undo and redo
 * buttons are dimmed or restored depending on whether their list has entries. Because the lists
 * are static, the whole app shares one history.
 */
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Popups;
using PhotoApp.Models;
using System.Collections.Generic;
using System.Linq;
using Lib.Trans;

namespace PhotoApp.Tool
{
    public class DrawHelper
    {
        private static string btn_name_resetall = "draw_btn-reset";
        /// <summary>
        /// These uicodes are used to look up the undo (cancel-up) and redo (cancel-dn) buttons in
        /// SetCancelBtnStatusCommon.
        /// </summary>
        private static string btn_name_cancel = "draw_btn-cancel-up";
        private static string btn_name_cancelnot = "draw_btn-cancel-dn";

        /// <summary>
        /// Undo list: operations that have been applied, newest last.
        /// </summary>
        internal static List<DrawOperateInfo> DrawOperateCache = new List<DrawOperateInfo>();
        /// <summary>
        /// Redo list: operations that have been undone, the most recent undo last. It is cleared
        /// whenever a new operation is recorded and on Reset.
        /// </summary>
        internal static List<DrawOperateInfo> DrawOperateCache2 = new List<DrawOperateInfo>();

        #region//撤销/取消
        /// <summary>
        /// 设置撤销按钮的可用性
        /// </summary>
        internal static void SetBtnStatus_Cancel()
        {
            SetCancelBtnStatusCommon(DrawHelper.btn_name_cancel, DrawHelper.DrawOperateCache != null && DrawHelper.DrawOperateCache.Any ());
        }

        /// <summary>
        /// 设置反撤销按钮的可用性
        /// </summary>
        internal static void SetBtnStatus_CancelNot()
        {
            SetCancelBtnStatusCommon(DrawHelper.btn_name_cancelnot, DrawHelper.DrawOperateCache2 != null && DrawHelper.DrawOperateCache2.Any());
        }

        /// <summary>
        /// 添加一条图片可撤销的操作记录
        /// </summary>
        /// <param name="ev"></param>
        /// <param name="img_item"></param>
        /// <param name="parentCode"></param>
        internal static void Check_AddOperate_AddImg(do_event_info ev, uiitem_base img_item,string parentCode)
        {
            // Only events whose parameter text is the add-to-draw-operate-cache marker are
            // recorded; any other image addition leaves the history untouched.
            bool isAdd = ev != null && ev.do_event_param != null && ev.do_event_param.val_text == "add-to-draw-operate-cache";
            if (isAdd)
            {
                // Only the item and its parent code are stored; undo finds the on-screen element
                // later by the item's uicode.
                DrawHelper.DrawOperateCache.Add(new DrawOperateInfo()
                {
                    Operate = "add-image",
                    TargetItem = img_item,
                    TargetParentCode = parentCode
                });
                // A new action ends the redo chain: undoing B from [A,B] and then adding C leaves
                // the undo list [A,C], and B can no longer be redone.
                DrawHelper.DrawOperateCache2.Clear();
                SetBtnStatus_Cancel();
                SetBtnStatus_CancelNot();
            }
        }

        /// <summary>
        /// 删除部件
        /// </summary>
        /// <param name="img_item"></param>
        internal static void Check_AddOperate_DelEle_ByVisible(uiitem_base img_item)
        {
            // A deletion hides the element rather than removing it, so the record needs only the
            // item. The marker is read from the item's ext_2 instead of from an event.
            bool isDel = img_item != null && img_item.ext_2 == "add-to-draw-operate-cache";
            if (isDel)
            {
                DrawHelper.DrawOperateCache.Add(new DrawOperateInfo()
                {
                    Operate = "del-ele-visible",
                    TargetItem = img_item
                });
                DrawHelper.DrawOperateCache2.Clear();
                SetBtnStatus_Cancel();
                SetBtnStatus_CancelNot();
            }
        }

        /// <summary>
        /// 添加部件操作记录
        /// </summary>
        /// <param name="ev"></param>
        /// <param name="img_item"></param>
        internal static void Check_AddOperate_AddEle(do_event_info ev, uiitem_base img_item, string parentCode)
        {
            bool isDel = ev != null && ev.do_event_param != null && ev.do_event_param.val_text == "add-to-draw-operate-cache";
            if (isDel)
            {
                DrawHelper.DrawOperateCache.Add(new DrawOperateInfo()
                {
                    Operate = "add-ele",
                    TargetItem = img_item,
                    TargetParentCode = parentCode
                });
                DrawHelper.DrawOperateCache2.Clear();
                SetBtnStatus_Cancel();
                SetBtnStatus_CancelNot();
            }
        }

        /// <summary>
        /// 添加修改
        /// </summary>
        /// <param name="ev"></param>
        /// <param name="uicode"></param>
        /// <param name="imgOld"></param>
        /// <param name="imgNew"></param>
        internal static void Check_AddOperate_ImgPathChanged(do_event_info ev, string uicode, string imgOld, string imgNew)
        {
            bool isModify = ev != null && ev.do_event_param != null && ev.do_event_param.val_text == "add-to-draw-operate-cache";
            if (isModify)
            {
                // Both paths are kept so that undo can restore imgOld and redo can restore imgNew
                // through the same update_img_source event.
                DrawHelper.DrawOperateCache.Add(new DrawOperateInfo()
                {
                    Operate = "img-path-changed",
                    TargetCode = uicode,
                    ImgPathChanged_ImgOld = imgOld,
                    ImgPathChanged_ImgNew = imgNew
                });
                DrawHelper.DrawOperateCache2.Clear();
                SetBtnStatus_Cancel();
                SetBtnStatus_CancelNot();
            }
        }

        /// <summary>
        /// Clears both lists and dims both buttons, making them unclickable when they can be found.
        /// </summary>
        internal static void Reset()
        {
            DrawHelper.DrawOperateCache.Clear();
            DrawHelper.DrawOperateCache2.Clear();
            SetBtnStatus_Cancel();
            SetBtnStatus_CancelNot();
        }

        #region//（当步）撤销
        /// <summary>
        /// 执行一次取消
        /// </summary>
        internal static void Do_Once_Cancel()
        {
            // With nothing to undo, only the button states are refreshed.
            if (DrawHelper.DrawOperateCache == null ||DrawHelper.DrawOperateCache.Count == 0)
            {
                SetBtnStatus_Cancel();
                SetBtnStatus_CancelNot();
                return;
            }
            // The record changes lists before its effect is applied, so it moves to the redo list
            // even when its element can no longer be found.
            var opt_last = DrawHelper.DrawOperateCache.Last();
            DrawHelper.DrawOperateCache.Remove (opt_last);
            DrawHelper.DrawOperateCache2.Add (opt_last);
            SetBtnStatus_Cancel ();
            SetBtnStatus_CancelNot ();
            if (opt_last.Operate == "add-image")
            {
                uiitem_base item = opt_last.TargetItem as uiitem_base;
                string uicode = item.uicode;
                FrameworkElement fe;
                // Elements are looked up by uicode, and only the first registered element is used.
                // If none is registered, this step changes nothing on screen.
                if (UI_INST_Uwp.uielement_uiitem_uicode_fe.ContainsKey(uicode))
                {
                    fe = UI_INST_Uwp.uielement_uiitem_uicode_fe[uicode].FirstOrDefault();
                    if (fe != null)
                    {
                        StaticTool.begin_do_ui(fe, () =>
                        {
                            // Removes the element from its parent Panel and stores both on the
                            // record, which is all that redo needs to put it back. The item is
                            // also removed from the parent model's ele_childs, so the model and
                            // the visual tree stay in step. An element whose parent is not a Panel
                            // is left as it is.
                            Panel p = fe.Parent as Panel;
                            if (p != null)
                            {
                                p.Children.Remove(fe);
                                opt_last.FeParent = p;
                                opt_last.FeCurr = fe;
                                (p.DataContext as uiitem_base).ele_childs.Remove(item);
                            }
                        });
                    }
                }
            }
            else if (opt_last.Operate == "add-ele")
            {
                // This is the same removal as for add-image: the parent and the element are kept
                // on the record for redo.
                uiitem_base item = opt_last.TargetItem as uiitem_base;
                string uicode = item.uicode;
                FrameworkElement fe;
                if (UI_INST_Uwp.uielement_uiitem_uicode_fe.ContainsKey(uicode))
                {
                    fe = UI_INST_Uwp.uielement_uiitem_uicode_fe[uicode].FirstOrDefault();
                    if (fe != null)
                    {
                        StaticTool.begin_do_ui(fe, () =>
                        {
                            Panel p = fe.Parent as Panel;
                            if (p != null)
                            {
                                p.Children.Remove(fe);
                                opt_last.FeParent = p;
                                opt_last.FeCurr = fe;
                                (p.DataContext as uiitem_base).ele_childs.Remove(item);
                            }
                        });
                    }
                }
            }
            else if (opt_last.Operate == "del-ele-visible")
            {
                uiitem_base item = opt_last.TargetItem as uiitem_base;
                string uicode = item.uicode;
                FrameworkElement fe;
                if (UI_INST_Uwp.uielement_uiitem_uicode_fe.ContainsKey(uicode))
                {
                    fe = UI_INST_Uwp.uielement_uiitem_uicode_fe[uicode].FirstOrDefault();
                    if (fe != null)
                    {
                        StaticTool.begin_do_ui(fe, () =>
                        {
                            // Undoing a deletion shows the element again and sets the model's
                            // visible flag to match.
                            fe.Visibility = Visibility.Visible;
                            item.visible = true;
                        });
                    }
                }
            }
            else if (opt_last.Operate== "img-path-changed")
            {
                // Sends update_img_source with the old path so the target element shows its
                // previous image again.
                UI_INST.do_events(new do_event_info()
                {
                    do_event = eventtype.update_img_source,
                    do_event_param  = new param_info()
                    {
                        target_uicode = opt_last.TargetCode,
                        val_img_path = opt_last.ImgPathChanged_ImgOld
                    }
                });
            }
        }
        #endregion

        #region//（当步）反撤销
        /// <summary>
        /// 执行一次反撤销
        /// </summary>
        internal static void Do_Once_Cancel_Not()
        {
            if (DrawHelper.DrawOperateCache2 == null ||DrawHelper.DrawOperateCache2.Count == 0)
            {
                SetBtnStatus_Cancel();
                SetBtnStatus_CancelNot();
                return;
            }
            // Takes the most recently undone operation, so repeated redos replay the undos in
            // reverse order.
            var opt_last = DrawHelper.DrawOperateCache2.Last();
            DrawHelper.DrawOperateCache2.Remove (opt_last);
            DrawHelper.DrawOperateCache.Add (opt_last);
            SetBtnStatus_Cancel ();
            SetBtnStatus_CancelNot ();
            if (opt_last.Operate == "add-image")
            {
                // FeCurr is set only when the undo found the element inside a Panel. Without it,
                // the record still returns to the undo list, but nothing is re-added.
                if (opt_last.FeCurr == null || opt_last.FeCurr == null) return;
                StaticTool.begin_do_ui(opt_last.FeCurr, () =>
                {
                    // Appends the element to the parent's children and puts its DataContext item
                    // back into the parent model's ele_childs.
                    opt_last.FeParent.Children.Add(opt_last.FeCurr);
                    (opt_last.FeParent.DataContext as uiitem_base).ele_childs.Add(opt_last.FeCurr.DataContext as uiitem_base);
                });
            }
            else if (opt_last.Operate == "add-ele")
            {
                // This re-adds the element and its item in the same way as for add-image.
                if (opt_last.FeCurr == null || opt_last.FeCurr == null) return;
                StaticTool.begin_do_ui(opt_last.FeCurr, () =>
                {
                    opt_last.FeParent.Children.Add(opt_last.FeCurr);
                    (opt_last.FeParent.DataContext as uiitem_base).ele_childs.Add(opt_last.FeCurr.DataContext as uiitem_base);
                });
            }
            else if (opt_last.Operate == "del-ele-visible")
            {
                uiitem_base item = opt_last.TargetItem as uiitem_base;
                string uicode = item.uicode;
                FrameworkElement fe;
                if (UI_INST_Uwp.uielement_uiitem_uicode_fe.ContainsKey(uicode))
                {
                    fe = UI_INST_Uwp.uielement_uiitem_uicode_fe[uicode].FirstOrDefault();
                    if (fe != null)
                    {
                        StaticTool.begin_do_ui(fe, () =>
                        {
                            // Redoing a deletion collapses the element again and clears the
                            // model's visible flag.
                            fe.Visibility = Visibility.Collapsed;
                            item.visible = false;
                        });
                    }
                }
            }
            else if (opt_last.Operate == "img-path-changed")
            {
                // Reapplies the new path through the same event that undo uses.
                UI_INST.do_events(new do_event_info()
                {
                    do_event = eventtype.update_img_source,
                    do_event_param = new param_info()
                    {
                        target_uicode = opt_last.TargetCode,
                        val_img_path = opt_last.ImgPathChanged_ImgNew
                    }
                });
            }
        }
        #endregion


        /// <summary>
        /// Looks up the button by uicode. When canOperate is true it sets opacity 1 and
        /// enable_click true; otherwise it sets opacity 0.3 and enable_click false. A button that
        /// isn't registered is skipped. For a button whose DataContext is not a uiitem_base, only
        /// the opacity changes.
        /// </summary>
        private static void SetCancelBtnStatusCommon(string uicode,bool canOperate)
        {
            if (!UI_INST_Uwp.uielement_uiitem_uicode_fe.ContainsKey (uicode)) return;
            var fe = UI_INST_Uwp.uielement_uiitem_uicode_fe[uicode].FirstOrDefault();
            if (fe == null) return;
            StaticTool.begin_do_ui (fe, () =>
                {
                    if (canOperate)
                    {
                        fe.Opacity = 1d;
                        var ele_model = fe.DataContext as uiitem_base;
                        if (ele_model == null) return;
                        ele_model.enable_click = true;
                    }
                    else
                    {
                        fe.Opacity = 0.3d;
                        var ele_model = fe.DataContext as uiitem_base;
                        if (ele_model == null) return;
                        ele_model.enable_click = false;
                    }
                }
            );
        }
        #endregion
    }
}
