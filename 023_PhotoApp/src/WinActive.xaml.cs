/*
 * Runs the startup licence check in a full-screen window, choosing between three outcomes.
 * WinActive_Loaded fades in a tip, then calls Check_Active off the UI thread and hands its
 * nullable result back to the UI thread. A true result shows a success message and closes the
 * window. A null result shows a red connection error and exits the process. A false result shows
 * the six-character device code and waits, while a background loop inside Check_Active keeps
 * polling the platform and finishes the login once it succeeds. The login_ok field is the state
 * shared by both success paths.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

using Lib.Model;

using Newtonsoft.Json;
using System.Security.Cryptography;
using System.Collections.Concurrent;
using System.ComponentModel.Design;

namespace PhotoApp
{
    public partial class WinActive : Window
    {
        public WinActive()
        {
            InitializeComponent();

            PepeLang.trans(gridroot, null);

            //设置窗口和屏幕相同大小
            var screen = App.curr_scrren;
            // The window takes the bounds of App.curr_scrren, so it covers that whole screen.
            Left = screen.Left;
            Top = screen.Top;
            Width = screen.Width;
            Height = screen.Height;
            // Counter-scales the content by the monitor scaling under the cursor; a scaling of
            // 1.25 gives a transform of 0.8.
            double scale = 1d / ScreenScalingHelper.GetMonitorScaling_Cursor();
            stf.ScaleX = scale;
            stf.ScaleY = scale;

            Loaded += WinActive_Loaded;
        }



        private void WinActive_Loaded(object sender, RoutedEventArgs e)
        {
            StaticTool.begin_do_ui(this, () =>
            {
                AnimationHelper.apply_animation_for_ui_withoutitem(new param_info
                {
                    animation_type = ShaderEffectType.Mengpai_Transition_Fade_Show,
                    visible_after_event = true,
                    animation_dur_millsec = 1000,
                }, tb_tip); ;
            }, 100);

            // Check_Active makes blocking platform calls and shows dialogs through
            // Dispatcher.Invoke, so it runs through do_thread_action, and its result is passed
            // back to the UI with begin_do_ui.
            StaticTool.do_thread_action(this, () =>
            {
                bool? checkok = null;
                try
                {
                    // Any exception from the check is treated as fatal and ends in exit_when_error
                    // rather than in one of the three UI branches.
                    checkok = Check_Active();
                }
                catch (Exception)
                {
                    //出现异常的情况下，退出
                    exit_when_error();
                    return;
                }

                StaticTool.begin_do_ui(this, () =>
                {
                    // A false result means a background polling loop may still be running, so the
                    // device code panel is shown for the user while it retries.
                    if (checkok == false)
                    {
                        img_bg.Source = UI_INST.ToBitmapImg_Static(AppDomain.CurrentDomain.BaseDirectory + @"solu_assets\common\active-bg.jpg");
                        img_logo.Source = UI_INST.ToBitmapImg_Static(AppDomain.CurrentDomain.BaseDirectory + @"solu_assets\common\dalmero-hor.png");

                        grid_checking.Visibility = Visibility.Collapsed;

                        TextBlock[] tblst = { tb_char_1, tb_char_2,tb_char_3,tb_char_4,tb_char_5,tb_char_6 };
                        // Each character of the device code goes into its own text block, in
                        // order.
                        var sn = get_device_code();
                        for (int i =0;i<sn.Length;i++)
                        {
                            tblst[i].Text = sn[i] + ""; 
                        }

                        AnimationHelper.apply_animation_for_ui_withoutitem(new param_info
                        {
                            animation_type = ShaderEffectType.ZoomIn,
                            visible_after_event = true,
                            animation_dur_millsec = 1000,
                        }, grid_check_wait, null,()=>{

                            for (int i = 0; i < 6; i++)
                            {
                                var tb = tblst[i];
                                // Each block's delay is 500 + last_s = 1000 + i*100 ms after the
                                // panel's zoom finishes, so the first appears at 1000 ms and the
                                // sixth at 1500 ms, one after another.
                                var last_s = 500 + i * 100;
                                StaticTool.begin_do_ui(this, () =>
                                {
                                    AnimationHelper.apply_animation_for_ui_withoutitem(new param_info
                                    {
                                        animation_type = ShaderEffectType.CircleIn, //circle in
                                        visible_after_event = true,
                                    }, tb);
                                }, 500+ last_s);
                            }

                        });
                    }
                    else if (checkok == true)
                    {
                        // The tip is collapsed first so the fade-show animation, which leaves it
                        // visible afterwards, brings it back in.
                        tb_tip.Visibility = Visibility.Collapsed; ;

                        tb_tip.Text = "授权已成功！即将启动..".trans() ;
                        login_ok = true;
                        StaticTool.begin_do_ui(this, () =>
                        {
                            AnimationHelper.apply_animation_for_ui_withoutitem(new param_info
                            {
                                animation_type = ShaderEffectType.Mengpai_Transition_Fade_Show,
                                visible_after_event = true,
                                animation_dur_millsec = 1000,
                            }, tb_tip, null, () =>
                            {
                                // The window closes only after the fade completes plus 500 ms, so
                                // the success text is seen.
                                StaticTool.begin_do_ui(this, () => { Close(); }, 500);
                            });
                        }, 100);
                    }
                    else if (checkok == null)
                    {
                        tb_tip.Visibility = Visibility.Collapsed; ;

                        tb_tip.Text = "无法连接到服务器！即将退出..".trans() ;
                        tb_tip.Foreground = Brushes.Red;
                        StaticTool.begin_do_ui(this, () =>
                        {
                            AnimationHelper.apply_animation_for_ui_withoutitem(new param_info
                            {
                                animation_type = ShaderEffectType.Mengpai_Transition_Fade_Show,
                                visible_after_event = true,
                                animation_dur_millsec = 1000,
                            }, tb_tip, null, () =>
                            {
                                StaticTool.begin_do_ui(this, () => { 
                                    // With no server connection the whole process ends, 1500 ms
                                    // after the red message has faded in.
                                    Environment.Exit(0);
                                }, 1500); 
                            });
                        }, 100);
                    }
                }, 0);
            }, 1000);
        }

        //登录状态更新
        internal bool login_ok = false;

        /// <summary>
        /// 检查与平台的二次验证
        /// 当返回 bool? == true  检查通过，授权有效，可以继续
        /// 当返回 bool? == false 检查没通过，通过界面反馈状态
        /// 当返回 bool? == null  检查没通过，出现异常，一般为连接失败问题，可终止程序
        /// </summary>
        /// <returns></returns>
        private bool? Check_Active()
        {
            // Filled by IsDeviceActive; true here means the local authorization does not match and
            // offline use must be refused.
            bool? local_shouquan_unmatch = null;

            var devic_id = get_device_code();
            // The device code is stored as both DeviceCode and PrivateCode before the platform is
            // asked.
            GlobalInfo.DeviceCode = devic_id;
            GlobalInfo.PrivateCode = devic_id;
            String out_msg = "";
            bool netError = false;
            bool? device_un_regist = null;

            bool? ret = PlatHelper.IsDeviceActive(GlobalInfo.DeviceCode, GlobalInfo.DeviceId, true, out out_msg, out netError, out device_un_regist, out local_shouquan_unmatch,false);
            if (!String.IsNullOrWhiteSpace(out_msg))  Loger.error("授权错误消息：" + out_msg);
            // The offline path is taken only when the registration state is unknown and a network
            // error was reported.
            if (device_un_regist == null && netError)
            {
                //网络异常时连接服务器失败（服务器宕机，断网。。），判断授权期限
                //如果不匹配本地授权，则提示退出 
                if (local_shouquan_unmatch == true)
                {
                    // Invoke blocks this worker until the dialog is dismissed, so the message is
                    // shown before the process exits.
                    Dispatcher.Invoke(() => {
                        try
                        {
                            MessageBoxExt.Show("授权无效！\r\n程序即将退出！".trans() + (out_msg), "授权过期".trans(), MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                        catch (Exception e)
                        {
                            Loger.error(e);
                        }
                    });
                    Environment.Exit(0);//退出
                    return false;
                }

                //当 过期时间，剩余条数，剩余时长 其一不为正时
                int days = 0, count = 0, durSec = 0;
                PlatHelper.get_au_info_detail(out days, out count, out durSec);//获取授权信息

                // Offline login is refused if any one of the days, login count or duration left is
                // zero or negative.
                if (days <= 0 || count <= 0 || durSec <= 0)
                {
                    Dispatcher.Invoke(() => {
                        try
                        {
                            var msg = "";
                            // Math.Abs turns a negative day count into the number of days overdue,
                            // so days = -3 reads as 3 days.
                            if (days <= 0)  msg += "过期 {0} 天！".trans_fmt( Math.Abs(days) ) + "\r\n";
                            if (count <= 0) msg += "剩余登录次数 0次 ！".trans( ) + "\r\n";
                            if (durSec<=0)  msg += "剩余登录时长 0分钟 ！".trans( ) + "\r\n";
                            MessageBoxExt.Show("授权已过期！{0} 程序即将退出！".trans_fmt(msg), "授权过期".trans(), MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                        catch (Exception e)
                        {
                            Loger.error(e);
                        }
                    });
                    Environment.Exit(0);//退出
                    return false;
                }
                else {
                    // When all three limits are still positive, offline use is allowed with a
                    // warning, and the code falls through to the result checks below.
                    Dispatcher.Invoke(() => {
                        try
                        {
                            var msg = "";
                            msg += "最长剩余 {0} 天".trans_fmt(Math.Abs(days)) + "；\r\n";
                            msg += "最多剩余登录次数 {0} 次".trans_fmt(count) + "；\r\n";
                            var time=TimeSpan.FromSeconds(durSec);
                            // Total hours include whole days, so durSec = 90000 (1 day 1 hour) is
                            // shown as 25 hours 0 minutes.
                            msg += "最长剩余登录时长 {0} 小时 {1} 分钟".trans_fmt( time.Hours+time.Days*24,time.Minutes) + "；\r\n";
                            MessageBoxExt.Show("当前为离线登录！".trans() + "\r\n" + msg+"\r\n"+"请尽快在线登录以更新授权！".trans(), "离线登录提醒".trans(), MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                        catch (Exception e)
                        {
                            Loger.error(e);
                        }
                    });
                }
            }
            if (ret == true)
            {
                return true;
            }
            // A null from the platform is passed straight up, and the caller turns it into the
            // connection-error exit.
            if (ret == null)
            {
                return null;
            }
            // Only a registered device (false) with no local mismatch counts as a dead token and
            // exits; an unknown or unregistered device falls to the polling branch.
            if (device_un_regist == false && local_shouquan_unmatch != true)// null 表示异常 , true 设备未注册 属于异常 , false 设备已注册 属于正常
            {
                StaticTool.do_ui(this, () => { MessageBoxExt.Show("该设备授权 token 已失效，请在平台端重置，或联系管理员：".trans() + GlobalInfo.DeviceCode, "", MessageBoxButton.OK, MessageBoxImage.None); }, 0);
                Environment.Exit(0);//退出
                return false;
            }
            else
            {
                // The polling loop runs in its own thread action, so Check_Active can return false
                // right away and the UI can show the device code while the loop retries once per
                // second.
                StaticTool.do_thread_action(() =>
                {
                    while (true)
                    {
                        System.Threading.Thread.Sleep(1000);
                        try
                        {
                            // The out flags are reset before each attempt so values from the
                            // previous poll are not reused.
                            netError=false;
                            local_shouquan_unmatch = null;
                            ret = PlatHelper.IsDeviceActive(GlobalInfo.DeviceCode, GlobalInfo.DeviceId, true, out out_msg, out netError, out device_un_regist, out local_shouquan_unmatch, false);
                            if (ret == true)
                            {
                                if (!String.IsNullOrWhiteSpace(out_msg))
                                {
                                    Loger.error("授权错误消息：" + out_msg);
                                }

                                {
                                    //当 过期时间，剩余条数，剩余时长 其一不为正时
                                    int days = 0, count = 0, durSec = 0;
                                    PlatHelper.get_au_info_detail(out days, out count, out durSec);//获取授权信息

                                    // Even after the platform accepts the device, exhausted limits
                                    // still end the process.
                                    if (days <= 0 || count <= 0 || durSec <= 0)
                                    {
                                        Dispatcher.Invoke(() => {
                                            try
                                            {
                                                var msg = "";
                                                if (days <= 0) msg += "过期 {0} 天！".trans_fmt(Math.Abs(days)) + "\r\n";
                                                if (count <= 0) msg += "剩余登录次数 0 ！".trans() + "\r\n";
                                                if (durSec <= 0) msg += "剩余登录时长 0 ！".trans( ) + "\r\n";
                                                MessageBoxExt.Show("授权已过期！{0} 程序即将退出！".trans_fmt( msg ), "授权过期".trans(), MessageBoxButton.OK, MessageBoxImage.Error);
                                            }
                                            catch (Exception e)
                                            {
                                                Loger.error(e);
                                            }
                                        });
                                        Environment.Exit(0);//退出
                                        return;
                                    }
                                    else
                                    {
                                        Dispatcher.Invoke(() => {
                                            try
                                            {
                                                var msg = "";
                                                msg += "最长剩余 {0} 天".trans_fmt( Math.Abs(days)) + "；\r\n";
                                                msg += "最多剩余登录次数 {0} 次".trans_fmt(count) + "；\r\n";
                                                msg += "最长剩余登录时长 {0}".trans_fmt(TimeSpan.FromSeconds(durSec).ToString("HH小时M分种"))+ "；\r\n";
                                                MessageBoxExt.Show("授权已过期！{0} 程序即将退出！".trans_fmt( msg) , "授权过期".trans(), MessageBoxButton.OK, MessageBoxImage.Warning);
                                            }
                                            catch (Exception e)
                                            {
                                                Loger.error(e);
                                            }
                                        });
                                    }
                                }

                                // The success sequence fades out the waiting panel at 100 ms,
                                // zooms the checking grid in at 600 ms, and closes the window 500
                                // ms after that zoom.
                                login_ok = true;
                                StaticTool.begin_do_ui(this, () =>
                                {
                                    tb_tip.Text = "授权已成功！即将启动..".trans(); 
                                    tb_tip.Visibility = Visibility.Visible;
                                    AnimationHelper.apply_animation_for_ui_withoutitem(new param_info
                                    {
                                        animation_type = ShaderEffectType.Mengpai_Transition_Fade_Hide,
                                        visible_after_event = false,
                                        animation_dur_millsec = 500
                                    }, grid_check_wait);
                                }, 100);
                                StaticTool.begin_do_ui(this, () =>
                                {
                                    AnimationHelper.apply_animation_for_ui_withoutitem(new param_info
                                    {
                                        animation_type = ShaderEffectType.Zoom2,
                                        visible_after_event = true,
                                        animation_dur_millsec = 1000,
                                    }, grid_checking, null, () =>
                                    {
                                        StaticTool.begin_do_ui(this, () => { Close(); }, 500);
                                    });
                                }, 600);
                                return;
                            }
                            else
                            {
                                //授权错误提示
                                if (!String.IsNullOrWhiteSpace(out_msg))
                                {
                                    Loger.error("授权错误消息：" + out_msg);
                                }
                                // Any non-true result only logs the message and retries after the
                                // next one-second sleep; the loop ends only on success, an exit or
                                // an exception.
                                continue;
                            }
                        }
                        catch (Exception e)
                        {
                            Loger.error(e);
                            // An exception during polling ends the loop and shuts the application
                            // down through the shared error path.
                            exit_when_error();
                            return;
                        }
                    }
                }, 0);
                return false;
            }
        }

        /// <summary>
        /// Shows a red error message in the tip and, 1500 ms after its fade-in finishes, ends the
        /// process whatever the cause.
        /// </summary>
        private void exit_when_error()
        {
            StaticTool.begin_do_ui(this, () =>
            {
                tb_tip.Visibility = Visibility.Collapsed;
                //无论因为什么原因，都离开并退出
                tb_tip.Text = "发生了异常！即将退出..".trans();
                tb_tip.Foreground = Brushes.Red;
                AnimationHelper.apply_animation_for_ui_withoutitem(new param_info
                {
                    animation_type = ShaderEffectType.Mengpai_Transition_Fade_Show,
                    visible_after_event = true,
                    animation_dur_millsec = 1000,
                }, tb_tip, null, () =>
                {
                    StaticTool.begin_do_ui(this, () => { Environment.Exit(0); }, 1500);
                });
            }, 100);
        }

        private void on_success()
        {
        }

        private void win_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape closes only this window; what follows depends on whoever opened it.
            if (e.Key == Key.Escape) Close();
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking this grid ends the whole process at once, unlike Escape.
            Environment.Exit(0);
        }
    }
}
