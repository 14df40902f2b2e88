using System.Collections.Generic;
using Newtonsoft.Json;

namespace System
{
    public partial class GlobalInfoInst
    {
        /// <summary>
        /// Photo count of the group when its shooting started (0: not known; the AI result then uses
        /// the count from the layout's ext_str).
        /// </summary>
        public static int curr_total_photo_num_when_start = 0;

        /// <summary>
        /// Raised with "start" when the AIGC results of a group begin to be handled.
        /// </summary>
        [JsonIgnore]
        public Action<string> Action_Aigc_Group_generating_inprocess { get; internal set; }

        /// <summary>
        /// Raised (with the group number) before a group without history finishes.
        /// </summary>
        [JsonIgnore]
        public Action<int> TaskFinish_Group_NoHistory_BeforeFinished { get; internal set; }

        /// <summary>
        /// All items of the current solution's page tree (the AIGC results are shown in those of
        /// their style); null while no solution is loaded.
        /// </summary>
        [JsonIgnore]
        public PageJsonInfoArr pagejsoninfoarr_all => GlobalInfo.DefaultSolution?.solu == null ? null
            : new PageJsonInfoArr { items = StaticTool.SearchObjectsWithAttribute<uiitem_base>(GlobalInfo.DefaultSolution.solu) };

        /// <summary>
        /// Server file names of the AIGC results, by key "api_{group}_aigc_done_file_name_{i}".
        /// </summary>
        public Dictionary<string, string> glb_gc_res_map = new Dictionary<string, string>();

        /// <summary>
        /// Loading UIs by name ("ishowimgloading_ui_..."), each with the photo code ("1_1", "1_1_1", ...)
        /// that it is shown for.
        /// </summary>
        public Dictionary<string, string> img_loading_judge_ui_rules = new Dictionary<string, string>();

        /// <summary>
        /// The AIGC list state of the group: [key] reads a value ("" when unset),
        /// [key, value] stores it; both return the value.
        /// </summary>
        private Dictionary<string, string> aigc_group_lst_info = new Dictionary<string, string>();
        public string Action_Aigc_GetGroupLstInfo(string[] key_val)
        {
            lock (aigc_group_lst_info)
            {
                if (key_val.Length > 1)
                    aigc_group_lst_info[key_val[0]] = key_val[1];
                return aigc_group_lst_info.TryGetValue(key_val[0], out var v) ? v : "";
            }
        }
    }

    /// <summary>The items of a page tree (GlobalInfoInst.pagejsoninfoarr_all).</summary>
    public class PageJsonInfoArr
    {
        public List<uiitem_base> items { get; set; }
    }
}
