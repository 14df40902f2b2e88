using System;

namespace PhotoApp.Branch
{
    internal partial class VideoIdx
    {
        /// <summary>
        /// The built-in page tree (View/solu_builtin, built once by the start chain, InitAndGotoDefaultSolu):
        /// a copy, so callers may change it freely; null before it is built.
        /// </summary>
        internal uiitem_base get_page_ver()
        {
            var solu = View.solu_builtin.Instance?.solu;
            return solu == null ? null : StaticTool.DeepCopy<uiitem_base>(solu);
        }
    }
}
