/*
 * Declares small shared types in namespace System: an enum description lookup, a name and
 * description pair, a holder for two overridable UI items, and a serializable name and
 * executable-path pair.
 */
using Lib.Model;
using Lib.Model.PhoSet;
using System.Windows;

namespace System
{
    public struct EffectInfo
    {
        public string effect_name { get; set; }
        public string effect_desc { get; set; }
    }
    public static class EnumExtensionsM
    {
        /// <summary>
        /// Finds the enum field by the name ToString returns, so value must be one named member.
        /// The first DescriptionAttribute's text is returned, and a member without one yields its
        /// plain name.
        /// </summary>
        public static string GetDescriptionM(this Enum value)
        {
            var member = value.GetType().GetField(value.ToString());
            var attrs = member.GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false) as System.ComponentModel.DescriptionAttribute[]; return (attrs == null || attrs.Length == 0) ? value.ToString() : attrs[0].Description;
        }
    }

    /// <summary>
    /// 1、主推方式：可以是持续的，可以启动/停止，需要配置推方式。
    /// 2、拉取方式配置，使用者通过API、跳转的页面查看http://127.0.0.1:9091/pub_getmsg/{space}/{type}/{tag}获取实时数据
    /// </summary>
    public class PSolu
    {
        public virtual uiitem_base solu { get; set; }

        public virtual uiitem_base page_unlock { get; set; }
    }

    [Serializable]
    [Searchable]
    public class api_info
    {
        public string name { get; set; }
        public string path_exe { get; set; }
    }

}
