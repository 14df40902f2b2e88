/*
 * Drives the camera settings panel: it fills the camera, resolution, filter, rotate and flip
 * pickers from detected devices and the shared GlobalInfo.curr_localcfg, writes the user's choices
 * back into that config, and saves and restarts the application when the camera type changes.
 * Loaders such as load_set_camera_show, UpdateAfterSetPho and refresh_cam_lst detach the combo
 * SelectionChanged handlers, set controls in code, call set_camera_resolution, and then reattach
 * the handlers, so their own changes start no follow-up work. A "same as photo" mode copies
 * photo-side controls and stored camera-photo-* settings to the live (preview/record) side through
 * Set_Cam_Live_Set_Type, which many change handlers queue with begin_do_ui. GetCfgFromUI_Cam is
 * the reverse path: it reads every control into the config before Button_Click_1 saves and closes
 * the panel. The camera-type radio clicks rely on rb_dig_PreviewMouseDown having recorded the
 * previous type, so a declined restart can put the radios back.
 */
using CameraControl.Devices;
using CameraControl.Devices.Classes;
using DirectShowLib;
using Gma.QrCodeNet.Encoding.Windows.Render;
using Lib.CameraRemote;
using Lib.Model;
using Lib.Trans;
using OpenCvSharp.Extensions;
using OpenCvSharp.XPhoto;
using PhotoApp.Enums;
using PhotoApp.Models;
using PhotoApp.Tool;
using Point = System.Windows.Point;
using Size = System.Drawing.Size;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace PhotoApp.Pages
{
    /// <summary>
    /// Page_MenuCamera.xaml 的交互逻辑
    /// </summary>
    public partial class Page_MenuCamera : Grid
    {
        /// <summary>
        /// Invoked by the Digital, CanonNative, Remote and USB click handlers after the new
        /// Camera_Type is written into curr_localcfg and before LocalCfg_Save and the closing of
        /// the main window; a null value is skipped.
        /// </summary>
        internal Action ActionWhenCameraTypeChange;
        /// <summary>
        /// Invoked after the remote device address or the take-area mode changes, just before
        /// LocalCfg_Save; a null value is skipped.
        /// </summary>
        internal Action ActionSaveCfgCommon;
        /// <summary>
        /// Holds the live resolution text, such as "1920×1080", as it is selected at the end of
        /// load_set_camera_show.
        /// </summary>
        string resolution_usb_before_operate = "";
        /// <summary>
        /// Last measured height of the live-settings panel, which the show and hide animations use
        /// when the element reports no height of its own; 0 means nothing has been measured yet,
        /// and 280 is used in that case.
        /// </summary>
        double sp_cfg_camera_live_actualHeight = 0;
        public Page_MenuCamera()
        {
            InitializeComponent();

            this.trans();
            tip_auto_bd.Text = PepeLang.trans(tip_auto_bd.Text);
            tip_continue_bd.Text = PepeLang.trans(tip_continue_bd.Text);
            tip_pho_by_device_bd.Text = PepeLang.trans(tip_pho_by_device_bd.Text);
            LoadPhoByDeviceTipImage();

            cb_filter.trans();
            cb_rotate_pho.trans();
            cb_flip_pho.trans();
            cb_rotate_live.trans();
            cb_flip_live.trans();

            tb_live_framecount.trans();

            // The filter handler is detached while the list is rebuilt, so clearing and adding
            // items cannot write a filter choice into curr_localcfg; it is reattached once the
            // items exist.
            cb_filter.SelectionChanged -= Cb_filter_SelectionChanged;
            Load_Filter();
            cb_filter.SelectionChanged += Cb_filter_SelectionChanged;

            // Subscribes to DoEventCommon, the same channel the test buttons on this panel publish
            // to; only the Canon focus-mode message is acted on here.
            MsgManager.SubscribeAdd(PubMsgType.DoEventCommon, OnDoEventCommon);
        }

        /// <summary>
        /// Handles shared DoEventCommon broadcasts by looking only at the first argument. Only
        /// "canon-native-focusmode-changed" re-checks the autofocus checkbox, and it does so for
        /// the first camera in curr_camera_lst_dig, not for the one selected in the combo. Other
        /// values, such as the markers published by Button_Click_3 and Button_Click_4, pass through
        /// with no effect, and exceptions are logged and swallowed.
        /// </summary>
        void OnDoEventCommon(object[] ps)
        {
            try
            {
                if (ps == null || ps.Length == 0)
                    return;
                if (StaticTool.ValStr(ps[0]) == "canon-native-focusmode-changed")
                {
                    var cams_dig = GlobalInfo.curr_camera_lst_dig;
                    if (cams_dig != null && cams_dig.Any())
                        CheckFocus(cams_dig.First().DeviceName);
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Writes the chosen filter straight into curr_localcfg. The item's Tag, built by
        /// Load_Filter, is {FilterType value, file name}. ValStr turns tag[0] into its name, and
        /// the name is parsed back to the enum. An Ext_1 item therefore stores Ext_1's numeric
        /// value plus the custom filter's file name, while a built-in filter stores its value and
        /// an empty name.
        /// </summary>
        private void Cb_filter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (GlobalInfo.curr_localcfg == null) return;
                if (cb_filter == null) return;
                var curr_cbi = cb_filter.SelectedItem as ComboBoxItem;
                if (curr_cbi == null) return;
                var tag = curr_cbi.Tag as Object[];
                GlobalInfo.curr_localcfg.selected_filter_value = (int)Enum.Parse(typeof(FilterType), StaticTool.ValStr(tag[0]));
                GlobalInfo.curr_localcfg.selected_filter_name = StaticTool.ValStr(tag[1]);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        void Load_Filter()
        {
            try
            {
                // Cleared first, so a repeated call rebuilds the list instead of appending to it.
                cb_filter.Items.Clear();
                Array ary = Enum.GetValues(typeof(FilterType));

                // Items are added in enum order. Set_Filter_Slt depends on that order when it
                // selects a built-in filter by using its numeric value as the combo index.
                foreach (var en in ary)
                {
                    if ((FilterType)en == FilterType.Ext_1)
                    {
                        // Ext_1 is not one entry but a slot for custom filters. Each segment that
                        // LoadSegmentInfo reads from cache-cfg\m01.inf under the application
                        // folder becomes its own item, and when the file yields nothing, Ext_1
                        // adds no item at all. For example, two segments give two items that both
                        // carry Ext_1 in Tag[0] and differ only in Tag[1].
                        string curr_filter_m01 = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cache-cfg\\m01.inf");
                        //加载自定义的滤镜
                        List<FileSegmentInfo> filters = ImageFilterProcessor.LoadSegmentInfo(curr_filter_m01);
                        if (filters == null || filters.Count == 0)
                        {
                            continue;
                        }

                        foreach (FileSegmentInfo seginfo in filters)
                        {
                            var cbi1 = new ComboBoxItem()
                            {
                                Content = PepeLang.trans(seginfo.FileName),
                                Tag = new Object[] { en, seginfo.FileName },
                            };
                            cb_filter.Items.Add(cbi1);
                        }
                    }
                    else
                    {
                        // A built-in filter shows its DescriptionAttribute text when it has one,
                        // and otherwise the enum name; either text goes through the translation
                        // lookup. Tag[1] stays empty because only custom filters are told apart by
                        // name.
                        FieldInfo fieldInfo = en.GetType().GetField(en.ToString());
                        DescriptionAttribute[] attributes = (DescriptionAttribute[])fieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), false);
                        string description = attributes.Length > 0 ? attributes[0].Description : en.ToString();
                        var cbi1 = new ComboBoxItem()
                        {
                            Content = PepeLang.trans(description),
                            Tag = new Object[] { en, "" },
                        };
                        cb_filter.Items.Add(cbi1);
                    }
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Rebuilds both camera lists on the UI thread from the current detection results and keeps
        /// the previous selection by name; if that name is gone, the selection becomes null. The
        /// handlers stay detached for the whole rebuild, so Items.Clear and restoring the selection
        /// neither restart live view nor re-run the follow logic.
        /// </summary>
        internal async Task refresh_cam_lst()
        {
            await StaticTool.begin_do_ui(this, () =>
            {
                try
                {
                    cb_lst_camera_pho.SelectionChanged -= cb_lst_camera_pho_SelectionChanged;
                    cb_lst_camera_real.SelectionChanged -= cb_lst_camera_real_SelectionChanged;
                    cb_filter.SelectionChanged -= Cb_filter_SelectionChanged;

                    // Digital and CanonNative share the device list curr_camera_lst_dig, whose
                    // entries expose DeviceName; USB uses a plain list of name strings.
                    if (GlobalInfo.Curr_Camera_Type == Camera_Type.Digital
                        || GlobalInfo.Curr_Camera_Type == Camera_Type.CanonNative)
                    {
                        var cams_dig = GlobalInfo.curr_camera_lst_dig;
                        if (cams_dig == null) return;
                        // The selected name is read before Items.Clear, because clearing also
                        // drops the selection.
                        var slt_cam = cb_lst_camera_pho.SelectedItem == null ? null : StaticTool.ValStr(cb_lst_camera_pho.SelectedItem);
                        cb_lst_camera_pho.Items.Clear();
                        foreach (var cam in cams_dig)
                        {
                            cb_lst_camera_pho.Items.Add(cam.DeviceName);
                        }
                        cb_lst_camera_pho.SelectedItem = cams_dig.FirstOrDefault(a => a.DeviceName == slt_cam)?.DeviceName;

                        slt_cam = cb_lst_camera_real.SelectedItem == null ? null : StaticTool.ValStr(cb_lst_camera_real.SelectedItem);
                        cb_lst_camera_real.Items.Clear();
                        var cams_can_sim = cams_dig;

                        // In Digital mode the live list holds only cameras that report the
                        // LiveView capability, so a body that cannot stream appears only in the
                        // photo list. In CanonNative mode every camera is offered for live.
                        if (GlobalInfo.Curr_Camera_Type == Camera_Type.Digital)
                        {
                            cams_can_sim = cams_dig.Where(a => a.GetCapability(CameraControl.Devices.Classes.CapabilityEnum.LiveView)).ToList();
                        }

                        foreach (var cam in cams_can_sim)
                        {
                            cb_lst_camera_real.Items.Add(cam.DeviceName);
                        }
                        cb_lst_camera_real.SelectedItem = cams_dig.FirstOrDefault(a => a.DeviceName == slt_cam)?.DeviceName;
                    }
                    else if (GlobalInfo.Curr_Camera_Type == Camera_Type.USB)
                    {
                        // USB entries are the names themselves, so the same list fills both combos
                        // and the selection is restored by string equality.
                        var cams_usb = GlobalInfo.curr_camera_lst_usb;
                        if (cams_usb == null) return;
                        var slt_cam = cb_lst_camera_pho.SelectedItem == null ? null : StaticTool.ValStr(cb_lst_camera_pho.SelectedItem);
                        cb_lst_camera_pho.Items.Clear();
                        foreach (var cam in cams_usb)
                        {
                            cb_lst_camera_pho.Items.Add(cam);
                        }
                        cb_lst_camera_pho.SelectedItem = cams_usb.FirstOrDefault(a => a == slt_cam);

                        slt_cam = cb_lst_camera_real.SelectedItem == null ? null : StaticTool.ValStr(cb_lst_camera_real.SelectedItem);
                        cb_lst_camera_real.Items.Clear();
                        foreach (var cam in cams_usb)
                        {
                            cb_lst_camera_real.Items.Add(cam);
                        }
                        cb_lst_camera_real.SelectedItem = cams_usb.FirstOrDefault(a => a == slt_cam);
                    }
                    else
                    {
                        //未让用户选择相机类型，则什么也不显示
                        cb_lst_camera_pho.Items.Clear();
                        cb_lst_camera_real.Items.Clear();
                    }

                    // The resolution lists are refreshed for the new camera selection before the
                    // handlers are reattached, so this refresh triggers no camera-change side
                    // effects.
                    set_camera_resolution();
                    cb_lst_camera_pho.SelectionChanged += cb_lst_camera_pho_SelectionChanged;
                    cb_lst_camera_real.SelectionChanged += cb_lst_camera_real_SelectionChanged;
                    cb_filter.SelectionChanged += Cb_filter_SelectionChanged;
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
            });
        }

        /// <summary>
        /// Copies the stored camera type, take-area mode, shooting checkboxes and live-settings
        /// mode from curr_localcfg into the controls. It also copies TakeArea_Type from the config
        /// into GlobalInfo.Curr_TakeArea_Type, so calling it resets the runtime mode to the stored
        /// one. Unlike load_set_camera_show, it leaves the camera lists, crop boxes and panel
        /// visibility alone.
        /// </summary>
        internal void load_set_camera()
        {
            try
            {
                // Exactly one of the four camera-type radios is checked to match the runtime type;
                // a type outside these four leaves the radios as they were.
                if (GlobalInfo.Curr_Camera_Type == Camera_Type.Digital)
                {
                    rb_dig.IsChecked = true;
                    rb_usb.IsChecked = false;
                    rb_canon.IsChecked = false;
                    rb_remote.IsChecked = false;
                }
                else if (GlobalInfo.Curr_Camera_Type == Camera_Type.USB)
                {
                    rb_dig.IsChecked = false;
                    rb_usb.IsChecked = true;
                    rb_canon.IsChecked = false;
                    rb_remote.IsChecked = false;
                }
                else if (GlobalInfo.Curr_Camera_Type == Camera_Type.CanonNative)
                {
                    rb_dig.IsChecked = false;
                    rb_usb.IsChecked = false;
                    rb_canon.IsChecked = true;
                    rb_remote.IsChecked = false;
                }
                else if (GlobalInfo.Curr_Camera_Type == Camera_Type.Remote)
                {
                    rb_dig.IsChecked = false;
                    rb_usb.IsChecked = false;
                    rb_canon.IsChecked = false;
                    rb_remote.IsChecked = true;
                }

                GlobalInfo.Curr_TakeArea_Type = GlobalInfo.curr_localcfg.TakeArea_Type;
                if (GlobalInfo.Curr_TakeArea_Type == TakeArea_Type.Auto)
                {
                    rb_taketype_auto.IsChecked = true;
                    rb_taketype_manua.IsChecked = false;
                }
                else
                {
                    rb_taketype_auto.IsChecked = false;
                    rb_taketype_manua.IsChecked = true;
                }

                ck_pho_autostart.IsChecked = GlobalInfo.curr_localcfg.pho_auto_start;
                ck_pho_continue.IsChecked = GlobalInfo.curr_localcfg.pho_continue;
                ck_pho_audio.IsChecked = GlobalInfo.curr_localcfg.pho_audio;
                ck_pho_by_device.IsChecked = GlobalInfo.curr_localcfg.pho_by_device;





                // Removing the handler before adding it keeps a single subscription however often
                // this method runs. Both radios share one handler, which reads the radios
                // themselves rather than the sender.
                rb_cam_pre_set_type_samewith_pho.Checked -= Rb_cam_pre_set_type_samewith_pho_Checked;
                rb_cam_pre_set_type_samewith_pho.Checked += Rb_cam_pre_set_type_samewith_pho_Checked;

                rb_cam_pre_set_type_singleset.Checked -= Rb_cam_pre_set_type_samewith_pho_Checked;
                rb_cam_pre_set_type_singleset.Checked += Rb_cam_pre_set_type_samewith_pho_Checked;

                // Checking a radio raises Checked, so this line also runs Set_Cam_Live_Set_Type
                // through the handler just attached. A radio that is already checked raises
                // nothing.
                if (GlobalInfo.curr_localcfg.cam_live_set_type == 0)
                    rb_cam_pre_set_type_samewith_pho.IsChecked = true;
                else
                    rb_cam_pre_set_type_singleset.IsChecked = true;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Shared by both live-settings-mode radios, so checking either one re-evaluates the mode
        /// from the current state of both radios.
        /// </summary>
        private void Rb_cam_pre_set_type_samewith_pho_Checked(object sender, RoutedEventArgs e)
        {
            Set_Cam_Live_Set_Type();
        }

        /// <summary>
        /// Applies the live-settings mode chosen in the radios. In mode 0 the live panel is hidden
        /// and each live control takes the value of its photo control: camera, rotation and flip by
        /// index, and the four crop boxes by text. The stored camera-photo-* values are then copied
        /// to the preview and record keys. Many change handlers queue this method, so in mode 0
        /// every photo-side edit is copied to the live side. Mode 1 only shows the panel and keeps
        /// the existing live values.
        /// </summary>
        private void Set_Cam_Live_Set_Type()
        {
            try
            {
                if (rb_cam_pre_set_type_samewith_pho.IsChecked == true)
                {
                    //拍照设置和预览录制设置相同
                    GlobalInfo.curr_localcfg.cam_live_set_type = 0;
                    sp_cfg_camera_live.Visibility = Visibility.Collapsed;

                    // The camera is copied by position, so it lands on the same name only when
                    // both lists hold the same entries in the same order, as the USB path of
                    // refresh_cam_lst builds them.
                    cb_lst_camera_real.SelectedIndex = cb_lst_camera_pho.SelectedIndex;
                    cb_rotate_live.SelectedIndex = cb_rotate_pho.SelectedIndex;
                    cb_flip_live.SelectedIndex = cb_flip_pho.SelectedIndex;
                    tb_set_live_cut_left.Text = tb_set_pho_cut_left.Text;
                    tb_set_live_cut_top.Text = tb_set_pho_cut_top.Text;
                    tb_set_live_cut_wd.Text = tb_set_pho_cut_wd.Text;
                    tb_set_live_cut_ht.Text = tb_set_pho_cut_ht.Text;
                    SyncLiveImportantSettingsFromPhoto();

                }
                else if (rb_cam_pre_set_type_singleset.IsChecked == true)
                {
                    //拍照设置和预览录制设置不同
                    GlobalInfo.curr_localcfg.cam_live_set_type = 1;
                    sp_cfg_camera_live.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// For each camera setting flagged IsAboutLive, reads the photo value (RecommendedValue
        /// when none is stored) and compares it ordinally with the stored preview and record
        /// values. Only settings where either value differs are written, and their preview and
        /// record keys all go out with the photo value in one SetCommonSetVal call. Example: with
        /// photo "5", preview "5" and record "3", both the preview and record keys are queued with
        /// "5"; a setting that matches on both sides is skipped.
        /// </summary>
        private void SyncLiveImportantSettingsFromPhoto()
        {
            var live_settings = CameraSetHelper.InitializeSettings().Where(a => a.IsAboutLive).ToList();
            if (!live_settings.Any()) return;

            var keys = new List<string>();
            var values = new List<string>();
            foreach (var setting in live_settings)
            {
                var prop_val = CfgHelper.GetCommonSetVal("camera-photo-" + setting.PropId + "-", setting.RecommendedValue.ToString());
                var preview_key = "camera-preview-" + setting.PropId + "-";
                var record_key = "camera-record-" + setting.PropId + "-";
                // A missing preview or record value is read as empty text, so it counts as
                // different unless the photo value is empty too.
                var is_need_sync =
                    !string.Equals(CfgHelper.GetCommonSetVal(preview_key, ""), prop_val, StringComparison.Ordinal)
                    || !string.Equals(CfgHelper.GetCommonSetVal(record_key, ""), prop_val, StringComparison.Ordinal);
                if (!is_need_sync) continue;

                keys.Add(preview_key);
                values.Add(prop_val);
                keys.Add(record_key);
                values.Add(prop_val);
            }

            // Nothing is written when every setting already matches. The success log reports the
            // number of live-related settings examined, not the number changed.
            if (keys.Count == 0) return;
            if (CfgHelper.SetCommonSetVal(keys.ToArray(), values.ToArray()))
                Loger.info("相机跟随模式已同步拍照参数到预览/录像配置，参数数=" + live_settings.Count);
            else
                Loger.error("相机跟随模式同步拍照参数到预览/录像配置失败");
        }

        /// <summary>
        /// Collapses a panel with a 250 ms ease-in height animation and a fade-out that run
        /// together. An auto-sized element has no numeric Height to animate from, so its current
        /// ActualHeight is first pinned as Height; if the element has not been laid out yet, the
        /// cached measurement or 280 is used instead. When the height animation completes, the
        /// element is collapsed and Height goes back to NaN, meaning auto size. An element that is
        /// already collapsed is left as it is.
        /// </summary>
        private void Hide_CameraLiveSet(FrameworkElement fe)
        {
            try
            {
                if (fe.Visibility == Visibility.Collapsed) return;

                double currentHeight = fe.ActualHeight;
                if (currentHeight <= 0)
                {
                    currentHeight = sp_cfg_camera_live_actualHeight > 0 ? sp_cfg_camera_live_actualHeight : 280;
                }

                fe.Height = currentHeight;

                var heightAnimation = new DoubleAnimation
                {
                    From = currentHeight,
                    To = 0,
                    Duration = TimeSpan.FromMilliseconds(250),
                    EasingFunction = new CubicEase { EasingMode = EasingMode.EaseIn }
                };

                var opacityAnimation = new DoubleAnimation
                {
                    From = 1,
                    To = 0,
                    Duration = TimeSpan.FromMilliseconds(250)
                };

                heightAnimation.Completed += (s, e) =>
                {
                    fe.Visibility = Visibility.Collapsed;
                    fe.Height = double.NaN;
                };

                fe.BeginAnimation(FrameworkElement.HeightProperty, heightAnimation);
                fe.BeginAnimation(FrameworkElement.OpacityProperty, opacityAnimation);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Shows a panel by making it visible at zero height, measuring how tall its content wants
        /// to be, and then animating up to that height over 300 ms with an ease-out while it fades
        /// in. Measure gets the current ActualWidth as the width, or unlimited width if the element
        /// has none yet, so wrapping text can change the measured height.
        /// </summary>
        private void Show_CameraLiveSet(FrameworkElement fe)
        {
            try
            {
                if (fe.Visibility == Visibility.Visible && fe.Height > 0) return;

                fe.Visibility = Visibility.Visible;
                fe.Height = 0;

                fe.Measure(new System.Windows.Size(fe.ActualWidth > 0 ? fe.ActualWidth : double.PositiveInfinity, double.PositiveInfinity));
                var desiredHeight = fe.DesiredSize.Height;

                // A positive measurement is cached for later hides and shows; otherwise the cached
                // value, or 280 when nothing is cached, becomes the target height.
                if (desiredHeight > 0)
                {
                    sp_cfg_camera_live_actualHeight = desiredHeight;
                }
                else
                {
                    desiredHeight = sp_cfg_camera_live_actualHeight > 0 ? sp_cfg_camera_live_actualHeight : 280;
                }

                var heightAnimation = new DoubleAnimation
                {
                    From = 0,
                    To = desiredHeight,
                    Duration = TimeSpan.FromMilliseconds(300),
                    EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut }
                };

                var opacityAnimation = new DoubleAnimation
                {
                    From = 0,
                    To = 1,
                    Duration = TimeSpan.FromMilliseconds(300)
                };

                heightAnimation.Completed += (s, e) => { fe.Height = double.NaN; };

                fe.BeginAnimation(FrameworkElement.HeightProperty, heightAnimation);
                fe.BeginAnimation(FrameworkElement.OpacityProperty, opacityAnimation);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Reads every control on the panel back into curr_localcfg, the photo side first and then
        /// the live side, and then publishes Cut_Area_Changed with the config. Crop boxes go
        /// through ValInt, and sizes are parsed from "width×height" text: "1920×1080" becomes
        /// Size(1920, 1080), while text that does not split into exactly two parts leaves the
        /// stored size unchanged. The rotate and flip combos must have a selection, because the Tag
        /// strings are read straight from the selected items.
        /// </summary>
        internal void GetCfgFromUI_Cam()
        {
            try
            {
                GlobalInfo.curr_localcfg.Camera_Pho = StaticTool.ValStr(cb_lst_camera_pho.SelectedItem);
                GlobalInfo.curr_localcfg.Camera_Pho_AutoFocus = cb_live_autofucus.IsChecked.GetValueOrDefault();
                GlobalInfo.curr_localcfg.Camera_Pho_Cut_Left = StaticTool.ValInt(tb_set_pho_cut_left.Text);
                GlobalInfo.curr_localcfg.Camera_Pho_Cut_Top = StaticTool.ValInt(tb_set_pho_cut_top.Text);
                GlobalInfo.curr_localcfg.Camera_Pho_Cut_Width = StaticTool.ValInt(tb_set_pho_cut_wd.Text);
                GlobalInfo.curr_localcfg.Camera_Pho_Cut_Height = StaticTool.ValInt(tb_set_pho_cut_ht.Text);

                var curr_cbi = cb_filter.SelectedItem as ComboBoxItem;
                if (curr_cbi != null)
                {
                    var tag = curr_cbi.Tag as Object[];
                    GlobalInfo.curr_localcfg.selected_filter_value = (int)Enum.Parse(typeof(FilterType), StaticTool.ValStr(tag[0]));
                    GlobalInfo.curr_localcfg.selected_filter_name = StaticTool.ValStr(tag[1]);
                }

                string[] strs = StaticTool.ValStr(cb_size_pho_lst.SelectedItem).Split('×');
                if (strs.Length == 2)
                    GlobalInfo.curr_localcfg.Camera_Pho_Size = new Size(StaticTool.ValInt(strs[0]), StaticTool.ValInt(strs[1]));

                var cbi = cb_rotate_pho.SelectedItem as ComboBoxItem;
                var strVal = StaticTool.ValStr(cbi.Tag);
                GlobalInfo.curr_localcfg.curr_pho_rotate_angle_str = strVal;

                cbi = cb_flip_pho.SelectedItem as ComboBoxItem;
                strVal = StaticTool.ValStr(cbi.Tag);
                GlobalInfo.curr_localcfg.curr_pho_flip_str = strVal;

                // The detected photo size is saved only when it is known. The default 0×0 means a
                // rotation or size change cleared it, and in that case the previously saved value
                // is kept.
                if (GlobalInfo.curr_pho_size_1_init != default(Size))
                    GlobalInfo.curr_localcfg.Camera_Pho_Size_Init = GlobalInfo.curr_pho_size_1_init;


                // The take-area mode is written both to the saved config and to the runtime
                // GlobalInfo value.
                if (rb_taketype_auto.IsChecked.GetValueOrDefault()) {
                    GlobalInfo.curr_localcfg.TakeArea_Type = TakeArea_Type.Auto;
                    GlobalInfo.Curr_TakeArea_Type = TakeArea_Type.Auto;
                }
                else {
                    GlobalInfo.curr_localcfg.TakeArea_Type = TakeArea_Type.Manual;
                    GlobalInfo.Curr_TakeArea_Type = TakeArea_Type.Manual;
                }



                // The live-settings mode is read from the radio again here, so the saved value
                // matches the panel even if no Checked event ran.
                if (rb_cam_pre_set_type_samewith_pho.IsChecked == true)
                {
                    GlobalInfo.curr_localcfg.cam_live_set_type = 0;
                }
                else
                {
                    GlobalInfo.curr_localcfg.cam_live_set_type = 1;
                }

                GlobalInfo.curr_localcfg.pho_auto_start = ck_pho_autostart.IsChecked.GetValueOrDefault();
                GlobalInfo.curr_localcfg.pho_continue = ck_pho_continue.IsChecked.GetValueOrDefault();
                GlobalInfo.curr_localcfg.pho_audio = ck_pho_audio.IsChecked.GetValueOrDefault();
                GlobalInfo.curr_localcfg.pho_by_device = ck_pho_by_device.IsChecked.GetValueOrDefault();

                GlobalInfo.curr_localcfg.Camera_Live = StaticTool.ValStr(cb_lst_camera_real.SelectedItem);
                GlobalInfo.curr_localcfg.LiveFrameCountMode = tb_live_framecount.SelectedIndex;
                GlobalInfo.curr_localcfg.Camera_Live_Cut_Left = StaticTool.ValInt(tb_set_live_cut_left.Text);
                GlobalInfo.curr_localcfg.Camera_Live_Cut_Top = StaticTool.ValInt(tb_set_live_cut_top.Text);
                GlobalInfo.curr_localcfg.Camera_Live_Cut_Width = StaticTool.ValInt(tb_set_live_cut_wd.Text);
                GlobalInfo.curr_localcfg.Camera_Live_Cut_Height = StaticTool.ValInt(tb_set_live_cut_ht.Text);

                strs = StaticTool.ValStr(cb_size_live_lst.SelectedItem).Split('×');
                if (strs.Length == 2)
                    GlobalInfo.curr_localcfg.Camera_Live_Size = new Size(StaticTool.ValInt(strs[0]), StaticTool.ValInt(strs[1]));

                cbi = cb_rotate_live.SelectedItem as ComboBoxItem;
                strVal = StaticTool.ValStr(cbi.Tag);
                GlobalInfo.curr_localcfg.curr_live_rotate_angle_str = strVal;

                cbi = cb_flip_live.SelectedItem as ComboBoxItem;
                strVal = StaticTool.ValStr(cbi.Tag);
                GlobalInfo.curr_localcfg.curr_live_flip_str = strVal;

                if (GlobalInfo.curr_live_size_1_init != default(Size))
                    GlobalInfo.curr_localcfg.Camera_Live_Size_Init = GlobalInfo.curr_live_size_1_init;



                // In USB mode the photo fields are overwritten from the live-side controls, so the
                // shooting camera, crop, size, rotation and flip all end up equal to the live
                // settings, whatever the photo controls show. Autofocus is written again with the
                // same value.
                if (GlobalInfo.Curr_Camera_Type == Camera_Type.USB)
                {
                    GlobalInfo.curr_localcfg.Camera_Pho = StaticTool.ValStr(cb_lst_camera_real.SelectedItem);

                    GlobalInfo.curr_localcfg.Camera_Pho_AutoFocus = cb_live_autofucus.IsChecked.GetValueOrDefault();

                    GlobalInfo.curr_localcfg.Camera_Pho_Cut_Left = StaticTool.ValInt(tb_set_live_cut_left.Text);
                    GlobalInfo.curr_localcfg.Camera_Pho_Cut_Top = StaticTool.ValInt(tb_set_live_cut_top.Text);
                    GlobalInfo.curr_localcfg.Camera_Pho_Cut_Width = StaticTool.ValInt(tb_set_live_cut_wd.Text);
                    GlobalInfo.curr_localcfg.Camera_Pho_Cut_Height = StaticTool.ValInt(tb_set_live_cut_ht.Text);

                    strs = StaticTool.ValStr(cb_size_live_lst.SelectedItem).Split('×');
                    if (strs.Length == 2)
                        GlobalInfo.curr_localcfg.Camera_Pho_Size = new Size(StaticTool.ValInt(strs[0]), StaticTool.ValInt(strs[1]));

                    cbi = cb_rotate_live.SelectedItem as ComboBoxItem;
                    strVal = StaticTool.ValStr(cbi.Tag);
                    GlobalInfo.curr_localcfg.curr_pho_rotate_angle_str = strVal;

                    cbi = cb_flip_live.SelectedItem as ComboBoxItem;
                    strVal = StaticTool.ValStr(cbi.Tag);
                    GlobalInfo.curr_localcfg.curr_pho_flip_str = strVal;
                }

                // Published only after all fields are set, so subscribers receive the complete
                // config.
                MsgManager.PublishMsgAsyn(PubMsgType.Cut_Area_Changed, GlobalInfo.curr_localcfg);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Reacts to a new live camera after a short deferral (delay argument 50). For Digital and
        /// CanonNative it stops live view, and then, in a second deferred step (delay argument
        /// 200), stores the new name as Camera_Live and starts live view again. The name is read
        /// before the stop, so later combo changes do not alter it. For every other camera type,
        /// only the resolution lists are refreshed.
        /// </summary>
        private void cb_lst_camera_real_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            StaticTool.begin_do_ui(this, () =>
            {
                try
                {
                    set_camera_resolution();

                    if (GlobalInfo.Curr_Camera_Type == Camera_Type.Digital
                         || GlobalInfo.Curr_Camera_Type == Camera_Type.CanonNative)
                    {
                        var cname = StaticTool.ValStr(cb_lst_camera_real.SelectedItem);
                        MsgManager.PublishMsg(PubMsgType.Stop_LiveView);
                        StaticTool.begin_do_ui(this, () =>
                        {
                            GlobalInfo.curr_localcfg.Camera_Live = cname;
                            MsgManager.PublishMsg(PubMsgType.Start_LiveView);
                        }, 200);
                    }
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
            }, 50);
        }

        /// <summary>
        /// Reacts to a new photo camera after a short deferral. The resolution lists are refreshed,
        /// the autofocus checkbox is re-checked for Digital and CanonNative bodies, and
        /// Set_Cam_Live_Set_Type is queued so that follow mode copies the new camera to the live
        /// combo. Unlike the live handler, it does not write Camera_Pho; GetCfgFromUI_Cam does
        /// that.
        /// </summary>
        private void cb_lst_camera_pho_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            StaticTool.begin_do_ui(this, () =>
            {
                try
                {
                    set_camera_resolution();
                    if (GlobalInfo.Curr_Camera_Type == Camera_Type.Digital
                             || GlobalInfo.Curr_Camera_Type == Camera_Type.CanonNative)
                    {
                        var cname = StaticTool.ValStr((sender as ComboBox).SelectedItem);
                        CheckFocus(cname);
                    }
                    StaticTool.begin_do_ui(this, Set_Cam_Live_Set_Type, 200);
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
            }, 50);
        }

        /// <summary>
        /// Fills the two resolution combos. Digital and CanonNative cameras offer one fixed size
        /// each: the size detected at runtime when it is known, otherwise the size saved in the
        /// config; the list stays empty when both are the default 0×0. Every other type takes the
        /// USB route, which returns early when there is no USB camera manager. Otherwise it
        /// refreshes the DirectShow device list and lists each device's supported resolutions in a
        /// queued UI step.
        /// </summary>
        void set_camera_resolution()
        {
            try
            {
                if (GlobalInfo.Curr_Camera_Type == Camera_Type.Digital
                            || GlobalInfo.Curr_Camera_Type == Camera_Type.CanonNative)
                {
                    cb_size_live_lst.Items.Clear();
                    var rst_live_arr = GlobalInfo.curr_live_size_1_init;
                    if (rst_live_arr == default(Size))
                        rst_live_arr = GlobalInfo.curr_localcfg.Camera_Live_Size_Init;

                    if (rst_live_arr != default(Size))
                    {
                        cb_size_live_lst.Items.Add(rst_live_arr.Width + "×" + rst_live_arr.Height);
                        cb_size_live_lst.SelectedIndex = 0;
                    }

                    cb_size_pho_lst.Items.Clear();
                    var rst_pho_arr = GlobalInfo.curr_pho_size_1_init;
                    if (rst_pho_arr == default(Size))
                        rst_pho_arr = GlobalInfo.curr_localcfg.Camera_Pho_Size_Init;

                    if (rst_pho_arr != default(Size))
                    {
                        cb_size_pho_lst.Items.Add(rst_pho_arr.Width + "×" + rst_pho_arr.Height);
                        cb_size_pho_lst.SelectedIndex = 0;
                    }
                    return;
                }

                if (MainWindow.winmain.curr_camManager_usb == null) return;
                MainWindow.winmain.curr_camManager_usb.UpdateDeviceList();
                StaticTool.begin_do_ui(this, () =>
                {
                    try
                    {
                        //预览所用的相机列表
                        string cname = GlobalInfo.curr_localcfg.Camera_Live;
                        // The live device is looked up by the Camera_Live name stored in the
                        // config, not by the live combo's current selection. The photo device
                        // below is looked up by the combo selection.
                        DsDevice dev = MainWindow.winmain.curr_camManager_usb.Devices.FirstOrDefault(a => a.Name == cname);
                        if (dev != null)
                        {
                            Camera_NET.ResolutionList res = Camera_NET.Camera.GetResolutionList(dev.Mon);
                            string curr_live_sls = GlobalInfo.curr_localcfg.Camera_Live_Size.Width + "×" + GlobalInfo.curr_localcfg.Camera_Live_Size.Height;

                            List<string> live_sls = new List<string>();
                            cb_size_live_lst.Items.Clear();
                            if (res != null && res.Any())
                            {
                                // Sizes are sorted by pixel area, so 640×480 (307200) comes before
                                // 1280×720 (921600), and they are written in the same '×' text
                                // that GetCfgFromUI_Cam splits. The saved size is selected again
                                // when it is in the list; otherwise index 0, the smallest size, is
                                // chosen. With no resolutions, the combo stays empty.
                                live_sls = res.OrderBy(a => a.Width * a.Height).Select(a => a.Width + "×" + a.Height).ToList();

                                foreach (string sl in live_sls)
                                {
                                    cb_size_live_lst.Items.Add(sl);
                                }

                                if (live_sls.Contains(curr_live_sls))
                                    cb_size_live_lst.SelectedItem = curr_live_sls;
                                else
                                    cb_size_live_lst.SelectedIndex = 0;
                            }
                        }

                        //拍摄所用的相机列表
                        cname = StaticTool.ValStr(cb_lst_camera_pho.SelectedItem);
                        dev = MainWindow.winmain.curr_camManager_usb.Devices.FirstOrDefault(a => a.Name == cname);
                        if (dev != null)
                        {
                            Camera_NET.ResolutionList res = Camera_NET.Camera.GetResolutionList(dev.Mon);
                            string curr_pho_sls = GlobalInfo.curr_localcfg.Camera_Pho_Size.Width + "×" + GlobalInfo.curr_localcfg.Camera_Pho_Size.Height;

                            List<string> pho_sls = new List<string>();
                            cb_size_pho_lst.Items.Clear();
                            if (res != null && res.Any())
                            {
                                // Same ordering and fallback as the live list, applied to the
                                // photo camera's resolutions and the saved Camera_Pho_Size.
                                pho_sls = res.OrderBy(a => a.Width * a.Height).Select(a => a.Width + "×" + a.Height).ToList();

                                foreach (string sl in pho_sls)
                                {
                                    cb_size_pho_lst.Items.Add(sl);
                                }

                                if (pho_sls.Contains(curr_pho_sls))
                                    cb_size_pho_lst.SelectedItem = curr_pho_sls;
                                else
                                    cb_size_pho_lst.SelectedIndex = 0;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Loger.error(ex);
                    }
                }, 0);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Enables the autofocus checkbox only for a camera found by name in curr_camera_lst_dig
        /// whose FocusMode has a non-empty value. An unknown or null name, a missing FocusMode or
        /// an empty value disables the checkbox and clears its tick, so a disabled box never stays
        /// checked. The control update goes through do_ui on the checkbox.
        /// </summary>
        void CheckFocus(string cname)
        {
            try
            {
                var cambig = GlobalInfo.curr_camera_lst_dig.FirstOrDefault(a => a.DeviceName == cname);
                bool can_autofocus = false;
                if (cambig != null)
                {
                    if (cambig.FocusMode != null)
                    {
                        can_autofocus = !string.IsNullOrEmpty(cambig.FocusMode.Value);
                    }
                }
                StaticTool.do_ui(cb_live_autofucus, () =>
                {
                    cb_live_autofucus.IsEnabled = can_autofocus;
                    if (!cb_live_autofucus.IsEnabled)
                        cb_live_autofucus.IsChecked = false;
                });
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Refreshes the photo-side controls from curr_localcfg while the handlers are detached:
        /// crop boxes, filter, detected size, rotation and flip. Rotation and flip items are
        /// matched by their Tag string, with index 0 as the fallback when the stored string matches
        /// no item. The method ends with set_camera_resolution and then Set_Cam_Live_Set_Type, so
        /// follow mode pushes the refreshed photo values to the live side.
        /// </summary>
        internal void UpdateAfterSetPho()
        {
            try
            {
                cb_lst_camera_pho.SelectionChanged -= cb_lst_camera_pho_SelectionChanged;
                cb_lst_camera_real.SelectionChanged -= cb_lst_camera_real_SelectionChanged;
                cb_filter.SelectionChanged -= Cb_filter_SelectionChanged;

                tb_set_pho_cut_left.Text = GlobalInfo.curr_localcfg.Camera_Pho_Cut_Left + "";
                tb_set_pho_cut_top.Text = GlobalInfo.curr_localcfg.Camera_Pho_Cut_Top + "";
                tb_set_pho_cut_wd.Text = GlobalInfo.curr_localcfg.Camera_Pho_Cut_Width + "";
                tb_set_pho_cut_ht.Text = GlobalInfo.curr_localcfg.Camera_Pho_Cut_Height + "";

                Set_Filter_Slt();

                // The detected size is selected by its "width×height" text, the same form that
                // set_camera_resolution uses for list items.
                cb_size_pho_lst.SelectedItem = GlobalInfo.curr_pho_size_1_init.Width + "×" + GlobalInfo.curr_pho_size_1_init.Height;

                var allsubitem = cb_rotate_pho.Items.Cast<ComboBoxItem>();
                var subitem = allsubitem.FirstOrDefault(a => StaticTool.ValStr(a.Tag) == GlobalInfo.curr_localcfg.curr_pho_rotate_angle_str);
                if (subitem == null)
                    cb_rotate_pho.SelectedIndex = 0;
                else
                    cb_rotate_pho.SelectedIndex = allsubitem.ToList().IndexOf(subitem);

                allsubitem = cb_flip_pho.Items.Cast<ComboBoxItem>();
                subitem = allsubitem.FirstOrDefault(a => StaticTool.ValStr(a.Tag) == GlobalInfo.curr_localcfg.curr_pho_flip_str);
                if (subitem == null)
                    cb_flip_pho.SelectedIndex = 0;
                else
                    cb_flip_pho.SelectedIndex = allsubitem.ToList().IndexOf(subitem);


                set_camera_resolution();
                cb_lst_camera_pho.SelectionChanged += cb_lst_camera_pho_SelectionChanged;
                cb_lst_camera_real.SelectionChanged += cb_lst_camera_real_SelectionChanged;
                cb_filter.SelectionChanged += Cb_filter_SelectionChanged;

                Set_Cam_Live_Set_Type();
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// Live-side counterpart of UpdateAfterSetPho: fills the live crop boxes, filter, rotation,
        /// flip and detected size from curr_localcfg while the handlers are detached, then rebuilds
        /// the resolution lists. It does not run Set_Cam_Live_Set_Type, so no photo values are
        /// copied over the live values just loaded.
        /// </summary>
        internal void UpdateAfterSetLive()
        {
            try
            {
                cb_lst_camera_pho.SelectionChanged -= cb_lst_camera_pho_SelectionChanged;
                cb_lst_camera_real.SelectionChanged -= cb_lst_camera_real_SelectionChanged;
                cb_filter.SelectionChanged -= Cb_filter_SelectionChanged;

                tb_set_live_cut_left.Text = GlobalInfo.curr_localcfg.Camera_Live_Cut_Left + "";
                tb_set_live_cut_top.Text = GlobalInfo.curr_localcfg.Camera_Live_Cut_Top + "";
                tb_set_live_cut_wd.Text = GlobalInfo.curr_localcfg.Camera_Live_Cut_Width + "";
                tb_set_live_cut_ht.Text = GlobalInfo.curr_localcfg.Camera_Live_Cut_Height + "";

                Set_Filter_Slt();

                var allsubitem = cb_rotate_live.Items.Cast<ComboBoxItem>();
                var subitem = allsubitem.FirstOrDefault(a => StaticTool.ValStr(a.Tag) == GlobalInfo.curr_localcfg.curr_live_rotate_angle_str);
                if (subitem == null)
                    cb_rotate_live.SelectedIndex = 0;
                else
                    cb_rotate_live.SelectedIndex = allsubitem.ToList().IndexOf(subitem);

                allsubitem = cb_flip_live.Items.Cast<ComboBoxItem>();
                subitem = allsubitem.FirstOrDefault(a => StaticTool.ValStr(a.Tag) == GlobalInfo.curr_localcfg.curr_live_flip_str);
                if (subitem == null)
                    cb_flip_live.SelectedIndex = 0;
                else
                    cb_flip_live.SelectedIndex = allsubitem.ToList().IndexOf(subitem);

                cb_size_live_lst.SelectedItem = GlobalInfo.curr_live_size_1_init.Width + "×" + GlobalInfo.curr_live_size_1_init.Height;
                set_camera_resolution();
                cb_lst_camera_pho.SelectionChanged += cb_lst_camera_pho_SelectionChanged;
                cb_lst_camera_real.SelectionChanged += cb_lst_camera_real_SelectionChanged;
                cb_filter.SelectionChanged += Cb_filter_SelectionChanged;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        internal void UpdateAfterSetLive_SameWithPho()
        {
            try
            {
                //相同设置的情况下，选择不同相机时，相机类型会被修改，这时不需要同步拍照设置到预览设置
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        //由于加载配置过于频繁，每次现在进行规整，减少乱的情况
        //可实现 同步实时配置与拍照配置
        //分辨率相关的参数，实时配置，由修改传感器参数得到，而拍照配置（一般会摄像头驱动里手动选择）必须从用户进行选择
        internal void load_set_camera_show(GlobalInfoInst glbinfo)
        {
            try
            {
                cb_lst_camera_pho.SelectionChanged -= cb_lst_camera_pho_SelectionChanged;
                cb_lst_camera_real.SelectionChanged -= cb_lst_camera_real_SelectionChanged;
                cb_filter.SelectionChanged -= Cb_filter_SelectionChanged;

                for (int i = 0; i < cb_lst_camera_pho.Items.Count; i++)
                {
                    if (StaticTool.ValStr(cb_lst_camera_pho.Items[i]) == glbinfo.curr_localcfg.Camera_Pho)
                    {
                        cb_lst_camera_pho.SelectedIndex = i;
                        break;
                    }
                }

                tb_set_live_cut_left.Text = glbinfo.curr_localcfg.Camera_Live_Cut_Left + "";
                tb_set_live_cut_top.Text = glbinfo.curr_localcfg.Camera_Live_Cut_Top + "";
                tb_set_live_cut_wd.Text = glbinfo.curr_localcfg.Camera_Live_Cut_Width + "";
                tb_set_live_cut_ht.Text = glbinfo.curr_localcfg.Camera_Live_Cut_Height + "";

                cb_live_autofucus.IsChecked = glbinfo.curr_localcfg.Camera_Pho_AutoFocus;

                for (int i = 0; i < cb_lst_camera_real.Items.Count; i++)
                {
                    if (StaticTool.ValStr(cb_lst_camera_real.Items[i]) == glbinfo.curr_localcfg.Camera_Live)
                    {
                        cb_lst_camera_real.SelectedIndex = i;
                        break;
                    }
                }
                tb_live_framecount.SelectedIndex = glbinfo.curr_localcfg.LiveFrameCountMode;


                tb_set_pho_cut_left.Text = glbinfo.curr_localcfg.Camera_Pho_Cut_Left + "";
                tb_set_pho_cut_top.Text = glbinfo.curr_localcfg.Camera_Pho_Cut_Top + "";
                tb_set_pho_cut_wd.Text = glbinfo.curr_localcfg.Camera_Pho_Cut_Width + "";
                tb_set_pho_cut_ht.Text = glbinfo.curr_localcfg.Camera_Pho_Cut_Height + "";

                Set_Filter_Slt();
                cb_size_pho_lst.SelectedItem = GlobalInfo.curr_pho_size_1_init.Width + "×" + GlobalInfo.curr_pho_size_1_init.Height;
                cb_size_live_lst.SelectedItem = GlobalInfo.curr_live_size_1_init.Width + "×" + GlobalInfo.curr_live_size_1_init.Height;

                var allsubitem = cb_rotate_pho.Items.Cast<ComboBoxItem>();
                var subitem = allsubitem.FirstOrDefault(a => StaticTool.ValStr(a.Tag) == GlobalInfo.curr_localcfg.curr_pho_rotate_angle_str);
                if (subitem == null)
                    cb_rotate_pho.SelectedIndex = 0;
                else
                    cb_rotate_pho.SelectedIndex = allsubitem.ToList().IndexOf(subitem);

                allsubitem = cb_flip_pho.Items.Cast<ComboBoxItem>();
                subitem = allsubitem.FirstOrDefault(a => StaticTool.ValStr(a.Tag) == GlobalInfo.curr_localcfg.curr_pho_flip_str);
                if (subitem == null)
                    cb_flip_pho.SelectedIndex = 0;
                else
                    cb_flip_pho.SelectedIndex = allsubitem.ToList().IndexOf(subitem);

                allsubitem = cb_rotate_live.Items.Cast<ComboBoxItem>();
                subitem = allsubitem.FirstOrDefault(a => StaticTool.ValStr(a.Tag) == GlobalInfo.curr_localcfg.curr_live_rotate_angle_str);
                if (subitem == null)
                    cb_rotate_live.SelectedIndex = 0;
                else
                    cb_rotate_live.SelectedIndex = allsubitem.ToList().IndexOf(subitem);

                allsubitem = cb_flip_live.Items.Cast<ComboBoxItem>();
                subitem = allsubitem.FirstOrDefault(a => StaticTool.ValStr(a.Tag) == GlobalInfo.curr_localcfg.curr_live_flip_str);
                if (subitem == null)
                    cb_flip_live.SelectedIndex = 0;
                else
                    cb_flip_live.SelectedIndex = allsubitem.ToList().IndexOf(subitem);

                set_camera_resolution();
                cb_lst_camera_pho.SelectionChanged += cb_lst_camera_pho_SelectionChanged;
                cb_lst_camera_real.SelectionChanged += cb_lst_camera_real_SelectionChanged;
                cb_filter.SelectionChanged += Cb_filter_SelectionChanged;

                //初始化时，判断相机能否自动对焦
                var dev = cb_lst_camera_pho.SelectedItem;
                string cname = dev == null ? null : StaticTool.ValStr(dev);
                CheckFocus(cname);


                // The runtime camera type is reset from the stored config here, before the radios
                // are set to match it.
                GlobalInfo.Curr_Camera_Type = GlobalInfo.curr_localcfg.Camera_Type;
                if (GlobalInfo.Curr_Camera_Type == Camera_Type.Digital)
                {
                    rb_dig.IsChecked = true;
                    rb_usb.IsChecked = false;
                    rb_canon.IsChecked = false;
                    rb_remote.IsChecked = false;
                }
                else if (GlobalInfo.Curr_Camera_Type == Camera_Type.USB)
                {
                    rb_dig.IsChecked = false;
                    rb_usb.IsChecked = true;
                    rb_canon.IsChecked = false;
                    rb_remote.IsChecked = false;
                }
                else if (GlobalInfo.Curr_Camera_Type == Camera_Type.CanonNative)
                {
                    rb_dig.IsChecked = false;
                    rb_usb.IsChecked = false;
                    rb_canon.IsChecked = true;
                    rb_remote.IsChecked = false;
                }
                else if (GlobalInfo.Curr_Camera_Type == Camera_Type.Remote)
                {
                    rb_dig.IsChecked = false;
                    rb_usb.IsChecked = false;
                    rb_canon.IsChecked = false;
                    rb_remote.IsChecked = true;
                }

                GlobalInfo.Curr_TakeArea_Type = GlobalInfo.curr_localcfg.TakeArea_Type;
                // Manual mode shows the photo and live crop panels; auto mode hides them.
                if (GlobalInfo.Curr_TakeArea_Type == TakeArea_Type.Auto)
                {
                    rb_taketype_auto.IsChecked = true;
                    rb_taketype_manua.IsChecked = false;
                    sp_take_pho.Visibility = Visibility.Collapsed;
                    sp_take_live.Visibility = Visibility.Collapsed;
                }
                else
                {
                    rb_taketype_auto.IsChecked = false;
                    rb_taketype_manua.IsChecked = true;
                    sp_take_pho.Visibility = Visibility.Visible;
                    sp_take_live.Visibility = Visibility.Visible;
                }

                ck_pho_autostart.IsChecked = GlobalInfo.curr_localcfg.pho_auto_start;
                ck_pho_continue.IsChecked = GlobalInfo.curr_localcfg.pho_continue;
                ck_pho_audio.IsChecked = GlobalInfo.curr_localcfg.pho_audio;
                ck_pho_by_device.IsChecked = GlobalInfo.curr_localcfg.pho_by_device;

                rb_cam_pre_set_type_samewith_pho.Checked -= Rb_cam_pre_set_type_samewith_pho_Checked;
                rb_cam_pre_set_type_samewith_pho.Checked += Rb_cam_pre_set_type_samewith_pho_Checked;

                rb_cam_pre_set_type_singleset.Checked -= Rb_cam_pre_set_type_samewith_pho_Checked;
                rb_cam_pre_set_type_singleset.Checked += Rb_cam_pre_set_type_samewith_pho_Checked;

                // With the handler just attached, checking the stored radio runs
                // Set_Cam_Live_Set_Type, which in mode 0 copies photo settings to live once more.
                if (GlobalInfo.curr_localcfg.cam_live_set_type == 0)
                    rb_cam_pre_set_type_samewith_pho.IsChecked = true;
                else
                    rb_cam_pre_set_type_singleset.IsChecked = true;


                resolution_usb_before_operate = StaticTool.ValStr(cb_size_live_lst.SelectedItem);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Selects the stored filter in cb_filter. A built-in filter is selected by position, with
        /// its numeric value used as the combo index, so item positions and enum values must line
        /// up; a value past the end of the list falls back to index 0. Example: value 3 with 6
        /// items selects index 3, and value 9 with 6 items selects index 0. A custom Ext_1 filter
        /// is found by its file name in Tag[1] instead.
        /// </summary>
        void Set_Filter_Slt()
        {
            try
            {
                if (cb_filter.Items.Count > 0)
                {
                    if (GlobalInfo.curr_localcfg.selected_filter_value != FilterType.Ext_1.GetHashCode())
                    {
                        if (GlobalInfo.curr_localcfg.selected_filter_value < cb_filter.Items.Count)
                            cb_filter.SelectedIndex = GlobalInfo.curr_localcfg.selected_filter_value;
                        else
                            cb_filter.SelectedIndex = 0;
                    }
                    else if (GlobalInfo.curr_localcfg.selected_filter_value == FilterType.Ext_1.GetHashCode())
                    {
                        // IndexOf matches the stored name against each item's Tag[1] by string
                        // equality; a name with no match selects index 0.
                        var names = cb_filter.Items.Cast<ComboBoxItem>().Select(a => (a.Tag as Object[])[1]).ToList();
                        var idx = names.IndexOf(GlobalInfo.curr_localcfg.selected_filter_name);
                        if (idx < 0) idx = 0;
                        cb_filter.SelectedIndex = idx;
                    }
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Undoes a radio click the user declined. WPF has already checked the clicked radio by the
        /// time Click runs, so the radios are set back to the type recorded by
        /// rb_dig_PreviewMouseDown before the click.
        /// </summary>
        void restore_camtype()
        {
            try
            {
                if (preview_mousedown_camon_type == Camera_Type.Digital)
                {
                    rb_dig.IsChecked = true;
                    rb_usb.IsChecked = false;
                    rb_canon.IsChecked = false;
                    rb_remote.IsChecked = false;
                }
                else if (preview_mousedown_camon_type == Camera_Type.USB)
                {
                    rb_dig.IsChecked = false;
                    rb_usb.IsChecked = true;
                    rb_canon.IsChecked = false;
                    rb_remote.IsChecked = false;
                }
                else if (preview_mousedown_camon_type == Camera_Type.CanonNative)
                {
                    rb_dig.IsChecked = false;
                    rb_usb.IsChecked = false;
                    rb_canon.IsChecked = true;
                    rb_remote.IsChecked = false;
                }
                else if (preview_mousedown_camon_type == Camera_Type.Remote)
                {
                    rb_dig.IsChecked = false;
                    rb_usb.IsChecked = false;
                    rb_canon.IsChecked = false;
                    rb_remote.IsChecked = true;
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// A camera type change needs a restart. A click on the type that is already active does
        /// nothing. Otherwise a deferred confirmation asks the user: yes stores the new type,
        /// resets all camera property keys to their recommended values, invokes
        /// ActionWhenCameraTypeChange, saves the local config, sets the restart flag and closes the
        /// main window; no restores the previous radio.
        /// </summary>
        private async void rb_dig_Click(object sender, RoutedEventArgs e)
        {
            if (preview_mousedown_camon_type == Camera_Type.Digital) return;

            await StaticTool.begin_do_ui(this, () =>
            {
                try
                {
                    string tip_info = "";
                    // The extra reminder line about setting the camera parameters again is added
                    // only when switching from CanonNative; camera_setting_to_default below resets
                    // the stored values in every case.
                    if (preview_mousedown_camon_type == Camera_Type.CanonNative)
                        tip_info = "\r\n(" + "注意：重启后请重新设置相机参数".trans() + ")";

                    if (MessageBoxExt.Show("更换相机类型需要现在重启软件，是否继续？".trans() + tip_info, "重启提醒".trans(), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        GlobalInfo.curr_localcfg.Camera_Type = Camera_Type.Digital;
                        camera_setting_to_default();
                        ActionWhenCameraTypeChange?.Invoke();
                        MainWindow.winmain.LocalCfg_Save();
                        MainWindow.is_need_restart = true;
                        MainWindow.winmain.Close();
                    }
                    else
                    {
                        restore_camtype();
                    }
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
            }, 50);
        }

        /// <summary>
        /// Writes each setting's RecommendedValue under three keys per property, built as
        /// "camera-photo-" + PropId + "-" and the same form with record and preview, using one
        /// SetCommonSetVal call per setting.
        /// </summary>
        void camera_setting_to_default()
        {
            try
            {
                var infos = CameraSetHelper.InitializeSettings();
                foreach (var item in infos)
                {
                    CfgHelper.SetCommonSetVal(new[] { "camera-photo-" + item.PropId + "-", "camera-record-" + item.PropId + "-", "camera-preview-" + item.PropId + "-" }, new[] { item.RecommendedValue + "", item.RecommendedValue + "", item.RecommendedValue + "" });
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Same flow as rb_dig_Click, for CanonNative; here the reminder line is added when
        /// switching from Digital, and the stored camera properties are also reset.
        /// </summary>
        private async void rb_canon_Click(object sender, RoutedEventArgs e)
        {
            if (preview_mousedown_camon_type == Camera_Type.CanonNative) return;

            await StaticTool.begin_do_ui(this, () =>
            {
                try
                {
                    string tip_info = "";
                    if (preview_mousedown_camon_type == Camera_Type.Digital)
                        tip_info = "\r\n(" + "注意：重启后请重新设置相机参数".trans() + ")";
                    if (MessageBoxExt.Show("更换相机类型需要现在重启软件，是否继续？".trans() + tip_info, "重启提醒".trans(), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        GlobalInfo.curr_localcfg.Camera_Type = Camera_Type.CanonNative;
                        camera_setting_to_default();
                        ActionWhenCameraTypeChange?.Invoke();
                        MainWindow.winmain.LocalCfg_Save();
                        MainWindow.is_need_restart = true;
                        MainWindow.winmain.Close();
                    }
                    else
                    {
                        restore_camtype();
                    }
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
            }, 50);
        }

        /// <summary>
        /// Same flow for Remote, with the reminder line added when leaving Digital or CanonNative;
        /// this path does not reset the stored camera properties.
        /// </summary>
        private async void rb_remote_Click(object sender, RoutedEventArgs e)
        {
            if (preview_mousedown_camon_type == Camera_Type.Remote) return;

            await StaticTool.begin_do_ui(this, () =>
            {
                try
                {
                    string tip_info = "";
                    if (preview_mousedown_camon_type == Camera_Type.Digital
                        || preview_mousedown_camon_type == Camera_Type.CanonNative)
                        tip_info = "\r\n(" + "注意：重启后请重新设置相机参数".trans() + ")";
                    if (MessageBoxExt.Show("更换相机类型需要现在重启软件，是否继续？".trans() + tip_info, "重启提醒".trans(), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        GlobalInfo.curr_localcfg.Camera_Type = Camera_Type.Remote;
                        ActionWhenCameraTypeChange?.Invoke();
                        MainWindow.winmain.LocalCfg_Save();
                        MainWindow.is_need_restart = true;
                        MainWindow.winmain.Close();
                    }
                    else
                    {
                        restore_camtype();
                    }
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
            }, 50);
        }

        private void tb_remote_setting_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                ShowRemoteSettingDialog();
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Opens the remote-device dialog filled with the stored address and port and owned by the
        /// main window. If the dialog is cancelled or closed (ShowDialog does not return true),
        /// nothing changes. On OK, the new values are saved through both save paths, any existing
        /// remote connection is closed, and a new connection is opened only when Remote is the
        /// active camera type. Connection errors are logged, and the saved message is still shown.
        /// </summary>
        void ShowRemoteSettingDialog()
        {
            var cfg = GlobalInfo.curr_localcfg;
            if (cfg == null) return;

            var dlg = new WinRemoteDeviceSetting(cfg.remote_device_ip, cfg.remote_device_port)
            {
                Owner = Application.Current?.MainWindow
            };
            var ok = dlg.ShowDialog();
            if (ok != true) return;

            cfg.remote_device_ip = dlg.RemoteIp;
            cfg.remote_device_port = dlg.RemotePort;
            ActionSaveCfgCommon?.Invoke();
            MainWindow.winmain.LocalCfg_Save();

            try
            {
                CameraRemoteHelper.Close();
                if (cfg.Camera_Type == Camera_Type.Remote)
                {
                    CameraRemoteHelper.Connect(cfg.remote_device_ip, cfg.remote_device_port);
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }

            MessageBoxExt.Show("远程设备设置已保存".trans());
        }

        /// <summary>
        /// Applies the take-area radios after a deferral: auto hides the manual crop panels, manual
        /// shows them, and the choice is saved at once through both save paths instead of waiting
        /// for Button_Click_1.
        /// </summary>
        private void rb_takearea_Click(object sender, RoutedEventArgs e)
        {
            StaticTool.begin_do_ui(this, () =>
            {
                try
                {
                    if (rb_taketype_auto.IsChecked == true)
                    {
                        GlobalInfo.curr_localcfg.TakeArea_Type = TakeArea_Type.Auto;
                        sp_take_pho.Visibility = Visibility.Collapsed;
                        sp_take_live.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        GlobalInfo.curr_localcfg.TakeArea_Type = TakeArea_Type.Manual;
                        sp_take_pho.Visibility = Visibility.Visible;
                        sp_take_live.Visibility = Visibility.Visible;
                    }
                    ActionSaveCfgCommon?.Invoke();
                    MainWindow.winmain.LocalCfg_Save();
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
            }, 50);
        }

        /// <summary>
        /// USB variant of the type switch: it adds no reminder line and does not reset the camera
        /// properties.
        /// </summary>
        private void rb_usb_Click(object sender, RoutedEventArgs e)
        {
            if (preview_mousedown_camon_type == Camera_Type.USB) return;

            StaticTool.begin_do_ui(this, () =>
            {
                try
                {
                    if (MessageBoxExt.Show("更换相机类型需要现在重启软件，是否继续？".trans(), "重启提醒".trans(), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        GlobalInfo.curr_localcfg.Camera_Type = Camera_Type.USB;
                        ActionWhenCameraTypeChange?.Invoke();
                        MainWindow.winmain.LocalCfg_Save();
                        MainWindow.is_need_restart = true;
                        MainWindow.winmain.Close();
                    }
                    else
                    {
                        restore_camtype();
                    }
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
            }, 50);
        }

        /// <summary>
        /// Shows a warning beside each crop whose aspect ratio differs from the current template's.
        /// The ratios are compared as text rounded to one decimal. Example: a 1200×1800 template
        /// gives 0.666, shown as "0.7"; a 1080×1620 photo crop also gives "0.7" and hides its tip,
        /// while a 1920×1080 live crop gives "1.8" and shows its tip. A zero height yields Infinity
        /// or NaN, whose text never equals a finite ratio.
        /// </summary>
        void set_takesize_tip()
        {
            try
            {
                var sz1 = GlobalInfo.curr_phoing_tmplt_size;
                double def = sz1.Width / (double)sz1.Height;

                var wd = StaticTool.ValInt(tb_set_pho_cut_wd.Text);
                var ht = StaticTool.ValInt(tb_set_pho_cut_ht.Text);
                double sz_pho = wd / (double)ht;

                wd = StaticTool.ValInt(tb_set_live_cut_wd.Text);
                ht = StaticTool.ValInt(tb_set_live_cut_ht.Text);
                double sz_tk = wd / (double)ht;

                if (def.ToString("0.0") != sz_pho.ToString("0.0")) tb_take_size_pho_tip.Visibility = Visibility.Visible;
                else tb_take_size_pho_tip.Visibility = Visibility.Collapsed;

                if (def.ToString("0.0") != sz_tk.ToString("0.0")) tb_take_size_live_tip.Visibility = Visibility.Visible;
                else tb_take_size_live_tip.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Opens the auto-start tip popup and closes it again through a deferred call with delay
        /// argument 2500.
        /// </summary>
        private void Rectangle_MouseDown(object sender, MouseButtonEventArgs e)
        {
            tip_auto.IsOpen = true;
            StaticTool.begin_do_ui(this, () =>
            {
                tip_auto.IsOpen = false;
            }, 2500);
        }

        /// <summary>
        /// Same timed open and close for the continuous-shooting tip.
        /// </summary>
        private void Rectangle_MouseDown2(object sender, MouseButtonEventArgs e)
        {
            tip_continue.IsOpen = true;
            StaticTool.begin_do_ui(this, () =>
            {
                tip_continue.IsOpen = false;
            }, 2500);
        }

        /// <summary>
        /// Same timed open and close for the shoot-by-device tip.
        /// </summary>
        private void Rectangle_MouseDown3(object sender, MouseButtonEventArgs e)
        {
            tip_pho_by_device.IsOpen = true;
            StaticTool.begin_do_ui(this, () =>
            {
                tip_pho_by_device.IsOpen = false;
            }, 2500);
        }

        /// <summary>
        /// Hovering opens the same popup that Rectangle_MouseDown3 opens on click, and leaving
        /// closes it at once.
        /// </summary>
        private void path_pho_by_device_MouseEnter(object sender, MouseEventArgs e)
        {
            tip_pho_by_device.IsOpen = true;
        }

        private void path_pho_by_device_MouseLeave(object sender, MouseEventArgs e)
        {
            tip_pho_by_device.IsOpen = false;
        }

        /// <summary>
        /// Loads the trigger demo picture for the shoot-by-device tip and hides the image when the
        /// file cannot be found or fails to load. OnLoad caching reads the whole file during
        /// EndInit, so the file is not held open afterwards, and Freeze makes the bitmap immutable
        /// so it can be shared across threads.
        /// </summary>
        private void LoadPhoByDeviceTipImage()
        {
            try
            {
                var image_path = ResolveAssetPath(Path.Combine("solu_assets", "common", "trigger-demo.png"));
                if (string.IsNullOrWhiteSpace(image_path))
                {
                    img_tip_pho_by_device.Visibility = Visibility.Collapsed;
                    return;
                }

                var bi = new BitmapImage();
                bi.BeginInit();
                bi.CacheOption = BitmapCacheOption.OnLoad;
                bi.UriSource = new Uri(image_path, UriKind.Absolute);
                bi.EndInit();
                bi.Freeze();
                img_tip_pho_by_device.Source = bi;
                img_tip_pho_by_device.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                img_tip_pho_by_device.Visibility = Visibility.Collapsed;
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Looks for the relative path under the application base folder, then walks up through
        /// each parent folder to the drive root and returns the first full path that exists, or
        /// empty text if none does. For example, from a base of app\bin\Debug it tries
        /// app\bin\Debug, then app\bin, then app, and so on. The first pass of the loop checks the
        /// base folder a second time.
        /// </summary>
        private string ResolveAssetPath(string relativePath)
        {
            try
            {
                var baseDir = AppDomain.CurrentDomain.BaseDirectory;
                var m1 = Path.Combine(baseDir, relativePath);
                if (File.Exists(m1)) return m1;

                var dirInfo = new DirectoryInfo(baseDir);
                while (dirInfo != null)
                {
                    var m2 = Path.Combine(dirInfo.FullName, relativePath);
                    if (File.Exists(m2)) return m2;
                    dirInfo = dirInfo.Parent;
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
            return "";
        }

        private void cb_rotate_pho_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Both cached sizes go back to 0×0, so set_camera_resolution falls back to the
                // size saved in the config and GetCfgFromUI_Cam keeps the saved size. The copy to
                // the live side is queued with delay argument 200.
                GlobalInfo.curr_pho_size_1_init = default(Size); //外部做了调整促发更新分辨率时，内部其原始分辨率作废
                GlobalInfo.curr_pho_size_2_after_rotateflip = default(Size);//当调整方向时，清空方向处理后的尺寸（不需要设置为实际拍照设置的尺寸）

                StaticTool.begin_do_ui(this, Set_Cam_Live_Set_Type, 200);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Each edit of the photo crop width queues a resync, so in follow mode the live crop boxes
        /// track the photo ones.
        /// </summary>
        private void tb_set_pho_cut_wd_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            StaticTool.begin_do_ui(this, Set_Cam_Live_Set_Type, 200);
        }

        /// <summary>
        /// A new photo resolution clears the cached sizes just as a rotation does, and follow mode
        /// copies it to live.
        /// </summary>
        private void cb_size_pho_lst_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            GlobalInfo.curr_pho_size_1_init = default(Size); //外部做了调整促发更新分辨率时，内部其原始分辨率作废
            GlobalInfo.curr_pho_size_2_after_rotateflip = default(Size);//当调整方向时，清空方向处理后的尺寸（不需要设置为实际拍照设置的尺寸）

            StaticTool.begin_do_ui(this, Set_Cam_Live_Set_Type, 200);
        }

        /// <summary>
        /// Changes to live size and rotation only clear the live cached sizes; nothing is copied,
        /// because copying runs only from photo to live.
        /// </summary>
        private void cb_size_live_lst_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            GlobalInfo.curr_live_size_1_init = default(Size); //外部做了调整促发更新分辨率时，内部其原始分辨率作废
            GlobalInfo.curr_live_size_2_after_rotateflip = default(Size);//当调整方向时，清空方向处理后的尺寸（不需要设置为实际拍照设置的尺寸）
        }

        private void cb_rotate_live_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            GlobalInfo.curr_live_size_1_init = default(Size); //外部做了调整促发更新分辨率时，内部其原始分辨率作废
            GlobalInfo.curr_live_size_2_after_rotateflip = default(Size);//当调整方向时，清空方向处理后的尺寸（不需要设置为实际拍照设置的尺寸）
        }

        /// <summary>
        /// Starts a test shot, then publishes the "is_click_btn_camera_pho" marker on DoEventCommon
        /// from a background action. This panel's own OnDoEventCommon also receives the marker and
        /// ignores it.
        /// </summary>
        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            MainWindow.winmain.do_test_pho();

            StaticTool.do_thread_action(this, () =>
            {
                MsgManager.PublishMsgAsyn(PubMsgType.DoEventCommon, "is_click_btn_camera_pho");
            });
        }

        /// <summary>
        /// Live counterpart: starts the live test and publishes "is_click_btn_camera_live".
        /// </summary>
        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
            MainWindow.winmain.do_test_live();
            StaticTool.do_thread_action(this, () =>
            {
                MsgManager.PublishMsgAsyn(PubMsgType.DoEventCommon, "is_click_btn_camera_live");
            });
        }

        /// <summary>
        /// Confirms and closes the settings panel. GetCfgFromUI_Cam runs first so that the save
        /// started next sees the UI values. Then the test-camera-closed notice is sent, setting
        /// mode ends, the panel closes, and the camera check timer restarts on a task when
        /// CameraManager.fm exists. In USB mode, the user is reminded that a resolution change
        /// needs a program restart.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            try
            {
                GetCfgFromUI_Cam();

                StaticTool.do_thread_action(this, () =>
                {
                    MainWindow.winmain.LocalCfg_Save();
                });

                MsgManager.PublishMsgToSubscriber_NoWait("test-camera-closed");
                GlobalInfo.is_setting_mode = false;
                MainWindow.winmain.do_cfg_close(MainWindow.winmain.cv_camera_bg, cv_camera, null);
                Task.Factory.StartNew(() =>
                {
                    if (CameraManager.fm != null)
                        CameraManager.fm.start_camera_check_timer();
                });

                if (rb_usb.IsChecked.GetValueOrDefault())
                    MessageBoxExt.Show("USB相机模式下，如果分辨率发生了变更，请重新启动程序！".trans(), "", MessageBoxButton.OK);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// Camera type that was active when the pointer went down on a type radio. The tunnelling
        /// PreviewMouseDown sets it before the click checks the new radio. The click handlers
        /// compare against it, and restore_camtype returns to it; it is Digital until the first
        /// PreviewMouseDown sets it.
        /// </summary>
        private Camera_Type preview_mousedown_camon_type = Camera_Type.Digital;
        /// <summary>
        /// Reads all four radios, so the previous type is recorded whichever radio is pressed; if
        /// none is checked, the field keeps its last value.
        /// </summary>
        private void rb_dig_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (rb_dig.IsChecked.GetValueOrDefault())
                preview_mousedown_camon_type = Camera_Type.Digital;
            else if (rb_usb.IsChecked.GetValueOrDefault())
                preview_mousedown_camon_type = Camera_Type.USB;
            else if (rb_canon.IsChecked.GetValueOrDefault())
                preview_mousedown_camon_type = Camera_Type.CanonNative;
            else if (rb_remote.IsChecked.GetValueOrDefault())
                preview_mousedown_camon_type = Camera_Type.Remote;
        }

        /// <summary>
        /// A flip change only queues the live resync; unlike rotation, it keeps the cached photo
        /// sizes.
        /// </summary>
        private void cb_flip_pho_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            StaticTool.begin_do_ui(this, Set_Cam_Live_Set_Type, 200);
        }
    }
}
