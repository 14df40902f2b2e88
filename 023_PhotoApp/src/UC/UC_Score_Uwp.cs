/*
 * Drives a drag-to-rate control. The user drags a marker image along a canvas of five 150-px
 * steps, gold and gray star and score items light up as it passes, and on release the marker snaps
 * to a whole score. That score scrolls a number strip and triggers medal animations through
 * UI_INST event lists. Pointer handlers move img_drag's Canvas.Left, check_light_animation
 * previews while the pointer moves, and update_score_value snaps and commits; both pass the score
 * to do_set_largenum_animation, which remembers the last score so it can skip repeats. A
 * once-per-second timer and a DoEventCommon subscription handle an inactivity timeout and a reset
 * message that returns everything to the empty state.
 */
using PhotoApp.Enums;  
using System; 
using System.Linq; 
using System.Numerics;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Security.Cryptography;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Xml.Linq;
using Windows.UI;
using Windows.UI.Composition;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Hosting;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Navigation;

namespace PhotoApp.UC
{
    /// <summary>勋章</summary>
    public partial class UC_Score_Uwp : Grid, IMsgManager
    {

        /// <summary>
        /// Pixel width of one score step; Canvas.Left / width_item gives the score. PointerMoved's
        /// clamp repeats 150 as a literal, so both have to change together.
        /// </summary>
        int width_item = 150;
        int width_count = 5;
        /// <summary>
        /// Marker's Canvas.Left captured on pointer press; the drag adds the pointer's X delta to
        /// it.
        /// </summary>
        double mousedown_ico_x = 60;
        uiitem_base? curr_item = null;
        /// <summary>
        /// UI code of the vertical number strip that do_set_largenum_animation scrolls.
        /// </summary>
        string uicode_score_show_container = "img_score_showlarge_lst";
        bool curr_is_draging = false;
        DateTime time_masklayer_pointerpressed = DateTime.MinValue;
        /// <summary>鼠标按下时坐标</summary>
        Windows.Foundation.Point mousedown_pt = new Windows.Foundation.Point();
        /// <summary>
        /// The star loops index these arrays 0 through 5, so each of the four ico/score arrays
        /// needs at least six elements before a score is shown; item i turns gold once the score
        /// reaches i.
        /// </summary>
        FrameworkElement[] items_gold_ico = new FrameworkElement[0];
        FrameworkElement[] items_gray_ico = new FrameworkElement[0];
        FrameworkElement[] items_gold_score = new FrameworkElement[0];
        FrameworkElement[] items_gray_score = new FrameworkElement[0];
        FrameworkElement[] items_score_large = new FrameworkElement[0];
        /// <summary>
        /// Whether the previous tick saw the advert page flag set; used to detect the tick on which
        /// the page is entered.
        /// </summary>
        bool is_page_adv_last = false;
        Canvas cv_drag_container = null;
        Image img_drag = null;
        Border bd_gold_done = null;
        private System.Windows.Forms.Timer timer = null;
        /// <summary>
        /// Deadline for the page_adv_score_timeout message; MaxValue means it is not armed until
        /// the advert page is first entered.
        /// </summary>
        DateTime time_goindex = DateTime.MaxValue;
        int timeout_sec = 30;
        /// <summary>
        /// Score last sent to the number strip; its offset (-140 × score, e.g. -280 for 2) is the
        /// start of the next scroll.
        /// </summary>
        int score_add_last = 0;
        /// <summary>
        /// Vertical step of the number strip for each score point.
        /// </summary>
        int score_img_height = 140;
        /// <summary>用于控制分数为0时仅执行1次</summary>
        bool show5 = false;
        /// <summary>
        /// Lets the silver-to-gold wipe in normal_change_to_gold play once; the reset message sets
        /// it back to true.
        /// </summary>
        bool is_first_medal_to_gold = true;
        /// <summary>
        /// Sizing comes from the ui item. update_score_value runs after InitializeComponent because
        /// it reads img_drag and bd_gold_done, and the message subscription and one-second timer
        /// start last.
        /// </summary>
        public UC_Score_Uwp(uiitem_base uiitem)
        {
            curr_item = uiitem;
            Width = uiitem.width;
            Height = uiitem.height;
            InitializeComponent();
            // Called with false, so the marker snaps from whatever Canvas.Left it starts at
            // instead of being parked at -60.
            update_score_value(false);
            MsgManager.SubscribeAdd(PubMsgType.DoEventCommon, OnDoEventCommon);
            timer = new System.Windows.Forms.Timer();
            timer.Interval = 1000;
            timer.Tick += Timer_Tick;
            timer.Start();
        }

        /// <summary>
        /// Polled every second. It sends page_adv_score_timeout after 30 s without activity on the
        /// advert page; leaving the page only records the state, so the deadline is re-armed on
        /// each re-entry.
        /// </summary>
        private void Timer_Tick(object? sender, EventArgs e)
        {
            //是否在主界面的广告制作界面
            bool isConAdv = GlobalInfo.key_val_dict.ContainsKey("is_page_advopeate") && GlobalInfo.key_val_dict["is_page_advopeate"] == "1";//0:放映页面上, 1:制作广告页面上
            if (!isConAdv)
            {
                is_page_adv_last = isConAdv;
                return;
            }
            if (!is_page_adv_last && isConAdv)
            {
                time_goindex = DateTime.Now.AddSeconds(timeout_sec);
                is_page_adv_last = isConAdv;
            }
            ///主界面的广告制作界面。超时后，把过期时间重新设为30S+
            else
            {
                is_page_adv_last = isConAdv;
                // Once the deadline has passed it is pushed another timeout_sec ahead, so the
                // message repeats every 30 s while the page stays open and no mouse event resets
                // it.
                if (DateTime.Now >= time_goindex)
                {
                    time_goindex = DateTime.Now.AddSeconds(timeout_sec);
                    MsgManager.PublishMsgToSubscriber_NoWait("page_adv_score_timeout");
                }
            }
        }
        private void OnDoEventCommon(object?[]? ps)
        {
            // ps[0] selects the message; null or empty arrays and other values are ignored.
            bool isreset = ps != null && ps.Length != 0 && StaticTool.ValStr(ps[0]) == "adv-reset-score";
            if (isreset)
            {
                //控件刷新ui
                StaticTool.begin_do_ui(this, () =>
                {
                    //是第一次变身黄金
                    is_first_medal_to_gold = true;
                    curr_is_draging = false;
                    // The marker is moved to -60 before update_score_value(true) reads it, so the
                    // score computed there and stored in score_add_last comes from -60 / 150.
                    Windows.UI.Xaml.Controls.Canvas.SetLeft(img_drag, -60);
                    update_score_value(true);
                });
                // Runs the medal wipes with the types swapped compared to normal_change_to_gold
                // and a 1 ms duration.
                UI_INST.do_events(
                        [
                            new condition_event_info()
                            {  name = "分数 < 9",
                               events=[
                                   new do_event_info(){do_event= eventtype.do_animation, do_event_param=new param_info(){  animation_type= ShaderEffectType.RadialWipe, target_uicode="img-medal-silver",  animation_dur_millsec=1,}},
                                   new do_event_info(){do_event= eventtype.do_animation, do_event_param=new param_info(){  animation_type= ShaderEffectType.RadialWipe2, target_uicode="img-medal-gold",  animation_dur_millsec=1,}},
                                   ],
                             },
                        ]);
            }
            ///收到鼠标事件 adv-content-all 时，重置超时时间
            else if (ps != null && ps.Length != 0 && StaticTool.ValStr(ps[0]) == "event-mouse-any" && ps.Length > 1)
            {
                // Mouse activity in adv-content-all pushes the timeout deadline another 30 s out;
                // other event codes change nothing.
                string eventcode = StaticTool.ValStr(ps[1]);
                if (eventcode == "adv-content-all")
                {
                    time_goindex = DateTime.Now.AddSeconds(timeout_sec);
                }
            }
        }
        #region 可类似抽象1个控件 处理 订阅和事件的注销
        public void SubscribeRemove()
        {
            // Detaches OnDoEventCommon from the DoEventCommon channel it was subscribed to in the
            // constructor.
            MsgManager.SubscribeRemove(PubMsgType.DoEventCommon, OnDoEventCommon);
        }
        #endregion


        #region 新增代码实现图片五角星透明度渐变效果
        /// <summary>
        /// Commits the marker position. The score is Canvas.Left / 150 rounded with RoundInt, the
        /// marker snaps to score × 150 and the gold bar to that plus 60; e.g. left 300 gives score
        /// 2, left 300 and a 360-px bar. With isFirstTime the marker is parked at -60, the bar at 0
        /// and every star turns gray, but the score passed on is still the one computed from the
        /// position read before parking.
        /// </summary>
        private void update_score_value(bool isFirstTime = false)
        {
            //容器宽度
            int containerW = width_item * width_count;
            //鼠标拖动后图片left
            var left = Windows.UI.Xaml.Controls.Canvas.GetLeft(img_drag);
            //分数
            int score_add = StaticTool.RoundInt(left / width_item);
            var w = width_item * score_add;
            if (!isFirstTime)
            {
                Windows.UI.Xaml.Controls.Canvas.SetLeft(img_drag, w);
                bd_gold_done.Width = w + 60;
            }
            else
            {
                Windows.UI.Xaml.Controls.Canvas.SetLeft(img_drag, -60);
                bd_gold_done.Width = 0;

            }
            ///手工添加“升级”边框+图片
            if (bd_gold_done.Width >= 810)
            {
                // The bar peaks at 810 when the marker sits at 750; reaching that width adds
                // another 60.
                bd_gold_done.Width += 60;
            }
            // Six items, 0 through 5: item i shows its gold ico and score when i ≤ score,
            // otherwise the gray pair; on isFirstTime all six go gray.
            for (int i = 0; i <= 5; i++)
            {
                if (!isFirstTime && i <= score_add)
                {
                    items_gold_ico[i].Visibility = Visibility.Visible;
                    items_gold_score[i].Visibility = Visibility.Visible;
                    items_gray_ico[i].Visibility = Visibility.Collapsed;
                    items_gray_score[i].Visibility = Visibility.Collapsed;
                }
                else
                {
                    items_gold_ico[i].Visibility = Visibility.Collapsed;
                    items_gold_score[i].Visibility = Visibility.Collapsed;
                    items_gray_ico[i].Visibility = Visibility.Visible;
                    items_gray_score[i].Visibility = Visibility.Visible;
                }
            }
            //显示数字
            StaticTool.begin_do_ui(this, () =>
            {
                try
                {
                    // Wrapped in its own try/catch inside begin_do_ui, so an exception in the
                    // strip animation is logged without stopping the medal logic below.
                    do_set_largenum_animation(score_add, uicode_score_show_container, isFirstTime);
                }
                catch (Exception ext)
                {
                    Loger.error(ext);
                }


            });
            //执行动画 turn to gold
            StaticTool.do_thread_action(this, () =>
            {
                // Scores of 4 and 5 run curr_item.do_events_1; lower scores run do_events_2 on a
                // first-time call and otherwise the gray-to-colour frame change in
                // normal_change_to_gold.
                if (score_add >= 4)
                {
                    ///1 有额外分数：
                    UI_INST.do_events(curr_item.do_events_1);
                }
                else
                {
                    ///2 无额外分数：
                    if (isFirstTime)
                    {
                        UI_INST.do_events(curr_item.do_events_2);
                    }
                    else
                    {
                        normal_change_to_gold();
                    }

                }
            });
        }

        /// <summary>
        /// Scrolls the number strip from the last score's offset to the new one over 1300 ms, with
        /// offsets of -140 × score; going from 1 to 3 animates y from -140 to -420. A first-time
        /// call keeps both ends at +140 and clears show5. A repeated score returns without
        /// animating, except 0, which animates once until show5 is cleared again.
        /// </summary>
        private void do_set_largenum_animation(int score_add, string uicode_score_show, bool isFirstTime)
        {
            ///数字图片大小 单个图片：157*140
            int from = 0;
            int to = 0;
            if (isFirstTime)
            {
                from = score_img_height;
                to = score_img_height; ;
                show5 = false;
            }
            else
            {
                if (score_add_last == score_add)//本次比上次，相同框图（六状态）
                {
                    if (score_add == 0 && !show5)//零的情况
                    {
                        show5 = true;
                    }
                    else return;
                }
                from = score_img_height * -score_add_last;
                to = score_img_height * -score_add;
            } 
            UI_INST.do_events(
                [
                    new condition_event_info()
                    {
                       events=[
                        //设置滚动范围
                         new do_event_info(){do_event= eventtype.event_ext, do_event_param=new param_info(){target_uicode=uicode_score_show, val= "animation_offset_xy_fromto;yfrom:"+from+";yto:"+to+";",animation_dur_millsec=1300, },  event_ext_name="animation_local"},
                        ],
                    },
                ]);
            // Stored even on first-time calls, so the next scroll starts from the score computed
            // then.
            score_add_last = score_add;

        }

        /// <summary>
        /// Live preview while dragging. Unlike update_score_value it does not snap: starCount is
        /// fractional, so a star lights up only once the marker passes its full step.
        /// </summary>
        private void check_light_animation(bool isFirstTime = false)
        {
            //鼠标拖动后图片left
            var left = Windows.UI.Xaml.Controls.Canvas.GetLeft(img_drag);
            //五角星个数0-5
            var starCount = left / width_item;
            //分数
            int score_add = StaticTool.RoundInt(left / width_item);
            // starCount is left / 150 without rounding, so w equals left and the marker does not
            // jump here, and the bar becomes left + 60. score_add is still rounded for the strip
            // and medal events.
            var w = width_item * starCount + (0);
            Windows.UI.Xaml.Controls.Canvas.SetLeft(img_drag, w);
            //手工添加“升级”边框+图片 
            bd_gold_done.Width = w + 60;
            if (bd_gold_done.Width >= 810)
            {
                bd_gold_done.Width += 60;
            }
            for (int i = 0; i <= 5; i++)                                                 //显示0 - 5 星星
            {
                // Fractional comparison: at left 320 starCount is about 2.13, so items 0, 1 and 2
                // turn gold; at -60 it is -0.4, so none do, not even item 0.
                if (i <= starCount)
                {
                    items_gold_ico[i].Visibility = Visibility.Visible;
                    items_gold_score[i].Visibility = Visibility.Visible;
                    items_gray_ico[i].Visibility = Visibility.Collapsed;
                    items_gray_score[i].Visibility = Visibility.Collapsed;
                }
                else
                {
                    items_gold_ico[i].Visibility = Visibility.Collapsed;
                    items_gold_score[i].Visibility = Visibility.Collapsed;
                    items_gray_ico[i].Visibility = Visibility.Visible;
                    items_gray_score[i].Visibility = Visibility.Visible;
                }

            }

            StaticTool.begin_do_ui(this, () =>
            {
                try
                {
                    // Called on every pointer move; the early return for an unchanged score in
                    // do_set_largenum_animation keeps the strip from restarting until the rounded
                    // score changes.
                    do_set_largenum_animation(score_add, uicode_score_show_container, isFirstTime);
                }
                catch (Exception ext)
                {
                    Loger.error(ext);
                }


            });
            //执行动画 turn to gold
            StaticTool.do_thread_action(this, () =>
            {
                // Same branching as update_score_value; from PointerMoved isFirstTime is false, so
                // scores below 4 call normal_change_to_gold on each move.
                if (score_add >= 4)
                {
                    ///1 有额外分数：
                    UI_INST.do_events(curr_item.do_events_1);
                }
                else
                {
                    ///2 无额外分数：
                    if (isFirstTime)
                    {
                        UI_INST.do_events(curr_item.do_events_2);
                    }
                    else
                    {
                        normal_change_to_gold();
                    }

                }
            });
        }

        /// <summary>正常变黄金的动画 渐变已打印领取的框</summary>
        private void normal_change_to_gold()
        {
            //已打印领取奖牌框： 打印完后，直接转框的颜色(从灰色 变为 彩色)
            UI_INST.do_events(
            [
                new condition_event_info()
                {
                    // Every call hides img-btn-default and shows img-blink and img-btn-active
                    // synchronously (is_asyn false).
                    name = "分数 < 9",
                    events=[
                        new do_event_info() { do_event = eventtype.hide, is_asyn = false, do_event_param = new param_info() { target_uicode = "img-btn-default,img-btn-default", } }
                          ,new do_event_info() { do_event = eventtype.visible, is_asyn = false, do_event_param = new param_info() { target_uicode = "img-blink,img-btn-active,img-btn-active", } } 
                    ]
                },
            ]);

            //变金
            if (is_first_medal_to_gold)
            {
                // Cleared before queuing the wipes, so later calls skip them until a reset message
                // sets it again; silver runs RadialWipe2, and gold runs RadialWipe 100 ms later,
                // each for 3 s.
                is_first_medal_to_gold = false;
                ///界面创建第1次时：无论是否分数，都显示可直接转换为金牌
                UI_INST.do_events(
                [
                    new condition_event_info()
                    {
                        name = "分数 < 9",
                        events=[
                        new do_event_info(){do_event= eventtype.do_animation, do_event_param=new param_info(){  animation_type= ShaderEffectType.RadialWipe2, target_uicode="img-medal-silver",  animation_dur_millsec=3000,}},
                        new do_event_info(){do_event_delay=100,do_event= eventtype.do_animation, do_event_param=new param_info(){  animation_type= ShaderEffectType.RadialWipe, target_uicode="img-medal-gold",  animation_dur_millsec=3000,}},
                        ] },
                ]);
            }
        }
        private void do_set_visible_item(string code, bool visible)
        {
            // Shows or collapses the first element registered under code in UI_INST_Uwp's lookup;
            // an unknown code or a null first entry changes nothing.
            if (!UI_INST_Uwp.uielement_uiitem_uicode_fe.ContainsKey(code)) return;
            FrameworkElement? fe = UI_INST_Uwp.uielement_uiitem_uicode_fe[code].FirstOrDefault();
            if (fe != null)
            {
                if (!visible)
                    fe.Visibility = Visibility.Collapsed;
                else
                    fe.Visibility = Visibility.Visible;
            }
        }
        #endregion



        #region  可拖动界面 评分星
        private void img_drag_MouseLeftButtonDown(object sender, Windows.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            //事件传递到下面
            e.Handled = false; //允许事件向上+向下传递
            // Starts a drag. The press point is taken in canvas coordinates, together with the
            // marker's current left, which PointerMoved then offsets by the pointer's X delta.
            curr_is_draging = true;
            time_masklayer_pointerpressed = DateTime.Now;
            mousedown_pt = e.GetCurrentPoint(cv_drag_container).Position;
            mousedown_ico_x = Windows.UI.Xaml.Controls.Canvas.GetLeft(img_drag);
        }
        /// <summary>拖动 不可超 两侧范围</summary>
        private void Cv_drag_container_PointerMoved(object sender, Windows.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            // Moves are ignored unless a press on img_drag started a drag.
            if (!curr_is_draging) return;
            Windows.Foundation.Point currpt = e.GetCurrentPoint(cv_drag_container).Position;
            var offe = currpt.X - mousedown_pt.X;
            // Clamps the marker between -60 (-0.4 × 150) and 750 (5 × 150), so the bar set next
            // ranges from 0 to 810; vertical motion is ignored.
            var imgleft = Math.Min(5 * 150.0, Math.Max(-0.4 * 150, mousedown_ico_x + offe));
            Windows.UI.Xaml.Controls.Canvas.SetLeft(img_drag, imgleft);
            bd_gold_done.Width = Windows.UI.Xaml.Controls.Canvas.GetLeft(img_drag) + 60;
            //动态光影效果
            check_light_animation();


        }
        /// <summary>
        /// Runs on any release over the canvas, even without a drag, and snaps the marker to a
        /// whole score through update_score_value(false).
        /// </summary>
        private void Cv_drag_container_PointerReleased(object sender, Windows.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            curr_is_draging = false;
            update_score_value(false);
        }
        #endregion


    }
}
