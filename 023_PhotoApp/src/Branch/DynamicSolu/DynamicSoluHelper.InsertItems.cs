/*
 * Copies the child elements of a platform page item into the "dynamic_container" inside a local
 * page module, returning without change when the module, the container or any children are
 * missing.
 */
using System.Collections.Generic;
using System.Linq;

namespace PhotoApp.Branch.DynamicSolu
{
    /// <summary>
    /// 动态样板页助手：向 dynamic_container 插入动态模块。
    /// </summary>
    internal partial class DynamicSoluHelper
    {
        /// <summary>
        /// 插入动态模块。pagecode_local 用于定位 dynamic_container，
        /// pagecode_plat 用于查找模块模板。
        /// </summary>
        private void insert_dynamic_items(dynamic datainfo, List<uiitem_base> itemsall, string pagecode_local, string pagecode_plat)
        {
            var mod = itemsall.FirstOrDefault(a => a.uicode == pagecode_local);
            if (mod == null)
                return;
            // Only the first match whose ext_10 is "dynamic_container" receives the items.
            var container = StaticTool.SearchObjectsWithAttribute<uiitem_base>(mod).FirstOrDefault(a => a.ext_10 == "dynamic_container");
            if (container == null)
                return;
            // The cast throws if the lookup returns a non-null object that is not a uiitem_base.
            var dynamicitem = (uiitem_base)find_page_item(datainfo, pagecode_plat);
            if (dynamicitem != null && dynamicitem.ele_childs != null && dynamicitem.ele_childs.Any())
            {
                foreach (var i in dynamicitem.ele_childs)
                {
                    // Children are appended after any existing ones in source order, and a
                    // repeated call appends them again.
                    container.ele_childs.Add(i);
                }
            }
        }
    }
}
