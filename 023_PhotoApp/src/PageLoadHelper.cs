/*
 * Decides which pages in a list of UI items should not be loaded: each feature check that returns
 * false clears need_load on the items whose uicode equals that feature's page code. CheckPageLoad
 * runs the checks and passes the page codes to donot_load_page, which edits the items in place.
 */
using System.Collections.Generic;
using System.Linq;

namespace PhotoApp
{
    /// <summary>
    /// 加载页面的逻辑
    /// </summary>
    static class PageLoadHelper
    {
         /// <summary>
         /// Checks are independent and only ever clear need_load, never set it true, so their order
         /// does not matter and any flag already false stays false.
         /// </summary>
         internal static void CheckPageLoad(List<uiitem_base> ele_childs)
        {
     
            if (get_enable_pay() == false) donot_load_page(ele_childs, "page-pay");
            if (get_photype_multi() == false) donot_load_page(ele_childs, "page-sltphotype");
            if (get_pho_upload() == false) donot_load_page(ele_childs, "page-pho-upload");
            if (get_video_record() == false) donot_load_page(ele_childs, "page-pho-main-video-confirm");
            if (get_airst_2_slt_1() == false) donot_load_page(ele_childs, "page-aipho-2-slt-1");
            if (get_foreimg_slt() == false) donot_load_page(ele_childs, "page-slt-cloth");
            if (get_pwd_auth() == false) donot_load_page(ele_childs, "page-auth-pwd");
        }

        private static bool get_pwd_auth()
        {
           return true;
        }

        private static bool get_foreimg_slt()
        {
            return true;
        }

        private static bool get_airst_2_slt_1()
        {
           return true;
        }

        private static bool get_video_record()
        {
            return true;
         }

        private static bool get_pho_upload()
        {
            return true;
        }

        private static bool get_photype_multi()
        {
           return true;
        }

        private static void donot_load_page(List<uiitem_base> ele_childs, params string[] uicodes)
        {
            foreach (var uicode in uicodes)
            {
                // Matching is exact string equality on uicode: a code matching no item changes
                // nothing, and one matching several items clears them all.
                foreach (var ele in ele_childs.Where(a => a.uicode == uicode))
                {
                    ele.need_load = false;
                }
            }
        }

        private static bool get_enable_pay()
        {
            return true;
        }
    }
}
