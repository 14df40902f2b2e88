using System;
using System.Windows;

namespace System
{
    /// <summary>
    /// 文件的来源的类型
    /// </summary>
    [Serializable]
    public enum bg_img_file_type
    {
        /// <summary>
        /// 路径，可能含变量
        /// </summary>
        file_path_normal,           // 正常，通过文件本身的路径
        /// <summary>
        /// 目标服务器下载到本地
        /// </summary>
        file_key_from_server,       // 来自服务器
        /// <summary>
        /// 网站中的一个图像元素ele.Source
        /// </summary>
        file_key_from_eleimg,       // 来自元素（图片）
        /// <summary>
        /// 通过解码合成得到
        /// </summary>
        file_merge_rst,             // 合照结果

        /// <summary>
        /// The explicit 4 matches the position this member would take anyway, so the members above
        /// it must stay four in number.
        /// </summary>
        file_qr = 4,

        /// <summary>
        /// The members below are numbered implicitly from 5, so adding one above shifts all of
        /// them.
        /// </summary>
        file_pho_done,
        file_pho_done_small,
        file_pho_done_p,
        file_pho_done_p_small,

        file_pho_hst_one,
        /// <summary>
        /// 签名图像
        /// </summary>
        file_path_last_signname,
        /// <summary>
        /// 等待新的图像文件出现
        /// </summary>
        watch_file_last,
        /// <summary>
        /// 根据一个键值字典来获得其图像地址
        /// </summary>
        file_from_keyval_dict,
        /// <summary>
        /// Large-photo and last-capture sources come at the end, so their numbers follow everything
        /// above.
        /// </summary>
        file_from_pho_large,

        capture_pho_last,
        capture_pho_last_small,
        // Members below: names the PhotoApp and its tools use that had no member here; numbered after
        // the existing ones (numbers are stored).
        takepho_largeBeauty_by_pageidx_param,
        takepho_smallBeauty_by_pageidx_param,
        transparent_bg_opaque_photo
    }

}
