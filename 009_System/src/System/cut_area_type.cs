namespace System
{
    /// <summary>
    /// 剪切区域类型
    /// </summary>
    public enum cut_area_type
    {
        /// <summary>
        /// 使用背景照片尺寸
        /// </summary>
        none,
        /// <summary>
        /// 指定固定尺寸，背景照会被缩放到该尺寸再剪切
        /// pho_no_in_bg_phoset.cut_x等值
        /// </summary>
        fix,
        /// <summary>
        /// Named cut sizes. Like none, they are not the fixed-size mode described for fix.
        /// </summary>
        sys_pho_one,
        sys_pho_live,
        sys_pho_one_small,
        sys_pho_one_p,
        sys_pho_one_p_small

    }
}
