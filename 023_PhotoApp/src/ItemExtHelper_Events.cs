/*
 * Both event hooks take a do_event_info and return true without reading or changing it.
 */
namespace PhotoApp {
    static partial class ItemExtHelper {

        internal static bool Ext_Before_OnDoEventCommon_Events(this do_event_info ev_info) {          
            return true;
        }

        internal static bool Ext_After_OnDoEventCommon_Events(this do_event_info ev_info) {
            return true;
        }
    }
}
