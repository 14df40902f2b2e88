/*
 * Builds two extra UI elements for a customer screen and splices them into an existing element
 * tree. Process reads optional override files under solu_assets\customer in the application base
 * directory. It creates a looping three-image loading container, driven by subscriber messages
 * that the container publishes to itself, and a clickable image button that publishes a webpage
 * request carrying a URL. It inserts each element into the tree through the static list helpers,
 * registers both with the follow data, and returns them. The helpers find a target by uicode among
 * top-level items or their direct children, and leave the tree unchanged when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lib.Interface;
using Lib.Model;

namespace Lib.Customer
{
    /// <summary>
    /// Implements ICustomer; both enable methods return true with no condition, and do_subscriber
    /// has an empty body, so any message type passed to it has no effect.
    /// </summary>
    public class CustomerHelper : ICustomer
    {
        public bool enable () => true;
        public bool enable_webpage ()
        {
            return true;
        }

        public void do_subscriber ( string msgtype )
        {

        }
        /// <summary>
        /// Expects p_elesall to be a List&lt;uiitem_base&gt; and p_followData to be a UIFollowData,
        /// and modifies both in place. The returned list holds only the two new elements, in
        /// creation order: the loading container, then the button.
        /// </summary>
        public object Process ( object p_elesall, object p_followData )
        {
            var ret_eles = new List<uiitem_base> ();


            // Default target for the button when no url.txt exists: the bundled start page, given
            // as an absolute file path under the base directory.
            string URL = AppDomain.CurrentDomain.BaseDirectory + @"solu_assets\customer\pagestart\index.html";

            string url_path = AppDomain.CurrentDomain.BaseDirectory + @"solu_assets\customer\url.txt";
            if ( File.Exists ( url_path ) )
            {
                // Only the first line counts. An empty file yields null, the checks below skip it,
                // and the button then publishes a null URL.
                URL = File.ReadAllLines ( url_path ).FirstOrDefault ();

                // A value that does not start with "http" (checked case-insensitively) is treated
                // as a path relative to the base directory. For example, "pages\a.html" becomes
                // BaseDirectory + "pages\a.html" if that file exists; otherwise the relative text
                // is kept as read. Path.Combine returns a rooted value unchanged, so absolute
                // paths also pass through.
                if ( !string.IsNullOrWhiteSpace ( URL ) && !URL.ToLower ().StartsWith ( "http" ) )
                {
                    var new_path = Path.Combine ( AppDomain.CurrentDomain.BaseDirectory, URL );
                    if ( File.Exists ( new_path ) )
                    {
                        URL = new_path;
                    }
                }
            }
            var loading_img_1_path = AppDomain.CurrentDomain.BaseDirectory + @"solu_assets\customer\imgs\img-01.png";
            var loading_img_2_path = AppDomain.CurrentDomain.BaseDirectory + @"solu_assets\customer\imgs\img-02.png";
            var loading_img_3_path = AppDomain.CurrentDomain.BaseDirectory + @"solu_assets\customer\imgs\img-03.png";
            var btn_h5_path = AppDomain.CurrentDomain.BaseDirectory + @"solu_assets\customer\imgs\btn-h5.png";


            // The as-casts yield null on a wrong type, and the next dereference of eles or
            // followData then throws.
            var eles = p_elesall as List<uiitem_base>;
            var followData = p_followData as UIFollowData;

            var loading_uicode = "uicode-uifollow-customer-loading-1";
            var loading_img_1_uicode = "aigcloading-idx-img-1";
            var loading_img_2_uicode = "aigcloading-idx-img-2";
            var loading_img_3_uicode = "aigcloading-idx-img-3";

            var parent_item_code = "template-item-1-1";


            // Throws unless eles contains a top-level item with this uicode that has at least one
            // child, since FirstOrDefault can return null and First throws on an empty list.
            var design_template = eles.FirstOrDefault ( a => a.uicode == parent_item_code ).ele_childs.First ();
            // A single rectangle sizes the container and each of its three images, so the images
            // fill the container and stack exactly on top of each other.
            var left_top_area = new { Left = 30, Top = 30, Width = 436, Height = 570 };
            // The cycle publishes its next message 2500 ms after each stage starts. The 2200 ms
            // animation below therefore ends 300 ms before the following stage is triggered.
            var loading_img_show_delay_millsec = 2500;
            var dur_millsec = 2200;

            var show_slide_from_right = ShaderEffectType.Mengpai_Transition_SlideIn_Show_FromRight;


            // Passed as val together with the enum in animation_type, so each animation event
            // carries both the effect type and this name.
            var animation_type = "Show_Slide_From_Right";

            // The container's uicode is the subscriber message suffix and the follow-data key used
            // below. Each image's uicode is both the animation target and part of the message
            // names that drive the cycle.
            var new_container_eleimg_1 = new uiitem_base
            {
                id = "217e6135-76f0-4422-996a-fc6815804ae5",
                uicode = loading_uicode,
                layer_type = layertype.BG_Container,
                width = left_top_area.Width,
                height = left_top_area.Height,
                left = left_top_area.Left,
                top = left_top_area.Top,
                ele_childs = new List<uiitem_base>
                {
                    new uiitem_base
                    {
                        id = "f4506999-3ca6-4125-9240-c903e3374d37",
                        uicode = loading_img_1_uicode,
                        layer_type = layertype.Img,
                        width = left_top_area.Width,
                        height = left_top_area.Height,
                        stretch = Stretch.UniformToFill,
                        file_path = loading_img_1_path,
                    },
                      new uiitem_base
                    {
                        id = "197be3f1-72a1-4d9b-be57-4c0ba43ddd29",
                        uicode = loading_img_2_uicode,
                        layer_type = layertype.Img,
                        width = left_top_area.Width,
                        height = left_top_area.Height,
                        stretch = Stretch.UniformToFill,
                        file_path = loading_img_2_path,
                    },
                       new uiitem_base
                    {
                        id = "b8606293-6b27-4989-9a52-5c0ce1c1c923",
                        uicode = loading_img_3_uicode,
                        layer_type = layertype.Img,
                        width = left_top_area.Width,
                        height = left_top_area.Height,
                        stretch = Stretch.UniformToFill,
                        file_path = loading_img_3_path,
                    },
                },
                events_after_loaded = new List<condition_event_info> //图层载入完成后的事件
                {
                    new condition_event_info
                    {
                            // Starts the cycle: once the container has loaded, stage 1's message
                            // is published after the 2500 ms delay.
                            events = new List<do_event_info> {
                                new do_event_info { //显示第一张图片
                                    do_event = eventtype.publish_subscriber,
                                    do_event_delay = loading_img_show_delay_millsec,
                                    do_event_param =new param_info { val=$"aigcloading-show-{loading_img_1_uicode}" }
                                }
                            }
                    }
                },
                events_after_subscribe = new List<condition_event_info> //订阅自定义消息后的事件
                {
                    new condition_event_info //显示第一张
                    {
                        // Each stage subscribes to its own message and publishes the next stage's
                        // message after the delay: image 1 leads to 2, 2 leads to 3, and 3 leads
                        // back to 1. The cycle therefore repeats for as long as the container
                        // stays loaded.
                        name="显示轮循1",
                            conditions = new List<do_event_conditon> {
                                new do_event_conditon {
                                    target_cat=condition_target_cat.Subscriber,
                                    subscriber_type= $"aigcloading-show-{loading_img_1_uicode}"
                                }
                            },
                            events = new List<do_event_info> {
                                new do_event_info { //图层完成时显示第二张
                                   // Stage 1 alone also makes images 2 and 3 visible, which it
                                   // does before animating image 1, so both lie ready beneath it
                                   // before the slide runs.
                                   events_after_done= new List<condition_event_info> {
                                        new condition_event_info
                                        {
                                                events = new List<do_event_info> {
                                                    new do_event_info { //显示第二张图片
                                                        // target_uicode takes a comma-separated list here,
                                                        // so one event affects both images.
                                                        do_event = eventtype.visible,
                                                        do_event_param =new param_info {
                                                            target_uicode= $"{loading_img_2_uicode},{loading_img_3_uicode}"}
                                                    },
                                                     new do_event_info { //动画隐藏第一张图片===
                                                        do_event = eventtype.event_ext,
                                                        event_ext_name="animation_local",
                                                        do_event_param =new param_info {
                                                            animation_type= show_slide_from_right,
                                                            animation_dur_millsec = dur_millsec,
                                                            target_uicode= loading_img_1_uicode,
                                                            val = animation_type
                                                        }
                                                    }
                                                }
                                        }
                                    }
                                },
                                new do_event_info { //从第二张开始,持续显示效果===
                                    do_event = eventtype.publish_subscriber,
                                    do_event_delay = loading_img_show_delay_millsec,
                                    do_event_param =new param_info { val=$"aigcloading-show-{loading_img_2_uicode}" }
                                }
                            }
                    },
                      new condition_event_info //显示第二张
                    {
                        name="显示轮循2",
                            conditions = new List<do_event_conditon> {
                                new do_event_conditon {
                                    target_cat=condition_target_cat.Subscriber,
                                    subscriber_type= $"aigcloading-show-{loading_img_2_uicode}"
                                }
                            },
                            events = new List<do_event_info> {
                                new do_event_info { //图层完成时隐藏第二张
                                   events_after_done= new List<condition_event_info> {
                                        new condition_event_info
                                        {
                                                events = new List<do_event_info> {
                                                     new do_event_info { //动画隐藏第二张图片===
                                                        do_event = eventtype.event_ext,
                                                        event_ext_name="animation_local",
                                                        do_event_param =new param_info {
                                                            animation_type= show_slide_from_right,
                                                            animation_dur_millsec = dur_millsec,
                                                            target_uicode= loading_img_2_uicode,
                                                            val = animation_type
                                                        }
                                                    }
                                                }
                                        }
                                    }
                                },
                                new do_event_info { //从第三张开始,持续显示效果===
                                    do_event = eventtype.publish_subscriber,
                                    do_event_delay = loading_img_show_delay_millsec,
                                    do_event_param =new param_info { val=$"aigcloading-show-{loading_img_3_uicode}" }
                                }
                            }
                    },
                     new condition_event_info //显示第三张
                    {
                        name="显示轮循3",
                            conditions = new List<do_event_conditon> {
                                new do_event_conditon {
                                    // Stage 3 animates image 3 but makes nothing visible again
                                    // before it publishes stage 1's message, so the next pass
                                    // depends on stage 1's visible event for images 2 and 3.
                                    target_cat=condition_target_cat.Subscriber,
                                    subscriber_type= $"aigcloading-show-{loading_img_3_uicode}"
                                }
                            },
                            events = new List<do_event_info> {
                                new do_event_info {
                                    // This is the only stage event with a fixed id. Its own event
                                    // sets no do_event; it exists to carry the nested
                                    // events_after_done.
                                    id="aigcloading-id-ev-idx-ani-3",
                                   events_after_done= new List<condition_event_info> {
                                        new condition_event_info
                                        {
                                                events = new List<do_event_info> {
                                                    new do_event_info { //图层完成后显示下一个动画
                                                        do_event = eventtype.event_ext,
                                                        event_ext_name="animation_local",
                                                        do_event_param =new param_info {
                                                            animation_type= show_slide_from_right,
                                                            animation_dur_millsec = dur_millsec,
                                                            target_uicode= loading_img_3_uicode,
                                                            val = animation_type
                                                        }
                                                      }
                                                }
                                        }
                                    }
                                },
                                new do_event_info { //从第一张开始
                                    do_event = eventtype.publish_subscriber,
                                    do_event_delay = loading_img_show_delay_millsec,
                                    do_event_param =new param_info { val=$"aigcloading-show-{loading_img_1_uicode}" }
                                }
                            }
                    },
                }
            };
            // If no top-level item has a direct child coded "loading-1-1", nothing is inserted.
            // The container is still returned and registered with followData in the next lines.
            insert_before ( eles, "loading-1-1", new_container_eleimg_1 );
            ret_eles.Add ( new_container_eleimg_1 );
            // The indexer assignment links the container's code to the item it was placed before,
            // and replaces any earlier entry for the same key.
            followData.uicode_followcodes_visiblehide[loading_uicode] = "loading-1-1";
            followData.uicode_templatesize.Add ( loading_uicode ); //模板宽高要一样===



            // These defaults stay in effect unless the loc file below parses; each value is in the
            // same units as the loading area above.
            var btn_h5_left = 10;
            var btn_h5_top = 875;
            var btn_h5_width = 200;
            var btn_h5_height = 150;

            // The expected format is one integer per line, in the order left, top, width, height,
            // rotate, zindex.
            var h5_btn_autolocfile = AppDomain.CurrentDomain.BaseDirectory + @"solu_assets\customer\btn-h5.loc.txt";
            if ( File.Exists ( h5_btn_autolocfile ) )
            {
                var locstr  = File.ReadAllLines ( h5_btn_autolocfile );

                try
                {
                    // The values are assigned one at a time, so a failure keeps whatever was set
                    // before it. For example, a two-line file sets left and top, then indexing
                    // locstr[2] throws and is caught, and width and height keep 200 and 150. A
                    // four-line file sets all four values before locstr[4] throws.
                    btn_h5_left = int.Parse ( locstr[0] );
                    btn_h5_top = int.Parse ( locstr[1] );
                    btn_h5_width = int.Parse ( locstr[2] );
                    btn_h5_height = int.Parse ( locstr[3] );
                    var rotate = int.Parse ( locstr[4] );
                    var zindex = int.Parse ( locstr[5] );
                }
                catch ( Exception )
                {
                }
            }
            // The button is the only element that receives followData.AddToCanDesign. Its click
            // publishes "show-webpage" with the URL resolved above in val_text.
            var btn_h5_eleimg = new uiitem_base
            {
                id = "213d6357-3dd6-4978-9ad3-3be8cd0021a0",
                uicode = "uicode-uifollow-btn-h5",
                layer_type = layertype.Img,
                width = btn_h5_width,
                height = btn_h5_height,
                left = btn_h5_left,
                top = btn_h5_top,
                stretch = Stretch.Uniform,
                enable_btnstyle = true,
                file_path = btn_h5_path,
                ext_10 = "is_design_addnew",
                events_after_click = new List<condition_event_info>
                {
                    new condition_event_info
                    {
                            events = new List<do_event_info>
                            {
                                new do_event_info { //显示webpage
                                    id="818d227d-89ed-43dc-b1f4-b20942a31e75",
                                    do_event = eventtype.publish_subscriber,
                                    do_event_param =new param_info { val="show-webpage",val_text= URL}
                                }
                            }
                    }
                }
            };
            // Like insert_before, this does nothing when the code is not found among the children
            // of a top-level item, but the button is still returned and registered.
            add_after ( eles, "code-left-menu-lst-container", btn_h5_eleimg );
            ret_eles.Add ( btn_h5_eleimg );
            followData.AddToCanDesign ( btn_h5_eleimg );
            return ret_eles;
        }

        /// <summary>
        /// Searches only one level deep: top-level items whose direct children include the code.
        /// Grandchildren are never matched, and top-level items themselves never match. Only the
        /// first matching container and the first matching child are used.
        /// </summary>
        internal static void insert_before ( List<uiitem_base> eles, string uicode, uiitem_base add_new_container )
        {
            var container = eles.FirstOrDefault ( a => a.ele_childs != null && a.ele_childs.Any ( b => b.uicode == uicode ) );
            if ( container == null )
                return;
            var target = container.ele_childs.FirstOrDefault ( a => a.uicode == uicode );
            if ( target == null )
                return;
            var index = container.ele_childs.IndexOf ( target );
            if ( index == -1 )
                return;
            // Inserting at the target's index pushes the target and every later sibling one
            // position to the right, so the new element comes before the target.
            container.ele_childs.Insert ( index, add_new_container );
        }
        internal static void add_after ( List<uiitem_base> eles, string uicode, uiitem_base add_new_container )
        {
            var container = eles.FirstOrDefault ( a => a.ele_childs != null && a.ele_childs.Any ( b => b.uicode == uicode ) );
            if ( container == null )
                return;
            var target = container.ele_childs.FirstOrDefault ( a => a.uicode == uicode );
            if ( target == null )
                return;
            var index = container.ele_childs.IndexOf ( target );
            if ( index == -1 )
                return;
            // With children [A, B] and target B at index 1, the insert happens at index 2, which
            // equals Count. List.Insert accepts that and appends, giving [A, B, new].
            container.ele_childs.Insert ( index + 1, add_new_container );
        }
        internal static void append_child ( List<uiitem_base> eles, string uicode, uiitem_base add_new_container )
        {
            // Unlike the other two helpers, this matches the top-level item's own uicode and adds
            // the element as its last child, not as a sibling.
            var container = eles.FirstOrDefault ( a => a.uicode == uicode );
            if ( container == null )
                return;
            // An item with no child list gets one created, so appending never fails for lack of a
            // list.
            if ( container.ele_childs == null )
                container.ele_childs = new List<uiitem_base> ();
            container.ele_childs.Add ( add_new_container );
        }
    }
}
