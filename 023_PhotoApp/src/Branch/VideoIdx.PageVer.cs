using System;

namespace PhotoApp.Branch
{
    internal partial class VideoIdx
    {
        /// <summary>
        /// The page tree of the running version: a copy of the station's solution that the start
        /// (InitAndGotoDefaultSolu) put in GlobalInfo.DefaultSolution, so callers may change it
        /// freely; null before a solution is loaded.
        /// </summary>
        internal uiitem_base get_page_ver()
        {
            var solu = GlobalInfo.DefaultSolution?.solu;
            return solu == null ? null : StaticTool.DeepCopy<uiitem_base>(solu);
        }
    }
}
