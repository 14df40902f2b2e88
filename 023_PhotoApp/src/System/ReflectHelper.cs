/*
 * Extension methods that pick, from a list of objects, those whose "id" or "uicode" property value
 * appears in a comma-separated list of keys. They then write one string value into a named
 * property of each match through reflection. The single-object overload wraps the item in a
 * one-element list and reuses the list version.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace System
{
    internal static class ReflectHelper
    {
        public static bool SetItemPropertyVal(this List<object> item_lst, string find_id_or_code_join, string target_property, string target_val) {
            string[] arr_idorcode = (find_id_or_code_join ?? "").Split(',');
            System.Reflection.PropertyInfo pinfo = null;
            List<object> fit_lst = item_lst.Where(a => {
                // "id" is tested first; an object whose id exists but does not match still gets a
                // second chance through "uicode".
                if ((pinfo = a.GetType().GetProperty("id")) != null && arr_idorcode.Contains(pinfo.GetValue(a).ValStr()))
                    return true;
                if ((pinfo = a.GetType().GetProperty("uicode")) != null && arr_idorcode.Contains(pinfo.GetValue(a).ValStr()))
                    return true;
                return false;
            }).ToList();
            // False means nothing matched; any match returns true even if no property was set.
            if (fit_lst.Count == 0) return false;
            List<string> arr_prop = target_property.Split(',').Where(a => !string.IsNullOrWhiteSpace(a)).ToList();
            for (int i = 0; i < fit_lst.Count; i++)
            {
                // The i-th match takes the i-th property name, and surplus matches reuse the last
                // name: with "a,b" and three matches, the properties set are a, b, b.
                string targetprop = i > arr_prop.Count - 1 ? arr_prop.Last() : arr_prop[i];
                var targetobj = fit_lst[i];
                System.Reflection.PropertyInfo proinfo = targetobj.GetType().GetProperty(targetprop);
                // A match lacking the property is skipped silently.
                if (proinfo == null) continue;
                StaticToolPart.SetPropertyValue(targetobj, proinfo, target_val);       // 直接赋值会报错，比如double写成"0.0001"，应该为1E-05，因为强指定string
            }
            return true;
        }
        public static bool SetItemPropertyVal(this object item, string find_id_or_code_join, string target_property, string target_val)
        {
            return SetItemPropertyVal(new List<object>() { item }, find_id_or_code_join, target_property, target_val);
        }
    }
}
