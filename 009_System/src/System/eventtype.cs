/*
 * Enumerates the event kinds as a serializable enum, most members tagged with a Chinese label
 * through the Description attribute from System.ComponentModel. Members are numbered explicitly
 * from 0 to 70 and from 300 to 309, and the run between those two blocks is numbered implicitly by
 * declaration order.
 */
using System.ComponentModel;

namespace System
{
    [Serializable]
    public enum eventtype
    {

        /// <summary>
        /// none is 0, so a field of this type that is never assigned reads as none.
        /// </summary>
        [Description("无")] none =0,

        [Description("跳转到页面")] add_page = 1,

        [Description("移除页面")] remove_page = 2,

        [Description("执行动画")] do_animation = 3,

        [Description("拍照环境初始化")] pho_mul_init = 4,

        [Description("开始实时预览")] start_real_liveview = 5,
        [Description("暂停实时预览")] pause_real_liveview = 6,
        [Description("停止实时预览")] stop_real_liveview = 7,
        [Description("继续实时预览")] resume_real_liveview = 8,
        [Description("拍一张照片")] pho_one_pic = 9,
        [Description("跳到下一张拍照")] pho_next = 10,
        [Description("拍照索引变化")] pho_idx_changed = 11,
        [Description("保存签名")] save_name = 12,
        [Description("保存表情")] save_face = 13,


        [Description("打印模板变更")] slt_printtemplate_changed = 14,
        [Description("AI风格发生变化")] slt_ai_changed = 15,

        [Description("API处理")] pho_process_by_api = 16,

        [Description("开始合成照片")] make_pho_result = 17,
        [Description("开始合成二维码")] make_pho_qr = 18,

        [Description("打印数量-")] printcount_lower = 19,
        [Description("打印数量+")] printcount_upper = 20,
        [Description("打印")] print =21,
        [Description("上传（FTP/SP）")] upload = 22,



        /// <summary>
        /// visible through add_ele_to_ui take 23 to 29, continuing the same consecutive numbering;
        /// the blank lines only group members and do not affect values.
        /// </summary>
        [Description("显示")]visible =23,
        [Description("隐藏")]hide =24,
        [Description("文本变更")]text_changed =25,
        [Description("图片路径变更")]img_path_changed =26,
        [Description("签名笔色变更")]pen_color_changed =27,
        [Description("添加图片到")]add_img_to_ui =28,
        [Description("添加元素到")] add_ele_to_ui=29,



        [Description("切换窗口状态")] win_size_toggle =30,
        [Description("清空子项")] clear_children =31,


        [Description("显示相机设置")]show_cfg_camera = 32,
        [Description("显示方案列表")]show_cfg_solu = 33,
        [Description("显示系统设置")]show_cfg_multi = 34,

        [Description("翻页-")] page_lower = 35,
        [Description("翻页+")] page_upper = 36,

        [Description("执行 初始化事件")] do_events_init =37,
        [Description("执行 事件1")] do_events_1 =38,
        [Description("执行 事件2")] do_events_2 =39,
        [Description("执行 事件3")] do_events_3 =40,

        [Description("开始音频播放")] audio_play =41,
        [Description("停止音频播放")] audio_stop =42,

        [Description("开始视频播放")] video_stop =43,

        [Description("开始媒体播放")] media_play =44,
        [Description("停止媒体播放")] media_stop =45,

        [Description("停止事件")] event_stop=46,
        [Description("启用点击事件")] enable_click_true=47,
        [Description("停用点击事件")] enable_click_false = 48,
        [Description("禁用事件")] disable_do_event=49,
        [Description("启用事件")] enable_doevent =50,
        [Description("重置签名")] reset_draw = 51,
        [Description("重置操作")] reset_operate= 52,
        [Description("列表更新")] list_refresh = 53,
        [Description("有序执行事件")] do_events_without_condition_inorder = 54,
        [Description("更新图片图像")] update_img_source = 55,

        [Description("拍照裁切区域变化")] cut_area_Changed = 56,
        [Description("启动目录监控")] start_dir_watching=57,
        [Description("停止目录监控")] stop_dir_watching = 58,
        [Description("计数器累加")] counter_add =59,

        [Description("计数器重置")] counter_reset = 60,

        [Description("变量更新")] keyvalue_changed=61,

        [Description("设置对象属性")] set_item_property = 62,
        //element的属性变化
        ele_adjust_changed = 63,

        /// <summary>
        /// do_action through do_event_ref have no Description attribute, like ele_adjust_changed
        /// above, so each carries only its member name.
        /// </summary>
        do_action = 64,
        slt_solu_changed = 65,
        slt_hst_changed=66,

        update_cut_area=67,
        test_msg=68,

        disable_edit_mode=69,
        do_event_ref=70,


        /// <summary>
        /// Implicit numbering resumes here: pagecountdown_start is 71, one more than do_event_ref,
        /// and each following member adds one, ending with text_selectall at 92. Inserting or
        /// moving a member in this run renumbers every member after it, which changes any value
        /// already stored.
        /// </summary>
        pagecountdown_start,
        pagecountdown_stop,

        imgfor_cut_area,
        [Description("打印数量设置")] printcount_value,
        [Description("重新生成编号")] new_groupno,
        [Description("选中列表项")] select_lst_item,
        [Description("等待时机成熟")] wait_condition,
        [Description("图像处理为缩略图")] img_to_thumb,

        /// <summary>
        /// find_method (79), publish_subscriber (80) and event_ext below have no Description
        /// attribute.
        /// </summary>
        find_method,
        publish_subscriber,

        [Description("通用数量-")] commoncount_lower,
        [Description("通用数量+")] commoncount_upper,

        [Description("通用数量值")] commoncount_value,

        [Description("文本刷新，不变更源")] text_update,

        [Description("获取焦点")] ele_focus,

        [Description("打开触摸键盘")] touch_keyboard_on,
        [Description("关闭触摸键盘")]  touch_keyboard_off,

        [Description("重置效果")] reset_effect,


        event_ext,

        [Description("播放GIF")] gif_play,
        [Description("停止GIF")] gif_stop,
        [Description("文本框全选")] text_selectall,

        /// <summary>
        /// Restarting at 300 leaves 93 to 299 unused, so members appended to the implicit run can
        /// take those numbers without reaching this block.
        /// </summary>
        [Description("暂停动画")] pause_animation=300,
        [Description("恢复动画")] resume_animation=301,
        [Description("停止动画")] stop_animation=302,
        // Members below: names the PhotoApp and its tools use that had no member here; numbered after
        // the existing ones (numbers are stored).
        cam_live_view_open = 303,
        /// <summary>
        /// 303 to 309 continue the 300 block with explicit numbers, so their order in the source
        /// does not affect their values.
        /// </summary>
        pho_check_blur_usedesign = 304,
        timer_fun = 305,
        timer_init = 306,
        up = 307,
        open_folder_showme = 308,
        /// <summary>
        /// At 309 this is the highest value; a member added after it without a number would become
        /// 310.
        /// </summary>
        event_write_log = 309,
    }
}
