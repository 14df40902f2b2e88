/*
 * Static helpers that find UI items and their XAML views by uicode in the UI_INST_Uwp lookup
 * tables, and that send animation and page events through UI_INST.do_events. get_item and get_view
 * each use the first entry registered under a code. The visibility and text setters take
 * comma-separated codes and queue their work with begin_do_ui_directly_into_uwpqueue. FindItem
 * collects an item tree, and disable_operate uses it to clear the operation flags on every
 * collected item.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Windows.UI.Xaml;
using Windows.UI.Xaml.Shapes;

namespace PhotoApp
{
    internal static class UITool
    {
        /// <summary>
        /// Sends a do_animation event that asks for the rotationZ3DShdrBag effect on the given
        /// code.
        /// </summary>
        public static void ani_fadeshow(string uicode)
        {
            UI_INST.do_events(new do_event_info()
            {
                do_event = eventtype.do_animation,
                do_event_param = new param_info()
                {
                    animation_type = ShaderEffectType.rotationZ3DShdrBag,
                    target_uicode = uicode,
                }
            });
        }

        //通过uicode查找uiitem，uiitem强制要求uicode必须唯一，请勿重复
        public static uiitem_base get_item(string uicode)
        {
            // Checking the key first means an unregistered code returns null instead of the
            // indexer throwing.
            if(!UI_INST_Uwp.uielement_uiitem_uicode_item.ContainsKey(uicode))
                return null;

            return UI_INST_Uwp.uielement_uiitem_uicode_item[uicode].FirstOrDefault();
        }

        public static FrameworkElement get_view(string uicode)
        {
            if(!UI_INST_Uwp.uielement_uiitem_uicode_fe.ContainsKey(uicode))
                return null;

            var fe = UI_INST_Uwp.uielement_uiitem_uicode_fe[uicode].FirstOrDefault();
            if(fe == null)
                return null;

            // Returns the container that try_get_container resolves for the registered element,
            // not the element itself.
            return UI_INST_Uwp.try_get_container(fe);
        }

        public static void set_item_view_visible(string uicodes, bool visible)
        {
            StaticTool.begin_do_ui_directly_into_uwpqueue(() =>
            {
                // For example, "a,,b" splits into "a", "" and "b", and the empty middle entry is
                // skipped by the check below.
                foreach(string uicode in uicodes.Split(','))
                {
                    if(string.IsNullOrWhiteSpace(uicode))
                        continue;

                    if(get_item(uicode) == null)
                        continue;

                    //item层的可见性
                    //通过UI.Xaml view层可见属性来设置
                    if(visible)
                    {
                        // The visible flag on the item and the view's Visibility are both set, so
                        // the two stay in agreement.
                        get_item(uicode).visible = true;
                        get_view(uicode).Visibility = Visibility.Visible;
                    }
                    else
                    {
                        get_item(uicode).visible = false;
                        get_view(uicode).Visibility = Visibility.Collapsed;
                    }
                }
            });
        }

        public static void set_item_view_text(string uicodes, string text)
        {
            StaticTool.begin_do_ui_directly_into_uwpqueue(() =>
            {
                // As in set_item_view_visible, a code with no registered item is skipped here.
                foreach(string uicode in uicodes.Split(','))
                {
                    if(string.IsNullOrWhiteSpace(uicode))
                        continue;

                    if(get_item(uicode) == null)
                        continue;

                    // The item keeps the new text, and the view is updated through IText.
                    get_item(uicode).text = text;

                    (get_view(uicode) as IText).UpdateText(text);
                }
            });
        }

        public static void goto_page(string uicode)
        {
            UI_INST.do_events(new do_event_info()
            {
                do_event = eventtype.add_page,
                do_event_param = new param_info()
                {
                    target_uicode = uicode,
                }
            });
        }

        /// <summary>
        /// Adds items depth-first, each before its children, so the list order is the item, then
        /// each child's subtree in ele_childs order; null entries add nothing.
        /// </summary>
        public static void FindItem(uiitem_base it, ref List<uiitem_base> rstlst)
        {
            if(it == null)
                return;

            rstlst.Add(it);

            if(it.ele_childs != null)
            {
                foreach(var ct in it.ele_childs)
                    FindItem(ct, ref rstlst);
            }
        }

        internal static uiitem_base get_ui_item_deep(string uicode)
        {
            if(!UI_INST_Uwp.uielement_uiitem_uicode_item.ContainsKey(uicode))
                return null;

            var item = UI_INST_Uwp.uielement_uiitem_uicode_item[uicode].FirstOrDefault();
            if(item == null)
                return null;

            if(item.ele_childs != null)
            {
                for(int c = 0; c < item.ele_childs.Count; c++)
                {
                    if(item.ele_childs[c] == null)
                        continue;
                    // Replaces each non-null child with the item registered under that child's
                    // uicode, resolved recursively; if a child's code is not registered, its slot
                    // becomes null.
                    item.ele_childs[c] = get_ui_item_deep(item.ele_childs[c].uicode);
                }
            }

            return item;
        }

        internal static void disable_operate(uiitem_base item)
        {
            List<uiitem_base> rstlst = new List<uiitem_base>();

            // A null item leaves rstlst empty, so the loop changes nothing.
            FindItem(item, ref rstlst);

            foreach(var r in rstlst)
            {
                // These four flags are cleared on the item and on every descendant that FindItem
                // reached.
                r.can_delete = false;
                r.can_move = false;
                r.can_rotate = false;
                r.can_scale = false;
            }
        }
    }
}
