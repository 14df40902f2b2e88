using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using PhotoApp.Enums;
using Stretch = System.Windows.Media.Stretch;

namespace PhotoApp.UC
{
    /// <summary>
    /// The camera's live view on a WPF screen (WPF twin of UC_TakePho_Uwp): shows each live frame
    /// the camera publishes (PubMsgType.VideoFrameCome: JPEG bytes, or a Bitmap with its
    /// BitmapSource) while live_ui_update_go is on, scaled by GlobalInfo.VideoRenderTransScale.
    /// </summary>
    public class UC_TakePho : Grid
    {
        uiitem_base curr_uiitem = null;
        public Image cameraCaptureElement_img = null;

        /// <summary>While true, live frames are shown; false keeps the last one.</summary>
        public bool live_ui_update_go = true;

        public UC_TakePho(uiitem_base item)
        {
            curr_uiitem = item;
            cameraCaptureElement_img = new Image { Stretch = (System.Windows.Media.Stretch)(int)item.stretch, RenderTransformOrigin = new Point(0.5, 0.5) };
            Children.Add(cameraCaptureElement_img);
            set_rotate_scale();
            MsgManager.SubscribeAdd(PubMsgType.VideoFrameCome, OnFrame);
            Unloaded += (a, b) => MsgManager.SubscribeRemove(PubMsgType.VideoFrameCome, OnFrame);
        }

        private void OnFrame(object[] ps)
        {
            if (!live_ui_update_go || ps == null || ps.Length == 0) return;
            BitmapSource bs = ps.Length > 1 ? ps[1] as BitmapSource : null;
            if (bs == null && ps[0] is byte[] jpg)
            {
                var bi = new BitmapImage();
                bi.BeginInit();
                bi.CacheOption = BitmapCacheOption.OnLoad;
                bi.StreamSource = new MemoryStream(jpg);
                bi.EndInit();
                bi.Freeze();
                bs = bi;
            }
            if (bs == null) return;
            if (!bs.IsFrozen && bs.CanFreeze) bs.Freeze();
            Dispatcher.BeginInvoke(new Action(() => { if (live_ui_update_go) cameraCaptureElement_img.Source = bs; }));
        }

        /// <summary>Clears the shown frame.</summary>
        public void set_real_img_to_empty()
        {
            cameraCaptureElement_img.Source = null;
        }

        /// <summary>Applies the live-view scale (GlobalInfo.VideoRenderTransScale) and the item's rotation.</summary>
        public void set_rotate_scale()
        {
            var tg = new TransformGroup();
            tg.Children.Add(new ScaleTransform(GlobalInfo.VideoRenderTransScale, GlobalInfo.VideoRenderTransScale));
            tg.Children.Add(new RotateTransform(curr_uiitem.render_rotate_angle));
            cameraCaptureElement_img.RenderTransform = tg;
        }
    }
}
