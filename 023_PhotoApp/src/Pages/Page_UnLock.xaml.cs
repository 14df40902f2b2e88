/*
 * A key-protected toggle for the global lock state. Each correct key entry flips
 * GlobalInfo.is_lock_open, closes the page and publishes "unlock-success". A wrong key publishes
 * "unlock-failed" and shows a message. When locking, an optional check box also hides the
 * "img-start-draw" UI element. A static flag remembers that choice, so the next unlock can show
 * the element again.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PhotoApp.Pages
{
    /// <summary>
    /// Page_UnLock.xaml 的交互逻辑
    /// </summary>
    public partial class Page_UnLock : UserControl, IClose
    {

        /// <summary>
        /// Static, so it keeps its value across page instances: it is true when the last lock also
        /// hid the start element.
        /// </summary>
        static bool start_btn_is_locked = false;
        public Page_UnLock()
        {
            InitializeComponent();

            PepeLang.trans(gridroot);

            this.Loaded += Page_UnLock_Loaded;
        }

        private void Page_UnLock_Loaded(object sender, RoutedEventArgs e)
        {
            // The check box is always cleared on load. It is only visible when is_lock_open is
            // true, which is when pressing the button will lock.
            cb_lock_btn_startup.IsChecked = false;
            if (GlobalInfo.is_lock_open)
            {
                cb_lock_btn_startup.Visibility = Visibility.Visible;

                btnlock.Content = PepeLang.trans("锁 定");
            }
            else
            {
                cb_lock_btn_startup.Visibility = Visibility.Collapsed;

                btnlock.Content = PepeLang.trans("解 锁");
            }
            // Focus is moved to the key box after a 200 ms delay rather than right away.
            StaticTool.begin_do_ui(this, () => {

                tb_unlock_key.Focus();
            },200);

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The entered text is trimmed before it is compared with the configured key; the
            // comparison is exact and case-sensitive.
            if (tb_unlock_key.Text.Trim() == GlobalInfo.pho_group_set_lock.unlock_key)
            {
                GlobalInfo.is_lock_open = !GlobalInfo.is_lock_open;

                action_close?.Invoke();
                MsgManager.PublishMsgToSubscriber_NoWait("unlock-success");

                // The flag has already been flipped here, so "open" means the user just unlocked.
                // The element is shown again only if the previous lock had hidden it.
                if (GlobalInfo.is_lock_open)
                {
                    if (start_btn_is_locked)
                    {
                        UI_INST.do_events(new do_event_info { 
                        do_event = eventtype.visible,
                        do_event_param= new param_info { target_uicode= "img-start-draw" }
                        });
                    }
                }
                if (!GlobalInfo.is_lock_open)
                {
                    if (cb_lock_btn_startup.IsChecked.GetValueOrDefault())
                    {
                        UI_INST.do_events(new do_event_info
                        {
                            do_event = eventtype.hide,
                            do_event_param = new param_info { target_uicode = "img-start-draw" }
                        });
                    }
                }
                // Example: locking with the box ticked hides the element and sets the flag true.
                // The next unlock sees the flag and shows the element, then resets the flag to
                // false, because the box was cleared and collapsed on load.
                start_btn_is_locked = cb_lock_btn_startup.IsChecked.GetValueOrDefault();

            }
            else
            {
                StaticTool.begin_do_ui(this, () => {

                    tb_unlock_key.Focus();
                },200);
               MsgManager.PublishMsgToSubscriber_NoWait("unlock-failed");
                // The state has not changed here, so an open state means a lock was attempted, and
                // the message is chosen to match.
                if (GlobalInfo.is_lock_open)
                    MessageBoxExt.Show(
                        PepeLang.trans("锁定失败！"),
                       ""
                       ,
                        MessageBoxButton.OK,
                        MessageBoxImage.None,
                        false);
                else
                    MessageBoxExt.Show(
                        PepeLang.trans("解锁失败！"),
                       ""
                       ,
                        MessageBoxButton.OK,
                        MessageBoxImage.None,
                        false);

            }
        }

        public Action action_close { get; set; }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            action_close?.Invoke();
        }

        private void tb_unlock_key_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter runs the same handler as the button; that handler ignores its sender and
                // args, so nulls are passed.
                Button_Click(null,null);
            }
        }
    }
}
