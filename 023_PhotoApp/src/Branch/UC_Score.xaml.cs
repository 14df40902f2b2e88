/*
 * A WPF grid that lets the user drag a marker along a six-step score track, snapping it to
 * 150-unit slots that start at x = 60. When the marker is pressed, its left edge is stored.
 * MsgManager drag messages then move it by the scaled drag offset and stretch the gold fill bar
 * behind it. update_score_value, run once at construction, snaps the marker, colours each step
 * gold or gray, and runs one of the item's two event lists. SubscribeRemove undoes the three
 * subscriptions made in the constructor.
 */
using PhotoApp.Enums;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PhotoApp.Branch
{
    /// <summary>
    /// UC_Score.xaml 的交互逻辑
    /// </summary>
    public partial class UC_Score : Grid, IMsgManager
    {
        /// <summary>
        /// Pixel width of one score slot; update_score_value divides and multiplies positions by
        /// it.
        /// </summary>
        int width_item = 150;
        int width_count = 5;

        /// <summary>
        /// Left edge of the marker when the last press happened; drag offsets are added to it, and
        /// 60 matches slot 0.
        /// </summary>
        double mousedown_ico_x = 60;
        string uicode_score_show =
       "img_score_showlarge_5,img_score_showlarge_6,img_score_showlarge_7,img_score_showlarge_8,img_score_showlarge_9,img_score_showlarge_10,";
        uiitem_base curr_item = null;
        public UC_Score(uiitem_base uiitem)
        {
            // Must be set before update_score_value, which reads this item's event lists.
            curr_item = uiitem;
            InitializeComponent();
            update_score_value();
            MsgManager.SubscribeAdd(
               PubMsgType.MouseDrag_ResultChanged,
               OnMouseDrag_ResultChanged);

            MsgManager.SubscribeAdd(
              PubMsgType.MouseDragStart,
              OnMouseDragStart);

            MsgManager.SubscribeAdd(
                 PubMsgType.MouseDragStop,
                 OnMouseDragStop);
        }
        /// <summary>
        /// Removes the three handlers added in the constructor; call it when this control is
        /// discarded so it stops reacting to drag messages.
        /// </summary>
        public void SubscribeRemove()
        {
            MsgManager.SubscribeRemove(
               PubMsgType.MouseDrag_ResultChanged,
               OnMouseDrag_ResultChanged);

            MsgManager.SubscribeRemove(
              PubMsgType.MouseDragStart,
              OnMouseDragStart);

            MsgManager.SubscribeRemove(
                 PubMsgType.MouseDragStop,
                 OnMouseDragStop);
        }
        void update_score_value()
        {
            int total_w = width_item * width_count;
            double dx = Canvas.GetLeft(img_drag) - 60;
            // value is the slot index. For example, a left of 360 gives dx 300 and 300/150 = 2, so
            // the marker stays at 360 and steps 0–2 turn gold.
            int value = StaticTool.RoundInt(dx / width_item);

            int left = width_item * value + 60;

            Canvas.SetLeft(
                img_drag, left);

            bd_gold_done.Width = left;
            FrameworkElement[] gold_ico_list = new FrameworkElement[]
            {
                 num_gold_5,
                 num_gold_6,
                 num_gold_7,
                 num_gold_8,
                 num_gold_9,
                 num_gold_10,
            };
            FrameworkElement[] gray_ico_list = new FrameworkElement[]
            {
                 num_gray_5,
                 num_gray_6,
                 num_gray_7,
                 num_gray_8,
                 num_gray_9,
                 num_gray_10,
            };
            FrameworkElement[] gold_light_list = new FrameworkElement[]
            {
                 light_gold_5,
                 light_gold_6,
                 light_gold_7,
                 light_gold_8,
                 light_gold_9,
                 light_gold_10,
            };
            FrameworkElement[] gray_light_list = new FrameworkElement[]
             {
                 light_gray_5,
                 light_gray_6,
                 light_gray_7,
                 light_gray_8,
                 light_gray_9,
                 light_gray_10,
             };
            // The loop covers indices 0–5 to match the six-element arrays, so a value below 0
            // leaves all steps gray and a value above 5 makes all gold without indexing out of
            // range.
            for (int i = 0; i <= 5; i++)
            {
                if (i <= value)
                {
                    gold_ico_list[i].Visibility = Visibility.Visible;
                    gold_light_list[i].Visibility = Visibility.Visible;


                    gray_ico_list[i].Visibility = Visibility.Hidden;
                    gray_light_list[i].Visibility = Visibility.Hidden;

                }
                else
                {
                    gold_ico_list[i].Visibility = Visibility.Hidden;
                    gold_light_list[i].Visibility = Visibility.Hidden;

                    gray_ico_list[i].Visibility = Visibility.Visible;
                    gray_light_list[i].Visibility = Visibility.Visible;
                }

            }
            // Indices 0–3 (the _5 to _8 elements) run do_events_2; index 4 and higher run
            // do_events_1.
            if (value < 4)
            {
                UI_INST.do_events(curr_item.do_events_2);
            }
            else
            {
                UI_INST.do_events(curr_item.do_events_1);
            }

        }
        /// <summary>
        /// Looks the code up in the UWP element table and collapses or shows its first element; an
        /// unknown code or empty entry does nothing.
        /// </summary>
        private void do_set_visible_item(string code, bool visible)
        {
            if (!UI_INST_Uwp.uielement_uiitem_uicode_fe.ContainsKey(code))
                return;
            var ctl = UI_INST_Uwp.uielement_uiitem_uicode_fe[code].FirstOrDefault();
            if (ctl != null)
            {
                if (!visible)
                    ctl.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
                else
                    ctl.Visibility = Windows.UI.Xaml.Visibility.Visible;
            }

        }
        private bool curr_is_draging = false;
        private DateTime time_masklayer_pointerpressed = DateTime.MinValue;
        Point mousedown_pt = new Point();

        void OnMouseDrag_ResultChanged(object[] ps)
        {
            try
            {
                // Drag messages are broadcast, so only those whose sender is this control move the
                // marker.
                var sender = ps[0] as FrameworkElement;
                if (sender != this)
                    return;

                var curr_scale = GlobalInfo.curr_phoing_tmplt_scale;
                // The offset is multiplied by the template scale; e.g. scale 0.5 and a raw dx of
                // 200 move the marker 100 right of its press position. A non-double payload throws
                // and is logged.
                var dx = (double)ps[1] * curr_scale;
                var dy = (double)ps[2] * curr_scale;

                Canvas.SetLeft(img_drag, mousedown_ico_x + dx);


                bd_gold_done.Width = Canvas.GetLeft(img_drag) + 60;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        void OnMouseDragStop(object[] ps)
        {
            // The stop counts as a score drag only if a start message was seen and the press
            // happened less than 300 ms earlier.
            bool isdraging_score = curr_is_draging && (DateTime.Now - time_masklayer_pointerpressed).TotalMilliseconds < 300;
            if (!isdraging_score)
            {
                StaticTool.begin_do_ui(
                       this,
                       () =>
                       {
                       }, 10);
            }
        }


        void OnMouseDragStart(object[] ps)
        {
            curr_is_draging = true;
        }

        private void img_drag_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The press time feeds the 300 ms check in OnMouseDragStop.
            time_masklayer_pointerpressed = DateTime.Now;
            mousedown_pt = e.GetPosition(this.cv_drag_container);

            // Captures the anchor so each drag offset is measured from where the press began, not
            // from the previous move.
            mousedown_ico_x = Canvas.GetLeft(img_drag);

        }
    }
}
