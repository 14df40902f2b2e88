/*
 * Edits the main photo camera's key settings shown in a list of CameraSetting items. InitCameraCfg
 * resolves the camera by matching the configured Camera_Pho name against the detected camera list.
 * It then binds the settings, gives each one an update callback aimed at that camera, and fills
 * their choices on a delayed worker thread. A CameraListChanged message or the refresh button
 * reruns this setup, and reset buttons copy recommended values back into one or all settings.
 */
using CameraControl.Devices;
using OpenCvSharp.Flann;
using PhotoApp.Enums;
using PhotoApp.Models;
using PhotoApp.Tool;
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using Button = System.Windows.Controls.Button;
using ContextMenu = System.Windows.Controls.ContextMenu;
namespace PhotoApp.Pages
{
    public partial class Page_Set_Camera : System.Windows.Controls.UserControl, IClose, IMsgManager
    {
        public Action ActionClose;
        List<CameraSetting> ImportantSettings { get; set; }
        public Action action_close { get; set; }

        public Page_Set_Camera()
        {
            InitializeComponent();
            PepeLang.trans(gridroot);
            PepeLang.trans(sp_groupbox_container);

            // Built once per page instance; later refreshes reuse these same setting objects and
            // only rebind and reload them.
            ImportantSettings = CameraSetHelper.InitializeSettings();

            Unloaded += Page_Set_Camera_Unloaded;
            MsgManager.SubscribeAdd(PubMsgType.CameraListChanged, OnCameraListChanged);

            InitCameraCfg();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            action_close?.Invoke();
        }

        private bool cameraValid = false;
        private ICameraDevice Camera = null;
        private void InitCameraCfg()
        {
            try
            {
                if (GlobalInfo.curr_localcfg != null)
                    run_camname_curr_pho.Text = GlobalInfo.curr_localcfg.Camera_Pho;

                ImportantSettingsControl.ItemsSource = ImportantSettings;

                foreach (var item in ImportantSettings)
                {
                    // The callback reads the Camera field when it is invoked, not when it is
                    // created, so it follows whatever camera the latest InitCameraCfg resolved.
                    // That may be null when no valid camera was found.
                    item.ActionUpdate = (set) =>
                    {
                        CameraSetHelper.UpdateCameraProperty(Camera, set);
                    };
                }

                Camera = null;

                // The camera counts as valid only when a local config exists, a detected-camera
                // list exists, and one device name equals the configured Camera_Pho. Otherwise the
                // warning is shown and reset-all is disabled.
                cameraValid = GlobalInfo.curr_localcfg != null
                    && GlobalInfo.curr_camera_lst_dig != null
                    && GlobalInfo.curr_camera_lst_dig.Any(a => a.DeviceName == GlobalInfo.curr_localcfg.Camera_Pho);

                if (cameraValid)
                {
                    Camera = GlobalInfo.curr_camera_lst_dig.FirstOrDefault(a => a.DeviceName == GlobalInfo.curr_localcfg.Camera_Pho);
                    if (Camera != null)
                        run_camname_curr_pho.Text = Camera.DeviceName;
                    else
                        cameraValid = false;
                }

                if (cameraValid)
                {
                    run_camname_curr_pho_unvalid.Visibility = Visibility.Collapsed;
                    btn_reset_all.IsEnabled = true;
                }
                else
                {
                    run_camname_curr_pho_unvalid.Visibility = Visibility.Visible;
                    btn_reset_all.IsEnabled = false;
                }

                // Choices are loaded about 200 ms later on a worker thread.
                // CameraSetHelper.updateGo is cleared for the duration and restored in finally, so
                // it ends up true even when a load throws.
                StaticTool.do_thread_action(this, () =>
                {
                    CameraSetHelper.updateGo = false;
                    try
                    {
                        foreach (var item in ImportantSettings)
                        {
                            CameraSetHelper.LoadItemSource(Camera, item);
                        }
                    }
                    catch (Exception ex)
                    {
                        Loger.error(ex);
                    }
                    finally
                    {
                        CameraSetHelper.updateGo = true;
                    }
                }, 200);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Rebuilds the settings on the UI thread and shows an auto-closing notice. The ps argument
        /// is not used, which lets the refresh button pass null.
        /// </summary>
        private void OnCameraListChanged(object[] ps)
        {
            StaticTool.do_ui(this, () =>
            {
                InitCameraCfg();
                MessageBoxExt.ShowAutoClose(PepeLang.trans("相机属性已刷新") + "！");
            }, 100);
        }

        private void Page_Set_Camera_Unloaded(object sender, RoutedEventArgs e)
        {
            // The camera-list subscription is added only in the constructor, so after an unload
            // this instance no longer reacts to camera list changes.
            MsgManager.SubscribeRemove(PubMsgType.CameraListChanged, OnCameraListChanged);
        }

        public void SubscribeRemove()
        {
        }

        private void OnResetImportantSettings(object sender, System.Windows.RoutedEventArgs e)
        {
            if (MessageBoxExt.Show(PepeLang.trans("是否确认恢复全部设置") + "？", PepeLang.trans("提醒"), MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes) return;

            // Resetting all settings only assigns each setting's RecommendedValue to
            // SelectedValue, and runs only after the user confirms.
            foreach (var item in ImportantSettings)
            {
                item.SelectedValue = item.RecommendedValue;
            }
            MessageBoxExt.ShowAutoClose(PepeLang.trans("恢复全部设置成功") + "！");
        }

        private void OnResetImportantSettings_Item(object sender, System.Windows.RoutedEventArgs e)
        {
            // The per-item reset button takes its target setting from its DataContext; a click
            // from an element not bound to a CameraSetting is ignored.
            var model = (sender as FrameworkElement).DataContext as CameraSetting;
            if (model == null) return;

            model.SelectedValue = model.RecommendedValue;
         
            MessageBoxExt.ShowAutoClose(PepeLang.trans("恢复设置成功") + "！");
        }

        private void TextBlock_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            PepeLang.trans(sender as FrameworkElement);
        }

        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            OnCameraListChanged(null);
        }
    }
}
