/*
 * Lets the user choose the crop area of a test photo, pick rotation, flip and filter for it, and,
 * when the photo camera is a Canon SDK device, adjust photo-related camera settings. The crop is
 * held as the pixel sizes of gridct's first column and row (left and top offset) and second column
 * and row (crop width and height), measured against the width and height set on cv by set(), and
 * is converted to photo pixels by get_curr_clip_rect. Mouse presses on the border elements record
 * which handle was grabbed, and gridMain_MouseMove reshapes the grid from the sizes saved at the
 * press. Setting and filter changes call redo_photo_delay to start a new test capture, and the
 * FinishCapturePhoSmall and Cut_Area_Changed messages run set() again to redraw. Confirm writes
 * the crop into GlobalInfo.curr_localcfg and calls Action_Close with true; cancel calls it with
 * false.
 */
using DirectShowLib;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using OpenCvSharp;
using Rect = System.Windows.Rect;
using Point = System.Windows.Point;
using PhotoApp.Enums;
using Size = System.Drawing.Size;
using Microsoft.Web.WebView2.Wpf;
using Microsoft.Web.WebView2.Core;
using Image = System.Windows.Controls.Image;
using CameraControl.Devices;
using CameraControl.Devices.Canon;
using PhotoApp.Models;
using PhotoApp.Tool;
using System.Reflection;
using System.ComponentModel;

namespace PhotoApp.UC
{
    /// <summary>
    /// UC_SelectArea_Pho.xaml 的交互逻辑
    /// </summary>
    public partial class UC_SelectArea_Pho : UserControl, IMsgManager
    {
        /// <summary>
        /// Called with true after the crop is confirmed and with false on cancel; null is
        /// tolerated.
        /// </summary>
        internal Action<bool> Action_Close;

        /// <summary>
        /// Last reduced ratio applied from the cb_scale_x and cb_scale_y boxes, so OnScaleChanged_X
        /// re-applies the crop only when the ratio really changes.
        /// </summary>
        private int old_scale_x = 0;
        private int old_scale_y = 0;
        /// <summary>
        /// Press position in gridroot coordinates, taken in bd_MouseLeftButtonDown; every drag
        /// delta is measured from it rather than from the previous move.
        /// </summary>
        private Point pt_down = default(Point);
        private bool is_mouse_down = false;
        /// <summary>
        /// Which handle was pressed, set by the Preview handlers; mouse-up only clears
        /// is_mouse_down, so this keeps its last value until the next press sets it again.
        /// </summary>
        private LocType pt_down_loctype = LocType.None;
        /// <summary>
        /// Snapshots of the grid sizes at the press (column 0 and row 0 are the offsets, column 1
        /// and row 1 the crop size); moves add dx and dy to these, so rounding does not build up
        /// over many events.
        /// </summary>
        private GridLength wd_c_0 = default(GridLength);
        private GridLength wd_r_0 = default(GridLength);
        private GridLength wd_c_1 = default(GridLength);
        private GridLength wd_r_1 = default(GridLength);
        /// <summary>
        /// Crop width divided by crop height at the moment of the press, used to hold the aspect
        /// when cb_keep_scale is checked; zero until the first press in manual mode.
        /// </summary>
        private double scl_old = 0d;
        /// <summary>
        /// Photo camera found by name in loadCameraCfgInfo; stays null when no matching device
        /// exists.
        /// </summary>
        private ICameraDevice Camera = null;
        /// <summary>
        /// Settings from CameraSetHelper.InitializeSettings filtered to those with IsAboutPhoto;
        /// null until loadCameraCfgInfo has run.
        /// </summary>
        private List<CameraSetting> ImportantSettings = null;

        public UC_SelectArea_Pho()
        {
            InitializeComponent();

            // Each named element and combo box is passed through PepeLang.trans before set() fills
            // in the labels.
            PepeLang.trans(gridroot);
            PepeLang.trans(cb_pho_rotate);
            PepeLang.trans(cb_pho_flip);
            PepeLang.trans(cb_filter); 
            
            set();

            // The camera lookup runs 500 ms later through StaticTool.do_thread_action, so the
            // constructor does not wait on the device list.
            StaticTool.do_thread_action(this, loadCameraCfgInfo, 500);
        }
        /// <summary>
        /// Fills cb_filter with one item per FilterType value, except Ext_1, which expands into one
        /// item per segment listed in cache-cfg\m01.inf. Every item's Tag is an object array of the
        /// enum value and the segment file name, which is empty for plain filters;
        /// Cb_filter_SelectionChanged and DoInit read both parts.
        /// </summary>
        private void Load_Filter()
        {
            try
            {
                cb_filter.Items.Clear();


                Array values = Enum.GetValues(typeof(FilterType));
                foreach (FilterType ftype in values)
                {
                    // An Ext_1 entry with a missing or empty segment file adds no items at all.
                    if (ftype == FilterType.Ext_1)
                    {
                        string srcfile = AppDomain.CurrentDomain.BaseDirectory + "cache-cfg\\m01.inf";
                        List<FileSegmentInfo> lst = ImageFilterProcessor.LoadSegmentInfo(srcfile);
                        if (lst == null || lst.Count == 0) continue;
                        foreach (var fs in lst)
                        {
                            var cb = new ComboBoxItem { Content = PepeLang.trans(fs.FileName), Tag = new object[] { ftype, fs.FileName } };
                            cb_filter.Items.Add(cb);
                        }
                    }
                    else
                    {
                        // The display text comes from the enum member's DescriptionAttribute when
                        // present, otherwise from the member name.
                        var field = ftype.GetType().GetField(ftype.ToString());
                        var attributes = (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);
                        string description = attributes.Length > 0 ? attributes[0].Description : ftype.ToString();
                        var cb = new ComboBoxItem { Content = PepeLang.trans(description), Tag = new object[] { ftype, "" } };
                        cb_filter.Items.Add(cb);
                    }
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// Prepares the control each time it is shown: settings panel visibility by camera type, a
        /// rebuilt filter list with the saved selection, and the three message subscriptions.
        /// </summary>
        internal void DoInit()
        {
            try
            {
                if (GlobalInfo.curr_localcfg.Camera_Type == Camera_Type.CanonNative || GlobalInfo.curr_localcfg.Camera_Type == Camera_Type.Digital)
                {
                    ImportantSettingsControl.Visibility = Visibility.Visible;
                }
                else
                    ImportantSettingsControl.Visibility = Visibility.Collapsed;
                // The selection handler is detached while the list is rebuilt and the saved choice
                // is selected, so neither step stores a filter or starts a capture through
                // redo_photo_delay.
                cb_filter.SelectionChanged -= this.Cb_filter_SelectionChanged;
                Load_Filter();
                cb_filter.SelectionChanged += this.Cb_filter_SelectionChanged;

                cb_filter.SelectionChanged -= this.Cb_filter_SelectionChanged;
                if (cb_filter.Items.Count > 0)
                {
                    // The stored value is compared with Ext_1's hash code, which for an int-based
                    // enum is its numeric value, matching what Cb_filter_SelectionChanged saves
                    // with its int cast. For a plain filter the stored number is used as an item
                    // index when it is below the item count, otherwise the first item is chosen.
                    if (GlobalInfo.curr_localcfg.selected_filter_value != FilterType.Ext_1.GetHashCode())
                    {
                        if (GlobalInfo.curr_localcfg.selected_filter_value < cb_filter.Items.Count)
                            cb_filter.SelectedIndex = GlobalInfo.curr_localcfg.selected_filter_value;
                        else
                            cb_filter.SelectedIndex = 0;
                    }
                    else if (GlobalInfo.curr_localcfg.selected_filter_value == FilterType.Ext_1.GetHashCode())
                    {
                        // For Ext_1 the saved segment name is looked up among the Tag names; an
                        // unknown name falls back to index 0.
                        var names = cb_filter.Items.Cast<ComboBoxItem>().Select(a => (a.Tag as object[])[1]).ToList();
                        int idx = names.IndexOf(GlobalInfo.curr_localcfg.selected_filter_name);
                        if (idx < 0) idx = 0;
                        cb_filter.SelectedIndex = idx;
                    }
                }
                cb_filter.SelectionChanged += this.Cb_filter_SelectionChanged;

                // Each handler is removed and then added, so calling DoInit again does not stack a
                // second copy, provided SubscribeRemove drops an earlier one.
                MsgManager.SubscribeRemove(PubMsgType.FinishCapturePhoSmall, OnFinishCapturePho);
                MsgManager.SubscribeRemove(PubMsgType.Cut_Area_Changed, OnCut_Area_Changed);
                MsgManager.SubscribeRemove(PubMsgType.DoEventCommon, OnDoEventCommon);
                MsgManager.SubscribeAdd(PubMsgType.FinishCapturePhoSmall, OnFinishCapturePho);
                MsgManager.SubscribeAdd(PubMsgType.Cut_Area_Changed, OnCut_Area_Changed);
                MsgManager.SubscribeAdd(PubMsgType.DoEventCommon, OnDoEventCommon);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }


        /// <summary>
        /// Saves the chosen filter as the numeric enum value parsed from Tag[0] plus the segment
        /// name from Tag[1], then asks for a new test photo after 200 ms.
        /// </summary>
        private void Cb_filter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The handler can fire before the config or the combo box exists, so both are
                // checked first.
                if (GlobalInfo.curr_localcfg == null) return;
                if (cb_filter == null) return;
                var cb = cb_filter.SelectedItem as ComboBoxItem;
                if (cb != null)
                {
                    var tag = cb.Tag as object[];
                    GlobalInfo.curr_localcfg.selected_filter_value = (int)Enum.Parse(typeof(FilterType), StaticTool.ValStr(tag[0]));
                    GlobalInfo.curr_localcfg.selected_filter_name = StaticTool.ValStr(tag[1]);

                }



                redo_photo_delay(200);

            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// Reloads the camera settings only when the first parameter's text is
        /// "is_click_btn_camera_pho"; every other DoEventCommon message is ignored.
        /// </summary>
        private void OnDoEventCommon(params object[] ps)
        {
            try
            {
                bool is_click_btn_set_parms = ps != null && ps.Length > 0 && ps[0].ToString() == "is_click_btn_camera_pho";
                if (!is_click_btn_set_parms) return;

                StaticTool.do_thread_action(this, loadCameraCfgInfo, 500);

            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// Rebuilds the settings list from stored values and pushes every value to the camera.
        /// </summary>
        private void load_set_auto()
        {
            try
            {
                load_set_preview(true);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// Clones each entry of ImportantSettings, gives the clone the value stored under
        /// "camera-photo-&lt;PropId&gt;-", binds the clones to ImportantSettingsControl and, if
        /// set_device is true, writes them all to Camera on a worker thread. The stored originals
        /// are never changed; only the clones are shown and edited. If ImportantSettings is still
        /// null, Take throws and the catch logs it, leaving the list as it was.
        /// </summary>
        private void load_set_preview(bool set_device = true)
        {
            try
            {
                // Take(0) yields an empty list of the same element type to collect the clones.
                var ImportantSettings_preview = ImportantSettings.Take(0).ToList();
                foreach (var seti2 in ImportantSettings)
                {
                    var a1 = seti2.Clone() as CameraSetting;
                    // A missing stored value becomes whatever StaticTool.ValInt returns for it.
                    a1.SelectedValue = StaticTool.ValInt(CfgHelper.GetCommonSetVal("camera-photo-" + a1.PropId.ToString() + "-"));
                    ImportantSettings_preview.Add(a1);
                }

                StaticTool.do_ui(this, () =>
                {
                    ImportantSettingsControl.ItemsSource = ImportantSettings_preview;
                }, 0);

                // Each clone gets an update action that runs on a worker thread when its value is
                // edited.
                foreach (var a1 in ImportantSettings_preview)
                    a1.ActionUpdate = (set) =>
                    {

                        StaticTool.do_thread_action(this, () =>
                        {
                            CfgHelper.SetCommonSetVal("camera-photo-" + set.PropId.ToString() + "-", set.SelectedValue.ToString());

                            // When cam_live_set_type is 0 the same value is also stored under the
                            // preview and record keys, so all three modes share one setting.
                            if (GlobalInfo.curr_localcfg.cam_live_set_type == 0)
                            {
                                CfgHelper.SetCommonSetVal("camera-preview-" + set.PropId.ToString() + "-", set.SelectedValue.ToString());
                                CfgHelper.SetCommonSetVal("camera-record-" + set.PropId.ToString() + "-", set.SelectedValue.ToString());
                            }


                            // After the device is updated a new test photo is requested at once
                            // (delay 0), so the preview reflects the change.
                            CameraSetHelper.UpdateCameraProperty(Camera, set);

                            {
                                redo_photo_delay(0);
                            }

                        }, 0);

                    };

                if (set_device)
                {
                    StaticTool.do_thread_action(this, () =>
                    {
                        foreach (var seti2 in ImportantSettings_preview)
                        {
                            CameraSetHelper.UpdateCameraProperty(Camera, seti2);
                        }
                    }, 0);
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// Both message handlers queue set() on the UI thread 200 ms later, because the messages
        /// may come from other threads.
        /// </summary>
        private void OnCut_Area_Changed(params object[] ps)
        {
            StaticTool.begin_do_ui(this, () =>
            {
                set();
            }, 200);
        }
        private void OnFinishCapturePho(params object[] ps)
        {
            StaticTool.begin_do_ui(this, () =>
            {
                set();
            }, 200);
        }

        /// <summary>
        /// Lets the owner detach all three message handlers when the control is no longer used.
        /// </summary>
        public void SubscribeRemove()
        {
            MsgManager.SubscribeRemove(PubMsgType.FinishCapturePhoSmall, OnFinishCapturePho);
            MsgManager.SubscribeRemove(PubMsgType.Cut_Area_Changed, OnCut_Area_Changed);
            MsgManager.SubscribeRemove(PubMsgType.DoEventCommon, OnDoEventCommon);
        }

        /// <summary>
        /// Lays out the preview and crop frame for the current rotated and flipped photo size,
        /// restores the rotate and flip selections, updates the size labels and reloads the preview
        /// image.
        /// </summary>
        private void set()
        {
            try
            {
                // The manual crop panel is shown only when the take-area type is not Auto.
                if (GlobalInfo.Curr_TakeArea_Type != TakeArea_Type.Auto)
                {
                    sp_set_manual.Visibility = Visibility.Visible;
                }
                else
                {
                    sp_set_manual.Visibility = Visibility.Collapsed;
                }



                // With no photo size yet nothing can be scaled, and the later divisions by width
                // would not make sense, so the method stops here.
                if (GlobalInfo.curr_pho_size_2_after_rotateflip.Width == 0) return;
                tb_img_size_all.Text = PepeLang.trans("总尺寸：") + GlobalInfo.curr_pho_size_2_after_rotateflip.Width.ToString() + "," + GlobalInfo.curr_pho_size_2_after_rotateflip.Height.ToString();

                // The target box is 80% of the screen under the cursor, centred: on a 1920×1080
                // screen after DPI conversion, offsets are 192 and 108 and the box is 1536×864.
                var screen = System.Windows.Forms.Screen.FromPoint(System.Windows.Forms.Cursor.Position);
                var screenBounds = UI_INST.CvtByDpi(screen.Bounds);

                double scaleFactor = 0.8; // 固定缩放比例
                double offsetX = screenBounds.Width * (1.0 - scaleFactor) * 0.5;
                double offsetY = screenBounds.Height * (1.0 - scaleFactor) * 0.5;
                double width_2 = screenBounds.Width * scaleFactor;
                double height_2 = screenBounds.Height * scaleFactor;
                var rt = new Rectangle(StaticTool.RoundInt(offsetX), StaticTool.RoundInt(offsetY), StaticTool.RoundInt(width_2), StaticTool.RoundInt(height_2));


                // Only the width of the returned rectangle is used; the height follows from the
                // photo's own aspect. For example, if it returns width 1296 for a 6000×4000 photo,
                // ratio_2 is 0.216 and ht is 864.
                Rectangle rightBottomRectangle = UI_INST.GetScaledRectangle(
                          rt,
                          new Rectangle(0, 0,
                          Math.Max(1, GlobalInfo.curr_pho_size_2_after_rotateflip.Width) * 100000, Math.Max(1, GlobalInfo.curr_pho_size_2_after_rotateflip.Height) * 100000)
                    );

                var wd = rightBottomRectangle.Width;
                var ratio_2 = wd / (double)GlobalInfo.curr_pho_size_2_after_rotateflip.Width;
                var ht = StaticTool.RoundInt(GlobalInfo.curr_pho_size_2_after_rotateflip.Height * ratio_2);

                cv.Width = wd;
                cv.Height = ht;

                Rect img_rect = new Rect(0, 0, GlobalInfo.curr_pho_size_2_after_rotateflip.Width, GlobalInfo.curr_pho_size_2_after_rotateflip.Height);
                // The saved crop is clipped to the image; an empty or zero-sized result, or Auto
                // mode, falls back to the whole image.
                Rect sub_rect = new Rect(GlobalInfo.curr_localcfg.Camera_Pho_Cut_Left, GlobalInfo.curr_localcfg.Camera_Pho_Cut_Top, GlobalInfo.curr_localcfg.Camera_Pho_Cut_Width, GlobalInfo.curr_localcfg.Camera_Pho_Cut_Height);
                sub_rect.Intersect(img_rect);

                if (sub_rect == Rect.Empty || sub_rect.Width == 0 || sub_rect.Height == 0 || GlobalInfo.Curr_TakeArea_Type == TakeArea_Type.Auto)
                {
                    sub_rect = img_rect;

                }
                // The crop is turned into fractions of the photo and then into display pixels: a
                // crop left of 600 on a 6000-wide photo is 0.1, so column 0 becomes 130 when wd is
                // 1296.
                var w1 = sub_rect.X / GlobalInfo.curr_pho_size_2_after_rotateflip.Width;
                var h1 = sub_rect.Y / GlobalInfo.curr_pho_size_2_after_rotateflip.Height;
                var w2 = sub_rect.Width / GlobalInfo.curr_pho_size_2_after_rotateflip.Width;
                var h2 = sub_rect.Height / GlobalInfo.curr_pho_size_2_after_rotateflip.Height;

                this.gridct.ColumnDefinitions[0].Width = new GridLength(StaticTool.RoundInt(wd * w1), GridUnitType.Pixel);
                this.gridct.ColumnDefinitions[1].Width = new GridLength(StaticTool.RoundInt(wd * w2), GridUnitType.Pixel);

                this.gridct.RowDefinitions[0].Height = new GridLength(StaticTool.RoundInt(ht * h1), GridUnitType.Pixel);
                this.gridct.RowDefinitions[1].Height = new GridLength(StaticTool.RoundInt(ht * h2), GridUnitType.Pixel);

                // The three selection handlers are detached while the saved choices are restored;
                // otherwise restoring rotate or flip would run ComboBox_SelectionChanged_1 or _2
                // and start another capture through redo_photo_delay.
                cb_pho_rotate.SelectionChanged -= this.ComboBox_SelectionChanged_1;
                cb_pho_flip.SelectionChanged -= this.ComboBox_SelectionChanged_2;
                cb_filter.SelectionChanged -= this.Cb_filter_SelectionChanged;
                {
                    var items = cb_pho_rotate.Items.Cast<ComboBoxItem>();
                    // The item whose Tag text equals the saved rotation string is selected; when
                    // none matches, the first item is used.
                    var cur = items.FirstOrDefault(a => StaticTool.ValStr(a.Tag) == GlobalInfo.curr_localcfg.curr_pho_rotate_angle_str);

                    if (cur == null) cb_pho_rotate.SelectedIndex = 0;
                    else cb_pho_rotate.SelectedIndex = items.ToList().IndexOf(cur);

                }
                {
                    var items = cb_pho_flip.Items.Cast<ComboBoxItem>();
                    var cur = items.FirstOrDefault(a => StaticTool.ValStr(a.Tag) == GlobalInfo.curr_localcfg.curr_pho_flip_str);

                    if (cur == null) cb_pho_flip.SelectedIndex = 0;
                    else cb_pho_flip.SelectedIndex = items.ToList().IndexOf(cur);

                }
                cb_pho_rotate.SelectionChanged += this.ComboBox_SelectionChanged_1;
                cb_pho_flip.SelectionChanged += this.ComboBox_SelectionChanged_2;
                cb_filter.SelectionChanged += this.Cb_filter_SelectionChanged;

                // The label shows the crop read back from the grid, so it reflects rounding to
                // whole display pixels.
                var rt2 = get_curr_clip_rect();
                tb_img_size_cut.Text = PepeLang.trans("截取区域：") + rt2.X.ToString() + "," + rt2.Y.ToString() + "," + rt2.Width.ToString() + "," + rt2.Height.ToString();


                // A fresh id is used with the display size wd×ht, and the result goes into img.
                var uiitem = new uiitem_base { id = Guid.NewGuid().ToString(), layer_type = layertype.Img, bg_img_file_type = bg_img_file_type.transparent_bg_opaque_photo, takepho_idx = 0, width = wd, height = ht };
                UI_INST.GetBgImgDynamic(uiitem, img);

                reset_clip_rect_des();

            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }



        /// <summary>
        /// Converts the crop kept in gridct back to photo pixels by the ratio of each grid size to
        /// cv's size. Example: cv width 1296, column 0 at 130 and column 1 at 648 on a 6000-wide
        /// photo give X = 602 and Width = 3000. On an exception the rectangle keeps whatever values
        /// were set so far, starting from all zeros.
        /// </summary>
        private System.Drawing.Rectangle get_curr_clip_rect()
        {
            System.Drawing.Rectangle rt = new System.Drawing.Rectangle();
            try
            {
                var wd1 = this.gridct.ColumnDefinitions[0].Width.Value;
                var wd2 = this.gridct.RowDefinitions[0].Height.Value;
                var wd3 = this.gridct.ColumnDefinitions[1].Width.Value;
                var wd4 = this.gridct.RowDefinitions[1].Height.Value;
                var wd_all = cv.Width;
                var ht_all = cv.Height;
                var ratio1 = wd1 / wd_all;
                var ratio2 = wd2 / ht_all;
                var ratio3 = wd3 / wd_all;
                var ratio4 = wd4 / ht_all;
                rt.X = StaticTool.RoundInt(GlobalInfo.curr_pho_size_2_after_rotateflip.Width * ratio1);
                rt.Y = StaticTool.RoundInt(GlobalInfo.curr_pho_size_2_after_rotateflip.Height * ratio2);
                rt.Width = StaticTool.RoundInt(GlobalInfo.curr_pho_size_2_after_rotateflip.Width * ratio3);
                rt.Height = StaticTool.RoundInt(GlobalInfo.curr_pho_size_2_after_rotateflip.Height * ratio4);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
            return rt;
        }

        private void bd_drag_MouseMove(object sender, MouseEventArgs e)
        {
        }

        private void bd_drag_MouseUp(object sender, MouseButtonEventArgs e)
        {
        }

        private void bd_drag_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Confirms the crop: it is measured in photo pixels on the UI thread, then written to the
        /// config and announced on a worker thread.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var rt = get_curr_clip_rect();
                StaticTool.do_thread_action(this, () =>
                 {
                     GlobalInfo.curr_localcfg.Camera_Pho_Cut_Left = rt.X;
                     GlobalInfo.curr_localcfg.Camera_Pho_Cut_Top = rt.Y;
                     GlobalInfo.curr_localcfg.Camera_Pho_Cut_Width = rt.Width;
                     GlobalInfo.curr_localcfg.Camera_Pho_Cut_Height = rt.Height;
                     
                     // FinishCapturePhoSmall is dropped before closing, so a capture that finishes
                     // afterwards does not run set() on this control.
                     MsgManager.SubscribeRemove(PubMsgType.FinishCapturePhoSmall, OnFinishCapturePho);
                     MsgManager.PublishMsgAsyn(PubMsgType.DoEventCommon, new do_event_info { do_event = eventtype.open_folder_showme, do_event_param = new param_info { target_uicode = "" } });
                     Action_Close?.Invoke(true);
                     // The close action runs before the "test-pho-confirm" message is published.
                     MsgManager.PublishMsgToSubscriber_Wait("test-pho-confirm");
                 }, 0);
                return;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }

        }

        /// <summary>
        /// Runs after the border Preview handlers have set pt_down_loctype; it records the press
        /// point and the four grid sizes that the moves will offset. In Auto mode presses are
        /// ignored, so the crop cannot be dragged.
        /// </summary>
        private void bd_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (GlobalInfo.Curr_TakeArea_Type == TakeArea_Type.Auto) return;
                is_mouse_down = true;
                pt_down = e.GetPosition(this.gridroot);


                this.wd_c_0 = this.gridct.ColumnDefinitions[0].Width;
                this.wd_r_0 = this.gridct.RowDefinitions[0].Height;
                this.wd_c_1 = this.gridct.ColumnDefinitions[1].Width;
                this.wd_r_1 = this.gridct.RowDefinitions[1].Height;
                // Marking the event handled stops the press from reaching parent elements.
                e.Handled = true;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Reshapes or moves the crop while the button is held. dx and dy are the cursor offset
        /// from the press point, with the cursor clamped to the image area, and each handle applies
        /// them to the grid sizes saved at the press; Math.Max keeps every size from going
        /// negative.
        /// </summary>
        private void gridMain_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (!is_mouse_down) return;
                if (pt_down_loctype == LocType.None) return;

                var pt_cur = e.GetPosition(this.gridroot);
                // The image is taken as centred in gridroot, so left_all and top_all are its
                // margins and w_all and h_all are its right and bottom edges.
                var left_all = (this.gridroot.ActualWidth - img.ActualWidth) / 2.0;
                var top_all = (this.gridroot.ActualHeight - img.ActualHeight) / 2.0;
                var w_all = this.gridroot.ActualWidth - (this.gridroot.ActualWidth - img.ActualWidth) / 2.0;
                var h_all = this.gridroot.ActualHeight - (this.gridroot.ActualHeight - img.ActualHeight) / 2.0;


                // The aspect lock applies only when cb_keep_scale is checked and a ratio was
                // recorded at the press.
                var scl_check = cb_keep_scale.IsChecked.GetValueOrDefault() && scl_old > 0;
                var w_fix = this.bd_red.ActualWidth;
                var h_fix = this.bd_red.ActualHeight;
                double dx = 0;
                double dy = 0;

                {
                    dx = StaticTool.RoundInt(Math.Min(w_all - 1, Math.Max(left_all, pt_cur.X)) - pt_down.X);

                    dy = StaticTool.RoundInt(Math.Min(h_all - 1, Math.Max(top_all, pt_cur.Y)) - pt_down.Y);


                }




                if (pt_down_loctype == LocType.UpLeft)
                {
                    if (scl_check)
                    {
                        // With the lock on, the new height is the new width divided by scl_old and
                        // the top edge moves by the difference, keeping the bottom edge fixed.
                        // Example: width 400, height 300, scl_old 4/3, dx 40 gives width 360,
                        // height 270, dy 30.
                        dy = StaticTool.RoundInt(wd_r_1.Value - (wd_c_1.Value - dx) / scl_old);
                    }
                    this.gridct.ColumnDefinitions[0].Width = new GridLength(Math.Max(0, wd_c_0.Value + dx), GridUnitType.Pixel);
                    this.gridct.ColumnDefinitions[1].Width = new GridLength(Math.Max(0, wd_c_1.Value - dx), GridUnitType.Pixel);
                    this.gridct.RowDefinitions[0].Height = new GridLength(Math.Max(0, wd_r_0.Value + dy), GridUnitType.Pixel);
                    this.gridct.RowDefinitions[1].Height = new GridLength(Math.Max(0, wd_r_1.Value - dy), GridUnitType.Pixel);
                }
                else if (pt_down_loctype == LocType.Left)
                {
                    // Single-edge handles would change only one side and break the ratio, so they
                    // do nothing while the lock is on.
                    if (scl_check)
                    {
                        return;
                    }
                    this.gridct.ColumnDefinitions[0].Width = new GridLength(Math.Max(0, wd_c_0.Value + dx), GridUnitType.Pixel);
                    this.gridct.ColumnDefinitions[1].Width = new GridLength(Math.Max(0, wd_c_1.Value - dx), GridUnitType.Pixel);

                }
                else if (pt_down_loctype == LocType.Up)
                {
                    if (scl_check)
                    {
                        return;
                    }
                    this.gridct.RowDefinitions[0].Height = new GridLength(Math.Max(0, wd_r_0.Value + dy), GridUnitType.Pixel);
                    this.gridct.RowDefinitions[1].Height = new GridLength(Math.Max(0, wd_r_1.Value - dy), GridUnitType.Pixel);
                }
                else if (pt_down_loctype == LocType.UpRight)
                {
                    if (scl_check)
                    {
                        // Dragging right widens the crop, so the new height is (width + dx) /
                        // scl_old and the top edge rises by the growth.
                        dy = StaticTool.RoundInt(wd_r_1.Value - (wd_c_1.Value + dx) / scl_old);
                    }
                    this.gridct.ColumnDefinitions[1].Width = new GridLength(Math.Max(0, wd_c_1.Value + dx), GridUnitType.Pixel);
                    this.gridct.RowDefinitions[0].Height = new GridLength(Math.Max(0, wd_r_0.Value + dy), GridUnitType.Pixel);
                    this.gridct.RowDefinitions[1].Height = new GridLength(Math.Max(0, wd_r_1.Value - dy), GridUnitType.Pixel);
                }
                else if (pt_down_loctype == LocType.Right)
                {
                    if (scl_check)
                    {
                        return;
                    }

                    this.gridct.ColumnDefinitions[1].Width = new GridLength(Math.Max(0, wd_c_1.Value + dx), GridUnitType.Pixel);

                }
                else if (pt_down_loctype == LocType.DownRight)
                {
                    if (scl_check)
                    {
                        // Here the bottom edge moves, so dy is the new height minus the old height
                        // and is added to row 1.
                        dy = StaticTool.RoundInt((wd_c_1.Value + dx) / scl_old - wd_r_1.Value);

                    }
                    this.gridct.ColumnDefinitions[1].Width = new GridLength(Math.Max(0, wd_c_1.Value + dx), GridUnitType.Pixel);
                    this.gridct.RowDefinitions[1].Height = new GridLength(Math.Max(0, wd_r_1.Value + dy), GridUnitType.Pixel);
                }
                else if (pt_down_loctype == LocType.Down)
                {
                    if (scl_check)
                    {
                        return;
                    }
                    this.gridct.RowDefinitions[1].Height = new GridLength(Math.Max(0, wd_r_1.Value + dy), GridUnitType.Pixel);
                }
                else if (pt_down_loctype == LocType.DownLeft)
                {


                    if (scl_check)
                    {
                        // The left edge moves, so the new width is width − dx and row 1 takes the
                        // matching height change.
                        dy = StaticTool.RoundInt((wd_c_1.Value - dx) / scl_old - wd_r_1.Value);

                    }
                    this.gridct.ColumnDefinitions[0].Width = new GridLength(Math.Max(0, wd_c_0.Value + dx), GridUnitType.Pixel);
                    this.gridct.ColumnDefinitions[1].Width = new GridLength(Math.Max(0, wd_c_1.Value - dx), GridUnitType.Pixel);
                    this.gridct.RowDefinitions[1].Height = new GridLength(Math.Max(0, wd_r_1.Value + dy), GridUnitType.Pixel);
                }
                else if (pt_down_loctype == LocType.AreaAll)
                {
                    // A move shifts only the offsets; the crop size stays fixed, and each offset
                    // is clamped between 0 and the room left beside the crop.
                    this.gridct.ColumnDefinitions[0].Width = new GridLength(Math.Min(Math.Max(0, wd_c_0.Value + dx), this.gridct.ActualWidth - this.gridct.ColumnDefinitions[1].Width.Value), GridUnitType.Pixel);
                    this.gridct.RowDefinitions[0].Height = new GridLength(Math.Min(Math.Max(0, wd_r_0.Value + dy), this.gridct.ActualHeight - this.gridct.RowDefinitions[1].Height.Value), GridUnitType.Pixel);
                }

                // The labels and scale boxes update 200 ms later through reset_clip_rect_des.
                reset_clip_rect_des();

            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }

        }



        /// <summary>
        /// Shows the crop's reduced width:height ratio in the scale boxes when both parts are
        /// between 1 and 10, otherwise clears them. The boxes' handlers are detached while the text
        /// is written, so filling them in does not queue OnScaleChanged_X to reshape the crop.
        /// </summary>
        private void set_curr_scale()
        {
            try
            {
                cb_scale_x.SelectionChanged -= this.ComboBox_SelectionChanged_3;
                cb_scale_x.PreviewKeyDown -= this.ComboBox_PreviewKeyDown;
                cb_scale_y.SelectionChanged -= this.ComboBox_SelectionChanged_3;
                cb_scale_y.PreviewKeyDown -= this.ComboBox_PreviewKeyDown;

                var scls = StaticTool.CalculateRatio(StaticTool.ValInt(gridct.ColumnDefinitions[1].Width), StaticTool.ValInt(gridct.RowDefinitions[1].Height));
                if (scls[0] >= 1 && scls[0] <= 10 && scls[1] >= 1 && scls[1] <= 10)
                {
                    cb_scale_x.Text = scls[0].ToString();
                    cb_scale_y.Text = scls[1].ToString();
                }
                else
                {
                    cb_scale_x.Text = "";
                    cb_scale_y.Text = "";
                }
                cb_scale_x.SelectionChanged += this.ComboBox_SelectionChanged_3;
                cb_scale_x.PreviewKeyDown += this.ComboBox_PreviewKeyDown;
                cb_scale_y.SelectionChanged += this.ComboBox_SelectionChanged_3;
                cb_scale_y.PreviewKeyDown += this.ComboBox_PreviewKeyDown;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }

        }

        /// <summary>
        /// Both mouse-up handlers end a drag by clearing is_mouse_down only.
        /// </summary>
        private void gridct_MouseUp(object sender, MouseButtonEventArgs e)
        {
            is_mouse_down = false;
        }

        private void bd_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            is_mouse_down = false;
        }

        /// <summary>
        /// Each of the eight border handlers and the content handler below records the crop's
        /// width-to-height ratio at the press and which handle was pressed. They run in the Preview
        /// phase, so this is set before bd_MouseLeftButtonDown records the press point.
        /// </summary>
        private void bd_corner_up_left_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (GlobalInfo.Curr_TakeArea_Type == TakeArea_Type.Auto) return;
                // A zero-height crop makes this division infinite or undefined.
                scl_old = StaticTool.ValInt(this.gridct.ColumnDefinitions[1].Width) / (double)StaticTool.ValInt(this.gridct.RowDefinitions[1].Height);
                pt_down_loctype = LocType.UpLeft;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        private void bd_corner_up_right_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (GlobalInfo.Curr_TakeArea_Type == TakeArea_Type.Auto) return;
                scl_old = StaticTool.ValInt(this.gridct.ColumnDefinitions[1].Width) / (double)StaticTool.ValInt(this.gridct.RowDefinitions[1].Height);
                pt_down_loctype = LocType.UpRight;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        private void bd_corner_dn_right_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (GlobalInfo.Curr_TakeArea_Type == TakeArea_Type.Auto) return;
                scl_old = StaticTool.ValInt(this.gridct.ColumnDefinitions[1].Width) / (double)StaticTool.ValInt(this.gridct.RowDefinitions[1].Height);
                pt_down_loctype = LocType.DownRight;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        private void bd_corner_dn_left_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (GlobalInfo.Curr_TakeArea_Type == TakeArea_Type.Auto) return;
                scl_old = StaticTool.ValInt(this.gridct.ColumnDefinitions[1].Width) / (double)StaticTool.ValInt(this.gridct.RowDefinitions[1].Height);
                pt_down_loctype = LocType.DownLeft;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        private void bd_left_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (GlobalInfo.Curr_TakeArea_Type == TakeArea_Type.Auto) return;
                scl_old = StaticTool.ValInt(this.gridct.ColumnDefinitions[1].Width) / (double)StaticTool.ValInt(this.gridct.RowDefinitions[1].Height);
                pt_down_loctype = LocType.Left;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        private void bd_up_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (GlobalInfo.Curr_TakeArea_Type == TakeArea_Type.Auto) return;
                scl_old = StaticTool.ValInt(this.gridct.ColumnDefinitions[1].Width) / (double)StaticTool.ValInt(this.gridct.RowDefinitions[1].Height);
                pt_down_loctype = LocType.Up;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        private void bd_right_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (GlobalInfo.Curr_TakeArea_Type == TakeArea_Type.Auto) return;
                scl_old = StaticTool.ValInt(this.gridct.ColumnDefinitions[1].Width) / (double)StaticTool.ValInt(this.gridct.RowDefinitions[1].Height);
                pt_down_loctype = LocType.Right;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        private void bd_dn_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (GlobalInfo.Curr_TakeArea_Type == TakeArea_Type.Auto) return;
                scl_old = StaticTool.ValInt(this.gridct.ColumnDefinitions[1].Width) / (double)StaticTool.ValInt(this.gridct.RowDefinitions[1].Height);
                pt_down_loctype = LocType.Down;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Cancels: nothing is written to the config; FinishCapturePhoSmall is dropped, the close
        /// action gets false, and "test-pho-cancel" is published.
        /// </summary>
        private void Button_Click2(object sender, RoutedEventArgs e)
        {
            try
            {
                MsgManager.SubscribeRemove(PubMsgType.FinishCapturePhoSmall, OnFinishCapturePho);
                Action_Close?.Invoke(false);
                MsgManager.PublishMsgToSubscriber_Wait("test-pho-cancel");
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        private void bd_content_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (GlobalInfo.Curr_TakeArea_Type == TakeArea_Type.Auto) return;
                scl_old = StaticTool.ValInt(this.gridct.ColumnDefinitions[1].Width) / (double)StaticTool.ValInt(this.gridct.RowDefinitions[1].Height);
                pt_down_loctype = LocType.AreaAll;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Resets the crop to the whole displayed image: offsets 0, size equal to cv's width and
        /// height.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            try
            {
                var w1 = 0;
                var h1 = 0;
                var w2 = 1;
                var h2 = 1;

                this.gridct.ColumnDefinitions[0].Width = new GridLength(StaticTool.RoundInt(cv.Width * w1), GridUnitType.Pixel);
                this.gridct.ColumnDefinitions[1].Width = new GridLength(StaticTool.RoundInt(cv.Width * w2), GridUnitType.Pixel);

                this.gridct.RowDefinitions[0].Height = new GridLength(StaticTool.RoundInt(cv.Height * h1), GridUnitType.Pixel);
                this.gridct.RowDefinitions[1].Height = new GridLength(StaticTool.RoundInt(cv.Height * h2), GridUnitType.Pixel);
                reset_clip_rect_des();
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Each preset button passes its ratio, such as 3:2 or 4:3, to do_take_targetsize.
        /// </summary>
        private void Button_Click_1_11(object sender, RoutedEventArgs e)
        {
            do_take_targetsize(10000, 10000);
        }

        private void Button_Click_1_32(object sender, RoutedEventArgs e)
        {
            do_take_targetsize(30000, 20000);
        }

        private void Button_Click_1_23(object sender, RoutedEventArgs e)
        {
            do_take_targetsize(20000, 30000);
        }

        private void Button_Click_1_43(object sender, RoutedEventArgs e)
        {
            do_take_targetsize(40000, 30000);
        }

        private void Button_Click_1_34(object sender, RoutedEventArgs e)
        {
            do_take_targetsize(30000, 40000);
        }
        /// <summary>
        /// Sets the crop to the rectangle that UI_INST.GetScaledRectangle returns for the given
        /// ratio inside cv's bounds: its X and Y become the offsets and its width and height the
        /// crop size.
        /// </summary>
        private void do_take_targetsize(int takeWd, int takeHt)
        {
            try
            {
                Rectangle rightBottomRectangle = UI_INST.GetScaledRectangle(
                    new Rectangle(0, 0, StaticTool.RoundInt(cv.Width), StaticTool.RoundInt(cv.Height)),
                    new Rectangle(0, 0, takeWd, takeHt));

                this.gridct.ColumnDefinitions[0].Width = new GridLength(rightBottomRectangle.X, GridUnitType.Pixel);
                this.gridct.ColumnDefinitions[1].Width = new GridLength(rightBottomRectangle.Width, GridUnitType.Pixel);

                this.gridct.RowDefinitions[0].Height = new GridLength(rightBottomRectangle.Y, GridUnitType.Pixel);
                this.gridct.RowDefinitions[1].Height = new GridLength(rightBottomRectangle.Height, GridUnitType.Pixel);

                reset_clip_rect_des();
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }


        /// <summary>
        /// Refreshes the scale boxes and the crop label 200 ms later on the UI thread. While the
        /// aspect lock is active the scale boxes are left as they are, so they keep the locked
        /// ratio.
        /// </summary>
        private void reset_clip_rect_des()
        {
            StaticTool.begin_do_ui(this, () =>
            {
                var scl_check = cb_keep_scale.IsChecked.GetValueOrDefault() && scl_old > 0;
                if (!scl_check)
                {
                    set_curr_scale();
                }
                var rt = get_curr_clip_rect();
                tb_img_size_cut.Text = PepeLang.trans("截取区域：") + rt.X.ToString() + "," + rt.Y.ToString() + "," + rt.Width.ToString() + "," + rt.Height.ToString();

            }, 200);
        }

        /// <summary>
        /// Applies a ratio chosen from a combo box. An empty Tag means the whole image; a Tag equal
        /// to the PepeLang.trans text of "屏比" uses the size of the screen under the cursor;
        /// anything else is split at ':' so "16:9" becomes do_take_targetsize(1600000, 900000).
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {

                var str = StaticTool.ValStr(((sender as ComboBox).SelectedItem as ComboBoxItem).Tag);
                if (str == "")
                {
                    var w1 = 0.0;
                    var h1 = 0.0;
                    var w2 = 1.0;
                    var h2 = 1.0;

                    this.gridct.ColumnDefinitions[0].Width = new GridLength(StaticTool.RoundInt(cv.Width * w1), GridUnitType.Pixel);
                    this.gridct.ColumnDefinitions[1].Width = new GridLength(StaticTool.RoundInt(cv.Width * w2), GridUnitType.Pixel);

                    this.gridct.RowDefinitions[0].Height = new GridLength(StaticTool.RoundInt(cv.Height * h1), GridUnitType.Pixel);
                    this.gridct.RowDefinitions[1].Height = new GridLength(StaticTool.RoundInt(cv.Height * h2), GridUnitType.Pixel);
                    reset_clip_rect_des();
                }
                else if (str == PepeLang.trans("屏比"))
                {
                    System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromPoint(System.Windows.Forms.Cursor.Position);
                    do_take_targetsize(screen.Bounds.Width * 100, screen.Bounds.Height * 100);
                }
                else
                {
                    // A Tag without ':' leaves merge with a single part, so merge[1] throws and
                    // the catch logs it.
                    var merge = str.Split(':');

                    do_take_targetsize(StaticTool.ValInt(merge[0]) * 100000, StaticTool.ValInt(merge[1]) * 100000);



                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Saves the chosen rotation and clears curr_pho_size_1_init to an empty size, then
        /// requests a new test photo.
        /// </summary>
        private void ComboBox_SelectionChanged_1(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                var str = StaticTool.ValStr(((sender as ComboBox).SelectedItem as ComboBoxItem).Tag);
                GlobalInfo.curr_localcfg.curr_pho_rotate_angle_str = str;
                GlobalInfo.curr_pho_size_1_init = new Size();
                redo_photo_delay();
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Same as the rotation handler, for the flip setting.
        /// </summary>
        private void ComboBox_SelectionChanged_2(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                var str = StaticTool.ValStr(((sender as ComboBox).SelectedItem as ComboBoxItem).Tag);
                GlobalInfo.curr_localcfg.curr_pho_flip_str = str;
                GlobalInfo.curr_pho_size_1_init = new Size();
                redo_photo_delay();
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        private void ComboBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            redo_photo_delay();
        }
        /// <summary>
        /// Schedules a new test capture through MsgManager.DelayToDoUtilQuite under the key
        /// "camera_set_repho". When it runs it pushes the current settings to the camera, starts a
        /// new group number, resets the photo index to 0, and publishes StartCapturePho tagged
        /// "test".
        /// </summary>
        private void redo_photo_delay(int delay = 200)
        {
            try
            {
                MsgManager.DelayToDoUtilQuite(delay, "camera_set_repho", () =>
                    {
                        load_set_auto();
                        GlobalInfo.MakeNewGroupNO();
                        GlobalInfo.curr_pho_idx = 0;
                        MsgManager.PublishMsg(PubMsgType.StartCapturePho, "", "", "test");
                    });
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Typing or picking in the scale boxes re-applies the ratio 300 ms later on the UI thread,
        /// after the box text has been updated.
        /// </summary>
        private void ComboBox_SelectionChanged_3(object sender, SelectionChangedEventArgs e)
        {
            StaticTool.begin_do_ui(this, OnScaleChanged_X, 300);
        }

        private void ComboBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only typing is ignored in Auto mode; a list selection still queues the update.
            if (GlobalInfo.Curr_TakeArea_Type == TakeArea_Type.Auto) return;

            StaticTool.begin_do_ui(this, OnScaleChanged_X, 300);
        }
        /// <summary>
        /// Reads the two scale boxes and, when both are positive and their reduced ratio differs
        /// from the last one applied, sets the crop to that ratio. Example: 8 and 6 reduce to the
        /// same ratio as 4 and 3, so after 4:3 has been applied they cause no change.
        /// </summary>
        private void OnScaleChanged_X()
        {
            try
            {



                var arv = new int[] { StaticTool.ValInt(cb_scale_x.Text), StaticTool.ValInt(cb_scale_y.Text) };
                if (arv.Any(a => a <= 0)) return;

                var scls = StaticTool.CalculateRatio(arv[0], arv[1]);

                var scl_check = old_scale_x != scls[0] || old_scale_y != scls[1];
                if (!scl_check) return;
                old_scale_x = scls[0];
                old_scale_y = scls[1];
                // The raw box values, not the reduced ones, go to do_take_targetsize.
                do_take_targetsize(StaticTool.ValInt(cb_scale_x.Text) * 100000, StaticTool.ValInt(cb_scale_y.Text) * 100000);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// With the aspect lock on, the single-edge resize elements show the No cursor, matching
        /// gridMain_MouseMove, which ignores edge drags while locked.
        /// </summary>
        private void cb_keep_scale_Click(object sender, RoutedEventArgs e)
        {
            StaticTool.begin_do_ui(this, () =>
            {
                if (cb_keep_scale.IsChecked.GetValueOrDefault())
                {
                    bd_resizeln_ver.Cursor = System.Windows.Input.Cursors.No;
                    bd_resizeln_hor.Cursor = System.Windows.Input.Cursors.No;
                }
                else
                {
                    bd_resizeln_ver.Cursor = System.Windows.Input.Cursors.SizeWE;
                    bd_resizeln_hor.Cursor = System.Windows.Input.Cursors.SizeNS;

                }
            }, 200);
        }

        /// <summary>
        /// Sets the crop to the template photo size's ratio and then turns the aspect lock on. An
        /// empty template size shows a message and changes nothing.
        /// </summary>
        private void cb_keep_scale_tmplt_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (GlobalInfo.curr_phoing_tmplt_size == new Size())
                {
                    MessageBoxExt.Show(PepeLang.trans("未检测到照片模板尺寸！"));
                    return;
                }
                var arr = new int[] { GlobalInfo.curr_phoing_tmplt_size.Width, GlobalInfo.curr_phoing_tmplt_size.Height };
                var is_scl_old = cb_keep_scale.IsChecked.GetValueOrDefault();

                // The lock is turned off for the reshape and back on afterwards, so later drags
                // keep the template ratio.
                cb_keep_scale.IsChecked = false;
                do_take_targetsize(arr[0] * 100000, arr[1] * 100000);

                cb_keep_scale.IsChecked = true;


                // The success message appears 500 ms later and shows the template width×height.
                StaticTool.begin_do_ui(this, () =>
                {
                    MessageBoxExt.Show(PepeLang.trans("调整成功！\r\n当前模板的照片 设计尺寸 为：") + GlobalInfo.curr_phoing_tmplt_size.Width.ToString() + "×" + GlobalInfo.curr_phoing_tmplt_size.Height.ToString());


                }, 500);

            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Copies the live-view crop typed in the main window's camera menu into this crop, as
        /// fractions of the live frame size. Example: a 1920-wide live frame with left 240 gives
        /// 0.125, so column 0 becomes 0.125 × cv width.
        /// </summary>
        private void cb_keep_scale_with_live_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                cb_keep_scale.IsChecked = false;
                // The live size measured at run time is preferred; a missing dimension falls back
                // to the configured live size.
                var wd_photo = GlobalInfo.curr_live_size_1_init.Width;
                if (wd_photo <= 0) wd_photo = GlobalInfo.curr_localcfg.Camera_Live_Size_Init.Width;
                var ht_photo = GlobalInfo.curr_live_size_1_init.Height;
                if (ht_photo <= 0) ht_photo = GlobalInfo.curr_localcfg.Camera_Live_Size_Init.Height;

                // When the live image is rotated, width and height are swapped so the fractions
                // match the rotated frame.
                if (GlobalInfo.curr_localcfg.curr_live_rotate_needchange)
                {
                    var tmp = wd_photo;
                    wd_photo = ht_photo;
                    ht_photo = tmp;
                }

                var c1 = StaticTool.ValInt(MainWindow.winmain.menuCameraSet.tb_set_live_cut_left.Text) / (double)wd_photo;
                var c2 = StaticTool.ValInt(MainWindow.winmain.menuCameraSet.tb_set_live_cut_top.Text) / (double)ht_photo;
                var c3 = StaticTool.ValInt(MainWindow.winmain.menuCameraSet.tb_set_live_cut_wd.Text) / (double)wd_photo;
                var c4 = StaticTool.ValInt(MainWindow.winmain.menuCameraSet.tb_set_live_cut_ht.Text) / (double)ht_photo;

                var rt = new Rect(cv.Width * c1, cv.Height * c2, cv.Width * c3, cv.Height * c4);
                this.gridct.ColumnDefinitions[0].Width = new GridLength(rt.X, GridUnitType.Pixel);
                this.gridct.ColumnDefinitions[1].Width = new GridLength(rt.Width, GridUnitType.Pixel);
                this.gridct.RowDefinitions[0].Height = new GridLength(rt.Y, GridUnitType.Pixel);
                this.gridct.RowDefinitions[1].Height = new GridLength(rt.Height, GridUnitType.Pixel);
                reset_clip_rect_des();
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// Runs on a worker thread: finds the photo camera by name in the device list and, only for
        /// a Canon SDK camera, loads each photo setting's choices from the device and applies the
        /// stored values. CameraSetHelper.updateGo is false during the load and is set back to true
        /// in the finally block, even after an error. Any other camera, no camera, or an error
        /// hides the settings panel.
        /// </summary>
        private void loadCameraCfgInfo()
        {
            try
            {
                try
                {
                    CameraSetHelper.updateGo = false;

                    ImportantSettings = CameraSetHelper.InitializeSettings();
                    ImportantSettings = ImportantSettings.Where(a => a.IsAboutPhoto).ToList();
                    // The camera counts as present only when the config and the device list exist
                    // and a device has the configured Camera_Pho name.
                    var device_ok = GlobalInfo.curr_localcfg != null && GlobalInfo.curr_camera_lst_dig != null && GlobalInfo.curr_camera_lst_dig.Any(a => a.DeviceName == GlobalInfo.curr_localcfg.Camera_Pho);
                    Camera = null;
                    if (device_ok)
                    {
                        Camera = GlobalInfo.curr_camera_lst_dig.FirstOrDefault(a => a.DeviceName == GlobalInfo.curr_localcfg.Camera_Pho);
                        if (Camera == null)
                        {
                            device_ok = false;
                        }
                    }
                    if (Camera != null && Camera is CameraControl.Devices.Canon.CanonSDKBase)
                    {
                        StaticTool.do_ui(this, () =>
                        {
                            ImportantSettingsControl.Visibility = Visibility.Visible;
                        }, 0);

                        foreach (var seti2 in ImportantSettings)
                        {
                            CameraSetHelper.LoadItemSource(Camera, seti2);

                        }

                        load_set_auto();
                    }
                    else
                    {
                        StaticTool.do_ui(this, () =>
                        {
                            ImportantSettingsControl.Visibility = Visibility.Collapsed;
                        }, 0);
                    }




                }
                catch (Exception ex2)
                {
                    Loger.error(ex2);
                    StaticTool.do_ui(this, () =>
                    {
                        ImportantSettingsControl.Visibility = Visibility.Collapsed;
                    }, 0);
                }
            }
            finally
            {
                CameraSetHelper.updateGo = true;
            }

        }

        private void TextBlock_Loaded(object sender, RoutedEventArgs e)
        {
            PepeLang.trans(sender as FrameworkElement);
        }

        /// <summary>
        /// Sets one camera setting back to its recommended value and shows a notice that closes
        /// after 300 ms.
        /// </summary>
        private void OnResetImportantSettings_Item(object sender, RoutedEventArgs e)
        {
            try
            {
                // The clicked element's DataContext is the bound CameraSetting clone.
                var item = (sender as FrameworkElement).DataContext as CameraSetting;
                if (item == null) return;

                item.SelectedValue = item.RecommendedValue;
                MessageBoxExt.ShowAutoClose(PepeLang.trans("恢复设置成功") + "！", 300);

            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// A mask is shown while the filter dialog of UC_SelectArea_Live runs on cb_filter, and it
        /// is hidden again when that call returns or throws.
        /// </summary>
        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            try
            {
                bd_mask_effect.Visibility = Visibility.Visible;
                UC_SelectArea_Live.Do_Slt_Filter_Dialog(cb_filter);
            } 
            finally
            {
                bd_mask_effect.Visibility = Visibility.Collapsed;
            }
        }
    }
}
