using System;
using System.Threading.Tasks;
using PhotoApp.Enums;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Stretch = Windows.UI.Xaml.Media.Stretch;

namespace PhotoApp.UC
{
    /// <summary>
    /// The camera's live view on a UWP screen (layer type RealLive): shows each live frame the
    /// camera publishes (PubMsgType.VideoFrameCome: JPEG bytes, or a Bitmap) while
    /// live_ui_update_go is on, scaled by GlobalInfo.VideoRenderTransScale.
    /// </summary>
    public class UC_TakePho_Uwp : Grid
    {
        uiitem_base curr_uiitem = null;

        /// <summary>The image the live frames are shown in.</summary>
        public Image cameraCaptureElement_img = null;

        /// <summary>While true, live frames are shown; false keeps the last one.</summary>
        public bool live_ui_update_go = true;

        // A frame is decoded only when the previous one is shown.
        private bool frame_decoding = false;

        public UC_TakePho_Uwp(uiitem_base item)
        {
            curr_uiitem = item.Ext_Before_EleCreate_UC_TakePho_Uwp();
            cameraCaptureElement_img = new Image()
            {
                Stretch = (Stretch)(int)curr_uiitem.stretch,
                RenderTransformOrigin = new Windows.Foundation.Point(0.5, 0.5),
            };
            this.Children.Add(cameraCaptureElement_img);
            set_rotate_scale();
            MsgManager.SubscribeAdd(PubMsgType.VideoFrameCome, OnFrame);
            this.Unloaded += (a, b) => MsgManager.SubscribeRemove(PubMsgType.VideoFrameCome, OnFrame);
        }

        private void OnFrame(object[] ps)
        {
            if (!live_ui_update_go || frame_decoding || ps == null || ps.Length == 0) return;
            byte[] jpg = ps[0] as byte[];
            if (jpg == null && ps[0] is System.Drawing.Bitmap bmp) jpg = bmp.CompressImageJPG(90);
            if (jpg == null) return;
            frame_decoding = true;
            StaticTool.begin_do_ui(this, async () =>
            {
                try
                {
                    if (live_ui_update_go) cameraCaptureElement_img.Source = await jpg.GetImageFrameAsync(System.StaticTool.RoundInt(curr_uiitem.width));
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
                finally
                {
                    frame_decoding = false;
                }
            });
        }

        /// <summary>Clears the shown frame.</summary>
        public void set_real_img_to_empty()
        {
            cameraCaptureElement_img.Source = null;
        }

        /// <summary>
        /// Applies the live-view scale (GlobalInfo.VideoRenderTransScale) and the item's rotation.
        /// </summary>
        public void set_rotate_scale()
        {
            var tg = new TransformGroup();
            tg.Children.Add(new ScaleTransform() { ScaleX = GlobalInfo.VideoRenderTransScale, ScaleY = GlobalInfo.VideoRenderTransScale });
            tg.Children.Add(new RotateTransform() { Angle = curr_uiitem.render_rotate_angle });
            cameraCaptureElement_img.RenderTransform = tg;
        }
    }
}
