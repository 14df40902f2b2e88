/*
 * Translates a key press into command tokens by comparing the current key string against every key
 * binding held in an AppLockInfo. For each binding that equals it, a fixed "fastkey:" token is
 * appended. The result is a list rather than a single value because nothing stops one key from
 * being bound to several actions; in that case every matching token is returned, in the order the
 * checks appear. No state is kept between calls.
 */
using System.Collections.Generic;

namespace PhotoApp
{
    class FastKeyDict
    {
        /// <summary>
        /// Returns a new list on each call, so callers may modify it freely. An empty list means
        /// the key is not bound to anything; the method never returns null.
        /// </summary>
        internal static List<string> GetFastKey(AppLockInfo lockinfo, string keys_curr)
        {
            List<string> fastkeys = new List<string>();

            // Without a settings object there are no bindings to test, so the empty list is
            // returned instead of failing on the field reads below.
            if (lockinfo == null)
                return fastkeys;
            // Each check is a separate if, not else-if, so a key bound to both Home and Pageup
            // yields ["fastkey:page_pho_home", "fastkey:page_pho_pageup"]. The comparison uses ==,
            // so the binding must equal the key string exactly.
            if (lockinfo.presskeyHome == keys_curr)
            {
                fastkeys.Add("fastkey:page_pho_home");
            }
            if (lockinfo.presskeyPageup == keys_curr)
            {
                fastkeys.Add("fastkey:page_pho_pageup");
            }
            if (lockinfo.presskeyKL == keys_curr)
            {
                fastkeys.Add("fastkey:start_record");
            }
            if (lockinfo.presskeyTL == keys_curr)
            {
                fastkeys.Add("fastkey:stop_record");
            }
            if (lockinfo.presskeyCL == keys_curr)
            {
                fastkeys.Add("fastkey:restart_record");
            }
            if (lockinfo.presskeyKP == keys_curr)
            {
                fastkeys.Add("fastkey:start_pho");
            }
            if (lockinfo.presskeyCP == keys_curr)
            {
                fastkeys.Add("fastkey:restart_pho");
            }
            if (lockinfo.presskeyTP == keys_curr)
            {
                fastkeys.Add("fastkey:finish_pho");
            }


            // The blocks from here on repeat the same pattern page by page, and each token mirrors
            // the page and action part of its field name. Adding a binding means adding one more
            // field check and its token.
            if (lockinfo.presskey_page_photype_home == keys_curr)
            {
                fastkeys.Add("fastkey:page_photype_home");
            }
            if (lockinfo.presskey_page_photype_catchange == keys_curr)
            {
                fastkeys.Add("fastkey:page_photype_catchange");
            }
            if (lockinfo.presskey_page_photype_confirm == keys_curr)
            {
                fastkeys.Add("fastkey:page_photype_confirm");
            }
            if (lockinfo.presskey_page_idx_start == keys_curr)
            {
                fastkeys.Add("fastkey:page_idx_start");
            }


            if (lockinfo.presskey_page_styleslt_home == keys_curr)
            {
                fastkeys.Add("fastkey:page_styleslt_home");
            }
            if (lockinfo.presskey_page_styleslt_pageup == keys_curr)
            {
                fastkeys.Add("fastkey:page_styleslt_pageup");
            }
            if (lockinfo.presskey_page_styleslt_changestyle == keys_curr)
            {
                fastkeys.Add("fastkey:page_styleslt_changestyle");
            }
            if (lockinfo.presskey_page_styleslt_confirm == keys_curr)
            {
                fastkeys.Add("fastkey:page_styleslt_confirm");
            }


            // This page has a single binding to test.
            if (lockinfo.presskey_page_pay_return == keys_curr)
            {
                fastkeys.Add("fastkey:page_pay_return");
            }


            if (lockinfo.presskey_page_vdconfirm_home == keys_curr)
            {
                fastkeys.Add("fastkey:page_vdconfirm_home");
            }
            if (lockinfo.presskey_page_vdconfirm_pageup == keys_curr)
            {
                fastkeys.Add("fastkey:page_vdconfirm_pageup");
            }
            if (lockinfo.presskey_page_vdconfirm_repho == keys_curr)
            {
                fastkeys.Add("fastkey:page_vdconfirm_repho");
            }
            if (lockinfo.presskey_page_vdconfirm_next == keys_curr)
            {
                fastkeys.Add("fastkey:page_vdconfirm_next");
            }


            if (lockinfo.presskey_page_aigc_home == keys_curr)
            {
                fastkeys.Add("fastkey:page_aigc_home");
            }
            if (lockinfo.presskey_page_aigc_pageup == keys_curr)
            {
                fastkeys.Add("fastkey:page_aigc_pageup");
            }
            if (lockinfo.presskey_page_aigc_remake == keys_curr)
            {
                fastkeys.Add("fastkey:page_aigc_remake");
            }
            if (lockinfo.presskey_page_aigc_next == keys_curr)
            {
                fastkeys.Add("fastkey:page_aigc_next");
            }


            if (lockinfo.presskey_page_template_home == keys_curr)
            {
                fastkeys.Add("fastkey:page_template_home");
            }
            if (lockinfo.presskey_page_template_next == keys_curr)
            {
                fastkeys.Add("fastkey:page_template_next");
            }


            if (lockinfo.presskey_page_prt_home == keys_curr)
            {
                fastkeys.Add("fastkey:page_prt_home");
            }
            if (lockinfo.presskey_page_prt_prt == keys_curr)
            {
                fastkeys.Add("fastkey:page_prt_prt");
            }



            
            // Token order follows the order of the checks above, not the order in which the keys
            // were configured or pressed.
            return fastkeys;
        }
    }
}
