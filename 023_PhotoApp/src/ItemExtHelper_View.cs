using System;

namespace PhotoApp {
    static partial class ItemExtHelper {
        /// <summary>
        /// Hook before an element is built from its item; returns the item unchanged.
        /// </summary>
        internal static uiitem_base Ext_Before_GetViewNewCreate(this uiitem_base uiitem) {
            return uiitem;
        }
    }
}
