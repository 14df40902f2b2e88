/*
 * Per-item hooks hand the uiitem_base back unchanged, except the after-hook for SetFeWhenCreate,
 * which can hide two specific items by uicode when a common setting equals "1". A public
 * string-keyed dictionary of untyped values is also kept here for shared use.
 */
using System.Collections.Generic;

namespace PhotoApp {
    static partial class ItemExtHelper {
        /// <summary>
        /// One static instance is shared by every caller; values are stored as object, so whoever
        /// reads an entry must cast it back to the type that was put in.
        /// </summary>
        public static Dictionary<string, object> cache_data_dict = new Dictionary<string, object>();

        public static uiitem_base Ext_After_UiitemInitDone(this uiitem_base uiitem) {
            return uiitem;
        }


        public static uiitem_base Ext_Before_SetFeWhenCreate(this uiitem_base uiitem) {
            return uiitem;
        }

        /// <summary>
        /// Only ever sets visible to false, never back to true, so an item keeps whatever
        /// visibility it already had unless its matching setting is "1".
        /// </summary>
        public static uiitem_base Ext_After_SetFeWhenCreate(this uiitem_base uiitem) {
            if (uiitem.uicode == "page_slt_border_sum") {
                // Only the exact string "1" hides the item; "0", an empty string or any other
                // value returned leaves visible untouched.
                var hide_left = Tool.CfgHelper.GetCommonSetVal("hide-signpage-panel-left") == "1";
                if (hide_left) {
                    uiitem.visible = false;
                }
            }

            // Same rule as above, checked on its own; a uicode can match at most one of the two
            // branches because the two codes differ.
            if (uiitem.uicode == "pan-all-container") {
                var hide_right = Tool.CfgHelper.GetCommonSetVal("hide-signpage-panel-right") == "1";
                if (hide_right) {
                    uiitem.visible = false;
                }
            }
            return uiitem;
        }

        /// <summary>
        /// This hook and each EleCreate hook below return their argument as is, with no field read
        /// or written.
        /// </summary>
        public static uiitem_base Ext_Before_EleCreate_UC_Text_Uwp(this uiitem_base uiitem) {
            return uiitem;
        }

        internal static uiitem_base Ext_Before_EleCreate_UC_Viewbox_Corner_Visual_Uwp(this uiitem_base uiinfo) {
            return uiinfo;
        }

        internal static uiitem_base Ext_Before_EleCreate_UC_TextSelect_Uwp(this uiitem_base uiitem) {
            return uiitem;
        }

        internal static uiitem_base Ext_Before_EleCreate_UC_TextInput_Uwp(this uiitem_base uiitem) {
            return uiitem;
        }

        internal static uiitem_base Ext_Before_EleCreate_UC_Text_Stroke_Uwp(this uiitem_base uiitem) {
            return uiitem;
        }

        internal static uiitem_base Ext_Before_EleCreate_UC_Text_Split_Uwp(this uiitem_base uiitem) {
            return uiitem;
        }

        internal static uiitem_base Ext_Before_EleCreate_UC_TakePho_Uwp(this uiitem_base uiinfo) {
            return uiinfo;
        }

        internal static uiitem_base Ext_Before_EleCreate_UC_StyleList_Uwp(this uiitem_base uiitem) {
            return uiitem;
        }

        internal static uiitem_base Ext_Before_EleCreate_UC_PrintCountValue_Uwp(this uiitem_base uiitem) {
            return uiitem;
        }

        internal static uiitem_base Ext_Before_EleCreate_UC_PageCountDownPath_Uwp(this uiitem_base uiitem) {
            return uiitem;
        }

        internal static uiitem_base Ext_Before_EleCreate_UC_Loading6_Uwp(this uiitem_base uiitem) {
            return uiitem;
        }

        internal static uiitem_base Ext_Before_EleCreate_UC_Loading5_Uwp(this uiitem_base uiitem) {
            return uiitem;
        }

        internal static uiitem_base Ext_Before_EleCreate_UC_DrawingName_Uwp(this uiitem_base uiitem) {
            return uiitem;
        }

        internal static uiitem_base Ext_Before_EleCreate_UC_BG_ViewBox_Uwp(this uiitem_base uiitem) {
            return uiitem;
        }

        internal static uiitem_base Ext_Before_EleCreate_UC_BG_Uwp(this uiitem_base uiitem) {
            return uiitem;
        }

        internal static uiitem_base Ext_Before_EleCreate_UC_BG_Scroll_Uwp(this uiitem_base uiitem) {
            return uiitem;
        }

        internal static uiitem_base Ext_Before_EleCreate_UC_BG_List_Uwp(this uiitem_base uiitem) {
            return uiitem;
        }

        /// <summary>
        /// Returns the very reference it was passed, not a copy, and changes nothing on it.
        /// </summary>
        internal static uiitem_base Ext_Before_correct_fe_update_to_itemval(this uiitem_base uiitem) {
            return uiitem;
        }
    }
}
