/*
 * Gives the user two password-checked toggles. The first flips the global lock flag
 * GlobalInfo.is_lock_open. The second shows or hides the UI element coded "img-start-draw", which
 * acts as the start button. On load, the captions and tips are set from the current state of each
 * toggle. The start-button group is shown only if AuthHelper enables it. If AuthHelper reports an
 * auth type other than 4, a warning is queued. Enter in either password box runs the matching
 * click handler. Every success path and the close button hand control back to the host through
 * action_close.
 */
using System;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PhotoApp;

namespace PhotoApp.Pages
{
    /// <summary>
    /// Page_UnLock2.xaml 的交互逻辑
    /// </summary>
    public partial class Page_UnLock2 : UserControl, IClose
    {
        public Page_UnLock2()
        {
            InitializeComponent();

            PepeLang.trans(gridroot);

            // Captions and visibility are set in Loaded rather than in the constructor, so they
            // reflect the lock states current when the control is shown.
            this.Loaded += Page_UnLock_Loaded;
        }

        private void Page_UnLock_Loaded(object sender, RoutedEventArgs e)
        {
            bool isopen = AuthHelper.enable_lock_startbtn();
            if (isopen)
                group_startbtn.Visibility = Visibility.Visible;
            else
                group_startbtn.Visibility = Visibility.Collapsed;

            // Both tips start collapsed. Tip 1 appears only while the main lock is closed, and tip
            // 2 only while the start button is locked.
            tb_pwdtip_1.Visibility = Visibility.Collapsed;
            tb_pwdtip_2.Visibility = Visibility.Collapsed;
            if (GlobalInfo.is_lock_open)
            {
                // Each caption names the action the button will perform next, so an open lock
                // shows the lock caption.
                btnlock.Content = PepeLang.trans("锁 定");
            }
            else
            {
                tb_pwdtip_1.Visibility = Visibility.Visible;
                btnlock.Content = PepeLang.trans("解 锁");
            }
            if (!start_btn_is_locked)
            {
                btnlock2.Content = PepeLang.trans("锁 定");
            }
            else
            {
                tb_pwdtip_2.Visibility = Visibility.Visible;
                btnlock2.Content = PepeLang.trans("解 锁");
            }
                       
            // Focus is deferred through StaticTool.begin_do_ui with a delay argument of 200 rather
            // than set directly.
            StaticTool.begin_do_ui(this, () =>
            {
                tb_unlock_key.Focus();
            }, 200);

            if(isopen)
            {
                // Only auth type 4 passes this check. Any other value queues the warning with a
                // longer delay of 800, after the focus step.
                int authtype = AuthHelper.get_printAuthType();
                bool bnopwd = authtype == 4;

                if (!bnopwd)
                {
                    StaticTool.begin_do_ui(this, () =>
                    {
                        MessageBoxExt.Show(PepeLang.trans("启动按钮的鉴权仅支持密码方式！当前服务端设置错误，请尽快调整！"));
                    }, 800);
                    
                }
            }

        }

        /// <summary>
        /// Locked means the dictionary holds "img-start-draw" mapped to false. A missing key counts
        /// as visible, so a fresh dictionary reads as unlocked. For example, {"img-start-draw":
        /// false} gives isvisible false and returns true.
        /// </summary>
        bool start_btn_is_locked
        {
            get
            {
                var uicode = "img-start-draw";
                bool isvisible = !UI_INST_Uwp.code_visible_dict.ContainsKey(uicode) || UI_INST_Uwp.code_visible_dict[uicode];

                bool bb = false;
                if (isvisible)                
                    bb = false;
                else
                    bb = true;                

                return bb;
            }
        }

        /// <summary>
        /// Checks the trimmed password against the group's unlock key. On a match, the flag is
        /// toggled and "unlock-success" is published whether the result is locked or unlocked. On a
        /// mismatch, "unlock-failed" is published and focus returns to the box.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var unlock_key = GlobalInfo.pho_group_set_lock.unlock_key;
            if (tb_unlock_key.Password.Trim() == unlock_key)
            {
                GlobalInfo.is_lock_open = !GlobalInfo.is_lock_open;
                MsgManager.PublishMsgToSubscriber_NoWait("unlock-success");
                // The flag was already toggled, so true here means the user has just unlocked.
                if (GlobalInfo.is_lock_open)
                {
                    MessageBox.Show(PepeLang.trans("解锁成功！"));
                    action_close?.Invoke();
                }
                else
                {
                    MessageBox.Show(PepeLang.trans("锁定成功！"));
                    action_close?.Invoke();
                }

                

            }
            else
            {
                MsgManager.PublishMsgToSubscriber_NoWait("unlock-failed");
                // The state is unchanged on failure, so an open lock means the attempt was to
                // lock.
                if (GlobalInfo.is_lock_open)
                    MessageBox.Show(PepeLang.trans("锁定失败！"));
                else
                    MessageBox.Show(PepeLang.trans("解锁失败！"));
                StaticTool.begin_do_ui(this, () =>
                {
                    tb_unlock_key.Focus();
                }, 200);
            }
        }


        /// <summary>
        /// Same pattern as Button_Click, but the password comes from AuthHelper and the toggle is a
        /// visibility event on "img-start-draw". No success or failure message is published here.
        /// </summary>
        private void Button_Click2(object sender, RoutedEventArgs e)
        {
            var unlock_key = AuthHelper.get_unlockpwd_startbtn();
            if (tb_unlock_key2.Password.Trim() == unlock_key)
            {
                if(start_btn_is_locked)
                {
                    // When the button is locked, unlocking sends a visible event, which makes
                    // start_btn_is_locked read false on the next check.
                    UI_INST.do_events(new do_event_info() { 
                        do_event = eventtype.visible,
                        do_event_param = new param_info() { target_uicode = "img-start-draw" }
                    });
                   
                    MessageBox.Show(PepeLang.trans("解锁成功！"));
                    action_close?.Invoke();
                }
                else
                {
                    UI_INST.do_events(new do_event_info()
                    {
                        do_event = eventtype.hide,
                        do_event_param = new param_info() { target_uicode = "img-start-draw" }
                    });

                    MessageBox.Show(PepeLang.trans("锁定成功！"));
                    action_close?.Invoke();
                }

               

            }
            else
            {
                // The visibility is unchanged on failure, so locked means the attempt was to
                // unlock.
                if (start_btn_is_locked)
                    MessageBox.Show(PepeLang.trans("解锁失败！"));
                else
                    MessageBox.Show(PepeLang.trans("锁定失败！"));
                StaticTool.begin_do_ui(this, () =>
                {
                    tb_unlock_key2.Focus();
                }, 200);
            }
        }

        /// <summary>
        /// Set by the host to close or remove this control. The null-conditional call means nothing
        /// happens if it was never assigned.
        /// </summary>
        public Action action_close { get; set; }
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            action_close?.Invoke();
        }

        private void tb_unlock_key_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Both handlers are called with null arguments, which they never read.
                if (sender == tb_unlock_key2)
                    Button_Click2(null, null);
                else
                    Button_Click(null, null);
            }
        }

    }

}
