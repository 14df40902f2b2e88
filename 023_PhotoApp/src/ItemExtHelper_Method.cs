/*
 * The three hooks pass their input straight through: the JSON string comes back unchanged, and
 * both common method hooks return true.
 */
namespace PhotoApp {
    static partial class ItemExtHelper {
        internal static string Ext_After_GetAllSettings_JsonFetchDone(this string json) {
            return json;
        }

        internal static bool Ext_Before_Method_Common(this object obj) {
            return true;
        }

        internal static bool Ext_After_Method_Common(this object obj) {
            return true;
        }
    }
}
