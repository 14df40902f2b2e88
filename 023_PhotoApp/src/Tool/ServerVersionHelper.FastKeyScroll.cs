/*
 * Moves a style selection by keyboard shortcut through a catalog of print styles and photo types,
 * and scrolls list controls to show the chosen entry. The shortcut selector looks up a target
 * entry in GlobalInfo.curr_print_style_lst for the event's space name, matching photo type
 * (ext_int_1), menu group (ext_int_2) and item number (ext_int_3). It then queues a chain of UI
 * events through UI_INST.do_events. That chain ends in extension events named
 * scroll_to_item_inlist and s2_scroll_to_item_inlist, whose parameter formats match what the two
 * scroll methods below parse. The category handler stores the last clicked category in
 * key_val_dict, and flip type 3 of the selector reads it back. Each method picks the UWP or
 * non-UWP control registry by GlobalInfo.IsUwp, and on an exception it logs and returns false.
 */
using Lib.Model;
using Lib.Trans;
using Newtonsoft.Json;
using PhotoApp.UC;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Mail;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Xml.Serialization;
using Application = System.Windows.Forms.Application;
using Brushes = System.Windows.Media.Brushes;
using Cursors = System.Windows.Input.Cursors;
using Encoder = System.Drawing.Imaging.Encoder;
using Image = System.Drawing.Image;
using MediaTypeNames = System.Net.Mime.MediaTypeNames;
using MessageBox = System.Windows.Forms.MessageBox;
using Path = System.IO.Path;
using MessageBoxResult = System.Windows.MessageBoxResult;
using Button = System.Windows.Controls.Button;
using UserControl = System.Windows.Controls.UserControl;
using System.ComponentModel.Design.Serialization;
using static OpenCvSharp.FileStorage;
using System.Drawing.Imaging;
using static System.Runtime.InteropServices.Marshal;
using System.Windows.Threading;
using System.Windows.Input;
using OpenCvSharp;
using OpenCvSharp.Flann;
using static System.Windows.Forms.DataFormats;
using static System.Windows.Forms.VisualStyles.VisualStyleElement.TrackBar;
using System.Web;
using static System.Net.WebRequestMethods;
using Windows.ApplicationModel.VoiceCommands;

namespace PhotoApp.Tool
{
    public static partial class ServerVersionHelper
    {
        /// <summary>
        /// 快捷键选中某个风格款式-通用函数
        /// </summary>
        private static bool do_ext_style_fastkey_slt_common(do_event_info ev_info, GlobalInfoInst glbinfo = null, int flip_type = 0)
        {
            try
            {
                if (glbinfo == null)
                {
                    glbinfo = GlobalInfo.Instance;
                }
                // The current AI style id comes from the formatting key, and the catalog entry
                // with that aistyle_id gives the current group and item number.
                string aiStyle = FileNameHelper.GetFmtName("{key:curr-ai-style-param-name}", "", glbinfo);
                var _curr_stylecat = GlobalInfo.curr_print_style_lst[ev_info.space_name.ValStr()].FirstOrDefault(a => a.aistyle_id == aiStyle);
                // For an enum, GetHashCode returns its underlying integer value, so
                // curr_photype_tmp can be compared directly with ext_int_1.
                var curr_photype_tmp = glbinfo.curr_photype.GetHashCode();
                int curr_groupno = 1;
                int curr_styleitemno = 0;
                // If the current style is not in this space, the item number stays 0 and the group
                // comes from left-menu-num. Flip types 0 and 1 then look for item 1 of that group
                // first.
                if (_curr_stylecat != null)
                {
                    //左侧菜单组号
                    curr_groupno = _curr_stylecat.ext_int_2;
                    //左侧样式菜单具体的item的序号
                    curr_styleitemno = _curr_stylecat.ext_int_3;
                }
                else//本业没有当前样式
                {
                    curr_groupno = FileNameHelper.GetFmtName("{key:left-menu-num}", "", glbinfo).ValInt();
                }

                uiitem_base _next_stylecat = null;
                //应该切换到下一个组中的1号位置
                if (flip_type == 0)
                {
                    // Flip 0 moves forward: it tries the next item in the group, then item 1 of
                    // the next group, then wraps to group 1 item 1. Example: at group 2 item 4 of
                    // 4, it picks group 3 item 1. If there is no group 3, it picks group 1 item 1.
                    _next_stylecat = GlobalInfo.curr_print_style_lst[ev_info.space_name.ValStr()].FirstOrDefault(a => a.ext_int_1 == curr_photype_tmp && a.ext_int_2 == curr_groupno && a.ext_int_3 == curr_styleitemno + 1);
                    if (_next_stylecat == null) _next_stylecat = GlobalInfo.curr_print_style_lst[ev_info.space_name.ValStr()].FirstOrDefault(a => a.ext_int_1 == curr_photype_tmp && a.ext_int_2 == curr_groupno + 1 && a.ext_int_3 == 1);
                    if (_next_stylecat == null) _next_stylecat = GlobalInfo.curr_print_style_lst[ev_info.space_name.ValStr()].FirstOrDefault(a => a.ext_int_1 == curr_photype_tmp && a.ext_int_2 == 1 && a.ext_int_3 == 1);
                }
                else if (flip_type == 1)
                {
                    // Flip 1 cycles inside the current group only. Example: at item 4 of 4, item 5
                    // is missing, so it wraps to item 1 of the same group.
                    _next_stylecat = GlobalInfo.curr_print_style_lst[ev_info.space_name.ValStr()].FirstOrDefault(a => a.ext_int_1 == curr_photype_tmp && a.ext_int_2 == curr_groupno && a.ext_int_3 == curr_styleitemno + 1);
                    if (_next_stylecat == null) _next_stylecat = GlobalInfo.curr_print_style_lst[ev_info.space_name.ValStr()].FirstOrDefault(a => a.ext_int_1 == curr_photype_tmp && a.ext_int_2 == curr_groupno && a.ext_int_3 == 1);

                }
                else if (flip_type == 2)
                {
                    // Flip 2 steps back inside the group and wraps from item 1 to the last item.
                    // The last item is found as the entry whose number equals the group's entry
                    // count, so items must be numbered 1..n without gaps. Example: four entries,
                    // at item 1, it picks item 4.
                    _next_stylecat = GlobalInfo.curr_print_style_lst[ev_info.space_name.ValStr()].FirstOrDefault(a => a.ext_int_1 == curr_photype_tmp && a.ext_int_2 == curr_groupno && a.ext_int_3 == curr_styleitemno - 1);
                    if (_next_stylecat == null)
                    {
                        var count_in_group = GlobalInfo.curr_print_style_lst[ev_info.space_name.ValStr()].Count(a => a.ext_int_1 == curr_photype_tmp && a.ext_int_2 == curr_groupno);
                        _next_stylecat = GlobalInfo.curr_print_style_lst[ev_info.space_name.ValStr()].FirstOrDefault(a => a.ext_int_1 == curr_photype_tmp && a.ext_int_2 == curr_groupno && a.ext_int_3 == count_in_group);
                    }

                }
                else if (flip_type == 3)//直接选中上次点击后的菜单组中的第1个
                {
                    // Flip 3 reads the value stored by do_ext_s2_on_slt_stylecat and matches it
                    // against ext_int_2. It takes the first entry in list order for that group and
                    // photo type, which is not necessarily item 1.
                    int s2_select_groupno = GlobalInfo.Instance.key_val_dict["last_click_slt_stylecat_no"].ValInt();
                    _next_stylecat = GlobalInfo.curr_print_style_lst[ev_info.space_name.ValStr()].FirstOrDefault(a => a.ext_int_1 == curr_photype_tmp && a.ext_int_2 == s2_select_groupno);
                }
                else if (flip_type == 4)/*选中上一款*/
                {
                    // Flip 4 steps back across groups. It tries the previous item, then the last
                    // item of the previous group (counted the same way as in flip 2), then group 1
                    // item 1. Example: at group 3 item 1, it picks group 2 item n. At group 1 item
                    // 1 there is no group 0, so the result is group 1 item 1 again.
                    _next_stylecat = GlobalInfo.curr_print_style_lst[ev_info.space_name.ValStr()].FirstOrDefault(a => a.ext_int_1 == curr_photype_tmp && a.ext_int_2 == curr_groupno && a.ext_int_3 == curr_styleitemno - 1);
                    if (_next_stylecat == null)
                    {
                        _next_stylecat = GlobalInfo.curr_print_style_lst[ev_info.space_name.ValStr()].FirstOrDefault(a => a.ext_int_1 == curr_photype_tmp && a.ext_int_2 == curr_groupno-1 && a.ext_int_3 == GlobalInfo.curr_print_style_lst[ev_info.space_name.ValStr()].FindAll(new Predicate<uiitem_base>(b=>b.ext_int_2== curr_groupno-1 && b.ext_int_1 == curr_photype_tmp)).Count);
                    }
                    if (_next_stylecat == null) _next_stylecat = GlobalInfo.curr_print_style_lst[ev_info.space_name.ValStr()].FirstOrDefault(a => a.ext_int_1 == curr_photype_tmp && a.ext_int_2 == 1 && a.ext_int_3 == 1);
                }
                else if (flip_type > 4)//大于4的判断的aiid相同直接返回
                {
                    // Flip values above 4 are themselves a style id. The number is compared as a
                    // string with aistyle_id, and photo type and group are not checked.
                    _next_stylecat = GlobalInfo.curr_print_style_lst[ev_info.space_name.ValStr()].FirstOrDefault(a => a.aistyle_id == flip_type.ToString());
                }
                // This is reached when no branch found an entry, and also for negative flip types,
                // because no branch handles them.
                if (_next_stylecat == null)
                {
                    Loger.error("没有可以选中的风格，无法快捷键选中风格");
                    Loger.info_detail_group_api($"API-{glbinfo.pho_group_set_filename.curr_pho_group_no}-{glbinfo.curr_group_uid}", $"没有可以选中的风格，无法快捷键选中风格");
                    return false;
                }

                int to_photype = curr_photype_tmp;
                int to_groupno = _next_stylecat.ext_int_2;
                int to_itemno = _next_stylecat.ext_int_3;
                // A group change picks the event chain that first raises the click event on the
                // target category container.
                bool is_group_changed = curr_groupno != to_groupno;
                // Flip 3 always takes the same-group chain, so the events_after_click reference on
                // the category container is left out.
                if (flip_type == 3)//选中上一次点击涉猎菜单的特殊情况需要强制刷新风格工具条
                {
                    is_group_changed = false;
                }
                // Builds two comma-separated uicodes, one for the primary screen and one prefixed
                // with Screen2Name. Example: photype 3, group 2, item 5 gives
                // "img-demo-3-2-5,<Screen2Name>-img-demo-3-2-5".
                string target_pho_uicodestr = $"img-demo-[photype]-[groupno]-[itemno],{GlobalInfo.Screen2Name}-img-demo-[photype]-[groupno]-[itemno]".Replace("[photype]", glbinfo.curr_photype.GetHashCode().ToString()).Replace("[groupno]", to_groupno.ToString()).Replace("[itemno]", to_itemno.ToString());
                // The title string below ends with a comma, so it splits into "content_group-3_2"
                // and an empty string. That gives two titles to pair by position with these two
                // slt codes, which satisfies the equal-length check in
                // do_ext_scroll_to_item_inlist. The [itemno] replacement on the title has no
                // placeholder to act on.
                string target_pho_uicodestr_slt = $"container-container-slt-[photype]-[groupno]-[itemno],{GlobalInfo.Screen2Name}-container-container-slt-[photype]-[groupno]-[itemno]".Replace("[photype]", glbinfo.curr_photype.GetHashCode().ToString()).Replace("[groupno]", to_groupno.ToString()).Replace("[itemno]", to_itemno.ToString());
                string target_pho_uicodestr_title = $"content_group-[photype]_[groupno],"
                        .Replace("[photype]", glbinfo.curr_photype.GetHashCode().ToString()).Replace("[groupno]", to_groupno.ToString()).Replace("[itemno]", to_itemno.ToString());
                //风格预览区域的风格滚动到slt属性的图片的那个位置
                if (is_group_changed==false)
                {
                    // Same-group chain: set aistyle-slt-type to fastkey synchronously, raise
                    // do_events_1 on the target thumbnail, scroll the primary list to its slt
                    // container, then scroll the second-screen strip using "photype,group,item".
                    UI_INST.do_events(new List<condition_event_info>()
                    {
                        new condition_event_info()
                        {
                            events=new List<do_event_info>()
                            {
                                new do_event_info()
                                {
                                    do_event=eventtype.keyvalue_changed,
                                    event_name="重置选中操作类型",
                                    is_asyn=false,
                                    do_event_param=new param_info()
                                    {
                                        key="aistyle-slt-type",
                                        val="fastkey",

                                    }
                                },
                                new do_event_info()
                                {
                                    do_event=eventtype.do_event_ref,
                                    do_event_param=new param_info()
                                    {
                                        ref_event_name="do_events_1",
                                        target_uicode=target_pho_uicodestr
                                    },
                               },
                                new do_event_info()
                                {
                                    do_event=eventtype.event_ext,
                                      event_ext_name = "scroll_to_item_inlist",//调用函数名称
                                      do_event_param = new param_info()
                                      {
                                          target_uicode=target_pho_uicodestr_title,
                                          val_text=target_pho_uicodestr_slt
                                      }
                                },
                                new do_event_info()
                                {
                                    do_event=eventtype.event_ext,
                                     event_ext_name="s2_scroll_to_item_inlist",//调用函数名称
                                     do_event_param=new param_info()
                                     {
                                          target_uicode="s2-content_group_container",
                                          val_text=glbinfo.curr_photype.GetHashCode().ToString()+","+to_groupno.ToString()+","+to_itemno.ToString()
                                     }
                                }
                            }
                        }
                    });
                }
                else//滚动到当前菜单风格的位置
                {
                    // Group-changed chain: first raise events_after_click on the category
                    // container, then run the same steps as the same-group chain. Here the
                    // thumbnail reference carries do_event_delay=300, which the same-group chain
                    // does not.
                    UI_INST.do_events(new List<condition_event_info>()
                    {
                        new condition_event_info()
                        {
                             events=new List<do_event_info>()
                             {
                                  new do_event_info()
                                  {//强行触发某款式的选中
                                       // The category container code uses an underscore between
                                       // photo type and group. Example: photype 3, group 2 gives
                                       // "container_cat-3_2".
                                       do_event=eventtype.do_event_ref,
                                       do_event_param=new param_info()
                                       {
                                           ref_event_name="events_after_click",
                                            target_uicode=string.Format("container_cat-{0}_{1}",curr_photype_tmp,to_groupno)
                                       }
                                  },
                                new do_event_info()
                                {
                                    do_event=eventtype.keyvalue_changed,
                                    event_name="重置选中操作类型",
                                    is_asyn=false,
                                    do_event_param=new param_info()
                                    {
                                        key="aistyle-slt-type",
                                        val="fastkey",

                                    }
                                },
                                new do_event_info()
                                {
                                    do_event=eventtype.do_event_ref,
                                         do_event_delay=300,
                                    do_event_param=new param_info()
                                    {
                                        ref_event_name="do_events_1",
                                        target_uicode=target_pho_uicodestr
                                    },
                               },
                                new do_event_info()
                                {
                                    do_event=eventtype.event_ext,
                                      event_ext_name = "scroll_to_item_inlist",//调用函数名称
                                      do_event_param = new param_info()
                                      {
                                          target_uicode=target_pho_uicodestr_title,
                                          val_text=target_pho_uicodestr_slt
                                      }
                                },
                                new do_event_info()
                                {
                                    do_event=eventtype.event_ext,
                                     event_ext_name="s2_scroll_to_item_inlist",//调用函数名称
                                     do_event_param=new param_info()
                                     {
                                          target_uicode="s2-content_group_container",
                                          val_text=glbinfo.curr_photype.GetHashCode().ToString()+","+to_groupno.ToString()+","+to_itemno.ToString()
                                     }
                                }
                             }
                        }
                    });
                }

                // True only means a target entry was found and the chain was passed to
                // UI_INST.do_events.
                return true;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                Loger.info_detail_group_api($"API-{glbinfo.pho_group_set_filename.curr_pho_group_no}-{glbinfo.curr_group_uid}", "发生了异常：" + ex + "," + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Scrolls list controls to items. The titles in target_uicode and the items in val_text
        /// are paired by position after splitting on commas, and each title names a list control
        /// whose ScrollToItem receives the paired item code.
        /// </summary>
        internal static bool do_ext_scroll_to_item_inlist(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (glbinfo == null)
                {
                    glbinfo = GlobalInfo.Instance;
                }
                // A null target_uicode or val_text throws on Split, which the catch turns into
                // false.
                if (ev_info.do_event_param == null) return false;
                var target_titles = ev_info.do_event_param.target_uicode.Split(',').ToArray();
                var target_items = ev_info.do_event_param.val_text.Split(',').ToArray();
                // If the counts differ, nothing is scrolled. Empty fields count too: "a," splits
                // into two parts.
                if (target_titles.Length != target_items.Length)
                {
                    return false;
                }

                for (int i = 0; i < target_titles.Length; i++)
                {
                    var target_title = target_titles[i];
                    var target = target_items[i];
                    // The first registered element for the title is used. An empty title, or an
                    // element of a different control type, is skipped without an error.
                    if (!GlobalInfo.IsUwp)
                    {
                        if (UI_INST.uielement_uiitem_uicode_fe.Get(target_title).FirstOrDefault() is UC_BG_List group)
                        {
                            group.ScrollToItem(target);
                        }
                    }
                    else
                    {
                        if (UI_INST_Uwp.uielement_uiitem_uicode_fe.Get(target_title).FirstOrDefault() is UC_BG_List_Uwp group)
                        {
                            group.ScrollToItem(target);
                        }
                    }
                }
                // Returns true even when no control was found for any title.
                return true;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                Loger.info_detail_group_api($"API-{glbinfo.pho_group_set_filename.curr_pho_group_no}-{glbinfo.curr_group_uid}", "发生了异常：" + ex + "," + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// 风格选择器中风格点击后需要滚动到属性s字段属性中的照片风格
        /// </summary>
        /// <param name="ev_info"></param>
        /// <param name="glbinfo"></param>
        /// <returns></returns>
        internal static bool do_ext_s2_scroll_to_item_inlist(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (glbinfo == null)
                {
                    glbinfo = GlobalInfo.Instance;
                }
                if (ev_info.do_event_param == null) return false;
                var target_titles = ev_info.do_event_param.target_uicode.Split(',').ToArray();
                var target_items = ev_info.do_event_param.val_text.Split(',').ToArray();
                if (target_items.Length != 3)
                {
                    return false;
                }

                for (int i = 0; i < target_titles.Length; i++)
                {
                    var target_title = target_titles[i];
                    // The item number is the same for every title, so multiple titles all scroll
                    // to the same position.
                    var sltno = target_items[2].ValInt();
                    if (!GlobalInfo.IsUwp)
                    {
                        if (UI_INST.uielement_uiitem_uicode_fe.Get(target_title).FirstOrDefault() is UC_StyleList group)
                        {
                            group.ScrollToItem(sltno);
                        }
                    }
                    else
                    {
                        if (UI_INST_Uwp.uielement_uiitem_uicode_fe.Get(target_title).FirstOrDefault() is UC_StyleList_Uwp group)
                        {
                            // On UWP the scroll is awaited inside the lambda handed to
                            // begin_do_ui; the non-UWP branch calls ScrollToItem directly.
                            StaticTool.begin_do_ui(group, async () => { await group.ScrollToItem(sltno); });

                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                Loger.info_detail_group_api($"API-{glbinfo.pho_group_set_filename.curr_pho_group_no}-{glbinfo.curr_group_uid}", "发生了异常：" + ex + "," + ex.StackTrace);
                return false;
            }
        }
        /// <summary>
        /// 选中风格十大类中某个类后，风格工具条需要响应
        /// </summary>
        /// <param name="ev_info"></param>
        /// <param name="glbinfo"></param>
        /// <returns></returns>
        internal static bool do_ext_s2_on_slt_stylecat(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (glbinfo == null)
                {
                    glbinfo = GlobalInfo.Instance;
                }
                if (ev_info.do_event_param == null) return false;
                // Empty and whitespace parts are dropped here, unlike in the two scroll methods,
                // so a trailing comma adds no title.
                var target_titles = ev_info.do_event_param.target_uicode.Split(',').Where(a => !string.IsNullOrWhiteSpace(a)).ToArray();
                var target_items = ev_info.do_event_param.val_text.Split(',').Where(a => !string.IsNullOrWhiteSpace(a)).ToArray();
                //1,2,3,5 1,3,1,22 目标样式菜单父类的第几个位置，第几个菜单下的哪个小类
                for (int j = 0; j < target_titles.Length; j++)
                {
                    var target_title = target_titles[j];
                    // Fields 0 and 1 are read on every pass regardless of j. If val_text has fewer
                    // than two non-empty fields, indexing throws and the method returns false.
                    // Example: "2,7" gives group "2" and category "7".
                    var stylegroup = target_items[0].ValStr();
                    var stylecat = target_items[1].ValStr();
                    // The category, not the group, is stored under last_click_slt_stylecat_no.
                    // Flip 3 of the shortcut selector later reads it back and compares it with
                    // ext_int_2.
                    GlobalInfo.Instance.key_val_dict["last_click_slt_stylecat_no"] = stylecat;
                    List<string> lst_style_new = new List<string>();
                    // Always reads the "" space, whatever space name the event carries. Each
                    // entry's ext_arr_1 needs at least six elements, or indexing throws and the
                    // method returns false.
                    for (int i = 0; i < GlobalInfo.curr_print_style_lst[""].Count; i++)
                    {
                        var style_item = GlobalInfo.curr_print_style_lst[""][i];
                        var style_item_stylegroup = style_item.ext_arr_1[2];
                        var style_item_stylecat = style_item.ext_arr_1[3];
                        var style_item_pho_iconpath = style_item.ext_arr_1[4];
                        var style_item_pho_showpath = style_item.ext_arr_1[5];
                        // The comparison is an exact string match, so "02" does not match "2".
                        if (!(style_item_stylegroup == stylegroup && style_item_stylecat == stylecat)) continue;
                        lst_style_new.Add(style_item_pho_showpath);
                    }
                    if (!GlobalInfo.IsUwp)

                    {
                        if (UI_INST.uielement_uiitem_uicode_fe.Get(target_title).FirstOrDefault() is UC_StyleList group)
                        {
                            // The non-UWP branch converts each path to a bitmap before handing
                            // init_pho to begin_do_ui. The UWP branch passes the path strings
                            // unchanged.
                            var lst_img = lst_style_new.Select(a => UI_INST.ToBitmapImg_Static(a)).ToList();
                            StaticTool.begin_do_ui(group, () =>
                            {
                                group.init_pho(lst_img);
                            });
                        }
                    }
                    else
                    {
                        if (UI_INST_Uwp.uielement_uiitem_uicode_fe.Get(target_title).FirstOrDefault() is UC_StyleList_Uwp group)
                        {

                            var lst_img = lst_style_new.ToList();
                            StaticTool.begin_do_ui(group, () =>
                            {
                                group.init_pho(lst_img);
                            });
                        }
                    }

                }

                return true;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                Loger.info_detail_group_api($"API-{glbinfo.pho_group_set_filename.curr_pho_group_no}-{glbinfo.curr_group_uid}", "发生了异常：" + ex + "," + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// 按照快捷键切换到某个phtype
        /// </summary>
        /// <param name="ev_info"></param>
        /// <param name="glbinfo"></param>
        /// <param name="model">0正序，1倒序</param>
        /// <returns></returns>
        internal static bool do_ext_photype_fastkey_slt_next(do_event_info ev_info, GlobalInfoInst glbinfo = null, int model = 0)
        {
            try
            {
                if (glbinfo == null)
                {
                    glbinfo = GlobalInfo.Instance;
                }
                // curr_photype in glbinfo is overwritten from the formatting key before the next
                // type is computed, so the shared state changes even if a later step fails.
                glbinfo.curr_photype = (pho_type)FileNameHelper.GetFmtName("{key:curr_photype}", "", glbinfo).ValInt();//当前照片类型
                //正序切换phtype，// 正序排序所有photype
                var next_photype = new List<int>(photype_cat_dict.Keys).ToList().OrderBy(a => a).ToList();
                // The order is the ascending keys of photype_cat_dict. Example: keys {1,2,5},
                // current 5, model 0 gives index 3, which wraps to 0, so the target is 1. Model 1
                // at 1 gives -1, which wraps to 2, so the target is 5.
                var curr_photypes_index = next_photype.IndexOf(glbinfo.curr_photype.GetHashCode());
                // If the current type is not a key, IndexOf gives -1, so model 0 lands on the
                // first type and model 1 on the last. Any other model value leaves -1, indexing
                // throws, and the method returns false.
                if (model == 0)
                {
                    curr_photypes_index++;
                }
                else if (model == 1)
                {
                    curr_photypes_index--;
                    if (curr_photypes_index < 0) curr_photypes_index = next_photype.Count - 1;
                }


                // This wrap covers both directions. With no keys, the index becomes 0 and indexing
                // the empty list throws, which returns false.
                if (curr_photypes_index >= next_photype.Count) curr_photypes_index = 0;
                var target_photype = next_photype[curr_photypes_index];
                //pho_show-123 slt 最外层的一个边框表示的选中pho-show,1-1-123
                string target_pho_uicodestr = $"container-photype-slt-1-1-[photype]".Replace("[photype]", target_photype.GetHashCode().ToString());
                // Selects the new type by raising do_events_2 on container-photype-slt-1-1-<type>.
                // target_photype is an int, so its GetHashCode is the same number.
                UI_INST.do_events(new List<condition_event_info>()
                {
                    new condition_event_info()
                    {
                        events=new List<do_event_info>()
                        {
                            new do_event_info()
                            {
                                do_event=eventtype.do_event_ref,
                                do_event_param=new param_info()
                                {
                                    ref_event_name="do_events_2",
                                    target_uicode=target_pho_uicodestr
                                }
                            }
                        }
                    }
                });
                return true;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                Loger.info_detail_group_api($"API-{glbinfo.pho_group_set_filename.curr_pho_group_no}-{glbinfo.curr_group_uid}", "发生了异常：" + ex + "," + ex.StackTrace);
                return false;
            }
        }
    }
}
